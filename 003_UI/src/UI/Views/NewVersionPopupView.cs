/*
 * Shows a version prompt during loading, with one message for each versionInt of 0 or 1. Continue
 * starts the loading screen's coroutine and destroys the popup and the current EventSystem. Update
 * opens the store page, hides both screens, unloads unused assets and quits the application once
 * unloading finishes.
 */
using Assets.Scripts;
using GameClient.Localization.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UI.Views
{
    public class NewVersionPopupView : MonoBehaviour
    {
        public LoadingScreen loadScreen;
        public Button continueButton;
        public Button updateButton;
        public GameObject popupRoot;
        public LocalizedText versionText;
        public OnlineServiceFacade onlineservice;

        [Multiline] public string[] updateMessages;
        public string storeDomain;
        public string storeAddress;
        public float moveUpdateButton;

        public void ShowPopup(int versionInt)
        {
            storeDomain = "https://play.google.com/";
            storeAddress = "store/apps/details?id=com.example.idlegame";

            // Only 0 and 1 show the popup, so updateMessages needs at least two entries. Only 0
            // adds Continue and shifts the update button by moveUpdateButton along this object's
            // right axis. Any other value continues at once without showing anything.
            if (versionInt >= 0 && versionInt < 2)
            {
                versionText.SetTemplateText(updateMessages[versionInt]);

                if (versionInt == 0)
                {
                    continueButton.onClick.AddListener(ContinueClicked);
                    continueButton.gameObject.SetActive(true);
                    updateButton.transform.localPosition += transform.right * moveUpdateButton;
                }

                updateButton.onClick.AddListener(UpdateClicked);

                gameObject.SetActive(true);
            }
            else
            {
                ContinueClicked();
            }
        }

        private void ContinueClicked()
        {
            // The coroutine is started on loadScreen, not on this object, whose popupRoot is
            // destroyed next.
            loadScreen.StartCoroutine(loadScreen.LoadingProcedure());
            Destroy(popupRoot);
            Destroy(EventSystem.current.gameObject);
        }

        private void UpdateClicked()
        {
            OpenStorePage();
            loadScreen.gameObject.SetActive(false);
            gameObject.SetActive(false);
            SVGImporter.SVGAtlas.ClearAll();
            AsyncOperation op = UnityEngine.Resources.UnloadUnusedAssets();
            // The coroutine runs on onlineservice because this object was just deactivated, and an
            // inactive MonoBehaviour cannot start coroutines.
            onlineservice.StartCoroutine(QuitGame(op));
        }

        private void OpenStorePage()
        {
            Application.OpenURL(storeDomain + storeAddress);
        }

        System.Collections.IEnumerator QuitGame(AsyncOperation op)
        {
            // Waits frame by frame until unloading is done before quitting.
            while (!op.isDone)
            {
                yield return null;
            }
            Application.Quit();
        }
    }
}
