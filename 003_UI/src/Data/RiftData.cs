/*
 * Tuning asset for the satyr feature. It covers spawn timing: a base interval, random variability,
 * a first-spawn stage and delay, a decay curve over session time and a grind modifier. It also
 * covers ad offer timing, with its own decay curve and watch or skip adjustments. Alongside these
 * it holds weighted reward tables, currency amounts split into ad and non-ad sets, and dialog text
 * and icons. The asset only stores these values; no formula here combines them.
 */
using System;
using System.Collections.Generic;
using Extensions;
using UI.Models;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Data
{
    public class RiftData : ScriptableObject
    {
        /// <summary>
        /// One weighted entry per reward type, with a base weight and a minimum and a maximum
        /// weight.
        /// </summary>
        [Serializable]
        public struct RewardDropWeight
        {
            public RiftModel.ERiftRewardType rewardType;
            public float baseWeight;
            public float minWeight;
            public float maxWeight;
        }

        /// <summary>
        /// Same weight shape as RewardDropWeight, but keyed by a consumable asset instead of a
        /// reward type.
        /// </summary>
        [Serializable]
        public struct ConsumableDropWeight
        {
            public ConsumableData consumable;
            public float baseWeight;
            public float minWeight;
            public float maxWeight;
        }

        [Tooltip("The base time between satyr spawns, in seconds.")]
        public float baseTimeBetweenSpawns;

        [Tooltip("The time between satyr spawns will vary by plus or minus this amount, in seconds.")]
        public float spawnTimeVariability;

        [Tooltip("The satyr won't spawn until this stage is reached.")]
        public int firstSpawnStage;

        [Tooltip("The first satyr of each session will spawn after this much time, plus or minus the Spawn Time Variability.")]
        public float timeToFirstSpawn;

        [Tooltip("The time in seconds after session start it takes to reach maximum spawn decay.")]
        public float timeToMaxSpawnDecay;

        [Tooltip("The time between spawns is multiplied by this value while the player is grinding after failing or fleeing a boss.")]
        public float grindModifier;

        [Tooltip(
            "As the session length aproaches the time of maximum spawn decay, the base time between spawns will be multiplied by the corresponding amount on this curve. 0 being session start, 1 being max decay.")]
        public AnimationCurve satyrSpawnDecayRate;

        [Tooltip("The base time between ad offers, in seconds.")]
        public float baseTimeBetweenAdOffers;

        [Tooltip("The time between ad offers will vary by plus or minus this amount, in seconds.")]
        public float adOfferTimeVariability;

        [Tooltip("Watching an ad will decrease the ad offer decay by this many seconds.")]
        public float adWatchDecayModifier;

        [Tooltip("Declining an ad will increase the ad offer decay by this many seconds.")]
        public float adSkipDecayModifer;

        [Tooltip(
            "As the session length, modified by the decay modifier, approaches the time to maximum decay, the time between ad offers will be multiplied by the corresponding amount on this curve. 0 being session start and 1 being the time of max decay.")]
        public AnimationCurve adOfferDecayRate;

        [Tooltip("The time from session start, without modifiers, to reach maximum decay in the time between ad offers.")]
        public float timeToMaxAdDecay;

        [Tooltip("The length of time the satyr stays on screen.")]
        public float duration;

        [Tooltip("The satyr will not spawn within this many enemies of a boss fight.")]
        public int bossLockoutBuffer;

        /// <summary>
        /// Daily cap on hard currency, stored as an integer.
        /// </summary>
        public int maxHCPerDay;

        /// <summary>
        /// Weights for choosing among reward types.
        /// </summary>
        public List<RewardDropWeight> rewardDropWeights;

        /// <summary>
        /// Soft-currency reward without an ad: a base multiplier, a decay scalar, and nonAdNumcoins
        /// as the coin count. The ad set below has the same three parts.
        /// </summary>
        public float baseNonAdSoftCurrencyMultiplier;
        public float nonAdSoftCurrencyDecayScalar;

        public int nonAdNumcoins;

        public float baseAdSoftCurrencyMultiplier;
        public float adSoftCurrencyDecayScalar;

        public int adNumCoins;

        /// <summary>
        /// Hard-currency amounts are floats, each with its own decay scalar, split into non-ad and
        /// ad sets like the soft-currency values.
        /// </summary>
        public float baseNonAdHardCurrencyAmount;
        public float nonAdHardCurrencyDecayScalar;

        public float baseAdHardCurrencyAmount;
        public float adHardCurrencyDecayScalar;

        /// <summary>
        /// Separate consumable weight tables for non-ad and ad rewards.
        /// </summary>
        public List<ConsumableDropWeight> nonAdConsumableDropWeights;
        public List<ConsumableDropWeight> adConsumableDropWeights;

        /// <summary>
        /// Weight changes tied to accepting or declining an ad: one pair is general, and the other
        /// pair is named as consumable-specific.
        /// </summary>
        public float adAcceptWeightChange;
        public float adDeclineWeightChange;

        public float consumableSpecificAdAcceptWeightChange;
        public float consumableSpecificAdDeclineWeightChange;
        
        /// <summary>
        /// Dialog text and icons: soft- and hard-currency icons, plus a separate text and icon for
        /// rare consumable rewards.
        /// </summary>
        public string queryDialogText;
        public string claimDialogText;
        public Sprite scIcon;
        public Sprite hcIcon;
        public string queryRareConsummableRewardText;
        public Sprite rareConsummableIcon;
    }
}
