/*
 * Holds one perk's purchase state: the level is kept in PersistentData, while costs and bonus
 * totals are computed from the perk data and tier. Init applies the whole bonus for the current
 * level to the shared models reached through DataContainer, such as hero, sidekicks, currency,
 * enemy, progression, skills and drop rates. LevelUp then adds only the bonus for the newly
 * reached level. Because both methods add to those shared fields, the fields must be reset before
 * Init runs, or bonuses stack twice. UI callbacks are queued on ViewUpdateEvents instead of being
 * called directly.
 */
using UnityEngine;
using System.Collections.Generic;
using UI.Controllers;
using BelroLix.Domain;

namespace UI.Models
{
	public class PerkModel
	{
		/// <summary>
		/// Persistent-data key under which this perk's level is read and written; the level
		/// property does all storage through it.
		/// </summary>
		private string m_KeyLevel = "level";
		private Data.PerkData m_PerkData;

		private PersistentData m_PersistentData;
		private DataContainer m_DataContainer;
		/// <summary>
		/// Queue that the UI callbacks are added to, so the views run them later instead of inside
		/// the model call.
		/// </summary>
		private Scripts.ViewUpdateEvents m_UpdateEvents;

		public PerkModel(Data.PerkData perkData, Data.PerkTier perkTier, PersistentData persistentData, DataContainer dCont, Scripts.ViewUpdateEvents vue)
		{
			m_PerkData = perkData;
			m_PersistentData = persistentData;
			m_DataContainer = dCont;
			m_Tier = perkTier;
			m_UpdateEvents = vue;
		}

		public Data.PerkData perkData
		{
			get { return m_PerkData; }
		}

		/// <summary>
		/// These accessors go back to DataContainer on each use, so they always reach whatever
		/// model instances the container holds at that moment.
		/// </summary>
		private EnemyModel m_EnemyModel 		{ get { return m_DataContainer.enemyModel; } } 
		private CurrencyModel m_CurrencyModel 	{ get { return m_DataContainer.currencyModel; } }
		private List<SkillModel> m_SkillModelList { get{ return m_DataContainer.skillModelList;} }
		private ConsumableDropRateModel m_DropRateModel { get { return m_DataContainer.dropRateModel; } } 
		private List<SidekickModel> m_SidekickModelList { get { return m_DataContainer.sidekickModelList; } } 

		/// <summary>
		/// Both delegates get the perk's stagePartNumber, which tells the view which stage part to
		/// unlock or flash.
		/// </summary>
		public delegate void OnPerkUnlocked(int partNumber);
		public OnPerkUnlocked onPerkUnlocked;
		public OnPerkUnlocked onPerkFlash;
		/// <summary>
		/// Tier data whose m_Cost is the base for both the purchase cost and the upgrade cost.
		/// </summary>
		public Data.PerkTier m_Tier;


		/// <summary>
		/// Reads 0 when nothing has been stored yet; a level of 0 means the perk has not been
		/// bought.
		/// </summary>
		public int level
		{
			get
			{
				return m_PersistentData.GetValue(m_KeyLevel, 0);
			}
			private set
			{
				m_PersistentData.SetValue(m_KeyLevel, value);
			}
		}

		/// <summary>
		/// First-purchase price: the flat tier cost with no growth applied.
		/// </summary>
		public int purchaseCost
		{
			get
			{
				return m_Tier.m_Cost;
			}
		}

		/// <summary>
		/// Computed as tier cost × fudge factor × growth^level, then floored. Example: cost 100,
		/// fudge 1, growth 2 and level 3 give 100 × 1 × 8 = 800.
		/// </summary>
		public int upgradeCost
		{ 
			get
			{
				double growth = m_PerkData.m_CostGrowthRate.GetGrowthRate();
				return Mathf.FloorToInt(m_Tier.m_Cost * m_PerkData.m_FudgeFactor * Mathf.Pow((float)growth, level));
			}
		}

