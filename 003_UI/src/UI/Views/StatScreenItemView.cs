/*
 * Shows one label/value row on a stats screen by passing each string to a localised template text.
 */
using UnityEngine;
using UnityEngine.UI;
using GameClient.Localization.UI;

namespace UI.Views
{
    public class StatScreenItemView : MonoBehaviour
    {
        public LocalizedText m_Label;
        public LocalizedText m_Field;

        public void SetLabel(string label)
        {
            m_Label.SetTemplateText(label);
        }

        public void SetValue(string value)
        {
            m_Field.SetTemplateText(value);
        }
    }
}
