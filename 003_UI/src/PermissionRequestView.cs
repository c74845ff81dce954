/*
 * A popup with an OK button that opens and closes by toggling its own GameObject active.
 */
using UnityEngine;
using UnityEngine.UI;

public class PermissionRequestView : MonoBehaviour
{
  public Button okButton;
  public void OpenPopup()
  {
    this.gameObject.SetActive(true);
  }

  public void ClosePopup()
  {
    this.gameObject.SetActive(false);
  }
}
