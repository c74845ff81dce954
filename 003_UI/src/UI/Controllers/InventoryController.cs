/*
 * Wires the inventory view's consumable slot buttons and its locked-slot popup to the inventory,
 * currency, shop and collectable models in the shared DataContainer. The constructor subscribes to
 * model events, so item added, item shown, slot cleared and max-slot changes are mirrored into the
 * view. Clicks flow back the other way: a slot inside maxSlots uses its item, and a slot beyond it
 * opens the unlock popup. The popup's buy button starts an in-app purchase through the online
 * service, and success tells the shop model to apply the unlock. Hard currency reported by the
 * collectable manager is added to the currency model.
 */
using System.Collections.Generic;

namespace UI.Controllers
{
	public class InventoryController  
	{
		private List<Views.ConsumableView> m_ConsumableViewList;
		private Views.InventoryView m_InventoryView;
		private DataContainer m_DataContainer;
		private Assets.Scripts.Online.Controllers.IOnlineController m_OnlineService;
		private Views.PopupBaseView m_PopupBkgView;

		public InventoryController( DataContainer dc, Views.InventoryView iv, Views.PopupBaseView genericPopupView, Assets.Scripts.Online.Controllers.IOnlineController onlineService, Views.ConsumableView[] cvs )
		{
			m_DataContainer = dc;

			m_InventoryView = iv;
			m_OnlineService = onlineService;
			m_ConsumableViewList = new List<Views.ConsumableView>( cvs.Length );
			for( int i = 0; i < cvs.Length; ++i )
			{
				m_ConsumableViewList.Add( cvs[i] );
				// Copy the loop counter so each closure captures its own slot index; a for-loop
				// variable is shared across iterations, so capturing i would make every button
				// report cvs.Length.
				int index = i;
				m_ConsumableViewList[i].activationButton.onClick.AddListener( () =>
				{
					OnInventoryItemClicked( index );
				} 
				);
			}

			m_InventoryModel.onInventoryItemAdded += SetInventorySlot;
			m_InventoryModel.onInventoryShowAddedItem += ShowInventorySlot;
			m_InventoryModel.onClearInventorySlot += ClearInventorySlot;
			m_InventoryModel.onMaxConsummableSlotChanged += UpdateLockIcon;

			m_CurrencyModel.onHardCurrencyChangedEvent += UpdateHCTextField;

			m_CollectableMgrModel.onDisplayHC += OnDisplayHardCurrency;
			m_CollectableMgrModel.onProcessHC += OnProcessHardCurrency;

			m_PopupBkgView = genericPopupView;
			m_InventoryView.lockedItemSlotPopup.buyButton.onClick.AddListener( OnSlockUnlockClicked );

			// The price label is set only when an unlock purchase exists while the controller is
			// being built.
			if( m_ShopMenuModel.unlockSlotPurchase != null )
			{
				m_InventoryView.lockedItemSlotPopup.SetPrice( m_ShopMenuModel.unlockSlotPurchase.price );
			}
		}

		/// <summary>
		/// These accessors read through the DataContainer on every use, so a model swapped in the
		/// container is seen by the next call.
		/// </summary>
		private Models.InventoryModel m_InventoryModel { get { return m_DataContainer.inventoryModel; } }
		private Models.CurrencyModel m_CurrencyModel { get { return m_DataContainer.currencyModel; } }
		private Models.ConsumableMenuModel m_ShopMenuModel { get { return m_DataContainer.shopMenuModel; } }
		private Gameplay.Models.CollectableManagerModel m_CollectableMgrModel { get { return m_DataContainer.collectableManagerModel; } }

		private void OnSlockUnlockClicked()
		{
			// Both conditions must hold to purchase; if either fails, the no-connection dialog is
			// opened instead.
			if( m_OnlineService.IsIABAvailable() && m_ShopMenuModel.unlockSlotPurchase != null )
			{
				m_PopupBkgView.OpenPopup();
				// The transaction id is dropped; only the success flag reaches the completion
				// handler.
				m_OnlineService.BuyPrimaryItem( m_ShopMenuModel.unlockSlotPurchase.primaryTradeId, ( uint trId, bool success ) =>
				{
					OnSlockUnlockIABProcessComplete( success );
				}, m_DataContainer.telemetryModel );
			}
			else
			{
				// The OK listener is added each time the dialog opens and removed again in
				// OnShowNoConnectionClicked, so handlers don't pile up as long as each dialog is
				// dismissed.
				m_InventoryView.noConnectionDialog.okButton.onClick.AddListener( OnShowNoConnectionClicked );
				m_InventoryView.noConnectionDialog.OpenPopup();
			}
		}

		private void OnSlockUnlockIABProcessComplete( bool success )
		{
			m_PopupBkgView.ClosePopup();

			if( success )
			{
				// The ad model is told a premium purchase was made before the shop model applies
				// the unlock.
				m_DataContainer.interstitialAdModel.premiumPurchaseMade = true;
				m_ShopMenuModel.TryPurchaseSlockUnlock();
			}
		}

		private void OnShowNoConnectionClicked()
		{
			m_InventoryView.noConnectionDialog.ClosePopup();
			m_InventoryView.noConnectionDialog.okButton.onClick.RemoveListener( OnShowNoConnectionClicked );
		}

		private void UpdateLockIcon( int slots )
		{
			// Slot j is locked when j >= slots; with slots = 3, indices 0–2 are unlocked and every
			// index from 3 up is locked.
			for( int i = m_InventoryView.m_ConsumableViewList.Count, j = 0; j < i; ++j )
			{
				m_InventoryView.SetInventoryLock( j, j >= slots );
			}
		}

		public void OnInventoryItemClicked( int index )
		{
			// An index equal to or above maxSlots is a locked slot, so the click offers the unlock
			// instead of using an item.
			if( index < m_InventoryModel.maxSlots )
			{
				m_InventoryModel.UseItem( index );
			}
			else
			{
				m_InventoryView.lockedItemSlotPopup.OpenPopup();
			}
		}

		private void SetInventorySlot( int index )
		{
			m_InventoryView.SetInventorySlot( index, m_InventoryModel.GetConsumableInSlot( index ).m_ConsumableIcon );
		}

		private void ShowInventorySlot( int index )
		{
			m_InventoryView.TurnInventorySlotOn( index, true );
		}

		private void ClearInventorySlot( int index )
		{
			m_InventoryView.ClearInventorySlot( index );
		}

		private void UpdateHCTextField( int hcAmout )
		{
			
		}

		private void OnDisplayHardCurrency()
		{
			
		}

		private void OnProcessHardCurrency( double value )
		{
			// The cast truncates toward zero, so a value of 2.9 adds 2.
			m_CurrencyModel.AddHardCurrency( ( int ) value );
		}
	}
}
