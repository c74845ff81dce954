/*
 * Plays a placeholder ad: showing it activates the object and counts down five seconds on a text
 * label, then deactivates it and invokes onAdfinished.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace UI.Views
{
    public class FakeAdView : MonoBehaviour
    {
        [SerializeField]
        private Text adTimerText;

        public delegate void Callback();
        public Callback onAdfinished;

        private void HideFakeAd()
        {
            gameObject.SetActive(false);

            if (onAdfinished != null)
            {
                onAdfinished.Invoke();
            }
        }

        public void ShowFakeAd()
        {
            // The object is activated before StartCoroutine because Unity cannot start a coroutine
            // on an inactive GameObject.
            gameObject.SetActive(true);
            StartCoroutine(UpdateAd());
        }

        private IEnumerator UpdateAd()
        {
            float timer = 5;
            while (timer > 0)
            {
                adTimerText.text = timer.ToString("n2");
                timer -= Time.deltaTime;
                yield return null;
            }
            HideFakeAd();
        }
    }
}
