using UnityEngine;
using UnityEngine.UI;

namespace UI.Views
{
    /// <summary>
    /// Restarts a group of UnlockEffect pops together.
    /// </summary>
    public class UnlockEffectView : MonoBehaviour
    {
        public UnlockEffect[] effects;

        // Use this for initialization
        void Start()
        {
            
        }

        // Update is called once per frame
        void Update()
        {

        }

        public void ResetEffect()
        {
            // effects must be assigned and contain no null entries.
            for(int i=0; i < effects.Length; i++)
            {
                effects[i].ResetEffect();
            }
        }
    }
}
