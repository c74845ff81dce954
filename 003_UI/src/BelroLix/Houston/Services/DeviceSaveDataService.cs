using BelroLix.Domain;
using JsonFx.Json;
using static MSDK;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;

namespace BelroLix.Houston.Services
{
	/// <summary>
	/// Keeps save slots as JSON files on the device, one file per key, under separate Private and
	/// Public folders.
	/// </summary>
	public class DeviceSaveDataService
	{
		#region Private Variables
		
		private string m_CachedSaveFolder = "GameSave/";
		
		private string m_PrivatePath = "Private/";
		private string m_PublicPath = "Public/";
		
		private Dictionary<string, PersistentData> m_PrivateSavedObjects = new Dictionary<string,PersistentData>();
		private Dictionary<string, PersistentData> m_PublicSavedObjects = new Dictionary<string,PersistentData>();

		private Dictionary<string, string> m_CloudSavePrivate;
		private Dictionary<string, string> m_CloudSavePublic;
		
		private List<PersistentDataState> m_AllDataStates = new List<PersistentDataState>();
		
		#endregion
		
		#region Construction and Initialization
		/// <summary>
		/// Loads any existing files at construction, so the slot dictionaries are filled before the
		/// first lookup.
		/// </summary>
		public DeviceSaveDataService (string httpResponseCachePath)
		{
			// Setup file paths for save game file IO
			m_CachedSaveFolder = httpResponseCachePath + "/" + m_CachedSaveFolder; 
			// Example: "/cache" gives "/cache/GameSave/Private/" and "/cache/GameSave/Public/".
			m_PrivatePath = m_CachedSaveFolder + m_PrivatePath;
			m_PublicPath = m_CachedSaveFolder + m_PublicPath;
			
			// Initialize all Store Data
			PopulateGameDataFromCache ();
		}

		public void ResetSaveData(){
			m_PrivateSavedObjects.Clear();
			m_PublicSavedObjects.Clear();
			
			// States are dropped after the dictionaries are cleared, so FlushToDisk has nothing to
			// write; the save files are deleted, so the next launch starts fresh.
			m_AllDataStates.Clear ();
			FlushToDisk ();
			DeleteSaveFiles ();
		}

		#endregion

		#region Private Implementation

		/// <summary>
		/// Dumps the person save to disk
		/// </summary>
		private void SavePersistentValue (string key, bool isPrivate)
		{
			Dictionary<string, PersistentData> dict = m_PrivateSavedObjects;
			string path = m_PrivatePath;

            if ( !isPrivate ) {
                dict = m_PublicSavedObjects;
                path = m_PublicPath;
            }

			PersistentData data = null;
			// A key with no loaded object writes nothing.
			if( !dict.TryGetValue( key, out data ) )
			{
			
			}
			else
			{
			    // The file name is the key itself, so a key has to be a valid file name.
			    using ( var writer = new JsonWriter( path + key ) )
			    {
				    writer.Write( dict[ key ] );
			    }
			}
		}

		private PersistentDataState CreatePersistentDataState (PersistentDataState.FlushDelegate flusher, bool autoUpdate)
		{
            PersistentDataState state = new PersistentDataState(flusher, autoUpdate);
			if (state != null) {
				m_AllDataStates.Add (state);
			}
			return state;
		}

		#endregion
		#region Public Implementation
		public void FlushToDisk ()
		{
			foreach (PersistentDataState state in m_AllDataStates) {
				state.Flush();
			}
		}

		/// <summary>
		/// Returns a PersistentData object for a stored value on the device
		/// </summary>
		/// <param name='key'>
		/// the string used to retrieve the Value later.
		/// </param>
		/// <param name='isPrivate'>
		/// If set to <c>true</c> is private.
		/// </param>
		/// <param name='autoUpdate'>
		/// If set to <c>true</c> auto update is set. Only works the first time that this value ever is
		/// requested.
		/// </param>
		public PersistentData GetPersistentSavedDataValue (string key, bool isPrivate, bool autoUpdate)
		{
			Dictionary<string, PersistentData> dict = null;
			
			if( isPrivate )
			{
				dict = m_PrivateSavedObjects;
			}
			else
			{			
				dict = m_PublicSavedObjects;
			}
			
		    PersistentData retval = null;
		    if(!dict.TryGetValue( key, out retval ) )
			{
                // The state gets autoUpdate only when the key is first created; later lookups
                // change it through ChangeAutoUpdate.
                PersistentDataState state = CreatePersistentDataState(() => { SavePersistentValue( key, isPrivate ); }, autoUpdate);
			    // New slots start as an empty JSON object and are not written to disk until they
			    // are flushed.
			    retval = PersistentData.CreatePersistentDataFromJSon( "{}", state );
				if( retval != null )
				{
					dict[ key ] = retval;
				}
			}
            else
            {
                //Update persistent data object with latest auto update value
                retval.ChangeAutoUpdate(autoUpdate);
            }
			
			return retval;
		}

