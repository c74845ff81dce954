/*
 * Forwards inventory slot changes to the ConsumableView at the same index in m_ConsumableViewList:
 * setting or clearing its graphic, turning it on or off, and locking or unlocking it. Indices must
 * fall within that list.
 */
using System.Collections.Generic;
using UnityEngine;

namespace UI.Views
{
    public class InventoryView : MonoBehaviour
    {
        public List<ConsumableView> m_ConsumableViewList;
        public BuyInventorySlotPopupView lockedItemSlotPopup;
        public SingleButtonPopupDialogView noConnectionDialog;

        public void SetInventorySlot(int index, Sprite icon)
        {
            m_ConsumableViewList[index].SetGraphic(icon);
        }

        public void TurnInventorySlotOn(int index, bool active)
        {
            m_ConsumableViewList[index].TurnGraphicOn(active);
        }

        public void ClearInventorySlot(int index)
        {
            m_ConsumableViewList[index].ClearGraphic();
        }

        internal void SetInventoryLock(int index, bool locked)
        {
            m_ConsumableViewList[index].SetLock(locked);
        }
    }
}
