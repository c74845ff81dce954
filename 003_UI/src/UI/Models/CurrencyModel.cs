/*
 * Persists soft currency (gold) and hard currency through PersistentData and tells views about
 * changes through queued update events. A soft-currency write clamps negatives to zero, refreshes
 * every sidekick model and the hero model, and queues onSoftCurrencyChangedEvent. A hard-currency
 * write clamps in the same way and queues its own event. The gold multiplier fields live only at
 * runtime, are reset by Init, and are written from outside this class. ApplyMultipliers combines
 * goldMultiplier, the idle boost and the prestige bonus into a final gold amount.
 */
using BelroLix.Domain;
using Scripts;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace UI.Models
{
public class CurrencyModel
{
	/// <summary>
	/// Save keys. Changing either one leaves existing saved balances unread, and the getters fall
	/// back to 0.
	/// </summary>
	private const string k_KeyGoldAmount = "soft_currency";
    private const string k_KeyHardCurrencyAmount = "key_hard_currency";

    private PersistentData m_PersistentData;

    private ViewUpdateEvents m_UpdateEvents;

    private DataContainer m_DataContainer;

    public delegate void OnCurrencyChangedEvent(double goldAmount);
    public OnCurrencyChangedEvent onSoftCurrencyChangedEvent;

    public delegate void OnHardCurrencyChanged(int hcAmount);
    public OnHardCurrencyChanged onHardCurrencyChangedEvent;

    /// <summary>
    /// Not persisted, and Init resets all of them to neutral values. Only goldMultiplier is read by
    /// ApplyMultipliers.
    /// </summary>
    public double goldMultiplier = 1.0f;
    public double enemyGoldMultiplier = 1.0f;
    public double bossGoldMultiplier = 1.0f;
    public double onlineGoldMultiplier = 1.0f;
    /// <summary>
    /// A probability from 0 to 1, read by the consumable gold-on-tap roll.
    /// </summary>
    public double tenTimesGoldChance = 0.0f;

    //-------------------------------Fields-------------------------------

    private FormulaData m_FormulaData
    {
        get
        {
            return m_DataContainer.formulaData;
        }
    }

    private IdleAbilityModel m_IdleAbilityModel
    {
        get
        {
            return m_DataContainer.idleAbilityModel;
        }
    }

    private StatTrackingModel m_StatTrackingModel
    {
        get
        {
            return m_DataContainer.statTrackingModel;
        }
    }

    private HeroModel m_HeroModel
    {
        get
        {
            return m_DataContainer.heroModel;
        }
    }

    private List<SidekickModel> m_SidekickModelList
    {
        get
        {
            return m_DataContainer.sidekickModelList;
        }
    }

    public double softCurrency
    {
        get
        {
            return m_PersistentData.GetValue(k_KeyGoldAmount, 0.0);
        }
        set
        {
            // Clamps with a warning. Example: setting -5 stores 0.
            if (value < 0.0d)
            {
                value = 0.0d;
                Debug.LogWarning("Negative money!");
            }

            m_PersistentData.SetValue(k_KeyGoldAmount, value);

            // Every write refreshes all sidekicks and then the hero, so each change of gold costs
            // work in proportion to the sidekick count.
            for (int i = 0; i < m_SidekickModelList.Count; i++)
            {
                m_SidekickModelList[i].UpdateModel();
            }
            m_HeroModel.UpdateModel();

            if (onSoftCurrencyChangedEvent != null)
            {
                // The lambda reads softCurrency when the queue runs, so listeners get the balance
                // at that moment, which may include later writes.
                m_UpdateEvents.AddEvent(() => onSoftCurrencyChangedEvent(softCurrency));
            }
        }
    }

    public int hardCurrency
    {
        get
        {
            return m_PersistentData.GetValue(k_KeyHardCurrencyAmount, 0);
        }
        set
        {
            if (value < 0)
            {
                value = 0;
                Debug.LogWarning("Negative hard currency!");
            }

            m_PersistentData.SetValue(k_KeyHardCurrencyAmount, value);

            if (onHardCurrencyChangedEvent != null)
            {
                // Like the soft-currency event, this reports the balance read when the queued call
                // runs.
                m_UpdateEvents.AddEvent(() => onHardCurrencyChangedEvent(hardCurrency));
            }
        }
    }

    public CurrencyModel (PersistentData persistentData, ViewUpdateEvents updateEvents, DataContainer dataContainer)
	{
		m_PersistentData = persistentData;
        m_UpdateEvents = updateEvents;
        m_DataContainer = dataContainer;
    }

    //Adds to the amount of money you have
    public void AddSoftCurrency(double value)
    {
        softCurrency += value;

        // The total collected grows by the amount added. The peak is compared after the add, so a
        // new high balance is recorded immediately.
        m_StatTrackingModel[Data.StatTrackingData.EStatType.TotalCoinsCollected] += value;
        m_StatTrackingModel[Data.StatTrackingData.EStatType.MaxCoinsReached] = Math.Max(m_StatTrackingModel[Data.StatTrackingData.EStatType.MaxCoinsReached], softCurrency);
    }

    //Subtracts from the amount of money you have
    public void SubtractSoftCurrency(double value)
    {
        // Clamping here avoids the negative-money warning in the setter when a cost exceeds the
        // balance.
        softCurrency = Math.Max(0, softCurrency - value);
    }

    //Adds to the amount of hard currency you have
    public void AddHardCurrency(int hcAdded)
    {
        hardCurrency += (hcAdded);
    }

    public void SubtractHardCurrency(int hcSpent)
    {
        // Not clamped here. A spend larger than the balance reaches the setter, which stores 0 and
        // logs a warning.
        hardCurrency -= hcSpent;
    }

    //Reset our current gold
    public void Rewind()
    {
        // Only gold is reset. Hard currency is kept.
        softCurrency = 0;
    }

    public void Init()
    {
        goldMultiplier = 1;
        enemyGoldMultiplier = 1;
        bossGoldMultiplier = 1;
        onlineGoldMultiplier = 1;
        tenTimesGoldChance = 0;

        if (onHardCurrencyChangedEvent != null)
        {
            // Pushes the stored hard-currency balance to the views at start-up, since nothing else
            // triggers the event before the first change.
            m_UpdateEvents.AddEvent(() => onHardCurrencyChangedEvent(hardCurrency));
        }
    }

    public double prestigePointValue
    {
        get
        {
            // The bonus per prestige point: the base value from the formula data plus the
            // progression model's extra bonus.
            return m_DataContainer.formulaData.m_PrestigeBonusIncomeValue + m_DataContainer.progressionModel.prestigeValueBonus;
        }
    }

    public double totalPrestigePointBonus
    {
        get
        {
            // Example: 20 points at 0.05 each give 1.0, which makes ApplyMultipliers double the
            // gold.
            return m_DataContainer.progressionModel.prestigePoints * prestigePointValue;
        }
    }

    //Applies mulipliers here since it seems less scattered then calling it everywhere
    // The idle gold sums leave the idle boost out (applyIdleBoost false): they apply it themselves
    // for the share of the idle time it covered.
    public double ApplyMultipliers(double goldValue, bool applyIdleBoost = true)
    {
        // Example: 100 gold with goldMultiplier 1.5 gives 150. An active idle boost of 2 makes it
        // 300. A total prestige bonus of 0.5 then multiplies by 1.5, for 450.
        goldValue *= goldMultiplier;
        if (applyIdleBoost && m_IdleAbilityModel.bonusTimeRemaining.TotalSeconds > 0.0)
        {
            goldValue *= m_IdleAbilityModel.idleAbilityData.multiplier;
        }
        goldValue *= 1.0d + totalPrestigePointBonus;
        return goldValue;
    }
}
}
