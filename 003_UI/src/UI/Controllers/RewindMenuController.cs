/*
 * Runs the prestige (rewind) menu: buying new perks and upgrading owned ones with prestige points,
 * and performing the rewind itself. Buying and upgrading share one fan-sacrifice confirm popup.
 * The controller remembers which kind of action and which index opened it, and
 * OnSacrificeConfirmed routes the confirmation accordingly. A rewind passes through the rewind
 * button, the confirm popup, the ticket rip, activation of the moment view (also started when a
 * tournament starts), and finally the TriggerRewind callback. That callback credits the points and
 * resets the models. The menu's visibility follows the model's toggle event.
 */
using System.Collections.Generic;
using UI.Models;
using UI.Views;
using UI.Style;
using Data;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System;

namespace UI.Controllers
{
	public class RewindMenuController
	{
		PrestigeMenuView m_MainView;
		DataContainer m_DataContainer;
		/// <summary>
		/// True when the sacrifice popup was opened to buy a new perk, false when it was opened to
		/// upgrade an owned one.
		/// </summary>
		bool m_IsNewStageUpgrade = false;
		/// <summary>
		/// Index into the for-sale list or the purchased list, depending on m_IsNewStageUpgrade;
		/// the confirm button reads it at click time.
		/// </summary>
		int m_LevelUpPerkIndex = 0;

		public RewindMenuController (DataContainer dataContainer, PrestigeMenuView view)
		{
			m_DataContainer = dataContainer;

			m_RewindMenuModel.onMenuToggleEvent += OnMenuHeightChanged;

			// Without a view, only the menu-toggle subscription above is made, and all view wiring
			// below is skipped.
			if (null != view) {
				MenuData md = m_DataContainer.menuData;
				m_MainView = view;
				m_MainView.Init (md.maxHeight, md.minHeight);
				m_MainView.prestigeBtn.onClick.AddListener (OnRewindButtonClicked);
				m_MainView.confirmPopup.canceledPressed += OnRewindCanceled;
				m_MainView.confirmPopup.confirmPressed += OnTicketRip;
				m_MainView.confirmPopup.ticketRipComplete += OnRewindConfirmed;
				m_MainView.purchasePerksButton.onClick.AddListener (OnPurchaseButtonClicked);
				m_MainView.purchasePopup.closeButton.onClick.AddListener (OnPurchaseCanceled);
				// The moment view calls TriggerRewind itself when its prestige screen becomes
				// active, which is where the rewind actually happens.
				m_MainView.momentView.prestigeScreenActive = TriggerRewind;
				m_MainView.closeButton.onClick.AddListener (OnCloseButtonClicked);
				m_ProgressionModel.onStageChanged += (int stage) => SetNumberOfFansToBeEarned ();
				// The lambda reads the field when the button is clicked, not when it is wired, so
				// it uses the index chosen by the latest OnPerkPurchased or OnPerkLevelupClicked.
				m_MainView.confirmFanSacrifice.confirmButton.onClick.AddListener (() => OnSacrificeConfirmed (m_LevelUpPerkIndex));
				m_MainView.confirmFanSacrifice.cancelButton.onClick.AddListener (OnSacrificeCanceled);
				m_TournamentModel.onTournamentStart += OnRewindConfirmed;
			}
		}

		private RewindMenuModel m_RewindMenuModel {
			get {
				return m_DataContainer.rewindMenuModel;
			}
		}
		private ProgressionModel m_ProgressionModel {
			get {
				return m_DataContainer.progressionModel;
			}
		}
		private CurrencyModel m_CurrencyModel {
			get {
				return m_DataContainer.currencyModel;
			}
		}
		private List<PerkModel> m_PerkModelList {
			get {
				return m_DataContainer.perkModelList;
			}
		}
		private FormulaData m_FormulaData {
			get {
				return m_DataContainer.formulaData;
			}
		}
		private StatTrackingModel m_StatTrackingModel
		{
			get
			{
				return m_DataContainer.statTrackingModel;
			}
		}
		private OnboardingModel m_OnboardingModel {
			get {
				return m_DataContainer.onbaordingModel;
			}
		}
		private TournamentGhostRecordingModel m_GhostModel {
			get {
				return m_DataContainer.ghostModel;
			}
		}
		private TournamentModel m_TournamentModel {
			get {
				return m_DataContainer.tournamentModel;
			}
		}

