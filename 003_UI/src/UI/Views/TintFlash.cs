/*
 * Produces a tint strength that follows effectFalloff over effectDuration seconds after ResetFlash
 * is called. The timer starts at -1, and the first Update jumps it to the end, so no flash plays
 * until a reset. Other components read GetTintStrength each frame.
 */
using UnityEngine;

namespace UI.Views
{
    public class TintFlash : MonoBehaviour
    {
        public Shader tintShader;
        public Color tintColor;
        public float effectDuration;

        private float m_Timer = -1f;
        public AnimationCurve effectFalloff = AnimationCurve.EaseInOut(0f, 1f, 1f, 0f);

        void Update()
        {
            if(-1f == m_Timer)
            {
                m_Timer = effectDuration;
            } else 
                if(m_Timer < effectDuration)
            {
                m_Timer += Time.deltaTime;
                // Clamped so the last frame evaluates the curve at exactly 1.
                if(m_Timer > effectDuration)
                {
                    m_Timer = effectDuration;
                }
            }
        }

        public void ResetFlash()
        {
            m_Timer = 0f;
        }

        public float GetTintStrength()
        {
            // Example: duration 0.5 and timer 0.25 evaluate the curve at 0.5.
            return effectFalloff.Evaluate(m_Timer / effectDuration);
        }
    }
}
