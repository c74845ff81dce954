/*
 * Holds the current enemy's health and the combat buffs that change it, applies hero taps and
 * other damage, and on a kill works out the soft-currency drop and optional boss loot. Health and
 * the last boss-drop time are stored in PersistentData so a fight survives a restart.
 * GameplayModel.SetGameplayState sets currentState first and then calls SetEnemyHealth or
 * SetBossHealth, so TakeDamage and OnEnemyDeath can branch on that state. The buff fields are
 * plain multipliers and flags set by other code and reset to neutral by Init. Results reach
 * listeners as closures handed to ViewUpdateEvents.AddEvent.
 */
namespace UI.Models
{
    using Data;
    using Gameplay.Models;
    using BelroLix.Domain;
    using Scripts;
    using System;
    using UnityEngine;

    /// <summary>
    /// Enemy model.
    /// </summary>
    public class EnemyModel
    {
        private PersistentData m_PersistentData;
        private ViewUpdateEvents m_UpdateEvents;
        private DataContainer m_DataContainer;

        #region Events

        public delegate void EnemyDeathCB(double softCurrencyReward, int numSoftCurrencyObjs, int remainder);

        public delegate void ExtendBossTimerCB(float extraTime);

        public delegate void OnTenTimesGoldEvent();

        public delegate void TakeDmgCB(double dmg, bool isCrit, bool isHero);

        public EnemyDeathCB onEnemyDeathEvent;
        public TakeDmgCB takeDamageEvent;
        public ExtendBossTimerCB onExtendBossTimer;
        public OnTenTimesGoldEvent onTenTimesGold;

        #endregion Events

        #region Properties

        /// <summary>
        /// One-shot flags: killOnSpawn kills the next spawned enemy and is then cleared; stopDamage
        /// makes TakeDamage ignore all hits until SetEnemyHealth clears it.
        /// </summary>
        public bool killOnSpawn;
        public bool stopDamage;
        public double extraGoldenFleeceChance;
        public bool oneTapKill;
        /// <summary>
        /// Set by ChooseGoldenFleeceEnemyTime and cleared only when a non-boss enemy dies, so it
        /// carries over to the next ordinary enemy.
        /// </summary>
        private bool m_isEnemyGoldenFleece;
        /// <summary>
        /// The multipliers start at 1 and the extra chance at 0, so an unbuffed enemy keeps its
        /// formula values; Init restores these defaults.
        /// </summary>
        public float bossTimerIncrease = 1;
        public double bossHealthReduction = 1;
        public double enemyHealthReduction = 1;
        public double extraBossDamage = 1;
        public double extraGoldenFleeceMultiplier = 1;
        private string m_KeyMaxEnemyHealth = "max_enemy_health";
        private string m_KeyEnemyHealth = "enemy_health";
        private string m_KeyLastBossDropTime = "key_last_boss_drop_time";
        private FormulaData m_FormulaData { get { return m_DataContainer.formulaData; } }
        private HeroModel m_MainHeroModel { get { return m_DataContainer.heroModel; } }
        private ProgressionModel m_ProgressionModel { get { return m_DataContainer.progressionModel; } }
        private CurrencyModel m_CurrencyModel { get { return m_DataContainer.currencyModel; } }
        private ConsumableDropRateData m_DropRateData { get { return m_DataContainer.dropRateData; } }
        private ConsumableDropRateModel m_DropRateModel { get { return m_DataContainer.dropRateModel; } }
        private InventoryModel m_InventoryModel { get { return m_DataContainer.inventoryModel; } }
        private CollectableManagerModel m_CollectableMgrModel { get { return m_DataContainer.collectableManagerModel; } }
        private StatTrackingModel m_StatTrackingModel { get { return m_DataContainer.statTrackingModel; } }
        private GameplayModel m_GameplayModel { get { return m_DataContainer.gameplayModel; } }
        private DailyDungeonModel m_DailyDungeonModel { get { return m_DataContainer.dailyDungeonModel; } }
        public double maxEnemyHealth
        {
            get { return m_PersistentData.GetValue(m_KeyMaxEnemyHealth, 0d); }
            set { m_PersistentData.SetValue(m_KeyMaxEnemyHealth, value); }
        }

