/*
 * Plays a scale pop on this transform. For effectDuration seconds after ResetAttackEffect, the
 * scale follows the curve, and afterwards it returns to the scale captured in Start.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UI.Views
{
    public class HeroAttackEffect : MonoBehaviour
    {

        public float effectDuration;
        public AnimationCurve scaling = AnimationCurve.Linear(0, 2, 1, 1);

        Vector3 m_NeutralScale;
        float m_Timer;

        // Use this for initialization
        void Start()
        {
            m_NeutralScale = transform.localScale;
            // Because the timer starts at zero, the pop also plays once right after Start.
            m_Timer = 0;
        }

        void Update()
        {
            if (m_Timer < effectDuration)
            {
                m_Timer += Time.deltaTime;
                // Time is normalised by effectDuration. With the default curve, halfway through
                // gives 1.5 times the neutral scale.
                transform.localScale = m_NeutralScale * scaling.Evaluate(m_Timer / effectDuration);
            }
            else
            {
                transform.localScale = m_NeutralScale;
            }
        }

        public void ResetAttackEffect()
        {
            m_Timer = 0;
        }
    }
}
