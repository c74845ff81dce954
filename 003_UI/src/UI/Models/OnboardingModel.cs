namespace UI.Models
{
using System.Collections.Generic;
using UI.Models.OnboardingSequences;
using UnityEngine;
using UnityEngine.UI;
/// <summary>
///Model object for Onboarding components.
/// </summary>
public class OnboardingModel
{
	public delegate void Callback();
	/// <summary>
	/// Event for requesting a label's visibility state to change.
	/// </summary>
	public OnboardingModel.OnboardingEvent outgoingEvent;

	/// <summary>
	/// Delegate to return control of popup buttons to Onboarding
	/// </summary>
	/// <param name="clickedEvent">Click event of the popup button.</param>
	/// <param name="label">Label of the popup the button belongs to.</param>
	public delegate void ConnectPopupButton(Button.ButtonClickedEvent clickedEvent, EOnboardingSequenceLabel label);
	/// <summary>
	/// Event to connect popup buttons to onboarding sequences
	/// </summary>
	public OnboardingModel.ConnectPopupButton connectPopupButton;

	private DataContainer m_DataContainer;
	private BelroLix.Domain.PersistentData m_PersistenData;
	private Scripts.ViewUpdateEvents m_UpdateEvents;
	/// <summary>
	/// Each queue is an independent chain of sequences; only the head of each queue is checked, so
	/// chains run in parallel while steps inside one chain run in order.
	/// </summary>
	private List<Queue<OnboardingSequence>> m_SequenceQueues;
	public Callback onNoConditionsMetCB;
	public Callback onConsumableCollectedCB;
	public Callback onMaxInventoryReachedCB;

	/// <summary>
	/// Guards Init against running twice, which would add the queues again.
	/// </summary>
	private bool m_FirstInitComplete;

	/// <summary>
	/// Sequence which is currently displaying an onboarding popup or highlight.
	/// </summary>
	private OnboardingSequence m_CurrentSequence;
	public OnboardingModel(DataContainer dCont, BelroLix.Domain.PersistentData persistentData, Scripts.ViewUpdateEvents updateEvents)
	{
		this.m_DataContainer = dCont;
		this.m_PersistenData = persistentData;
		this.m_UpdateEvents = updateEvents;
		this.m_SequenceQueues = new List<Queue<OnboardingSequence>>();
		this.m_DataContainer.onModelUpdate += this.UpdateModel;
		this.m_FirstInitComplete = false;
	}

	private CurrencyModel m_CurrencyModel { get { return this.m_DataContainer.currencyModel; } }
	private HeroModel m_MainHeroModel { get { return this.m_DataContainer.heroModel; } }
	private List<SkillModel> m_SkillModelList { get { return this.m_DataContainer.skillModelList; } }
	private List<SidekickModel> m_SidekickModelList { get { return this.m_DataContainer.sidekickModelList; } }
	private ProgressionModel m_ProgressionModel { get { return this.m_DataContainer.progressionModel; } }
	private List<ConsumableModel> m_ConsumableModelList { get { return this.m_DataContainer.consumableModelList; } }
	private RewindMenuModel m_RewindMenuModel { get { return this.m_DataContainer.rewindMenuModel; } }
	private List<PerkModel> m_PerkModelList { get { return this.m_DataContainer.perkModelList; } }

	/// <summary>
	/// Property to access to current onboarding sequence
	/// </summary>
	/// <value>The current sequence.</value>
	public OnboardingSequence currentSequence
	{
		get { return this.m_CurrentSequence; }
	}

	/// <summary>
	/// Only one sequence may be current at a time; a different sequence is refused until the
	/// current one clears itself. Setting the same sequence again succeeds.
	/// </summary>
	public bool SetCurrentSequence(OnboardingSequence sequence)
	{
		if (null != this.currentSequence && this.currentSequence != sequence)
		{
			return false;
		}
		this.m_CurrentSequence = sequence;
		return true;
	}

	/// <summary>
	/// Only the current sequence can clear itself, so a late call from another sequence does
	/// nothing.
	/// </summary>
	public void ClearCurrentSequence(OnboardingSequence clearingSequence)
	{
		if (clearingSequence == this.currentSequence)
		{
			this.m_CurrentSequence = null;
		}
	}

	public void Init()
	{
		if (this.m_FirstInitComplete)
		{
			return;
		}

		this.m_SequenceQueues.Add(new Queue<OnboardingSequence>());
		// The string is the persistent key prefix for each sequence's saved state; changing it
		// loses saved progress.
		this.m_SequenceQueues[0].Enqueue(new IdleGoldSequence(this.m_DataContainer, this.m_PersistenData, "idle_gold_sequence_"));


		this.m_SequenceQueues.Add(new Queue<OnboardingSequence>());
		this.m_SequenceQueues[1].Enqueue(new StartTappingOnboardingSequence(this.m_DataContainer, this.m_PersistenData, "start_tapping_sequence_"));
		this.m_SequenceQueues[1].Enqueue(new UpgradeMainHeroSequence(this.m_DataContainer, this.m_PersistenData, "update_main_hero_sequence_"));
		this.m_SequenceQueues[1].Enqueue(new QuickBuyMainHeroSequence(this.m_DataContainer, this.m_PersistenData, "quickbuy_main_hero_sequence_"));
		this.m_SequenceQueues[1].Enqueue(new PurchaseSidekickSequence(this.m_DataContainer, this.m_PersistenData, "purchase_first_sidekick_sequence_"));
		this.m_SequenceQueues[1].Enqueue(new QuickBuySidekickSequence(this.m_DataContainer, this.m_PersistenData, "quickbuy_sidekick_sequence_"));
		this.m_SequenceQueues[1].Enqueue(new PurchasePlayerSkillSequence(this.m_DataContainer, this.m_PersistenData, "purchase_hero_skill_sequence_"));
		this.m_SequenceQueues[1].Enqueue(new FirstEncoreSequence(this.m_DataContainer, this.m_PersistenData, "first_encore_sequence_"));
		this.m_SequenceQueues[1].Enqueue(new BonusMultiplierSequence(this.m_DataContainer, this.m_PersistenData, "bonus_multiplier_sequence_"));

		this.m_SequenceQueues.Add(new Queue<OnboardingSequence>());
		this.m_SequenceQueues[2].Enqueue(new FailBossSequence(this.m_DataContainer, this.m_PersistenData, "fail_boss_sequence_"));

		this.m_SequenceQueues.Add(new Queue<OnboardingSequence>());
		this.m_SequenceQueues[3].Enqueue(new ConsumablesSequence(this.m_DataContainer, this.m_PersistenData, "consumables_sequence_"));
		this.m_SequenceQueues[3].Enqueue(new MaxInventorySequence(this.m_DataContainer, this.m_PersistenData, "max_inventorty_sequence_"));

		this.m_SequenceQueues.Add(new Queue<OnboardingSequence>());
		this.m_SequenceQueues[4].Enqueue(new RateGameSequence(this.m_DataContainer, this.m_PersistenData, "rate_game_sequence_"));

		foreach (Queue<OnboardingSequence> sequenceQueue in this.m_SequenceQueues)
		{
			//Dequeue any sequences which are already completed.
			while (sequenceQueue.Count > 0 && sequenceQueue.Peek().isComplete)
			{
				sequenceQueue.Dequeue();
			}
			// Activate sequences on Onboarding's command and check first.
			if (sequenceQueue.Count > 0)
			{
				// Only the head of each queue is activated; later sequences activate when they
				// reach the head.
				sequenceQueue.Peek().Activate();
			}
		}

		//Check end criteria for all sequences until we've exhausted this step.
		this.CheckOnboardingCondition();
		// Set after the first check, so the check runs once during the first Init.
		this.m_FirstInitComplete = true;
	}

	/// <summary>
	/// Method managing signal from DataContainer
	/// </summary>
	private void UpdateModel()
	{
		this.CheckOnboardingCondition();
	}

	/// <summary>
	/// Checks sequence events for completion of the next conditional.
	/// </summary>
	private void CheckOnboardingCondition()
	{
		foreach (Queue<OnboardingSequence> sequenceQueue in this.m_SequenceQueues)
		{
			// Loops so several sequences in one queue can complete in a single pass.
			while (sequenceQueue.Count > 0 && sequenceQueue.Peek().CheckOnboardingConditions())
			{
				//If the sequence is complete on this peek instance, Dequeue and check next element.
				sequenceQueue.Dequeue();
				// A next sequence already marked complete is not activated but stays in the queue.
				if (sequenceQueue.Count > 0 && !sequenceQueue.Peek().isComplete)
				{
					sequenceQueue.Peek().Activate();
				}
			}
		}
	}

	public delegate void OnboardingEvent(EOnboardingSequenceLabel label);

	/// <summary>
	/// Method for issuing an onboarding event and containing it to the current sequence.
	/// </summary>
	/// <param name="label">Label of the onboarding event.</param>
	/// <param name="sourceSequence">Sequence sending the event.</param>
	public void SendOnboardingEvent(EOnboardingSequenceLabel label, OnboardingSequence sourceSequence)
	{
		//If no sequence is active, ignore this call.
		if (null == this.currentSequence)
		{
			return;
		}
		//Ensure only the requesting sequence is allowed to send the command.
		if (this.currentSequence != sourceSequence)
		{
			return;
		}

		if (null != this.outgoingEvent)
		{
			this.m_UpdateEvents.AddEvent(
				() => { this.outgoingEvent.Invoke(label); });
		}
	}
}
}
