/*
 * Wraps the native MSDK store for the UI. Initialisation, primary purchases and restores run as
 * coroutines handed to the injected ICoroutineStarter, while secondary purchases, crediting and
 * consuming call MSDK synchronously. Each asynchronous operation follows the same sequence: start
 * the call, poll its status and yield while it is in progress, read the result, and release it
 * where the API provides a release. Init should finish before purchases are relied on. The
 * initialised and IAP-available flags it sets are also changed by Deinit and by the store refresh
 * callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using BelroLix.Houston.Services.Helpers;
using BelroLix.Core;

namespace BelroLix.Houston.Services
{
    public class MSDKStoreService
    {
        /// <summary>
        /// Called when a primary purchase attempt ends. success is true only when the transaction
        /// was purchased or restored.
        /// </summary>
        public delegate void CreditItemDelegate(uint itemId, bool success);

        ICoroutineStarter m_CoroutineStarter;
        bool m_IsInitialized;
        /// <summary>
        /// Set from the init outcome and later overwritten by each store refresh callback.
        /// </summary>
        bool m_IsIAPAvailable;

        public MSDKStoreService(ICoroutineStarter coroutineStarter)
        {
            m_CoroutineStarter = coroutineStarter;
            m_IsIAPAvailable = m_IsInitialized = false;
        }

        /// <summary>
        /// Clears both flags before starting, so IsInitialized reports false until the coroutine
        /// finishes. The callback runs only after the flags are set again.
        /// </summary>
        public void Init(OnAsynCallCompleteDel callback)
        {
            m_IsInitialized = false;
            m_IsIAPAvailable = false;

            m_CoroutineStarter.ExecuteCoroutine(InitializeDynamicStore(callback));
        }

        /// <summary>
        /// Releases the native store only after initialisation has completed, so a second call, or
        /// a call while init is still polling, does nothing.
        /// </summary>
        public void Deinit()
        {
            if (m_IsInitialized)
            {
                MSDK.Store_Release();
                m_IsInitialized = m_IsIAPAvailable = false;
            }
        }

        public bool IsInitialized()
        {
            return m_IsInitialized;
        }

        /// <summary>
        /// Returns the array MSDK currently provides. It may be null, which is why the lookups
        /// below check for null before searching.
        /// </summary>
        public MSDK.msdk_PrimaryStoreItem[] GetPrimaryStoreItems()
        {
		    return MSDK.Store_PrimaryStore();
        }
	
        public MSDK.msdk_SecondaryStoreItem[] GetSecondaryStoreItems()
        {
		    return MSDK.Store_SecondaryStore();
	    }

        /// <summary>
        /// Returns immediately; the outcome arrives only through creditItemDelegate.
        /// </summary>
        public void BuyPrimaryItem(uint primaryStoreItemId, CreditItemDelegate creditItemDelegate, UI.Models.TelemetryModel telemetryModel)
        {
            m_CoroutineStarter.ExecuteCoroutine(BuyPrimaryItemAsync(primaryStoreItemId, creditItemDelegate, telemetryModel));
        }

        public void RestorePrimaryItemPurchases()
        {
            m_CoroutineStarter.ExecuteCoroutine(RestoreItemsAsync());
        }

        IEnumerator InitializeDynamicStore(OnAsynCallCompleteDel callback)
        {
            // The refresh callback is registered before init starts, so refreshes are heard from
            // the beginning. A refresh that arrives while init is still polling is then
            // overwritten by the init outcome below.
            MSDK.Store_RegisterRefreshCallback(OnStoreRefreshed);
            MSDK.Store_CallInit();
            MSDK.msdk_Status status;
            // Polls once per coroutine resume until the status is no longer in progress.
            while ((status = MSDK.Store_StatusInit()) == MSDK.msdk_Status.MSDK_INIT_IN_PROGRESS)
                yield return null;

            // Marked initialised whatever the outcome, so Deinit releases the store even after a
            // failed init. IAP counts as available only when init finished and its result is
            // success.
            m_IsInitialized = true;
            m_IsIAPAvailable = (status == MSDK.msdk_Status.MSDK_INIT_FINISHED);

            if (m_IsIAPAvailable)
            {
                var initResult = MSDK.Store_ResultInit();
                m_IsIAPAvailable &= (initResult == MSDK.msdk_Result.MSDK_SUCCESS);
            }

            if (callback != null)
            {
                callback();
            }
        }

        /// <summary>
        /// Native code reports availability as a char, and any non-zero value means available.
        /// </summary>
        void OnStoreRefreshed(char isIAPAvailable)
        {
            m_IsIAPAvailable = (isIAPAvailable != 0);
        }

        public bool IsIAPAvailable()
        {
            return m_IsIAPAvailable;
        }

        /// <summary>
        /// Looks up the item by id in the current primary store list. If the list is null or lacks
        /// the item, no purchase is made and the delegate still reports false. Otherwise the
        /// purchase is started, polled and read, and its native state is released whatever status
        /// it ended in.
        /// </summary>
        IEnumerator BuyPrimaryItemAsync(uint primaryStoreItemId, CreditItemDelegate creditItemDelegate, UI.Models.TelemetryModel telemetryModel)
        {
            bool shouldCredit = false;
            var primaryStoreItems = GetPrimaryStoreItems();
            
            int index = primaryStoreItems == null ? -1 : Array.FindIndex(primaryStoreItems, psi => psi.itemId == primaryStoreItemId) ;
            if (index >= 0)
            {
                var primaryStoreItem = primaryStoreItems[index];
                MSDK.Store_CallBuyPrimaryItem(primaryStoreItem);
                MSDK.msdk_Status status;
                while ((status = MSDK.Store_StatusBuyPrimaryItem(primaryStoreItem)) == MSDK.msdk_Status.MSDK_PURCHASE_IN_PROGRESS)
                    yield return null;

                if (status == MSDK.msdk_Status.MSDK_PURCHASE_FINISHED)
                {
			        MSDK.msdk_PrimaryPurchaseResult purchaseResult = MSDK.Store_ResultBuyPrimaryItem(primaryStoreItem);

                    shouldCredit = (
                        purchaseResult.transactionStatus == MSDK.msdk_TransactionStatus.MSDK_PURCHASED
                        || purchaseResult.transactionStatus == MSDK.msdk_TransactionStatus.MSDK_RESTORED
                        );

                    // Restored transactions are credited but not sent to telemetry, so only new
                    // purchases are reported.
                    if (shouldCredit && purchaseResult.transactionStatus == MSDK.msdk_TransactionStatus.MSDK_PURCHASED)
                    {
                        telemetryModel.PurchasePrimary(
                            primaryStoreItem.storePack.m_price,
                            primaryStoreItem.storePack.m_localCurrency,
                            primaryStoreItem.storePack.m_productIdentifier,
                            primaryStoreItem.storePack.m_ubiTransactionId,
                            primaryStoreItem.storePack.m_localizedTitle);
                    }
                }

                MSDK.Store_ReleaseBuyPrimaryItem(primaryStoreItem);
            }

            // The delegate runs one resume later in every case, including when the item was not
            // found.
            yield return null;
            creditItemDelegate(primaryStoreItemId, shouldCredit);
        }

        /// <summary>
        /// Runs synchronously, and success means only that MSDK returned a non-null store message.
        /// Nothing is credited here; the caller decides what to do from the return value.
        /// </summary>
        public bool BuySecondaryStoreItem(uint secondaryStoreItemId)
        {
            var secondaryStoreItems = GetSecondaryStoreItems();
            int index = secondaryStoreItems == null ? -1 : Array.FindIndex(secondaryStoreItems, ssi => ssi.itemId == secondaryStoreItemId);
            bool shouldCredit = false;
            if (index >= 0)
            {
                // try to buy the item
                var secondaryStoreItem = secondaryStoreItems[index];
                var storeMessage = MSDK.Store_BuySecondaryItem(secondaryStoreItem);
                if (storeMessage != null)
                {
                    // the item has been bought successfully, we can now credit it!
                    shouldCredit = true;
                }
            }

            return shouldCredit;
        }

        /// <summary>
        /// For a single item the amount is forced to 1, and the credit is skipped when the user
        /// already holds the item with a non-zero amount. Non-single credits always go ahead.
        /// Example: singleItem true with the user holding 3 credits nothing and returns true.
        /// Otherwise the game item entry is used with its amount set to the requested amount, and
        /// the method returns false only when the game item list lacks that item.
        /// </summary>
        public bool CreditStoreItem(uint itemId, uint amount, bool singleItem)
        {
            bool shouldCredit = false;
            if (singleItem)
            {
                amount = 1;
                var storeUserItems = MSDK.Store_UserItems();
                int userIndex = storeUserItems == null ? -1 : Array.FindIndex(storeUserItems, psi => psi.itemId == itemId);
                if (userIndex >= 0)
                {
                    if (storeUserItems[userIndex].amount == 0)
                    {
                        shouldCredit = true;
                    }
                }
                else
                {
                    shouldCredit = true;
                }
            }
            else
            {
                shouldCredit = true;
            }

            if (shouldCredit)
            {
                var storeGameItems = MSDK.Store_GameItems();

                int gameIndex = storeGameItems == null ? -1 : Array.FindIndex(storeGameItems, psi => psi.itemId == itemId);
                if (gameIndex < 0)
                {
                    return false;
                }

                var itemToCredit = storeGameItems[gameIndex];
                itemToCredit.amount = amount;
                MSDK.Store_CreditItem(itemToCredit);
            }
            return true;
        }

        /// <summary>
        /// MSDK is asked to consume the given amount only when the user item list has an entry for
        /// the item; otherwise it is not called.
        /// </summary>
        public bool ConsumeStoreItem(uint itemId, uint amount)
        {
            var storeUserItems = MSDK.Store_UserItems();

            int userIndex = storeUserItems == null ? -1 : Array.FindIndex(storeUserItems, psi => psi.itemId == itemId);
            if (userIndex >= 0)
            {
                var consumedItem = storeUserItems[userIndex];
                consumedItem.amount = amount;
                MSDK.Store_ConsumeItem(consumedItem);
            }

            return false;
        }

        /// <summary>
        /// Starts the item restore, then runs the secondary-store restore and its release
        /// synchronously before polling the item restore. The item restore is released whether it
        /// succeeded, failed or ended in another status.
        /// </summary>
        IEnumerator RestoreItemsAsync()
        {
            MSDK.Store_CallRestoreItems();
            MSDK.Store_RestoreSecondaryStore();
            MSDK.Store_ReleaseRestoreSecondaryStore();

            MSDK.msdk_Status status;
            while ((status = MSDK.Store_StatusRestoreItems()) == MSDK.msdk_Status.MSDK_REQUEST_IN_PROGRESS)
            {
                yield return null;
            }

            if (status == MSDK.msdk_Status.MSDK_REQUEST_FINISHED)
            {
                var result = MSDK.Store_ResultRestoreItems();
                if (result == MSDK.msdk_Result.MSDK_SUCCESS)
                {
                    MSDK.Store_UserItems();
                }
            }

            MSDK.Store_ReleaseRestoreItems();
        }
    }
}
