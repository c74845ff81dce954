/*
 * Keeps the main hero's level, chosen cosmetic variations and damage factors, and works out tap
 * damage and the next purchase batch. Level and the three variation indices are read from and
 * written to PersistentData on every access, and their change callbacks are queued through
 * m_UpdateEvents rather than called directly. Any setter that changes a damage input calls
 * CheckMaxDamage, so the MaxTapDamage stat follows the current tapDamage. Init, LevelUp and
 * AddBonusLevels each finish with UpdateModel, which fills nextLevel, nextLevelCost and
 * tapDmgAdded for the UI and for the next LevelUp.
 */
using HfxLocalization.UI;
using System;
using System.Collections.Generic;

namespace UI.Models
{
    public class HeroModel
    {
        public delegate void LevelChangedEvent();
        /// <summary>
        /// Receives the variation index as it is read back from persistent data when the queued
        /// event runs.
        /// </summary>
        public delegate void VariationChangeCallback(int index);

        private BelroLix.Domain.PersistentData m_PersistentData;
        private Scripts.ViewUpdateEvents m_UpdateEvents;
        private DataContainer m_DataContainer;

        /// <summary>
        /// Keys into the persistent store; the level and variation properties are never cached in
        /// fields, so each read goes to storage under these strings.
        /// </summary>
        private string m_KeyLevel = "level";
        private string m_KeyCurrentBandanaVariationID = "currentBandanaVariationID";
        private string m_KeyCurrentGuitarVariationID = "currentGuitarVariationID";
        private string m_KeyCurrentBodyVariationID = "currentBodyVariationID";

        /// <summary>
        /// Written only by UpdateModel: the number of levels the next purchase adds and its total
        /// cost, which LevelUp later consumes.
        /// </summary>
        public int nextLevel;
        public double nextLevelCost;
        /// <summary>
        /// Damage gained by buying nextLevel levels, as UpdateModel's projected damage minus the
        /// current tapDamage.
        /// </summary>
        public double tapDmgAdded;
        public double criticalChance;
        public double criticalDamage;
        private double m_DamageMultiplier = 1.0;
        private double m_DamageFromSidekicks = 0;
        /// <summary>
        /// Starts true, so the first read of perkDamageMultiplier computes the product over the
        /// perks.
        /// </summary>
        private bool m_PerkDamageDirty = true;
        private double m_PerkDamageMultiplier = 1.0;
        /// <summary>
        /// Scales every per-level cost in UpdateModel; setting it does not recompute nextLevelCost
        /// until UpdateModel runs.
        /// </summary>
        public double costReduction = 1.0;

        /// <summary>
        /// Writing this field directly skips the CheckMaxDamage call that the distortionMultiplier
        /// setter makes.
        /// </summary>
        public double m_DistortionMultipler = 1.0;

        //events
        public LevelChangedEvent onLevelChangedEvent;
        public LevelChangedEvent onUnlockedSkill;
        public VariationChangeCallback onBandanaVariationChange;
        public VariationChangeCallback onGuitarVariationChange;
        public VariationChangeCallback onBodyVariationChange;

        public HeroModel(BelroLix.Domain.PersistentData persistentData, DataContainer dCont, Scripts.ViewUpdateEvents ue)
        {
            m_PersistentData = persistentData;
            m_DataContainer = dCont;
            m_UpdateEvents = ue;
        }

        /// <summary>
        /// These accessors go through m_DataContainer on each read, so the container members need
        /// not exist at construction, but they must be filled before any method that reads them.
        /// </summary>
        FormulaData m_FormulaData { get { return m_DataContainer.formulaData; } }

        CurrencyModel m_CurrencyModel { get { return m_DataContainer.currencyModel; } }

        MenuModel m_HeroMenuModel { get { return m_DataContainer.mainHeroMenuModel; } }

        SidekickMenuModel m_SidekickMenuModel { get { return m_DataContainer.sidekickMenuModel; } }

        List<Gameplay.Models.MainHeroProgressSkillModel> m_MainHeroProgressSkillModelList { get { return m_DataContainer.mainHeroProgressSkillModelList; } }

