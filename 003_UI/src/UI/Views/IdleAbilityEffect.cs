/*
 * Rocks a UI element about its Z axis in an endless loop. On each cycle of effectDuration seconds,
 * the curve value times intensity is added, in degrees, to the rotation captured in Start, and
 * then the timer wraps to zero.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UI.Views
{
    public class IdleAbilityEffect : MonoBehaviour {

        private float m_Timer; 
        private Vector3 m_InitialRotation;
        public AnimationCurve rotationOffset = AnimationCurve.EaseInOut(0, 1, 1, 0);
        public float effectDuration = 1.0f;
        public float intensity = 1.0f;

        RectTransform m_TargetTransform { get { return GetComponent<RectTransform>(); } }

        // Use this for initialization
        void Start () {
            m_InitialRotation = m_TargetTransform.eulerAngles;
        }

        // Update is called once per frame
        void Update () {
            // With the default curve, the offset eases from intensity down to 0 over one cycle,
            // then snaps back to intensity when the timer wraps.
            m_TargetTransform.eulerAngles = new Vector3(m_InitialRotation.x, m_InitialRotation.y, m_InitialRotation.z + rotationOffset.Evaluate(m_Timer/effectDuration) * intensity);
            m_Timer += Time.deltaTime;
            if (m_Timer > effectDuration)
                m_Timer = 0.0f;
        }
    }
}
