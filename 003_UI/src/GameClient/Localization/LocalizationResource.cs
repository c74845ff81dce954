/*
 * Pairs a localization resource name with one of two string table streaming formats; Unity
 * serializes both types.
 */
using UnityEngine;
using System;

namespace GameClient.Localization
{
    [Serializable]
    public enum ELocalizationResourceType
    {
        stringTableStreamingCookieJar,
        stringTableStreamingStringDictionary,
    }

    [Serializable]
    public struct LocalizationResource
    {
        public ELocalizationResourceType type;
        public string name;
    }
}
