/*
 * A base for popups that register with the nearest PopupNavigationController. OpenPopup and
 * ClosePopup track an open flag so repeated calls do nothing, and Escape closes an open popup.
 */
using System;
using UI.Controllers;
using UnityEngine;

namespace UI.Views
{
  public class PopupBaseView : MonoBehaviour
  {
    private PopupNavigationController m_PopupController;
    [NonSerialized]
    private bool m_IsOpen;

    public bool isOpen
    {
      get { return m_IsOpen; }
    }

    public void OpenPopup()
    {
      if (!m_IsOpen)
      {
        if (m_PopupController == null)
        {
          // The controller is found once, on the first open, by searching this object and its
          // parents. One must exist for the next lines to work.
          m_PopupController = GetComponentInParent<PopupNavigationController>();
        }
        m_IsOpen = true;
        m_PopupController.OpenPopup(this);
      }
    }

    public void ClosePopup()
    {
      if (m_IsOpen)
      {
        m_PopupController.ClosePopup(this);
        m_IsOpen = false;
      }
    }

    void Update()
    {
      if (Input.GetKeyDown(KeyCode.Escape) && m_IsOpen)
      {
        m_PopupController.ClosePopup(this);
        m_IsOpen = false;
      }
    }
  }
}
