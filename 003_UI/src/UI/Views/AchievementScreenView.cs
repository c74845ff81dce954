/*
 * Builds the achievement popup's scrolling list from a prefab, one row per AddItem call. A row's
 * id is its position in the list, and UpdateItem uses that id to redraw it.
 */
using System.Collections.Generic;
using UI.Controllers;
using UI.Style;
using UnityEngine;

namespace UI.Views {
    public class AchievementScreenView : PopupBaseView {

        [SerializeField]
        private AchievementScreenItemView m_ItemViewPrefab = null;

        [SerializeField]
        private Transform m_ScrollContentParent = null;

        private List<AchievementScreenItemView> m_ItemViewList = new List<AchievementScreenItemView>();

        public void AddItem(AchievementItemViewData data, AchievementScreenController.OnButtonClickedCallback callback) {
            AchievementScreenItemView itemView = Instantiate(m_ItemViewPrefab);
            // The index is the count before adding, so ids run 0, 1, 2 in insertion order.
            itemView.Setup(data, m_ItemViewList.Count, callback);
            itemView.transform.SetParent(m_ScrollContentParent);
            // Scale is reset after parenting so the row keeps the prefab's size under the scroll
            // content.
            itemView.transform.localScale = Vector3.one;
            m_ItemViewList.Add(itemView);
        }

        public void UpdateItem(int id, AchievementItemViewData data) {
            m_ItemViewList[id].UpdateView(data);
        }

    }
}
