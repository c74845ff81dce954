/*
 * A prestige menu that shows prestige points, pulses the prestige button under a
 * points-versus-fans test, and rebuilds two perk lists from data passed in. SetPurchasedPerks
 * fills the scroll content with owned perks and SetPerksForSale fills the purchase popup; each
 * destroys the previous items first. The enable setters later index these lists in the same order
 * as that data. The Show and Hide methods toggle the menu and open or close its confirm, purchase
 * and sacrifice popups.
 */
using System;
using System.Collections.Generic;
using Data;
using GameClient.Localization.UI;
using HfxLocalization.UI;
using UnityEngine;
using UnityEngine.UI;
using Application = UnityEngine.Application;

namespace UI.Views
{
	public class PrestigeMenuView : MonoBehaviour
	{
		public struct ViewData
		{
			public string mobSize;
			public string rewindDescription;
			public string equippedPartsText;
		}

		public Button closeButton;
		public Animator prestigeButtonAnimator;
		public LocalizedText prestigePointsText;
		public Button prestigeBtn;
		public LocalizedText prestigeDescriptionText;
		public Button purchasePerksButton;
		public RectTransform scrollContent;
		public LocalizedText rewindInstructionText;
		[Multiline] public string rewindInstructionString;

		public UpgradePerkItemView upgradePerkItemPrefab;
		public PurchasePerkItemView purchasePerkItemPrefab;

		public ConfirmPrestigePopupView confirmPopup;
		public PurchasePartPopupView purchasePopup;
		public ConfirmFanSacrificeView confirmFanSacrifice;
		/// <summary>
		/// The Set methods rebuild these lists, and positions match the order of the data lists
		/// last passed in.
		/// </summary>
		[NonSerialized] public List<UpgradePerkItemView> purchasedPerks = new List<UpgradePerkItemView>();
		[NonSerialized] public List<PurchasePerkItemView> perksForSale = new List<PurchasePerkItemView>();

		public PrestigeMomentView momentView;

		public LocalizedText upgradeDamageText;

		public void SetPrestigePoints(int prestigePoints, int potentialFans, float prestigeWeight, int minPoints)
		{
			prestigePointsText.SetTemplateText(prestigePoints.ToString());
			purchasePopup.prestigePointText.SetTemplateText(prestigePoints.ToString());
			// The button pulses when the weighted points stay below the potential fans and at
			// least minPoints are held. With 10 points, weight 1.5, 20 fans and a minimum of 5, 15
			// < 20, so it pulses. With 4 points it un-pulses.
			if (prestigePoints * prestigeWeight < potentialFans && prestigePoints >= minPoints)
			{
				// The opposite trigger is reset first, so a pending one left over from an earlier
				// call cannot fire afterwards.
				prestigeButtonAnimator.ResetTrigger("UnPulse");
				prestigeButtonAnimator.SetTrigger("Pulse");
			}
			else
			{
				prestigeButtonAnimator.ResetTrigger("Pulse");
				prestigeButtonAnimator.SetTrigger("UnPulse");
			}
		}

		public void setUpgradeDamage(string upgradeDamage)
		{
			// Wraps the value after a fixed template token, so "2.5" becomes "($[463] x2.5)".
			upgradeDamageText.SetTemplateText("($[463] x" + upgradeDamage + ")");
		}

		public void Init(float min, float max)
		{
			bool noData = false;
			if (null == prestigePointsText)
			{
				noData = true;
			}
			if (null == prestigeBtn)
			{
				noData = true;
			}
			if (null == prestigeDescriptionText)
			{
				noData = true;
			}
			if (null == purchasedPerks)
			{
				noData = true;
			}
			if (null == scrollContent)
			{
				noData = true;
			}
			if (null == confirmPopup)
			{
				noData = true;
			}

			if (noData)
			{
				return;
			}
		}

		public void ShowView()
		{
			gameObject.SetActive(true);
		}

		public void HideView()
		{
			gameObject.SetActive(false);
		}

		public void ShowConfirmPopup()
		{
			confirmPopup.OpenPopup();
		}

		public void HideConfirmPopup()
		{
			confirmPopup.ClosePopup();
		}

		public void ShowPurchaseScreen()
		{
			purchasePopup.OpenPopup();
		}

