/*
 * Asset for one perk: a buff type, bonus amounts that grow linearly per level, a cost growth rate,
 * an optional level cap and a stage part number, plus two localized templates. GetDamageString and
 * GetInfoString compute a level's value as base plus (level - 1) times the per-level step, then
 * fill the expanded template. PerkTier groups perks under one cost.
 */
using HfxLocalization.UI;
using UnityEngine;
using System.Collections.Generic;

namespace Data
{
	public class PerkData : ScriptableObject {
	
		public enum EPerkBuff
		{
			TapDamageMultiplier,
			ExtraCritChance,
			ExtraCritDamage,
			MainHeroUpgradeCostReduction,
			SidekickDamageMultiplier,
			SidekickReviveTimeReduction,
			SidekickKnockoutChanceReduction,
			SidekickUpgradeCostReduction,
			PrestigePointMultiplier,
			EnemyGoldMultiplier,
			BossTimeMultiplier,
			GoldenFleeceChanceIncrease,
			GoldenFleeceGoldMultiplier,
			OnlineGoldMultiplier,
			BossHealthReduction,
			TenTimesGoldChanceIncrease,
			BossGoldMultiplier,
			StageCountReduction,
			StartingStageIncrease,
			EnemyHPReduction,
			SkillUpgradeCostReduction,
            ShredCooldownReduction,
            ReverbCooldownReduction,
            PowerChordsDurationIncrease,
            ReverbDurationIncrease,
            PowerChordsCooldownReduction,
            ExtraGold,
            IncreaseRareConsumableChance,
            BonusHeroDamagePercent
		}


        public string m_PerkName;
		[Tooltip("The stage part number this perk will add to the stage when it is unlocked.")]
		public int stagePartNumber;
		[Tooltip("The growth rate at which the cost increases.")]
		public FormulaData.GrowthRate m_CostGrowthRate;
		[Tooltip("Some perks have a maximum level they can reach. 0 is no-max.")]
		public int m_MaxLevel;
		public EPerkBuff m_Buff;
		public double m_BaseBonusAmount;
		public double m_BonusAmountPerLevel;
        public float m_FudgeFactor = 1F;

        [Tooltip("This is the damage bonus the perk grants at level 1. 0.5 is 50%")]
        public double m_BaseDamageBonus = 0.2;
        [Tooltip("This is how much the damage bonus increases every level. 0.5 is 50%")]
		public double m_DamageBonusPerLevel = 0.1;
		
		public string m_InfoString = "Perk Info";
		public string damageString = "+{0}% Damage";

		/// <summary>
		/// Passes the raw fractions, unscaled, as {0} and {1}: with the defaults, level 3 gives 0.2
		/// + 2 × 0.1 = 0.4, and the step is 0.1.
		/// </summary>
		public string GetDamageString( int level )
		{
			var expandedString = TextLocalizationHelper.ExpandLocPlaceholders(this.damageString);
			double value = m_BaseDamageBonus + ( level - 1 ) * m_DamageBonusPerLevel;
			return string.Format( expandedString, value, m_DamageBonusPerLevel );
		}

		public string GetInfoString( int level )
		{
			// Tap damage, sidekick damage, starting stage and stage count buffs show their value
			// as is; all other buffs are fractions shown times 100.
			int scalar = ( m_Buff == EPerkBuff.TapDamageMultiplier
						|| m_Buff == EPerkBuff.SidekickDamageMultiplier
						|| m_Buff == EPerkBuff.StartingStageIncrease
						|| m_Buff == EPerkBuff.StageCountReduction) ? 1 : 100;

			// This differs from the first scalar only for StageCountReduction, whose per-level
			// step is shown times 100 while its value is not.
			int secondScalar = ( m_Buff == EPerkBuff.TapDamageMultiplier
						|| m_Buff == EPerkBuff.SidekickDamageMultiplier
						|| m_Buff == EPerkBuff.StartingStageIncrease ) ? 1 : 100;

			// For example, base 0.05 and step 0.01 at level 3 on a scaled buff give 0.05 + 2 ×
			// 0.01 = 0.07, which formats as {0} = 7 and {1} = 1.
			double value = m_BaseBonusAmount + ( level - 1 ) * m_BonusAmountPerLevel;
            
			var expandedString = TextLocalizationHelper.ExpandLocPlaceholders(this.m_InfoString);
			return string.Format( expandedString, value * scalar, secondScalar * m_BonusAmountPerLevel );
		}
	}
	
	/// <summary>
	/// Serializable grouping of perks that share one integer cost.
	/// </summary>
	[System.Serializable]
	public class PerkTier
	{
		public int					m_Cost;
		public List<PerkData>		m_Perks;
	}
}
