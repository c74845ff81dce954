/*
 * Shows the detail panel for one sidekick. Init stores the enable and disable callbacks and logs
 * any missing text or button references. ShowView and HideView toggle the GameObject, which makes
 * Unity raise OnEnable or OnDisable and so invoke those callbacks. UpdateView copies a ViewData
 * into the labels and image, rebuilds the list of skill rows under scrollContent from scratch, and
 * scrolls back to the top.
 */
using UnityEngine;
using UnityEngine.UI;
using GameClient.Localization;
using GameClient.Localization.UI;

using System;
using System.Collections.Generic;

namespace UI.Views
{
    // Controls showing detailed info about the sidekick, including its description and the outfit info.
    public class SidekickInfoView : MonoBehaviour
    {
        #region Structs

        // Used to carry relevant data for the view (Text strings in localized format)
        public struct ViewData
        {
            // REFERENCES ///////////
            public string sidekickName;
            public string level;
            public string damage;                       // (x% of your dps)
            public string damagePercentage;
            public string instrumentName;
            public string infoText;                     // sidekick description
            public Sprite sidekickImage;
            /// <summary>
            /// Must be non-null, because UpdateView reads its Count; each entry becomes one
            /// SidekickSkillView row.
            /// </summary>
            public List<SidekickSkillView.ViewData> sidekickAbilityViewDataList;
            /////////////////////////
        }
        #endregion Structs

        #region Enums
        public delegate void Callback();
        #endregion Enums


        // REFERENCES ///////////////////////////////////////
        public LocalizedText  sidekickNameText;
        public LocalizedText  sidekickLevelText;
        public LocalizedText  sidekickDmgText;
        public LocalizedText  sidekickDmgPercentageText;
        public LocalizedText  instrumentNameText;
        public LocalizedText  bandmateDescriptionText;
        public Button         closeViewBtn;
        public Image          sidekickImage;

        public RectTransform scrollContent;
        public SidekickSkillView abilityViewPrefab;
        public ScrollRect scrollView;

        /// <summary>
        /// Kept out of serialization, so the list holds only rows spawned at runtime by UpdateView.
        /// </summary>
        [NonSerialized]
        public List<SidekickSkillView> sidekickAbilityViewList = new List<SidekickSkillView>();
        /////////////////////////////////////////////////////
        // Higher-level callback functions
        Callback m_OnEnabledCB;
        Callback m_OnDisabledCB;
        /////////////////////////////////////////////////////

        public void Init(Callback enableCb, Callback disableCB)
        {
            // The callbacks are stored before the reference checks, so they stay wired even when a
            // check fails and Init returns early.
            m_OnEnabledCB = enableCb;
            m_OnDisabledCB = disableCB;
            // checks all references  
            bool error = false;

            if (null == sidekickNameText) { error = true; Debug.LogWarning("No Sidekick Name Text"); }
            if (null == sidekickLevelText) { error = true; Debug.LogWarning("No Sidekick Level Text"); }
            if (null == sidekickDmgText) { error = true; Debug.LogWarning("No Sidekick DMG Text"); }
            if (null == sidekickDmgPercentageText) { error = true; Debug.LogWarning("No Sidekick DMG Percentage Text"); }
            if (null == instrumentNameText) { error = true; Debug.LogWarning("No Costume Name Text"); }
            if (null == closeViewBtn) { error = true; Debug.LogWarning("No Close Button"); }

            // Exit if there are errors
            if (error)
            {
                // The early return only ends Init; ShowView and UpdateView can still be called
                // afterwards.
                Debug.LogError("Sidekick Info View has some missing elements. Check warning");
                return;
            }
        }

        // Used to show the view
        public void ShowView()
        {
            gameObject.SetActive(true);
        }

        // Used to hide the view
        public void HideView()
        {
            gameObject.SetActive(false);
        }

        void OnEnable()
        {
            // OnEnable can run before Init has stored a callback, for instance when the object
            // starts active, so the null check is needed here.
            if (m_OnEnabledCB != null)
            {
                m_OnEnabledCB();
            }
        }

        void OnDisable()
        {
            if (m_OnDisabledCB != null)
            {
                m_OnDisabledCB();
            }
        }

        // Update all the character information in the view.
        public void UpdateView(ViewData viewData)
        {
            // set each text UI element to the appropriate value
            sidekickNameText.SetTemplateText(viewData.sidekickName);
            sidekickLevelText.SetTemplateText(viewData.level);
            sidekickDmgText.SetTemplateText(viewData.damage);
            sidekickDmgPercentageText.SetTemplateText(viewData.damagePercentage);
            sidekickImage.sprite = viewData.sidekickImage;
            instrumentNameText.SetTemplateText(viewData.instrumentName);
            bandmateDescriptionText.SetTemplateText(viewData.infoText);

            // Remove all the character ability info views
            sidekickAbilityViewList.ForEach(x =>
            {
                // Old rows are destroyed and the list cleared before new ones are made, so calling
                // UpdateView again never stacks duplicate rows.
                Destroy(x.gameObject);
            });
            sidekickAbilityViewList.Clear();

            // Create all the new abilities
            for (int i = 0; i < viewData.sidekickAbilityViewDataList.Count; i++)
            {
                SidekickSkillView abilityView = Instantiate(abilityViewPrefab);
                abilityView.UpdateView(viewData.sidekickAbilityViewDataList[i]);
                // Passing false keeps the prefab's local layout values instead of preserving its
                // world position under the scroll content.
                abilityView.transform.SetParent(scrollContent, false);
                abilityView.transform.localScale = Vector3.one;

                sidekickAbilityViewList.Add(abilityView);
            }

            // Reset the scrollbar
            scrollView.normalizedPosition = new Vector2(scrollView.normalizedPosition.x, 1);
        }
    }
}
