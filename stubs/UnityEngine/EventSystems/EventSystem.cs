// Stand-in for the Unity engine: UnityEngine.EventSystems.EventSystem; a touch is over the UI when the host tapped a UI object.
namespace UnityEngine.EventSystems
{
    /// <summary>The scene's event system; the first one enabled becomes current.</summary>
    public class EventSystem : UIBehaviour
    {
        private static EventSystem s_Current;

        public static EventSystem current { get { return s_Current; } }

        protected override void OnEnable()
        {
            base.OnEnable();
            if (s_Current == null)
            {
                s_Current = this;
            }
        }

        protected override void OnDisable()
        {
            if (s_Current == this)
            {
                s_Current = null;
            }
            base.OnDisable();
        }

        /// <summary>True when the touch was aimed at an active UI object (one with a RectTransform, under a canvas).</summary>
        public bool IsPointerOverGameObject(int pointerId)
        {
            GameObject target = Input.s_TouchTarget;
            return pointerId < Input.touchCount && target != null && target.activeInHierarchy && target.transform is RectTransform;
        }
    }
}
