/*
 * Guides the player through a first encore in stages that advance on repeated condition checks.
 * Once stage progression reaches the formula data's prestige onboarding level and the onboarding
 * slot is claimed, the encore button is highlighted and a rewind listener is hooked. After a
 * rewind, the pointer is hidden, a popup is requested and its button is wired through
 * connectPopupButton. After that button is clicked, the stage upgrade is highlighted until the
 * target perk is unlocked, and the next check then ends the sequence as completed. Each boolean
 * field gates one transition, so each step runs once per instance.
 */
using UnityEngine.UI;

namespace UI.Models.OnboardingSequences
{
    public class FirstEncoreSequence : OnboardingSequence
    {
        /// <summary>
        /// Perk model whose data is the first perk of tier zero, looked up once in the constructor;
        /// if the list holds no match, List.Find leaves this null.
        /// </summary>
        private PerkModel m_TargetPerk;

        private bool m_stageUpgradePurchased;
        private bool m_StageUpgradeHighlighted;
        private bool m_EncoreComplete;
        private bool m_PopupShown;
        private bool m_PopupComplete;

        private Button.ButtonClickedEvent m_PopupButtonClickEvent;
        private PerkModel.OnPerkUnlocked m_PerkUnlockedHandler;

        public FirstEncoreSequence(DataContainer dataContainer, BelroLix.Domain.PersistentData persistentData, string sequenceKey)
            : base(dataContainer, persistentData, sequenceKey)
        {
            // Seeded from the persisted flag, so an already completed sequence starts past the
            // encore step; the popup and upgrade flags always start false.
            m_EncoreComplete = isComplete;

            m_TargetPerk = m_DataContainer.perkModelList.Find(x => x.perkData == m_DataContainer.perkTiers[0].m_Perks[0]);
        }

        private FormulaData m_FormulaData { get { return m_DataContainer.formulaData; } }
        private ProgressionModel m_ProgressionModel { get { return m_DataContainer.progressionModel; } }
        private RewindMenuModel m_RewindModel { get { return m_DataContainer.rewindMenuModel; } }

        protected override void CheckOnboardingConditionsHelper()
        {
            if (isCurrentSequence == false)
            {
                if (m_ProgressionModel.stageProgression >= m_FormulaData.m_PrestigeOnboardingLevel)
                {
                    if (m_MainModel.SetCurrentSequence(this))
                    {
                        m_MainModel.SendOnboardingEvent(EOnboardingSequenceLabel.HighlightEncoreButton, this);
                        // The rewind listener is added only when this sequence wins the slot, and
                        // it is removed once the popup is requested.
                        m_RewindModel.onRewind += OnEncore;
                    }
                }
            }
            else
            {
                // Successive checks walk the branches in order: request the popup, wait for its
                // click, highlight the upgrade and hook the perk, keep re-highlighting, then end.
                if (m_EncoreComplete == true)
                {
                    if (m_PopupShown == false)
                    {
                        m_MainModel.SendOnboardingEvent(EOnboardingSequenceLabel.HideOnboardingPointer, this);
                        m_MainModel.connectPopupButton += OnPopupButtonConnect;
                        m_MainModel.SendOnboardingEvent(EOnboardingSequenceLabel.ShowEncorePopup, this);
                        // Detached here so that later rewinds no longer touch the encore flag.
                        m_RewindModel.onRewind -= OnEncore;
                        m_PopupShown = true;
                    }
                    else if (m_PopupComplete == true)
                    {
                        if (m_StageUpgradeHighlighted == false)
                        {
                            // Detaches the click listener that OnPopupButtonConnect stored; the
                            // popup click has already been seen by this point.
                            m_PopupButtonClickEvent.RemoveListener(ClickHandler);
                            m_MainModel.SendOnboardingEvent(EOnboardingSequenceLabel.HighlightStageUpgrade, this);
                            // Kept in a field so that EndSequenceHelper removes the same delegate
                            // instance; the perk id argument is ignored.
                            m_PerkUnlockedHandler = (id) => { OnPerkPurchased(); };
                            m_TargetPerk.onPerkUnlocked += m_PerkUnlockedHandler;
                            m_StageUpgradeHighlighted = true;
                        }
                        else if (m_stageUpgradePurchased == false)
                        {
                            m_MainModel.SendOnboardingEvent(EOnboardingSequenceLabel.HighlightStageUpgrade, this);
                        }
                        else
                        {
                            // Passing true persists isComplete, so CheckOnboardingConditions
                            // returns true from then on.
                            EndSequence(true);
                        }
                    }
                }
                else
                {
                    m_MainModel.SendOnboardingEvent(EOnboardingSequenceLabel.HighlightEncoreButton, this);
                }
            }
        }

        private void OnPerkPurchased()
        {
            m_stageUpgradePurchased = true;
        }

        protected override void EndSequenceHelper()
        {
            m_MainModel.SendOnboardingEvent(EOnboardingSequenceLabel.HideOnboardingPointer, this);
            m_TargetPerk.onPerkUnlocked -= m_PerkUnlockedHandler;
        }

        private void OnPopupButtonConnect(Button.ButtonClickedEvent clickEvent, EOnboardingSequenceLabel label)
        {
            // Connections for other labels are ignored; the handler unsubscribes after the first
            // matching one, so the click listener is attached once.
            if (label == EOnboardingSequenceLabel.ShowEncorePopup)
            {
                m_PopupButtonClickEvent = clickEvent;
                m_PopupButtonClickEvent.AddListener(ClickHandler);
                m_MainModel.connectPopupButton -= OnPopupButtonConnect;
            }
        }

        private void ClickHandler()
        {
            m_PopupComplete = true;
        }

        private void OnEncore()
        {
            m_EncoreComplete = true;
        }
    }
}
