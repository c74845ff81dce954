namespace UI.Models
{
	using UnityEngine;

	/// <summary>
	/// Model object for Inventory components.
	/// Contains methods for modifying the inventory. Relies on the ConsumableModels in the datacontainer.
	/// </summary>
	public class InventoryModel
	{
		private DataContainer m_DataContainer;
		private Scripts.ViewUpdateEvents m_UpdateEvents;
		private BelroLix.Domain.PersistentData m_PersistentData;

		public InventoryModel(DataContainer dc, Scripts.ViewUpdateEvents ue, BelroLix.Domain.PersistentData pd)
		{
			m_DataContainer = dc;
			m_UpdateEvents = ue;
			m_PersistentData = pd;
		}
		/// <summary>
		/// Method signal for calls corresponding to a change to the inventory state.
		/// </summary>
		/// <param name="index">Index denoting which inventory slot was changed</param>
		public delegate void InventoryCallback(int index);
		/// <summary>
		/// Event that gets called whenever a consumable is used from the inventory.
		/// </summary>
		public InventoryModel.InventoryCallback onInventoryItemUsed;
		/// <summary>
		/// Event that gets called whenever a consumable is added to the inventory.
		/// </summary>
		public InventoryModel.InventoryCallback onInventoryItemAdded;
		/// <summary>
		/// Event that gets called whenever a consumable is activated from inventory.
		/// </summary>
		public InventoryModel.InventoryCallback onInventoryShowAddedItem;
		/// <summary>
		/// Event that gets called whenever a consumable is removed without use.
		/// </summary>
		public InventoryModel.InventoryCallback onClearInventorySlot;
		/// <summary>
		/// Event that gets called whenever the player increases their maximum consumable capacity.
		/// </summary>
		public InventoryModel.OnMaxConsummableSlotChanged onMaxConsummableSlotChanged;
		/// <summary>
		/// Signal related to Maximum slot unlock changes.
		/// </summary>
		/// <param name="slots">Value with current number of slots which is unlocked.</param>
		public delegate void OnMaxConsummableSlotChanged(int slots);

		//Internal Keys
		private string m_KeyInventorySlot = "inventory_slot_";
		private string m_KeyMaxSlots = "max_slots";

		/// <summary>
		/// Utility accessor to consumable data list.
		/// </summary>
		private System.Collections.Generic.List<Data.ConsumableData> m_ConsumableDataList { get { return this.m_DataContainer.consumableData; } }

		/// <summary>
		/// Utility accessor to consumableModelList.
		/// </summary>
		private System.Collections.Generic.List<ConsumableModel> m_ConsumableModelList { get { return this.m_DataContainer.consumableModelList; } }

		/// <summary>
		/// Utility accessor to StatTrackingModel
		/// </summary>
		private StatTrackingModel m_StatTrackingModel { get { return this.m_DataContainer.statTrackingModel; } }

		/// <summary>
		/// Internal enum for result of fetching consumables from consumables index.
		/// This indicates where it fetched the datum from or why it failed.
		/// </summary>
		private enum EConsumableFetchResult
		{
			EmptySlot = -1
		}

		/// <summary>
		/// Method to retrieve consumables from consumables inventory.
		/// </summary>
		/// <param name="index">Index of consumable to retrieve.</param>
		/// <returns>returns Consumable Data, or null if there is an error or if the slot is empty.</returns>
		public Data.ConsumableData GetConsumableInSlot(int index)
		{
			//Check for bounds
			if (index >= this.maxSlots)
				return null;

			// A missing key reads as EmptySlot, so a slot never written counts as empty.
			int res = this.m_PersistentData.GetValue(this.m_KeyInventorySlot + index.ToString(), (int)EConsumableFetchResult.EmptySlot);
			if (res == (int)EConsumableFetchResult.EmptySlot)
				return null;
			else
			{
				// A stored index outside the consumable data list is treated as empty rather than
				// thrown on, so a shrunk data list leaves stale slots empty.
				if (res >= 0 && res < this.m_ConsumableDataList.Count)
				{
					return this.m_ConsumableDataList[res];
				}
				else
				{
					return null;
				}
			}
		}

		public void Init()
		{
			// Replays the stored inventory to the view so slots restored from persistent data show
			// up without new add calls.
			for (int i = 0; i < this.maxSlots; i++)
			{
				// Copy the loop variable so each queued lambda invokes with its own slot index.
				int slot = i;
				if (null != this.GetConsumableInSlot(i))
				{
					// With no add listener, an occupied slot is reported as cleared instead, when
					// a clear listener is there.
					if(null != this.onInventoryItemAdded)
					{
						this.m_UpdateEvents.AddEvent(
							() => this.onInventoryItemAdded.Invoke(slot));
						if (null != this.onInventoryShowAddedItem)
						{
							this.m_UpdateEvents.AddEvent(
								() => this.onInventoryShowAddedItem.Invoke(slot));
						}
					}
					else if (null != this.onClearInventorySlot)
					{
						this.m_UpdateEvents.AddEvent(
							() => this.onClearInventorySlot.Invoke(slot));
					}
				}
			}

			// Queued after the slot events, so the view receives the slot count after the slot
			// contents.
			if (null != this.onMaxConsummableSlotChanged)
			{
				this.m_UpdateEvents.AddEvent(
					() => this.onMaxConsummableSlotChanged.Invoke(this.maxSlots));
			}
		}

		/// <summary>
		/// Internal method to control system responsible for storing user's consumables.
		/// If data is null, the slot is cleared.
		/// </summary>
		/// <param name="index">Index to set.</param>
		/// <param name="data">Consumable Data to Set.</param>
		private void SetConsumableInSlot(int index, Data.ConsumableData data, bool activatableItem = true)
		{
			//Check for invalid input
			if (index < 0 || index >= this.maxSlots)
				return;

			//Clear slot.
			if (null == data)
			{
				// Clearing writes the EmptySlot value rather than deleting the key, so
				// GetConsumableInSlot reads it as empty.
				this.m_PersistentData.SetValue(this.m_KeyInventorySlot + index.ToString(), (int)EConsumableFetchResult.EmptySlot);
				if (null != this.onClearInventorySlot)
				{
					this.m_UpdateEvents.AddEvent(
						() => this.onClearInventorySlot.Invoke(index));
				}
				return;
			}

			//Check if the consumable exists, if not, do nothing.
			int realIndex = this.m_ConsumableDataList.FindIndex(x => x == data);
			if (realIndex >= 0)
			{
				//Write to storage.
				this.m_PersistentData.SetValue(
					this.m_KeyInventorySlot + index.ToString(),
					realIndex);
				//Event Callbacks.
				if (null != this.onInventoryItemAdded)
				{
					this.m_UpdateEvents.AddEvent(
						() => this.onInventoryItemAdded.Invoke(index));

					// The show event is only queued when there is also an add listener.
					if (activatableItem && null != this.onInventoryShowAddedItem)
					{
						this.m_UpdateEvents.AddEvent(
							() => this.onInventoryShowAddedItem.Invoke(index));
					}
				}
			}
		}

		public int maxSlots
		{
			// Defaults to 2 open slots until a value is stored.
			get { return this.m_PersistentData.GetValue(this.m_KeyMaxSlots, 2); }
			// Lowering the count does not clear slots beyond it; they stay stored but
			// GetConsumableInSlot returns null for them.
			set
			{
				//Store data.
				this.m_PersistentData.SetValue(this.m_KeyMaxSlots, value);
				//Event Callback.
				if (null != this.onMaxConsummableSlotChanged)
				{
					this.m_UpdateEvents.AddEvent(
						() => this.onMaxConsummableSlotChanged.Invoke(value));
				}
			}
		}


		/// <summary>
		/// Method to use a consumable in a certain inventory slot.
		/// Does nothing if slot is empty.
		/// </summary>
		/// <param name="index">Index of inventory slot.</param>
		public void UseItem(int index)
		{
			Data.ConsumableData data = this.GetConsumableInSlot(index);
			if (null != data)
			{
				// Matches by name, so every data entry sharing the name gets its boss use counter
				// incremented.
				for (int c = 0; c < this.m_DataContainer.consumableData.Count; ++c)
				{
					if(data.name == this.m_DataContainer.consumableData[c].name)
					{
						this.m_DataContainer.telemetryModel.consumablesUsedOnBoss[c] += 1;
					}
				}

				//Spend at least one count
				this.m_ConsumableModelList.Find(x => x.m_ConsumableData == data).UseConsumable();

				//Clear Slot
				this.RemoveConsumable(index);

				if (null != this.onInventoryItemUsed)
				{
					this.m_UpdateEvents.AddEvent(
						() => this.onInventoryItemUsed.Invoke(index));
				}
			}
		}

		/// <summary>
		/// Interface to explicitly clear a consumable from a slot without use.
		/// </summary>
		/// <param name="index">Index of slot.</param>
		private void RemoveConsumable(int index)
		{
			this.SetConsumableInSlot(index, null);
		}

		public void ActivateConsumableInSlot(int index)
		{
			//Check for invalid input
			if (index < 0 || index >= this.maxSlots)
				return;

			//If retrieved consumable is not null.
			if (null != this.GetConsumableInSlot(index))
			{
				//Event Callbacks.
				if (null != this.onInventoryShowAddedItem)
				{
					this.m_UpdateEvents.AddEvent(
						() => this.onInventoryShowAddedItem.Invoke(index));
				}
			}
		}



		/// <summary>
		/// Returns -1 if fail to add - none is available. Returns 0 to (maxslot - 1) if it succeeds and the added number denotes which slot it was added to.
		/// </summary>
		/// <param name="newConsumable">New consumable.</param>
		/// <param name="activate">Whether the added consumable should also be shown as activated.</param>
		public int AddConsumable(Data.ConsumableData newConsumable, bool activate = true)
		{
			// Purchase stats are counted before the free slot search, so a purchase with a full
			// inventory is still counted.
			this.m_StatTrackingModel[Data.StatTrackingData.EStatType.consumablesPurchased] += 1;
			switch(newConsumable.m_Effect)
			{
				case Data.EConsumableEffect.GoldOnTap:
					this.m_StatTrackingModel[Data.StatTrackingData.EStatType.goldOnClicksPurchased] += 1;
					break;
				case Data.EConsumableEffect.InstantDeath:
					this.m_StatTrackingModel[Data.StatTrackingData.EStatType.instantDeathConsumablesPurchased] += 1;
					break;
				case Data.EConsumableEffect.ExtraFleeceChance:
					this.m_StatTrackingModel[Data.StatTrackingData.EStatType.increaseFleeceChancePurchased] += 1;
					break;
				case Data.EConsumableEffect.ResetCooldowns:
					this.m_StatTrackingModel[Data.StatTrackingData.EStatType.skillCooldownConsumablesPurchased] += 1;
					break;
				case Data.EConsumableEffect.TapDamageBoost:
					this.m_StatTrackingModel[Data.StatTrackingData.EStatType.tapDamageBoostConsumablesPurchased] += 1;
					break;
				default:
					break;
			}
			int index;
			//Find empty slot.
			for (index = 0; index < this.maxSlots; index++)
			{
				if (null == this.GetConsumableInSlot(index))
				{
					//Write new consumable.
					this.SetConsumableInSlot(index, newConsumable, activate);
					//Success
					return index;
				}
			}

			// With no free slot the item is spent on the spot instead of being stored.
			ConsumableModel model = this.m_ConsumableModelList.Find(x => x.m_ConsumableData == newConsumable);
			//Spend at least one count
			model.UseConsumable();
			return -1;
		}
	}

}
