/*
 * Runs one consumable's effect, chosen by using m_ID as an index into the container's consumable
 * data list. The activation start time is persisted, and whether the consumable is active is
 * computed from the UTC clock, so a running timer survives restarts. After a load, Init reapplies
 * the stat changes of a consumable that is still active. UseConsumable carries any remaining time
 * forward and applies the effect. PerFrameUpdate, subscribed to the container's onModelUpdate,
 * pushes the remaining time to the view and calls EndEffect once a timed effect has lapsed. Timed
 * effects change shared hero and enemy values additively, so every ApplyEffect of one of them
 * needs exactly one matching EndEffect.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Data;
using Scripts;
using UnityEngine;

namespace UI.Models
{
public class ConsumableModel
{
    private string m_StartOfActivationKey = "start_of_activation_key";

    private BelroLix.Domain.PersistentData m_PersistentData;

    /// <summary>
    /// Index into the container's consumableData list. An out-of-range id makes m_ConsumableData
    /// throw.
    /// </summary>
    public int m_ID;

    DataContainer m_DataContainer;

    ViewUpdateEvents m_UpdateEvents;

    public delegate void OnConsumableUsed(int index, bool startTimer);
    /// <summary>
    /// The second argument tells the view whether to start a countdown. It is true for timed
    /// effects and false for instant ones.
    /// </summary>
    public OnConsumableUsed onConsumableUsed;

    public delegate void OnConsumableExpired(int index);
    public OnConsumableExpired onConsumableExpired;

    public delegate void UpdateTimerDelegate(int index, float timer);
    public UpdateTimerDelegate updateDurationTimer;

    /// <summary>
    /// Set by the timed effects, which either change a stat or need an expiry event. It is not
    /// persisted, so after a reload it only comes back when Init calls ApplyEffect again.
    /// </summary>
    private bool needsUndoing = false;

    //This is used for old saves where we need to create the starting consumable models
    public ConsumableModel(int id, DataContainer dCont, ViewUpdateEvents updateEvents, BelroLix.Domain.PersistentData persistentData)
    {
        m_ID = id;
        m_DataContainer = dCont;
        m_UpdateEvents = updateEvents;
        // From construction on, this ties PerFrameUpdate to the container's update tick.
        dCont.onModelUpdate += PerFrameUpdate;
        m_PersistentData = persistentData;
    }

	//This constructor is used by the UI to get the colors and sprites
    public ConsumableModel(int id, BelroLix.Domain.PersistentData persistentData, DataContainer dCont, ViewUpdateEvents updateEvents)
    {
        m_PersistentData = persistentData;
        m_ID = id;
        m_DataContainer = dCont;
        m_UpdateEvents = updateEvents;
        dCont.onModelUpdate += PerFrameUpdate;
    }

    public ConsumableData m_ConsumableData
    {
        get
        {
            // Read on every access rather than cached, so changes to the container's list are seen
            // immediately.
            return m_DataContainer.consumableData[m_ID];
        }
    }

    private EnemyModel m_EnemyModel
    {
        get
        {
            return m_DataContainer.enemyModel;
        }
    }

    public HeroModel m_HeroModel
    {
        get
        {
            return m_DataContainer.heroModel;
        }
    }

    public CurrencyModel m_CurrencyModel
    {
        get
        {
            return m_DataContainer.currencyModel;
        }
    }

    public Gameplay.Models.CollectableManagerModel m_CollectableManagerModel
    {
        get
        {
            return m_DataContainer.collectableManagerModel;
        }
    }

    public FormulaData m_FormulaData
    {
        get
        {
            return m_DataContainer.formulaData;
        }
    }

    public ProgressionModel m_ProgressionModel
    {
        get
        {
            return m_DataContainer.progressionModel;
        }
    }

    public List<SidekickModel> m_SidekickModelList
    {
        get
        {
            return m_DataContainer.sidekickModelList;
        }
    }

    public List<SkillModel> m_SkillModelList
    {
        get
        {
            return m_DataContainer.skillModelList;
        }
    }

    BuffPopupModel m_BuffPopupModel
    {
        get
        {
            return m_DataContainer.buffPopupModel;
        }
    }

    GameplayModel m_GameplayModel
    {
        get
        {
            return m_DataContainer.gameplayModel;
        }
    }

    DailyDungeonModel m_DailyDungeonModel
    {
        get
        {
            return m_DataContainer.dailyDungeonModel;
        }
    }

    public IdleFarmModel m_IdleFarmMode
    {
        get
        {
            return m_DataContainer.idleFarmModel;
        }
    }

    //start of activation persistent setter and default value
    public DateTime startOfActivation
    {
        get
        {
            // DateTime.MinValue marks "never activated". With that start, the elapsed time is
            // enormous, so GetDurationRemaining clamps to 0 and IsActive is false.
            return m_PersistentData.GetValue(m_StartOfActivationKey, DateTime.MinValue);
        }
        set
        {
            m_PersistentData.SetValue(m_StartOfActivationKey, value);
        }
    }


    public void Rewind()
    {
        // Undoes a running effect before the start time is cleared. Clearing first would make
        // IsActive false and leave the stat change in place.
        if (IsActive())
        {
            EndEffect();
        }
        needsUndoing = false;
        startOfActivation = DateTime.MinValue;
    }

    public void Init()
    {
        // Reapplies a still-running consumable's modifiers after a load. This goes through
        // ApplyEffect, so the buff popup shows again and onConsumableUsed is queued again.
        if (IsActive())
        {
            ApplyEffect();
        }
    }

    //------------------Consumable Logic------------------
    //Returns the duration remaining in seconds
    public float GetDurationRemaining()
    {
        // Example: with a duration of 30 s and a start 10 s ago, 20 s remain. With a start 40 s
        // ago, the result is -10, which is clamped to 0. A start in the future, set by
        // UseConsumable, gives more than the full duration.
        return (float)Math.Max(0.0, m_ConsumableData.m_EffectDuration - (DateTime.UtcNow - startOfActivation).TotalSeconds);
    }

    public bool IsActive()
    {
        return GetDurationRemaining() > 0.0f;
    }

    //Apply's the Consumables effect and starts the timer for effect
    private void ApplyEffect()
    {
        // The popup is shown for every effect, instant ones included.
        m_BuffPopupModel.ShowPopup(m_ConsumableData.GetFormatedAndLocalizedInfostring(), m_ConsumableData.m_ConsumableName);
        switch (m_ConsumableData.m_Effect)
        {
            case EConsumableEffect.GoldOnTap:
                if (onConsumableUsed != null)
                {
                    // Queued rather than called, so the view reacts on the update queue's own
                    // flush.
                    m_UpdateEvents.AddEvent(() => onConsumableUsed(m_ID, true));
                }
                needsUndoing = true;
                break;
            case EConsumableEffect.InstantDeath:
                if (onConsumableUsed != null)
                {
                    m_UpdateEvents.AddEvent(() => onConsumableUsed(m_ID, false));
                }
                // Kills the current enemy with damage equal to its remaining health. If there is
                // no enemy with health, killOnSpawn is set so the next spawned enemy takes the
                // effect instead.
                if (m_EnemyModel.enemyHealth > 0)
                {
                    m_EnemyModel.TakeDamage(m_EnemyModel.enemyHealth, false, false, false);
                }
                else
                {
                    //Makes sure that we don't have some weird issues where we try and kill the enemy when there is no enemy
                    m_EnemyModel.killOnSpawn = true;
                }
                break;
            case EConsumableEffect.TapDamageBoost:
                if (onConsumableUsed != null)
                {
                    m_UpdateEvents.AddEvent(() => onConsumableUsed(m_ID, true));
                }
                // Additive, so the exact same amount can be subtracted in EndEffect. For the same
                // reason, TapDamageBoost, ExtraFleeceChance and CritDamage must not be applied
                // twice without an EndEffect in between.
                m_HeroModel.distortionMultiplier += m_ConsumableData.m_EffectAmount;
                needsUndoing = true;
                break;
            case EConsumableEffect.ExtraFleeceChance:
                if (onConsumableUsed != null)
                {
                    m_UpdateEvents.AddEvent(() => onConsumableUsed(m_ID, true));
                }
                m_EnemyModel.extraGoldenFleeceChance += m_ConsumableData.m_EffectAmount;
                needsUndoing = true;
                break;
            case EConsumableEffect.ResetCooldowns:
                if (onConsumableUsed != null)
                {
                    m_UpdateEvents.AddEvent(() => onConsumableUsed(m_ID, false));
                }
                // Sets each skill's cooldown start to DateTime.MinValue, the same sentinel this
                // class uses for "never started".
                m_SkillModelList.ForEach(x => x.startOfCooldown = DateTime.MinValue);
                break;
            case EConsumableEffect.CritDamage:
                if (onConsumableUsed != null)
                {
                    m_UpdateEvents.AddEvent(() => onConsumableUsed(m_ID, true));
                }
                m_HeroModel.criticalDamage += m_ConsumableData.m_EffectAmount;
                needsUndoing = true;
                break;
            case EConsumableEffect.AddLevel:
                m_HeroModel.AddBonusLevels((int)m_ConsumableData.m_EffectAmount);
                break;
            case EConsumableEffect.AddLevelSidekicks:
                foreach(SidekickModel sidekick in m_SidekickModelList)
                {
                    // Only sidekicks that already have a level get the bonus. The inner loop adds
                    // one level per iteration. Example: an effect amount of 3 makes three
                    // AddBonusLevels(1) calls for each such sidekick.
                    if (sidekick.level > 0)
                    {
                        for (int i = 0; i < m_ConsumableData.m_EffectAmount; i++)
                        {
                            sidekick.AddBonusLevels(1);
                        }
                    }
                }
                break;
            case EConsumableEffect.OneTapEnemyKill:
                if (onConsumableUsed != null)
                {
                    m_UpdateEvents.AddEvent(() => onConsumableUsed(m_ID, true));
                }
                m_EnemyModel.oneTapKill = true;
                needsUndoing = true;
                break;
            case EConsumableEffect.QuarterOfFans:
                // Example: a prestige reward of 400 for the current stage times an effect amount
                // of 0.25 adds 100 prestige points. The int cast drops any fraction.
                m_ProgressionModel.prestigePoints += (int)(m_FormulaData.CalculatePrestigeProgressReward(m_ProgressionModel.stageProgression) * m_ConsumableData.m_EffectAmount);
                break;
            case EConsumableEffect.DayOfIdleGold:
                // The value passed is a tenth of the idle gold predicted for one day. Example: a
                // prediction of 50,000 passes 5,000.
                m_CollectableManagerModel.SpawnSoftCurrencyCoins(10, m_IdleFarmMode.PredictIdleCurrencyCollected(TimeSpan.FromDays(1)) * 0.1, 0);
                break;
        }
    }

    //Actually activates the consumable
    public void UseConsumable()
    {
        //if we have an activation that is still running
        if (IsActive())
        {
            //Undo the damage boost that was from a previous activation
            EndEffect();
        }

        //Set the start of the activation to now
        //Trying to set the procc time to include the previous one still running this should give us the time
        //we have left on the timer so we don't lose time or get it for free :P
        startOfActivation = (DateTime.UtcNow).Add(TimeSpan.FromSeconds(GetDurationRemaining()));

        //Apply the new effect
        ApplyEffect();
    }

    //The actual game logic for our consumable isn't running in the UI so this function is going to allow us to run
    //the sprawn logic
    public void SpawnGoldOnTap()
    {
        //if we are the right type and we are active
        if(m_ConsumableData.m_Effect == EConsumableEffect.GoldOnTap
            && IsActive())
        {
            // The base drop uses the dungeon difficulty while in a dungeon and the stage
            // progression otherwise.
            double value = m_DataContainer.progressionModel.GetValueDroppedForProgressionState(m_GameplayModel.inDungeon ? m_DailyDungeonModel.difficultyLevel : m_ProgressionModel.stageProgression);
            value = m_DataContainer.currencyModel.ApplyMultipliers(value);

            // The effect amount scales the gold after the currency multipliers have been applied.
            value *= m_ConsumableData.m_EffectAmount;

            float roll = UnityEngine.Random.Range(0f, 1f);

            // Example: a tenTimesGoldChance of 0.05 means a roll below 0.05, about 1 tap in 20,
            // gives ten times the gold.
            if( roll < m_DataContainer.currencyModel.tenTimesGoldChance )
                value *= 10;

            m_CollectableManagerModel.SpawnSoftCurrencyCoins(1, value, 0);
        }
    }

    //Effect is removed
    public void EndEffect()
    {
        // Reverses timed effects by subtracting the same amounts that ApplyEffect added. Effects
        // with no case here, such as InstantDeath or AddLevel, are left unchanged. GoldOnTap,
        // DayOfIdleGold and QuarterOfFans only queue the expiry event.
        switch (m_ConsumableData.m_Effect)
        {
            case EConsumableEffect.TapDamageBoost:
                m_HeroModel.distortionMultiplier -= m_ConsumableData.m_EffectAmount;
                if (onConsumableExpired != null)
                {
                    m_UpdateEvents.AddEvent(() => onConsumableExpired(m_ID));
                }
                break;
            case EConsumableEffect.ExtraFleeceChance:
                m_EnemyModel.extraGoldenFleeceChance -= m_ConsumableData.m_EffectAmount;
                if (onConsumableExpired != null)
                {
                    m_UpdateEvents.AddEvent(() => onConsumableExpired(m_ID));
                }
                break;
            case EConsumableEffect.GoldOnTap:
                if (onConsumableExpired != null)
                {
                    m_UpdateEvents.AddEvent(() => onConsumableExpired(m_ID));
                }
                break;
            case EConsumableEffect.CritDamage:
                m_HeroModel.criticalDamage -= m_ConsumableData.m_EffectAmount;
                if (onConsumableExpired != null)
                {
                    m_UpdateEvents.AddEvent(() => onConsumableExpired(m_ID));
                }
                break;
            case EConsumableEffect.OneTapEnemyKill:
                // Cleared outright rather than counted down, so any other source that set
                // oneTapKill is cleared as well.
                m_EnemyModel.oneTapKill = false;
                if (onConsumableExpired != null)
                {
                    m_UpdateEvents.AddEvent(() => onConsumableExpired(m_ID));
                }
                break;
            case EConsumableEffect.DayOfIdleGold:
                if (onConsumableExpired != null)
                {
                    m_UpdateEvents.AddEvent(() => onConsumableExpired(m_ID));
                }
                break;
            case EConsumableEffect.QuarterOfFans:
                if (onConsumableExpired != null)
                {
                    m_UpdateEvents.AddEvent(() => onConsumableExpired(m_ID));
                }
                break;
        }
    }


    /// <summary>
    /// Runs on every model update. The timer update is queued only while the consumable is active,
    /// and the lambda reads the remaining time when the queue runs.
    /// </summary>
    public void PerFrameUpdate()
    {
        if (IsActive())
        {
            if (updateDurationTimer != null)
            {
                m_UpdateEvents.AddEvent(() => updateDurationTimer(m_ID, GetDurationRemaining()));
            }
        }

        // Runs EndEffect only once per lapse. Clearing the flag stops later frames from
        // subtracting the modifier again.
        if (needsUndoing && !IsActive())
        {
            EndEffect();
            needsUndoing = false;
        }
    }
}
}
