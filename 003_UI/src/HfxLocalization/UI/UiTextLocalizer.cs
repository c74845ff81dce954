using UnityEngine;
using UnityEngine.UI;

namespace HfxLocalization.UI
{
    /// <summary>
    /// Localizes the plain Text on its GameObject: the text it holds when first enabled is kept as
    /// the template (unless one is set) and the Text shows the template with its <c>$[N]</c>
    /// placeholders expanded, again on each UpdateTarget.
    /// </summary>
    [RequireComponent(typeof(Text))]
    public class UiTextLocalizer : MonoBehaviour
    {
        [SerializeField, Multiline] private string m_TemplateText;

        private void OnEnable()
        {
            UpdateTarget();
        }

        public void UpdateTarget()
        {
            Text target = GetComponent<Text>();
            if (m_TemplateText == null)
            {
                m_TemplateText = target.text;
            }
            target.text = TextLocalizationHelper.ExpandLocPlaceholders(m_TemplateText);
        }
    }
}
