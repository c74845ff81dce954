/*
 * Links the collectable manager model, which raises spawn requests for coins and consumables, to
 * the view that shows and animates them. Collection results go to the currency and inventory
 * models. Spawn requests go from model events into the view, and the view's collection start and
 * end events come back here to credit currency. Consumables follow a callback path: the view
 * reports a pickup, the inventory takes a slot, and the item is activated when its flight ends.
 * Every model is read through the shared DataContainer.
 */
using System;
using UnityEngine;
using UI.Models;
using UI.Views;
using Data;
using Gameplay.Models;
using Gameplay.Views;

namespace Gameplay.Controllers
{
	/// <summary>
	/// Collectable manager controller.
	/// </summary>
	public class CollectableManagerController
	{
		private DataContainer m_DataContainer;
		private Gameplay.Views.CollectableManagerView m_CollectableMgrView;
		
		/// <summary>
		/// Initializes a new instance of the <see cref="Gameplay.Controllers.CollectableManagerController"/> class.
		/// </summary>
		/// <param name="dataContainer">Data container</param>
		/// <param name="collectableMgrView">Collectable manager view</param>
		public CollectableManagerController(DataContainer dataContainer, CollectableManagerView collectableMgrView)
		{
			this.m_DataContainer = dataContainer;
			
			m_CollectableMgrModel.spawnSCCoinsEvent += SpawnSoftCurrencyCollectable;
			m_CollectableMgrModel.spawnHCCoinsEvent += SpawnHardCurrencyCollectables;
			m_CollectableMgrModel.spawnConsumEvent += SpawnConsummableCollectables;
			
			// The view-side events and the rewind cleanup are wired only when a view is supplied.
			if(null != collectableMgrView)
			{
				this.m_CollectableMgrView = collectableMgrView;
			
				collectableMgrView.collectionStart += OnCollectCurrencyStart;
				collectableMgrView.collectionEnd += OnCollectCurrencyEnd;
				
				// When the rewind menu model raises onRewind, the view clears the soft currency
				// coins still in play.
				m_PrestigeMenuModel.onRewind += collectableMgrView.CleanupSoftCurrency;
			}
		}
		
		/// <summary>
		/// Gets the currency model.
		/// </summary>
		/// <value>The currency model.</value>
		private CurrencyModel m_CurrencyModel 
		{
			get { return m_DataContainer.currencyModel; }
		}
		
		private CollectableManagerModel m_CollectableMgrModel 
		{
			get { return m_DataContainer.collectableManagerModel; }
		}
		
		/// <summary>
		/// Gets the inventory model.
		/// </summary>
		/// <value>The inventory model.</value>
		private InventoryModel m_InventoryModel
		{
			get { return m_DataContainer.inventoryModel; }
		}
		
		private RewindMenuModel m_PrestigeMenuModel
		{
			get { return m_DataContainer.rewindMenuModel; }
		}
		
		private void SpawnSoftCurrencyCollectable(int numCoins, double coinValue, int remainder)
		{
			SpawnCurrency(numCoins, coinValue, remainder, ECurrencyType.Soft);
		}
		
		private void SpawnHardCurrencyCollectables(int numCoins)
		{
			// Every hard currency coin is worth exactly one unit, with no remainder.
			SpawnCurrency(numCoins, 1.0, 0, ECurrencyType.Hard);
		}
		
		/// <summary>
		/// Hard currency is shown through DisplayHC as soon as collection starts, but it is only
		/// credited when collection ends.
		/// </summary>
		private void OnCollectCurrencyStart(ECurrencyType ctype, double amount)
		{
			if(ECurrencyType.Hard == ctype)
			{
				m_CollectableMgrModel.DisplayHC();
			}
		}
		
		private void OnCollectCurrencyEnd(ECurrencyType ctype, double amount)
		{
			if(ECurrencyType.Hard == ctype)
			{
				// The amount arrives as a double and is truncated to an int for hard currency.
				m_CurrencyModel.AddHardCurrency((int)amount);
			}
			else if(ECurrencyType.Soft == ctype)
			{
				m_CurrencyModel.AddSoftCurrency(amount);
			}
		}
		
		private void SpawnConsummableCollectables(ConsumableData consummData)
		{
			// The lambda captures consummData, so the view's pickup callback, which only passes
			// the two ref arguments, can still reach the item data.
			m_CollectableMgrView.SpawnConsumable(consummData.m_ConsumableIcon, 
				(ref Vector3 collectPos, ref OnCollectConsumableEnd callComplete) =>{
					return this.OnCollectStartConsummable(ref collectPos, consummData, ref callComplete);
				});	
		}
		
		private bool OnCollectStartConsummable(ref Vector3 collectPos, ConsumableData consummData, ref OnCollectConsumableEnd onCollectComplete)
		{
			// A negative slot index makes this return false, which tells the view to skip the
			// flight and finish at once. The completion callback is assigned before that check, so
			// it is set in both cases.
			int index = m_InventoryModel.AddConsumable(consummData, false);
			
			onCollectComplete = () => 
			{
				ProcessConsummable(index);
			};
			
			if(index < 0)
				return false;
			
			// On success the view flies the item to the position of that inventory slot.
			collectPos = m_CollectableMgrView.GetConsumableDestination(index);
			
			return true;
		}
		
		private void ProcessConsummable(int index)
		{
			// The completion callback still runs after a failed add, and this check keeps a -1
			// index from activating anything.
			if(-1 != index)
			{
				// Index now represents the slot of the consumable.
				m_InventoryModel.ActivateConsumableInSlot(index);
			}
		}
		
		/// <summary>
		/// Spreads a total over numCoins coins: the first remainder coins carry coinValue + 1 and
		/// the rest carry coinValue. For example, 3 coins at 10 with remainder 2 spawn 11, 11 and
		/// 10, which makes 32.
		/// </summary>
		private void SpawnCurrency(int numCoins, double coinValue, int remainder, ECurrencyType ctype)
		{
			for(int i = 0; i < numCoins; i++)
			{
				if(remainder > 0)
				{
					m_CollectableMgrView.SpawnCurrency(ctype, coinValue + 1.0);
					remainder--;
				}
				else
				{
					m_CollectableMgrView.SpawnCurrency(ctype, coinValue);
				}
			}
		}
	}
}
