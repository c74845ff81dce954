/*
 * Keeps the database's game environment filled in, first from a JSON cache file and then, when
 * online, from the configuration server. Init always loads the cache before anything else, so a
 * cached environment is in place even if the request fails. A successful server response replaces
 * the in-memory environment and is written back to the cache file. The completion callback runs
 * once, either at once when offline or after the request ends.
 */
using System;
using System.IO;
using BelroLix.Core;
using BelroLix.Houston.Db;
using BelroLix.Houston.DataModel;
using JsonFx.Json;

namespace BelroLix.Houston.Services
{
    /// <summary>
    /// Fills the database's game environment (the server addresses) from the cached copy and,
    /// when online, from the configuration server.
    /// </summary>
    public class GameEnvironmentService
    {
        // GAME_SERVER_URL (e.g. http://127.0.0.1:5000) replaces the configuration server's address.
        private static string environmentURL { get { return (System.Environment.GetEnvironmentVariable("GAME_SERVER_URL") ?? "https://gamecfg.example") + "/environment"; } }

        private RequestManager m_HttpRequester;
        private OnlineDataContainer m_Database;
        /// <summary>
        /// Holds only the bare name until the constructor prefixes the cache directory.
        /// </summary>
        private string m_CachedEnvironmentFileName = "gameEnvironment.dat";

        public GameEnvironmentService(RequestManager httpRequester, string httpResponseCachePath, OnlineDataContainer db)
        {
            m_HttpRequester = httpRequester;
            m_Database = db;
            // With a cache path of "/data/cache" this gives "/data/cache/gameEnvironment.dat"; the
            // parts are joined with "/" on every platform.
            m_CachedEnvironmentFileName = httpResponseCachePath + "/" + m_CachedEnvironmentFileName;
        }

        /// <summary>
        /// The offline flag defaults to true, so a call that leaves it out never contacts the
        /// server.
        /// </summary>
        public void Init(OnAsynCallCompleteDel onInitComplete, bool offline = true)
        {
            PopulateEnvironmentFromCache();
            if (offline)
            {
                if (onInitComplete != null)
                {
                    onInitComplete();
                }
            }
            else
            {
                GetEnvironmentFromCloud(onInitComplete);
            }
        }

        private void PopulateEnvironmentFromCache()
        {
            // A missing file, or JSON that reads as null, leaves the environment that
            // OnlineDataContainer already created.
            if (File.Exists(m_CachedEnvironmentFileName))
            {
                GameEnvironment cached = JsonReader.Deserialize<GameEnvironment>(File.ReadAllText(m_CachedEnvironmentFileName));
                if (cached != null)
                {
                    m_Database.gameEnvironment = cached;
                }
            }
        }

        private void GetEnvironmentFromCloud(OnAsynCallCompleteDel callback)
        {
            // Product 7, portal "android" and version "1.2" give the server address plus
            // "/environment?product=7&portal=android&version=1.2".
            string url = environmentURL + "?product=" + m_Database.productConfig.id + "&portal=" + m_Database.productConfig.portal
                       + "&version=" + m_Database.productConfig.version;
            // The lambda carries the caller's callback through to the completion handler.
            m_HttpRequester.MakeGetRequestAsync(url, (response, status) => OnGetEnvironmentComplete(response, status, callback));
        }

        private void OnGetEnvironmentComplete(string response, RequestManager.EResponseStatus status, OnAsynCallCompleteDel callback)
        {
            // On failure the cached environment stays; the callback runs either way.
            if (status == RequestManager.EResponseStatus.OK)
            {
                GameEnvironment environment = JsonReader.Deserialize<GameEnvironment>(response);
                if (environment != null)
                {
                    m_Database.gameEnvironment = environment;
                    // Saving the fresh copy lets the next start, even an offline one, read it in
                    // PopulateEnvironmentFromCache.
                    using (JsonWriter writer = new JsonWriter(m_CachedEnvironmentFileName))
                    {
                        writer.Write(environment);
                    }
                }
            }
            if (callback != null)
            {
                callback();
            }
        }
    }
}
