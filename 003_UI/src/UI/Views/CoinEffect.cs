/*
 * Shows the attached Image for effectDuration seconds after each ResetEffect call, then hides it
 * again. Start hides it at first.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UI.Views
{
    public class CoinEffect : MonoBehaviour {

        public float effectDuration;
        float m_Timer;

        // Use this for initialization
        void Start () {
            gameObject.GetComponent<Image>().enabled = false;
        }

        // Update is called once per frame
        void Update () {
            // The timer stops once it reaches effectDuration, so the Image is hidden exactly once
            // per reset.
            if (m_Timer < effectDuration)
            {
                m_Timer += Time.deltaTime;
                if (m_Timer >= effectDuration)
                {
                    gameObject.GetComponent<Image>().enabled = false;
                }
            }	
        }

        public void ResetEffect()
        {
            gameObject.GetComponent<Image>().enabled = true;
            m_Timer = 0;
        }
    }
}
