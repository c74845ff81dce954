/*
 * Forwards online-service calls (purchases, store data, save data, A/B data, keys) from one
 * persistent Unity object to an inner IOnlineController, which IOnlineController.Init builds as
 * either a RestAPIController or an MSDKOnlineController, with this object passed to its
 * constructor. Until that controller's Init reports back through OnInitComplete, the forwarded
 * calls do nothing and return null or false. A save reset and a cloud fetch each take two steps:
 * the request only sets a flag and loads "ResetScene", and a later call acts on that flag and
 * clears it.
 */
using BelroLix.Core;
using UnityEngine;
using UnityEngine.SceneManagement;
using static MSDK;
using HfxCore;
using BelroLix.Houston.Controllers;
using Assets.Scripts.Online.Controllers;
using BelroLix.Houston.Data;
using BelroLix.Houston.DataModel;
using System;
using System.Collections.Generic;
using BelroLix.Houston.Services;
using BelroLix.Domain;
using UI.Models;

namespace Assets.Scripts 
{
	/// <summary>
	/// The IOnlineController members are implemented explicitly, so they can only be called through
	/// an IOnlineController reference, not through the class type.
	/// </summary>
	public class OnlineServiceFacade: BehaviourSingleton<OnlineServiceFacade>, ICoroutineStarter, IOnlineController 
	{
		#region Exposed Variables

		[SerializeField]
		private msdk_LogLevel m_LogLevel;

		[SerializeField]
		private msdk_Mode m_Mode = msdk_Mode.MSDK_MODE_PRODUCTION;

		[SerializeField]
		private string m_SQLLiteKey = "SQLITE_ENCRYPTION_KEY_PLACEHOLDER";

		// The REST back end (RestAPIController) instead of the MSDK one.
		[SerializeField]
		private bool m_UseRestAPI;

		/// <summary>
		/// Reports a reset that was requested by ResetSaveData and has not yet been carried out by
		/// NukeSavedData.
		/// </summary>
		public bool resetSaves { get { return m_ResetSave; } }
		public bool fetchGameSaveDataFromCloud { get { return m_FetchGameSaveFromCloud; } }
		#endregion
		
		#region Private Variables
		
		/// <summary>
		/// False until the inner controller's Init completes; every forwarded call checks it first.
		/// </summary>
		private bool onlineControllerReady = false;
		/// <summary>
		/// Null until IOnlineController.Init runs for the first time.
		/// </summary>
		private IOnlineController m_OnlineController;
		
		private bool m_ResetSave = false;
		private bool m_FetchGameSaveFromCloud = false;
		#endregion
		
		#region Base Implementation

		protected override void Init()
		{
			// Report Install for Facebook API
			Analytics_TrackFbEvent(MSDK_FACEBOOK_EVENT.MSDK_FACEBOOK_EVENT_ACTIVATE_APP);
			
			// Initialize MoPub SDK for Rewarded Videos
			MoPub.initializeRewardedVideo();
		
			// Keep this alive throughout the game
			DontDestroyOnLoad(this.gameObject);
		}

		#endregion
		
		#region Public API
		/// <summary>
		/// Marks the reset and switches scene, but wipes nothing yet. The flag outlives the scene
		/// load because Init marked this object DontDestroyOnLoad. Before the controller is ready,
		/// the request is ignored.
		/// </summary>
		public void ResetSaveData(){
			if (onlineControllerReady) {
				m_ResetSave = true;
                SceneManager.LoadSceneAsync("ResetScene", LoadSceneMode.Single);
			}
		}
			
        /// <summary>
        /// Reset all saved data associated with current user
        /// </summary>
		public void NukeSavedData(){
			// Only a pending request from ResetSaveData lets this wipe data. Clearing the flag
			// afterwards makes a second call do nothing.
			if (m_ResetSave) {
				m_OnlineController.ResetSaveData();
				m_ResetSave = false;
			}
		}

        /// <summary>
        /// Callback entry point for indicating that the initialization is complete
        /// </summary>
		private void OnInitComplete(OnAsynCallCompleteDel callback){
			// The flag is set before the caller's callback runs, so that callback can already use
			// the forwarded calls.
			onlineControllerReady = true;
			if (callback != null) {
				callback ();
			}
		}

        /// <summary>
        /// This method is used to download all user data from the cloud
        /// </summary>
        /// <param name="callback">Function to call when download is complete</param>
        public void FetchAndFlushGameSaveDataFromCloud(OnAsynCallCompleteDel callback)
        {
            // Without a pending request from FetchGameSaveDataFromCloud nothing happens, and the
            // callback is never invoked.
            if (m_FetchGameSaveFromCloud)
            {
                m_OnlineController.FetchGameSaveDataFromCloud(() => OnFetchGameSaveDataFromCloudComplete(callback));
            }
        }

        /// <summary>
        /// Callback entry point for when the loading of save data from the cloud is complete
        /// </summary>
        /// 
        public void OnFetchGameSaveDataFromCloudComplete(OnAsynCallCompleteDel callback) {
            // Clearing the flag here makes later FetchAndFlush calls no-ops until a new fetch is
            // requested.
            m_FetchGameSaveFromCloud = false;
            if (callback != null) {
                callback();
            }
        }

