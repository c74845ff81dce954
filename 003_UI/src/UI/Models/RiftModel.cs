/*
 * Schedules when a satyr rift appears and picks the reward it grants, either directly or as an
 * ad-backed offer. The constructor copies the RiftData weight lists into dictionaries and starts a
 * session. After that, OnModelUpdate, hooked to the DataContainer's update event, advances two
 * decay timers and spawns or stops the satyr by comparing UTC timestamps. GenerateRewardOrAd hides
 * the satyr, decides whether an ad is offered and rolls the reward; ActivateReward grants it, and
 * OnConfirmAdWatched or OnAdDeclined shift the weights and schedule the next ad offer. View
 * notifications go through the ViewUpdateEvents queue, and the hard currency granted each UTC day
 * is persisted so it can be capped.
 */
using System;
using System.Collections.Generic;
using Data;
using Gameplay.Models;
using Scripts;
using UnityEngine;
using BelroLix.Domain;
namespace UI.Models
{
    public class RiftModel
    {
        /// <summary>
        /// Each reward kind has a NoAd and an Ad variant with its own weight.
        /// GetWeightedRandomRewardType only returns variants that match its isAd flag.
        /// </summary>
        public enum ERiftRewardType
        {
            SoftCurrency_NoAd = 0,
            HardCurrency_NoAd = 1,
            Consumable_NoAd = 2,
            SoftCurrency_Ad = 3,
            HardCurrency_Ad = 4,
            Consumable_Ad = 5
        }
        // We have keys stored in persistant data that need to carry over day to day
        const string k_totalDailyHCKey = "total_daily_HC_key";
        /// <summary>
        /// Holds the UTC time of the last StartSession call, used to detect that a new UTC day has
        /// begun.
        /// </summary>
        const string k_TimeOfLastSessionStartKey = "time_of_last_session_start_key";

        // Model vars
        private DataContainer m_DataContainer;
        private ViewUpdateEvents m_EventBus;
        private PersistentData m_PersistentData;
        private ERiftRewardType m_CurrentRewardType;
        private ConsumableData m_ConsumableAdRewardCached;
        /// <summary>
        /// isSatyrActive picks which branch OnModelUpdate runs. adActive blocks spawning in
        /// ShouldSpawnSatyr and is cleared by ActivateReward.
        /// </summary>
        public bool isSatyrActive, satyrClicked, adActive;
        /// <summary>
        /// Seconds of play since StartSession, capped at timeToMaxSpawnDecay; normalised to 0..1 it
        /// is the input to the spawn decay curve. m_AdOfferTimer works the same way against
        /// timeToMaxAdDecay, and an ad accept or decline also nudges it.
        /// </summary>
        private float m_SatyrTimer;
        private float m_AdOfferTimer;
        /// <summary>
        /// Set to DateTime.MaxValue while a satyr is shown, so no spawn deadline can pass until
        /// DetermineNextSpawnTime sets it again.
        /// </summary>
        private DateTime m_TimeOfNextSpawn;
        private DateTime m_TimeOfNextAdOffer;
        private DateTime m_TimeOfLastSatyr;
        /// <summary>
        /// Stays at DateTime.MinValue until GenerateRewardOrAd first offers an ad.
        /// </summary>
        private DateTime m_TimeOfLastAdOffer;

