/*
 * Scales and fades a UI Image according to a strength value that setEffectStrength pushes in,
 * typically from PulseEffectView. Each frame, one curve multiplies the scale captured in Start and
 * the other sets the alpha, keeping the original RGB.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UI.Views
{
    public class PulseEffect : MonoBehaviour {

        private float m_Strength;
        public AnimationCurve scaling = AnimationCurve.EaseInOut(0, 1, 1, 0);
        public AnimationCurve transparency = AnimationCurve.EaseInOut(0, 1, 1, 0);

        private Vector2 m_BaseDimensions = new Vector2();
        private Color m_BaseColor = new Color();
        RectTransform m_TargetTransform { get { return GetComponent<RectTransform>(); } }
        Image m_TargetImage { get { return GetComponent<Image>(); } }

        // Use this for initialization
        void Start () {
            // Only x and y are kept here. When the value is written back in Update, the implicit
            // Vector2-to-Vector3 conversion sets z to 0.
            m_BaseDimensions = m_TargetTransform.localScale;
            m_BaseColor = m_TargetImage.color;
        }

        // Update is called once per frame
        void Update () {
            m_TargetTransform.localScale = m_BaseDimensions * scaling.Evaluate(m_Strength);
            // With the default curves, strength 0 gives full scale and full opacity, and strength
            // 1 gives zero scale and alpha 0.
            m_TargetImage.color = new Color(m_BaseColor.r, m_BaseColor.g, m_BaseColor.b, transparency.Evaluate(m_Strength));
        }

        public void setEffectStrength(float strength)
        {
            m_Strength = strength;
        }

    }
}