        /// <summary>
        /// The callback fires as soon as the scene load starts, before any download. The download
        /// itself happens later in FetchAndFlushGameSaveDataFromCloud.
        /// </summary>
        public void FetchGameSaveDataFromCloud(OnAsynCallCompleteDel callback) {
            if (onlineControllerReady)
            {
                m_FetchGameSaveFromCloud = true;
                SceneManager.LoadSceneAsync("ResetScene", LoadSceneMode.Single);
                if (callback != null)
                {
                    callback();
                }
            }
        }

		public void UploadGameSaveDataToCloud(OnAsynCallCompleteStatusDel callback){
			m_OnlineController.UploadGameSaveDataToCloud (callback);
		}
		#endregion

		#region IOnlineController implementation

		void IOnlineController.FlushAllDataToPersistentStore ()
		{
			if (onlineControllerReady) {
				m_OnlineController.FlushAllDataToPersistentStore ();
			}
		}

		PersistentData IOnlineController.GetPersistentSavedDataValue (string key, bool isPrivate, bool autoUpdate)
		{
			PersistentData retval = null;
			if (onlineControllerReady) {
				retval = m_OnlineController.GetPersistentSavedDataValue (key, isPrivate, autoUpdate);
			}
		
			return retval;
		}

        StoreData IOnlineController.GetStoreData(DateTime now) {
            StoreData data = null;
            if (onlineControllerReady) {
                data = m_OnlineController.GetStoreData(now);
            }
            return data;
        }

		void IOnlineController.Init (OnAsynCallCompleteDel callback)
		{
			// A repeat Init does not rebuild the controller. It drops any pending reset and
			// reports completion immediately.
			if (onlineControllerReady) {
				if (m_ResetSave) {
					m_ResetSave = false;
				}
				callback ();
			}
			else {
                string playerClassName = "com.unity3d.player.UnityPlayer";
                string playerObject = "currentActivity";
                IntPtr jniPlayerActivity = IntPtr.Zero;

                // m_UseRestAPI selects the back end. Only the MSDK controller receives the Android
                // player class and activity names.
                m_OnlineController = m_UseRestAPI ? (IOnlineController)new RestAPIController(this, 0, "1.0", "android", m_SQLLiteKey, m_LogLevel, m_Mode)
                    : new MSDKOnlineController(this, m_SQLLiteKey, m_LogLevel, m_Mode, playerClassName, playerObject, jniPlayerActivity);
		        // Completion goes through OnInitComplete, so the ready flag is set before the
		        // caller's callback runs.
		        m_OnlineController.Init(() => OnInitComplete(callback));
			}
		}


		void IOnlineController.BuyPrimaryItem (uint tradeitemId, Action<uint, bool> callback, TelemetryModel telemetryModel)
		{
			if (onlineControllerReady) {
				m_OnlineController.BuyPrimaryItem (tradeitemId, callback, telemetryModel);
			}
		}

		bool IOnlineController.BuySecondaryStoreItem (uint secondaryStoreItemId)
		{
			// Because && short-circuits, the inner controller is never touched before it is ready,
			// and the result is false.
			return (onlineControllerReady && m_OnlineController.BuySecondaryStoreItem (secondaryStoreItemId));
		}

		bool IOnlineController.CreditStoreItem (UserItem item, bool singleItem)
		{
			return (onlineControllerReady && m_OnlineController.CreditStoreItem (item, singleItem));
		}

		bool IOnlineController.ConsumeStoreItem (UserItem item)
		{
			return (onlineControllerReady && m_OnlineController.ConsumeStoreItem (item));
		}

		bool IOnlineController.IsIABAvailable ()
		{
			return (onlineControllerReady && m_OnlineController.IsIABAvailable ());
		}

		void IOnlineController.RestorePurchases ()
		{
			if (onlineControllerReady) {
				m_OnlineController.RestorePurchases ();
			}
		}

		void IOnlineController.GetUserItems (List<UserItem> items)
		{
			if (onlineControllerReady) {
				m_OnlineController.GetUserItems (items);
			}
		}

		void IOnlineController.OnResume ()
		{
			if (onlineControllerReady) {
				m_OnlineController.OnResume ();
			}
		}

		void IOnlineController.UnInit ()
		{
			if (onlineControllerReady) {
				m_OnlineController.UnInit ();
			}
		}
		
		string IOnlineController.GetHoustonKey(string key){
			if (onlineControllerReady) {
				return m_OnlineController.GetHoustonKey(key);
			}
			// Returns null until the controller is ready, the same as GetABTestingData.
			return null;
		}

		ABTesting IOnlineController.GetABTestingData ()
		{
			if (onlineControllerReady) {
				return m_OnlineController.GetABTestingData ();
			}
			return null;
		}
		#endregion

		#region ICoroutineStarter implementation

		/// <summary>
		/// Lets non-MonoBehaviour code run coroutines on this long-lived object.
		/// </summary>
		void ICoroutineStarter.ExecuteCoroutine (System.Collections.IEnumerator routine)
		{
			StartCoroutine (routine);
		}

		#endregion
	}
}
