/*
 * Manages stacked popups so that only the topmost one is visible. A shared background stays shown
 * while at least one popup is open. Opening a popup hides the current top and pushes the new one;
 * closing pops the top and shows the one beneath it again. Start creates the stack, so it must run
 * before any OpenPopup or ClosePopup call.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UI.Views;

namespace UI.Controllers
{
    public class PopupNavigationController : MonoBehaviour
    {
        private Stack<PopupBaseView> m_PopupStack;

        public GameObject popupBackground;

        private void Start()
        {
            // Always start closed.
            popupBackground.SetActive(false);
            m_PopupStack = new Stack<PopupBaseView>(8);
        }

        /// <summary>
        /// On an empty stack the background is turned on; otherwise the previous top is hidden but
        /// kept on the stack so it can be restored later.
        /// </summary>
        public void OpenPopup(PopupBaseView openedPopup)
        {
            if (m_PopupStack.Count == 0)
            {
                popupBackground.SetActive(true);
            }
            else
            {
                // Hide look at top.
                m_PopupStack.Peek().gameObject.SetActive(false);
            }
            // Add new popup.
            m_PopupStack.Push(openedPopup);
            // Show top.
            openedPopup.gameObject.SetActive(true);
        }

        /// <summary>
        /// Stack.Pop throws InvalidOperationException on an empty stack, so every call must be
        /// matched by an earlier OpenPopup.
        /// </summary>
        public void ClosePopup(PopupBaseView closedPopup)
        {
            // Remove top the stack.
            PopupBaseView view = m_PopupStack.Pop();
            // Hide it.
            view.gameObject.SetActive(false);

            if (m_PopupStack.Count == 0)
            {
                popupBackground.SetActive(false);
            }
            else
            {
                // Show look at top.
                m_PopupStack.Peek().gameObject.SetActive(true);
            }
        }
    }
}
