/*
 * Abstract base for cosmetic hero variations. The shared fields give a name, a damage or crit buff
 * with its amount, an unlock criterion with a threshold, and a menu sprite and menu text. Each
 * subclass pushes its own assets into a HeroView through ApplyVariation.
 */
using Gameplay.Views;
using UnityEngine;

namespace Data
{
    public abstract class HeroVariationData : ScriptableObject
    {
        public enum EVariationBuff
        {
            ExtaDamage,
            ExtraCritChance,
            ExtraCritDamage
        }

        public enum EUnlockCriteria
        {
            HardCurrency,
            StageCount,
            FanCount,
            Facebook
        }

        public string variationName;
        public EVariationBuff variationBuff;
        public double buffAmount;

        public EUnlockCriteria unlockCriteria;
        public int unlockThreshold;
		public string unlockHoustonTagForHC;
        public Sprite menuSprite;
        public string equipString; 
        public string unlockString;
        public string equippedString;
        public string unlockConditionString;
        public string effectString;

        public abstract void ApplyVariation(HeroView view);
    }
}
