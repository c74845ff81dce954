using UnityEngine;
using UnityEngine.UI;
using GameClient.Localization;
using GameClient.Localization.UI;

using System;
using System.Collections.Generic;

namespace UI.Views
{
    // MENU Controls the Sidekick menu.  Displaying and handling normal view events such as button presses.
    public class SidekickMenuView : MonoBehaviour
    {
        #region Classes----------------------------------------------------------------------------------------------
        // Used to carry relevant data for the view
        public class ViewData
        {
            // REFERENCES ////////////////////////////////
            public string denomination = string.Empty;
            public string totalDPS = string.Empty;
            public List<SidekickMenuItemView.ViewData> sidekickViewDataList = new List<SidekickMenuItemView.ViewData>();
            /////////////////////////////////////////////
        }
        #endregion Classes

        #region Delegates-------------------------------------------------------------------------------------------
        public delegate void HeroCB(int index);
        public delegate void HeroLevelUpCB(int value, int index);
        #endregion Delegates


        // REFERENCES ///////////////////////////////////////
        public GameObject sidekickItemPrefab;
        [NonSerialized]
        public List<SidekickMenuItemView> sidekickViewList = new List<SidekickMenuItemView>();
        public Button closeButton;
        public Button denominationBtn;
        public LocalizedText denominationText;
        public LocalizedText totalDpsText;
        public Transform sidekickContainer;
        public PurchaseVFX purchaseVFX;
        /////////////////////////////////////////////////////

        #region Initialization

        // Init the menu with the number of remaining heroes they have available to purchase.
        public void Init(int numSidekicks)
        {
            // dynamically instantiate and add heroes to content window
            GameObject sidekickObject = null;
            // The list is replaced rather than cleared, and views from an earlier Init stay in the
            // container.
            this.sidekickViewList = new List<SidekickMenuItemView>();
            for ( int i = 0; i < numSidekicks; i++)
            {
                // instantiate the object for manipulation;
                sidekickObject = Instantiate(sidekickItemPrefab);
                // A failed instantiation is skipped, so the list can end up shorter than
                // numSidekicks.
                if (null == sidekickObject)
                {
                    Debug.LogError("Failed to create side kick menu prefab.");
                    continue;
                }

                // parent it
                sidekickObject.transform.SetParent(sidekickContainer, false);

                // try to grab the view
                SidekickMenuItemView sidekickItemView = sidekickObject.GetComponent<SidekickMenuItemView>();
                // A view that fails to load is never added, so the indexes in the list shift for
                // every item that comes after it.
                if (null == sidekickItemView)
                {
                    Debug.LogError("No HeroMenuItemView on sidekickItemPrefab");
                    continue;
                }
                else
                {
                    this.sidekickViewList.Add(sidekickItemView);
                }
            }
        }

        // Shows the view
        public void ShowView()
        {
            gameObject.SetActive(true);
        }

        // Hiding it.
        public void HideView()
        {
            gameObject.SetActive(false);
        }
        #endregion Init

        #region DataSetters--------------------------------------------------------------------------------------------

        // Update view with the data
        public void UpdateView(ViewData viewData)
        {
            // set top bar data
            totalDpsText.SetTemplateText( viewData.totalDPS);
            denominationText.SetTemplateText(viewData.denomination);

            // sidekickViewList size should already equal the viewData's sidekickViewDataList size.
            if (viewData.sidekickViewDataList.Count != this.sidekickViewList.Count)
            {
                Debug.LogError("Number of heroes does not match number of hero views");
                return;
            }

            for (int i = 0; i < viewData.sidekickViewDataList.Count; i++)
            {
                // sidekick
                if( null != this.sidekickViewList[i] )
                {
                    this.sidekickViewList[i].UpdateView(viewData.sidekickViewDataList[i]);
                }
            }
        }
        #endregion Data Setters

        #region Behavioral Logic---------------------------------------------------------------------------------------
        public void PlayUnlockEffect(int id)
        {
            // id must be a valid index into sidekickViewList, otherwise this throws.
            sidekickViewList[id].ResetUnlockEffect();
        }
        #endregion Logic
    }
}
