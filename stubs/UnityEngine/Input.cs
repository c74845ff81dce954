// Stand-in for the Unity engine: Input and Touch, fed by the host for the current frame.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>One finger on the screen.</summary>
    public struct Touch
    {
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    /// <summary>Input of the current frame, as the host fed it through Engine.</summary>
    public sealed class Input
    {
        internal static Touch[] s_Touches = new Touch[0];
        internal static readonly HashSet<KeyCode> s_KeysDown = new HashSet<KeyCode>();
        /// <summary>The object the current touch was aimed at (a tap on a path), null for a playfield tap.</summary>
        internal static GameObject s_TouchTarget;

        public static Touch[] touches { get { return (Touch[])s_Touches.Clone(); } }
        public static int touchCount { get { return s_Touches.Length; } }
        public static Touch GetTouch(int index) { return s_Touches[index]; }
        public static bool GetKeyDown(KeyCode key) { return s_KeysDown.Contains(key); }

        /// <summary>Button 0 follows the first touch, as Unity simulates the mouse from touches.</summary>
        public static bool GetMouseButton(int button)
        {
            return button == 0 && s_Touches.Length > 0 && s_Touches[0].phase != TouchPhase.Ended && s_Touches[0].phase != TouchPhase.Canceled;
        }

        public static bool GetMouseButtonDown(int button)
        {
            return button == 0 && s_Touches.Length > 0 && s_Touches[0].phase == TouchPhase.Began;
        }
    }

    public static partial class Engine
    {
        /// <summary>A touch that begins at position (screen pixels), on target if one is given, and lasts the next frame.</summary>
        public static void Tap(Vector2 position, GameObject target = null)
        {
            Input.s_Touches = new[] { new Touch { position = position, phase = TouchPhase.Began } };
            Input.s_TouchTarget = target;
        }

        /// <summary>Reports key as pressed down during the next frame.</summary>
        public static void SetKeyDown(KeyCode key)
        {
            Input.s_KeysDown.Add(key);
        }

        /// <summary>Clears touches and keys; called by Step at the end of each frame.</summary>
        internal static void ClearFrameInput()
        {
            Input.s_Touches = new Touch[0];
            Input.s_TouchTarget = null;
            Input.s_KeysDown.Clear();
        }
    }
}
