/*
 * Creates, updates and destroys ability timer widgets under a scroll area. Callers get an integer
 * key from AddNewTimer and use it in later calls.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace UI.Views {
    public class ActiveAbilityMasterView : MonoBehaviour {

        [SerializeField]
        private ActiveAbilityTimerView m_TimerPrefab = null;

        [SerializeField]
        private RectTransform m_ScrollContent = null;

        private Dictionary<int, ActiveAbilityTimerView> m_Timers = new Dictionary<int, ActiveAbilityTimerView>();

        public int AddNewTimer(Sprite icon) {
            ActiveAbilityTimerView timer = Instantiate(m_TimerPrefab);
            timer.SetImage(icon);
            timer.transform.SetParent(m_ScrollContent);
            timer.transform.localScale = Vector3.one;
            // The key is the new widget's hash code, and a key already in the map is overwritten.
            int key = timer.GetHashCode();
            m_Timers[key] = timer;
            return key;
        }

        public void UpdateTimer(int viewKey, string timer) {
            // The dictionary indexer throws for a key that is not present, as it does in
            // RemoveTimer.
            m_Timers[viewKey].SetTimer(timer);
        }

        public void RemoveTimer(int viewKey) {
            Destroy(m_Timers[viewKey].gameObject);
            m_Timers.Remove(viewKey);
        }
    }
}
