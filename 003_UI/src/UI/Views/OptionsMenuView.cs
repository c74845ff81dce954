/*
 * An options popup built on PopupBaseView. It wires the save reset, cloud download and cloud
 * upload buttons to chains of confirmation and notice popups, closes on Escape, and lets other
 * code set the two volume sliders. Reset and download only open a confirmation or restart notice
 * here, and uploads only report a missing connection. The result of an upload arrives through
 * OnUploadSaveComplete. Start overwrites the store and rate strings set in the inspector and shows
 * the Android button group.
 */
using GameClient.Localization.UI;
using UnityEngine;
using UnityEngine.UI;


namespace UI.Views
{

	public class OptionsMenuView: PopupBaseView
	{
		public Button notificationButton;
		public LocalizedText notificationText;
		public string notificationOnMessage;
		public string notificationOffMessage;

		public Button rateButton;

    public Button androidRateButton;
    public Button UploadToCloudButton;
    public Button DownloadFromCloudButton;

    public Button privacyButton;

		public Button resetSaveButton;

		public ConfirmationPopupDialogView resetConfirmationView;
		public SingleButtonPopupDialogView restartAfterSaveView;
		public SingleButtonPopupDialogView restartAfterDownloadView;
		public SingleButtonPopupDialogView noInternetConnectionView;
		public SingleButtonPopupDialogView uploadToCloudSuccessfulView;
		public SingleButtonPopupDialogView uploadToCloudUnSuccessfulView;

    public Button contactUsButton;

    public Slider guitarVolumeSlider;
    public Slider bandmateVolumeSlider;

    public string storePage;
		public string rateURL;
		public string privacyURL;
		public string contactUsURL;

    public GameObject otherPlatformParent;
    public GameObject androidPlatformParent;
    
    void Start()
		{
			// Every start replaces whatever the inspector held for these two fields.
			storePage = "https://play.google.com/";
			rateURL = "store/apps/details?id=com.valdemex.rockgods";

			DownloadFromCloudButton.onClick.AddListener(OnDownloadSave);
			UploadToCloudButton.onClick.AddListener(OnUploadSave);
			resetSaveButton.onClick.AddListener(OnResetSave);
			resetConfirmationView.yesButton.onClick.AddListener(OnResetSaveConfirm);


			// Each notice popup closes itself from its own OK button.
			noInternetConnectionView.okButton.onClick.AddListener(() => { noInternetConnectionView.ClosePopup(); });
			uploadToCloudSuccessfulView.okButton.onClick.AddListener(() => { uploadToCloudSuccessfulView.ClosePopup(); });
			uploadToCloudUnSuccessfulView.okButton.onClick.AddListener(() => { uploadToCloudUnSuccessfulView.ClosePopup(); });

			#region PlatformSwitch
      // The Android group is shown and the other group hidden whatever the build target.
      otherPlatformParent.SetActive(false);
      androidPlatformParent.SetActive(true);
			#endregion
		}

		void Update()
		{
			// Escape closes this menu, and ClosePopup does nothing if the menu is not open.
			if (Input.GetKeyDown(KeyCode.Escape))
			{
        ClosePopup();
			}
		}

		void OnDestroy()
		{
			DownloadFromCloudButton.onClick.RemoveListener(OnDownloadSave);
		}
		void OnResetSave()
		{
			resetConfirmationView.OpenPopup();
		}
		void OnResetSaveConfirm()
		{
			// Confirming only swaps the confirmation for the restart notice; no save data is
			// touched here.
			resetConfirmationView.ClosePopup();
			restartAfterSaveView.OpenPopup();
		}
		void OnDownloadSave()
		{
			// With no network the no-connection notice opens instead of the restart notice, and
			// any other reachability state counts as online.
			if (Application.internetReachability == NetworkReachability.NotReachable)
			{
				noInternetConnectionView.OpenPopup();
			}
			else 
			{
				restartAfterDownloadView.OpenPopup();
			}
		}

		void OnUploadSave()
		{
			// Only the offline case is handled here; when the network is reachable this method
			// opens nothing.
			if(Application.internetReachability == NetworkReachability.NotReachable)
			{
				noInternetConnectionView.OpenPopup();
			}
		}

		/// <summary>
		/// Called with the upload result, and a call with no argument shows the failure notice.
		/// </summary>
		public void OnUploadSaveComplete(bool UploadSuccessful = false)
		{
			if (UploadSuccessful)
			{
				uploadToCloudSuccessfulView.OpenPopup();
			}
			else
			{
				uploadToCloudUnSuccessfulView.OpenPopup();
			}
		}

    /// <summary>
    /// Assigning value fires the slider's onValueChanged, as Unity does for any value assignment.
    /// </summary>
    public void SetGuitarVolumeSlider(float volume)
    {
      guitarVolumeSlider.value = volume;
    }

    public void SetBandmateVolumeSlider(float volume)
    {
      bandmateVolumeSlider.value = volume;
    }
  }
}
