using UnityEngine;

using HfxCore;

using Gameplay;

namespace UI.Views
{
    /// <summary>
    /// This represents the client side of the rift
    /// </summary>
    public class RiftView : MonoBehaviour
    {
        public Animator riftAnimator;
        public Animator dizzyAnimator;
        public TouchTrigger onTriggerDelegate;

        public delegate void Callback();

        /// <summary>
        /// Initializes this instance.
        /// </summary>
        public void Init(TouchTrigger.Callback onClick)
        {
            // Clicks on the rift are forwarded through the TouchTrigger to the supplied callback.
            onTriggerDelegate.Init(onClick);
        }

        /// <summary>
        /// Triggs the show rift animation
        /// </summary>
        public void ShowRift()
        {
            riftAnimator.SetTrigger("OnEnter");
        }

        /// <summary>
        /// Triggers the hide rift animation
        /// </summary>
        public void HideRift()
        {
            riftAnimator.SetTrigger("OnExit");
        }

        public void RiftClicked()
        {
            riftAnimator.SetTrigger("OnTap");
        }

        public void StartDizzy()
        {
            // The opposite trigger is reset first so that a stale StopDizzy cannot fire
            // immediately after StartDizzy.
            dizzyAnimator.ResetTrigger("StopDizzy");
            dizzyAnimator.SetTrigger("StartDizzy");
        }

        public void StopDizzy()
        {
            // StartDizzy is cleared first, for the same reason, so a queued start cannot undo this
            // stop.
            dizzyAnimator.ResetTrigger("StartDizzy");
            dizzyAnimator.SetTrigger("StopDizzy");
        }
    }
}
