using UnityEngine;

namespace Data
{
//  -------------------------------------------------------------------------
    public class StatTrackingData : ScriptableObject
    {
    //  ---------------------------------------------------------------------
        public enum EStatType
        {
            #region Stat Tracking Enum

            // amount of times tap button is pressed
            TapCount,
            // amount of times enemies are defeated
            EnemiesDefeated,
            // amount of times a boss enemy is defeated
            BossesDefeated,
            // amount of times a Golden Fleece enemy is defeated
            GoldenFleecesDefeated,
            // amount of cities that are cleared
            CitiesCleared,
            // number of times an Encore is triggered
            Encores,
            // total number of Stage Upgrades bought
            StageUpgradesBought,
            // total value of all Stage Upgrades bought
            StageUpgradeLevels,
            // total number of Bandmates recruited/bought
            BandmatesRecuited,
            // total levels of all Bandmates
            BandmateLevels,
            // amount of times any Skill is used
            SkillsUsed_Any,
            // amount of times Skill 1 is used
            SkillsUsed_1,
            // amount of times Skill 2 is used
            SkillsUsed_2,
            // amount of times Skill 3 is used
            SkillsUsed_3,
            // total amount of coins collected
            TotalCoinsCollected,
            // max amount of coins you can hold at one time
            MaxCoinsReached,
            // maximum DPS value achieved by Bandmates
            MaxBandmateDPS,
            // maximum damage value achieved by the main hero
            MaxTapDamage,
            // total damage done
            TotalDamageDone,
            // total amount of Consumables collected
            ConsumablesCollected_Any,
            // total amount of Consumables collected that the player has
            ConsumablesCollected_1,
            // total amount of Fans Fingers collected that the player has
            ConsumablesCollected_2,
            // total amount of Spikey Plectrums collected that the player has
            ConsumablesCollected_3,
            // total amount of Sweater Vests collected that the player has
            ConsumablesCollected_4,
            // total amount of Sonic Melonic collected that the player has
            ConsumablesCollected_5,
            // total amount of Outfit Unlocks collected that the player has
            OutfitsCollected,
            // consecutive amount of days played
            ConsecutiveDaysPlayed,
            // total amount of time spent playing the game
            TotalPlaytime,
            // total amount of Idle Abilities that have been used
            IdleAbilitiesUsed,
            // maximum amount of Fans the player has achieved
            MaxFans,
            // total amount of Fans used to buy things in the Rockules
            FansSacrificed,
            // total amount of Rockule gifts collected
            SatyrGiftsCollected,
            // highest gig that has been reached
            HighestGigReached,
            // maxiumum level reached in the Rockules
            HighestRockulesLevel,
            // maximum level reached by a Bandmate
            HighestBandmateLevel,
            // total amount of Critical Strum hits
            TotalCriticalStrums,
            // total amount of Rift Videos watched
            VideosWatched,
            // total amount of Daily Dungeons finished
            DailyDungeonsFinished,
            // amount of times the crit boost skill is used
            CritBoostsUsed,
            // amount of times the speed boost skill is used
            SpeedBoostsUsed,
            // amount of times the instant kill skill is used
            InstantKillsUsed,
            // amount of era changes
            EnemiesFled,
            // total number of Stage Upgrade level-ups bought
            PurchasedPerkUpgrades,
            // total Bandmate levels bought
            SidekickPurchases,
            // total amount of Consumables purchased
            consumablesPurchased,
            // amount of gold-on-tap Consumables purchased
            goldOnClicksPurchased,
            // amount of instant death Consumables purchased
            instantDeathConsumablesPurchased,
            // amount of extra fleece chance Consumables purchased
            increaseFleeceChancePurchased,
            // amount of skill cooldown reset Consumables purchased
            skillCooldownConsumablesPurchased,
            // amount of tap damage boost Consumables purchased
            tapDamageBoostConsumablesPurchased,

            #endregion
        }

    //  ---------------------------------------------------------------------
        #region Public Fields

        [SerializeField] private StatTrackingData.EStatType m_StatType;
        /// <summary>
        /// Both fields are private and have only getters, so these values are set only in the
        /// inspector or on the serialized asset.
        /// </summary>
        [SerializeField] private string m_LabelString;

        /// <summary>
        /// The EStatType values are serialized by their numeric position in the enum. Adding a new
        /// stat type anywhere except at the end shifts every later value and remaps both existing
        /// assets and saved stats.
        /// </summary>
        public StatTrackingData.EStatType statType
        {
            get { return this.m_StatType; }
        }

        public string labelString
        {
            get { return this.m_LabelString; }
        }

        #endregion
    }

}