        // Algorythm Tables
        private Dictionary<ERiftRewardType, float> m_RewardTypeWeights;
        private Dictionary<ConsumableData, float> m_AdConsumableWeights;
        private Dictionary<ConsumableData, float> m_NonAdConsumableWeights;
        /// <summary>
        /// Limits ActivateReward to one grant per spawn; SpawnSatyr clears it.
        /// </summary>
        private bool m_RewardGiven = false;
        /// <summary>
        /// m_DataContainer is assigned first because m_RiftData and the other convenience
        /// properties read through it. m_PersistentData must be set before StartSession reads and
        /// writes the persisted keys. If a weight list has duplicate entries, later ones overwrite
        /// earlier ones in the dictionaries.
        /// </summary>
        public RiftModel(DataContainer dataContainer, ViewUpdateEvents viewEventBus, PersistentData persistentData)
        {
            m_DataContainer = dataContainer;
            m_EventBus = viewEventBus;
            m_DataContainer.onModelUpdate += OnModelUpdate;
            m_PersistentData = persistentData;
            m_TimeOfLastSatyr = DateTime.UtcNow;

            // Convert reward table from an editable list to a faster access dict
            m_RewardTypeWeights = new Dictionary<ERiftRewardType, float>();
            m_RiftData.rewardDropWeights.ForEach(x =>
            {
                m_RewardTypeWeights[x.rewardType] = x.baseWeight;
            });

            // Convert consumable tables from editable lists to faster access dicts
            m_AdConsumableWeights = new Dictionary<ConsumableData, float>();
            foreach (RiftData.ConsumableDropWeight w in m_RiftData.adConsumableDropWeights)
            {
                m_AdConsumableWeights[w.consumable] = w.baseWeight;
            }

            m_NonAdConsumableWeights = new Dictionary<ConsumableData, float>();
            foreach (RiftData.ConsumableDropWeight w in m_RiftData.nonAdConsumableDropWeights)
            {
                m_NonAdConsumableWeights[w.consumable] = w.baseWeight;
            }

            StartSession();
            isSatyrActive = false;
        }

        // Rift's model convenience refs
        public RiftData m_RiftData
        {
            get { return m_DataContainer.riftData; }
        }
        private FormulaData m_FormulaData
        {
            get { return m_DataContainer.formulaData; }
        }
        private ProgressionModel m_ProgressionModel
        {
            get { return m_DataContainer.progressionModel; }
        }
        private CollectableManagerModel m_CollectableMgrModel
        {
            get { return m_DataContainer.collectableManagerModel; }
        }
        private AdModel m_AdModel
        {
            get { return m_DataContainer.adModel; }
        }
        private InventoryModel m_InventoryModel
        {
            get { return m_DataContainer.inventoryModel; }
        }
        private ConsumableDropRateModel m_DropRateModel
        {
            get { return m_DataContainer.dropRateModel; }
        }
        private CurrencyModel m_CurrencyModel
        {
            get { return m_DataContainer.currencyModel; }
        }
        private StatTrackingModel m_StatTrackingModel
        {
            get { return m_DataContainer.statTrackingModel; }
        }
        private GameplayModel m_GameplayModel
        {
            get { return m_DataContainer.gameplayModel; }
        }

