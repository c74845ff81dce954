/*
 * Asset for one consumable: an icon, an effect with its duration and amount, a rarity, a name and
 * an info template. The template is expanded through the localization helper and then filled with
 * the effect amount.
 */
using HfxLocalization.UI;
using UnityEngine;

namespace Data
{
    public class ConsumableData : ScriptableObject
    {
        public Sprite m_ConsumableIcon;
        public EConsumableEffect m_Effect;
        public float m_EffectDuration;
        public double m_EffectAmount;
        public EConsumableRarity m_Rarity;
		public string houstonTag;
        public string m_ConsumableName;
        public string m_Info;

        public string GetFormatedAndLocalizedInfostring()
        {
            var expandedString = TextLocalizationHelper.ExpandLocPlaceholders(this.m_Info);
            // AddLevel and AddLevelSidekicks show the amount as is; every other effect is treated
            // as a fraction and shown times 100, so 0.25 formats as 25.
            var scalar = this.m_Effect == EConsumableEffect.AddLevel || this.m_Effect == EConsumableEffect.AddLevelSidekicks ? 1 : 100;
            return string.Format(expandedString, this.m_EffectAmount * scalar);
        }
    }
}
