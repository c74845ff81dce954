namespace UI.Models.OnboardingSequences
{
using Data;
using Scripts;
using UI.Models;
using BelroLix.Domain;
using UnityEngine;
using UnityEngine.UI;
/// <summary>
/// Shows a popup after the boss timer first expires and ends when the popup button is clicked.
/// </summary>
public class FailBossSequence : OnboardingSequence
{
	private bool m_TimerExpired;
	private bool m_PopupCompleted;

	/// <summary>
	/// Store the delegate in order to clean up afterwards.
	/// </summary>
	private Button.ButtonClickedEvent m_PopupButtonClickEvent;

	/// <summary>
	/// Constructor useful for setting up the sequence for its state based on passed in data and a
	/// persistent store.
	/// </summary>
	/// <param name="dataContainer">Container of the game models.</param>
	/// <param name="persistentData">Persistent store.</param>
	/// <param name="sequenceKey">Key of the sequence in the persistent store.</param>
	public FailBossSequence(DataContainer dataContainer, BelroLix.Domain.PersistentData persistentData, string sequenceKey)
		: base (dataContainer, persistentData, sequenceKey)
	{
		this.m_PopupCompleted = this.isComplete;
		this.m_TimerExpired = this.isComplete;
	}

	private ProgressionModel m_ProgressionModel { get { return this.m_DataContainer.progressionModel; } }
	
	/// <summary>
	/// Update method for the onboarding sequence class.
	/// </summary>
	protected override void CheckOnboardingConditionsHelper()
	{
		if (!this.isCurrentSequence)
		{
			//Start only when the requirements are met and no other sequence is current.
			if (this.m_TimerExpired && this.m_MainModel.SetCurrentSequence(this))
			{
				// Subscribed before the show event is sent so the popup button connect call is
				// received.
				this.m_MainModel.connectPopupButton += this.OnPopupButtonConnect;
				this.m_MainModel.SendOnboardingEvent(EOnboardingSequenceLabel.ShowFailBossPopup, this);

				// Stops listening for the timer once the popup is requested.
				this.m_ProgressionModel.onBossTimerExpired -= this.OnBossTimerExpired;
			}
		}
		else
		{
			if(this.m_PopupCompleted)
			{
				this.EndSequence(true);
			}
		}
	}
	protected override void ActivationHelper()
	{
		this.m_ProgressionModel.onBossTimerExpired += this.OnBossTimerExpired;
	}

	protected override void EndSequenceHelper()
	{
		// Relies on OnPopupButtonConnect having run; m_PopupButtonClickEvent is null until then.
		this.m_PopupButtonClickEvent.RemoveListener(this.ClickHandler);
	}

	/// <summary>
	/// Called as a result of the BossTimer expiring.
	/// </summary>
	private void OnBossTimerExpired()
	{
		this.m_TimerExpired = true;
	}

	/// <summary>
	/// Passed as a delegate to signal when this Popup was closed.
	/// </summary>
	private void ClickHandler()
	{
		this.m_PopupCompleted = true;
	}

	private void OnPopupButtonConnect(Button.ButtonClickedEvent clickEvent, EOnboardingSequenceLabel label)
	{
		if(label == EOnboardingSequenceLabel.ShowFailBossPopup)
		{
			this.m_PopupButtonClickEvent = clickEvent;
			this.m_PopupButtonClickEvent.AddListener(this.ClickHandler);

			// Unsubscribes after the first matching popup so the click handler is added only once.
			this.m_MainModel.connectPopupButton -= this.OnPopupButtonConnect;
		}
	}
}
}
