/*
 * Controls the main menu buttons, each addressed by an EMenuIndex cast to an array index. It
 * toggles idle and pressed visuals, sets notification badges, adds click callbacks and exposes
 * each button's GameObject.
 */
using System;
using GameClient.Localization.UI;
using UnityEngine;

namespace UI.Views
{
    public class MenuButtonsView : MonoBehaviour
    {
        [Serializable]
        public class MenuButton
        {
            public UnityEngine.UI.Button menuButton;
            public GameObject idleGroup;
            public GameObject depressedGroup;
            public GameObject notifyParent;
            public LocalizedText notifyNumbers;
        }

        /// <summary>
        /// Serialized array created with four entries; an EMenuIndex whose numeric value is not
        /// below its length throws.
        /// </summary>
        [SerializeField] MenuButton[] m_MenuButtons = new MenuButton[4];

        public void SetHighlight(EMenuIndex menuIndex, bool isDepressed)
        {
            m_MenuButtons[(int)menuIndex].idleGroup.SetActive(!isDepressed);
            m_MenuButtons[(int)menuIndex].depressedGroup.SetActive(isDepressed);
        }

        public void SetNotification(EMenuIndex menuIndex, int number)
        {
            // Rewind always shows "!" instead of a count, and every badge, Rewind included, is
            // visible only when number is above zero.
            m_MenuButtons[(int)menuIndex].notifyNumbers.SetTemplateText(menuIndex == EMenuIndex.Rewind ? "!" : number.ToString());
            m_MenuButtons[(int)menuIndex].notifyParent.SetActive(number > 0);
        }

        public void SetButtonCallback(EMenuIndex menuIndex, UnityEngine.Events.UnityAction callback)
        {
            // AddListener stacks, so adding the same callback twice runs it twice per click.
            m_MenuButtons[(int)menuIndex].menuButton.onClick.AddListener(callback);
        }

        public GameObject GetButtonGameObject(EMenuIndex menuIndex)
        {
            return m_MenuButtons[(int)menuIndex].menuButton.gameObject;
        }
    }
}
