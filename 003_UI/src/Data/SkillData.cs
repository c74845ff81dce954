/*
 * Defines a Unity ScriptableObject asset for one skill's settings: graphic and text, level range,
 * starting and per-level bonus, base cost and cost growth rate, cooldown, duration, and which
 * effect it applies. It holds only serialized fields for other code to read.
 */
namespace Data
{
//  -------------------------------------------------------------------------
    public class SkillData : UnityEngine.ScriptableObject
    {
    //  ---------------------------------------------------------------------
        public enum ESkillEffect
        {
            InstantDamage,
            CriticalTaps,
            SidekickSpeedBoost,
            ClickRate,
            AutoTap
        }

    //  ---------------------------------------------------------------------
        #region Public Fields

        public UnityEngine.Sprite skillGraphic;
        public string skillName = string.Empty;
        public int maxLevel;
        /// <summary>
        /// A new asset starts with unlockLevel 1 and both text fields as empty strings, not null.
        /// </summary>
        public int unlockLevel = 1;
        public double startingBonus;
        public double bonusPerLevel;
        public string info = string.Empty;
        public SkillData.ESkillEffect skillEffect;
        public double baseCost;
        public FormulaData.GrowthRate costGrowthRate;

        public float baseCooldownTime;
        public float baseDuration;

        #endregion
    }

}