		/// <summary>
		/// Level 0 or below is priced with purchaseCost, and any higher level with upgradeCost. The
		/// price is compared against the progression model's prestige points.
		/// </summary>
		public bool canAfford
		{
			get
			{
				return (m_DataContainer.progressionModel.prestigePoints >= (level <= 0 ? purchaseCost : upgradeCost));
			}
		}

		/// <summary>
		/// Base bonus at level 1 plus one per-level step for each level after it. Example: base 10,
		/// step 2, level 3 gives 10 + 2 × 2 = 14.
		/// </summary>
		public double totalExtraDamage
		{
			get
			{
				if(level == 0)
				{
					return 0;
				}
				else
				{
					return (perkData.m_BaseDamageBonus + (level-1) * perkData.m_DamageBonusPerLevel);
				}	
			}
		}

		/// <summary>
		/// Same formula as totalExtraDamage, applied to the bonus-amount fields. This is the figure
		/// Init applies in one go, and LevelUp's increments add up to the same figure.
		/// </summary>
		public double totalBonusAmount
		{
			get
			{
				if(level == 0)
				{
					return 0;
				}
				else
				{
					return (perkData.m_BaseBonusAmount + (level-1) * perkData.m_BonusAmountPerLevel);
				}
			}
		}

		/// <summary>
		/// Set by LevelUp when the perk is first unlocked; SendFlash clears it.
		/// </summary>
		public bool flashNeeded { get; private set; }

		/// <summary>
		/// Queues the flash callback only if a listener is attached, but clears flashNeeded in
		/// every case, so the flash request is used up even when nobody is listening.
		/// </summary>
		public void SendFlash()
		{
			if (onPerkFlash != null)
			{
				m_UpdateEvents.AddEvent(() =>
				{
					onPerkFlash(perkData.stagePartNumber);
				});
			}
			flashNeeded = false;
		}

