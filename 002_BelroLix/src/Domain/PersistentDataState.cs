using System;

namespace BelroLix.Domain
{
    /// <summary>
    /// Shared by a saved object and its children: holds the callback that writes the object out,
    /// whether changes are written at once, and whether there is anything unwritten.
    /// </summary>
    public class PersistentDataState
    {
        public delegate void FlushDelegate();

        private FlushDelegate m_Flusher;

        public PersistentDataState(FlushDelegate flusher, bool autoUpdate)
        {
            m_Flusher = flusher;
            this.autoUpdate = autoUpdate;
        }

        internal bool autoUpdate { get; set; }

        internal bool isDirty { get; set; }

        /// <summary>
        /// Writes the owning object out if it changed since the last write.
        /// </summary>
        public void Flush()
        {
            if (!isDirty)
            {
                return;
            }
            // Cleared first, so a value set while writing is written by the next flush.
            isDirty = false;
            if (m_Flusher != null)
            {
                m_Flusher();
            }
        }
    }
}
