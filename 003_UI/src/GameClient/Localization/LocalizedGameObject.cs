/*
 * At wake, activates the game object listed for the chosen localization and deactivates the
 * others, falling back to a default object when no entry matches.
 */
using UnityEngine;

namespace GameClient.Localization
{
    /// <summary>
    /// Activates exactly one of a collection of game objects depending on the current localization.
    /// </summary>
    public class LocalizedGameObject : MonoBehaviour
    {
        [System.Serializable]
        private struct GameObjectLocalization
        {
            public ELocalization m_Localization;
            public GameObject m_GameObject;
        }

        [SerializeField] private GameObject m_DefaultGameObject;
        [SerializeField] private GameObjectLocalization[] m_Localizations;

        private void Awake()
        {
            // The choice comes from the system language, not from the loader's current setting,
            // and is made only once, in Awake.
            ELocalization currentLocalization = LocalizationLoader.ChooseBestLocalization(Application.systemLanguage);
            GameObject activeGameObject = m_DefaultGameObject;
            if (m_Localizations != null)
            {
                // Searching from the end makes the last entry for a localization win.
                for (int i = m_Localizations.Length - 1; i >= 0; --i)
                {
                    if (m_Localizations[i].m_Localization == currentLocalization)
                    {
                        activeGameObject = m_Localizations[i].m_GameObject;
                        break;
                    }
                }
                // Each listed object other than the chosen one is deactivated, e.g. with english→A
                // and french→B under english, B and the default are turned off and A is turned on.
                for (int i = m_Localizations.Length - 1; i >= 0; --i)
                {
                    GameObject localizationGameObject = m_Localizations[i].m_GameObject;
                    if (localizationGameObject != activeGameObject)
                    {
                        localizationGameObject.SetActive(false);
                    }
                }
            }
            if (m_DefaultGameObject != activeGameObject)
            {
                m_DefaultGameObject.SetActive(false);
            }
            activeGameObject.SetActive(true);
        }
    }
}
