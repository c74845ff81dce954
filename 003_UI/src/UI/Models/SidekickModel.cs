/*
 * Tracks one sidekick's level, damage and purchase price. Static stats come from the shared
 * DataContainer by id, and level, visibility and costume live in PersistentData. The constructor
 * builds one SidekickSkillModel per skill entry; Init resets the multipliers, and InitSkills then
 * lets unlocked skills add their buffs back onto them. UpdateModel must run before LevelUp,
 * because LevelUp spends the nextLevelCost and nextLevelIncrement that UpdateModel left. Setters
 * that change damage call CheckMaxDamage so the best-ever sidekick DPS stat stays current.
 */
using System;
using System.Collections.Generic;
using BelroLix.Domain;
using HfxLocalization.UI;
using Scripts;
using UnityEngine;
using Data;
using Extensions;
using Random = UnityEngine.Random;

namespace UI.Models {

    /**
     * Model corresponding to a Sidekick
     */
    public class SidekickModel
    {
        public delegate void OnHeroCB( int id );
        public delegate void OnAttackSpeedChangedCB(double speed);

        private PersistentData m_PersistentData;
        private ViewUpdateEvents m_UpdateEvents;
        private int m_ID;
        private List<SidekickSkillModel> m_SkillList = new List<SidekickSkillModel>();
        /// <summary>
        /// Divides the base attack speed. Skills such as the speed boost add to it, so 1 means no
        /// change.
        /// </summary>
        private double m_AttackSpeedModifier = 1;
        private DataContainer m_DataContainer;
        /// <summary>
        /// Starts at 1 and grows additively as skills add their buffAmount; for example, two 0.5
        /// buffs give 2.
        /// </summary>
        private double m_DamageMultiplier = 1;
        /// <summary>
        /// Marks the cached perk multiplier as stale, so the next read of perkDamageMultiplier
        /// recomputes it from the perk list.
        /// </summary>
        private bool m_PerkDamageDirty = true;
        private double m_PerkDamageMultiplier = 1;
        /// <summary>
        /// nextLevelIncrement, nextLevelCost and damageAdded describe the pending purchase as of
        /// the last UpdateModel call; outside UpdateModel, only Init writes nextLevelCost.
        /// </summary>
        public int nextLevelIncrement;
        public double nextLevelCost;
        public double damageAdded;
        /// <summary>
        /// Multiplies each per-level cost in UpdateModel once the level is above 0, and Init resets
        /// it to 1.
        /// </summary>
        public double costReduction = 1;
        public double dpsPercentage;
        public OnHeroCB onSidekickPurchasedCB;
        public OnHeroCB onSidekickReturnedCB;
        public OnHeroCB onSidekickLeveledUp;
        public OnHeroCB onSidekickUnlockedSkill;
        public OnAttackSpeedChangedCB onAttackSpeedChangedCB;

        //Persistent Data Keys 
        private string m_KeyLevel = "level";
        private string m_KeyIsHidden = "is_hidden";
        private string m_KeyCostumeId = "costume_id";

        public int id
        {
            get { return m_ID; } 
        }

        private FormulaData m_FormulaData { get { return m_DataContainer.formulaData; } }
        private SidekickMenuModel m_SidekickMenuModel { get { return m_DataContainer.sidekickMenuModel; } }
        private CurrencyModel m_CurrencyModel { get { return m_DataContainer.currencyModel; } }
        private StatTrackingModel m_StatTrackingModel { get { return m_DataContainer.statTrackingModel; } }
        private HeroModel m_HeroModel { get { return m_DataContainer.heroModel; } }
        private List<PerkModel> m_PerkModelList { get { return m_DataContainer.perkModelList; } }

        /// <summary>
        /// Indexes the shared sidekick data list by this model's id, so the id must be a valid
        /// index into that list.
        /// </summary>
        public Data.SidekickData sidekickData { get { return  m_DataContainer.sidekickDataList[m_ID]; } }

        public string heroName { get { return sidekickData.heroName; } }
        public string instumentName { get { return sidekickData.instrumentName; } }
        public double baseCost { get { return sidekickData.baseCost; } }
        public double startingDPS { get { return sidekickData.startingDPS; } }

        public Sprite boughtGraphic { get { return sidekickData.boughtGraphic; } }
        public Sprite unboughtGraphic { get { return sidekickData.unboughtGraphic; } }

        public GameObject heroModel { get { return sidekickData.heroModel; } }

        public List<SidekickSkillModel> skillList { get { return m_SkillList; } }
        /// <summary>
        /// For example, a base of 2 with a modifier of 1.5 gives 1.33, and a higher modifier gives
        /// a smaller value.
        /// </summary>
        public double attackSpeed { get { return sidekickData.baseAttackSpeed / attackSpeedModifier; } }

