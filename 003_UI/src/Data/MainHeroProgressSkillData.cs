/*
 * Asset for one main-hero progress skill: a name, an info template with a {0} slot, a tap or crit
 * effect with its amount, and a level threshold.
 */
using UnityEngine;

namespace Data
{
    public class MainHeroProgressSkillData : ScriptableObject
    {
        public enum EProgressSkillEffect
        {
            ExtraTapDamage,
            ExtraCritChance,
            ExtraCritDamage
        }

		public string skillName = "SKILL NAME";
		public string info = "INCREASE STUFF BY {0}%.";
        public EProgressSkillEffect effect;
        public double effectAmount;
        public int levelThreshold;
    }
}
