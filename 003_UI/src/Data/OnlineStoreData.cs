/*
 * Asset holding two store tags: one for hard currency and one for slot unlocks.
 */
using UnityEngine;

namespace Data
{
    public class OnlineStoreData : ScriptableObject
    {
        public string hardCurrencyHoustonTag;
        public string slotUnlockHoustonTag;
    }
}
