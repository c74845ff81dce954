// Stand-in for the Unity engine: UnityEngine.UI.ScrollRect, holding its scroll position.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>A scroll view; the position runs from (0,0) bottom-left to (1,1) top-right.</summary>
    public class ScrollRect : UIBehaviour
    {
        private Vector2 m_NormalizedPosition;

        public Vector2 normalizedPosition { get { return m_NormalizedPosition; } set { m_NormalizedPosition = value; } }
    }
}
