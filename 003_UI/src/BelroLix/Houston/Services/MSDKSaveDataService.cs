/*
 * Keeps one PersistentData object per key in separate private and public maps, each loaded on
 * first request from the MSDK user profile in the matching domain. Every object gets a
 * PersistentDataState whose flush delegate serializes the object back into the profile under its
 * key. FlushToMSDKMem runs all those delegates, and SendToCloudOrDisk then asks MSDK to save the
 * game data. ParseSaveObjects is a separate static helper that splits JSON array text into its
 * top-level object strings.
 */
using System.Collections.Generic;
using BelroLix.Domain;
using JsonFx.Json;
using System;
using System.Linq;
using static MSDK;

namespace BelroLix.Houston.Services
{
	public class MSDKSaveDataService
	{
		/// <summary>
		/// Caches one object per key, so repeated requests for the same key return the same
		/// instance.
		/// </summary>
		private Dictionary<string, PersistentData> m_PrivateSavedObjects = new Dictionary<string, PersistentData>();
        private Dictionary<string, PersistentData> m_PublicSavedObjects = new Dictionary<string, PersistentData>();
        /// <summary>
        /// Holds every state ever created, in creation order. Only ResetSaveData empties it.
        /// </summary>
        private List<PersistentDataState> m_AllDataStates = new List<PersistentDataState>();
        public MSDKSaveDataService ()
		{
		}

		public PersistentData GetPersistentSavedDataValue(string key, bool isPrivate, bool autoUpdate)
		{
			msdk_UserProfileDomain domain = isPrivate == true ? msdk_UserProfileDomain.MSDK_USER_PROFILE_DOMAIN_PRIVATE : msdk_UserProfileDomain.MSDK_USER_PROFILE_DOMAIN_PUBLIC;
			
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
            if (!dict.TryGetValue (key, out retval)) {
				string data = UserProfile_GetData (key, domain);
				bool isNotInPersistentData = false;
                // A key missing from the profile starts as "{}" and is written back at once
                // further down, so the profile then holds the key.
                if (data == null) {
                    data = "{}";
                    isNotInPersistentData = true;
                }
                
				PersistentData persistentData = JsonReader.Deserialize(data, 0, typeof(PersistentData)) as PersistentData;
				if (persistentData != null)
				{
				}
				
				// The lambda captures key and isPrivate, so a flush always serializes whatever
				// object the map holds for that key at that moment.
				PersistentDataState state = CreatePersistentDataState(() => { SavePersistentValue( key, isPrivate ); }, autoUpdate);
                retval = PersistentData.CreatePersistentDataFromJSon( data, state );
                dict[key] = retval;
				
				//Save to persistent data if it doesn't exist
				if (isNotInPersistentData) {
					// Must come after the map entry is stored, because SavePersistentValue reads
					// dict[key].
					SavePersistentValue(key, isPrivate);
				}
            }
            else
            {
                //Update persistent data object with latest auto update value
                retval.ChangeAutoUpdate(autoUpdate);
            }
			
			return retval;
		}
		
		public void ResetSaveData()
		{
            //Delete from disk or cloud
            foreach (string key in m_PrivateSavedObjects.Keys)
            {
                // Deletion reads keys from the maps, so it has to run before the maps are cleared.
                DeletePersistentSavedDataValue(key, true);
            }

            foreach (string key in m_PublicSavedObjects.Keys)
            {
                DeletePersistentSavedDataValue(key, false);
            }

            //Now clear our in-flight dictionaries
            m_PrivateSavedObjects.Clear();
            m_PublicSavedObjects.Clear();

            // Dropping the states stops a later FlushToMSDKMem from calling delegates whose keys
            // are gone from the maps, where dict[key] would throw KeyNotFoundException.
            m_AllDataStates.Clear();

            // And overwrite the saved data with empty data
            SendToCloudOrDisk();
		}

		private void DeletePersistentSavedDataValue(string key, bool isPrivate)
		{
			msdk_UserProfileDomain domain = isPrivate == true ? msdk_UserProfileDomain.MSDK_USER_PROFILE_DOMAIN_PRIVATE : msdk_UserProfileDomain.MSDK_USER_PROFILE_DOMAIN_PUBLIC;
			
			UserProfile_DeleteData (key, domain);
			string data = UserProfile_GetData (key, domain);
		}

