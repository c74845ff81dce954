/*
 * Turns the labels sent by the onboarding model's outgoingEvent into view actions. These actions
 * show or hide the start-tapping prompt, point at a UI target, hide the pointer, open tutorial or
 * rate-game popups, and open the store page. For popup labels the view returns the button event of
 * the popup it opened, and the controller hands that event to the model through connectPopupButton
 * with a label. That label is how the model is tied to the player's dismiss click. Labels with no
 * case in the switch do nothing here.
 */
using System.Collections.Generic;
using UI.Models;
using UI.Models.OnboardingSequences;
using UI.Views;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace UI.Controllers
{
	public sealed class OnboardingController 
	{
		private OnboardingView m_MainView;
		private DataContainer m_DataContainer;

		public OnboardingController( DataContainer dataContainer, OnboardingView obView )
		{
			m_DataContainer = dataContainer;
			m_MainView = obView;

			m_OnboardingModel.outgoingEvent += HandleOnboardingEvent;

			// These listeners only hide the popups; the label-specific reaction is attached
			// separately through connectPopupButton in HandleOnboardingEvent.
			m_MainView.tutorialPopupView.continueButton.onClick.AddListener( m_MainView.HidePopup );
			m_MainView.rateGamePopup.confirmClickEvent.AddListener( m_MainView.HideRateGamePopup );
			m_MainView.rateGamePopup.declineClickEvent.AddListener( m_MainView.HideRateGamePopup );
		}

		private OnboardingModel m_OnboardingModel { get { return m_DataContainer.onbaordingModel; } }
		private HeroModel m_HeroModel { get { return m_DataContainer.heroModel; } }
		private CurrencyModel m_CurrencyModel { get { return m_DataContainer.currencyModel; } }
		/// <summary>
		/// Reads the first list entry, so the sidekick and skill lists must be non-empty whenever
		/// these accessors are used.
		/// </summary>
		private SidekickModel m_SidekickModel { get { return m_DataContainer.sidekickModelList[0]; } }
		private SkillModel m_SkillModel { get { return m_DataContainer.skillModelList[0]; } }
		private ProgressionModel m_ProgressionModel { get { return m_DataContainer.progressionModel; } }
		private EnemyModel m_EnemyModel { get { return m_DataContainer.enemyModel; } }
		private InventoryModel m_InventoryModel { get { return m_DataContainer.inventoryModel; } }
		private List<PerkModel> m_PerkModelList { get { return m_DataContainer.perkModelList; } }
		private MenuModel m_HeroMenuModel { get { return m_DataContainer.mainHeroMenuModel; } }
		private MenuModel m_SidekickMenuModel { get { return m_DataContainer.sidekickMenuModel; } }
		private MenuModel m_RewindMenuModel { get { return m_DataContainer.rewindMenuModel; } }

		private void OpenStorePage( string storeDomain, string hyplink )
		{
			// The two strings are joined exactly as given, with no separator added.
			Application.OpenURL( storeDomain + hyplink );
		}

		private void HandleOnboardingEvent( EOnboardingSequenceLabel label ) 
		{
			switch( label )
			{
				case EOnboardingSequenceLabel.ShowStartTapping:
				{
					m_MainView.ShowStartTapping();
				}
				break;

				case EOnboardingSequenceLabel.HideStartTapping:
				{
					m_MainView.HideStartTapping();
				}
				break;

				case EOnboardingSequenceLabel.HighlightUpgradeMainHero:
				{
					// The boolean passed to DisplayPointer is fixed for each target, except for
					// the encore button, which passes the view's anyMenuOpen.
					m_MainView.DisplayPointer( EOnboardingHighlightTarget.HeroUpgrade, false );
				}
				break;

				case EOnboardingSequenceLabel.HighlightMainHeroQuickbuy:
				{
					m_MainView.DisplayPointer( EOnboardingHighlightTarget.HeroQuickbuy, true );
				}
				break;

				case EOnboardingSequenceLabel.HighlightFirstSidekick:
				{
					m_MainView.DisplayPointer( EOnboardingHighlightTarget.SidekickUpgrade, false );
				}
				break;

				case EOnboardingSequenceLabel.HighlightSidekickQuickbuy:
				{
					m_MainView.DisplayPointer( EOnboardingHighlightTarget.SidekickQuickbuy, true );
				}
				break;

				case EOnboardingSequenceLabel.HighlightPlayerSkill:
				{
					m_MainView.DisplayPointer( EOnboardingHighlightTarget.HeroAbility, false );
				}
				break;

				case EOnboardingSequenceLabel.HighlightEncoreButton:
				{
					// verify if not prestige popup
					if( !m_MainView.confirmPrestigePopupView.gameObject.activeSelf )
					{
						// verify if player menu is opened for first prestige
						m_MainView.DisplayPointer( EOnboardingHighlightTarget.EncoreButton, m_MainView.anyMenuOpen );
					}
					else
					{
						m_MainView.HidePointer();
					}
				}
				break;

				case EOnboardingSequenceLabel.HighlightStageUpgrade:
				{
					// verify if not fan sacrifice
					if( !m_MainView.confirmFanSacrificePopupView.gameObject.activeSelf )
					{
						m_MainView.DisplayPointer( EOnboardingHighlightTarget.StageUpgrade, false );
					}
					else
					{
						m_MainView.HidePointer();
					}
				}
				break;

				case EOnboardingSequenceLabel.HighlightFightBossButton:
				{
					m_MainView.DisplayPointer( EOnboardingHighlightTarget.FightButton, true );
				}
				break;

				case EOnboardingSequenceLabel.HighlightBonusMultiplier:
				{
					m_MainView.DisplayPointer( EOnboardingHighlightTarget.BonusMultiplierButton, true );
				}
				break;

				case EOnboardingSequenceLabel.ShowFailBossPopup:
				{
					// show popup then highlight
					m_OnboardingModel.connectPopupButton( m_MainView.ShowTutorialPopup( EOnboardingPopup.FailBoss ), EOnboardingSequenceLabel.ShowFailBossPopup );
				}
				break;

				case EOnboardingSequenceLabel.ShowEncorePopup:
				{
					// show popup then highlight
					m_OnboardingModel.connectPopupButton( m_MainView.ShowTutorialPopup( EOnboardingPopup.FirstEncore ), EOnboardingSequenceLabel.ShowEncorePopup );
				}
				break;

				case EOnboardingSequenceLabel.ShowConsumablesPopup:
				{
					// show popup then highlight
					m_OnboardingModel.connectPopupButton( m_MainView.ShowTutorialPopup( EOnboardingPopup.Consumables ), EOnboardingSequenceLabel.ShowConsumablesPopup );
				}
				break;

				case EOnboardingSequenceLabel.ShowMaxInventoryPopup:
				{
					// show popup then highlight
					m_OnboardingModel.connectPopupButton( m_MainView.ShowTutorialPopup( EOnboardingPopup.MaxInventory ), EOnboardingSequenceLabel.ShowMaxInventoryPopup );
				}
				break;

				case EOnboardingSequenceLabel.ShowSidekickPopup:
				{
					// show popup then highlight
					m_OnboardingModel.connectPopupButton( m_MainView.ShowTutorialPopup( EOnboardingPopup.Sidekicks ), EOnboardingSequenceLabel.HighlightFirstSidekick );
				}
				break;

				case EOnboardingSequenceLabel.ShowIdleGoldPopup:
				{
					// The accumulated idle amount is pushed to the view before the popup opens, so
					// it shows the current value.
					m_MainView.SetIdleGoldAmount( m_DataContainer.idleFarmModel.IdleCurrencyAccumulated );
					// show popup then highlight
					m_OnboardingModel.connectPopupButton( m_MainView.ShowTutorialPopup( EOnboardingPopup.IdleGold ), EOnboardingSequenceLabel.ShowIdleGoldPopup );
				}
				break;

				case EOnboardingSequenceLabel.ShowRateGamePopup:
				{
					Button.ButtonClickedEvent onConfirm;
					Button.ButtonClickedEvent onDecline;
					// ShowRateGamePopup outputs the confirm and decline events, and each is
					// connected under its own label so the model can tell which one was clicked.
					m_MainView.ShowRateGamePopup( out onConfirm, out onDecline );

					m_OnboardingModel.connectPopupButton( onConfirm, EOnboardingSequenceLabel.ConnectConfirmButton );
					m_OnboardingModel.connectPopupButton( onDecline, EOnboardingSequenceLabel.ConnectDeclineButton );
				}
				break;

				case EOnboardingSequenceLabel.OpenRateGame:
				{
					// Builds the rating link from the two strings configured on the rate-game
					// popup view.
					OpenStorePage( m_MainView.rateGamePopup.storePage, m_MainView.rateGamePopup.rateURL );
				}
				break;

				case EOnboardingSequenceLabel.HideOnboardingPointer:
				{
					m_MainView.HidePointer();
				}
				break;
			}
		}
	}
}
