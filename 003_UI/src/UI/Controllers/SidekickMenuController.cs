/*
 * Drives the sidekick menu. It keeps one item ViewData per sidekick model, in the same order, and
 * refreshes them from the models before each view update. The menu model's toggle event opens or
 * closes the menu. While open, it listens for soft currency, denomination, rewind and skill-unlock
 * events and wires each item's level-up and info buttons. Closing undoes those subscriptions,
 * removes the button listeners and also closes the sidekick info panel.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;

using Gameplay;
using Data;
using UI.Models;
using UI.Views;

namespace UI.Controllers
{
	public class SidekickMenuController
	{
        private DataContainer m_DataContainer;
        private SidekickMenuView m_MainView { get; set; }

        private SidekickMenuView.ViewData m_ViewData = new SidekickMenuView.ViewData();

        #region Models
        private SidekickMenuModel m_SidekickMenuModel { get { return m_DataContainer.sidekickMenuModel; } }
        private FormulaData m_FormulaData { get { return m_DataContainer.formulaData; } }
        private HeroModel m_HeroModel { get { return m_DataContainer.heroModel; } }
        private EnemyModel m_EnemyModel { get { return m_DataContainer.enemyModel; } }
        private CurrencyModel m_CurrencyModel { get { return m_DataContainer.currencyModel; } }
        private SideKickInfoModel m_SidekickInfoModel { get { return m_DataContainer.sideKickInfoModel; } }
        private List<SidekickModel> m_SidekickModelList { get { return m_DataContainer.sidekickModelList; } }

        #endregion
        
        public SidekickMenuController(DataContainer dataContainer, SidekickMenuView hmView)
        {
            m_DataContainer = dataContainer;
            if (null != hmView)
            {
                this.m_MainView = hmView;
                // The view is told the sidekick count so it can hold one item view per model.
                m_MainView.Init(m_SidekickModelList.Count);
            }

            m_SidekickMenuModel.onMenuToggleEvent += OnMenuToggled;

            m_ViewData.sidekickViewDataList = new List<SidekickMenuItemView.ViewData>();

            // Item i here pairs with model i; UpdateSidekickViewDataList relies on both lists
            // having the same length and order.
            for (int i = 0; i < m_SidekickModelList.Count; ++i)
            {
                m_ViewData.sidekickViewDataList.Add(new SidekickMenuItemView.ViewData(m_SidekickModelList[i]));
            }

            UpdateView();
        }

        #region Main View Display
        public void ShowView()
        {
            // These subscriptions are added on every ShowView call, not only when the view was
            // inactive, and HideView removes them again.
            m_CurrencyModel.onSoftCurrencyChangedEvent += OnSoftCurrencyChanged;
            m_SidekickMenuModel.onDenominationChanged += OnDenominationChanged;
            m_SidekickMenuModel.onRewind += OnRewind;

            for (int i = 0; i < m_SidekickModelList.Count; ++i)
            {
                SidekickModel model = m_SidekickModelList[i];
                model.onSidekickUnlockedSkill += ResetUnlock;
            }

            // Button listeners are added only when the view goes from inactive to active, which
            // keeps each button from gaining duplicate handlers.
            if (m_MainView.gameObject.activeSelf==false)
            {
                m_MainView.gameObject.SetActive(true);
                
                for (int i = 0; i < m_MainView.sidekickViewList.Count; ++i)
                {
                    // Copies the loop variable so each lambda keeps its own index; a for loop's
                    // variable is shared by every closure made inside it.
                    int index = i;
                    m_MainView.sidekickViewList[i].lvlUpBtn.onClick.AddListener(() => OnLevelUpButtonClicked(index));
                    m_MainView.sidekickViewList[i].heroBtn.onClick.AddListener(() => m_DataContainer.sideKickInfoModel.ShowSideKickInfo(index));
                }

                m_MainView.closeButton.onClick.AddListener(m_SidekickMenuModel.CloseMenu);
                m_MainView.denominationBtn.onClick.AddListener(m_SidekickMenuModel.NextDenomination);
            }
            // Gives "x" plus the enum's integer value, so a value of 10 would show "x10"; the max
            // denomination uses the fixed "$[89]" string instead.
            m_ViewData.denomination = m_SidekickMenuModel.denomination != MenuModel.EDenomination.max ? ("x" + (int)m_SidekickMenuModel.denomination) : "$[89]";

            // check if we gained bands leveled up
            m_SidekickMenuModel.UpdateSidekicks();

            UpdateView();
        }

        public void HideView()
        {
            m_CurrencyModel.onSoftCurrencyChangedEvent -= OnSoftCurrencyChanged;
            m_SidekickMenuModel.onDenominationChanged -= OnDenominationChanged;
            m_SidekickMenuModel.onRewind -= OnRewind;

            for (int i = 0; i < m_SidekickModelList.Count; ++i)
            {
                SidekickModel model = m_SidekickModelList[i];
                model.onSidekickUnlockedSkill -= ResetUnlock;
            }

            if (m_MainView.gameObject.activeSelf)
            {
                for (int i = 0; i < m_MainView.sidekickViewList.Count; ++i)
                {
                    // RemoveAllListeners clears every handler on these buttons, including any not
                    // added by this controller.
                    m_MainView.sidekickViewList[i].lvlUpBtn.onClick.RemoveAllListeners();
                    m_MainView.sidekickViewList[i].heroBtn.onClick.RemoveAllListeners();
                }

                m_MainView.closeButton.onClick.RemoveListener(m_SidekickMenuModel.CloseMenu);
                m_MainView.denominationBtn.onClick.RemoveListener(m_SidekickMenuModel.NextDenomination);
                m_MainView.gameObject.SetActive(false);
            }
            // Closing the sidekick menu also closes the info panel opened from it.
            m_SidekickInfoModel.CloseMenu();

        }
        #endregion

        public void OnMenuToggled(bool show)
        {
            if (show)
            {
                ShowView();
            }
            else
            {                      
                HideView();
            }
        }

        public void OnDenominationChanged()
        {
            UpdateSidekickViewDataList();
            // Item data is refreshed before the label because the per-item values depend on the
            // new denomination.
            m_ViewData.denomination = m_SidekickMenuModel.denomination != MenuModel.EDenomination.max ? GetDenominationString() : "$[89]";
            UpdateView();
        }

        /// <summary>
        /// The amount argument is ignored; sidekicks are re-evaluated against the model's current
        /// currency.
        /// </summary>
        public void OnSoftCurrencyChanged(double scAmount)
        {
            // check if we gained enough to level up sidekicks
            m_SidekickMenuModel.UpdateSidekicks();
            // Total DPS is refreshed only here, on a currency change.
            m_ViewData.totalDPS = NumberStringGenerator.GetString(m_SidekickMenuModel.totalSidekickDps);
            m_ViewData.denomination = m_SidekickMenuModel.denomination != MenuModel.EDenomination.max ? GetDenominationString() : "$[89]";
            UpdateView();
        }

        private string GetDenominationString()
        {
            return ("x" + (int)m_SidekickMenuModel.denomination);
        }

        public void OnLevelUpButtonClicked(int index)
        {
            // The purchase effect is started before LevelUp, at the same index as the clicked
            // item.
            m_MainView.purchaseVFX.Activate(PurchaseVFXTarget.SidekickUpgrade, index);
            m_SidekickModelList[index].LevelUp();
        }

        void OnRewind()
        {
            Debug.Log("Sidekick menu rewinding");
            UpdateView();
        }

        //update the main values
        public void UpdateView()
        {
            UpdateSidekickViewDataList();
            m_MainView.UpdateView(m_ViewData);
        }

        /// <summary>
        /// Indexes the item list by model position, so it needs the list built in the constructor
        /// with a matching count.
        /// </summary>
        private void UpdateSidekickViewDataList()
        {
            for (int i = 0; i < m_SidekickModelList.Count; ++i)
            {
                m_ViewData.sidekickViewDataList[i].UpdateViewModel(m_SidekickModelList[i]);
            }
        }

        /// <summary>
        /// The index comes from the model's unlock event and is passed straight to the view.
        /// </summary>
        void ResetUnlock(int bandmateIndex)
        {
            m_MainView.PlayUnlockEffect ( bandmateIndex );
        }
    }
}
