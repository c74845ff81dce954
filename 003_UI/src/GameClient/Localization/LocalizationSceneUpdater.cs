/*
 * Refreshes the localized text components in the loaded scenes after the string table has changed.
 * A static table pairs each component type with a function that refreshes one instance of it.
 * UpdateSceneObjects looks up the objects of each type and runs the paired function on each one.
 * Supporting another component type means adding a pair to the table.
 */
using System;
using System.Collections.Generic;
using GameClient.Localization.UI;
using HfxLocalization;
using HfxLocalization.UI;
using UnityEngine;
using Object = UnityEngine.Object;

namespace GameClient.Localization
{
    public class LocalizationSceneUpdater : MonoBehaviour
    {
        struct UpdaterEntry
        {
            public UpdaterEntry(Type type, Action<Object, StringTable> action)
            {
                this.type = type;
                this.action = action;
            }
            public Type type { get; private set; }
            public Action<Object, StringTable> action { get; private set; }
        };

        private static readonly List<UpdaterEntry> k_UpdaterList;
        /// <summary>
        /// A list of each type and its update function.
        /// </summary>
        static LocalizationSceneUpdater()
        {
            var updaterList = new List<UpdaterEntry>();
            updaterList.Add(new UpdaterEntry(typeof(LocalizedText), UpdateLocalizedText));
            updaterList.Add(new UpdaterEntry(typeof(UiTextLocalizer), UpdateUiTextLocalizer));
            k_UpdaterList = updaterList;
        }

        public void UpdateSceneObjects()
        {
            foreach (UpdaterEntry entry in k_UpdaterList)
            {
                // FindObjectsOfType returns only active objects; a disabled LocalizedText
                // refreshes itself in its own OnEnable instead.
                Object[] objs = FindObjectsOfType(entry.type);
                foreach (Object obj in objs)
                {
                    entry.action(obj, LocalizationSelector.stringTable);
                }
            }
        }

        private static void UpdateLocalizedText(Object o, StringTable stringTable)
        {
            // The cast relies on the table pairing this function only with LocalizedText, and the
            // next function only with UiTextLocalizer.
            LocalizedText localizedText = (LocalizedText)o;
            localizedText.UpdateTarget();
        }

        private static void UpdateUiTextLocalizer(Object o, StringTable stringTable)
        {
            UiTextLocalizer textLocalizer = (UiTextLocalizer)o;
            textLocalizer.UpdateTarget();
        }
    }
}
