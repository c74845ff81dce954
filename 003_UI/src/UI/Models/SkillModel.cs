/*
 * Runs one active hero skill: buying levels with soft currency, activating it for a limited
 * duration and enforcing a cooldown. Both timers are computed on each read from persisted start
 * timestamps against UtcNow, so they keep counting while the game is closed. The constructor
 * subscribes PerFrameUpdate to the DataContainer's model update event. That method pushes timer
 * values to listeners and, once a lasting effect's duration runs out, calls EndEffect to remove
 * exactly the bonus ApplyEffect added.
 */
using System;
using System.Collections.Generic;
using BelroLix.Domain;
using Scripts;
using Data;
using Gameplay.Models;
using HfxLocalization.UI;

namespace UI.Models
{
    /**
     * Model corresponding to a Hero's Skill.
     */
    public class SkillModel
    {
        #region Delegates
        public delegate void OnSkillStart(int index, bool startTimer);
        public delegate void OnSkillComplete(int index);
        public delegate void OnSkillCB(int index);
        public delegate void UpdateCooldownTimerDelegate(int index, float time, float maxTime);
        public delegate void UpdateDurationTimerDelegate(int index, float time);
        #endregion

        private int m_ID;
        private PersistentData m_PersistentData;
        private ViewUpdateEvents m_UpdateEvents;
        private DataContainer m_DataContainer;
        /// <summary>
        /// The bonus added by the last ApplyEffect, kept so EndEffect subtracts exactly that amount
        /// even if the level changed in between.
        /// </summary>
        private double lastUsedBonus = 0;
        /// <summary>
        /// Set when a lasting effect is applied. PerFrameUpdate uses it to end the effect once, and
        /// Rewind clears it.
        /// </summary>
        private bool needsUndoing = false;
        public SkillModel.OnSkillCB onUnlockedCB;
        public SkillModel.OnSkillCB onLevelUpCB;
        public SkillModel.OnSkillCB onCooldownStart;
        public SkillModel.OnSkillStart onSkillStart;
        public SkillModel.OnSkillComplete onSkillComplete;
        public SkillModel.UpdateCooldownTimerDelegate updateCooldownTimer;
        public SkillModel.UpdateDurationTimerDelegate updateDurationTimer;

        /// <summary>
        /// Multiplies the base cooldown; for example, 0.8 turns a 60 second cooldown into 48.
        /// </summary>
        public float cooldownReduction = 1;
        public float durationIncrease = 1;

        public double upgradeCostReduction = 1;
        //Persistent Data Keys 
        private string m_KeyLevel = "level";
        private string m_KeyActivatedTime = "activated_time";
        private string startOfActivationKey = "start_of_activation_key";

        private FormulaData m_FormulaData { get { return m_DataContainer.formulaData; } }
        private CurrencyModel m_CurrencyModel { get { return m_DataContainer.currencyModel; } }
        private HeroModel m_HeroModel { get { return m_DataContainer.heroModel; } }
        private MenuModel m_HeroMenuModel { get { return m_DataContainer.mainHeroMenuModel; } }
        private List<SidekickModel> m_SidekickModelList { get { return m_DataContainer.sidekickModelList; } }
        private CollectableManagerModel m_CollectableManagerModel { get { return m_DataContainer.collectableManagerModel; } }
        private BuffPopupModel m_BuffPopupModel { get { return m_DataContainer.buffPopupModel; } }
        private StatTrackingModel m_StatTrackingModel { get { return m_DataContainer.statTrackingModel; } }

        public Data.SkillData skillData { get { return  m_DataContainer.skillDataList[m_ID]; } }
        public string skillName { get { return skillData.skillName; } }

        public int unlockLevel { get { return skillData.unlockLevel; } }

        /// <summary>
        /// The first level's cost, scaled by upgradeCostReduction; CalculateSkillCost grows from
        /// this value.
        /// </summary>
        public double baseCost { get { return skillData.baseCost * upgradeCostReduction; } }
        public double bonusIncrement { get { return skillData.bonusPerLevel; } }
        public double startingBonus { get { return skillData.startingBonus; } }

        public float cooldownDuration { get { return skillData.baseCooldownTime * cooldownReduction; } }
        public float skillDuration { get { return skillData.baseDuration * durationIncrease; } }

        public bool IsActive()
        {
            return durationTimer > 0;
        }

        public bool canActivate
        {
            get
            {
                return (level > 0 && cooldownTimer <= 0);
            }
        }

        private float cooldownTimer
        {
            get
            {
                // Seconds of cooldown left, never below 0. For example, a 60 second cooldown
                // started 45 seconds ago gives 15. The default start of DateTime.MinValue makes
                // the elapsed time huge, so an unused skill reads 0 and is ready.
                return (float)Math.Max(0, cooldownDuration - (DateTime.UtcNow - startOfCooldown).TotalSeconds);
            }
        }

