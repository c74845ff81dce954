// Stand-in for the Unity engine: the host's hooks into the UI (button clicks, mesh rebuilds).
using UnityEngine.UI;

namespace UnityEngine
{
    /// <summary>Host hooks for the UI share of the engine.</summary>
    public static partial class Engine
    {
        /// <summary>Presses the button as a click would: raises onClick if it is active and interactable; returns whether it did.</summary>
        public static bool Click(Button button)
        {
            return button != null && button.Press();
        }

        /// <summary>Runs the graphic's OnPopulateMesh on a fresh VertexHelper and returns it.</summary>
        public static VertexHelper PopulateMesh(Graphic graphic)
        {
            VertexHelper vh = new VertexHelper();
            graphic.Rebuild(vh);
            return vh;
        }
    }
}
