/*
 * Drives tutorial guidance over the main UI: a pointer that follows a chosen button, a
 * start-tapping hint, tutorial popups and the rate-game popup. DisplayPointer picks the target
 * GameObject, which is usually the button inside a menu if that menu is open and otherwise the
 * menu's entry button. Update then moves the pointer onto it every frame until HidePointer clears
 * it. ShowTutorialPopup and ShowRateGamePopup hand back click events so the caller attaches what
 * happens next. SetIdleGoldAmount must come before the idle gold popup, since that popup's text
 * reads the stored amount.
 */
using GameClient.Localization.UI;
using UnityEngine;
using UnityEngine.UI;

namespace UI.Views
{
	public class OnboardingView : MonoBehaviour
	{
		public GameObject pointerObj;
		public TutorialPopupDialogView tutorialPopupView;
		public float popupButtonDelay;

		public string consumablesPopupHeading;
		public string consumablesPopupText;
		public string maxInventoryPopupHeading;
		public string maxInventoryPopupText;
		public string stageUpgradePopupHeading;
		public string stageUpgradePopupText;
		public string failBossPopupHeading;
		public string failBossPopupText;
		public string sidekicksPopupHeading;
		public string sidekicksPopupText;
		public string idleGoldPopupHeading;
		public string idleGoldPopupText;

		public LocalizedText startTappingObject;
		public string startTappingText;
		
		public MenuButtonsView menuButtonsView;
		public HeroMenuView heroMenuView;
		public SidekickMenuView sidekickMenuView;
		public PrestigeMenuView rewindMenuView;
		public ShopMenuView shopMenuView;
		public OptionsMenuView optionsMenuView;
		public StatsScreenView statScreenView;
		public AchievementScreenView achievementScreenView;
		public QuickBuyMainHeroView quickBuyHeroView;
		public QuickBuySidekickView quickBuySidekickView;
		public Button fightBossButton;
		public RateGamePopupView rateGamePopup;
		public GameObject bonusMultiplierButton;

		private GameObject m_PointerTarget;
		public ConfirmPrestigePopupView confirmPrestigePopupView;
		public ConfirmFanSacrificeView confirmFanSacrificePopupView;
		/// <summary>
		/// DisplayPointer sets this. It flips the pointer vertically and makes Update aim at the
		/// target's bottom edge instead of its top.
		/// </summary>
		private bool m_IsInverted;
		private double m_IdleGoldAwarded;

		/// <summary>
		/// A shared buffer for GetWorldCorners, so Update allocates nothing per frame; it keeps the
		/// last corners between calls.
		/// </summary>
		static Vector3[] s_FourCorners = new Vector3[4];

		/// <summary>
		/// This is true when any of six menus is active: hero, sidekick, rewind, shop, options or
		/// achievements. It hides the pointer for quick-buy and bonus targets while such a menu is
		/// up.
		/// </summary>
		public bool anyMenuOpen
		{
			get
			{
				return heroMenuView.gameObject.activeSelf ||
				       sidekickMenuView.gameObject.activeSelf ||
				       rewindMenuView.gameObject.activeSelf ||
				       shopMenuView.gameObject.activeSelf ||
              optionsMenuView.gameObject.activeSelf ||
				       achievementScreenView.gameObject.activeSelf; 
			}
		}

		public void DisplayPointer(EOnboardingHighlightTarget target, bool invert = false)
		{
			// The pointer is shown first, and the quick-buy, bonus and default branches may hide
			// it again in the same call.
			pointerObj.gameObject.SetActive(true);
			m_IsInverted = invert;
			// A Y scale of -1 mirrors the pointer when it is inverted.
			pointerObj.transform.localScale = new Vector3(1f, m_IsInverted ? -1 : 1, 1f);
			switch (target)
			{
				case EOnboardingHighlightTarget.HeroUpgrade:
					// Points at the upgrade button if the hero menu is already open, and otherwise
					// at the hero entry in the menu bar.
					m_PointerTarget = heroMenuView.gameObject.activeSelf
					                ? heroMenuView.upgradeButton.gameObject
						              : menuButtonsView.GetButtonGameObject(EMenuIndex.Hero);
					break;
				case EOnboardingHighlightTarget.HeroQuickbuy:
					if (anyMenuOpen)
					{
						HidePointer();
					}
					else
					{
						m_PointerTarget = quickBuyHeroView.gameObject;
					}
					break;
				case EOnboardingHighlightTarget.SidekickUpgrade:
					// When the sidekick menu is open, the first sidekick's level-up button is
					// used, so sidekickViewList must have at least one entry.
					m_PointerTarget = sidekickMenuView.gameObject.activeSelf
										? sidekickMenuView.sidekickViewList[0].lvlUpBtn.gameObject
										: menuButtonsView.GetButtonGameObject(EMenuIndex.Sidekick);
					break;
				case EOnboardingHighlightTarget.SidekickQuickbuy:
					if (anyMenuOpen)
					{
						HidePointer();
				  }
					else
				  {
						m_PointerTarget = quickBuySidekickView.gameObject;
					}
					break;
				case EOnboardingHighlightTarget.HeroAbility:
					// When the hero menu is open, the first skill's upgrade button is used, so
					// heroSkillItemList must not be empty.
					m_PointerTarget = heroMenuView.gameObject.activeSelf
									? heroMenuView.heroSkillItemList[0].upgradeButton.gameObject
									: menuButtonsView.GetButtonGameObject(EMenuIndex.Hero);
					break;
				case EOnboardingHighlightTarget.EncoreButton:
					m_PointerTarget = rewindMenuView.gameObject.activeSelf
									? rewindMenuView.prestigeBtn.gameObject
									: menuButtonsView.GetButtonGameObject(EMenuIndex.Rewind);
					break;
				case EOnboardingHighlightTarget.FightButton:
					m_PointerTarget = fightBossButton.gameObject;
					break;
				case EOnboardingHighlightTarget.BonusMultiplierButton:
					if (anyMenuOpen)
					{
						HidePointer();
					}
					else
					{
						m_PointerTarget = bonusMultiplierButton.gameObject;
					}
					break;

        // Picks the target in three steps. While the rewind menu is closed it points at the rewind
        // entry. Once that menu is open it points at the perk purchase button. Once the purchase
        // popup shows it points at the first perk for sale, which needs perksForSale to be
        // non-empty.
        case EOnboardingHighlightTarget.StageUpgrade:
          if (!rewindMenuView.gameObject.activeSelf)
          {
            m_PointerTarget = menuButtonsView.GetButtonGameObject(EMenuIndex.Rewind);
          }
          else
          {
            m_PointerTarget = rewindMenuView.purchasePopup.gameObject.activeSelf
              ? rewindMenuView.perksForSale[0].purchaseButton.gameObject
              : rewindMenuView.purchasePerksButton.gameObject;
          }
          break;

        default:
					// Targets with no case here hide the pointer entirely.
					m_PointerTarget = null;
					pointerObj.gameObject.SetActive(false);
					break;
			}
		}

