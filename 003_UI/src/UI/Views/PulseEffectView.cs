/*
 * Ping-pongs a timer between 0 and effectDuration. Every frame it pushes timer divided by
 * effectDuration as the strength of each listed PulseEffect.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UI.Views
{
    public class PulseEffectView : MonoBehaviour {

        public float effectDuration;
        private float m_Timer;
        private bool m_CountUp = true;

        public PulseEffect[] effects;

        void Update()
        {
            // Direction flips only after the timer has passed a bound. Because of this, the ratio
            // can sit just below 0 or just above 1 for a frame.
            if (m_Timer < 0.0f)
            {
                m_CountUp = true;
            }
            else if (m_Timer > effectDuration)
            {
                m_CountUp = false;
            }

            if (m_CountUp)
            {
                m_Timer += Time.deltaTime;
            }
            else
            {
                m_Timer -= Time.deltaTime;
            }

            for (int i = 0; i < effects.Length; i++)
            {
                effects[i].setEffectStrength(m_Timer/effectDuration);
            }

        }
    }
}
