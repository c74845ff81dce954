// Stand-in for the Unity engine: UnityEngine.EventSystems.EventSystem; the host's taps land on the playfield, never over the UI.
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

        public bool IsPointerOverGameObject(int pointerId)
        {
            return false;
        }
    }
}
