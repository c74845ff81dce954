/*
 * Drives the quick-buy button for the sidekick bought most recently. lastPurchasedSidekickId in
 * the quick-buy model is the index used in both the sidekick model list and the sidekick data
 * list. That index is set by OnSidekickPurchased, which runs on any sidekick's level-up event and
 * on the sidekick-info event. Both lists are indexed with the same id, so they must share the same
 * order.
 */
using System.Collections.Generic;
using UI.Models;
using UI.Views;
using UI.Style;
using Data;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace UI.Controllers
{
	public class QuickBuySidekickController
	{
		private DataContainer m_DataContainer;
		private QuickBuySidekickView m_MainView;
		
		public QuickBuySidekickController (DataContainer dc, QuickBuySidekickView view) {
			m_DataContainer = dc;
			m_MainView = view;

			// Each sidekick model reports its own index through the event, and OnSidekickPurchased
			// stores that index as the quick-buy target.
			m_SidekickModelList.ForEach (x => x.onSidekickLeveledUp += OnSidekickPurchased);


			m_MainView.levelUpButton.onClick.AddListener (OnButtonClicked);
			m_CurrencyModel.onSoftCurrencyChangedEvent += OnCurrencyChanged;

			m_MenuModel.onDenominationChanged += UpdateView;

            m_SidekickIntoModel.onShowSideKickInfoEvent += OnSidekickPurchased;

			m_QuickBuyModel.onInit += UpdateView;

			for( int i = 0;  i < m_SidekickModelList.Count; i++ ) {
				m_SidekickModelList [i].onSidekickUnlockedSkill += ResetUnlockEffect;
			}

			// Indexing element 0 assumes the sidekick list is non-empty. The button is visible
			// from the start once the first sidekick has any level or an encore has been counted.
			if( m_SidekickModelList[0].level > 0 || m_StatTrackingModel[StatTrackingData.EStatType.Encores] > 0 ) {
				m_MainView.ShowButton ();
			} else {
				m_MainView.HideButton ();
			}
		}

		private QuickBuySidekickModel m_QuickBuyModel {
			get {
				return m_DataContainer.quickBuySidekickModel;
			}
		}
		private List<SidekickModel> m_SidekickModelList {
			get {
				return m_DataContainer.sidekickModelList;
			}
		}
		private CurrencyModel m_CurrencyModel {
			get {
				return m_DataContainer.currencyModel;
			}
		}
		private SidekickMenuModel m_MenuModel {
			get {
				return m_DataContainer.sidekickMenuModel;
			}
		}
		private List<SidekickData> m_SidekickData {
			get {
				return m_DataContainer.sidekickDataList;
			}
		}
		private OnboardingModel m_OnboardingModel {
			get {
				return m_DataContainer.onbaordingModel;
			}
		}
		private StatTrackingModel m_StatTrackingModel
		{
			get
			{
				return m_DataContainer.statTrackingModel;
			}
		}
        private SideKickInfoModel m_SidekickIntoModel
        {
            get
            {
                return m_DataContainer.sideKickInfoModel;
            }
        }

        void OnButtonClicked () {
			// The stored id is not range-checked, so an index outside the list makes List indexing
			// throw ArgumentOutOfRangeException.
			if (m_SidekickModelList [m_QuickBuyModel.lastPurchasedSidekickId].canAfford) { 
                m_MainView.purchaseVFX.Activate(PurchaseVFXTarget.SidekickQuickbuy);
				m_SidekickModelList [m_QuickBuyModel.lastPurchasedSidekickId].LevelUp ();
                m_QuickBuyModel.SendButtonClickedEvent();
            }
			UpdateView ();
		}

		void OnCurrencyChanged (double throwAway) {
			UpdateView ();
		}

		public void UpdateView () {
			// The graphic comes from the data list and the level and cost figures from the model
			// list, both at the same id.
			SidekickModel model = m_SidekickModelList [m_QuickBuyModel.lastPurchasedSidekickId];
			m_MainView.UpdateView (
				m_SidekickData [m_QuickBuyModel.lastPurchasedSidekickId].quickBuyGraphic,
				model.level > 0,
				model.nextLevelIncrement,
				model.canAfford,
				model.GetNextSkillProgress ());
		}

		/// <summary>
		/// A hidden button is shown first, then the id is stored and the view redrawn, so the next
		/// click levels this sidekick.
		/// </summary>
		private void OnSidekickPurchased (int index) {
			if (!m_MainView.isActiveAndEnabled) {
				m_MainView.ShowButton ();
			}
			m_QuickBuyModel.lastPurchasedSidekickId = index;
			UpdateView ();
		}

		private void ResetUnlockEffect (int bandmateIndex) {
			m_MainView.PlayUnlockEffect ();
		}
	}
}
