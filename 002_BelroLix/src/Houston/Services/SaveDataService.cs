/*
 * Keeps the game save in memory as a private and a public dictionary of PersistentData entries,
 * mirrors each entry as a JSON file named by its key under the cache folder, and reconciles that
 * copy with the server's. Init loads the local folders first, and builds a fresh save when they
 * are missing or hold no version file. With cloud sync on and the profile online, it then fetches
 * the server save. A missing, unreadable or older server copy is overwritten by an upload;
 * otherwise the server copy replaces the save in memory and the local files. Each entry's
 * PersistentDataState flushes through SavePersistentValue, which also raises a file version
 * counter kept in the private "version" entry.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using BelroLix.Core;
using BelroLix.Houston.Db;
using BelroLix.Houston.DataModel;
using BelroLix.Domain;
using JsonFx.Json;
using UnityEngine;

namespace BelroLix.Houston.Services
{
    public class SaveDataService
    {
        private RequestManager m_HttpRequester;
        private OnlineDataContainer database;

        /// <summary>
        /// The "version" entry sits in the private dictionary, but its file is written at the root
        /// of the save folder, not under Private/; fileVersion is the counter held inside that
        /// entry.
        /// </summary>
        private readonly string m_VersionKey = "version";
        private readonly string m_FileVersionKey = "fileVersion";

        private List<PersistentDataState> m_AllDataStates = new List<PersistentDataState>();

        private String m_CachedSaveFolder = "GameSave/";
        private String m_PrivatePath = "Private/";  // These are subfolders of CachedSaveFolder
        private String m_PublicPath = "Public/";

        public SaveDataService(RequestManager httpRequester, 
                               string httpResponseCachePath,
                               OnlineDataContainer db)
        {
            m_HttpRequester = httpRequester;
            database = db;
            // With a cache path of "cache", the folders become "cache/GameSave/",
            // "cache/GameSave/Private/" and "cache/GameSave/Public/"; both subfolder paths build
            // on the prefixed save folder, so this assignment has to come first.
            m_CachedSaveFolder = httpResponseCachePath + "/" + m_CachedSaveFolder;

            m_PrivatePath = m_CachedSaveFolder + m_PrivatePath;
            m_PublicPath = m_CachedSaveFolder + m_PublicPath;
        }

        /// <summary>
        /// Reads the counter with 0 as default, but the "version" entry itself must exist or the
        /// dictionary indexer throws. Init keeps it on every path: a cached or server save is taken
        /// only with it, and a fresh save adds it.
        /// </summary>
        private long saveFileVersion
        {
            get
            {
                return database.gameSave.privateSavedObjects[m_VersionKey].GetValue(m_FileVersionKey, 0L);
            }
            set { database.gameSave.privateSavedObjects[m_VersionKey].SetValue(m_FileVersionKey, value); }
        }

        private string GetSubObjPath(bool isPrivate)
        {
            return isPrivate == true ? m_PrivatePath : m_PublicPath;
        }

        /// <summary>
        /// Hands back the live dictionary of the current gameSave, so it must be fetched again
        /// after gameSave is replaced.
        /// </summary>
        private Dictionary<string, PersistentData> GetPersistentValuePairs(bool isPrivate)
        {
            if (isPrivate == true)
            {
                return database.gameSave.privateSavedObjects;
            }
            return database.gameSave.publicSavedObjects;
        }

        /// <summary>
        /// The local cache loads synchronously first, so the save in memory is usable even when the
        /// cloud fetch fails; onInitComplete runs at once when offline or without cloud sync,
        /// otherwise from the reply handler.
        /// </summary>
        public void Init(OnAsynCallCompleteDel onInitComplete, bool cloudSync = false)
        {
            PopulateGameDataFromCache();
            if (database.profileData.isOnline && cloudSync)
            {
                GetSaveDataFromCloud(onInitComplete);
            }
            else
            {
                onInitComplete();
            }
        }

        private void GetSaveDataFromCloud(OnAsynCallCompleteDel callback)
        {
            string url = database.gameEnvironment.userProfileURL + "?action=game_get&productid=" +
                         database.productConfig.id + "&ubimobi_access_token=" +
                         database.profileData.vallaraAccessToken;
            
            m_HttpRequester.MakeGetRequestAsync(url, (response, status) => OnSaveGetFromCloudComplete(response, status, callback));
        }

        private void OnSaveGetFromCloudComplete(string response, RequestManager.EResponseStatus status, OnAsynCallCompleteDel callback)
        {
            bool requestSucceeded = false;
            bool shouldRecreateSaveData = false;
            if (status == RequestManager.EResponseStatus.OK)
            {
                requestSucceeded = true;

                GameSaveData[] userData = null;
                try
                {
                    // An empty m_Data or m_DataObjects sent as [] is rewritten to {} so it reads
                    // as an empty object; only that exact text, with no whitespace inside, is
                    // matched.
                    StringBuilder sanitizedString = new StringBuilder( response );
                    sanitizedString.Replace( "\"m_Data\":[]", "\"m_Data\":{}" ).Replace( "\"m_DataObjects\":[]", "\"m_DataObjects\":{}" );

                    userData = JsonReader.Deserialize<GameSaveData[]>(sanitizedString.ToString());
               }
                catch(Exception e)
                {
                }

                // With no usable server save, including one that failed to parse, the local save
                // is uploaded in full and the caller's callback runs when that upload completes.
                if (userData == null)
                {
                    shouldRecreateSaveData = true;
                }
                else if (userData.Length == 0)
                {
                    shouldRecreateSaveData = true;
                }
                else // Check if server copy is newer or not
                {
                    // Example: a server copy at 5 against a local save at 7 is overwritten by an
                    // upload; a server copy at 7 against local 5, or both at 5, is taken as the
                    // save.
                    long serverCopyFileVersion = 0L;
                    if (userData[0].privateSavedObjects.ContainsKey(m_VersionKey))
                    {
                        serverCopyFileVersion = userData[0].privateSavedObjects[m_VersionKey].GetValue(m_FileVersionKey, 0L);

                        if (serverCopyFileVersion < this.saveFileVersion)
                        {
                            shouldRecreateSaveData = true;
                        }
                    }
                    else
                    {
                        shouldRecreateSaveData = true; 
                    }
                }
                
                if(shouldRecreateSaveData == true)
                {
                    UploadToCloud(callback, true);
                }
                else
                {
                    // The states of the discarded local entries are dropped, so FlushToDisk
                    // reaches only the states registered below for the server entries.
                    m_AllDataStates.Clear();
                    database.gameSave = userData[0];
                    foreach( KeyValuePair<string, PersistentData> persistenObjs in database.gameSave.privateSavedObjects )
                    {
                        // The key is copied, so each closure keeps its own pair even where the loop
                        // variable is shared between iterations.
                        string key = persistenObjs.Key;
                        PersistentDataState.FlushDelegate del = () => { this.SavePersistentValue( key, true ); };
                        // Each server entry gets a new, non-auto-updating state whose flush writes
                        // that same key back to its folder.
                        PersistentDataState state = CreatePersistentDataState( del, false );
                        persistenObjs.Value.PassdownPeristentState( state );
                    }
                    foreach( KeyValuePair<string, PersistentData> persistenObjs in database.gameSave.publicSavedObjects )
                    {
                        string key = persistenObjs.Key;
                        PersistentDataState.FlushDelegate del = () => { this.SavePersistentValue( key, false ); };
                        PersistentDataState state = CreatePersistentDataState( del, false );
                        persistenObjs.Value.PassdownPeristentState( state );
                    }
                    WriteSaveToDisk();
                    
                    if (callback != null)
                    {
                        callback();
                    }
                }
            }
            
            // A non-OK status marks the profile offline and leaves the cached save in memory; the
            // callback still runs.
            if (!requestSucceeded) //failed
            {
                this.database.profileData.isOnline = false;
                if(callback != null)
                {
                    callback();
                }
            }
        }

        /// <summary>
        /// Sends the save's ToString text, URL-escaped, as the form field data; full adds
        /// type=full. The callback runs on completion whatever the status, and the reply body is
        /// not read.
        /// </summary>
        public void UploadToCloud(OnAsynCallCompleteDel callback,bool full)
        {
            string stringToUpload = this.database.gameSave.ToString();

            String encodedData = WWW.EscapeURL(stringToUpload);
            string content = "data=" + encodedData;
            string url = database.gameEnvironment.userProfileURL + "?action=game_set&productid=" +
                              database.productConfig.id + "&ubimobi_access_token=" +
                              database.profileData.vallaraAccessToken;
            if(full)
                url += "&type=full";
			m_HttpRequester.MakePostRequestAsync(url, (response, status) =>
                OnUploadToCloudComplete(callback),
                content,
                EContentType.URL_ENCODED
            );
        }

        private void OnUploadToCloudComplete(OnAsynCallCompleteDel callback)
        {
            if(callback != null)
            {
                callback();
            }
        }

        /// <summary>
        /// For any key but "version", the counter is raised, the entry file written, then the
        /// version file rewritten. Example: saving a private key at version 3 moves the counter to
        /// 4, writes Private/&lt;key&gt;, then the root version file.
        /// </summary>
        private void SavePersistentValue(string key, bool isPrivate)
        {
            var persistentValues = GetPersistentValuePairs(isPrivate);
            String filePath = GetSubObjPath(isPrivate);
            
            if (m_VersionKey != key)
            {
                // A key resolving outside the folder, such as one starting with "../", or an empty
                // key is skipped without writing anything or raising the version.
                if (!IsPathInsideFolder(filePath, key))
                {
                    return;
                }
                saveFileVersion = saveFileVersion + 1;
                using (JsonWriter writer = new JsonWriter(filePath + key))
                {
                    writer.Write(persistentValues[key]);
                }
                // The bumped version is written with the data, so the copy on disk never looks older
                // than it is when it is compared with the server's.
                SavePersistentValue(m_VersionKey, true);
            }
            else
            {
                using (JsonWriter writer = new JsonWriter(m_CachedSaveFolder + m_VersionKey))
                {
                    writer.Write(database.gameSave.privateSavedObjects[m_VersionKey]);
                }
            }
        }

        /// <summary>
        /// Replaces the files on disk with the save in memory, whole and at its own version, so the
        /// next launch loads the copy taken from the server rather than the older local files.
        /// </summary>
        private void WriteSaveToDisk()
        {
            // Example: a server copy at version 9 with three private and two public entries
            // besides "version" reaches 14 during the loop and goes back to 9 for the final write.
            long fileVersion = saveFileVersion;
            foreach (bool isPrivate in new[] { true, false })
            {
                // Deleting first removes files for keys the adopted save lacks; a file left behind
                // would be loaded as an entry on the next launch.
                foreach (string file in Directory.GetFiles(GetSubObjPath(isPrivate)))
                {
                    File.Delete(file);
                }
                // In the private pass this includes "version", which only writes the root version
                // file and does not raise the counter.
                foreach (string key in GetPersistentValuePairs(isPrivate).Keys)
                {
                    SavePersistentValue(key, isPrivate);
                }
            }
            // Each write above raised the version; the copy on disk keeps the server's.
            saveFileVersion = fileVersion;
            SavePersistentValue(m_VersionKey, true);
        }

        /// <summary>
        /// Accepts only a file strictly below the folder once both paths are made absolute; the
        /// appended separator keeps a sibling such as "Private2/x" from passing the ordinal,
        /// case-sensitive prefix test. A name making GetFullPath throw ArgumentException counts as
        /// outside.
        /// </summary>
        private static bool IsPathInsideFolder(string folder, string fileName)
        {
            try
            {
                string baseFull = Path.GetFullPath(folder);
                if (!baseFull.EndsWith(Path.DirectorySeparatorChar.ToString()))
                {
                    baseFull += Path.DirectorySeparatorChar;
                }
                string full = Path.GetFullPath(folder + fileName);
                return full.Length > baseFull.Length && full.StartsWith(baseFull, StringComparison.Ordinal);
            }
            catch (ArgumentException)
            {
                return false;
            }
        }

        private PersistentDataState CreatePersistentDataState(PersistentDataState.FlushDelegate flusher, bool autoUpdate)
        {
            PersistentDataState createdState = new PersistentDataState(flusher, autoUpdate);
            m_AllDataStates.Add(createdState);
            return createdState;
        }

        /// <summary>
        /// Calls Flush on the registered states in creation order; each delegate given to them here
        /// saves one key through SavePersistentValue, so each non-version key written also raises
        /// the file version.
        /// </summary>
        public void FlushToDisk()
        {
            foreach(PersistentDataState toFlush in m_AllDataStates)
            {
                toFlush.Flush();
            }
        }

        /// <summary>
        /// A missing key is created as an empty JSON object with a newly registered state and
        /// stored, with no file written here; an existing key only has its autoUpdate changed.
        /// </summary>
        public PersistentData GetPersistentValue(string key, bool isPrivate, bool autoUpdate)
        {
            Dictionary<string, PersistentData> persistentValuePair = null;
            if (isPrivate == true)
            {
                persistentValuePair = database.gameSave.privateSavedObjects;
            }
            else
            {
                persistentValuePair = database.gameSave.publicSavedObjects;
            }
            
            PersistentData value = null;
            if (!persistentValuePair.TryGetValue(key, out value))
            {
                PersistentDataState.FlushDelegate toFlush = () => this.SavePersistentValue(key, isPrivate);
                PersistentDataState createdState = CreatePersistentDataState(toFlush, autoUpdate);
                value = PersistentData.CreatePersistentDataFromJSon("{}", createdState);            
                persistentValuePair[key] = value;
            }
            else
            {
                value.ChangeAutoUpdate(autoUpdate);
            }
            
            return value;
        }

        private void PopulateGameDataFromCache()
        {
            bool bSaveFileDataIsDirty = true;
            // The cached save counts only if the save folder exists and a root version file was
            // read; otherwise everything loaded here is replaced by a fresh save below.
            if (Directory.Exists(m_CachedSaveFolder) == true)
            {
                // A subfolder missing after an interrupted first run is made, as below.
                Directory.CreateDirectory(m_PrivatePath);
                Directory.CreateDirectory(m_PublicPath);
                database.gameSave = new GameSaveData();
                string version = m_CachedSaveFolder + m_VersionKey;
                if (File.Exists(version) == true)
                {
                    String serializedData = File.ReadAllText(version);
                    database.gameSave.privateSavedObjects[m_VersionKey] = PersistentData.CreatePersistentDataFromJSon(serializedData, CreatePersistentDataState( () => SavePersistentValue( m_VersionKey, true), false ) );
                }

                // Each file name becomes a key and its text the entry; a file named "version" in
                // Private/ would replace the entry read from the root file.
                string[] subObjFiles = Directory.GetFiles(m_PrivatePath);
                foreach (string file in subObjFiles)
                {
                    string serializedData = File.ReadAllText(file);
                    if (serializedData != null)
                    {
                        string key = Path.GetFileName(file);
                        database.gameSave.privateSavedObjects[key] = PersistentData.CreatePersistentDataFromJSon(serializedData, CreatePersistentDataState( () => SavePersistentValue( key, true), false ) );
                    }
                }

                subObjFiles = Directory.GetFiles(m_PublicPath);
                foreach (string file in subObjFiles)
                {
                    string serializedData = File.ReadAllText(file);
                    if (serializedData != null)
                    {
                        string key = Path.GetFileName(file);
                        database.gameSave.publicSavedObjects[key] = PersistentData.CreatePersistentDataFromJSon(serializedData, CreatePersistentDataState( () => SavePersistentValue( key, false), false ) );
                    }
                }

                if (database.gameSave.privateSavedObjects.ContainsKey(m_VersionKey))
                {
                    bSaveFileDataIsDirty = false;
                }
            }

            if (bSaveFileDataIsDirty == true)
            {
                // States made for the discarded files go too, so FlushToDisk only writes this save.
                m_AllDataStates.Clear();
                string dummyPublicDic = "place_holder";
                String dummy = "dummy";
                database.gameSave = new GameSaveData();
                Directory.CreateDirectory(m_CachedSaveFolder);
                Directory.CreateDirectory(m_PrivatePath);
                Directory.CreateDirectory(m_PublicPath);
                database.gameSave.privateSavedObjects[m_VersionKey] = GetPersistentValue(m_VersionKey, true, false);
                // The fresh save starts at file version 0, so a server copy whose version entry
                // holds 0 or more is taken rather than overwritten.
                database.gameSave.privateSavedObjects[m_VersionKey].SetValue(m_FileVersionKey, 0.ToString());
                database.gameSave.publicSavedObjects[dummyPublicDic] = GetPersistentValue(dummyPublicDic, false, false);
                database.gameSave.publicSavedObjects[dummyPublicDic].SetValue(dummy, "dummy");
            }
        }
    }
}