        // Getters for retrieving val of the current reward to display
        public ERiftRewardType currentRewardType
        {
            get { return m_CurrentRewardType; }
        }
        public ConsumableData consumableAdRewardCached
        {
            get { return m_ConsumableAdRewardCached; }
        }
        /// <summary>
        /// Persisted so the daily hard-currency cap survives restarts; StartSession zeroes it on a
        /// new UTC day.
        /// </summary>
        private int totalDailyHC
        {
            get { return m_PersistentData.GetValue(k_totalDailyHCKey, 0); }
            set { m_PersistentData.SetValue(k_totalDailyHCKey, value); }
        }
        DateTime m_TimeOfLastSessionStart
        {
            get { return m_PersistentData.GetValue(k_TimeOfLastSessionStartKey, DateTime.MinValue); }
            set { m_PersistentData.SetValue(k_TimeOfLastSessionStartKey, value); }
        }
        /// <summary>
        /// Scales the curve's change from its start value by a per-type scalar: factor = c(0) +
        /// (c(t) − c(0)) × scalar, where t is the matching timer normalised to 0..1. With c(0) = 1,
        /// c(t) = 0.4 and scalar 0.5, the factor is 0.7. That factor multiplies the base multiplier
        /// and the stage's gold drop after currency multipliers. Non-soft reward types give 0.
        /// </summary>
        public double softCurrencyReward
        {
            get
            {
                switch (currentRewardType)
                {
                    case ERiftRewardType.SoftCurrency_NoAd:
                        float timeToMaxDecayNorm_NoAd = Mathf.Clamp01(m_SatyrTimer / m_RiftData.timeToMaxSpawnDecay);
                        float noAdDecayValue = m_RiftData.satyrSpawnDecayRate.Evaluate(timeToMaxDecayNorm_NoAd);
                        noAdDecayValue -= m_RiftData.satyrSpawnDecayRate.Evaluate(0f);
                        noAdDecayValue *= m_RiftData.nonAdSoftCurrencyDecayScalar;
                        noAdDecayValue += m_RiftData.satyrSpawnDecayRate.Evaluate(0f);
                        return noAdDecayValue * m_RiftData.baseNonAdSoftCurrencyMultiplier * m_CurrencyModel.ApplyMultipliers(m_FormulaData.CalculateEnemyGoldDropped(m_ProgressionModel.stageProgression));

                    case ERiftRewardType.SoftCurrency_Ad:
                        float timeToMaxDecayNorm_Ad = Mathf.Clamp01(m_AdOfferTimer / m_RiftData.timeToMaxAdDecay);
                        float adDecayValue = m_RiftData.adOfferDecayRate.Evaluate(timeToMaxDecayNorm_Ad);
                        adDecayValue -= m_RiftData.adOfferDecayRate.Evaluate(0f);
                        adDecayValue *= m_RiftData.adSoftCurrencyDecayScalar;
                        adDecayValue += m_RiftData.adOfferDecayRate.Evaluate(0f);
                        return adDecayValue * m_RiftData.baseAdSoftCurrencyMultiplier * m_CurrencyModel.ApplyMultipliers(m_FormulaData.CalculateEnemyGoldDropped(m_ProgressionModel.stageProgression));
                }
                return 0;
            }
        }
        /// <summary>
        /// Uses the same curve blend as softCurrencyReward, but multiplies a flat base amount and
        /// truncates to int; a factor of 0.7 with a base of 10 gives 7. Non-hard types give 0. The
        /// result depends on live timers, so reads on different frames can differ.
        /// </summary>
        public int hardCurrencyReward
        {
            get
            {
                switch (currentRewardType)
                {
                    case ERiftRewardType.HardCurrency_NoAd:
                        float timeToMaxDecayNorm_NoAd = Mathf.Clamp01(m_SatyrTimer / m_RiftData.timeToMaxSpawnDecay);
                        float noAdDecayValue = m_RiftData.satyrSpawnDecayRate.Evaluate(timeToMaxDecayNorm_NoAd);
                        noAdDecayValue -= m_RiftData.satyrSpawnDecayRate.Evaluate(0f);
                        noAdDecayValue *= m_RiftData.nonAdHardCurrencyDecayScalar;
                        noAdDecayValue += m_RiftData.satyrSpawnDecayRate.Evaluate(0f);
                        return (int)(noAdDecayValue * m_RiftData.baseNonAdHardCurrencyAmount);

                    case ERiftRewardType.HardCurrency_Ad:
                        // This case uses the ad-offer timer, normalised against the ad decay
                        // time.
                        float timeToMaxDecayNorm_Ad = Mathf.Clamp01(m_AdOfferTimer / m_RiftData.timeToMaxAdDecay);
                        float adDecayValue = m_RiftData.adOfferDecayRate.Evaluate(timeToMaxDecayNorm_Ad);
                        adDecayValue -= m_RiftData.adOfferDecayRate.Evaluate(0f);
                        adDecayValue *= m_RiftData.adHardCurrencyDecayScalar;
                        adDecayValue += m_RiftData.adOfferDecayRate.Evaluate(0f);
                        return (int)(adDecayValue * m_RiftData.baseAdHardCurrencyAmount);
                }
                return 0;
            }
        }

        public delegate void RiftSpawnEvent();
        /// <summary>
        /// Queued on the event bus when a satyr spawns; onHideRiftEvent is queued the same way when
        /// the satyr is stopped.
        /// </summary>
        public RiftSpawnEvent onSpawnRiftRequestEvent;
        public delegate void RiftHideEvent();
        public RiftHideEvent onHideRiftEvent;


