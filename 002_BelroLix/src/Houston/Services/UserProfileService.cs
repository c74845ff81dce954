/*
 * Keeps the shared database.profileData in step with a cached credentials file and an optional
 * online registration. Init first loads or creates the cached profile, then either reports back at
 * once or calls SignIntoProfile. SignIntoProfile sends an HTTP GET with the device id. On a
 * complete reply, it stores the returned ids and token, marks the profile online and rewrites the
 * cache.
 */
using System;
using System.Collections.Generic;
using System.IO;
using BelroLix.Core;
using BelroLix.Houston.Db;
using BelroLix.Houston.DataModel;
using JsonFx.Json;

namespace BelroLix.Houston.Services
{
    public delegate void OnAsynCallCompleteDel();

    public delegate void OnAsynCallCompleteStatusDel(AsynCallStatus status);

    public enum AsynCallStatus
    {
        SUCCESS,
        FAIL,
    }

    public class UserProfileService
    {
        RequestManager m_HttpRequester;
        private string m_CachedProfileCredFileName = "profileCred.dat";
        private OnlineDataContainer database;


        public UserProfileService(RequestManager httpRequester, String httpResponseCachePath, OnlineDataContainer db)
        {
            m_HttpRequester = httpRequester;
            database = db;
            // The cache file sits in the given directory under a fixed name.
            m_CachedProfileCredFileName = httpResponseCachePath + "/" + m_CachedProfileCredFileName;
        }

        /// <summary>
        /// With offline left at its default of true, no request is sent and the callback runs
        /// before Init returns.
        /// </summary>
        public void Init(OnAsynCallCompleteDel onInitComplete, bool offline = true)
        {
            PopulateProfileDataFromCache();
            if (offline) {
                if (onInitComplete != null) {
                    onInitComplete();
                }
            } else {
                SignIntoProfile(onInitComplete);

            }
        }


        public void SignIntoProfile(OnAsynCallCompleteDel callback)
        {
            // Reads profileData.deviceId, so profileData must already be set; Init sets it before
            // calling this.
            var url = database.gameEnvironment.userProfileURL + "?action=register" + "&productid=" + database.productConfig.id + "&portal=" + database.productConfig.portal +
                        "&deviceuid=" + database.profileData.deviceId + "&passport=" + "true";

            m_HttpRequester.MakeGetRequestAsync(url,
            (response, status) =>
            {
                OnProfileSignInComplete(response, status, callback);
            });
        }


        private void OnProfileSignInComplete(string response, RequestManager.EResponseStatus status, OnAsynCallCompleteDel callback)
        {
            bool isOnline = false;
            if (status == RequestManager.EResponseStatus.SUCCESS) {
				// The reply is expected to be an object holding a "device" object of string
				// fields.
				var dict = JsonReader.Deserialize<Dictionary<string, Dictionary<string, string>>>(response);
				// An empty body, or one without the device entry or one of its fields, leaves the
				// profile offline.
				Dictionary<string, string> device = null;
				if (dict != null) {
					dict.TryGetValue("device", out device);
				}
				if (device != null && device.ContainsKey("federated_id") && device.ContainsKey("ubimobi_access_token") && device.ContainsKey("passport")) {
                    database.profileData.federatedId = device["federated_id"];
					database.profileData.vallaraAccessToken = device["ubimobi_access_token"];
					database.profileData.passport = device["passport"];
					database.profileData.isOnline = true;
					
					// The cache is rewritten only here, after a full sign-in, and it saves
					// isOnline as true.
					using (var writer = new JsonWriter(m_CachedProfileCredFileName)) {
						writer.Write(database.profileData);
					}

					isOnline = true;
				}
            }

            // On any failure the cached ids and token stay in profileData, and only isOnline drops
            // to false. The callback runs either way and gets no status.
            if (!isOnline) {
                database.profileData.isOnline = false;
            }

            if (callback != null) {
                callback();
            }
        }

        private void PopulateProfileDataFromCache()
        {
            bool mustSetDataToNewProfile = true;
            if (System.IO.File.Exists(m_CachedProfileCredFileName)) {
                var content = System.IO.File.ReadAllText(m_CachedProfileCredFileName);
                if (content != null) {
                    database.profileData = JsonReader.Deserialize<ProfileData>(content);
					if (database.profileData != null) {
						// A cached profile always starts offline, whatever isOnline was saved as,
						// until a sign-in succeeds.
						database.profileData.isOnline = false;
						mustSetDataToNewProfile = false;
					}
                }
            }
            // A missing file, or one that deserializes to null, is replaced by a new empty profile
            // that is written straight to disk.
            if (mustSetDataToNewProfile) {
                database.profileData = new ProfileData();
                using (var writer = new JsonWriter(m_CachedProfileCredFileName)) {
                    writer.Write(database.profileData);
                }
            }
        }
    }

}
