/*
 * Runs the hero menu. It adds one skill row per skill model and wires the upgrade, denomination,
 * close and customize buttons. It keeps a HeroMenuView.ViewData that is refilled from the hero,
 * menu, skill and currency models and pushed to the view. Subscriptions to currency, level, skill,
 * denomination and rewind events are added in ShowView and removed in HideView, both driven by the
 * menu model's toggle event, so the view tracks those changes only while open. Most handlers call
 * UpdateModel on the hero model before UpdateView.
 */
using System.Collections.Generic;
using UI.Views;
using UnityEngine;
using UnityEngine.Events;
using UI.Models;
using Gameplay.Models;

namespace UI.Controllers
{
    /// <summary>
    /// This is the controller for the hero menu
    /// </summary>
    public class HeroMenuController
    {
        private HeroMenuView m_MainView { get; set; }
        /// <summary>
        /// Created once in the constructor and reused; UpdateView overwrites it from the models
        /// each time.
        /// </summary>
        private HeroMenuView.ViewData m_ViewData;
        private FormulaData m_FormulaData
        {
            get { return m_DataContainer.formulaData; }
        }

        private HeroModel m_MainHeroModel
        {
            get { return m_DataContainer.heroModel; }
        }

        private MainHeroMenuModel m_MainHeroMenuModel
        {
            get { return m_DataContainer.mainHeroMenuModel; }
        }

        private CurrencyModel m_CurrencyModel
        {
            get { return m_DataContainer.currencyModel; }
        }

        private CallToActionModel m_CallToActionModel
        {
            get { return m_DataContainer.callToActionModel; }
        }

        private List<SkillModel> m_SkillModelList
        {
            get { return m_DataContainer.skillModelList; }
        }

        private List<MainHeroProgressSkillModel> m_MainHeroProgressSkillModelList
        {
            get { return m_DataContainer.mainHeroProgressSkillModelList; }
        }

        private HeroInfoModel m_HeroInfoModel
        {
            get { return m_DataContainer.heroInfoModel; }
        }

        private DataContainer m_DataContainer;

        /// <summary>
        /// One action per skill button, indexed like the skill list.
        /// </summary>
        private List<UnityAction> m_SkillActions = new List<UnityAction>();


        public HeroMenuController(DataContainer dataContainer, HeroMenuView pmView)
        {
            m_DataContainer = dataContainer;
            if (null != pmView)
            {
                m_MainView = pmView;
                m_MainView.Init();
            }

            // This subscription is permanent, unlike those in ShowView, because it is what calls
            // ShowView and HideView.
            m_MainHeroMenuModel.onMenuToggleEvent += this.OnMenuToggled;
            m_MainView.amountToggleBtn.onClick.AddListener(m_MainHeroMenuModel.NextDenomination);
            this.m_MainView.upgradeButton.onClick.AddListener(this.OnUpgradeButtonClicked);
            this.m_MainView.closeBtn.onClick.AddListener(m_MainHeroMenuModel.CloseMenu);

            // show + auto hide
            this.m_MainView.customizeHeroButton.onClick.AddListener(m_DataContainer.heroInfoModel.ShowHeroInfo);
            // The customize button both opens hero info and hides the multiplier control.
            this.m_MainView.customizeHeroButton.onClick.AddListener(() => { m_MainView.SetMultiplierVisible(false); });

            // Skill views are added in skill list order, so heroSkillItemList index i belongs to
            // m_SkillModelList[i].
            foreach (SkillModel model in m_SkillModelList)
            {
                m_MainView.AddHeroSkillView(model.skillData);
            }
            for (int i = 0; i < m_MainView.heroSkillItemList.Count; i++)
            {
                // A per-iteration copy of i is captured so each button levels its own skill.
                int index = i;
                m_SkillActions.Add(() => this.OnSkillLevelUpButtonClicked(index));
                m_MainView.heroSkillItemList[index].upgradeButton.onClick.AddListener(m_SkillActions[index]);
            }

            // Initial view data: itemName is a fixed literal and the other fields are formatted
            // from the hero model.
            this.m_ViewData = new HeroMenuView.ViewData();
            this.m_ViewData.heroViewData.itemName = "AW3S0M3 5AUC3";
            this.m_ViewData.heroViewData.nextLevelCost = NumberStringGenerator.GetString(m_MainHeroModel.nextLevelCost);
            this.m_ViewData.heroViewData.bonusAdded = NumberStringGenerator.GetString(this.m_MainHeroModel.tapDmgAdded);
            this.m_ViewData.heroViewData.level = this.m_MainHeroModel.level;
            this.m_ViewData.heroViewData.info = NumberStringGenerator.GetString(this.m_MainHeroModel.tapDamage);

            this.m_CallToActionModel.onVariationNotify += this.m_MainView.SetVariationNotification;

            m_SkillActions = new List<UnityAction>();

            // The hero model is refreshed before the first UpdateView so the view starts from
            // current values.
            this.m_MainHeroModel.UpdateModel();
            this.UpdateView();
        }

