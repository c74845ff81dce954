using UnityEngine;
using UnityEngine.UI;

namespace UI.Views
{
    /// <summary>
    /// The "no rewarded ad available" dialog; its OK button closes it.
    /// </summary>
    public class AdUnavailablePopupDialogView : PopupBaseView
    {
        public Button okButton;

        void Awake()
        {
            okButton.onClick.AddListener(ClosePopup);
        }
    }
}
