/*
 * Forwards the buff popup model's show and hide events to the popup view, passing the message and
 * ability name through unchanged; the controller keeps no other state.
 */
using UI.Models;
using UI.Views;

namespace UI.Controllers
{
    public class BuffPopupController
    {
        private BuffPopupView m_BuffPopupView;

        public BuffPopupController(DataContainer dataContainer, BuffPopupView popupView)
        {
            dataContainer.buffPopupModel.onShowPopup += this.OnShowPopup;
            dataContainer.buffPopupModel.onHidePopup += this.OnHidePopup;

            m_BuffPopupView = popupView;
        }

        private void OnHidePopup()
        {
            m_BuffPopupView.HidePopup();
        }
        
        private void OnShowPopup(string message, string abilityName)
        {
            m_BuffPopupView.ShowPopup(message, abilityName);
        }
    }
}