		public void LevelUp()
		{
			//we are at maximum level already 
			if(m_PerkData.m_MaxLevel > 0 && level >= m_PerkData.m_MaxLevel)
				return;

			// Stored right away through the level setter, so every later read in this method sees
			// the new level.
			level++;
			// Reaching level 1 means this is the first purchase: unlock telemetry is sent, the
			// unlock callback is queued and the flash is armed.
			if(level == 1)
			{
				m_DataContainer.telemetryModel.ContentUnlocked("stage upgrade",m_PerkData.name);
				m_UpdateEvents.AddEvent(() =>
				{
					onPerkUnlocked(m_PerkData.stagePartNumber);
				});

				flashNeeded = true;
			}

			// Damage multipliers on the hero and every sidekick are reset on each level-up, for
			// every buff type.
			m_DataContainer.heroModel.ResetPerkDamageMultiplier();
			m_SidekickModelList.ForEach(x=>x.ResetPerkDamageMultiplier());

			// Each case adds only this level's step: the base amount when the new level is 1,
			// otherwise the per-level amount. After n levels the applied total equals
			// totalBonusAmount, which keeps it matching what Init applies. Reduction buffs
			// subtract instead of adding.
			switch(m_PerkData.m_Buff)
			{
			// Tap damage, sidekick damage, revive time and knockout chance change no modifier
			// here; for them, only the reset above runs.
			case Data.PerkData.EPerkBuff.TapDamageMultiplier:
				break;
			case Data.PerkData.EPerkBuff.ExtraCritChance:
				m_DataContainer.heroModel.criticalChance += (level != 1 ? m_PerkData.m_BonusAmountPerLevel : m_PerkData.m_BaseBonusAmount);
				break;
			case Data.PerkData.EPerkBuff.ExtraCritDamage:
				m_DataContainer.heroModel.criticalDamage += (level != 1 ? m_PerkData.m_BonusAmountPerLevel : m_PerkData.m_BaseBonusAmount);
				break;
			case Data.PerkData.EPerkBuff.MainHeroUpgradeCostReduction:
				m_DataContainer.heroModel.costReduction -= (level != 1 ? m_PerkData.m_BonusAmountPerLevel : m_PerkData.m_BaseBonusAmount);
				break;
			case Data.PerkData.EPerkBuff.SidekickDamageMultiplier:
				break;
			case Data.PerkData.EPerkBuff.SidekickReviveTimeReduction:
				break;
			case Data.PerkData.EPerkBuff.SidekickKnockoutChanceReduction:
				break;
			case Data.PerkData.EPerkBuff.SidekickUpgradeCostReduction:
				m_DataContainer.sidekickModelList.ForEach(x=>x.costReduction -= (level != 1 ? m_PerkData.m_BonusAmountPerLevel : m_PerkData.m_BaseBonusAmount));
				break;
			case Data.PerkData.EPerkBuff.PrestigePointMultiplier:
				m_DataContainer.progressionModel.prestigeBonus += (level != 1 ? m_PerkData.m_BonusAmountPerLevel : m_PerkData.m_BaseBonusAmount);
				break;
			case Data.PerkData.EPerkBuff.EnemyGoldMultiplier:
				m_CurrencyModel.enemyGoldMultiplier += (level != 1 ? m_PerkData.m_BonusAmountPerLevel : m_PerkData.m_BaseBonusAmount);
				break;
			case Data.PerkData.EPerkBuff.BossTimeMultiplier:
				m_EnemyModel.bossTimerIncrease += (level != 1 ? (float)m_PerkData.m_BonusAmountPerLevel : (float)m_PerkData.m_BaseBonusAmount);
				break;
			case Data.PerkData.EPerkBuff.GoldenFleeceChanceIncrease:
				m_EnemyModel.extraGoldenFleeceChance += (level != 1 ? m_PerkData.m_BonusAmountPerLevel : m_PerkData.m_BaseBonusAmount);
				break;
			case Data.PerkData.EPerkBuff.GoldenFleeceGoldMultiplier:
				m_EnemyModel.extraGoldenFleeceMultiplier += (level != 1 ? m_PerkData.m_BonusAmountPerLevel : m_PerkData.m_BaseBonusAmount);
				break;
			case Data.PerkData.EPerkBuff.OnlineGoldMultiplier:
				m_CurrencyModel.onlineGoldMultiplier += (level != 1 ? m_PerkData.m_BonusAmountPerLevel : m_PerkData.m_BaseBonusAmount);
				break;
			case Data.PerkData.EPerkBuff.BossHealthReduction:
				m_EnemyModel.bossHealthReduction -= (level != 1 ? m_PerkData.m_BonusAmountPerLevel : m_PerkData.m_BaseBonusAmount);
				break;
			case Data.PerkData.EPerkBuff.TenTimesGoldChanceIncrease:
				m_CurrencyModel.tenTimesGoldChance += (level != 1 ? m_PerkData.m_BonusAmountPerLevel : m_PerkData.m_BaseBonusAmount);
				break;
			case Data.PerkData.EPerkBuff.BossGoldMultiplier:
				m_CurrencyModel.bossGoldMultiplier += (level != 1 ? m_PerkData.m_BonusAmountPerLevel : m_PerkData.m_BaseBonusAmount);
				break;
			case Data.PerkData.EPerkBuff.StageCountReduction:
				// The bonus is cast to int, so any fraction is truncated; a per-level amount of
				// 1.7 adds only 1.
				m_DataContainer.progressionModel.enemiesPerStageReduction += (int)(level != 1 ? m_PerkData.m_BonusAmountPerLevel : m_PerkData.m_BaseBonusAmount);
				break;
			case Data.PerkData.EPerkBuff.StartingStageIncrease:
				m_DataContainer.progressionModel.startingStageIncrease += (int)(level != 1 ? m_PerkData.m_BonusAmountPerLevel : m_PerkData.m_BaseBonusAmount);
				break;
			case Data.PerkData.EPerkBuff.EnemyHPReduction:
				m_EnemyModel.enemyHealthReduction -= (level != 1 ? m_PerkData.m_BonusAmountPerLevel : m_PerkData.m_BaseBonusAmount);
				break;
			case Data.PerkData.EPerkBuff.SkillUpgradeCostReduction:
				m_SkillModelList.ForEach(x=>x.upgradeCostReduction -= (level != 1 ? m_PerkData.m_BonusAmountPerLevel : m_PerkData.m_BaseBonusAmount));
				break;
			case Data.PerkData.EPerkBuff.ShredCooldownReduction:
				// Skills are addressed by list position (0, 1 and 2), so this depends on the order
				// of the skill list in DataContainer.
				m_SkillModelList[0].cooldownReduction -= (level != 1 ? (float)m_PerkData.m_BonusAmountPerLevel : (float)m_PerkData.m_BaseBonusAmount);
				break;
			case Data.PerkData.EPerkBuff.ReverbCooldownReduction:
				m_SkillModelList[2].cooldownReduction -= (level != 1 ? (float)m_PerkData.m_BonusAmountPerLevel : (float)m_PerkData.m_BaseBonusAmount);
				break;
			case Data.PerkData.EPerkBuff.PowerChordsDurationIncrease:
				m_SkillModelList[1].durationIncrease += (level != 1 ? (float)m_PerkData.m_BonusAmountPerLevel : (float)m_PerkData.m_BaseBonusAmount);
				break;
			case Data.PerkData.EPerkBuff.ReverbDurationIncrease:
				m_SkillModelList[2].durationIncrease += (level != 1 ? (float)m_PerkData.m_BonusAmountPerLevel : (float)m_PerkData.m_BaseBonusAmount);
				break;
			case Data.PerkData.EPerkBuff.PowerChordsCooldownReduction:
				m_SkillModelList[1].cooldownReduction -= (level != 1 ? (float)m_PerkData.m_BonusAmountPerLevel : (float)m_PerkData.m_BaseBonusAmount);
				break;
			case Data.PerkData.EPerkBuff.ExtraGold:
				m_CurrencyModel.goldMultiplier += (level != 1 ? m_PerkData.m_BonusAmountPerLevel : m_PerkData.m_BaseBonusAmount);
				break;
			case Data.PerkData.EPerkBuff.IncreaseRareConsumableChance:
				m_DropRateModel.extraUltraRareChance += (level != 1 ? (float)m_PerkData.m_BonusAmountPerLevel : (float)m_PerkData.m_BaseBonusAmount);
				break;
			}
		}

