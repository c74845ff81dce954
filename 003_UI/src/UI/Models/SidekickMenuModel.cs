/*
 * Keeps the sidekick menu's derived state current: which sidekicks are revealed and each one's
 * share of total sidekick DPS. UpdateSidekicks does this work, and Init and Rewind both run it.
 * Rewind then calls onRewind directly rather than through the update queue.
 */
namespace UI.Models
{
    using Data;
    using BelroLix.Domain;
    using Scripts;
    using System.Collections.Generic;
    using UI;
    using UnityEngine;

    public sealed class SidekickMenuModel : MenuModel
    {
        public delegate void OnRewindCB();

        private int m_SidekickId;

        public OnRewindCB onRewind;

        public SidekickMenuModel(DataContainer dCont, ViewUpdateEvents updateEvents, PersistentData persistentData) : base(dCont, updateEvents, persistentData)
        {
        }

        private CurrencyModel m_CurrencyModel
        {
            get
            {
                return m_DataContainer.currencyModel;
            }
        }

        private FormulaData m_FormulaData
        {
            get
            {
                return m_DataContainer.formulaData;
            }
        }

        // Properties
        public int sidekickId
        {
            get
            {
                return m_SidekickId;
            }
            set
            {
                m_SidekickId = value;
            }
        }

        private List<SidekickModel> m_SidekickModelList
        {
            get
            {
                return m_DataContainer.sidekickModelList;
            }
        }

        private StatTrackingModel m_StatTrackingModel
        {
            get
            {
                return m_DataContainer.statTrackingModel;
            }
        }

        /// <summary>
        /// Summed from the sidekick list on every read.
        /// </summary>
        public double totalSidekickDps
        {
            get
            {
                double totalDPS = 0.0;

                m_SidekickModelList.ForEach(x => totalDPS += x.totalDps);

                return totalDPS;
            }
        }

        // Functions
        public void Rewind()
        {
            UpdateSidekicks();

            if(onRewind != null)
            {
                onRewind();
            }
        }
        public void Init()
        {
            UpdateSidekicks();
        }

        public void UpdateSidekicks()
        {
            double softCurrency = m_CurrencyModel.softCurrency;

            for (int i = 0; i < m_SidekickModelList.Count; i++)
            {
                SidekickModel currentModel = m_SidekickModelList[i];
                // Make the next sidekick visible if this one can be bought and the next one is not visible
                if (i + 1 < m_SidekickModelList.Count && !m_SidekickModelList[i + 1].isVisable && softCurrency >= currentModel.baseCost * m_SidekickModelList[i].costReduction)
                {
                    m_SidekickModelList[i + 1].isVisable = true;
                }

                m_SidekickModelList[i].UpdateModel();
            }
            // Runs after every model's UpdateModel has been called. A zero total gives 0% for
            // every sidekick instead of dividing by zero.
            m_SidekickModelList.ForEach(x => x.dpsPercentage = (totalSidekickDps == 0.0) ? 0.0 : x.totalDps / totalSidekickDps * 100.0);
        }
    }
}
