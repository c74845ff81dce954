/*
 * Fills the end-of-tournament popup with the prize tier earned and a ranked list of participant
 * rows. ClearItems destroys every row that AddNewItemView created, so the list can be rebuilt for
 * a new result.
 */
using GameClient.Localization.UI;
using HfxLocalization.UI;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace UI.Views
{
    public class TournamentFinishPopup : PopupBaseView
    {
        public Button claimButton;
        public RectTransform scrollContentRoot;
        public LocalizedText tierText;
        public LocalizedText tierSubtext;

        public GameObject amountGameObjectRoot;
        public Text amountText;
        public Image prizeIcon;

        public string tierLocString;

        public TournamentStatusItemView itemPrefab;

        private List<TournamentStatusItemView> itemViews = new List<TournamentStatusItemView>();

        public void ClearItems()
        {
            itemViews.ForEach(x => Destroy(x.gameObject));
            itemViews.Clear();
        }

        public void SetPrize(Data.TournamentData.TournamentPrize prize, int threshold)
        {
            tierText.SetTemplateText(prize.tierDescription);
            // The tier substring is expanded first, and then threshold fills its {0} slot.
            tierSubtext.SetTemplateText(string.Format(TextLocalizationHelper.ExpandLocPlaceholders(prize.tierSubstring), threshold));
            prizeIcon.sprite = prize.prize.icon;
            // The amount row is shown only for HardCurrency rewards, although the amount text is
            // written in every case.
            amountGameObjectRoot.gameObject.SetActive(prize.prize.rewardType == Data.EEventRewardType.HardCurrency);
            amountText.text = prize.prize.rewardAmount.ToString();
        }

        public void AddNewItemView(int rank, string name, string level, bool isPlayer, int levelChange)
        {
            TournamentStatusItemView newView = GameObject.Instantiate<TournamentStatusItemView>(itemPrefab);

            // Passing false keeps the prefab's local layout relative to the scroll content instead
            // of its world position.
            newView.transform.SetParent(scrollContentRoot, false);

            newView.SetItem(rank, name, level, isPlayer, levelChange);
            itemViews.Add(newView);
        }
    }
}
