/*
 * Shows the running tournament's leaderboard rows and a localised status line giving the remaining
 * time. ClearItems destroys the rows made by AddNewItemView so the list can be refilled.
 */
using GameClient.Localization.UI;
using HfxLocalization.UI;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace UI.Views
{
    public class TournamentStatusPopupView : PopupBaseView
    {
        public string statusLocString;
        public LocalizedText statusText;

        public TournamentStatusItemView itemViewPrefab;
        public RectTransform scrollContentRoot;

        private List<TournamentStatusItemView> itemViews = new List<TournamentStatusItemView>();

        public void ClearItems()
        {
            itemViews.ForEach(x => Destroy(x.gameObject));
            itemViews.Clear();
        }

        public void SetTimeRemaining(TimeSpan timeRemaining)
        {
            // The status template is expanded, and then the formatted time fills its {0} slot.
            string locString = TextLocalizationHelper.ExpandLocPlaceholders(statusLocString);
            // Only the Hours, Minutes and Seconds components are used, so whole days are not
            // shown. For example, 1 day 2:03:04 displays as "02:03:04".
            string formatted = string.Format("{0:D2}:{1:D2}:{2:D2}", timeRemaining.Hours, timeRemaining.Minutes, timeRemaining.Seconds);
            statusText.SetTemplateText(string.Format(locString, formatted));
        }

        public void AddNewItemView(int rank, string name, string level, bool isPlayer, int levelChange)
        {
            TournamentStatusItemView newView = GameObject.Instantiate<TournamentStatusItemView>(itemViewPrefab);

            newView.transform.SetParent(scrollContentRoot, false);

            newView.SetItem(rank, name, level, isPlayer, levelChange);
            itemViews.Add(newView);
        }


    }
}
