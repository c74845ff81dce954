/*
 * A popup that opens and closes by toggling its own GameObject active; its retry and exit buttons
 * come from the inspector.
 */
using UnityEngine;
using UnityEngine.UI;

public class PermissionNotGrantedView : MonoBehaviour
{
  public Button retryButton;
  public Button exitButton;
  // Use this for initialization
  void Start()
  {
    retryButton.onClick.AddListener(() => {});
  }

  public void OpenPopup()
  {
    this.gameObject.SetActive(true);
  }

  public void ClosePopup()
  {
    this.gameObject.SetActive(false);
  }
}
