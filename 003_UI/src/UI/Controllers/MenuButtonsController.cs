/*
 * Connects the four menu buttons (hero, sidekick, rewind, shop) to their menu models and keeps the
 * button bar in step with them. A click goes to the interstitial ad model's DisplayAd with the
 * matching Toggle method as its callback. That toggle hides the other three menus, toggles its
 * own, records a page name for telemetry when its menu became visible, and then runs
 * CheckPartFlash. Model toggle events drive button highlights, and call-to-action events drive
 * notification badges. Every menu-closed event also runs CheckPartFlash, which lets perks flash
 * only while no menu is visible.
 */
using System.Collections.Generic;
using UnityEngine;

namespace UI.Controllers
{
	public class MenuButtonsController  
	{
		private Views.MenuButtonsView m_MainView;
		private DataContainer m_DataContainer;

		public MenuButtonsController( DataContainer dataContainer, Views.MenuButtonsView menuBtnView )
		{
			m_DataContainer = dataContainer;
			if( null != menuBtnView )
			{
				m_MainView = menuBtnView;
			}
			m_MainView.SetButtonCallback( Views.EMenuIndex.Hero, OnHeroMenuButtonClicked );
			m_MainView.SetButtonCallback( Views.EMenuIndex.Sidekick, OnSidekickMenuButtonClicked );
			m_MainView.SetButtonCallback( Views.EMenuIndex.Rewind, OnRewindMenuButtonClicked );
			m_MainView.SetButtonCallback( Views.EMenuIndex.Shop, OnShopMenuButtonClicked );
			// Each lambda binds one model's toggle event to a fixed menu index, so the single
			// OnMenuToggleChanged handler can highlight any button.
			m_HeroMenuModel.onMenuToggleEvent += ( bool show ) =>
			{
				OnMenuToggleChanged( Views.EMenuIndex.Hero, show );
			};
			m_SidekickMenuModel.onMenuToggleEvent += ( bool show ) =>
			{
				OnMenuToggleChanged( Views.EMenuIndex.Sidekick, show );
			};
			m_RewindMenuModel.onMenuToggleEvent += ( bool show ) =>
			{
				OnMenuToggleChanged( Views.EMenuIndex.Rewind, show );
			};
			m_ShopMenuModel.onMenuToggleEvent += ( bool show ) =>
			{
				OnMenuToggleChanged( Views.EMenuIndex.Shop, show );
			};

			// A closed menu re-checks perk flashes, because flashes are held back while any menu
			// is open.
			m_HeroMenuModel.onMenuClosedEvent += CheckPartFlash;
			m_SidekickMenuModel.onMenuClosedEvent += CheckPartFlash;
			m_RewindMenuModel.onMenuClosedEvent += CheckPartFlash;
			m_ShopMenuModel.onMenuClosedEvent += CheckPartFlash;

			// Each call-to-action event feeds the badge on one button: perks go to Rewind,
			// sidekicks to Sidekick and skills to Hero.
			m_CallToActionModel.onPerkNotify += SetRewindMenuNotification;
			m_CallToActionModel.onSidekickNotify += SetSidekickMenuNotification;
			m_CallToActionModel.onSkillNotify += SetHeroMenuNotification;
		}

		private Models.MainHeroMenuModel m_HeroMenuModel { get { return m_DataContainer.mainHeroMenuModel; } }
		private Models.SidekickMenuModel m_SidekickMenuModel { get { return m_DataContainer.sidekickMenuModel; } }
		private Models.RewindMenuModel m_RewindMenuModel { get { return m_DataContainer.rewindMenuModel; } }
		private Models.ConsumableMenuModel m_ShopMenuModel { get { return m_DataContainer.shopMenuModel; } }
		private FormulaData m_FormulaData { get { return m_DataContainer.formulaData; } }
		private Models.HeroModel m_HeroModel { get { return m_DataContainer.heroModel; } }
		private Models.CallToActionModel m_CallToActionModel { get { return m_DataContainer.callToActionModel; } }
		private Models.InterstitialAdModel m_InterstitialAdModel { get { return m_DataContainer.interstitialAdModel; } }
		private List<Models.PerkModel> m_PerkModelList { get { return m_DataContainer.perkModelList; } }

		private void SetHeroMenuNotification( int numSkills )
		{
			m_MainView.SetNotification( Views.EMenuIndex.Hero, numSkills );
		}

		private void SetSidekickMenuNotification( int numSidekicks )
		{
			// The badge shows the model's numSidekicksNotified count rather than the event
			// argument.
			m_MainView.SetNotification( Views.EMenuIndex.Sidekick, m_CallToActionModel.numSidekicksNotified );
		}

