/*
 * Drives the shop menu. It shows and hides the view on the model's toggle event, rebuilds the item
 * list on each store change, and refreshes the currency text and the items' enabled states
 * whenever hard currency changes. Primary items and the slot unlock are bought through the online
 * service's in-app purchase flow, with a background popup held open until the purchase callback.
 * Secondary items go straight to the model, or through a full-inventory confirmation when no slot
 * is free. Restoring purchases pulls the user's items from the online service and hands them to
 * the store model and every variation model.
 */
using UI.Models;
using UI.Views;


using System.Collections.Generic;

using Assets.Scripts.Online.Controllers;

using UnityEngine.Events;

namespace UI.Controllers
{
	public class ConsumableMenuController
	{
		private ShopMenuView m_MainView;
		private PopupBaseView m_PopupBkgView;
		/// <summary>
		/// Secondary item index remembered while the full-inventory popup is open; its confirm
		/// button reads it.
		/// </summary>
		private int m_ClickedItemIndex;
		private DataContainer m_DataContainer;
		private IOnlineController m_OnlineService;
    
		public ConsumableMenuController(DataContainer dataContainer, ShopMenuView view, IOnlineController onlineService, PopupBaseView genericPopupView)
		{
			m_DataContainer = dataContainer;
			m_OnlineService = onlineService;

			m_MainView = view;
			m_MainView.Init();

			m_ShopMenuModel.onMenuToggleEvent += this.OnMenuToggled;
			m_MainView.toggleHeightBtn.onClick.AddListener(m_ShopMenuModel.CloseMenu);

			m_ShopMenuModel.onStoreChange += this.OnStoreChanged;

			m_CurrencyModel.onHardCurrencyChangedEvent += this.OnHardCurrencyChange;

			this.m_PopupBkgView = genericPopupView;

			// Confirm listeners run in the order added: first the purchase with the remembered
			// index, then the popup closes.
			m_MainView.fullInventoryPopup.confirmButton.onClick.AddListener(() =>
			{
				m_ShopMenuModel.TrySecondaryPurchase(m_ClickedItemIndex);
			});
			m_MainView.fullInventoryPopup.confirmButton.onClick.AddListener(m_MainView.fullInventoryPopup.ClosePopup);

			m_MainView.fullInventoryPopup.cancelButton.onClick.AddListener(m_MainView.fullInventoryPopup.ClosePopup);
		}

		private ConsumableMenuModel m_ShopMenuModel
		{
			 get{ return m_DataContainer.shopMenuModel; }
		}

		private InventoryModel m_InventoryModel
		{
			get{ return m_DataContainer.inventoryModel; }
		}

		private CurrencyModel m_CurrencyModel
		{
			get{ return m_DataContainer.currencyModel; }
		}

		private void OnHardCurrencyChange(int hardCurrency)
		{
			// N0 formats with group separators and no decimals.
			m_MainView.SetHardCurrency(hardCurrency.ToString("N0"));
			
			for(int i = 0; i < m_ShopMenuModel.primaryStore.Count; ++i)
			{
				m_MainView.SetPrimaryEnabled(i, m_ShopMenuModel.IsAvailablePrimary(i));
			}

			for(int i = 0; i < m_ShopMenuModel.secondaryStore.Count; ++i)
			{
				m_MainView.SetSecondaryEnabled(i, m_ShopMenuModel.IsAvailableSecondary(i));
			}
		}

		public void ShowView()
		{
			m_MainView.gameObject.SetActive(true);
			// Refreshes on show so the view reflects currency changes made while it was hidden.
			OnHardCurrencyChange(m_CurrencyModel.hardCurrency);
		}

		public void HideView()
		{
			m_MainView.gameObject.SetActive(false);
		}

		private void OnMenuToggled(bool show)
		{
			if(show)
			{
				this.ShowView();
			}
			else
			{
				this.HideView();
			}
		}