		/// <summary>
		/// Builds a cost list parallel to the perks for sale, so the same index picks both the
		/// perk's name and its price for the message.
		/// </summary>
		public void OnPerkPurchased (int index) {
			List<PerkData> perkData = m_RewindMenuModel.GetPerksForSale ();
			List<int> purchaseCosts = new List<int> (perkData.Count);
			foreach (PerkData p in perkData) {
				// Find returns null when no model owns this PerkData, and reading m_Tier on that
				// null throws.
				PerkModel m = m_PerkModelList.Find (x => x.perkData == p);
				purchaseCosts.Add (m.m_Tier.m_Cost);
			}
			m_IsNewStageUpgrade = true;
			m_LevelUpPerkIndex = index;
			m_MainView.confirmFanSacrifice.SetPurchaseMessage(perkData [index].m_PerkName, purchaseCosts [index].ToString());
			m_MainView.ShowFanSacrificePopup ();
		}

		public void OnPurchaseConfirmed (int index) {
			PerkData purchasedPerkData = m_RewindMenuModel.GetPerksForSale ()[index];	
			PerkModel m = m_PerkModelList.Find (x => x.perkData == purchasedPerkData);
			if( m.canAfford) {				
				// Points are deducted before LevelUp, and the refreshes after it redraw the
				// purchased list, point total, damage and fan reward from the new values.
				m_ProgressionModel.prestigePoints -= m.purchaseCost;
				m.LevelUp();
				UpdatePuchasedModels ();
				UpdatePrestigePoints ();
				UpdateUpgradeDamage ();
				SetNumberOfFansToBeEarned ();
				m_StatTrackingModel[StatTrackingData.EStatType.StageUpgradesBought] += 1;
 				m_MainView.HideFanSacrificePopup ();
				m_MainView.HidePurchaseScreen ();
			}
		}

		public void UpdatePuchasedModels () {
			List<PerkData> perkData = new List<PerkData>();
			List<int> levels = new List<int>();
			List<int> upgradeCosts = new List<int>();

			foreach (PerkModel m in m_RewindMenuModel.GetPurchasedPerks()) {
				perkData.Add(m.perkData);
				levels.Add(m.level);
				upgradeCosts.Add(m.upgradeCost);
			}
			m_MainView.SetPurchasedPerks (perkData, levels, upgradeCosts);

			// perkIndex is copied for each pass because the lambda would otherwise capture the
			// shared loop variable and see its final value.
			for (int i = 0; i < m_MainView.purchasedPerks.Count; i++) {
				int perkIndex = i;
				m_MainView.purchasedPerks [i].levelUpBtn.onClick.AddListener (() => OnPerkLevelupClicked (perkIndex));
				m_MainView.SetPurchasedEnabled (i, m_RewindMenuModel.GetPurchasedPerks()[i].canAfford);
			}

			// With nothing left for sale, the button is greyed and made non-interactable; with one
			// or more perks for sale, it uses the Ascend palette.
			m_MainView.purchasePerksButton.GetComponent<ButtonColorizer> ().palletKey = m_RewindMenuModel.GetPerksForSale ().Count <= 0 ? 
				ButtonPallet.EKey.Inactive : ButtonPallet.EKey.Ascend;
			m_MainView.purchasePerksButton.interactable = m_RewindMenuModel.GetPerksForSale ().Count > 0;
		}

		public void OnPerkLevelupClicked (int index) {
			m_IsNewStageUpgrade = false;
			m_LevelUpPerkIndex = index;
			m_MainView.confirmFanSacrifice.SetUpgradeMessage(
				m_RewindMenuModel.GetPurchasedPerks () [index].perkData.m_PerkName, 
				m_RewindMenuModel.GetPurchasedPerks () [index].upgradeCost.ToString ());
			m_MainView.ShowFanSacrificePopup ();
		}

		/// <summary>
		/// Unlike OnPurchaseConfirmed, this hides the sacrifice popup even when the upgrade can't
		/// be afforded.
		/// </summary>
		public void OnPerkLevelupConfirmed (int index) {
			PerkModel m = m_RewindMenuModel.GetPurchasedPerks () [index];
			if(m.canAfford) {
				m_ProgressionModel.prestigePoints -= m.upgradeCost;
				m.LevelUp();
				UpdatePuchasedModels ();
				UpdatePrestigePoints ();
				UpdateUpgradeDamage ();
				SetNumberOfFansToBeEarned ();
				m_StatTrackingModel[StatTrackingData.EStatType.PurchasedPerkUpgrades] += 1;
				m_DataContainer.callToActionModel.UpdateNotifications ();
			}
			m_MainView.HideFanSacrificePopup ();
		}

		public void UpdatePrestigePoints () {
			m_MainView.SetPrestigePoints (m_ProgressionModel.prestigePoints, 
										  m_RewindMenuModel.prestigeReward,
										  m_FormulaData.m_PrestigePulseRatio,
										  m_FormulaData.m_PrestigePulseMinimum);
		} 

