/*
 * Fills the tournament intro popup with three prize tiers. Each tier gets an icon, a title, and a
 * subtitle built from that tier's substring template, and each tier's amount row appears only for
 * hard-currency rewards. The thresholds are treated as cumulative: the first tier's subtitle shows
 * its threshold as it is, and each later tier shows the gap above the tier before it.
 */
using GameClient.Localization.UI;
using HfxLocalization.UI;
using UnityEngine;
using UnityEngine.UI;

namespace UI.Views
{
    public class TournamentStartPopup : PopupBaseView
    {
        public Image firstPrizeIcon;
        public Image secondPrizeIcon;
        public Image thirdPrizeIcon;
        public LocalizedText firstPrizeText;
        public LocalizedText firstPrizeSubtext;
        public LocalizedText secondPrizeText;
        public LocalizedText secondPrizeSubtext;
        public LocalizedText thirdPrizeText;
        public LocalizedText thirdPrizeSubtext;

        public GameObject firstPrizeAmountGameObjectRoot;
        public Text firstPrizeAmount;
        public GameObject secondPrizeAmountGameObjectRoot;
        public Text secondPrizeAmount;
        public GameObject thirdPrizeAmountGameObjectRoot;
        public Text thirdPrizeAmount;

        public Button confirmButton;

        public void SetPrizes(Data.TournamentData.TournamentPrize firstPrize,
                              Data.TournamentData.TournamentPrize secondPrize, 
                              Data.TournamentData.TournamentPrize thirdPrize)
        {
            // The first tier's amount, visibility and icon are set up front. The other tiers get
            // theirs after the subtitles are built.
            firstPrizeAmount.text = firstPrize.prize.rewardAmount.ToString();
            firstPrizeAmountGameObjectRoot.SetActive(firstPrize.prize.rewardType == Data.EEventRewardType.HardCurrency);
            firstPrizeIcon.sprite = firstPrize.prize.icon;
            firstPrizeText.SetTemplateText(firstPrize.tierDescription);

            secondPrizeText.SetTemplateText(secondPrize.tierDescription);
            thirdPrizeText.SetTemplateText(thirdPrize.tierDescription);

            // Each substring is expanded first, and then the number fills its {0} slot.
            string locString = TextLocalizationHelper.ExpandLocPlaceholders(firstPrize.tierSubstring);
            string firstPrizeSubDescription = string.Format(locString, firstPrize.threshold);
            firstPrizeSubtext.SetTemplateText(firstPrizeSubDescription);

            locString = TextLocalizationHelper.ExpandLocPlaceholders(secondPrize.tierSubstring);
            // For example, thresholds of 10, 25 and 45 produce subtitles showing 10, 15 and 20.
            string secondPrizeSubDescription = string.Format(locString, secondPrize.threshold - firstPrize.threshold);
            secondPrizeSubtext.SetTemplateText(secondPrizeSubDescription);

            locString = TextLocalizationHelper.ExpandLocPlaceholders(thirdPrize.tierSubstring);
            string thirdPrizeSubDescription = string.Format(locString, thirdPrize.threshold - secondPrize.threshold);
            thirdPrizeSubtext.SetTemplateText(thirdPrizeSubDescription);

            secondPrizeAmount.text = secondPrize.prize.rewardAmount.ToString();
            secondPrizeAmountGameObjectRoot.gameObject.SetActive(secondPrize.prize.rewardType == Data.EEventRewardType.HardCurrency);
            secondPrizeIcon.sprite = secondPrize.prize.icon;

            thirdPrizeAmount.text = thirdPrize.prize.rewardAmount.ToString();
            thirdPrizeAmountGameObjectRoot.SetActive(thirdPrize.prize.rewardType == Data.EEventRewardType.HardCurrency);
            thirdPrizeIcon.sprite = thirdPrize.prize.icon;
        }
    }
}