		public void HidePurchaseScreen()
		{
			purchasePopup.ClosePopup();
		}

		public void ShowFanSacrificePopup()
		{
			confirmFanSacrifice.OpenPopup();
		}

		public void HideFanSacrificePopup()
		{
			confirmFanSacrifice.ClosePopup();
		}

		public void SetNumberOfFans(int fans, double bonus)
		{
			// The expanded template receives fans as argument 0 and bonus as argument 1.
			rewindInstructionText.SetTemplateText(string.Format(TextLocalizationHelper.ExpandLocPlaceholders(rewindInstructionString), fans, bonus));
		}

		/// <summary>
		/// data, levels and costs are read by the same index, so levels and costs need at least
		/// data.Count entries.
		/// </summary>
		public void SetPurchasedPerks(List<PerkData> data, List<int> levels, List<int> costs)
		{
			foreach (UpgradePerkItemView old in purchasedPerks)
			{
				// Listeners are removed before Destroy, which only takes effect at the end of the
				// frame.
				old.levelUpBtn.onClick.RemoveAllListeners();
				Destroy(old.gameObject);
			}
			purchasedPerks.Clear();

			for (int i = 0; i < data.Count; i++)
			{
				UpgradePerkItemView itemView = Instantiate(upgradePerkItemPrefab);
				// Passing false keeps the prefab's local layout values instead of its world
				// position, and the scale is then reset to one.
				itemView.transform.SetParent(scrollContent, false);
				itemView.transform.localScale = Vector3.one;
				itemView.itemNameText.SetTemplateText(data[i].m_PerkName);
				// At max level a fixed template string replaces the level number.
				itemView.itemLevelText.SetTemplateText(levels[i] != data[i].m_MaxLevel ? levels[i].ToString() : "$[456]");
				itemView.levelUpCostText.SetTemplateText(costs[i].ToString());
				itemView.damageText.SetTemplateText(data[i].GetDamageString(levels[i]));
				itemView.infoText.SetTemplateText(data[i].GetInfoString(levels[i]));
				// The level-up button hides only when a nonzero max level is reached; a max level
				// of 0 keeps it visible at every level.
				itemView.levelUpBtn.gameObject.SetActive(data[i].m_MaxLevel != 0 && levels[i] == data[i].m_MaxLevel ? false : true);
				purchasedPerks.Add(itemView);
			}
		}

		public void SetPerksForSale(List<PerkData> perks, List<int> costs)
		{
			foreach (PurchasePerkItemView old in perksForSale)
			{
				old.purchaseButton.onClick.RemoveAllListeners();
				Destroy(old.gameObject);
			}
			perksForSale.Clear();

			// More than four perks only logs a warning, and all of them are still built.
			if (perks.Count > 4)
			{
				Debug.LogWarning("Only four perks should be for sale at any time.");
			}

			for (int i = 0; i < perks.Count; i++)
			{
				PurchasePerkItemView itemView = Instantiate(purchasePerkItemPrefab);
				itemView.transform.SetParent(purchasePopup.upgradeContainer.transform, false);
				itemView.transform.localScale = Vector3.one;
				itemView.gameObject.SetActive(i < perks.Count);
				itemView.itemNameText.SetTemplateText(perks[i].m_PerkName);
				itemView.purchaseCostText.SetTemplateText(costs[i].ToString());
				// Items for sale show their damage and info at level 1.
				itemView.damageText.SetTemplateText(perks[i].GetDamageString(1));
				itemView.infoText.SetTemplateText(perks[i].GetInfoString(1));
				perksForSale.Add(itemView);
			}
		}

		/// <summary>
		/// index follows the order of the data passed to SetPurchasedPerks.
		/// </summary>
		public void SetPurchasedEnabled(int index, bool canAfford)
		{
			purchasedPerks[index].SetEnabled(canAfford);
		}

		public void SetSellingEnabled(int index, bool canAfford)
		{
			perksForSale[index].SetEnabled(canAfford);
		}

		public void SetShowTicket(bool show)
		{
			// Toggles the whole GameObject that carries the prestige button animator.
			prestigeButtonAnimator.gameObject.SetActive(show);
		}
	}
}
