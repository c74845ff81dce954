/*
 * Runs the hero customization menu. It listens to the hero info, hero, currency and variation
 * models, and on each change it clears the view and rebuilds one item per body, guitar or bandana
 * variation for the selected category. Each item's button is wired to equip the variation, buy it
 * with hard currency, or open the Facebook popup. Player clicks write back into the models, whose
 * events bring control back here for another rebuild. Building marks variations that were
 * notifying as seen. The Facebook flow unlocks and equips every Facebook-unlocked variation once
 * the device reports a reachable network.
 */
using System.Collections.Generic;
using Data;
using UI.Models;
using UI.Views;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UI.Controllers
{
    /// <summary>
    /// The constructor's subscriptions are never removed, so the instance stays attached to the
    /// models and view it was built with.
    /// </summary>
    public class HeroInfoController
    {
        private DataContainer m_DataContainer;
        /// <summary>
        /// These accessors read through m_DataContainer on every access, so they follow whatever
        /// the container currently holds rather than a value taken at construction.
        /// </summary>
        private HeroInfoModel m_HeroInfoModel
        {
            get { return m_DataContainer.heroInfoModel; }
        }

        private HeroInfoView m_MainView { get; set; }

        private HeroModel m_HeroModel
        {
            get { return m_DataContainer.heroModel; }
        }

        private CurrencyModel m_CurrencyModel
        {
            get { return m_DataContainer.currencyModel; }
        }

        /// <summary>
        /// Variation data entries are matched to VariationModel entries by comparing variationData
        /// with ==. Their list index also serves as the hero model's variation ID and as the view
        /// item position.
        /// </summary>
        private List<GuitarVariationData> m_GuitarVariationDataList
        {
            get { return m_DataContainer.guitarVariationData; }
        }

        private List<BodyVariationData> m_BodyVariationDataList
        {
            get { return m_DataContainer.bodyVariationData; }
        }

        private List<BandanaVariationData> m_BandanaVariationDataList
        {
            get { return m_DataContainer.bandanaVariationData; }
        }

        private List<VariationModel> m_VariationModelList
        {
            get { return m_DataContainer.variationModelList; }
        }

        /// <summary>
        /// The main constructor of this controller
        /// </summary>
        /// <param name="dataContainer">The data container with models.</param>
        /// <param name="view">The view for this controller.</param>
        public HeroInfoController(DataContainer dataContainer, HeroInfoView view)
        {
            // The container is assigned first because every accessor used in the rest of the
            // constructor reads through it.
            m_DataContainer = dataContainer;
            m_MainView = view;

            // Subscibe to hero info model events
            m_HeroInfoModel.onShowHeroInfoEvent += this.OnOpenMenu;
            m_HeroInfoModel.onCloseMenuEvent += this.OnCloseMenu;
            m_HeroInfoModel.onCategoryChanged += this.OnCategoryChanged;

            // The variation argument is ignored: an equip change in any slot triggers a full
            // rebuild of the current category.
            m_HeroModel.onBandanaVariationChange += (int variation) => OnVariationChanged();
            m_HeroModel.onBodyVariationChange += (int variation) => OnVariationChanged();
            m_HeroModel.onGuitarVariationChange += (int variation) => OnVariationChanged();

            // Keeps the platinum label in step with later hard currency changes; the next line
            // sets the starting value directly.
            m_CurrencyModel.onHardCurrencyChangedEvent += this.m_MainView.SetPlatinumAmount;

            this.m_MainView.SetPlatinumAmount(m_CurrencyModel.hardCurrency);

            this.m_MainView.backMenuBtn.onClick.AddListener(OnCloseMenuButtonPressed);

            // Tab indices are fixed: 0 is body, 1 is weapon (guitar) and 2 is bandana, matching
            // the cases in BuildMenu's switch.
            this.m_MainView.bodyTab.toggleButton.onClick.AddListener(() => { this.OnCustomizationTypeButtonClicked(0); });
            this.m_MainView.weaponTab.toggleButton.onClick.AddListener(() => { this.OnCustomizationTypeButtonClicked(1); });
            this.m_MainView.bandanaTab.toggleButton.onClick.AddListener(() => { this.OnCustomizationTypeButtonClicked(2); });


            // Unlocking any variation, including by hard currency purchase, rebuilds the menu so
            // that item's button turns into an equip button.
            m_VariationModelList.ForEach(x =>
                {
                    x.onVariationUnlocked += (VariationModel model) => this.OnVariationChanged();
                });

            // our boy is equiped
            if (m_VariationModelList.Find(x => x.variationData.unlockCriteria == Data.HeroVariationData.EUnlockCriteria.Facebook).unlocked)
            {
                m_MainView.shopOutfitSetObject.SetActive(false);
            }
            else
            {
                m_MainView.shopOutfitSetButton.onClick.AddListener(FacebookButtonClicked);
            }

            // The popup content and Facebook value are set once here; this controller does not
            // refresh them later.
            m_MainView.facebookPopup.UpdateInfo();
            m_MainView.SetFacebookValue();

            // Connect Facebook Confirm
            m_MainView.facebookPopup.confirmButton.onClick.AddListener(FacebookConfirmed);

        }

        /// <summary>
        /// Only records the category. The rebuild is left to OnCategoryChanged, which the
        /// constructor subscribed to the model's onCategoryChanged.
        /// </summary>
        private void OnCustomizationTypeButtonClicked(int type)
        {
            m_HeroInfoModel.currentCategory = type;
        }

        /// <summary>
        /// Switches the tab visuals, then clears and rebuilds the items. OnOpenMenu also calls this
        /// directly to build the remembered category.
        /// </summary>
        private void OnCategoryChanged(int category)
        {
            m_MainView.SetCategory(category);
            m_MainView.ClearItems();
            this.BuildMenu();
        }

        /// <summary>
        /// Keeps the current category and rebuilds its items, so new unlocks and equips show up.
        /// </summary>
        private void OnVariationChanged()
        {
            m_MainView.ClearItems();
            this.BuildMenu();
        }

        /// <summary>
        /// Counts, per category, the variations whose model has shouldNotify set. BuildMenu calls
        /// this before building items, so the counts are taken before the build step marks any
        /// model as seen.
        /// </summary>
        private void SetTabNotifyIcons()
        {
            int bodyNotificationCount = 0;
            for (int i = 0; i < m_BodyVariationDataList.Count; ++i)
            {
                BodyVariationData data = m_BodyVariationDataList[i];

                VariationModel model = m_VariationModelList.Find(x => x.variationData == data);

                if (model.shouldNotify)
                {
                    ++bodyNotificationCount;
                }
            }

            int guitarNotificationCount = 0;
            for (int i = 0; i < m_GuitarVariationDataList.Count; ++i)
            {
                GuitarVariationData data = m_GuitarVariationDataList[i];

                VariationModel model = m_VariationModelList.Find(x => x.variationData == data);

                if (model.shouldNotify)
                {
                    ++guitarNotificationCount;
                }
            }

            int bandanaNotificationCount = 0;
            for (int i = 0; i < m_BandanaVariationDataList.Count; ++i)
            {
                BandanaVariationData data = m_BandanaVariationDataList[i];

                VariationModel model = m_VariationModelList.Find(x => x.variationData == data);

                if (model.shouldNotify)
                {
                    ++bandanaNotificationCount;
                }
            }

            // Counts are passed in body, guitar, bandana order.
            this.m_MainView.SetTabNotifyIcons(bodyNotificationCount, guitarNotificationCount, bandanaNotificationCount);
        }

        /// <summary>
        /// Refreshes the hero stat labels and tab badges, then adds one item per variation of the
        /// current category and selects the equipped one. Returns at once while the view's
        /// GameObject is inactive, so events arriving while the menu is closed build nothing.
        /// </summary>
        private void BuildMenu()
        {
            if (!m_MainView.gameObject.activeSelf) { return; }

            // Critical chance is a fraction shown as a percent with up to two decimals: 0.1234
            // becomes 12.34 and is shown as 12.34%, while 0.05 gives 5%.
            m_MainView.SetCritChance((100 * (m_HeroModel.criticalChance)).ToString("0.##") + "%");
            // Critical damage is scaled by 100 the same way, but formatted with
            // NumberStringGenerator.
            m_MainView.SetCritDamage(NumberStringGenerator.GetString(100 * (m_HeroModel.criticalDamage)) + "%");
            m_MainView.SetHeroDamage(NumberStringGenerator.GetString(m_HeroModel.tapDamage));
            m_MainView.SetLevel(m_HeroModel.level.ToString());

            this.SetTabNotifyIcons();

            // A category other than 0, 1 or 2 matches no case, which leaves the item list empty
            // after ClearItems.
            switch (m_HeroInfoModel.currentCategory)
            {
                case 0:
                    for (int i = 0; i < m_BodyVariationDataList.Count; ++i)
                    {
                        BuildBody(i);

                        // The Facebook check runs after BuildBody so the item at index i already
                        // exists when its index goes to MakeFirstItem. Index 0 is passed after the
                        // loop.
                        if (m_BodyVariationDataList[i].unlockCriteria ==
                            HeroVariationData.EUnlockCriteria.Facebook)
                        {
                            m_MainView.MakeFirstItem(i);
                        }
                    }
                    m_MainView.MakeFirstItem(0);
                    // The equipped variation is selected by its ID, which indexes the same list
                    // that built the items.
                    this.m_MainView.SetVariation(m_HeroModel.currentBodyVariationID);
                    break;
                case 1:
                    for (int i = 0; i < m_GuitarVariationDataList.Count; ++i)
                    {
                        BuildGuitar(i);
                        if (m_GuitarVariationDataList[i].unlockCriteria ==
                            HeroVariationData.EUnlockCriteria.Facebook)
                        {
                            m_MainView.MakeFirstItem(i);
                        }
                    }
                    m_MainView.MakeFirstItem(0);
                    this.m_MainView.SetVariation(m_HeroModel.currentGuitarVariationID);
                    break;
                case 2:
                    for (int i = 0; i < m_BandanaVariationDataList.Count; ++i)
                    {
                        BuildBandana(i);
                        if (m_BandanaVariationDataList[i].unlockCriteria ==
                            HeroVariationData.EUnlockCriteria.Facebook)
                        {
                            m_MainView.MakeFirstItem(i);
                        }
                    }
                    m_MainView.MakeFirstItem(0);
                    this.m_MainView.SetVariation(m_HeroModel.currentBandanaVariationID);
                    break;
            }
        }

        /// <summary>
        /// Adds the view item for body variation i and wires its button by unlock state.
        /// BuildGuitar and BuildBandana follow the same steps for their own lists.
        /// </summary>
        private void BuildBody(int i)
        {
            BodyVariationData data = m_BodyVariationDataList[i];

            VariationModel model = m_VariationModelList.Find(x => x.variationData == data);

            // Only hard currency variations carry a price; every other unlock criteria passes 0 as
            // the cost.
            if (data.unlockCriteria != HeroVariationData.EUnlockCriteria.HardCurrency)
            {
                // no lock cost
                this.m_MainView.AddItem(data, model.unlocked, 0);
            }
            else
            {
                this.m_MainView.AddItem(data, model.unlocked, model.unlockHCRequired);
            }

            // Expects the item just added to sit at position i. BuildMenu clears the items and
            // builds in index order, so positions line up with the data list.
            CustomizationItemView view = m_MainView.customizationViewList[i];

            // notification stuff
            view.SetNotify(model.shouldNotify);
            // The badge is set from shouldNotify before the model is marked seen, so this build
            // still shows it while the seen state is stored for later checks.
            if (model.shouldNotify)
            {
                model.hasBeenSeen = true;
            }

            // Unlocked items equip on click, and the lambda captures the index so each button
            // equips its own variation.
            if (model.unlocked)
            {
                int index = i;
                view.actionButton.onClick.AddListener(() => OnBodyVariationClicked(index));
            }
            else
            {
                // we need to unlock
                if (model.variationData.unlockCriteria == HeroVariationData.EUnlockCriteria.HardCurrency)
                {
                    // The purchase itself is handled by the model, and the rebuild on unlock comes
                    // from the onVariationUnlocked subscription. Affordability is checked only
                    // when the item is built; a later hard currency change updates just the
                    // platinum label.
                    view.actionButton.onClick.AddListener(model.PurchaseWithHardCurrency);
                    view.SetEnabled(model.CanAfford());
                }
                else if (model.variationData.unlockCriteria == HeroVariationData.EUnlockCriteria.Facebook)
                {
                    // A locked variation with any other unlock criteria gets no click listener.
                    view.actionButton.onClick.AddListener(this.FacebookButtonClicked);
                }
            }
        }


        /// <summary>
        /// Same steps as BuildBody, applied to the guitar list.
        /// </summary>
        private void BuildGuitar(int i)
        {
            GuitarVariationData data = m_GuitarVariationDataList[i];

            VariationModel model = m_VariationModelList.Find(x => x.variationData == data);

            if (data.unlockCriteria != HeroVariationData.EUnlockCriteria.HardCurrency)
            {
                // no lock cost
                this.m_MainView.AddItem(m_GuitarVariationDataList[i], model.unlocked, 0);
            }
            else
            {
                this.m_MainView.AddItem(m_GuitarVariationDataList[i], model.unlocked,
                    model.unlockHCRequired);
            }

            CustomizationItemView view = m_MainView.customizationViewList[i];

            // notification stuff
            view.SetNotify(model.shouldNotify);
            if (model.shouldNotify)
            {
                model.hasBeenSeen = true;
            }

            if (model.unlocked)
            {
                int index = i;
                view.actionButton.onClick.AddListener(() => OnGuitarVariationClicked(index));
            }
            else
            {
                // we need to unlock
                if (model.variationData.unlockCriteria == HeroVariationData.EUnlockCriteria.HardCurrency)
                {
                    view.actionButton.onClick.AddListener(model.PurchaseWithHardCurrency);
                    view.SetEnabled(model.CanAfford());
                }
                else if (model.variationData.unlockCriteria == HeroVariationData.EUnlockCriteria.Facebook)
                {
                    view.actionButton.onClick.AddListener(this.FacebookButtonClicked);
                }
            }
        }


        /// <summary>
        /// Same steps as BuildBody, applied to the bandana list.
        /// </summary>
        private void BuildBandana(int i)
        {
            BandanaVariationData data = m_BandanaVariationDataList[i];

            VariationModel model = m_VariationModelList.Find(x => x.variationData == data);

            if (data.unlockCriteria != HeroVariationData.EUnlockCriteria.HardCurrency)
            {
                // no lock cost
                this.m_MainView.AddItem(data, model.unlocked, 0);
            }
            else
            {
                this.m_MainView.AddItem(data, model.unlocked, model.unlockHCRequired);
            }

            CustomizationItemView view = m_MainView.customizationViewList[i];

            // notification stuff
            view.SetNotify(model.shouldNotify);
            if (model.shouldNotify)
            {
                model.hasBeenSeen = true;
            }

            if (model.unlocked)
            {
                int index = i;
                view.actionButton.onClick.AddListener(() => OnBandanaVariationClicked(index));
            }
            else
            {
                // we need to unlock
                if (model.variationData.unlockCriteria == HeroVariationData.EUnlockCriteria.HardCurrency)
                {
                    view.actionButton.onClick.AddListener(model.PurchaseWithHardCurrency);
                    view.SetEnabled(model.CanAfford());
                }
                else if (model.variationData.unlockCriteria == HeroVariationData.EUnlockCriteria.Facebook)
                {
                    view.actionButton.onClick.AddListener(this.FacebookButtonClicked);
                }
            }
        }

        /// <summary>
        /// Display the Facebook popup
        /// </summary>
        private void FacebookButtonClicked()
        {
            m_MainView.facebookPopup.OpenPopup();
        }

        /// <summary>
        /// Closes the popup
        /// if it can connect to internet, open fb links
        /// unlock the facebook bandana and guitar align
        /// </summary>
        private void FacebookConfirmed()
        {
            // If no network is reachable, the unlock is withheld and the no-connection popup is
            // shown instead. Reachability only says a network is available, not that the link will
            // load.
            if (Application.internetReachability != NetworkReachability.NotReachable)
            {
                Application.OpenURL(m_MainView.facebookPopup.facebookLink);

                // The shop outfit set entry is hidden because the Facebook variations are unlocked
                // just below.
                m_MainView.shopOutfitSetObject.SetActive(false);

                // this is ok, there is only one
                for (int i = 0; i < m_BodyVariationDataList.Count; ++i)
                {
                    BodyVariationData data = m_BodyVariationDataList[i];

                    // Every Facebook variation in the list is unlocked, marked seen and equipped
                    // by storing its index as the current ID. If a list held more than one, the
                    // last would stay equipped.
                    if (data.unlockCriteria == HeroVariationData.EUnlockCriteria.Facebook)
                    {
                        VariationModel model = m_VariationModelList.Find(x => x.variationData == data);
                        model.UnlockVariation();
                        model.hasBeenSeen = true;
                        m_HeroModel.currentBodyVariationID = i;
                    
                    }
                }


                // Bandanas are unlocked and equipped the same way as bodies.
                for (int i = 0; i < m_BandanaVariationDataList.Count; ++i)
                {
                    BandanaVariationData data = m_BandanaVariationDataList[i];

                    if (data.unlockCriteria == HeroVariationData.EUnlockCriteria.Facebook)
                    {
                        VariationModel model = m_VariationModelList.Find(x => x.variationData == data);
                        model.UnlockVariation();
                        model.hasBeenSeen = true;

                        m_HeroModel.currentBandanaVariationID = i;
                    }
                }

                // Guitars are unlocked and equipped the same way as bodies.
                for (int i = 0; i < m_GuitarVariationDataList.Count; ++i)
                {
                    GuitarVariationData data = m_GuitarVariationDataList[i];

                    if (data.unlockCriteria == HeroVariationData.EUnlockCriteria.Facebook)
                    {
                        VariationModel model = m_VariationModelList.Find(x => x.variationData == data);
                        model.UnlockVariation();
                        model.hasBeenSeen = true;

                        m_HeroModel.currentGuitarVariationID = i;
                    }
                }

                // The popup closes only after all unlocks and equips are applied.
                m_MainView.facebookPopup.ClosePopup();
            }
            else
            {
                // This listener is added on every offline attempt and removed again in
                // OnShowNoConnectionClicked when OK is pressed, so copies do not accumulate across
                // attempts.
                m_MainView.noConnectionPopup.okButton.onClick.AddListener(OnShowNoConnectionClicked);
                m_MainView.facebookPopup.ClosePopup();
                m_MainView.noConnectionPopup.OpenPopup();
            }
        }

        /// <summary>
        /// Close the no connectoin tooltip
        /// </summary>
        private void OnShowNoConnectionClicked()
        {
            m_MainView.noConnectionPopup.ClosePopup();
            m_MainView.noConnectionPopup.okButton.onClick.RemoveListener(OnShowNoConnectionClicked);
        }


        /// <summary>
        /// This returns the body variation.
        /// Sets the varation of the body to the model.
        /// </summary>
        /// <param name="index">The index of the variation</param>
        private void OnBodyVariationClicked(int index)
        {
            // The index comes from the closure made in BuildBody. Marking seen and storing the
            // index as the current body ID equips the variation.
            BodyVariationData data = m_BodyVariationDataList[index];
            VariationModel model = m_VariationModelList.Find(x => x.variationData == data);

            model.hasBeenSeen = true;
            m_HeroModel.currentBodyVariationID = index;
        }

        /// <summary>
        /// This returns the guitar variation.
        /// Sets the varation of the guitar to the model.
        /// </summary>
        /// <param name="index">The index of the variation</param>
        private void OnGuitarVariationClicked(int index)
        {
            // Same as OnBodyVariationClicked, for the guitar slot.
            GuitarVariationData data = m_GuitarVariationDataList[index];
            VariationModel model = m_VariationModelList.Find(x => x.variationData == data);

            model.hasBeenSeen = true;
            m_HeroModel.currentGuitarVariationID = index;
        }

        /// <summary>
        /// This returns the bandana variation.
        /// Sets the varation of the bandana to the model.
        /// </summary>
        /// <param name="index">The index</param>
        private void OnBandanaVariationClicked(int index)
        {
            // Same as OnBodyVariationClicked, for the bandana slot.
            BandanaVariationData data = m_BandanaVariationDataList[index];
            VariationModel model = m_VariationModelList.Find(x => x.variationData == data);

            model.hasBeenSeen = true;
            m_HeroModel.currentBandanaVariationID = index;
        }

        /// <summary>
        /// Called when player presses the back button on customization menu
        /// </summary>
        private void OnCloseMenuButtonPressed()
        {
            // Closing goes through the model, whose onCloseMenuEvent reaches OnCloseMenu.
            m_HeroInfoModel.CloseMenu();
        }

        /// <summary>
        /// Called when showing a view.
        /// </summary>
        private void OnOpenMenu()
        {
            // The view is shown before the rebuild because BuildMenu does nothing while the view's
            // GameObject is inactive.
            m_MainView.ShowView();
            this.OnCategoryChanged(m_HeroInfoModel.currentCategory);
        }

        /// <summary>
        /// Called when hiding a view.
        /// </summary>
        private void OnCloseMenu()
        {
            // Call-to-action notifications are recomputed on close, after items built during this
            // visit were marked seen.
            m_DataContainer.callToActionModel.UpdateNotifications();

            m_MainView.HideView();
        }
    }
}