		public void UpdateUpgradeDamage () {
			m_MainView.setUpgradeDamage (NumberStringGenerator.GetStringWithDecimals (m_DataContainer.heroModel.perkDamageMultiplier));
		}

        private void SetNumberOfFansToBeEarned()
        {
            // The bonus is multiplied by 100 before display; a bonus of 0.25, for example, passes
            // 25.
            m_MainView.SetNumberOfFans(m_RewindMenuModel.prestigeReward, 100 * m_DataContainer.currencyModel.totalPrestigePointBonus);
        }

		/// <summary>
		/// The view is activated first, then every figure is refreshed, so values are current each
		/// time the menu opens.
		/// </summary>
		public void ShowView () {
			m_MainView.gameObject.SetActive (true);
			UpdatePrestigePoints ();
			UpdateUpgradeDamage ();
			SetNumberOfFansToBeEarned ();
			UpdatePuchasedModels ();
		}
		public void HideView() {
			m_MainView.HideConfirmPopup ();
			OnPurchaseCanceled ();
			m_MainView.gameObject.SetActive (false);
		}

		public void OnMenuHeightChanged (bool show) {
			if (show) {
				ShowView ();
			} else {
				HideView ();
			}
		}

		public void OnCloseButtonClicked() {
			m_RewindMenuModel.CloseMenu ();
		}

		public void OnRewindButtonClicked () {
			// Both values are turned into strings here; the income bonus is scaled by 100 the same
			// way as in SetNumberOfFansToBeEarned.
			m_MainView.confirmPopup.SetPrestigeReward (m_RewindMenuModel.prestigeReward.ToString(), (100 * m_FormulaData.m_PrestigeBonusIncomeValue).ToString());
			m_MainView.ShowConfirmPopup ();
		}

		public void OnRewindConfirmed () {
            m_MainView.momentView.Activate();
        }

        private void OnTicketRip()
        {
            m_MainView.SetShowTicket(false);
        }

        /// <summary>
        /// Order matters here: the reward is read, added to prestigePoints and written into data
        /// before RewindModels runs. This way the moment view shows the figures of the run that is
        /// ending.
        /// </summary>
        private void TriggerRewind(PrestigeMomentView.ViewData data)
        {
			m_RewindMenuModel.CloseMenu ();
			m_MainView.HideConfirmPopup ();
			HideView ();
			m_StatTrackingModel [StatTrackingData.EStatType.Encores] += 1;
			data.prestigePointsGained = m_RewindMenuModel.prestigeReward;
			m_ProgressionModel.prestigePoints += m_RewindMenuModel.prestigeReward;
			data.totalPrestigePoints = m_ProgressionModel.prestigePoints;
			data.newGoldBonus = m_CurrencyModel.totalPrestigePointBonus;
			m_DataContainer.telemetryModel.Encore();
			//Reset modesl.
			m_RewindMenuModel.RewindModels ();
			m_GhostModel.StartRecording ();
            m_MainView.SetShowTicket(true);
        }

		public void OnRewindCanceled() {
			m_MainView.HideConfirmPopup ();
		}

		public void OnPurchaseButtonClicked () {
			List<PerkData> perkData = m_RewindMenuModel.GetPerksForSale ();
			List<int> purchaseCosts = new List<int> (perkData.Count);
			foreach (PerkData p in perkData) {
				PerkModel m = m_PerkModelList.Find (x => x.perkData == p);
				purchaseCosts.Add (m.m_Tier.m_Cost);
			}
			m_MainView.SetPerksForSale (perkData, purchaseCosts);

			for (int i = 0; i < m_MainView.perksForSale.Count; i++) {
				int perkIndex = i;
				m_MainView.perksForSale [i].purchaseButton.onClick.AddListener (() => OnPerkPurchased (perkIndex));
				// Each perk's affordability is looked up by matching its PerkData in the model
				// list; the perk-for-sale list is fetched again on each pass of the loop.
				m_MainView.SetSellingEnabled (i, m_PerkModelList.Find(x => x.perkData == m_RewindMenuModel.GetPerksForSale()[i]).canAfford);
			}

            m_MainView.ShowPurchaseScreen ();
		}

		public void OnPurchaseCanceled () {
			m_MainView.HidePurchaseScreen ();
		}

		/// <summary>
		/// Routes the single confirm button to a purchase or an upgrade, using the mode stored when
		/// the popup was opened.
		/// </summary>
		public void OnSacrificeConfirmed(int index) {
			if (m_IsNewStageUpgrade) {
				OnPurchaseConfirmed (index);
			} else {
				OnPerkLevelupConfirmed (index);
			}
		}

		public void OnSacrificeCanceled() {
			m_MainView.HideFanSacrificePopup ();
		}
	}
}
