/*
 * Fills one skill row in the sidekick info panel from a ViewData, switching between its locked and
 * unlocked visuals.
 */
using UnityEngine;
using UnityEngine.UI;


using GameClient.Localization;
using GameClient.Localization.UI;

namespace UI.Views
{
    /// <summary>
    /// Details about the skill/ability
    /// </summary>
    public class SidekickSkillView : MonoBehaviour
    {
        /// <summary>
        /// This is used to carry relevant data for the view
        /// </summary>
        public struct ViewData
        {
            public Sprite image;
            public string skillName;
            public string skillInfo;
            public int unlockLevel;
            public bool isUnlocked;
        }

        public Image skillIcon;
        public LocalizedText skillName;
        public LocalizedText skillInfo;
        public LocalizedText unlockLevel;
        public GameObject lockedObjects;
        public GameObject unlockedObjects;

        public void UpdateView(ViewData viewData)
        {
            // The two groups are always set opposite each other, so exactly one is visible for
            // either value of isUnlocked.
            lockedObjects.SetActive(!viewData.isUnlocked);
            unlockedObjects.SetActive(viewData.isUnlocked);
            // overrideSprite takes precedence over the Image's own sprite without replacing it.
            skillIcon.overrideSprite = viewData.image;
            skillName.SetTemplateText(viewData.skillName);
            skillInfo.SetTemplateText(viewData.skillInfo);
            // The unlock level is written as a plain integer string, whatever the lock state.
            unlockLevel.SetTemplateText(viewData.unlockLevel.ToString());
        }
    }
}