        BuffPopupModel m_PopupModel { get { return m_DataContainer.buffPopupModel; } }

        StatTrackingModel m_StatTrackingModel { get { return m_DataContainer.statTrackingModel; } }

        List<PerkModel> m_PerkModelList { get { return m_DataContainer.perkModelList; } }

        #region Skills
        /// <summary>
        /// Returns the skill with the smallest threshold strictly above level, or null when none
        /// remains; with thresholds 10, 25 and 50 at level 25 it returns the 50 skill, and on equal
        /// thresholds the first one in the list wins.
        /// </summary>
        public Data.MainHeroProgressSkillData GetNextSkill()
        {
            var minLevelThreshold = int.MaxValue;
            Data.MainHeroProgressSkillData retSkillData = null;
            var skillModels = m_MainHeroProgressSkillModelList.FindAll(y => y.m_SkillData.levelThreshold > level);

            //find the smallest with level greater than current

            foreach (var skill in skillModels)
            {
                if (skill.m_SkillData.levelThreshold < minLevelThreshold)
                {
                    minLevelThreshold = skill.m_SkillData.levelThreshold;
                    retSkillData = skill.m_SkillData;
                }
            }

            return retSkillData;
        }

        /// <summary>
        /// Returns the skill with the largest threshold at or below level, or null when level is
        /// below every threshold; with thresholds 10, 25 and 50 at level 25 it returns the 25
        /// skill.
        /// </summary>
        public Data.MainHeroProgressSkillData GetLastSkill()
        {
            var maxLevelThreshold = int.MinValue;
            Data.MainHeroProgressSkillData retSkillData = null;
            var skillModels = m_MainHeroProgressSkillModelList.FindAll(y => { return y.m_SkillData.levelThreshold <= level; });

            //find the largest with level not greater than current

            foreach (var skill in skillModels)
            {
                if (skill.m_SkillData.levelThreshold > maxLevelThreshold)
                {
                    maxLevelThreshold = skill.m_SkillData.levelThreshold;
                    retSkillData = skill.m_SkillData;
                }
            }

            return retSkillData;
        }

        /// <summary>
        /// Fraction of the way from the last reached threshold to the next; thresholds 10 and 25 at
        /// level 16 give (16-10)/(25-10) = 0.4, and past the final skill the result is 1.
        /// </summary>
        public float GetSkillProgress()
        {
            Data.MainHeroProgressSkillData lastSkill = GetLastSkill();
            Data.MainHeroProgressSkillData nextSkill = GetNextSkill();

            if (nextSkill == null)
                return 1f;

            //default to 0
            int prevSkillLevel = lastSkill == null ? 0 : lastSkill.levelThreshold;
            // skillDiff is always positive, because prevSkillLevel is at most level and
            // nextSkillLevel is above it.
            int nextSkillLevel = nextSkill.levelThreshold;

            int skillDiff = nextSkillLevel - prevSkillLevel;
            int levelDiff = level - prevSkillLevel;

            return (float)levelDiff / (float)skillDiff;
        }
        #endregion

        #region Set Properties
        /// <summary>
        /// Reads as 1 when nothing is stored; assigning the current value does nothing, so no
        /// write, no damage check and no event follow.
        /// </summary>
        public int level
        {
            get { return m_PersistentData.GetValue(m_KeyLevel, 1); }
            set
            {
                if (value != level)
                {
                    m_PersistentData.SetValue(m_KeyLevel, value);

                    // Runs after the write because tapDamage reads level through baseDamage.
                    CheckMaxDamage();

                    if (onLevelChangedEvent != null)
                    {
                        m_UpdateEvents.AddEvent(() => { onLevelChangedEvent(); });
                    }
                }
            }
        }

        /// <summary>
        /// Indices at or past the variation list's count are dropped without notice; unlike level,
        /// a repeated valid value is stored again and still raises the callback.
        /// </summary>
        public int currentBandanaVariationID
        {
            get { return m_PersistentData.GetValue(m_KeyCurrentBandanaVariationID, 0); }
            set
            {
                //variation ids ore indicies
                if (value >= m_DataContainer.bandanaVariationData.Count)
                    return;

                m_PersistentData.SetValue(m_KeyCurrentBandanaVariationID, value);

                if (onBandanaVariationChange != null)
                {
                    m_UpdateEvents.AddEvent(() => { onBandanaVariationChange(currentBandanaVariationID); });
                }
            }
        }

