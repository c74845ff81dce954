/*
 * Central balance asset. It holds inspector-set bases and growth rates for enemy HP and gold, tap
 * and sidekick damage and costs, prestige rewards, coin counts and golden fleece odds. Its methods
 * turn a stage or level into a value. The stage and level formulas multiply a base by
 * GrowthRate.GetGrowthRate() raised to the stage or level, then floor the result.
 */
using UnityEngine;

using System.Collections.Generic;
using System;
using UI.Models;

public class FormulaData : ScriptableObject
{
    [System.Serializable]
    public struct GrowthRate
    {
        [Tooltip("The number of intervals it will take to increase by the growth factor.")]
        public double         m_GrowthInterval;
        [Tooltip("The amount by which the value will be multiplied over the course of the growth interval.")]
        public double         m_GrowthFactor;

        /// <summary>
        /// Turns "multiply by the factor over interval steps" into a per-step rate: a factor of 2
        /// over 10 steps gives 2^0.1 ≈ 1.0718. An interval of 0 makes the exponent infinite.
        /// </summary>
        public double         GetGrowthRate()  
        {
            return System.Math.Pow( m_GrowthFactor, 1.0 / m_GrowthInterval );
        }
    }

    public double       m_BaseEnemyHP;
    public GrowthRate   m_EnemyHPGrowthRate;

    public double       m_BaseEnemyGold;
    public GrowthRate   m_EnemyGoldGrowthRate;

    public double       m_BossGoldMultiplier;

    public float        m_BaseBossTimeLimit;

    public int          m_BaseEnemiesPerStage;

    public int          m_MinNumEnemyCoins;
    public int          m_MaxNumEnemyCoins;
    public int          m_MinNumBossCoins;
    public int          m_MaxNumBossCoins;

    public int          m_MinConsumableCoins; // Minimum number of consumable coins to spawn from consumable boss stage.
    public int          m_MaxConsumableCoins; // Maximum number of consumable coins to spawn from consumable boss stage.

    // PRESTIGE
    public int          m_MinPrestigeLevel = 15;
    public int          m_PrestigeOnboardingLevel;
    public int          m_PrestigeInterval;

    public GrowthRate   m_PrestigeGrowthRate;

    public double       m_PrestigeFudgeFactor = 10F;
    public double       m_PrestigeBonusIncomeValue;

    public float        m_PrestigePulseRatio = 1.1F;
    public int          m_PrestigePulseMinimum = 100;

    // HEROES

    public GrowthRate   m_TapDamageGrowthRate;
    public GrowthRate   m_SidekickDamageGrowthRate;
    public GrowthRate   m_SidekickCostGrowthRate;

    public double       m_TapDamageFudgeFactor;
    public double       m_SidekickDamageFudgeFactor;

    public double       m_BaseCriticalChance = 0.1F;
    public double       m_BaseCriticalDamage = 2F;

    public int          m_BaseTapUpgradeCost;
    public GrowthRate   m_TapUpgradeCostGrowthRate;

    public float        m_EnemyScale = 1.1F;
    public float        m_BossScale = 1.3F;

    public float        m_GoldenFleeceBaseSpawnProbability = 0.2F;
    public double       m_GoldenFleeceBaseGoldMuliplier = 1F;
    public int          m_MinGoldenFleeceCoins = 10;
    public int          m_MaxGoldenFleeceCoins = 20;
    /// <summary>
    /// Indexed by (stage - 1) mod 5 in CalculateBossHP, so it needs at least five entries; with
    /// these defaults every fifth stage gets 4x.
    /// </summary>
    public double[]     bossHPMods = {2, 2, 2, 2, 4};
    public ProgressionModel m_ProgressionModel;

    public List<double>   levelOneEnemyHealthOverrides;

    /// <summary>
    /// Stage 1 returns the floored base; stage n applies the growth rate n - 1 times.
    /// </summary>
    public double       CalculateEnemyHP( int stage )
    {
        return System.Math.Floor(m_BaseEnemyHP * System.Math.Pow(m_EnemyHPGrowthRate.GetGrowthRate(), stage - 1));
    }
    
