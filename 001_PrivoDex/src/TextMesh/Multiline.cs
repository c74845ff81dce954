using System.Collections.Generic;
using PrivoDex.Font;
using PrivoDex.Support;
using UnityEngine;

namespace PrivoDex.TextMesh {
    /// <summary>
    /// The lines a text graphic shows, with the font and style they are laid out in. Lines run
    /// from the top of the rect down, one every character size times line spacing pixels, each
    /// starting at the rect's left edge.
    /// </summary>
    internal class Multiline {
        private FontInfo m_fontInfo;
        private MelnoliaTextStyle m_fontStyle;
        private readonly List<Substring> m_lines = new List<Substring>();

        public Multiline(FontInfo fontInfo, MelnoliaTextStyle fontStyle) {
            m_fontInfo = fontInfo;
            m_fontStyle = fontStyle;
        }

        public FontInfo FontInfo {
            get { return m_fontInfo; }
            set { m_fontInfo = value; }
        }

        public MelnoliaTextStyle FontStyle {
            set { m_fontStyle = value; }
        }

        public List<Substring> lines { get { return m_lines; } }

        public void SetNumberOfLines(int count) {
            if (m_lines.Count > count) {
                m_lines.RemoveRange(count, m_lines.Count - count);
            }
            while (m_lines.Count < count) {
                m_lines.Add(Substring.Empty);
            }
        }

        public void ReplaceLine(int index, Substring line) {
            m_lines[index] = line;
        }

        /// <summary>
        /// The rect the lines cover: x, y is the top-left corner and height extends downwards.
        /// characterSize overrides the style's when it is a number (NaN keeps the style's).
        /// </summary>
        public Rect ComputeMeshBoundingRect(MelnoliaTextStyle style, Rect rect, float characterSize) {
            style = style ?? m_fontStyle;
            if (style == null) {
                return Rect.MinMaxRect(rect.xMin, rect.yMax, rect.xMin, rect.yMax);
            }
            if (float.IsNaN(characterSize)) {
                characterSize = style.m_CharacterSize;
            }
            var measure = new TextWidthTextMesh(m_fontInfo, style);
            var width = 0f;
            foreach (var line in m_lines) {
                width = Mathf.Max(width, measure.Measure(line, 0, line.length));
            }
            return Rect.MinMaxRect(rect.xMin, rect.yMax, rect.xMin + width * characterSize,
                                   rect.yMax + m_lines.Count * characterSize * style.m_LineSpacing);
        }
    }
}
