/*
 * UI Text component whose displayed string is a template with its localization placeholders
 * expanded. UpdateTarget rebuilds the cached expanded string and marks geometry and layout dirty.
 * It runs on enable and on SetTemplateText, and LocalizationSceneUpdater calls it when it
 * refreshes the scene.
 */
using HfxLocalization.UI;
using UnityEngine;
using UnityEngine.UI;

namespace GameClient.Localization.UI
{
    [AddComponentMenu("UI/Localized Text", 10)]
    [ExecuteInEditMode]
    public class LocalizedText : Text
    {
        [SerializeField, Multiline] private string m_TemplateText;

        [System.NonSerialized]
        private string m_LocalizedText;

        protected override void OnEnable()
        {
            // The base text field is cleared before the base enable, so it holds no stale text;
            // the displayed value comes from the cached localized string.
            m_Text = string.Empty;
            base.OnEnable();
            UpdateTarget();
        }

        public override string text
        {
            get { return m_LocalizedText; }
            // Text cannot be assigned directly; set templateText or call SetTemplateText instead.
            set { throw new System.NotSupportedException(); }
        }

        public override float preferredWidth
        {
            get
            {
                var settings = GetGenerationSettings(Vector2.zero);
                // Width is measured without constraints, while height below is measured at the
                // current rect width so wrapped lines count; dividing by pixelsPerUnit gives
                // layout units.
                return cachedTextGeneratorForLayout.GetPreferredWidth(m_LocalizedText, settings) / pixelsPerUnit;
            }
        }

        public override float preferredHeight
        {
            get
            {
                var settings = GetGenerationSettings(new Vector2(rectTransform.rect.size.x, 0.0f));
                return cachedTextGeneratorForLayout.GetPreferredHeight(m_LocalizedText, settings) / pixelsPerUnit;
            }
        }

        /// <summary>
        /// This setter does not refresh the display; SetTemplateText does.
        /// </summary>
        public string templateText { get { return m_TemplateText ?? string.Empty; } set { m_TemplateText = value; } }

        public void SetTemplateText(string value)
        {
            m_TemplateText = value;
            UpdateTarget();
        }

        /// <summary>
        /// Caches the localized text and marks the Text as Dirty for Geometry and Layout.
        /// </summary>
        public void UpdateTarget()
        {
            m_LocalizedText = TextLocalizationHelper.ExpandLocPlaceholders(templateText);
            SetVerticesDirty();
            SetLayoutDirty();
        }
    }
}