    public double       CalculateBossHP( int stage )
    {
        // The C# remainder keeps the sign, so stage 0 or below gives a negative index and throws;
        // stages 1 to 5 map to indexes 0 to 4.
        int index = (stage - 1) % 5;
        double mod = bossHPMods[index];
        return CalculateEnemyHP( stage ) * mod;
    }
    
    public float        CalculateEnemyScale()                    
    { 
        return m_EnemyScale; 
    }
    
    public float        CalculateBossScale()                     
    {
        return m_BossScale; 
    }

    public double       CalculateEnemyGoldDropped( int stage )
    {
        // Adds stage - 1 on top of the floored growth term: base 10, rate 1.1 and stage 3 give 2 +
        // floor(12.1) = 14.
        return stage - 1 + System.Math.Floor( m_BaseEnemyGold * System.Math.Pow(m_EnemyGoldGrowthRate.GetGrowthRate(), stage - 1));
    }
    
    public double       CalculateBaseTapDamage( int level )      
    {
        // Damage grows linearly with level as well as exponentially; level 0 yields 0.
        return System.Math.Floor( m_TapDamageFudgeFactor * level * System.Math.Pow(m_TapDamageGrowthRate.GetGrowthRate(), level - 1));
    }
    
    public double       CalculatHeroCost( int level )            
    {
        // The exponent is level, not level - 1, so level 0 costs exactly the floored base.
        return System.Math.Floor( m_BaseTapUpgradeCost * System.Math.Pow(m_TapUpgradeCostGrowthRate.GetGrowthRate(), level));
    }

    public double       CalculateSidekickDPS( double startingDPS, int sidekickLevel )
    {
        // Level enters both linearly and as the exponent level - 1, as in tap damage; level 0
        // yields 0.
        return System.Math.Floor( m_SidekickDamageFudgeFactor * sidekickLevel * startingDPS * System.Math.Pow(m_SidekickDamageGrowthRate.GetGrowthRate(), sidekickLevel - 1));
    }
    
    public double       CalculateSidekickCost( double baseCost, int level )
    {
        // As in CalculatHeroCost, the exponent is the level itself, so level 0 costs the floored
        // baseCost.
        return System.Math.Floor(baseCost * System.Math.Pow(m_SidekickCostGrowthRate.GetGrowthRate(), level));
    }

    public int          CalculatePrestigeProgressReward(int maxStage)
    {
        // Only stages beyond m_MinPrestigeLevel count, clamped at 0.
        maxStage = System.Math.Max( 0, maxStage - m_MinPrestigeLevel );

        var intervals = System.Math.Floor( (double) maxStage / (double)m_PrestigeInterval );
        // Raises the interval count to the growth rate, not the rate to the count. With min level
        // 15, interval 5 and maxStage 40 there are 5 intervals; with rate 1 and fudge 10 that is
        // 50.
        return (int) System.Math.Floor( m_PrestigeFudgeFactor * (int)System.Math.Floor( System.Math.Pow( intervals, m_PrestigeGrowthRate.GetGrowthRate() ) ));
    }
    
    public void         ComputeValueOfCoinsDropped( ref int numCoins, double totalValue, out double coinValue, out int remainder )
    {
        // When the total is smaller than the coin count, the count is cut to the truncated total
        // and each coin is worth 1, so 3.7 over 10 coins becomes 3 coins of 1. numCoins is passed
        // by ref, so the caller sees the reduced count.
        if( totalValue < numCoins )
        {
            numCoins = (int) totalValue;
            coinValue = 1;
            remainder = 0;
        }
        else
        {
            // Even split, with the leftover reported separately: 47 over 10 coins gives 4 each and
            // a remainder of 7.
            coinValue = System.Math.Floor(totalValue / numCoins);
            remainder = (int)(totalValue % numCoins);
        }
    }
}