		/// <summary>
		/// Writes only into the MSDK profile data. SendToCloudOrDisk is what then calls
		/// UserProfile_SaveGameData.
		/// </summary>
		public void FlushToMSDKMem()
        {
            foreach (PersistentDataState state in m_AllDataStates) {
				state.Flush();
			}
        }

        public void SendToCloudOrDisk()
        {
            UserProfile_SaveGameData();
        }
		
		private PersistentDataState CreatePersistentDataState (PersistentDataState.FlushDelegate flusher, bool autoUpdate)
		{
			PersistentDataState state = new PersistentDataState(flusher, autoUpdate);
			m_AllDataStates.Add (state);
			return state;
		}

		private void SavePersistentValue (string key, bool isPrivate)
		{
			Dictionary<string, PersistentData> dict = m_PrivateSavedObjects;
			
            if ( !isPrivate ) {
                dict = m_PublicSavedObjects;
            }
			
			msdk_UserProfileDomain domain = isPrivate == true ? msdk_UserProfileDomain.MSDK_USER_PROFILE_DOMAIN_PRIVATE : msdk_UserProfileDomain.MSDK_USER_PROFILE_DOMAIN_PUBLIC;
			
			// Throws KeyNotFoundException if the key is not in the chosen map.
			String serializedData = JsonWriter.Serialize( dict[ key ] );
			UserProfile_UpdateData (key, serializedData, domain);
		}
		
		/// <summary>
		/// Example: "[ {"a":{"b":1}} , {} ]" yields the two strings {"a":{"b":1}} and {}. Input
		/// whose first non-space character is not '[' yields an empty list.
		/// </summary>
		public static List<string> ParseSaveObjects (string saves)
		{
			var reader = new System.IO.StringReader (saves);
			TrimWhitespace( reader );
			char firstChar = (char) reader.Read();
			
			List<String> serializedObjectList = new List<string>();
			
			if( firstChar == '[' )
			{
				while (true) {
					TrimWhitespace (reader);
					
					// Peek returns -1 at the end of input, which casts to a char that matches no
					// delimiter, so input that ends too early gives the objects read so far.
					if ((char) reader.Peek () == '{') {
						var jsonObject = ParseObj (reader);
						if (jsonObject != null) {
							serializedObjectList.Add (jsonObject);
						}
						
					} else {
						return serializedObjectList;
					}
					
					TrimWhitespace (reader);

					// If the next character is neither ']' nor ',', the loop runs again, and the
					// '{' check then returns the list.
					if ((char) reader.Peek () == ']') {
						break;
					}
					if ((char) reader.Peek () == ',') {
						reader.Read ();
					} else {
						// No more objects to decode.
					}
				}
			}
			
			return serializedObjectList;
		}

		private static string ParseObj (System.IO.StringReader reader)
		{
			System.Text.StringBuilder resultString = new System.Text.StringBuilder ();
			
			// ParseSaveObjects only calls this after peeking '{', so the check passes there.
			if (System.Convert.ToChar (reader.Peek ()) != '{') {
				return null;
			}
			
			int curlyBraceCount = 1;
			
			while (0 < curlyBraceCount) {
				// Each character is appended before the next one is inspected. The final '}' is
				// appended separately so that the loop can end.
				resultString.Append (System.Convert.ToChar (reader.Read ()));
				if (reader.Peek () != -1) {
					char nextChar = System.Convert.ToChar (reader.Peek ());
					if (nextChar == '{') {
						curlyBraceCount += 1;
					}
					if (nextChar == '}') {
						curlyBraceCount -= 1;
						if (curlyBraceCount == 0) {
							resultString.Append (System.Convert.ToChar (reader.Read ()));
						}
					}
				} else {
					// An object cut off by the end of input returns null, and ParseSaveObjects
					// leaves it out of the list.
					return null;
				}
			}
			return resultString.ToString ();
		}
		
		private static void TrimWhitespace (System.IO.StringReader src)
		{
			while (char.IsWhiteSpace ((char) src.Peek())) {
				src.Read ();
				if(src.Peek() == -1){
					break;
				}
			}
		}
	}
}
