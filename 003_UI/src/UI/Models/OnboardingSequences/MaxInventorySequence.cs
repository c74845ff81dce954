/*
 * Shows a popup once every inventory slot holds a consumable. While no sequence is current, each
 * added item rescans all slots and records whether they are all full. A later condition check that
 * sees the full flag claims the onboarding slot, stops listening for items, requests the popup and
 * wires its button through connectPopupButton. A click on that button lets the next check end the
 * sequence as completed.
 */
using BelroLix.Domain;

namespace UI.Models.OnboardingSequences
{
    public class MaxInventorySequence : OnboardingSequence
    {
        private bool m_MaxInventoryReached;
        private bool m_PopupComplete;

        private UnityEngine.UI.Button.ButtonClickedEvent m_ClickEvent;
        private InventoryModel.InventoryCallback m_InventoryItemAddedHandler;

        public MaxInventorySequence(DataContainer dataContainer, PersistentData persistentData, string sequenceKey)
            : base(dataContainer, persistentData, sequenceKey)
        {
            m_MaxInventoryReached = isComplete;

            // Both flags start from the persisted state, so a completed sequence begins with
            // everything set.
            m_PopupComplete = isComplete;
        }

        private InventoryModel m_InventoryModel { get { return m_DataContainer.inventoryModel; } }

        protected override void ActivationHelper()
        {
            // Kept in a field so that the same delegate instance can be removed when the slot is
            // claimed; the item id is ignored.
            m_InventoryItemAddedHandler = (id) => { OnInventoryItemAdded(); };
            m_InventoryModel.onInventoryItemAdded += m_InventoryItemAddedHandler;
        }

        private void OnInventoryItemAdded()
        {
            // Items added while any sequence is current are not counted, and the flag keeps its
            // last value until an add happens with no current sequence.
            if (m_MainModel.currentSequence != null) return;

            m_MaxInventoryReached = true;

            // The flag starts true and any empty slot clears it, e.g. maxSlots 4 with slot 2 empty
            // gives false; with maxSlots 0 it stays true.
            for (var i = 0; i < m_InventoryModel.maxSlots; ++i)
            {
                if (m_InventoryModel.GetConsumableInSlot(i) == null)
                {
                    m_MaxInventoryReached = false;
                }
            }
        }

        private void OnPopupButtonConnect(UnityEngine.UI.Button.ButtonClickedEvent clickedEvent, EOnboardingSequenceLabel label)
        {
            if (label == EOnboardingSequenceLabel.ShowMaxInventoryPopup)
            {
                m_ClickEvent = clickedEvent;
                m_ClickEvent.AddListener(ClickHandler);
                m_MainModel.connectPopupButton -= OnPopupButtonConnect;
            }
        }

        private void ClickHandler()
        {
            m_PopupComplete = true;
        }

        protected override void CheckOnboardingConditionsHelper()
        {
            if (isCurrentSequence == false)
            {
                if (m_MaxInventoryReached)
                {
                    if (m_MainModel.SetCurrentSequence(this))
                    {
                        // Unsubscribing as soon as the slot is won freezes the full flag for the
                        // rest of the sequence.
                        m_InventoryModel.onInventoryItemAdded -= m_InventoryItemAddedHandler;
                        m_MainModel.connectPopupButton += OnPopupButtonConnect;
                        m_MainModel.SendOnboardingEvent(EOnboardingSequenceLabel.ShowMaxInventoryPopup, this);
                    }
                }
            }
            else
            {
                if (m_PopupComplete == true)
                {
                    EndSequence(true);
                }
            }
        }

        protected override void EndSequenceHelper()
        {
            m_ClickEvent.RemoveListener(ClickHandler);
        }
    }
}
