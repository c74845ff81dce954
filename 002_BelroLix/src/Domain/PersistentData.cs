/*
 * Stores typed values as invariant-culture strings in a tree of keyed objects that round-trips
 * through JSON. A tree built by CreatePersistentDataFromJSon or grown by GetPeristentDataValue
 * shares one PersistentDataState passed down from the root. Each SetValue marks that state dirty
 * and, with auto update on, flushes it at once. GetValue turns the stored text back into the
 * requested type and falls back to the given default when the key is missing or the text does not
 * parse.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using JsonFx.Json;

namespace BelroLix.Domain
{
    /// <summary>
    /// Typed key/value save object: values are kept as invariant-culture strings in m_Data, child
    /// objects in m_DataObjects; both public fields are what the JSON holds.
    /// </summary>
    public class PersistentData
    {
        public Dictionary<string, string> m_Data = new Dictionary<string, string>();
        public Dictionary<string, PersistentData> m_DataObjects = new Dictionary<string, PersistentData>();

        private PersistentDataState m_State;

        public static PersistentData CreatePersistentDataFromJSon(string json, PersistentDataState state)
        {
            // JSON that yields no PersistentData gives an empty object instead, so the result is
            // never null and still carries the state.
            PersistentData data = JsonReader.Deserialize(json, 0, typeof(PersistentData)) as PersistentData;
            if (data == null)
            {
                data = new PersistentData();
            }
            // The pass-down recurses through m_DataObjects, so every deserialized child gets the
            // same state as the root.
            data.PassdownPeristentState(state);
            return data;
        }

        public T GetValue<T>(string key, T defaultValue)
        {
            string stored;
            if (!m_Data.TryGetValue(key, out stored))
            {
                return defaultValue;
            }
            Type type = typeof(T);
            try
            {
                if (type == typeof(DateTime))
                {
                    // RoundtripKind reads the "o" text that SetValue writes, so a saved DateTime
                    // comes back with its Kind intact.
                    return (T)(object)DateTime.Parse(stored, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
                }
                // For example, a stored "3.5" read as float gives 3.5 whatever the machine
                // culture; "abc" read as int throws FormatException and returns defaultValue.
                return (T)Convert.ChangeType(stored, type, CultureInfo.InvariantCulture);
            }
            catch (FormatException)
            {
                return defaultValue;
            }
            catch (OverflowException)
            {
                return defaultValue;
            }
        }

        public void SetValue<T>(string key, T value)
        {
            object boxed = value;
            string stored;
            if (boxed is DateTime)
            {
                // The round-trip format keeps fractional seconds and the Kind, which GetValue
                // needs to rebuild the same instant.
                stored = ((DateTime)boxed).ToString("o", CultureInfo.InvariantCulture);
            }
            else
            {
                stored = Convert.ToString(boxed, CultureInfo.InvariantCulture);
            }
            m_Data[key] = stored;
            // An object that was never given a state only records the value; nothing is marked
            // dirty or flushed.
            if (m_State != null)
            {
                m_State.isDirty = true;
                if (m_State.autoUpdate)
                {
                    // With auto update on, every set writes the whole saved object through the
                    // shared callback.
                    m_State.Flush();
                }
            }
        }

        /// <summary>
        /// Returns the child object under key, creating it (sharing this object's state) when
        /// missing.
        /// </summary>
        public PersistentData GetPeristentDataValue(string key)
        {
            PersistentData child;
            if (!m_DataObjects.TryGetValue(key, out child))
            {
                // Creating a missing child does not mark the state dirty; only SetValue does.
                child = new PersistentData();
                child.PassdownPeristentState(m_State);
                m_DataObjects[key] = child;
            }
            return child;
        }

        public void ChangeAutoUpdate(bool autoUpdate)
        {
            // Without a state the setting is dropped; because the state is shared, the change
            // applies to the whole tree.
            if (m_State != null)
            {
                m_State.autoUpdate = autoUpdate;
            }
        }

        public void PassdownPeristentState(PersistentDataState state)
        {
            m_State = state;
            foreach (PersistentData child in m_DataObjects.Values)
            {
                child.PassdownPeristentState(state);
            }
        }
    }
}
