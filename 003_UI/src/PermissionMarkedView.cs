using UnityEngine;
using UnityEngine.UI;

public partial class PermissionMarkedView : MonoBehaviour
{
  public Button retryButton;
  public Button exitButton;
  // Use this for initialization
  void Start()
  {
    retryButton.onClick.AddListener(() => { OpenApplicationSettingsPage(); });
    exitButton.onClick.AddListener(() =>
    {
      this.gameObject.SetActive(false);
      // Clears cached SVG atlases before quitting.
      SVGImporter.SVGAtlas.ClearAll();
      Application.Quit();
    });
  }

  // Update is called once per frame
  void Update()
  {

  }
}