        public float enemyHealthPercentage
        {
            get { return (float)(enemyHealth / maxEnemyHealth) * 100.0f; }
        }

        public double enemyHealth
        {
            get { return m_PersistentData.GetValue(m_KeyEnemyHealth, 0d); }
            set
            {
                // Health is clamped at 0 so overkill still leaves exactly 0, which is the value
                // TakeDamage checks to trigger death.
                double newHealthValue = value < 0 ? 0 : value;
                m_PersistentData.SetValue(m_KeyEnemyHealth, newHealthValue);
            }
        }

        public DateTime lastBossDropTime
        {
            get { return m_PersistentData.GetValue(m_KeyLastBossDropTime, DateTime.MinValue); }
            set { m_PersistentData.SetValue(m_KeyLastBossDropTime, value); }
        }

        #endregion Properties

        public EnemyModel(PersistentData persistentData, DataContainer dCont, ViewUpdateEvents updateEvents)
        {
            m_PersistentData = persistentData;
            m_DataContainer = dCont;
            m_UpdateEvents = updateEvents;
        }

        /// <summary>
        /// Drop chance rises linearly with time since the last boss drop, from 0 at the minimum gap
        /// to 1 at the maximum. Example: minimum 60 s, maximum 300 s, 180 s elapsed gives a
        /// threshold of 0.5. Before any drop, lastBossDropTime is MinValue, so the elapsed time
        /// clamps to the maximum and the threshold is 1.
        /// </summary>
        public bool BossLootRoll()
        {
            bool veredict = false;
            if (m_DropRateData.m_DropConsumables == true)
            {
                float ProbabilityRoll = UnityEngine.Random.Range(0.0f, 1.0f);
                float TimeSinceLastBossDrop = Mathf.Clamp((float)(DateTime.UtcNow - lastBossDropTime).TotalSeconds, m_DropRateData.m_MinTimeBetwenBossDrops, m_DropRateData.m_MaxTimeBetweenBossDrops);
                float TimeThreshold = (TimeSinceLastBossDrop - m_DropRateData.m_MinTimeBetwenBossDrops) / (m_DropRateData.m_MaxTimeBetweenBossDrops - m_DropRateData.m_MinTimeBetwenBossDrops);
                // A roll of exactly 0 is excluded, so a threshold of 0 (minimum gap not yet
                // passed) never drops loot.
                veredict = ProbabilityRoll > 0.0f && ProbabilityRoll <= TimeThreshold;
            }
            return veredict;
        }

        private float GetTotalGoldenFleeceChance()
        {
            // The base chance and the bonus are added, while the gold multiplier below is
            // multiplied.
            return (float)(m_FormulaData.m_GoldenFleeceBaseSpawnProbability + extraGoldenFleeceChance);
        }

        private double GetTotalGoldenFleeceMultiplier()
        {
            return m_FormulaData.m_GoldenFleeceBaseGoldMuliplier * extraGoldenFleeceMultiplier;
        }

        public void Init()
        {
            extraGoldenFleeceChance = 0;
            extraGoldenFleeceMultiplier = 1;
            bossTimerIncrease = 1;
            bossHealthReduction = 1;
            enemyHealthReduction = 1;
            extraBossDamage = 1;
        }

        public bool ChooseGoldenFleeceEnemyTime()
        {
            // Only ever sets the flag; a failed roll leaves an earlier true in place, and the
            // current flag is returned either way.
            if (GetTotalGoldenFleeceChance() > UnityEngine.Random.value)
            {
                m_isEnemyGoldenFleece = true;
            }
            return m_isEnemyGoldenFleece;
        }