		private void SetRewindMenuNotification( int numPerks )
		{
			m_MainView.SetNotification( Views.EMenuIndex.Rewind, numPerks );
		}

		private void OnMenuToggleChanged( Views.EMenuIndex menu, bool show )
		{
			m_MainView.SetHighlight( menu, show );
		}

		public void ShowView()
		{
			// SetActive is called only when the active state would actually change.
			if( !m_MainView.gameObject.activeSelf )
			{
				m_MainView.gameObject.SetActive( true );
			}
		}

		public void HideView()
		{
			if( m_MainView.gameObject.activeSelf )
			{
				m_MainView.gameObject.SetActive( false );
			}
		}

		private void OnHeroMenuButtonClicked()
		{
			// The toggle runs as DisplayAd's callback, so the menu changes only when the ad model
			// invokes it.
			m_InterstitialAdModel.DisplayAd( ToggleHeroMenu );
		}

		private void ToggleHeroMenu()
		{
			// The other menus are hidden first, so after the toggle this menu is the only one this
			// path can leave open, and GetVisible reports its new state.
			m_SidekickMenuModel.HideMenu();
			m_RewindMenuModel.HideMenu();
			m_ShopMenuModel.HideMenu();

			m_HeroMenuModel.ToggleMenu();

			if( m_HeroMenuModel.GetVisible() )
			{
				// The telemetry page is recorded only when the toggle opened the menu, not when it
				// closed it.
				m_DataContainer.telemetryModel.previousPage = "Player Menu";
			}

			CheckPartFlash();
		}

		private void OnSidekickMenuButtonClicked()
		{
			m_InterstitialAdModel.DisplayAd( ToggleSideKickMenu );
		}

		private void ToggleSideKickMenu()
		{
			m_HeroMenuModel.HideMenu();
			m_RewindMenuModel.HideMenu();
			m_ShopMenuModel.HideMenu();

			m_SidekickMenuModel.ToggleMenu();

			if( m_SidekickMenuModel.GetVisible() )
			{
				m_DataContainer.telemetryModel.previousPage = "Sidekick Menu";
			}

			CheckPartFlash();
		}

		private void OnRewindMenuButtonClicked()
		{
			m_InterstitialAdModel.DisplayAd( ToggleRewindMenu );
		}

		private void ToggleRewindMenu()
		{
			m_HeroMenuModel.HideMenu();
			m_SidekickMenuModel.HideMenu();
			m_ShopMenuModel.HideMenu();

			m_RewindMenuModel.ToggleMenu();

			if( m_RewindMenuModel.GetVisible() )
			{
				m_DataContainer.telemetryModel.previousPage = "Rewind Menu";
			}

			CheckPartFlash();
		}

		private void OnShopMenuButtonClicked()
		{
			m_InterstitialAdModel.DisplayAd( ToggleShopMenu );
		}

		private void ToggleShopMenu()
		{
			m_HeroMenuModel.HideMenu();
			m_SidekickMenuModel.HideMenu();
			m_RewindMenuModel.HideMenu();

			m_ShopMenuModel.ToggleMenu();

			if( m_ShopMenuModel.GetVisible() )
			{
				m_DataContainer.telemetryModel.previousPage = "Shop Menu";
				// Shop visits are counted only on an open, not on a close.
				m_ShopMenuModel.IncrementShopVisits();
			}

			CheckPartFlash();
		}

		private void CheckPartFlash()
		{
			// These flags are read after the toggle, so a menu that was just closed no longer
			// holds back the flash.
			if( m_HeroMenuModel.menuVisible
				|| m_SidekickMenuModel.menuVisible
				|| m_RewindMenuModel.menuVisible
				|| m_ShopMenuModel.menuVisible )
			{
				// Should not start any flash
				return;
			}

			Models.PerkModel model;
			// Only perks whose flashNeeded is set are asked to flash.
			for( int i = 0; i < m_PerkModelList.Count; ++i )
			{
				model = m_PerkModelList[i];
				if( model.flashNeeded )
				{
					model.SendFlash();
				}
			}
		}

		public void CloseMenu()
		{
			// Closes only the first visible menu, in hero, sidekick, rewind, shop order; the
			// toggles keep at most one open, so one call normally closes it.
			if( m_HeroMenuModel.menuVisible )
			{
				m_HeroMenuModel.CloseMenu();
			}
			else if( m_SidekickMenuModel.menuVisible )
			{
				m_SidekickMenuModel.CloseMenu();
			}
			else if( m_RewindMenuModel.menuVisible )
			{
				m_RewindMenuModel.CloseMenu();
			}
			else if( m_ShopMenuModel.menuVisible )
			{
				m_ShopMenuModel.CloseMenu();
			}
		}
	}
}
