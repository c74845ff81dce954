/*
 * Exposes a serialized array of localization resources as a read-only collection, so
 * LocalizationLoader can enumerate it with foreach. Read operations treat a null array as empty,
 * while Add, Clear and Remove always throw NotSupportedException.
 */
using System.Collections.Generic;
using UnityEngine;

namespace GameClient.Localization
{
    public class LocalizationResourceList : ScriptableObject, ICollection<LocalizationResource>
    {
        private const string k_ErrCollectionIsReadOnly = "The Collection is read-only.";

        [SerializeField] private LocalizationResource[] m_LocalizationResources;

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// Yields elements lazily in array order; a null array yields nothing.
        /// </summary>
        public IEnumerator<LocalizationResource> GetEnumerator()
        {
            if (m_LocalizationResources != null)
            {
                for (var i = 0; i < m_LocalizationResources.Length; ++i)
                {
                    yield return m_LocalizationResources[i];
                }
            }
        }

        public void Add(LocalizationResource item)
        {
            throw new System.NotSupportedException(k_ErrCollectionIsReadOnly);
        }

        public void Clear()
        {
            throw new System.NotSupportedException(k_ErrCollectionIsReadOnly);
        }

        public bool Contains(LocalizationResource item)
        {
            // Matching uses the element type's default equality through Array.IndexOf.
            return m_LocalizationResources != null && System.Array.IndexOf(m_LocalizationResources, item) >= 0;
        }

        public void CopyTo(LocalizationResource[] array, int arrayIndex)
        {
            if (m_LocalizationResources != null)
            {
                // Copies the whole array starting at arrayIndex, so the target needs Count free
                // slots from that index; Array.Copy throws otherwise.
                System.Array.Copy(m_LocalizationResources, 0, array, arrayIndex, m_LocalizationResources.Length);
            }
        }

        public int Count
        {
            get { return m_LocalizationResources == null ? 0 : m_LocalizationResources.Length; }
        }

        public bool IsReadOnly
        {
            get { return true; }
        }

        public bool Remove(LocalizationResource item)
        {
            throw new System.NotSupportedException(k_ErrCollectionIsReadOnly);
        }
    }
}
