using System.Collections.Generic;

namespace HfxLocalization
{
    /// <summary>
    /// The id to text table that placeholders are expanded from. Items given to AddItems are held
    /// back until FinishAdding, which publishes them; a later item replaces an earlier one with the
    /// same id.
    /// </summary>
    public class StringTable
    {
        private readonly Dictionary<int, string> m_Strings = new Dictionary<int, string>();
        private readonly List<KeyValuePair<int, string>> m_Pending = new List<KeyValuePair<int, string>>();

        public void Clear()
        {
            m_Strings.Clear();
            m_Pending.Clear();
        }

        public void AddItems(List<KeyValuePair<int, string>> items)
        {
            m_Pending.AddRange(items);
        }

        public void FinishAdding()
        {
            foreach (KeyValuePair<int, string> item in m_Pending)
            {
                m_Strings[item.Key] = item.Value;
            }
            m_Pending.Clear();
        }

        public bool TryGetString(int id, out string text)
        {
            return m_Strings.TryGetValue(id, out text);
        }
    }
}
