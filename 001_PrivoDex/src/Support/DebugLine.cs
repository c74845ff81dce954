using UnityEngine;

namespace PrivoDex.Support {
    /// <summary>
    /// A convenience class for drawing debug lines in Unity.
    /// </summary>
    internal class DebugLine {
        private Color32 m_color;
        private float m_duration;

        /// <summary>
        /// Constructs a new instance of DebugLine.
        /// </summary>
        /// <param name="color">Four 8-bit channels in ARGB order.</param>
        /// <param name="duration">Duration in seconds the line is rendered for.</param>
        public DebugLine(uint color = 0xFF00FF00u, float duration = 0) {
            m_color = UInt32ToColor32(color);
            m_duration = duration;
        }

        /// <summary>
        /// Converts an AARRGGBB four-channel color specification in 32-bit value to
        /// its Unity3d representation
        /// </summary>
        /// <param name="argb">The color the method is to expand.</param>
        /// <returns>The Color32 of four 8-bit channels that represents it
        /// in Unity.</returns>
        public static Color32 UInt32ToColor32(uint argb) {
            // Color32 takes r, g, b, a, so the top byte moves to the last argument. Example:
            // 0xFF00FFFF gives r 0, g 255, b 255, a 255, which is cyan.
            return new Color32((byte) ((argb >> 16) & 0xFFu),
                                (byte) ((argb >> 8) & 0xFFu),
                                (byte) (argb & 0xFFu),
                                (byte) ((argb >> 24) & 0xFF));
        }

        /// <summary>
        /// Draws a Unity Debug line between the two provided points in world space.
        /// </summary>
        /// <param name="start">The starting coordinates in world space.</param>
        /// <param name="end">The ending coordinates in world space.</param>
        public void Draw(Vector3 start, Vector3 end) {
            // depthTest is false, so the lines show through geometry. A duration of zero draws
            // them for one frame, so they must be redrawn on every fill.
            Debug.DrawLine(start, end, m_color, m_duration, false);
        }

        /// <summary>
        /// Draws a box with the coordinates provided
        /// </summary>
        /// <param name="v0">First vertex: Bottom Left</param>
        /// <param name="v1">Second vertex: Top Left</param>
        /// <param name="v2">Third vertex: Bottom Right</param>
        /// <param name="v3">Fourth vertex: Top Right</param>
        public void DrawBox(Vector3 v0, Vector3 v1, Vector3 v2, Vector3 v3) {
            // Five lines in all: the four sides plus the diagonal from top-left to bottom-right.
            Draw(v0, v1);  // Left edge
            Draw(v1, v2);  // Diagonal
            Draw(v2, v0);  // Bottom edge
            Draw(v1, v3);  // Top edge
            Draw(v3, v2);  // Right edge
        }
    }
}