        public int currentGuitarVariationID
        {
            get { return m_PersistentData.GetValue(m_KeyCurrentGuitarVariationID, 0); }
            set
            {
                //variation ids ore indicies
                if (value >= m_DataContainer.guitarVariationData.Count)
                    return;

                m_PersistentData.SetValue(m_KeyCurrentGuitarVariationID, value);

                if (onGuitarVariationChange != null)
                {
                    m_UpdateEvents.AddEvent(() => { onGuitarVariationChange(currentGuitarVariationID); });
                }
            }
        }

        public int currentBodyVariationID
        {
            get { return m_PersistentData.GetValue(m_KeyCurrentBodyVariationID, 0); }
            set
            {
                //variation ids ore indicies
                if (value >= m_DataContainer.bodyVariationData.Count)
                    return;

                m_PersistentData.SetValue(m_KeyCurrentBodyVariationID, value);

                if (onBodyVariationChange != null)
                {
                    m_UpdateEvents.AddEvent(() => { onBodyVariationChange(currentBodyVariationID); });
                }
            }
        }

        /// <summary>
        /// Indexes the list with the stored id, which reads as 0 by default, so the list needs at
        /// least one entry.
        /// </summary>
        public Data.BandanaVariationData bandanaVariationData
        {
            get { return m_DataContainer.bandanaVariationData[currentBandanaVariationID]; }
        }

        public Data.GuitarVariationData guitarVariationData
        {
            get { return m_DataContainer.guitarVariationData[currentGuitarVariationID]; }
        }

        public Data.BodyVariationData bodyVariationData
        {
            get { return m_DataContainer.bodyVariationData[currentBodyVariationID]; }
        }

        public double damageMultiplier
        {
            get { return m_DamageMultiplier; }
            set
            {
                m_DamageMultiplier = value;

                CheckMaxDamage();
            }
        }

        /// <summary>
        /// Only marks the cached perk product as stale; it is rebuilt on the next read of
        /// perkDamageMultiplier, so perk changes must be followed by this call.
        /// </summary>
        public void ResetPerkDamageMultiplier()
        { m_PerkDamageDirty = true; }

        public double perkDamageMultiplier
        {
            get
            {
                if (m_PerkDamageDirty)
                    return UpdatePerkDamageMultiplier();
                else
                    return m_PerkDamageMultiplier;
            }
        }

        /// <summary>
        /// Multiplies totalExtraDamage over perks with level above zero, plus totalBonusAmount for
        /// BonusHeroDamagePercent perks; extras of 1.2 and 1.5, the second with bonus 1.1, give 1.2
        /// × 1.5 × 1.1 = 1.98, and perks at level 0 add nothing.
        /// </summary>
        private double UpdatePerkDamageMultiplier()
        {
            m_PerkDamageMultiplier = 1.0;

            for (int i = 0; i < m_PerkModelList.Count; ++i)
            {
                if (m_PerkModelList[i].level > 0)
                {
                    m_PerkDamageMultiplier *= m_PerkModelList[i].totalExtraDamage;

                    //apply bonus multiplier, if applies
                    m_PerkDamageMultiplier *=
                        m_PerkModelList[i].perkData.m_Buff != Data.PerkData.EPerkBuff.BonusHeroDamagePercent
                        ? 1.0 : m_PerkModelList[i].totalBonusAmount;
                }
            }

            // Must clear before CheckMaxDamage, which reads tapDamage and so perkDamageMultiplier;
            // still dirty, that read would call back into this method without end.
            m_PerkDamageDirty = false;

            CheckMaxDamage();

            return m_PerkDamageMultiplier;
        }

        public double damageFromSidekicks
        {
            get { return m_DamageFromSidekicks; }
            set
            {
                m_DamageFromSidekicks = value;

                CheckMaxDamage();
            }
        }

