/*
 * Links the options menu view to the options model and the audio view. On construction it copies
 * the stored guitar and band volumes into both the audio view and the sliders. It then wires the
 * menu's controls: store rating, cloud upload, cloud download, save reset, privacy and contact
 * links, the two volume sliders and the notification toggle. Slider changes are written to the
 * audio view and the model together. The notification label follows the model's
 * onNotificationChange event rather than the button.
 */
using BelroLix.Houston.Services;
using UI.Models;
using UI.Views;
using UI.Style;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Assets.Scripts;
using HfxCore;

namespace UI.Controllers
{
	public class OptionsMenuController
	{
		private DataContainer m_DataContainer;
		private OptionsMenuView m_MainView;
		private AudioView m_AudioView;

		public OptionsMenuController (DataContainer dataContainer, OptionsMenuView view, AudioView audio) {
			m_MainView = view;
			m_AudioView = audio;

			m_DataContainer = dataContainer;
			m_AudioView.guitarVolume = m_DataContainer.optionsModel.guitarVolume;
			m_AudioView.bandVolume = m_DataContainer.optionsModel.bandVolume;
			// The sliders are set here, before their onValueChanged listeners are added further
			// down, so this first assignment cannot feed values back through SetGuitarVolume or
			// SetBandmateVolume.
			m_MainView.SetGuitarVolumeSlider(m_DataContainer.optionsModel.guitarVolume);
			m_MainView.SetBandmateVolumeSlider(m_DataContainer.optionsModel.bandVolume);

			m_MainView.androidRateButton.onClick.AddListener(() =>
				OpenStorePage (m_MainView.storePage, m_MainView.rateURL));

			m_MainView.UploadToCloudButton.onClick.AddListener(() =>
				UploadToCloud ());

			// Download and reset run from the OK buttons of the two restart views, so each acts
			// only after the user confirms in that view.
			m_MainView.restartAfterDownloadView.okButton.onClick.AddListener(() =>
				DownloadFromCloud ());

			m_MainView.restartAfterSaveView.okButton.onClick.AddListener(() =>
				ResetSave ());

			m_MainView.privacyButton.onClick.AddListener(() =>
				OpenHyperlink (m_MainView.privacyURL));

			m_MainView.contactUsButton.onClick.AddListener(() =>
				OpenHyperlink (m_MainView.contactUsURL));

			m_MainView.guitarVolumeSlider.onValueChanged.AddListener(value =>
				SetGuitarVolume ());
			
			m_MainView.bandmateVolumeSlider.onValueChanged.AddListener(value =>
				SetBandmateVolume ());

			// This is a second listener on contactUsButton, so a click both opens the contact link
			// and reports CustomerSupport to telemetry.
			m_MainView.contactUsButton.onClick.AddListener(m_DataContainer.telemetryModel.CustomerSupport);

			m_DataContainer.optionsModel.onHideMenu += ()=>
				m_MainView.gameObject.SetActive(false);

			m_MainView.notificationButton.onClick.AddListener (ToggleNotification);
			m_DataContainer.optionsModel.onNotificationChange += UpdateNotificationText;
			// Called once directly so the label matches the stored setting before any change event
			// fires.
			UpdateNotificationText ();
		}

		void UploadToCloud () {
			// With no network nothing happens, and the view never gets an OnUploadSaveComplete
			// call.
			if(Application.internetReachability != NetworkReachability.NotReachable) {
				OnlineServiceFacade.instance.UploadGameSaveDataToCloud (OnUploadToCloudComplete);
			} 
		}
			
		/// <summary>
		/// Any status other than SUCCESS is reported to the view as a failed upload.
		/// </summary>
		void OnUploadToCloudComplete (AsynCallStatus status) {
			if (status == AsynCallStatus.SUCCESS) {
				m_MainView.OnUploadSaveComplete(true);
			} else {
				m_MainView.OnUploadSaveComplete(false);
			}
		}

		void DownloadFromCloud() {
			if(Application.internetReachability != NetworkReachability.NotReachable) {
				OnlineServiceFacade.instance.FetchGameSaveDataFromCloud (null);
			} 		
		}

		void OpenHyperlink (string hyplink) {
			if (hyplink == null) {
				return;
			}
			Application.OpenURL(hyplink);
		}

		void OpenStorePage (string storeDomain, string hyplink) {
			// The URL is a plain concatenation of the two strings, with no separator added between
			// them.
			Application.OpenURL(storeDomain + hyplink);
		}
			
		void ResetSave () {
			OnlineServiceFacade.instance.ResetSaveData ();
		}

		void SetGuitarVolume () {
			// Reads the slider's current value rather than the value passed to the listener, which
			// is discarded at the subscription.
			m_AudioView.guitarVolume = m_MainView.guitarVolumeSlider.value;
			m_DataContainer.optionsModel.guitarVolume = m_MainView.guitarVolumeSlider.value;
		}

		void SetBandmateVolume () {
			m_AudioView.bandVolume = m_MainView.bandmateVolumeSlider.value;
			m_DataContainer.optionsModel.bandVolume = m_MainView.bandmateVolumeSlider.value;
		}

		/// <summary>
		/// Only flips the model flag; the label changes when the model raises onNotificationChange,
		/// which calls UpdateNotificationText.
		/// </summary>
		void ToggleNotification () {
			if (m_DataContainer.optionsModel.notificationsEnabled) {
				m_DataContainer.optionsModel.notificationsEnabled = false;
			} else {
				m_DataContainer.optionsModel.notificationsEnabled = true;
			}
		}

		void UpdateNotificationText () {
			if (m_DataContainer.optionsModel.notificationsEnabled) {
				m_MainView.notificationText.SetTemplateText (m_MainView.notificationOnMessage);	
			} else {
				m_MainView.notificationText.SetTemplateText (m_MainView.notificationOffMessage);	
			}
		}

	}
}
