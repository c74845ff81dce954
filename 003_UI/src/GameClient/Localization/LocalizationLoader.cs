/*
 * Loads localized string tables for the selected language into the shared LocalizationSelector
 * string table, and fires an event once loading has finished. One component becomes the static
 * master instance. Only the master loads, and the public properties of any instance read the
 * master's fields. A change of language, whether from SetLocalization, enabling or an inspector
 * edit, goes through ApplyLocalization, which reloads only when the value differs from the last
 * applied one. LoadLocalization clears the table and starts one reader coroutine per resource in
 * the map's list. A waiting coroutine then invokes the changed event once the pending-load counter
 * is back to zero. The component also runs in edit mode.
 */
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.Contracts;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.Events;
using HfxLocalization;
using Debug = UnityEngine.Debug;

namespace GameClient.Localization
{
    [ExecuteInEditMode]
    public class LocalizationLoader : MonoBehaviour
    {
        [Tooltip("Ignore the Localization field and choose a localization based on the system language.")]
        [SerializeField] private bool m_UseSystemLanguageAtRunTime;
        [SerializeField] private ELocalization m_Localization;
        [Tooltip("The LocalizationMap asset which specifies the localized assets for each localization.")]
        [SerializeField] private LocalizationMap m_Map;
        [SerializeField] private UnityEvent m_LocalizationChangedEvent;

        [Tooltip("Should be checked for the real (boot) instance and unchecked for design-time surrogates.")]
        [SerializeField] private bool m_IsMaster;

        /// <summary>
        /// The master instance shared by all LocalizationLoader components; it stays null until one
        /// awakes or enables, and is cleared when the master is destroyed.
        /// </summary>
        private static LocalizationLoader s_Instance;

        /// <summary>
        /// Number of reader coroutines still running; the change event waits on it, so each
        /// increment must be matched by exactly one decrement.
        /// </summary>
        private int m_LoadsPending;

        /// <summary>
        /// Holds the integer of the last applied localization; -1 marks that nothing has been
        /// applied yet.
        /// </summary>
        private int m_CurrentLocalization = -1;

        /// <summary>
        /// These getters read the master's fields, so they need s_Instance to be set before they
        /// are called.
        /// </summary>
        public ELocalization localization { get { return s_Instance.m_Localization; } }
        public LocalizationMap map { get { return s_Instance.m_Map; } }
        public UnityEvent localizationChangedEvent { get { return s_Instance.m_LocalizationChangedEvent; } private set { m_LocalizationChangedEvent = value; } }

        public void SetLocalization(ELocalization localization)
        {
            m_Localization = localization;
            ApplyLocalization();
        }

        public void SetLocalization(int localization)
        {
            SetLocalization((ELocalization)localization);
        }

        /// <summary>
        /// The system language argument is not consulted; every call returns english, and
        /// LocalizedGameObject makes its choice through this same method.
        /// </summary>
        public static ELocalization ChooseBestLocalization(SystemLanguage systemLanguage)
        {
            return ELocalization.english;
        }

        private delegate void BinaryFileProcessor(Stream stream, string filePath);

        private delegate void TextFileProcessor(TextReader tr, string filePath);

        private void Awake()
        {
            SetMasterInstance();
        }

        private void OnEnable()
        {
            SetMasterInstance();
            // Resetting the applied value makes every enable reload, even when the localization
            // has not changed.
            m_CurrentLocalization = -1;
            // The system language replaces the serialized choice only in play mode, so edit-mode
            // previews keep the inspector value.
            if (Application.isPlaying && m_UseSystemLanguageAtRunTime)
            {
                m_Localization = ChooseBestLocalization(Application.systemLanguage);
            }
            ApplyLocalization();
        }

        private void OnValidate()
        {
            // Inspector edits in the editor reapply the localization; non-master instances ignore
            // it inside ApplyLocalization.
            ApplyLocalization();
        }

        private void OnDestroy()
        {
            // Only the master owns the shared string table, so destroying a non-master leaves the
            // table untouched.
            if (s_Instance == this)
            {
                UnloadLocalizationResources();
                s_Instance = null;
            }
        }

        private void SetMasterInstance()
        {
            // A component marked master displaces a different registered instance; in play mode
            // the old component (not its game object) is destroyed, and in edit mode it is only
            // unregistered.
            if (m_IsMaster && s_Instance != null && s_Instance != this)
            {
                if (Application.isPlaying)
                {
                    Destroy(s_Instance);
                }
                s_Instance = null;
            }
            // Any instance claims an empty slot, master flag or not, so the first to awake holds
            // it until a master appears.
            if (s_Instance == null)
            {
                s_Instance = this;
                if (Application.isPlaying)
                {
                    // In play mode the master's game object survives scene loads.
                    DontDestroyOnLoad(gameObject);
                }
            }
        }

