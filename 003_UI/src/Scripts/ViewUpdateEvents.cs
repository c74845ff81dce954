/*
 * Runs each added callback either at once or, when isDelayed is set, gathers it into one multicast
 * delegate that a coroutine fires once after the current frame has rendered. All callbacks added
 * during the same frame run together, in the order they were added.
 */
using UnityEngine;
using System.Collections;

namespace Scripts
{
    public class ViewUpdateEvents : MonoBehaviour
    {
        public delegate void Callback();
        public Callback callbacks;

        public bool isDelayed = false;

        public void AddEvent(Callback cb)
        {
            if(isDelayed)
            {
                if (callbacks != null)
                {
                    callbacks += cb;
                }
                else
                {
                    callbacks += cb;
                    // The coroutine starts only for the first callback of a batch, while the
                    // delegate is still null; later additions in that frame join the pending
                    // batch.
                    StartCoroutine(FireEvents());
                }
            }
            else
            {
                cb();
            }
        }

        IEnumerator FireEvents()
        {
            yield return new WaitForEndOfFrame();
            if (callbacks != null)
            {
                callbacks();
            }
            // Clearing the delegate lets the next AddEvent start a new batch.
            callbacks = null;
        }
    }
}
