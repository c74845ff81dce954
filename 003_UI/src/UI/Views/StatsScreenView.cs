/*
 * Builds the rows of a stats popup by creating one copy of the row prefab per AddItem call under
 * the scroll content. Rows are kept in the order they were added, so ChangeValue addresses one by
 * that zero-based position.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace UI.Views
{
    public class StatsScreenView : PopupBaseView
    {
        [SerializeField]
        private StatScreenItemView m_ItemViewPrefab;

        [SerializeField]
        private Transform m_ScollContentParentTransform;

        private List<StatScreenItemView> m_ItemViews = new List<StatScreenItemView>();

        public void AddItem(string label, string value)
        {
            StatScreenItemView itemView = GameObject.Instantiate<StatScreenItemView>(m_ItemViewPrefab);
            itemView.SetLabel(label);
            itemView.SetValue(value);
            // SetParent keeps the world transform by default, so the scale is reset to one after
            // parenting.
            itemView.transform.SetParent(m_ScollContentParentTransform);
            itemView.transform.localScale = Vector3.one;

            m_ItemViews.Add(itemView);
        }

        public void ChangeValue(int index, string value)
        {
            // The index counts AddItem calls from zero. An index past the last row added throws.
            m_ItemViews[index].SetValue(value);
        }
    }
}
