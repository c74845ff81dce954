namespace UI.Models.OnboardingSequences
{
/// <summary>
/// Onboarding sequence which highlights the bonus multiplier button once an ad is loaded.
/// </summary>
public class BonusMultiplierSequence : OnboardingSequence
{

	private bool m_ButtonClicked;

	/// <summary>
	/// Constructor useful for setting up the sequence for its state based on passed in data and a
	/// persistent store.
	/// </summary>
	/// <param name="dataContainer">Container of the game models.</param>
	/// <param name="persistentData">Persistent store.</param>
	/// <param name="sequenceKey">Key of the sequence in the persistent store.</param>
	public BonusMultiplierSequence(DataContainer dataContainer, BelroLix.Domain.PersistentData persistentData, string sequenceKey)
		: base (dataContainer, persistentData, sequenceKey)
	{
		// A sequence finished in an earlier session starts with its condition already met.
		this.m_ButtonClicked = this.isComplete;
	}

	private IdleAbilityModel m_IdleAbilityModel { get { return this.m_DataContainer.idleAbilityModel; } }
	private AdModel m_AdModel { get { return this.m_DataContainer.adModel; } }

	private void OnButtonClicked()
	{
		this.m_ButtonClicked = true;
	}

	/// <summary>
	/// Update method for the onboarding sequence class.
	/// </summary>
	protected override void CheckOnboardingConditionsHelper()
	{
		if (!this.isCurrentSequence)
		{
			//Start only when the requirements are met and no other sequence is current.
			if (this.m_AdModel.adLoaded && this.m_MainModel.SetCurrentSequence(this))
			{
				// Notify objects which will respond to this sequence that it's started.
				this.m_MainModel.SendOnboardingEvent(
					EOnboardingSequenceLabel.HighlightBonusMultiplier, this);

				// Subscribed only after the sequence becomes current, so earlier clicks are not
				// counted.
				this.m_IdleAbilityModel.onButtonClickedEvent += this.OnButtonClicked;
			}
		}
		else
		{
			if(this.m_ButtonClicked)
			{
				this.m_MainModel.SendOnboardingEvent(
					EOnboardingSequenceLabel.HideOnboardingPointer, this);
				this.EndSequence(true);
			}
		}
	}

	protected override void EndSequenceHelper()
	{
		// Unsubscribed here so clicks after the sequence ends no longer reach it.
		this.m_IdleAbilityModel.onButtonClickedEvent -= this.OnButtonClicked;
	}
}
}