        private void ApplyLocalization()
        {
            // Non-masters never load; the master reloads only on an actual change, e.g. applying
            // english twice in a row loads once.
            if ((s_Instance == this) && (m_CurrentLocalization != (int)m_Localization))
            {
                m_CurrentLocalization = (int)m_Localization;
                LoadLocalization(m_Localization);
            }
        }

        private void LoadLocalization(ELocalization localization)
        {
            // Stopping coroutines first keeps the readers and the waiting coroutine of an earlier
            // load from adding to the table or firing the event after the switch.
            StopAllCoroutines();
            UnloadLocalizationResources();

            m_LoadsPending = 0;
            LocalizationResourceList resourceList = null;
            // Without a map, or without an entry for this localization, the table stays empty and
            // the event still fires.
            if (m_Map != null)
            {
                resourceList = m_Map.GetResourceList(localization);
                if (resourceList != null)
                {
                    LoadLocalizationResources(resourceList);
                }
            }

            // Started after the readers are counted; with no readers the loop is skipped and the
            // event is invoked within this call, because a coroutine runs up to its first yield
            // immediately.
            StartCoroutine(InvokeChangeActionsWhenLoadingComplete());
        }

        private void UnloadLocalizationResources()
        {
            LocalizationSelector.stringTable.Clear();
        }

        private void LoadLocalizationResources(LocalizationResourceList resourceList)
        {
            // Resource types other than the two handled below are skipped and add nothing to the
            // counter.
            foreach (LocalizationResource source in resourceList)
            {
                switch (source.type)
                {
                    case ELocalizationResourceType.stringTableStreamingCookieJar:
                        // The counter is raised before each coroutine starts; each reader lowers
                        // it once when it finishes, even if opening or processing its file fails.
                        ++m_LoadsPending;
                        // Resource names are resolved relative to the streaming assets folder.
                        StartCoroutine(OpenTextReader(Path.Combine(Application.streamingAssetsPath, source.name), LoadCookieJar));
                        break;
                    case ELocalizationResourceType.stringTableStreamingStringDictionary:
                        ++m_LoadsPending;
                        StartCoroutine(OpenBinaryReader(Path.Combine(Application.streamingAssetsPath, source.name), LoadStringDictionary));
                        break;
                }
            }
        }

        private IEnumerator InvokeChangeActionsWhenLoadingComplete()
        {
            while (m_LoadsPending > 0)
            {
                yield return null;
            }
            // Fires once per load, after all of that load's readers have ended, whether they
            // succeeded or threw.
            m_LocalizationChangedEvent.Invoke();
        }

        private IEnumerator OpenTextReader(string filePath, TextFileProcessor tfp)
        {
            // Reading is deferred one frame before the file is opened, so a stopped loader leaves
            // no file open.
            yield return null;
            try
            {
                using (TextReader tr = new StreamReader(filePath))
                {
                    tfp(tr, filePath);
                }
            }
            finally
            {
                --m_LoadsPending;
            }
        }

        private IEnumerator OpenBinaryReader(string filePath, BinaryFileProcessor bfp)
        {
            // Same pattern as OpenTextReader, for binary files opened with File.OpenRead.
            yield return null;
            try
            {
                using (Stream stream = File.OpenRead(filePath))
                {
                    bfp(stream, filePath);
                }
            }
            finally
            {
                --m_LoadsPending;
            }
        }

        private void LoadCookieJar(TextReader reader, string filePath)
        {
            // Parses a cookie-jar text file into id/string pairs, then adds them to the shared
            // table in one batch.
            var items = new List<KeyValuePair<int, string>>();
            var cookieJarLoader = new CookieJarLoader(reader, items, filePath);
            cookieJarLoader.Load();
            LocalizationSelector.stringTable.AddItems(items);
            // FinishAdding runs after each file, so a list with several files calls it once per
            // file.
            LocalizationSelector.stringTable.FinishAdding();
        }

        [SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope")]
        private void LoadStringDictionary(Stream stream, string filePath)
        {
            // The BinaryReader is not disposed here; the using block in OpenBinaryReader closes
            // the stream.
            var reader = new BinaryReader(stream);
            // The loader passes entries straight to the table's AddItems as it reads them.
            var loader = new RiffStringDictionaryLoader(reader, LocalizationSelector.stringTable.AddItems, filePath);
            loader.Load();
            LocalizationSelector.stringTable.FinishAdding();
        }
    }
}
