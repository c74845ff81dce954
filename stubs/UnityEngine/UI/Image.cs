// Stand-in for the Unity engine: UnityEngine.UI.Image, a sprite holder.
namespace UnityEngine.UI
{
    /// <summary>Shows a sprite; the override sprite, when set, is shown instead.</summary>
    public class Image : MaskableGraphic
    {
        private Sprite m_Sprite;
        private Sprite m_OverrideSprite;
        private float m_FillAmount = 1f;

        public Sprite sprite
        {
            get { return m_Sprite; }
            set
            {
                if (m_Sprite != value)
                {
                    m_Sprite = value;
                    SetVerticesDirty();
                    SetMaterialDirty();
                }
            }
        }

        public Sprite overrideSprite
        {
            get { return m_OverrideSprite != null ? m_OverrideSprite : m_Sprite; }
            set
            {
                if (m_OverrideSprite != value)
                {
                    m_OverrideSprite = value;
                    SetVerticesDirty();
                    SetMaterialDirty();
                }
            }
        }

        public float fillAmount
        {
            get { return m_FillAmount; }
            set
            {
                float v = System.Math.Clamp(value, 0f, 1f);
                if (m_FillAmount != v)
                {
                    m_FillAmount = v;
                    SetVerticesDirty();
                }
            }
        }

        public override Material material { get { return base.material; } set { base.material = value; } }
    }
}
