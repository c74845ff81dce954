/*
 * Plays a one-shot unlock pop once ResetEffect is called. Over effectDuration seconds it scales
 * the RectTransform by the scaling curve and sets the Image alpha from the transparency curve,
 * then hides the Image. Because the timer starts at effectDuration, the component starts idle and
 * hides its image on its first Update.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UI.Views
{
    public class UnlockEffect : MonoBehaviour
    {
        public float effectDuration;

        private float m_Timer;
        private Vector2 m_BaseDimensions;
        private Color m_BaseColor;

        public AnimationCurve scaling = AnimationCurve.EaseInOut(0f, 1f, 1f, 0f);
        public AnimationCurve transparency = AnimationCurve.EaseInOut(0f, 1f, 1f, 0f);

        void Start()
        {
            m_BaseDimensions = this.GetComponent<RectTransform>().localScale;
            m_BaseColor = this.GetComponent<Image>().color;
            m_Timer = effectDuration;
        }

        void Update()
        {
            // Example: with a duration of 0.4 and a timer of 0.1, both curves are evaluated at
            // 0.25.
            if(m_Timer < effectDuration)
            {
                m_Timer += Time.deltaTime;
                this.GetComponent<RectTransform>().localScale = m_BaseDimensions * scaling.Evaluate(m_Timer/effectDuration);
                // The tint of the stored base color is kept, and only the alpha comes from the
                // curve.
                this.GetComponent<Image>().color = new Color (m_BaseColor.r, m_BaseColor.g, m_BaseColor.b, transparency.Evaluate(m_Timer/effectDuration));
            } else
            {
                // Once the sequence ends, this runs every frame, keeping the Image off until the
                // next reset.
                this.GetComponent<Image>().enabled = false;
            }
        }

        public void ResetEffect()
        {
            m_Timer = 0;
            this.GetComponent<Image>().enabled = true;
        }
    }
}
