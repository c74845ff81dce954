using UnityEngine;
using UnityEngine.UI;
using GameClient.Localization;

namespace UI.Views
{
    // Controls the popup, displaying and handling normal view events such as button presses.
    public class SingleButtonPopupDialogView : PopupBaseView
    {
        // REFERENCES ///////////////////////////////////////
        public Button okButton;
        /////////////////////////////////////////////////////
    }
}