		/// <summary>
		/// Only keys already known locally are fetched; a key that exists only in the cloud is
		/// never downloaded.
		/// </summary>
		public void GetSaveDataFromCloud (OnAsynCallCompleteDel callback, bool setDirty = false, bool autoUpdate = false)
		{
			//replace local save file with cloud save file

			m_CloudSavePrivate = new Dictionary<string, string>();
			m_CloudSavePublic = new Dictionary<string, string> ();

			//private save file
			List<string> privateKeys = m_PrivateSavedObjects.Keys.ToList();
			foreach(string key in privateKeys){
				string cloudValue = UserProfile_GetData( key, msdk_UserProfileDomain.MSDK_USER_PROFILE_DOMAIN_PRIVATE );
				if(cloudValue == null ) {
					// A missing cloud value becomes an empty object, so the local file is
					// overwritten with empty data rather than kept.
					cloudValue = "{}";
				}
				m_CloudSavePrivate.Add(key, cloudValue);
			}
	
			//public save file
			List<string> publicKeys = m_PublicSavedObjects.Keys.ToList();
			foreach(string key in publicKeys){
				string cloudValue = UserProfile_GetData( key, msdk_UserProfileDomain.MSDK_USER_PROFILE_DOMAIN_PUBLIC );
				if(cloudValue == null) {
					cloudValue = "{}";
				}
				m_CloudSavePublic.Add(key, cloudValue);
			}
			
			// The file contents change here, but the objects in memory stay as they were until the
			// cache is read again.
			ReplaceLocalSaveWithCloudSave ();
			if (callback != null) {
				callback ();
			}
		}

		public void ReplaceLocalSaveWithCloudSave()
		{
			// Any failure while deleting is ignored, and writing goes ahead anyway.
			try {
				DeleteSaveFiles ();
			}
			catch (Exception) {}
			
			//Save Private Cloud Keys into a file
			SaveDataToFiles (m_CloudSavePrivate, m_PrivatePath);

			//Save Public Cloud Keys into a file
			SaveDataToFiles (m_CloudSavePublic, m_PublicPath);
		}

		//delete cached save folder
		private void DeleteSaveFiles ()
		{
			DirectoryInfo directory = new DirectoryInfo(m_PrivatePath); 
			directory.GetFiles().ToList().ForEach(file => {file.Delete();});
			directory = new DirectoryInfo(m_PublicPath); 
			directory.GetFiles().ToList().ForEach(file => {file.Delete();});
		}

		private void SaveDataToFiles (Dictionary<string, string> dictionary, string path)
		{
			dictionary.Keys.ToList().ForEach(
				key => {
				using (Stream file = new FileStream(path+key, FileMode.Create, System.IO.FileAccess.Write, System.IO.FileShare.Read))
				using (StreamWriter writer = new StreamWriter(file, Encoding.UTF8))
				{
					writer.Write(dictionary[key]);
				}
			});
		}

		public void UploadToCloud (OnAsynCallCompleteStatusDel callback){
			//upload to cloud
			List<string> privateKeys = m_PrivateSavedObjects.Keys.ToList();
			foreach(string key in privateKeys){
				string localValue = JsonWriter.Serialize( m_PrivateSavedObjects[key] );
				UserProfile_UpdateData( key, localValue, msdk_UserProfileDomain.MSDK_USER_PROFILE_DOMAIN_PRIVATE );
			}
			
			List<string> publicKeys = m_PublicSavedObjects.Keys.ToList();
			foreach(string key in publicKeys){
				string localValue = JsonWriter.Serialize( m_PublicSavedObjects[key] );
				UserProfile_UpdateData( key, localValue, msdk_UserProfileDomain.MSDK_USER_PROFILE_DOMAIN_PUBLIC );
			}	
			
			UploadGameDataToCloudSync (callback);
		}
			
		private void UploadGameDataToCloudSync (OnAsynCallCompleteStatusDel callback)
		{
			UserProfile_SaveGameData();
			// Busy-waits on the calling thread while the status call returns MSDK_PENDING.
			do
			{
			}
			while( UserProfile_SaveGameDataOnlineStatus() == msdk_Status.MSDK_PENDING );

			msdk_Result res = UserProfile_SaveGameDataOnlineResult();
			if (res != msdk_Result.MSDK_SUCCEED) {
				// callback is not null-checked here.
				callback(AsynCallStatus.FAIL);
			}
			else {
				callback(AsynCallStatus.SUCCESS);
			}
		}

		/// <summary>
		/// Populates all game data from json files from file cache
		/// </summary>
		private void PopulateGameDataFromCache ()
		{
			bool notFoundData = true;
			if (Directory.Exists (m_CachedSaveFolder)) {
				Directory.CreateDirectory (m_PrivatePath);
				Directory.CreateDirectory (m_PublicPath);
				var files = Directory.GetFiles (m_PrivatePath);
				
				foreach (string file in files) {
					string gameJson = File.ReadAllText (file);
					// Private files that are empty are skipped; public files are only checked for
					// null, so an empty public file is still loaded.
					if (!string.IsNullOrEmpty (gameJson)) {
						string gameKey = Path.GetFileName (file);
						m_PrivateSavedObjects [gameKey] = PersistentData.CreatePersistentDataFromJSon (gameJson, CreatePersistentDataState(() => { SavePersistentValue(gameKey, true); }, false));
					}
				}

                files = Directory.GetFiles(m_PublicPath);

                foreach (string file in files) {
					string gameJson = File.ReadAllText (file);
					if (gameJson != null) {
						string gameKey = Path.GetFileName (file);
						m_PublicSavedObjects [gameKey] = PersistentData.CreatePersistentDataFromJSon (gameJson, CreatePersistentDataState(() => { SavePersistentValue(gameKey, false); }, false));
					}
				}
				// Set once the root folder exists; a missing subfolder was created above.
				notFoundData = false;
			}
			
			if (notFoundData) {
				m_PrivateSavedObjects = new Dictionary<string, PersistentData>();
				m_PublicSavedObjects = new Dictionary<string, PersistentData>();
				Directory.CreateDirectory (m_CachedSaveFolder);
				Directory.CreateDirectory (m_PrivatePath);
				Directory.CreateDirectory (m_PublicPath); 
			}
		}
	}		
	#endregion
}
