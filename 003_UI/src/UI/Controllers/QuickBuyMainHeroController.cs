/*
 * Drives the hero quick-buy button. The view is redrawn on soft-currency changes, on denomination
 * changes and after every click. The button is revealed when the hero levels up, and the unlock
 * effect plays on each skill unlock. Each model is read from the data container on every access
 * rather than stored in a field.
 */
using UI.Models;
using UI.Views;
using UI.Style;
using Data;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace UI.Controllers
{
	public class QuickBuyMainHeroController
	{
		private DataContainer m_DataContainer;
		private QuickBuyMainHeroView m_MainView;
		
		public QuickBuyMainHeroController (DataContainer dc, QuickBuyMainHeroView view) {
			m_DataContainer = dc;
			m_MainView = view;

			m_MainView.levelUpButton.onClick.AddListener (OnButtonClicked);

			m_CurrencyModel.onSoftCurrencyChangedEvent += OnCurrencyChanged;

			m_MenuModel.onDenominationChanged += UpdateView;
			m_HeroModel.onLevelChangedEvent += OnHeroLeveledUp;
			m_HeroModel.onUnlockedSkill += ResetUnlockEffect;
            
			// The button starts visible when the hero is above level 1 or at least one encore has
			// been counted; for example, level 1 with 0 encores keeps it hidden until
			// onLevelChangedEvent fires.
			if( m_HeroModel.level > 1 || m_StatTrackingModel[StatTrackingData.EStatType.Encores] > 0 ) {
				m_MainView.ShowButton ();
			} else {
				m_MainView.HideButton ();
			}
     
		}

		private HeroModel m_HeroModel {
			get {
				return m_DataContainer.heroModel;
			}
		}
		private QuickBuyHeroModel m_QuickBuyModel {
			get {
				return m_DataContainer.quickBuyHeroModel;
			}
		}
		private CurrencyModel m_CurrencyModel {
			get {
				return m_DataContainer.currencyModel;
			}
		}
		private MainHeroMenuModel m_MenuModel {
			get {
				return m_DataContainer.mainHeroMenuModel;
			}
		}
		private OnboardingModel m_OnboardingModel {
			get {
				return m_DataContainer.onbaordingModel;
			}
		}
		private StatTrackingModel m_StatTrackingModel
		{
			get
			{
				return m_DataContainer.statTrackingModel;
			}
		}

		/// <summary>
		/// The new currency amount is ignored; UpdateView reads affordability from the hero model
		/// instead.
		/// </summary>
		void OnCurrencyChanged (double throwAway) {
			UpdateView ();
		}

		public void UpdateView () {
			m_MainView.UpdateView (m_HeroModel.level > 0, m_HeroModel.nextLevel, m_HeroModel.canAfford, m_HeroModel.GetSkillProgress ());
		}

		private void OnHeroLeveledUp () {
			m_MainView.ShowButton ();
		}

		private void OnButtonClicked () {
			// The level-up happens only when it is affordable, but UpdateView runs either way so
			// the button reflects the current state.
			if (m_HeroModel.canAfford) { 
                m_MainView.purchaseVFX.Activate(PurchaseVFXTarget.HeroQuickbuy);

				m_HeroModel.LevelUp ();
                m_QuickBuyModel.SendButtonClickedEvent();
			}
			UpdateView ();
		}

		private void ResetUnlockEffect () {
			m_MainView.PlayUnlockEffect ();
		}
	}
}
