/*
 * Fetches store data for the configured product, portal and version from the dynamic store URL and
 * keeps the parsed JsonStoreData in the shared container, where GetStoreData reads it. StoreHelper
 * adds static helpers for fixed-format date text, dotted version comparison and splitting
 * key=value arguments into a dictionary. Init runs the cache step, then the request, and its
 * callback fires from the reply handler whether or not the reply was usable.
 */
using System;
using System.Globalization;
using BelroLix.Core;
using BelroLix.Houston.DataModel;
using BelroLix.Houston.Db;
using JsonFx.Json;
using UnityEngine;

namespace BelroLix.Houston.Services
{
    public static class StoreHelper
    {
        public const string k_HoustonDateFormat = "yyyy-MM-dd HH:mm:ss";

        public static readonly DateTime k_defaultStartDate = new DateTime(2013, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        public static readonly DateTime k_defaultEndDate = new DateTime(2038, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        /// <summary>
        /// Writes the fields as they are, without looking at Kind, so a local time is not
        /// converted; zero-padding matches k_HoustonDateFormat, so the output parses back through
        /// ParseDateWithFallback.
        /// </summary>
        public static string FormatDateTime(DateTime dt)
        {
            return string.Format(
                "{0:D4}-{1:D2}-{2:D2} {3:D2}:{4:D2}:{5:D2}",
                dt.Year, dt.Month, dt.Day,
                dt.Hour, dt.Minute, dt.Second);
        }

        /// <summary>
        /// Accepts only the exact k_HoustonDateFormat pattern under the invariant culture, with
        /// surrounding whitespace allowed; a null, malformed or impossible date yields fallback.
        /// </summary>
        public static DateTime ParseDateWithFallback(string date, DateTime fallback)
        {
            DateTime parsedTime;
            if (!DateTime.TryParseExact(
                date, k_HoustonDateFormat,
                CultureInfo.InvariantCulture, DateTimeStyles.AllowWhiteSpaces | DateTimeStyles.AdjustToUniversal,
                out parsedTime))
                parsedTime = fallback;

            return parsedTime;
        }

        /// <summary>
        /// Both bounds are inclusive, so 1.2 lies within 1.0 to 1.2. An empty minVersion accepts
        /// any version, an empty maxVersion removes the upper bound, and an empty version throws.
        /// </summary>
        public static bool IsInVersion(string version, string minVersion, string maxVersion)
        {
            return IsVersionGreaterOrEqual(version, minVersion)
                && (string.IsNullOrEmpty(maxVersion) || IsVersionGreaterOrEqual(maxVersion, version));
        }

        /// <summary>
        /// Compares dot-separated parts left to right as integers and stops at the first that
        /// differs; a part that is not an integer, including an empty one, counts as int.MinValue,
        /// below any number.
        /// </summary>
        public static bool IsVersionGreaterOrEqual(string version, string requiredVersion)
        {
            if (string.IsNullOrEmpty(version))
                throw new ArgumentException("Argument cannot be null or empty.", "version");

            if (string.IsNullOrEmpty(requiredVersion))
                return true;

            int sv = version.Length,
                srv = requiredVersion.Length,
                iv = 0,
                irv = 0,
                ivNext = -1,
                irvNext = -1;

            do
            {
                ivNext = version.IndexOf('.', iv);
                irvNext = requiredVersion.IndexOf('.', irv);

                if (ivNext == -1)
                    ivNext = sv;

                if (irvNext == -1)
                    irvNext = srv;

                int viv;
                if (!int.TryParse(
                    version.Substring(iv, ivNext - iv),
                    NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite,
                    CultureInfo.InvariantCulture,
                    out viv))
                {
                    viv = int.MinValue;
                }

                int virv;
                if (!int.TryParse(
                    requiredVersion.Substring(irv, irvNext - irv),
                    NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite,
                    CultureInfo.InvariantCulture,
                    out virv))
                {
                    virv = int.MinValue;
                }

                // Example: 1.10 against 1.9 matches on 1, then 10 beats 9 and returns true.
                if (viv > virv)
                    return true;

                if (viv < virv)
                    return false;

                // Math.Min holds an exhausted string at its end, so its further parts read as
                // empty and count as int.MinValue: 1.2 against 1.2.1 is false, and so is 1.2
                // against 1.2.0.
                iv = Math.Min(ivNext + 1, sv);
                irv = Math.Min(irvNext + 1, srv);

            } while (iv < sv || irv < srv);

            // Reached only when every compared part is equal.
            return true;
        }

        /// <summary>
        /// Each entry is split at its first '=': "a=b=c" gives key a with value b=c, and "a=" gives
        /// a with an empty value. Entries with no '=' or starting with one are skipped, and a
        /// repeated key keeps its last value.
        /// </summary>
        public static System.Collections.Generic.Dictionary<string, string> CreateArgumentDictionary(
            System.Collections.Generic.ICollection<string> argumentList)
        {
            var argumentDictionary = new System.Collections.Generic.Dictionary<string, string>(argumentList.Count);

            foreach (var s in argumentList)
            {
                int index = s.IndexOf('=');
                if (index > 0)
                {
                    argumentDictionary[s.Substring(0, index)] = s.Substring(index + 1);
                }
            }

            return argumentDictionary;
        }
    }

    public class StoreService
    {
        private RequestManager m_HttpRequester;
        private OnlineDataContainer m_Database;
        private String m_CachedStoreFileName = "storeData.resp"; 


        public StoreService(RequestManager httpRequester, 
                               string httpResponseCachePath,
                               OnlineDataContainer db)
        {
            m_HttpRequester = httpRequester;
            m_Database = db;
            m_CachedStoreFileName = httpResponseCachePath + "/" + m_CachedStoreFileName;
        }

        public void Init(OnAsynCallCompleteDel onInitComplete)
        {
            PopulateStoreDataFromCache();
            GetStoreDataFromCloud(onInitComplete);
        }

        /// <summary>
        /// Returns whatever the last successful parse stored, or the container's earlier value if
        /// none has.
        /// </summary>
        public JsonStoreData GetStoreData()
        {
            return m_Database.storeData;
        }

        private void PopulateStoreDataFromCache()
        {
        }

        private void GetStoreDataFromCloud(OnAsynCallCompleteDel callback)
        {
            string url = m_Database.gameEnvironment.dynamicStoreURL
                       + "?product=" + m_Database.productConfig.id.ToString("D", CultureInfo.InvariantCulture)
                       + "&portal=" + m_Database.productConfig.portal
                       + "&version=" + m_Database.productConfig.version;
            
            m_HttpRequester.MakeGetRequestAsync(url, (response, status) => OnGetStoreComplete(response, status, callback));
        }

        private void OnGetStoreComplete(string response, RequestManager.EResponseStatus status, OnAsynCallCompleteDel callback)
        {
            // On a non-OK status, or a parse error that is logged, storeData keeps its previous
            // value; the callback runs in every case.
            if (status == RequestManager.EResponseStatus.OK)
            {
                try
                {
                    m_Database.storeData = JsonReader.Deserialize<JsonStoreData>(response);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }

            if (callback != null)
            {
                callback();
            }
        }
    }
}