        private float durationTimer
        {
            get
            {
                return (float)Math.Max(0, skillDuration - (DateTime.UtcNow - startOfActivation).TotalSeconds);
            }
        }

        public float GetDurationRemaining()
        {
            return durationTimer;
        }

        public int level
        {
            get { return m_PersistentData.GetValue( m_KeyLevel, 0 ); }
            set { m_PersistentData.SetValue( m_KeyLevel, value ); }
        }

        public bool canAfford
        {
            get
            {
                // Besides affording the price, the hero's level must be at least the skill's
                // unlockLevel.
                return ( m_CurrencyModel.softCurrency >= nextLevelCost ) && !(m_HeroModel.level < unlockLevel);
            }
        }

        public bool isUnlocked
        {
            get { return level > 0; }
        }

        public double nextLevelCost
        {
            // At level 0 the price is baseCost; from then on, level n costs CalculateSkillCost(n).
            // For example, a base of 100 with growth 1.5 makes the purchase at level 1 cost 150.
            get { return (level == 0) ? baseCost : CalculateSkillCost(level); }
        }

        public double currentBonus
        {
            get {  return (level == 0 ? 0 : CalculateSkillBonus());}
        }

        public DateTime startOfCooldown
        {
            get {  return m_PersistentData.GetValue(m_KeyActivatedTime, DateTime.MinValue); }
            set { m_PersistentData.SetValue(m_KeyActivatedTime, value); }
        }

        public DateTime startOfActivation
        {
            get { return m_PersistentData.GetValue(startOfActivationKey, DateTime.MinValue); }
            set { m_PersistentData.SetValue(startOfActivationKey, value); }
        }
        public string info { get {return skillData.info;}}

        /// <summary>
        /// Ends an active effect first so its buff is removed, then clears the activation time and
        /// the level. Clearing needsUndoing stops PerFrameUpdate from subtracting the bonus a
        /// second time.
        /// </summary>
        public void Rewind()
        {
            if(IsActive())
            {
                EndEffect();
            }
            startOfActivation = DateTime.MinValue;
            level = 0;
            needsUndoing = false;
        }

        public SkillModel(int id, PersistentData persistentData, DataContainer dCont, ViewUpdateEvents updateEvents)
        {
            m_PersistentData = persistentData;
            m_ID = id;
            m_DataContainer = dCont;
            m_UpdateEvents = updateEvents;
            // From here on, PerFrameUpdate runs on every model update the DataContainer raises.
            dCont.onModelUpdate += PerFrameUpdate;
        }

        public void Init()
        {
            upgradeCostReduction = 1;
            cooldownReduction = 1;
            if( level > 0 )
            {
                // Passing true keeps the stored cooldown start, so a skill still cooling down at
                // load stays on cooldown.
                Unlock( true );
                // A skill still running at load gets its effect reapplied, since effects are not
                // saved, only timestamps; the use was counted when it started.
                if( durationTimer > 0)
                {
                    ApplyEffect(level, false);
                }
            }
        }

        public void Unlock(bool loadCoolDown)
        {
            if(!loadCoolDown)
            {
                // A newly bought skill gets the earliest possible cooldown start, so it can be
                // activated immediately.
                startOfCooldown = DateTime.MinValue;
           }

            if (onUnlockedCB != null)
            {
                m_UpdateEvents.AddEvent(() => onUnlockedCB(m_ID));
            }
        }

        /// <summary>
        /// Reactivating while active ends the old effect first, then restarts with the remaining
        /// time carried over: startOfActivation is set ahead of now by the time left. For example,
        /// a 30 second skill with 10 seconds left gets a start 10 seconds in the future, so 40
        /// seconds remain. With no time left, it simply starts now.
        /// </summary>
        public void Activate(int effectiveLevel, bool triggerCooldown)
        {
            if (IsActive()) {
                EndEffect();
            }

            m_StatTrackingModel[StatTrackingData.EStatType.SkillsUsed_Any] += 1;

            startOfActivation = DateTime.UtcNow.Add(TimeSpan.FromSeconds(durationTimer));
            
            // When triggerCooldown is false, the cooldown start is left as it was, so this use
            // does not restart the cooldown.
            if( triggerCooldown)
                startOfCooldown = DateTime.UtcNow;

            ApplyEffect( effectiveLevel );
        }