        public double attackSpeedModifier
        {
            get { return m_AttackSpeedModifier; }
            set
            {
                m_AttackSpeedModifier = value;
                if (onAttackSpeedChangedCB != null)
                {
                    // The lambda reads attackSpeed when the queued event runs, not when it is
                    // added, so it reports the value current at that time.
                    m_UpdateEvents.AddEvent(() => onAttackSpeedChangedCB(attackSpeed));
                }
                CheckMaxDamage();
            }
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
        /// Call this when perks change. Only the flag is set here; the product is rebuilt lazily on
        /// the next read.
        /// </summary>
        public void ResetPerkDamageMultiplier()
        {
           m_PerkDamageDirty = true;
        }

        public double perkDamageMultiplier
        {
            get { return (m_PerkDamageDirty ? UpdatePerkDamageMultiplier() : m_PerkDamageMultiplier); }
        }

        /// <summary>
        /// Starts at 1 and multiplies in totalExtraDamage for every perk with a level above 0, plus
        /// totalBonusAmount for perks whose buff is SidekickDamageMultiplier. For example, one
        /// leveled perk with extra damage 1.2 and that buff at 1.5 gives 1.8. Perks at level 0
        /// contribute nothing.
        /// </summary>
        private double UpdatePerkDamageMultiplier()
        {
            m_PerkDamageMultiplier = 1;
            for (int i = 0; i < m_PerkModelList.Count; i++)
            {
                if (m_PerkModelList[i].level > 0)
                {
                    m_PerkDamageMultiplier *= m_PerkModelList[i].totalExtraDamage;
                    m_PerkDamageMultiplier *= ((m_PerkModelList[i].perkData.m_Buff == PerkData.EPerkBuff.SidekickDamageMultiplier) ? m_PerkModelList[i].totalBonusAmount : 1);
                }
            }

            // The flag is cleared before CheckMaxDamage, so any read of perkDamageMultiplier
            // during that call returns the cached product instead of recomputing again.
            m_PerkDamageDirty = false;

            CheckMaxDamage();

            return m_PerkDamageMultiplier;
        }

    
        /// <summary>
        /// Raises the MaxBandmateDPS stat to the menu's current total sidekick DPS if that is
        /// higher and never lowers it, then lets the hero model run its own check.
        /// </summary>
        public void CheckMaxDamage()
        {
            m_StatTrackingModel[StatTrackingData.EStatType.MaxBandmateDPS] = System.Math.Max(m_SidekickMenuModel.totalSidekickDps, m_StatTrackingModel[StatTrackingData.EStatType.MaxBandmateDPS]);
            m_HeroModel.CheckMaxDamage();
        }

        public int level
        {
            // A sidekick that was never bought has no stored level and reads as 0.
            get { return m_PersistentData.GetValue( m_KeyLevel, 0 ); }
            set
            {
                m_PersistentData.SetValue( m_KeyLevel, value );
                CheckMaxDamage();
            }
        }

        /// <summary>
        /// DPS from level alone, before skill and perk multipliers are applied.
        /// </summary>
        public double baseDPS
        {
            get{
                return m_DataContainer.formulaData.CalculateSidekickDPS(startingDPS, level );
            }
        }
        
        public double totalDps
        {
            get
            {
                // For example, baseDPS 100, damageMultiplier 1.5 and a perk multiplier of 2 give
                // 300.
                return baseDPS * damageMultiplier * perkDamageMultiplier;
            }
        }

        public double strikeDamage
        {
            get
            {
                // Uses the base attack speed rather than attackSpeed, so speed boosts leave this
                // value unchanged; for example, 300 DPS with a base of 0.5 gives 150.
                return totalDps * sidekickData.baseAttackSpeed;
            }
        }

        public bool isVisable
        {
            get
            {
                // Stored under the is_hidden key. For a sidekick at level 0, Init writes true only
                // when the id is 0, and UpdateModel does nothing while this reads false.
                return m_PersistentData.GetValue( m_KeyIsHidden, false );
            }
            set
            {
                m_PersistentData.SetValue( m_KeyIsHidden, value );
            }
        }

        public bool canAfford
        {
            get
            {
                // Compares against nextLevelCost as last set by UpdateModel or Init, not against a
                // freshly computed price.
                return m_CurrencyModel.softCurrency >= nextLevelCost;
            }
        }

        public bool isPurchased
        {
            get
            {
                return level > 0;
            }
        }

        public int costumeId
        {
            get
            {
                return m_PersistentData.GetValue( m_KeyCostumeId, 0 );
            }
            set
            {
                m_PersistentData.SetValue( m_KeyCostumeId, value );
            }
        }

        public SidekickModel( int id, PersistentData persistentData, DataContainer dCont, ViewUpdateEvents updateEvents )
        {
            m_PersistentData = persistentData;
            m_UpdateEvents = updateEvents;
            m_DataContainer = dCont;
            m_ID = id;
            m_SkillList = new List<SidekickSkillModel>();
            // Each skill reads persistent data named hero_skill_model_ plus its index, so the
            // order of skillDataList decides which saved unlock flag each skill gets. Reordering
            // the entries would move saved unlocks between skills.
            for (int i = 0; i < sidekickData.skillDataList.Count; i++)
            {
                string persistentDataName = "hero_skill_model_" + i;
                SidekickSkillModel newModel = new SidekickSkillModel(sidekickData.skillDataList[i].skillData, m_DataContainer, m_ID, sidekickData.skillDataList[i].unlockLevel, persistentData.GetPeristentDataValue(persistentDataName));
                m_SkillList.Add(newModel);
            }
        }

        /// <summary>
        /// Resets the multipliers to 1 through their setters, which wipes any skill buffs.
        /// InitSkills must therefore run after this to add them back.
        /// </summary>
        public void Init()
        {
            attackSpeedModifier = 1;
            damageMultiplier = 1;
            costReduction = 1;

            if (level == 0)
            {
                costumeId = 0;
                // At level 0, only the sidekick with id 0 is made visible.
                isVisable = m_ID == 0;
                nextLevelCost = baseCost;
                
            }
            else if (onSidekickPurchasedCB != null)
            {
                // A sidekick already owned in the save announces itself as purchased so listeners
                // can show it.
                onSidekickPurchasedCB(m_ID);
            }
        }

        public void InitSkills()
        {
            // Each skill reapplies its buff if its stored unlock flag is set.
            m_SkillList.ForEach( x => x.Init() );
        }

        public void Rewind()
        {
            level = 0;
            // Clears each skill's unlock flag so the skills unlock again as levels are bought.
            m_SkillList.ForEach( x => x.Rewind() );

            if (onSidekickReturnedCB != null)
            {
                onSidekickReturnedCB(m_ID);
            }
        }

        /// <summary>
        /// Prices the next purchase and its DPS gain. Hidden sidekicks return early and keep their
        /// old values. At level 0 the offer is one level at baseCost.
        /// </summary>
        public void UpdateModel()
        {
            double totalCost = 0;
            int desiredLevel = 0;
            if( !isVisable )
            {
                return;
            }
            if(level == 0)
            {
                nextLevelCost = baseCost;
                damageAdded = m_FormulaData.CalculateSidekickDPS(startingDPS, 1) * damageMultiplier;
                nextLevelIncrement = 1;
            }
            else
            {
                int denom = (int)m_SidekickMenuModel.denomination;
                // Max mode buys as many levels as the current soft currency covers. For example,
                // with 100 currency and successive level costs of 30, 40 and 50, the loop takes 30
                // and 40 and stops at 50 because 120 exceeds 100, giving a cost of 70 for 2
                // levels.
                if( m_SidekickMenuModel.denomination == MenuModel.EDenomination.max )
                {
                    double softCurrency = m_CurrencyModel.softCurrency;
                    while( true )
                    {
                        double cost = m_FormulaData.CalculateSidekickCost( baseCost, level + desiredLevel ) * costReduction;
                        if( cost + totalCost <= softCurrency )
                        {
                            totalCost += cost;
                            ++desiredLevel;
                        }
                        else
                        {
                            // If not even one level is affordable, the offer still shows one level
                            // at its full price, so this branch leaves nextLevelIncrement at 1 or
                            // more.
                            if( desiredLevel == 0 )
                            {
                                desiredLevel = 1;
                                totalCost = cost;
                            }
                            break;
                        }
                    }
                }
                else
                {
                    if( level == 0 )
                    {
                        totalCost += baseCost * baseCost; //calclating what the cost is to level it up to 1
                        ++desiredLevel;
                    }
                    // Other denominations use the enum's integer value as the number of levels and
                    // add their costs one level at a time, starting from the current level.
                    for( ; desiredLevel < denom; ++desiredLevel )
                    {
                        totalCost += m_FormulaData.CalculateSidekickCost(baseCost, level + desiredLevel) * costReduction;
                    }
                }
                nextLevelCost = totalCost;
                // The projected DPS at the new level with the current multipliers, minus the
                // current totalDps; for example, 450 projected against 300 now gives 150.
                damageAdded = damageMultiplier * perkDamageMultiplier * m_FormulaData.CalculateSidekickDPS(startingDPS, level + desiredLevel) - totalDps;
                nextLevelIncrement = desiredLevel;
            }
        }

        /// <summary>
        /// Returns the fraction of the way from the last reached skill threshold to the next one.
        /// For example, thresholds 10, 25 and 50 at level 30 give start 25 and end 50, so 5/25 =
        /// 0.2. With no higher threshold, end equals start and 0 is returned. The lookups assume
        /// skillList is ordered by unlockLevel.
        /// </summary>
        public float GetNextSkillProgress()
        {
            SidekickSkillModel lastSkill = skillList.LastOrDefault(x => x.unlockLevel <= level);
            SidekickSkillModel nextSkill = skillList.FirstOrDefault(x => x.unlockLevel > level);

            int start = lastSkill == null ? 0 : lastSkill.unlockLevel;
            int end = nextSkill == null ? start : nextSkill.unlockLevel;

            float total = end - start;
            float progress = level - start;

            return total == 0 ? 0 : progress/total;
        }

        /// <summary>
        /// Grants levels for free, with no currency charge. The purchase stat adds
        /// numBonusLevels.
        /// </summary>
        public void AddBonusLevels(int numBonusLevels)
        {

            level += numBonusLevels;
            m_StatTrackingModel[StatTrackingData.EStatType.SidekickPurchases] += numBonusLevels;

            // Keeps the highest level any sidekick has reached, reading the stat as an int for the
            // comparison.
            m_StatTrackingModel[StatTrackingData.EStatType.HighestBandmateLevel] = Mathf.Max((int)m_StatTrackingModel[StatTrackingData.EStatType.HighestBandmateLevel], level);

            // Setting isUnlocked applies each skill's buff and shows its popup. One callback fires
            // per skill, so crossing two thresholds at once fires twice.
            var newUnlocks = skillList.Where( x => !x.isUnlocked && x.unlockLevel <= level ).ToList();
            for( int i = 0; i < newUnlocks.Count; i++ )
            {
                newUnlocks[i].isUnlocked = true;              
                if( onSidekickUnlockedSkill != null )
                {
                    onSidekickUnlockedSkill( m_ID );
                }
            }

            if( onSidekickLeveledUp != null )
            {
                onSidekickLeveledUp( m_ID );
            }

            // The hero model refreshes first, then this model recomputes the next offer at the new
            // level.
            m_DataContainer.heroModel.UpdateModel();
            UpdateModel();
        }

        public void LevelUp()
        {
            // On the first purchase, fires the purchase callback and counts a recruit before the
            // level changes.
            if( level == 0 )
            {
                if( onSidekickPurchasedCB != null )
                {
                    onSidekickPurchasedCB( m_ID );
                }
                m_StatTrackingModel[StatTrackingData.EStatType.BandmatesRecuited] += 1;

                // Names are stored wrapped in dashes so one name cannot match inside another; for
                // example, -Al- is not found in -Alan-. This way each sidekick's unlock is
                // reported to telemetry once.
                if( !m_DataContainer.telemetryModel.charactersPreviouslyUnlocked.Contains("-" + heroName + "-"))
                {
                    m_DataContainer.telemetryModel.charactersPreviouslyUnlocked += "-" + heroName + "-";

                    m_DataContainer.telemetryModel.ContentUnlocked( "sidekick", heroName);
                }
            }

            // Spends the offer from the last UpdateModel: the level rises by nextLevelIncrement
            // here, and nextLevelCost is charged further down, after skill unlocks.
            level += nextLevelIncrement;
            m_StatTrackingModel[StatTrackingData.EStatType.SidekickPurchases] += nextLevelIncrement;

            m_StatTrackingModel[StatTrackingData.EStatType.HighestBandmateLevel] = Mathf.Max((int)m_StatTrackingModel[StatTrackingData.EStatType.HighestBandmateLevel], level);

            var newUnlocks = skillList.Where( x => !x.isUnlocked && x.unlockLevel <= level ).ToList();
            for( int i = 0; i < newUnlocks.Count; i++ )
            {
                newUnlocks[i].isUnlocked = true;              
                if( onSidekickUnlockedSkill != null )
                {
                    onSidekickUnlockedSkill( m_ID );
                }
            }

            m_CurrencyModel.SubtractSoftCurrency( nextLevelCost );
            if( onSidekickLeveledUp != null )
            {
                onSidekickLeveledUp( m_ID );
            }

            m_DataContainer.heroModel.UpdateModel();
            UpdateModel();
        }
    }
}