        public void OnTap()
        {
            double dmgToDeal = m_MainHeroModel.tapDamage;
            bool isCrit = false;
            // See if this hit was a crit
            if (UnityEngine.Random.Range(0.0f, 1.0f) < m_MainHeroModel.criticalChance)
            {
                isCrit = true;
                dmgToDeal *= m_MainHeroModel.criticalDamage;
            }

            // Passed as a hero hit so listeners can tell taps from other sources; the tap is
            // counted even when TakeDamage ignores it.
            TakeDamage(dmgToDeal, isCrit, true);
            m_StatTrackingModel[StatTrackingData.EStatType.TapCount]++;
        }

        public void TakeDamage(double damage, bool isCrit = false, bool isHero = false, bool isSidekick = false)
        {
            if (stopDamage)
            {
                return;
            }
            // Hits on an already dead enemy are dropped, so OnEnemyDeath runs once per enemy.
            if (enemyHealth > 0)
            {
                // In boss states extraBossDamage scales the hit; oneTapKill is an else branch, so
                // it only works on ordinary enemies, where it sets damage to exactly the remaining
                // health.
                if (m_GameplayModel.currentState == EGameplayState.MiniBoss || m_GameplayModel.currentState == EGameplayState.MainBoss || m_GameplayModel.currentState == EGameplayState.DailyBoss)
                {
                    damage *= extraBossDamage;
                }
                else if (oneTapKill == true)
                {
                    damage = enemyHealth;
                }
                enemyHealth -= damage;
                // The stat records the full hit, including overkill. Example: 50 health and an 80
                // hit leave 0 health but add 80 to TotalDamageDone.
                m_StatTrackingModel[StatTrackingData.EStatType.TotalDamageDone] += damage;
                if (isCrit)
                {
                    m_StatTrackingModel[StatTrackingData.EStatType.TotalCriticalStrums]++;
                }
                if (takeDamageEvent != null)
                {
                    // The closure captures damage after the boss multiplier or one-tap change, so
                    // listeners see the value actually applied.
                    m_UpdateEvents.AddEvent(() => takeDamageEvent(damage, isCrit, isHero));
                }
                if (enemyHealth == 0)
                {
                    OnEnemyDeath();
                }
            }
        }

        private void OnEnemyDeath()
        {
            int numCoins = 0;
            double coinValue = 0;
            int remainder = 0;
            // Gold is based on the main stage outside the dungeon and on the dungeon's
            // difficultyLevel inside it.
            double baseMoneyDropped = m_ProgressionModel.GetValueDroppedForProgressionState(!m_GameplayModel.inDungeon ? m_ProgressionModel.stageProgression : m_DailyDungeonModel.difficultyLevel);
            switch (m_GameplayModel.currentState)
            {
                case EGameplayState.Progression:
                case EGameplayState.Grind:
                case EGameplayState.DailyProgression:
                    // UnityEngine.Random.Range with int arguments excludes the maximum, so the
                    // coin count lies from the minimum to one below the maximum.
                    numCoins = UnityEngine.Random.Range(m_FormulaData.m_MinNumEnemyCoins, m_FormulaData.m_MaxNumEnemyCoins);
                    if (m_isEnemyGoldenFleece == true)
                    {
                        numCoins = UnityEngine.Random.Range(m_FormulaData.m_MinGoldenFleeceCoins, m_FormulaData.m_MaxGoldenFleeceCoins);
                        // A golden fleece swaps in its own coin range and multiplier instead of
                        // the ordinary enemy multiplier, and clears the flag so the next enemy is
                        // ordinary.
                        baseMoneyDropped *= GetTotalGoldenFleeceMultiplier();
                        m_isEnemyGoldenFleece = false;
                        m_StatTrackingModel[StatTrackingData.EStatType.GoldenFleecesDefeated]++;
                    }
                    else
                    {
                        baseMoneyDropped *= m_CurrencyModel.enemyGoldMultiplier;
                        m_StatTrackingModel[StatTrackingData.EStatType.EnemiesDefeated]++;
                    }
                    break;

                case EGameplayState.MiniBoss:
                case EGameplayState.MainBoss:
                case EGameplayState.DailyBoss:
                    m_DataContainer.telemetryModel.BossDefeated();
                    numCoins = UnityEngine.Random.Range(m_FormulaData.m_MinNumBossCoins, m_DataContainer.formulaData.m_MaxNumBossCoins);
                    // Bosses get the formula's boss multiplier and the currency model's boss
                    // multiplier, and may drop a consumable; the drop time is only updated on a
                    // successful roll.
                    baseMoneyDropped *= m_FormulaData.m_BossGoldMultiplier;
                    baseMoneyDropped *= m_CurrencyModel.bossGoldMultiplier;
                    if (BossLootRoll() == true)
                    {
                        m_CollectableMgrModel.SpawnConsummable(m_DropRateModel.GetRandomConsumable());
                        lastBossDropTime = DateTime.UtcNow;
                    }
                    m_StatTrackingModel[StatTrackingData.EStatType.BossesDefeated]++;
                    break;
            }
            // Every kill then gets the general and online multipliers. The ten-times roll
            // multiplies gold by 10 but coins only by 3, so each coin is worth more.
            baseMoneyDropped = m_CurrencyModel.ApplyMultipliers(baseMoneyDropped);
            baseMoneyDropped *= m_CurrencyModel.onlineGoldMultiplier;
            if (UnityEngine.Random.Range(0.0f, 1.0f) < m_CurrencyModel.tenTimesGoldChance)
            {
                baseMoneyDropped *= 10;
                numCoins *= 3;
                if (onTenTimesGold != null)
                {
                    m_UpdateEvents.AddEvent(() => onTenTimesGold());
                }
            }
            // numCoins is passed by ref, so the count sent to listeners may differ from the one
            // rolled; the total is returned as a per-coin value plus a remainder.
            m_FormulaData.ComputeValueOfCoinsDropped(ref numCoins, baseMoneyDropped, out coinValue, out remainder);
            if (onEnemyDeathEvent != null)
            {
                // The first argument, named softCurrencyReward in the delegate, receives the
                // per-coin value computed above.
                m_UpdateEvents.AddEvent(() => onEnemyDeathEvent(coinValue, numCoins, remainder));
            }
        }