        public double distortionMultiplier
        {
            get { return m_DistortionMultipler; }
            set
            {
                m_DistortionMultipler = value;

                CheckMaxDamage();
            }
        }
        #endregion

        #region Get Damages
        /// <summary>
        /// Base 10, multiplier 2, damageFromSidekicks 0.1 and sidekick DPS 50 give (20 + 5) = 25,
        /// which distortion 1 and perk 1.98 turn into 49.5.
        /// </summary>
        public double tapDamage
        {
            get
            {
                return (baseDamage * damageMultiplier + (damageFromSidekicks * m_SidekickMenuModel.totalSidekickDps)) * distortionMultiplier * perkDamageMultiplier;
            }
        }

        #endregion

        /// <summary>
        /// Compares against nextLevelCost from the last UpdateModel, not a freshly computed price.
        /// </summary>
        public bool canAfford { get { return m_CurrencyModel.softCurrency >= nextLevelCost; } }
        public double baseDamage { get { return m_FormulaData.CalculateBaseTapDamage(level); } }

        /// <summary>
        /// Resets the critical values and multipliers to their bases, queues the three variation
        /// callbacks so views show the stored choices, and unlocks skills already reached without
        /// popups or onUnlockedSkill. UpdateModel comes last because it reads the values set here.
        /// </summary>
        public void Init()
        {
            criticalChance = m_FormulaData.m_BaseCriticalChance;
            damageMultiplier = 1d;
            criticalDamage = m_FormulaData.m_BaseCriticalDamage;
            costReduction = 1.0;
            damageFromSidekicks = 0;

            if (onGuitarVariationChange != null) { m_UpdateEvents.AddEvent(() => { onGuitarVariationChange(currentGuitarVariationID); }); }
            if (onBodyVariationChange != null) { m_UpdateEvents.AddEvent(() => { onBodyVariationChange(currentBodyVariationID); }); }
            if (onBandanaVariationChange != null) { m_UpdateEvents.AddEvent(() => { onBandanaVariationChange(currentBandanaVariationID); }); }

            var skillModels = m_MainHeroProgressSkillModelList.FindAll(x => { return (!x.isUnlocked && x.m_SkillData.levelThreshold <= level); });

            foreach (var skillModel in skillModels)
            {
                skillModel.isUnlocked = true;
            }

            //Call anything in the init function that needs to be called LAST.
            UpdateModel();
        }

        /// <summary>
        /// Keeps the stat at the highest tapDamage seen; reading tapDamage may rebuild the perk
        /// product first.
        /// </summary>
        public void CheckMaxDamage()
        {
            // Track the player's max tap damage
            m_StatTrackingModel[Data.StatTrackingData.EStatType.MaxTapDamage] = System.Math.Max(m_StatTrackingModel[Data.StatTrackingData.EStatType.MaxTapDamage], tapDamage);
        }

        /// <summary>
        /// Adds levels with no currency charge; the level setter raises the change event and the
        /// damage check before the stat and unlocks below.
        /// </summary>
        public void AddBonusLevels(int numBonusLevels)
        {
            this.level += numBonusLevels;

            // If this is a new personal record for levelling up, track it.
            m_StatTrackingModel[Data.StatTrackingData.EStatType.HighestRockulesLevel] = UnityEngine.Mathf.Max((int)m_StatTrackingModel[Data.StatTrackingData.EStatType.HighestRockulesLevel], level);

            var skillModels = m_DataContainer.mainHeroProgressSkillModelList.FindAll(x => { return (!x.isUnlocked && x.m_SkillData.levelThreshold <= level); });

            //unlock can only occur 1 time
            foreach (var skillModel in skillModels)
            {
                // isUnlocked keeps a skill from matching later calls, so each skill gets one popup
                // and one synchronous onUnlockedSkill call; the info text is formatted with
                // effectAmount × 100, so 0.25 gives 25.
                skillModel.isUnlocked = true;
                m_PopupModel.ShowPopup(string.Format(TextLocalizationHelper.ExpandLocPlaceholders(skillModel.m_SkillData.info), NumberStringGenerator.GetStringWithDecimals(skillModel.m_SkillData.effectAmount * 100.0)), skillModel.m_SkillData.skillName);
                if (null != onUnlockedSkill) { onUnlockedSkill(); }
            }

            UpdateModel();
        }

