/*
 * Daily dungeon popup that switches between a start screen with confirm and cancel buttons and a
 * claim screen with a claim button. SetupPopup fills the header, owned, come-back and days-to-go
 * texts from placeholder templates, naming the last enemy in the dungeon data. It then marks each
 * day's reward view as completed, current or upcoming by comparing its index with rewardNumber.
 */
using UnityEngine;
using System.Collections.Generic;
using GameClient.Localization.UI;
using UI.Style;
using HfxLocalization.UI;
using UnityEngine.UI;

namespace UI.Views
{
	public class DailyDungeonStartPopup : PopupBaseView
	{
		[System.Serializable]
		public class DailyRewardView
		{
			public GameObject activeGameObjectRoot;
			public GameObject completedGameObjectRoot;
			public GameObject currentGameObjectRoot;
			public GameObject amountGameObjectRoot;
			public Image rewardIcon;
			public LocalizedText dayText;
			public LocalizedText currentDayText;
			public Text amountText;
			public void SetCompleted(bool completed)
			{
				activeGameObjectRoot.SetActive(!completed);
				completedGameObjectRoot.SetActive(completed);
			}

			public void SetCurrent(bool isCurrent, string dayString, double amount, Sprite icon)
			{
				// A current or upcoming day is never shown as completed, so the active root is
				// turned back on here.
				SetCompleted(false);
				currentGameObjectRoot.SetActive(isCurrent);
				dayText.SetTemplateText(dayString);
				currentDayText.SetTemplateText(dayString);
				// The amount label is shown only above 1, though its text is updated either way.
				amountGameObjectRoot.SetActive(amount > 1);
				amountText.text = amount.ToString();
				rewardIcon.sprite = icon;
			}
		}

		public GameObject startGameObjectRoot;
		public GameObject claimGameObjectRoot;

		public Button confirmButton;
		public Button cancelButton;
		public Button claimButton;

		public List<DailyRewardView> rewardViews;

		public LocalizedText headerText;
		public LocalizedText comeBackText;
		public LocalizedText ownedText;
		public LocalizedText daysToGoText;

		/// <summary>
		/// Placeholder keys are expanded by TextLocalizationHelper before formatting; both headers
		/// default to the same key.
		/// </summary>
		public string maleHeaderLocString = "$[947]";   
		public string femaleHeaderLocString = "$[947]";
		public string comeBackLocString = "$[949]";
		public string dayLocString = "$[950]";
		public string ownedLocString = "$[1024]";
		public string daysToGoLocString = "$[1026]";

		public void ShowClaimScreen()
		{
			claimGameObjectRoot.gameObject.SetActive(true);
			startGameObjectRoot.gameObject.SetActive(false);

			confirmButton.gameObject.SetActive(false);
			cancelButton.gameObject.SetActive(false);
			claimButton.gameObject.SetActive(true);
		}

		public void ShowStartScreen()
		{
			claimGameObjectRoot.gameObject.SetActive(false);
			startGameObjectRoot.gameObject.SetActive(true);

			confirmButton.gameObject.SetActive(true);
			cancelButton.gameObject.SetActive(true);
			claimButton.gameObject.SetActive(false);
		}
		public void SetupPopup(Data.DailyDungeonData dungeonData, List<Data.EventReward> rewardDataList, int rewardNumber, int hoursOrDaysRemaining)
		{
			string headerString = dungeonData.isMale ? maleHeaderLocString : femaleHeaderLocString;
			// Uses the first name entry of the last enemy in the list; an empty enemy list or name
			// list throws.
			string enemyName = dungeonData.enemyDataList[dungeonData.enemyDataList.Count-1].nameAndEraList[0].enemyName;

			string expandedString = TextLocalizationHelper.ExpandLocPlaceholders(headerString);
			headerText.SetTemplateText(string.Format(expandedString, enemyName));

			expandedString = TextLocalizationHelper.ExpandLocPlaceholders(ownedLocString);
			ownedText.SetTemplateText(string.Format(expandedString, enemyName));

			expandedString = TextLocalizationHelper.ExpandLocPlaceholders(comeBackLocString);
			comeBackText.SetTemplateText(string.Format(expandedString, hoursOrDaysRemaining.ToString()));

			expandedString = TextLocalizationHelper.ExpandLocPlaceholders(daysToGoLocString);
			daysToGoText.SetTemplateText(string.Format(expandedString, hoursOrDaysRemaining.ToString()));

			// rewardDataList needs at least as many entries as rewardViews. With rewardNumber 2,
			// indices 0 and 1 show completed, index 2 is current, and later ones are upcoming.
			for(int i = 0; i < rewardViews.Count; i++)
			{
				DailyRewardView rewardView = rewardViews[i];
				Data.EventReward reward = rewardDataList[i];
				// Days are numbered from 1, so index 0 formats as day 1.
				string dayString = string.Format(TextLocalizationHelper.ExpandLocPlaceholders(dayLocString), i + 1);

				if(i < rewardNumber)
				{
					rewardView.SetCompleted(true);
				}
				else
				{
					// ChapterUnlock and Fans rewards pass 1, which keeps their amount label
					// hidden; other types pass rewardAmount.
					rewardView.SetCurrent(i == rewardNumber, dayString, reward.rewardType != Data.EEventRewardType.ChapterUnlock && reward.rewardType != Data.EEventRewardType.Fans ?
						reward.rewardAmount : 1, reward.icon);
				}
			}
		}
	}
}
