/*
 * Connects the ad model's events to a two-step dialogue: a query asking whether to watch an ad,
 * then a claim screen for the reward. Yes or No records the answer in telemetry, hides the query
 * and reports the choice to the ad model. The model's claim event later shows the claim screen,
 * whose button hides it and confirms the claim. Button listeners exist only while the view is
 * enabled: they are added in the enable callback and removed in the disable one.
 */
using UnityEngine;
using UI.Models;
using UI.Views;

namespace  UI.Controllers
{
	public class AdDialogueController
	{
		private DataContainer m_DataContainer;


		private AdDialogueView m_MainView;
		private AdModel m_AdModel
		{
			get{ return m_DataContainer.adModel; }
		}

		private RiftModel m_RiftModel
		{
			get{ return m_DataContainer.riftModel; }
		}
			
		public AdDialogueController(DataContainer dataContainer, AdDialogueView view)
		{
			m_DataContainer = dataContainer;
			m_MainView = view;

			m_MainView.onEnabledCB += OnViewEnabled;
			m_MainView.onDisabledCB += OnViewDisabled;
			m_AdModel.adEvent += ShowQueryDialogue;
			m_AdModel.claimEvent += ShowClaimDialogue;
		}

		public void ShowView()
		{
			m_MainView.gameObject.SetActive(true);	
		}

		public void HideView()
		{
			m_MainView.gameObject.SetActive(false);	
		}


		public void OnViewEnabled()
		{
			m_MainView.queryView.yesButton.onClick.AddListener(OnYesClicked);
			m_MainView.queryView.noButton.onClick.AddListener(OnNoClicked);
			m_MainView.claimView.claimButton.onClick.AddListener(OnClaimClicked);
		}

		/// <summary>
		/// Removing the same handlers that were added on enable keeps one listener per button, so
		/// re-enabling the view does not fire a handler twice.
		/// </summary>
		public void OnViewDisabled()
		{
			m_MainView.queryView.yesButton.onClick.RemoveListener(OnYesClicked);
			m_MainView.queryView.noButton.onClick.RemoveListener(OnNoClicked);
			m_MainView.claimView.claimButton.onClick.RemoveListener(OnClaimClicked);
		}


		private void OnYesClicked()
		{
			// adResult is set before ElectiveAdvertisement so that call sees this answer.
			m_DataContainer.telemetryModel.adResult = "YES";
			m_DataContainer.telemetryModel.ElectiveAdvertisement();
			m_MainView.HideQueryDialogue();
			m_AdModel.OnStateAdViewingAccepted(true);
		}

		private void OnNoClicked()
		{
			m_DataContainer.telemetryModel.adResult = "NO";
			m_DataContainer.telemetryModel.ElectiveAdvertisement();
			m_MainView.HideQueryDialogue();
			m_AdModel.OnStateAdViewingAccepted(false);
		}
		
		private void ShowQueryDialogue(string queryDialogText, string queryDialogRewardText, Sprite queryDialogRewardIcon, string claimDialogText, string claimRewardText, Sprite claimDialogRewardIcon, bool hasSubString = false, string subString = "")
		{
			// The claim texts and icon are set here as well, ahead of the claim screen that
			// ShowClaimDialogue opens later without new data.
			m_MainView.SetDialogData(queryDialogText, queryDialogRewardText, queryDialogRewardIcon, claimDialogText, claimRewardText, claimDialogRewardIcon, m_AdModel.adIsSatyr, hasSubString, subString);
			m_MainView.ResetButtonDelay();
			m_MainView.ShowQueryDialogue();
		}
		
		private void ShowClaimDialogue()
		{
			// Registers for notifications and push each time, before the claim screen opens.
			MSDK.Notification_Register();
			MSDK.Notification_RegisterForPush();
			m_MainView.ShowClaimDialogue(m_AdModel.adIsSatyr);
		}

		private void OnClaimClicked()
		{
			m_MainView.HideClaimDialogue();
			m_AdModel.OnStateClaimConfirmed();
		}
	}
}