		public void HidePointer()
		{
			m_PointerTarget = null;
			pointerObj.gameObject.SetActive(false);
		}

		public void ShowStartTapping()
		{
			startTappingObject.SetTemplateText(startTappingText);
			startTappingObject.gameObject.SetActive(true);
		}

		public void HideStartTapping()
		{
			startTappingObject.gameObject.SetActive(false);
		}

		void Update()
		{
			// Runs every frame so the pointer keeps up with targets that move or animate.
			if (null != m_PointerTarget)
			{
				RectTransform rectTransform = m_PointerTarget.GetComponent<RectTransform>();
				if (rectTransform != null)
				{
					rectTransform.GetWorldCorners(s_FourCorners);
					// For the top edge the search starts at 0, so Max never returns less than 0.
					// For the bottom edge it starts at MaxValue, so Min picks the lowest corner.
					// With corners at Y 50 and 150, the normal pointer goes to 150 and an inverted
					// one to 50.
					float edgeY = !m_IsInverted ? 0f : float.MaxValue;
					float sumX = 0f;
					for (int i = 0; i < s_FourCorners.Length; ++i)
					{
						// The result is the horizontal centre at that edge. Corners at X 100, 100,
						// 300, 300 give 200.
						edgeY = m_IsInverted ? Mathf.Min(edgeY, s_FourCorners[i].y) : Mathf.Max(edgeY, s_FourCorners[i].y);
						sumX += s_FourCorners[i].x;
					}
					pointerObj.transform.position = new Vector3(sumX / s_FourCorners.Length, edgeY);
				}
				else
				{
					// Targets without a RectTransform fall back to their transform position.
					pointerObj.transform.position = m_PointerTarget.transform.position;
				}
			}
		}

		/// <summary>
		/// The stored amount is read only by the idle gold popup text.
		/// </summary>
		public void SetIdleGoldAmount(double goldAwarded)
		{
			m_IdleGoldAwarded = goldAwarded;
		}

		/// <summary>
		/// Returns the continue button's click event for the caller to subscribe to. For a popup
		/// with no case here it shows nothing and returns null.
		/// </summary>
		public Button.ButtonClickedEvent ShowTutorialPopup(EOnboardingPopup popup)
		{
			switch (popup)
			{
				case EOnboardingPopup.FailBoss:
					tutorialPopupView.ShowTutorialPopup(failBossPopupHeading, failBossPopupText);
					break;
				case EOnboardingPopup.FirstEncore:
					tutorialPopupView.ShowTutorialPopup(stageUpgradePopupHeading, stageUpgradePopupText);
					break;
				case EOnboardingPopup.Consumables:
					tutorialPopupView.ShowTutorialPopup(consumablesPopupHeading, consumablesPopupText);
					break;
				case EOnboardingPopup.MaxInventory:
					tutorialPopupView.ShowTutorialPopup(maxInventoryPopupHeading, maxInventoryPopupText);
					break;
				case EOnboardingPopup.Sidekicks:
					tutorialPopupView.ShowTutorialPopup(sidekicksPopupHeading, sidekicksPopupText);
					break;
				case EOnboardingPopup.IdleGold:
					// The localized template is expanded first, then string.Format fills argument
					// 0 with the stored idle gold as a formatted number string.
					tutorialPopupView.ShowTutorialPopup(idleGoldPopupHeading, string.Format(HfxLocalization.UI.TextLocalizationHelper.ExpandLocPlaceholders(idleGoldPopupText), NumberStringGenerator.GetString(m_IdleGoldAwarded)));
					break;
				default:
					return null;
			}
			return tutorialPopupView.continueButton.onClick;
		}

		/// <summary>
		/// Opens the popup and exposes its confirm and decline events through out parameters, so
		/// the caller can react to either answer.
		/// </summary>
		public void ShowRateGamePopup(out Button.ButtonClickedEvent confirmClickEvent, out Button.ButtonClickedEvent declineClickEvent)
		{
			rateGamePopup.OpenPopup();
			confirmClickEvent = rateGamePopup.confirmClickEvent;
			declineClickEvent = rateGamePopup.declineClickEvent;
		}

		public void HideRateGamePopup()
		{
			rateGamePopup.ClosePopup();
		}

		public void HidePopup()
		{
			tutorialPopupView.ClosePopup();
		}
	}
}
