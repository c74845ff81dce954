using UnityEngine;
using UnityEngine.UI;

namespace UI.Views
{
    // Controls the popup, displaying and handling normal view events such as button presses.
    public class RateGamePopupView : PopupBaseView
    {
        // REFERENCES ///////////////////////////////////////
        public Button confirmButton;
        public Button declineButton;
        ////////////////////////////////////////////////
        #region Public Properties
        // events for the buttons which should be triggered by a presenter
        public Button.ButtonClickedEvent declineClickEvent
        {
            // The view exposes the button's own click event so the presenter can attach listeners
            // without the view knowing about them.
            get
            {
                return declineButton.onClick;
            }
        }

        public Button.ButtonClickedEvent confirmClickEvent
        {
            get
            {
                return confirmButton.onClick;
            }
        }
        #endregion Public Properties

        // Initializes
        void Start()
        {
            // Start overwrites any values set in the inspector for these two fields.
            storePage = "https://play.google.com/";
            rateURL = "store/apps/details?id=com.valdemex.rockgods";
        }

        /// <summary>
        /// The full rating link is storePage followed by rateURL.
        /// </summary>
        public string storePage;
        public string rateURL;
    }
}