		/// <summary>
		/// Run once per perk at load to re-apply the saved level. It expects the target modifiers
		/// to have been reset beforehand, since it adds to them.
		/// </summary>
		public void Init()
		{
			m_DataContainer.heroModel.ResetPerkDamageMultiplier();
			m_DataContainer.sidekickModelList.ForEach(x=>x.ResetPerkDamageMultiplier());

			// The unlock callback is replayed for perks bought in an earlier session, so the view
			// can show them as unlocked again.
			if(level >= 1)
			{
				m_UpdateEvents.AddEvent(() =>
				{
					onPerkUnlocked(m_PerkData.stagePartNumber);
				});
			}

			// Applies the full totalBonusAmount in one step. At level 0 that amount is 0, so
			// unbought perks leave every modifier unchanged.
			switch(m_PerkData.m_Buff)
			{
			case Data.PerkData.EPerkBuff.TapDamageMultiplier:
				break;
			case Data.PerkData.EPerkBuff.ExtraCritChance:
				m_DataContainer.heroModel.criticalChance += totalBonusAmount;
				break;
			case Data.PerkData.EPerkBuff.ExtraCritDamage:
				m_DataContainer.heroModel.criticalDamage += totalBonusAmount;
				break;
			case Data.PerkData.EPerkBuff.MainHeroUpgradeCostReduction:
				m_DataContainer.heroModel.costReduction -= totalBonusAmount;
				break;
			case Data.PerkData.EPerkBuff.SidekickDamageMultiplier:
				break;
			case Data.PerkData.EPerkBuff.SidekickReviveTimeReduction:
				break;
			case Data.PerkData.EPerkBuff.SidekickKnockoutChanceReduction:
				break;
			case Data.PerkData.EPerkBuff.SidekickUpgradeCostReduction:
				m_DataContainer.sidekickModelList.ForEach(x=>x.costReduction -= totalBonusAmount);
				break;
			case Data.PerkData.EPerkBuff.PrestigePointMultiplier:
				m_DataContainer.progressionModel.prestigeBonus += totalBonusAmount;
				break;
			case Data.PerkData.EPerkBuff.EnemyGoldMultiplier:
				m_DataContainer.currencyModel.enemyGoldMultiplier += totalBonusAmount;
				break;
			case Data.PerkData.EPerkBuff.BossTimeMultiplier:
				m_EnemyModel.bossTimerIncrease += (float)totalBonusAmount;
				break;
			case Data.PerkData.EPerkBuff.GoldenFleeceChanceIncrease:
				m_DataContainer.enemyModel.extraGoldenFleeceChance += totalBonusAmount;
				break;
			case Data.PerkData.EPerkBuff.GoldenFleeceGoldMultiplier:
				m_EnemyModel.extraGoldenFleeceMultiplier += totalBonusAmount;
				break;
			case Data.PerkData.EPerkBuff.OnlineGoldMultiplier:
				m_DataContainer.currencyModel.onlineGoldMultiplier += totalBonusAmount;
				break;
			case Data.PerkData.EPerkBuff.BossHealthReduction:
				m_EnemyModel.bossHealthReduction -= totalBonusAmount;
				break;
			case Data.PerkData.EPerkBuff.TenTimesGoldChanceIncrease:
				m_DataContainer.currencyModel.tenTimesGoldChance += totalBonusAmount;
				break;
			case Data.PerkData.EPerkBuff.BossGoldMultiplier:
				m_DataContainer.currencyModel.bossGoldMultiplier += totalBonusAmount;
				break;
			case Data.PerkData.EPerkBuff.StageCountReduction:
				// As in LevelUp, the int cast truncates the fractional part of the bonus total.
				m_DataContainer.progressionModel.enemiesPerStageReduction += (int)totalBonusAmount;
				break;
			case Data.PerkData.EPerkBuff.StartingStageIncrease:
				m_DataContainer.progressionModel.startingStageIncrease += (int)totalBonusAmount;
				break;
			case Data.PerkData.EPerkBuff.EnemyHPReduction:
				m_EnemyModel.enemyHealthReduction -= totalBonusAmount;
				break;
			case Data.PerkData.EPerkBuff.SkillUpgradeCostReduction:
				m_SkillModelList.ForEach(x=>x.upgradeCostReduction -= totalBonusAmount);
				break;
			case Data.PerkData.EPerkBuff.ShredCooldownReduction:
				m_SkillModelList[0].cooldownReduction -= (float)totalBonusAmount;
				break;
			case Data.PerkData.EPerkBuff.ReverbCooldownReduction:
				m_SkillModelList[2].cooldownReduction -= (float)totalBonusAmount;
				break;
			case Data.PerkData.EPerkBuff.PowerChordsDurationIncrease:
				m_SkillModelList[1].durationIncrease += (float)totalBonusAmount;
				break;
			case Data.PerkData.EPerkBuff.ReverbDurationIncrease:
				m_SkillModelList[2].durationIncrease += (float)totalBonusAmount;
				break;
			case Data.PerkData.EPerkBuff.PowerChordsCooldownReduction:
				m_SkillModelList[1].cooldownReduction -= (float)totalBonusAmount;
				break;
			case Data.PerkData.EPerkBuff.ExtraGold:
				m_DataContainer.currencyModel.goldMultiplier += totalBonusAmount;
				break;
			case Data.PerkData.EPerkBuff.IncreaseRareConsumableChance:
				m_DataContainer.dropRateModel.extraUltraRareChance += (float)totalBonusAmount;
				break;
			}
		}
	}
}