        /// <summary>
        /// Refreshes notifications and adds every per-visit subscription before showing the view.
        /// Each += here has a matching -= in HideView, so ShowView and HideView must alternate to
        /// keep one subscription per handler.
        /// </summary>
        public void ShowView()
        {
            m_CallToActionModel.UpdateNotifications();
            m_CurrencyModel.onSoftCurrencyChangedEvent += this.OnSoftCurrencyChanged;
            this.m_MainHeroModel.onLevelChangedEvent += this.OnHeroLevelUp;
            this.m_MainHeroModel.onUnlockedSkill += this.m_MainView.PlayUnlockEffect;

            this.m_SkillModelList.ForEach(x => { x.onLevelUpCB += this.OnSkillLevelUp; });
            this.m_MainHeroProgressSkillModelList.ForEach(x => { x.onSkillUnlock += this.OnProgressSkillUnlocked; });

            m_MainHeroMenuModel.onDenominationChanged += OnDenominationChanged;
            m_MainHeroMenuModel.onRewind += this.OnRewind;
            this.m_MainHeroModel.UpdateModel();
            this.UpdateView();

            m_MainView.ShowView();
        }

        /// <summary>
        /// Removes the handlers added in ShowView and also closes the hero info menu, so
        /// customization does not stay open while the hero menu is hidden.
        /// </summary>
        public void HideView()
        {
            m_CurrencyModel.onSoftCurrencyChangedEvent -= this.OnSoftCurrencyChanged;
            this.m_MainHeroModel.onLevelChangedEvent -= this.OnHeroLevelUp;
            this.m_MainHeroModel.onUnlockedSkill -= this.m_MainView.PlayUnlockEffect;
            this.m_SkillModelList.ForEach(x => { x.onLevelUpCB -= this.OnSkillLevelUp; });
            this.m_MainHeroProgressSkillModelList.ForEach(x => { x.onSkillUnlock -= this.OnProgressSkillUnlocked; });
            m_MainHeroMenuModel.onDenominationChanged -= OnDenominationChanged;
            m_MainHeroMenuModel.onRewind -= this.OnRewind;
            this.m_HeroInfoModel.CloseMenu();
            m_MainView.HideView();
        }

        /// <summary>
        /// Happens when the menu is toggled ON or OFF
        /// </summary>
        /// <param name="show"></param>
        public void OnMenuToggled(bool show)
        {
            if (show)
            {
                ShowView();
            }
            else
            {
                HideView();
            }
        }

        /// <summary>
        /// Happens for player rollback.
        /// </summary>
        public void OnRewind()
        {
            m_MainHeroModel.UpdateModel();
            UpdateView();
        }

        /// <summary>
        /// The amount is unused; any soft currency change triggers a full model refresh and view
        /// update.
        /// </summary>
        public void OnSoftCurrencyChanged(double softCurrencyAmount)
        {
            m_MainHeroModel.UpdateModel();
            UpdateView();
        }

        /// <summary>
        /// Unlike the other handlers, this skips UpdateModel and only recomputes view data with the
        /// new denomination.
        /// </summary>
        public void OnDenominationChanged()
        {
            UpdateView();
        }

        /// <summary>
        /// Used to update hero stats when a skill that buffs hero stat is unlocked
        /// </summary>
        private void OnProgressSkillUnlocked()
        {
            m_MainHeroModel.UpdateModel();
            this.UpdateView();
        }

        /// <summary>
        /// Updates the current view
        /// </summary>
        private void UpdateView()
        {
            // Fills hero view data, then skill view data, then pushes both to the view in one
            // call.
            this.m_ViewData.ModelToView(m_MainHeroModel, m_MainHeroMenuModel.denomination, m_SkillModelList, m_CurrencyModel.softCurrency);
            this.UpdateHeroSkillViewDataList();
            this.m_MainView.UpdateView(m_ViewData);
        }

        public void OnUpgradeButtonClicked()
        {
            // The purchase effect plays on click. Any resulting level change reaches OnHeroLevelUp
            // only while the view is shown.
            m_MainView.purchaseVFX.Activate(PurchaseVFXTarget.HeroUpgrade, 0);
            this.m_MainHeroModel.LevelUp();
        }

        public void OnSkillLevelUpButtonClicked(int index)
        {
            m_MainView.purchaseVFX.Activate(PurchaseVFXTarget.HeroAbility, index);
            this.m_SkillModelList[index].LevelUp();
        }

        public void OnHeroLevelUp()
        {
            m_MainHeroModel.UpdateModel();
            this.UpdateView();
        }

        /// <summary>
        /// Refreshes only the skill at index, using the current hero level.
        /// </summary>
        public void OnSkillLevelUp(int index)
        {
            this.m_ViewData.skillViewDataList[index].ModelToView(m_SkillModelList[index],
                m_DataContainer.heroModel.level);

            m_MainView.UpdateHeroSkillView(index, this.m_ViewData.skillViewDataList[index]);
        }

        /// <summary>
        /// Indexes skillViewDataList by skill model position, so it must hold at least as many
        /// entries as there are skill models.
        /// </summary>
        private void UpdateHeroSkillViewDataList()
        {
            for (int i = 0; i < m_SkillModelList.Count; i++)
            {
                this.m_ViewData.skillViewDataList[i].ModelToView(m_SkillModelList[i], m_DataContainer.heroModel.level);
            }
        }
    }
}