        public void SetEnemyHealth(int level)
        {
            // Spawning a normal enemy is the only place stopDamage is cleared; SetBossHealth
            // leaves it as it is.
            stopDamage = false;
            if (level == 1)
            {
                // Level 1 takes health from a fixed table indexed by battle progression, clamped
                // to its last entry. Example: three overrides and battleProgression 5 use index 2.
                maxEnemyHealth = m_FormulaData.levelOneEnemyHealthOverrides[Mathf.Min(m_ProgressionModel.battleProgression, m_FormulaData.levelOneEnemyHealthOverrides.Count - 1)];
            }
            else
            {
                maxEnemyHealth = m_FormulaData.CalculateEnemyHP(level) * enemyHealthReduction;
            }
            enemyHealth = maxEnemyHealth;
            if (killOnSpawn == true)
            {
                // In a non-boss state with oneTapKill off, full health as damage leaves exactly 0,
                // so this kill runs through OnEnemyDeath and pays out like a normal kill.
                TakeDamage(enemyHealth);
                killOnSpawn = false;
            }
        }

        public void SetBossHealth(int level)
        {
            maxEnemyHealth = m_FormulaData.CalculateBossHP(level) * bossHealthReduction;
            enemyHealth = maxEnemyHealth;

            // Resets the per-boss telemetry counters to one zeroed slot per skill and per
            // consumable model.
            m_DataContainer.telemetryModel.skillsUsedOnBoss = new int[m_DataContainer.skillModelList.Count];
            m_DataContainer.telemetryModel.consumablesUsedOnBoss = new int[m_DataContainer.consumableModelList.Count];

            if (killOnSpawn == true)
            {
                TakeDamage(enemyHealth);
                killOnSpawn = false;
            }
        }

        /// <summary>
        /// Only forwards the extra time to listeners; no timer or bossTimerIncrease is changed
        /// here.
        /// </summary>
        public void ExtendBossTimer(float addedTime)
        {
            if (onExtendBossTimer != null)
            {
                m_UpdateEvents.AddEvent(() => onExtendBossTimer(addedTime));
            }
        }
    }
}