        /// <summary>
        /// The buff uses effectiveLevel, which may differ from the current level. Passing countUse
        /// as false lets Init reapply a running effect without counting the use again.
        /// </summary>
        private void ApplyEffect( int effectiveLevel, bool countUse = true )
        {
            switch (skillData.skillEffect)
            {
                case SkillData.ESkillEffect.CriticalTaps:
                    m_BuffPopupModel.ShowPopup(string.Format(skillData.info.ExpandLocPlaceholders(), 100 * CalculateSkillBonus()), skillData.skillName);

                    m_HeroModel.criticalChance += CalculateSkillBonus(effectiveLevel);

                    lastUsedBonus = CalculateSkillBonus(effectiveLevel);
                    needsUndoing = true;

                    if (countUse) m_StatTrackingModel[StatTrackingData.EStatType.CritBoostsUsed] += 1;

                    if (onSkillStart != null) m_UpdateEvents.AddEvent(() => onSkillStart(m_ID, true));
                    break;
                case SkillData.ESkillEffect.SidekickSpeedBoost:
                    m_BuffPopupModel.ShowPopup(string.Format(skillData.info.ExpandLocPlaceholders(), 100 * CalculateSkillBonus()), skillData.skillName);

                    m_SidekickModelList.ForEach(x => x.attackSpeedModifier += CalculateSkillBonus(effectiveLevel));

                    lastUsedBonus = CalculateSkillBonus(effectiveLevel);
                    needsUndoing = true;

                    if (countUse) m_StatTrackingModel[StatTrackingData.EStatType.SpeedBoostsUsed] += 1;

                    if (onSkillStart != null) m_UpdateEvents.AddEvent(() => onSkillStart(m_ID, true));
                    break;
                case SkillData.ESkillEffect.InstantDamage:
                    m_BuffPopupModel.ShowPopup(string.Format(skillData.info.ExpandLocPlaceholders(), CalculateSkillBonus()), skillData.skillName);

                    // Deals the hero's tap damage times the bonus at once and does not set
                    // needsUndoing, so PerFrameUpdate has nothing to revert when the duration
                    // ends.
                    m_DataContainer.enemyModel.TakeDamage(m_HeroModel.tapDamage * CalculateSkillBonus(effectiveLevel), false, true, false);

                    m_StatTrackingModel[StatTrackingData.EStatType.InstantKillsUsed] += 1;

                    if (onSkillStart != null) m_UpdateEvents.AddEvent(() => onSkillStart(m_ID, false));
                    break;
            }
        }

        /// <summary>
        /// Every call hides the buff popup, but only the two lasting effects are reverted.
        /// </summary>
        public void EndEffect()
        {
            m_BuffPopupModel.HidePopup();
            switch (skillData.skillEffect)
            {
                case SkillData.ESkillEffect.CriticalTaps:
                    m_HeroModel.criticalChance -= lastUsedBonus;
                    if (onSkillComplete != null) m_UpdateEvents.AddEvent(() => onSkillComplete(m_ID));
                    break;
                case SkillData.ESkillEffect.SidekickSpeedBoost:
                    m_SidekickModelList.ForEach(x => x.attackSpeedModifier -= lastUsedBonus);
                    if (onSkillComplete != null) m_UpdateEvents.AddEvent(() => onSkillComplete(m_ID));
                    break;
            }
        }

        public void LevelUp()
        {
            if( level == 0 )
            {
                Unlock( false );
            }
            // The charge uses nextLevelCost before the level rises, so it pays the price shown for
            // this purchase; swapping these two lines would charge the following level's price.
            m_CurrencyModel.SubtractSoftCurrency(nextLevelCost);
            level += 1;
            if( onLevelUpCB != null )
            {
                m_UpdateEvents.AddEvent(() => onLevelUpCB(m_ID));
            }
        }

        public double CalculateSkillCost()
        {
            return CalculateSkillCost(level);
        }

        public double CalculateSkillCost(int desiredLevel)
        {
            // Geometric growth from baseCost, rounded down. For example, baseCost 100 with a
            // growth rate of 1.15 at level 2 gives floor(132.25) = 132.
            return Math.Floor(baseCost * Math.Pow(skillData.costGrowthRate.GetGrowthRate(), desiredLevel));
        }

        public double CalculateSkillBonus()
        {
            return CalculateSkillBonus(level);
        }

        public double CalculateSkillBonus(int desiredLevel)
        {
            // Linear in level and 0 at level 0. For example, a starting bonus of 0.1 plus 0.05 per
            // level gives 0.2 at level 3.
            return (desiredLevel == 0) ? 0 : skillData.startingBonus + (desiredLevel - 1) * skillData.bonusPerLevel;
        }

        /// <summary>
        /// Reports the cooldown on every update and the duration only while active. It ends a
        /// lasting effect on the first update after its duration reaches 0, and clearing
        /// needsUndoing makes that happen only once.
        /// </summary>
        private void PerFrameUpdate()
        {
            if (updateCooldownTimer != null)
            {
                updateCooldownTimer(m_ID, cooldownTimer, cooldownDuration);
            }
            if (updateDurationTimer != null && IsActive())
            {
                updateDurationTimer(m_ID, durationTimer);
            }
            if (needsUndoing && !IsActive())
            {
                EndEffect();
                needsUndoing = false;
            }
        }
    }
}
