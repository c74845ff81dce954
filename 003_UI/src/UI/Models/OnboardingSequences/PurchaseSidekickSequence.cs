/*
 * Leads the player to buy a sidekick and then shows a sidekick popup. While any sidekick is
 * affordable and the slot is claimed, the first sidekick is highlighted and one level-up handler
 * is attached to every sidekick in the list. A level-up hides the pointer, detaches those handlers
 * and requests the popup, whose button is wired via connectPopupButton; a click on it ends the
 * sequence as completed. If no sidekick is affordable before any level-up, the sequence ends
 * without completion; otherwise the highlight is sent again.
 */
using System.Collections.Generic;
using BelroLix.Domain;

namespace UI.Models.OnboardingSequences
{
    public class PurchaseSidekickSequence : OnboardingSequence
    {
        private bool m_SidekickLeveledUp;
        private bool m_PopupShown;
        private bool m_PopupComplete;

        private UnityEngine.UI.Button.ButtonClickedEvent m_ClickEvent;
        private SidekickModel.OnHeroCB m_SidekickLeveledUpHandler;

        public PurchaseSidekickSequence(DataContainer dataContainer, PersistentData persistentData, string sequenceKey)
            : base(dataContainer, persistentData, sequenceKey)
        {
            m_SidekickLeveledUp = isComplete;
        }

        private List<SidekickModel> m_SidekickModelList { get { return m_DataContainer.sidekickModelList; } }

        /// <summary>
        /// Linear scan that stops at the first affordable sidekick; an empty list gives false.
        /// </summary>
        private bool CanAffordASidekick()
        {
            for (var i = 0; i < m_SidekickModelList.Count; ++i)
            {
                if (m_SidekickModelList[i].canAfford == true)
                {
                    return true;
                }
            }

            return false;
        }

        protected override void CheckOnboardingConditionsHelper()
        {
            if (isCurrentSequence == false)
            {
                if (CanAffordASidekick())
                {
                    if (m_MainModel.SetCurrentSequence(this))
                    {
                        m_MainModel.SendOnboardingEvent(EOnboardingSequenceLabel.HighlightFirstSidekick, this);
                        // One shared delegate instance is added to every sidekick, so the same
                        // instance can be removed from each of them later.
                        m_SidekickLeveledUpHandler = (id) => { OnSidekickLevelup(); };
                        m_SidekickModelList.ForEach(x => { x.onSidekickLeveledUp += m_SidekickLeveledUpHandler; });
                    }
                }
            }
            else
            {
                // Once a level-up is seen, affordability is no longer checked and the sequence
                // only waits for the popup.
                if (m_SidekickLeveledUp == true)
                {
                    if (m_PopupShown == false)
                    {
                        m_MainModel.SendOnboardingEvent(EOnboardingSequenceLabel.HideOnboardingPointer, this);
                        // Handlers are detached as soon as the level-up is handled, because
                        // further level-ups cannot change the flag.
                        m_SidekickModelList.ForEach(x => { x.onSidekickLeveledUp -= m_SidekickLeveledUpHandler; });

                        m_MainModel.connectPopupButton += OnPopupButtonConnect;
                        m_MainModel.SendOnboardingEvent(EOnboardingSequenceLabel.ShowSidekickPopup, this);
                        // Set so that later checks skip the popup request and wait for the click
                        // flag instead.
                        m_PopupShown = true;
                    }
                    else if(m_PopupComplete == true)
                    {
                        EndSequence(true);
                    }
                }
                else if (CanAffordASidekick() == false)
                {
                    EndSequence(false);
                }
                else
                {
                    m_MainModel.SendOnboardingEvent(EOnboardingSequenceLabel.HighlightFirstSidekick, this);
                }
            }
        }

        private void OnPopupButtonConnect(UnityEngine.UI.Button.ButtonClickedEvent clickedEvent, EOnboardingSequenceLabel label)
        {
            // Only a connection with this label stores the click event and detaches the handler;
            // any other label leaves the handler subscribed.
            if (label == EOnboardingSequenceLabel.HighlightFirstSidekick)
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

        protected override void EndSequenceHelper()
        {
            m_MainModel.SendOnboardingEvent(EOnboardingSequenceLabel.HideOnboardingPointer, this);
            // For C# events, removing a delegate that is no longer in the list does nothing, so
            // this is also correct after the earlier detach.
            m_SidekickModelList.ForEach(x => { x.onSidekickLeveledUp -= m_SidekickLeveledUpHandler; });
        }

        private void OnSidekickLevelup()
        {
            m_SidekickLeveledUp = true;
        }
    }
}
