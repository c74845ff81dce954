namespace UI.Models.OnboardingSequences
{
	using UnityEngine;
	using UnityEngine.UI;
/// <summary>
/// Shows the consumables popup after the first item is added to the inventory and ends when its
/// button is clicked.
/// </summary>
public class ConsumablesSequence : OnboardingSequence
{
	private bool m_InventoryItemAdded;
	private bool m_PopupComplete;

	/// <summary>
	/// Saved from ConnectPopupButton calls to unsubscribe on sequence end.
	/// </summary>
	private Button.ButtonClickedEvent m_ClickEvent;

	/// <summary>
	/// Constructor useful for setting up the sequence for its state based on passed in data and a
	/// persistent store.
	/// </summary>
	/// <param name="dataContainer">Container of the game models.</param>
	/// <param name="persistentData">Persistent store.</param>
	/// <param name="sequenceKey">Key of the sequence in the persistent store.</param>
	public ConsumablesSequence(DataContainer dataContainer, BelroLix.Domain.PersistentData persistentData, string sequenceKey)
		: base (dataContainer, persistentData, sequenceKey)
	{
		this.m_InventoryItemAdded = this.isComplete;
		this.m_PopupComplete = this.isComplete;
	}
	private InventoryModel m_InventoryModel { get { return this.m_DataContainer.inventoryModel; } }
	
	
	protected override void ActivationHelper()
	{
		this.m_InventoryModel.onInventoryItemAdded += this.OnInventoryItemAdded;
	}

	private void OnInventoryItemAdded(int index)
	{
		// Additions while another sequence is current are ignored, so the popup does not wait on a
		// busy slot.
		if(null != this.m_MainModel.currentSequence)
		{
			return;
		}
		this.m_InventoryItemAdded = true;
	}

	private void OnPopupButtonConnect(Button.ButtonClickedEvent clickedEvent, EOnboardingSequenceLabel label)
	{
		if(EOnboardingSequenceLabel.ShowConsumablesPopup == label)
		{
			this.m_ClickEvent = clickedEvent;
			this.m_ClickEvent.AddListener(this.ClickHandler);
			// Unsubscribes after the first matching popup so the click handler is added only once.
			this.m_MainModel.connectPopupButton -= this.OnPopupButtonConnect;
		}
	}

	private void ClickHandler()
	{
		this.m_PopupComplete = true;
	}

	protected override void EndSequenceHelper()
	{
		// Relies on OnPopupButtonConnect having run; m_ClickEvent is null until then.
		this.m_ClickEvent.RemoveListener(this.ClickHandler);
	}

	/// <summary>
	/// Update method for the onboarding sequence class.
	/// </summary>
	protected override void CheckOnboardingConditionsHelper()
	{
		if (!this.isCurrentSequence)
		{
			//Start only when the requirements are met and no other sequence is current.
			if (this.m_InventoryItemAdded && this.m_MainModel.SetCurrentSequence(this))
			{
				// Subscribed before the show event is sent so the popup button connect call is
				// received.
				this.m_MainModel.connectPopupButton += this.OnPopupButtonConnect;

				//Activate Trigger to show popup after the consumable
				this.m_MainModel.SendOnboardingEvent(EOnboardingSequenceLabel.ShowConsumablesPopup, this);

				// No further additions are needed once the popup is requested.
				this.m_InventoryModel.onInventoryItemAdded -= this.OnInventoryItemAdded;

			}
		}
		else
		{
			if(this.m_PopupComplete)
			{
				this.EndSequence(true);
			}
		}
	}
}
}