        #region Spawning/Selecting LOGIC

        /// <summary>
        /// Zeroes the daily hard-currency total when the last session started on an earlier UTC
        /// date. This is always the case on first run, when the stored default is
        /// DateTime.MinValue. The first spawn is then set to timeToFirstSpawn ±
        /// spawnTimeVariability seconds from now, e.g. 30 ± 5 gives 25–35 s. The first ad offer
        /// shares that deadline, and both decay timers restart at 0.
        /// </summary>
        public void StartSession()
        {
            if (m_TimeOfLastSessionStart.Date < DateTime.UtcNow.Date)
            {
                // Reset the total HC given
                totalDailyHC = 0;
            }
            m_TimeOfLastSessionStart = DateTime.UtcNow;
            float timeToFirstSpawn = m_RiftData.timeToFirstSpawn + UnityEngine.Random.Range(-m_RiftData.spawnTimeVariability, m_RiftData.spawnTimeVariability);
            m_TimeOfNextSpawn = DateTime.UtcNow + TimeSpan.FromSeconds(timeToFirstSpawn);
            m_TimeOfNextAdOffer = m_TimeOfNextSpawn;
            m_SatyrTimer = 0;
            m_AdOfferTimer = 0;
        }

        private void OnModelUpdate()
        {
            // Adds this frame's delta time and caps the result at the maximum decay time, so the
            // normalised timer never exceeds 1.
            m_SatyrTimer = Mathf.Min(m_RiftData.timeToMaxSpawnDecay, m_SatyrTimer += Time.deltaTime);
            m_AdOfferTimer = Mathf.Min(m_RiftData.timeToMaxAdDecay, m_AdOfferTimer += Time.deltaTime);

            if (!isSatyrActive)
            {
                // In the Grind state the wait since the last satyr is scaled by grindModifier.
                // With the last satyr at 0 s, the next spawn due at 100 s and a modifier of 0.5, a
                // spawn becomes eligible after 50 s. Other states use the unscaled deadline.
                var diffTime = m_TimeOfNextSpawn.Subtract(m_TimeOfLastSatyr);
                DateTime adjustedTime = m_TimeOfLastSatyr.Add(TimeSpan.FromSeconds(diffTime.TotalSeconds * m_RiftData.grindModifier));
                DateTime comparisonTimeSpawn = m_GameplayModel.currentState != EGameplayState.Grind ? m_TimeOfNextSpawn : adjustedTime;
                if (DateTime.UtcNow > comparisonTimeSpawn && ShouldSpawnSatyr())
                {
                    SpawnSatyr();
                }
            }
            else
            {
                // Stops the satyr once duration seconds have passed since it spawned. StopSatyr
                // does not itself set isSatyrActive back to false.
                double elapsedTime = (DateTime.UtcNow - m_TimeOfLastSatyr).TotalSeconds;
                if (elapsedTime >= m_RiftData.duration)
                {
                    StopSatyr();
                }
            }
        }

