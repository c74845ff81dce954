/*
 * Shows a privacy notice until the player presses continue once. That press stores a PlayerPrefs
 * flag, and on later starts the flag makes the popup skip straight to loading.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UI.Views
{
  public class PrivacyPolicyPopupView : MonoBehaviour
  {
    public LoadingScreen loadScreen;
    public Button privacyPolicyButton;
    public Button continueButton;

    public string privacyPolicyLink;

    string privacyPopupKey = "privacy_popup_key";


    void Start()
    {
      if(PlayerPrefs.HasKey(privacyPopupKey))
      {
        Cleanup();
        return;
      }

      privacyPolicyButton.onClick.AddListener(PolicyClicked);
      continueButton.onClick.AddListener(ContinueClicked);
    }

    void PolicyClicked()
    {
      Application.OpenURL(privacyPolicyLink);
    }

    void ContinueClicked()
    {
      PlayerPrefs.SetInt(privacyPopupKey ,1);
      Cleanup();
    }

    /// <summary>
    /// Both paths start the loading screen before this popup hides itself.
    /// </summary>
    void Cleanup()
    {
      loadScreen.StartLoading();
      gameObject.SetActive(false);
    }
  }
}