        /// <summary>
        /// Charges the nextLevelCost computed by the last UpdateModel for nextLevel levels, without
        /// consulting canAfford, and then recomputes both for the next purchase.
        /// </summary>
        public void LevelUp()
        {
            double currentLevelCost = nextLevelCost;

            this.level += nextLevel;

            // Track the player's highest level
            m_StatTrackingModel[Data.StatTrackingData.EStatType.HighestRockulesLevel] = UnityEngine.Mathf.Max((int)m_StatTrackingModel[Data.StatTrackingData.EStatType.HighestRockulesLevel], level);

            // Deduct the required gold
            m_CurrencyModel.SubtractSoftCurrency(currentLevelCost);

            var skillModels = m_DataContainer.mainHeroProgressSkillModelList.FindAll(x => { return ( !x.isUnlocked && x.m_SkillData.levelThreshold <= level ); } );
            foreach (var skillModel in skillModels)
            {
                skillModel.isUnlocked = true;
                m_PopupModel.ShowPopup(string.Format(TextLocalizationHelper.ExpandLocPlaceholders(skillModel.m_SkillData.info), NumberStringGenerator.GetStringWithDecimals(skillModel.m_SkillData.effectAmount * 100.0)), skillModel.m_SkillData.skillName);
                if (null != onUnlockedSkill) { onUnlockedSkill(); }
            }

            UpdateModel();
        }

        /// <summary>
        /// Relocks every skill and drops level to 1, which raises the change event, but nextLevel
        /// and nextLevelCost stay as they were until UpdateModel is called.
        /// </summary>
        public void Rewind()
        {
            this.level = 1;

            this.m_MainHeroProgressSkillModelList.ForEach(x => { x.isUnlocked = false; });
        }

        /// <summary>
        /// Prices the next purchase. In max mode it adds levels while their summed cost fits the
        /// soft currency; otherwise it buys the fixed count the denomination stands for, whatever
        /// the player holds.
        /// </summary>
        public void UpdateModel()
        {
            double totalCost = 0;
            double totalDamage = 0;

            int purchaseAmount = 0;
            // The denomination enum's integer value is used directly as the level count.
            int maxPurchaseAmount = (int)m_HeroMenuModel.denomination;

            if( m_HeroMenuModel.denomination == MenuModel.EDenomination.max )
            {
                double availableGold = m_CurrencyModel.softCurrency;
                while (true)
                {
                    double cost = m_FormulaData.CalculatHeroCost(level + purchaseAmount) * costReduction;
                    // With 100 gold and level costs 30, 40 and 50: 30 and 70 fit, 120 does not, so
                    // the loop stops at 2 levels costing 70.
                    if (cost + totalCost > availableGold)
                    {
                        // When not even one level fits, one level at its full cost is reported so
                        // a price can still be shown.
                        if (purchaseAmount == 0)
                        {
                            totalCost = cost;
                            purchaseAmount = 1;
                        }
                        break;
                    }
                    else
                    {
                        totalCost += cost;
                        ++purchaseAmount;
                    }
                }
            }
            else
            {
                while( purchaseAmount < maxPurchaseAmount )
                { totalCost += m_FormulaData.CalculatHeroCost(level + purchaseAmount) * costReduction; ++purchaseAmount; }
            }

            // Same formula as tapDamage, but with base damage taken at the level after the
            // purchase.
            totalDamage = ( m_FormulaData.CalculateBaseTapDamage(level + purchaseAmount)
                            * damageMultiplier
                            + ( damageFromSidekicks
                                * m_SidekickMenuModel.totalSidekickDps ) )
                            * distortionMultiplier
                            * perkDamageMultiplier;

            nextLevelCost = totalCost;
            nextLevel = purchaseAmount;
            tapDmgAdded = totalDamage - tapDamage;
        }
    }
}