        /// <summary>
        /// All three checks must pass. Outside Grind, the boss check blocks spawning once
        /// battleProgression reaches 10 minus bossLockoutBuffer, e.g. from 8 upward with a buffer
        /// of 2.
        /// </summary>
        public bool ShouldSpawnSatyr()
        {
            // don't spawn satyr during ad
            if (adActive)
            {
                return false;
            }

            // don't spawn satyr before the first spawn stage
            if (m_ProgressionModel.stageProgression < m_RiftData.firstSpawnStage)
            {
                return false;
            }

            // don't spawn satyr near boss battles
            if (m_GameplayModel.currentState != EGameplayState.Grind && m_ProgressionModel.battleProgression >= 10 - m_RiftData.bossLockoutBuffer)
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// An ad is offered only if one is loaded, any ABeCPM test subject does not restrict
        /// offers, and the ad deadline has passed. The deadline uses the same Grind scaling as
        /// spawns, but is anchored on the last ad offer.
        /// </summary>
        private bool ShouldOfferAd()
        {
            if (!m_AdModel.adLoaded)
            {
                return false;
            }
            ABeCPM adTestSubj = m_DataContainer.abTestingModel.GetABTestSubject<ABeCPM>();
            if (adTestSubj != null && adTestSubj.RestrictAdRewardOffersAB())
            {
                return false;
            }

            var diffTime = m_TimeOfNextAdOffer.Subtract(m_TimeOfLastAdOffer);
            DateTime adjustedTime = m_TimeOfLastAdOffer.Add(TimeSpan.FromSeconds(diffTime.TotalSeconds * m_RiftData.grindModifier));
            DateTime comparisonTimeAd = m_GameplayModel.currentState != EGameplayState.Grind ? m_TimeOfNextAdOffer : adjustedTime;
            return DateTime.UtcNow >= comparisonTimeAd;
        }

        /// <summary>
        /// Marks the satyr active and resets the per-spawn click and reward flags. The next spawn
        /// is parked at DateTime.MaxValue until StopSatyr or ActivateReward reschedules it. The
        /// spawn time is the origin for the duration check in OnModelUpdate.
        /// </summary>
        public void SpawnSatyr()
        {
            isSatyrActive = true;
            satyrClicked = false;
            m_RewardGiven = false;
            m_TimeOfLastSatyr = DateTime.UtcNow;
            m_TimeOfNextSpawn = DateTime.MaxValue;
            ABeCPM adTestSubj = m_DataContainer.abTestingModel.GetABTestSubject<ABeCPM>();
            if (adTestSubj != null)
            {
                adTestSubj.firstSatyrSpawned = true;
                adTestSubj.satyrRestrictionDelay = DateTime.UtcNow;
            }

            if (onSpawnRiftRequestEvent != null)
            {
                m_EventBus.AddEvent(() => { onSpawnRiftRequestEvent(); });
            }
        }

        /// <summary>
        /// Restamps m_TimeOfLastSatyr with the stop time, which anchors the Grind-scaled wait for
        /// the next spawn.
        /// </summary>
        public void StopSatyr()
        {
            m_TimeOfLastSatyr = DateTime.UtcNow;
            DetermineNextSpawnTime();
            if (onHideRiftEvent != null)
            {
                m_EventBus.AddEvent(() => { onHideRiftEvent(); });
            }
        }

        /// <summary>
        /// Waits baseTimeBetweenSpawns ± spawnTimeVariability seconds, scaled by the spawn decay
        /// curve at the current satyr timer; 60 ± 10 with a curve value of 0.5 gives 25–35 s. The
        /// timer only grows until StartSession resets it, so the curve's shape sets how spawn
        /// spacing changes over a session.
        /// </summary>
        public void DetermineNextSpawnTime()
        {
            float timeToNextSpawn = m_RiftData.baseTimeBetweenSpawns + UnityEngine.Random.Range(-m_RiftData.spawnTimeVariability, m_RiftData.spawnTimeVariability);
            float timeToMaxDecayNorm = Mathf.Clamp01(m_SatyrTimer / m_RiftData.timeToMaxSpawnDecay);
            float timeMultiplier = m_RiftData.satyrSpawnDecayRate.Evaluate(timeToMaxDecayNorm);
            float actualTime = timeToNextSpawn * timeMultiplier;
            m_TimeOfNextSpawn = DateTime.UtcNow + TimeSpan.FromSeconds(actualTime);
        }
        /// <summary>
        /// Uses the same scheme as DetermineNextSpawnTime, with the ad-offer base time,
        /// variability, curve and timer.
        /// </summary>
        public void DetermineNextAdOfferTime()
        {
            float timeToNextAdOffer = m_RiftData.baseTimeBetweenAdOffers + UnityEngine.Random.Range(-m_RiftData.adOfferTimeVariability, m_RiftData.adOfferTimeVariability);
            float timeToMaxDecayNorm = Mathf.Clamp01(m_AdOfferTimer / m_RiftData.timeToMaxAdDecay);
            float timeMultiplier = m_RiftData.adOfferDecayRate.Evaluate(timeToMaxDecayNorm);
            float actualTime = timeToNextAdOffer * timeMultiplier;
            m_TimeOfNextAdOffer = DateTime.UtcNow + TimeSpan.FromSeconds(actualTime);
        }

        #endregion

        /// <summary>
        /// Sums the weights, rolls in [0, total] and returns the key whose running band contains
        /// the roll. With weights 1 and 3, a roll of 2.5 selects the second key (band 1–4). If no
        /// band matches, a uniformly random key is returned. An empty table makes ElementAt throw,
        /// so each table needs at least one entry.
        /// </summary>
        private ConsumableData GetWeightedConsumableRoll(Dictionary<ConsumableData, float> weightTable)
        {
            float totalWeight = 0;
            foreach (float val in weightTable.Values)
            {
                totalWeight += val;
            }

            float weightedRoll = UnityEngine.Random.Range(0f, totalWeight);

            float sum = 0f;
            foreach (ConsumableData key in weightTable.Keys)
            {
                if (weightedRoll >= sum && weightedRoll <= sum + weightTable[key])
                {
                    return key;
                }

                sum += weightTable[key];
            }

            return System.Linq.Enumerable.ElementAt(weightTable.Keys, UnityEngine.Random.Range(0, weightTable.Count));
        }

        public void ActivateReward()
        {
            if (m_RewardGiven)
            {
                return;
            }
            // Set before anything is granted, so a second call for the same spawn returns early.
            m_RewardGiven = true;
            adActive = false;

            // Collecting the reward counts as the satyr's end for scheduling, so the next spawn is
            // timed from now.
            m_TimeOfLastSatyr = DateTime.UtcNow;
            DetermineNextSpawnTime();

            m_StatTrackingModel[StatTrackingData.EStatType.SatyrGiftsCollected]++;

            switch (m_CurrentRewardType)
            {
                case ERiftRewardType.Consumable_NoAd:
                case ERiftRewardType.Consumable_Ad:
                    m_CollectableMgrModel.SpawnConsummable(m_ConsumableAdRewardCached);
                    break;

                case ERiftRewardType.SoftCurrency_Ad:
                    int numCoins = m_RiftData.adNumCoins;
                    double valueOfCoinDrop;
                    int numFinalCoins;
                    // numCoins is passed by ref, so the formula can change the coin count before
                    // the spawn uses it.
                    m_FormulaData.ComputeValueOfCoinsDropped(ref numCoins, softCurrencyReward, out valueOfCoinDrop, out numFinalCoins);
                    m_CollectableMgrModel.SpawnSoftCurrencyCoins(numCoins, valueOfCoinDrop, numFinalCoins);
                    break;

                case ERiftRewardType.SoftCurrency_NoAd:
                    int numCoinsNoAd = m_RiftData.nonAdNumcoins;
                    double valueOfCoinDropNoAd;
                    int numFinalCoinsNoAd;
                    m_FormulaData.ComputeValueOfCoinsDropped(ref numCoinsNoAd, softCurrencyReward, out valueOfCoinDropNoAd, out numFinalCoinsNoAd);
                    m_CollectableMgrModel.SpawnSoftCurrencyCoins(numCoinsNoAd, valueOfCoinDropNoAd, numFinalCoinsNoAd);
                    break;

                case ERiftRewardType.HardCurrency_Ad:
                    m_CollectableMgrModel.SpawnHardCurrencyCoins(hardCurrencyReward);
                    // Added to the persisted daily total that GetWeightedRandomRewardType checks
                    // against maxHCPerDay.
                    totalDailyHC += hardCurrencyReward;
                    break;

                case ERiftRewardType.HardCurrency_NoAd:
                    m_CollectableMgrModel.SpawnHardCurrencyCoins(hardCurrencyReward);
                    totalDailyHC += hardCurrencyReward;
                    break;
            }
        }

        /// <summary>
        /// Reads the three weights for the requested variant. All six reward types must be present
        /// in rewardDropWeights, or the dictionary lookup throws.
        /// </summary>
        private ERiftRewardType GetWeightedRandomRewardType(bool isAd)
        {
            // Ab test the reward chance
            float softReward = isAd ? m_RewardTypeWeights[ERiftRewardType.SoftCurrency_Ad] : m_RewardTypeWeights[ERiftRewardType.SoftCurrency_NoAd];
            float hardReward = isAd ? m_RewardTypeWeights[ERiftRewardType.HardCurrency_Ad] : m_RewardTypeWeights[ERiftRewardType.HardCurrency_NoAd];
            float consumableReward = isAd ? m_RewardTypeWeights[ERiftRewardType.Consumable_Ad] : m_RewardTypeWeights[ERiftRewardType.Consumable_NoAd];
            if (isAd)
            {
                // For ad rolls, an ABAdWatches subject can force a target probability p for one
                // type. That type's weight becomes p × (sum of the other two) / (1 − p), so it
                // takes share p of the total. With p = 0.5 and other weights 2 and 3, the target
                // weight becomes 5 out of 10. A p of 1 or more sets the target weight to 1 and the
                // others to 0.
                ABAdWatches targetting = m_DataContainer.abTestingModel.GetABTestSubject<ABAdWatches>();
                if (targetting != null)
                {
                    if (targetting.GetRewardType() == ERiftRewardType.SoftCurrency_Ad)
                    {
                        float desiredProbability = targetting.GetTargettedProbability();
                        if (desiredProbability < 1f)
                        {
                            float scalar = (hardReward + consumableReward) / (1f - desiredProbability);
                            softReward = desiredProbability * scalar;
                        }
                        else
                        {
                            softReward = 1f;
                            hardReward = 0f;
                            consumableReward = 0f;
                        }
                    }
                    else if (targetting.GetRewardType() == ERiftRewardType.HardCurrency_Ad)
                    {
                        float desiredProbability = targetting.GetTargettedProbability();
                        if (desiredProbability < 1f)
                        {
                            float scalar = (softReward + consumableReward) / (1f - desiredProbability);
                            hardReward = desiredProbability * scalar;
                        }
                        else
                        {
                            hardReward = 1f;
                            softReward = 0f;
                            consumableReward = 0f;
                        }
                    }
                    else
                    {
                        float desiredProbability = targetting.GetTargettedProbability();
                        if (desiredProbability < 1f)
                        {
                            float scalar = (softReward + hardReward) / (1f - desiredProbability);
                            consumableReward = desiredProbability * scalar;
                        }
                        else
                        {
                            consumableReward = 1f;
                            hardReward = 0f;
                            softReward = 0f;
                        }
                    }
                }
            }

            // Once the daily cap is reached, hard currency cannot be rolled. This check runs after
            // the AB adjustment, so it overrides it.
            if (totalDailyHC >= m_RiftData.maxHCPerDay)
            {
                hardReward = 0f;
            }

            // Choose one of the 3 options weighted
            float totalWeight = hardReward + softReward + consumableReward;
            // The bands are soft [0, soft], then hard up to soft + hard, then consumable. A total
            // of zero rolls 0 and picks soft.
            float weightedRoll = UnityEngine.Random.Range(0f, totalWeight);

            if (weightedRoll <= softReward)
            {
                return isAd ? ERiftRewardType.SoftCurrency_Ad : ERiftRewardType.SoftCurrency_NoAd;
            }
            else if (weightedRoll <= hardReward + softReward)
            {
                return isAd ? ERiftRewardType.HardCurrency_Ad : ERiftRewardType.HardCurrency_NoAd;
            }

            return isAd ? ERiftRewardType.Consumable_Ad : ERiftRewardType.Consumable_NoAd;
        }

        /// <summary>
        /// Raises the offered type's weight by adAcceptWeightChange, capped at its maxWeight. For a
        /// consumable ad it also raises that consumable's own weight. These adjusted weights last
        /// only for this instance's lifetime.
        /// </summary>
        public void OnConfirmAdWatched()
        {
            RiftData.RewardDropWeight rewardTypeDWD = m_RiftData.rewardDropWeights.Find(x => x.rewardType == m_CurrentRewardType);
            m_RewardTypeWeights[m_CurrentRewardType] = Mathf.Min(m_RewardTypeWeights[m_CurrentRewardType] + m_RiftData.adAcceptWeightChange, rewardTypeDWD.maxWeight);
            if (m_CurrentRewardType == ERiftRewardType.Consumable_Ad)
            {
                RiftData.ConsumableDropWeight consumableWD = m_RiftData.adConsumableDropWeights.Find(x => x.consumable == m_ConsumableAdRewardCached);
                m_AdConsumableWeights[m_ConsumableAdRewardCached] = Math.Min(m_AdConsumableWeights[m_ConsumableAdRewardCached] + m_RiftData.consumableSpecificAdAcceptWeightChange, consumableWD.maxWeight);
            }

            // Do adjust tp ad offer timer
            m_AdOfferTimer = Mathf.Clamp(m_AdOfferTimer + m_RiftData.adWatchDecayModifier, 0, m_RiftData.timeToMaxAdDecay);
            DetermineNextAdOfferTime();
        }

        /// <summary>
        /// Adds adDeclineWeightChange to the offered type's weight, floored at minWeight. For a
        /// consumable ad, it also subtracts consumableSpecificAdDeclineWeightChange from that
        /// consumable's weight when it is in the ad table.
        /// </summary>
        public void OnAdDeclined()
        {
            RiftData.RewardDropWeight rewardTypeDWD = m_RiftData.rewardDropWeights.Find(x => x.rewardType == m_CurrentRewardType);
            m_RewardTypeWeights[m_CurrentRewardType] = Mathf.Max(m_RewardTypeWeights[m_CurrentRewardType] + m_RiftData.adDeclineWeightChange, rewardTypeDWD.minWeight);
            if (m_CurrentRewardType == ERiftRewardType.Consumable_Ad)
            {
                RiftData.ConsumableDropWeight consumableWD = m_RiftData.adConsumableDropWeights.Find(x => x.consumable == m_ConsumableAdRewardCached);
                if (m_AdConsumableWeights.ContainsKey(m_ConsumableAdRewardCached))
                {
                    m_AdConsumableWeights[m_ConsumableAdRewardCached] = Math.Max(m_AdConsumableWeights[m_ConsumableAdRewardCached] - m_RiftData.consumableSpecificAdDeclineWeightChange, consumableWD.minWeight);
                }
            }

            // Do adjust tp ad offer timer
            m_AdOfferTimer = Mathf.Clamp(m_AdOfferTimer + m_RiftData.adSkipDecayModifer, 0, m_RiftData.timeToMaxAdDecay);
            DetermineNextAdOfferTime();
        }

        /// <summary>
        /// Generates a reward based on a weighted distribution
        /// Returns Whether or not to actually show the ad
        /// </summary>
        public bool GenerateRewardOrAd()
        {
            // Stopping first hides the satyr and schedules the next spawn before the reward is
            // chosen.
            StopSatyr();
            // Cleared so a non-consumable reward keeps no consumable left over from an earlier
            // roll.
            m_ConsumableAdRewardCached = null;
            bool shouldShowAd = ShouldOfferAd();

            m_CurrentRewardType = GetWeightedRandomRewardType(shouldShowAd);
            if (m_CurrentRewardType == ERiftRewardType.Consumable_Ad || m_CurrentRewardType == ERiftRewardType.Consumable_NoAd)
            {     
                    // Retrieve a weighted consumable type
                    m_ConsumableAdRewardCached = GetWeightedConsumableRoll(shouldShowAd ? m_AdConsumableWeights : m_NonAdConsumableWeights);
            }
            if (shouldShowAd)
            {
                // Stamped only when an ad is offered; it anchors the Grind-scaled ad deadline in
                // ShouldOfferAd.
                m_TimeOfLastAdOffer = DateTime.UtcNow;
            }
            return shouldShowAd;
        }
    }
}