		private void OnStoreChanged()
		{
			// The list is cleared and rebuilt in a fixed order: the unlock-slot item if there is
			// one, then primary items, the remove-ads text, secondary items and finally
			// restore-purchase.
			m_MainView.ClearViewItems();

			if(m_ShopMenuModel.unlockSlotPurchase != null)
			{
				// The lambda reads unlockSlotPurchase when clicked, not when the item is added.
				m_MainView.AddUnlockSlotItem(m_ShopMenuModel.unlockSlotPurchase).purchaseButton.onClick.AddListener(()=>{ OnSlockUnlockClicked(m_ShopMenuModel.unlockSlotPurchase.primaryTradeId); });	
			}

			for(int i = 0;i < m_ShopMenuModel.primaryStore.Count; ++i)
			{
				// Copies i so each lambda keeps its own index; closures over the for-loop variable
				// would all see its final value.
				int index = i;
				// The trade id is looked up from primaryStore at click time, using the captured
				// index.
				m_MainView.AddPrimaryStoreItem(m_ShopMenuModel.primaryStore[i], i).purchaseButton.onClick.AddListener(()=>{ OnPrimaryStoreButtonClicked(index, m_ShopMenuModel.primaryStore[index].primaryTradeId);});
			}

			m_MainView.AddRemoveAdsText();

			for(int i = 0;i < m_ShopMenuModel.secondaryStore.Count; ++i)
			{
				int secondIndex = i;
				m_MainView.AddSecondaryStoreItem(m_ShopMenuModel.secondaryStore[i]).purchaseButton.onClick.AddListener(()=>{ OnSecondaryStoreButtonClicked(secondIndex); });
			}

			m_MainView.AddRestorePurchaseItem().purchaseButton.onClick.AddListener(OnRestorePurchaseClicked);

			// Runs after building so the new items get their enabled states.
			OnHardCurrencyChange(m_CurrencyModel.hardCurrency);
		}

		private void OnRestorePurchaseClicked()
		{
			m_OnlineService.RestorePurchases();

			List<UserItem> userItems = new List<UserItem>();
			// GetUserItems fills the list passed in, which is read only after RestorePurchases has
			// been called.
			m_OnlineService.GetUserItems(userItems);
            
			foreach(var i in userItems)
			{
				m_ShopMenuModel.RestorePrimaryItems(i.id, i.amount);
			}
            
			m_DataContainer.variationModelList.ForEach(x => x.RestorePurchases(userItems));

			OnHardCurrencyChange(m_CurrencyModel.hardCurrency);
		}

		private void OnSlockUnlockClicked(uint tradeId)
		{
			if(m_OnlineService.IsIABAvailable())
			{
				this.m_PopupBkgView.OpenPopup();
				// The trade id passed to the callback is ignored; only the success flag is used.
				m_OnlineService.BuyPrimaryItem(tradeId, (uint trId, bool success)=>{OnSlockUnlockIABProcessComplete(success);}, m_DataContainer.telemetryModel);
			}
			else
			{
				// A listener is added on each attempt made without purchasing available, and
				// OnShowNoConnectionClicked removes it when OK is pressed.
				m_MainView.noConnectionDialog.okButton.onClick.AddListener(OnShowNoConnectionClicked);
				m_MainView.noConnectionDialog.OpenPopup();
			}
		}

		private void OnSlockUnlockIABProcessComplete(bool success)
		{
			// The background popup closes whether or not the purchase succeeded; the unlock is
			// applied only on success.
			this.m_PopupBkgView.ClosePopup();

			if(success)
			{
				m_DataContainer.interstitialAdModel.premiumPurchaseMade = true;
				m_ShopMenuModel.TryPurchaseSlockUnlock();
			}
		}

		private void OnPrimaryStoreButtonClicked(int index, uint tradeId)
		{
			if(m_OnlineService.IsIABAvailable())
			{
				this.m_PopupBkgView.OpenPopup();
				m_OnlineService.BuyPrimaryItem(tradeId, (uint trId, bool success)=>{OnPrimaryStoreButtonIABProcessComplete(success, index);}, m_DataContainer.telemetryModel);
			}
			else
			{
				m_MainView.noConnectionDialog.okButton.onClick.AddListener(OnShowNoConnectionClicked);
				m_MainView.noConnectionDialog.OpenPopup();
			}
		}

		private void OnShowNoConnectionClicked()
		{
			m_MainView.noConnectionDialog.ClosePopup();
			m_MainView.noConnectionDialog.okButton.onClick.RemoveListener(OnShowNoConnectionClicked);
		}

		private void OnPrimaryStoreButtonIABProcessComplete(bool success, int index)
		{
			this.m_PopupBkgView.ClosePopup();

			if(success)
			{
				// Marks a premium purchase on the interstitial ad model before the store model
				// grants the item.
				m_DataContainer.interstitialAdModel.premiumPurchaseMade = true;
				m_ShopMenuModel.TryPrimaryPurchase(index);
			}
		}

		private void OnSecondaryStoreButtonClicked(int index)
		{
			bool slots = false;
			// Looks for any empty slot. With maxSlots 0 or every slot filled, slots stays false
			// and the full-inventory popup opens instead of buying.
			for(int i = 0; i < m_InventoryModel.maxSlots; i++)
			{
				if(m_InventoryModel.GetConsumableInSlot(i) == null)
				{
					slots = true;
					break;
				}
			}
            
			if(slots)
			{
				m_ShopMenuModel.TrySecondaryPurchase(index);
			}
			else
			{
				m_ClickedItemIndex = index;

				m_MainView.fullInventoryPopup.OpenPopup();
			}
		}
	}
}
