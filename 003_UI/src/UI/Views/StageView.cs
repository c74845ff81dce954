/*
 * Groups every child SpriteRenderer, including inactive ones, into numbered stage parts. The
 * number is the two digits that start each GameObject's name, so a whole part can be shown, hidden
 * or flashed at once. Init builds that map and must run before any other method. Parts listed in
 * m_PermanentParts are skipped by HidePart and HideAllParts, but they can still be shown or
 * flashed.
 */
using System.Collections.Generic;
using UnityEngine;

namespace UI.Views
{
    public class StageView : MonoBehaviour
    {
        [SerializeField]
        [Tooltip("Parts that match these numbers cannot be hidden.")]
        private List<int> m_PermanentParts;

        Dictionary<int, List<SpriteRenderer>> m_PartDictionary;

        public void Init()
        {
            m_PartDictionary = new Dictionary<int, List<SpriteRenderer>>();

            List<SpriteRenderer> renderers = new List<SpriteRenderer>();
            gameObject.GetComponentsInChildren<SpriteRenderer>(true, renderers);

            foreach (SpriteRenderer item in renderers)
            {
                // A name such as "03_Tree" goes to part 3. A name shorter than two characters, or
                // one that does not start with two digits, makes Init throw.
                int index = int.Parse(item.name.Substring(0, 2));
                if (!m_PartDictionary.ContainsKey(index))
                {
                    List<SpriteRenderer> newList = new List<SpriteRenderer>();
                    newList.Add(item);
                    m_PartDictionary[index] = newList;
                }
                else
                {
                    m_PartDictionary[index].Add(item);
                }
            }
        }


        public void ShowPart(int index)
        {
            List<SpriteRenderer> sprList;
            // An index with no matching part is ignored without error.
            if (m_PartDictionary.TryGetValue(index, out sprList))
            {
                sprList.ForEach(x => x.gameObject.SetActive(true));
            }
        }


        public void HidePart(int index)
        {
            if (m_PermanentParts.Contains(index))
            {
                return;
            }

            List<SpriteRenderer> sprList;
            if (m_PartDictionary.TryGetValue(index, out sprList))
            {
                sprList.ForEach(x => x.gameObject.SetActive(false));
            }
        }


        public void FlashPart(int index)
        {
            List<SpriteRenderer> sprList;
            if (m_PartDictionary.TryGetValue(index, out sprList))
            {
                // Only renderers that carry a TintFlash component are flashed; the rest of the
                // part is left unchanged.
                TintFlash tFlash = null;
                for (int i = 0; i < sprList.Count; ++i)
                {
                    tFlash = sprList[i].GetComponent<TintFlash>();
                    
                    if (tFlash != null)
                        tFlash.ResetFlash();
                }
            }
        }


        public void HideAllParts()
        {
            // This also walks every part, hiding each one unless its number is in the permanent
            // list.
            foreach (KeyValuePair<int, List<SpriteRenderer>> item in m_PartDictionary)
            {
                if (!m_PermanentParts.Contains(item.Key))
                {
                    item.Value.ForEach(x => x.gameObject.SetActive(false));
                }
            }

        }
    }
}
