/*
 * Serialized asset that maps each localization to the resource list the loader reads for it.
 */
using UnityEngine;

namespace GameClient.Localization
{
    public class LocalizationMap : ScriptableObject
    {
        [System.Serializable]
        public struct LocalizationResourceMapEntry
        {

            public ELocalization localization;
            public LocalizationResourceList resourceList;
        }

        [SerializeField] private LocalizationResourceMapEntry[] m_ResourceMap;

        public LocalizationResourceList GetResourceList(ELocalization localization)
        {
            // A null array is treated as empty, and the scan runs from the end, so when two
            // entries share a localization the later one wins; null is returned if none match.
            int i = (m_ResourceMap ?? new LocalizationResourceMapEntry[0]).Length;
            while (--i >= 0)
            {
                if (m_ResourceMap[i].localization == localization)
                {
                    return m_ResourceMap[i].resourceList;
                }
            }
            return null;
        }
    }
}
