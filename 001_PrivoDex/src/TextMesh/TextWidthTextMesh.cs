using PrivoDex.Font;
using PrivoDex.Support;

namespace PrivoDex.TextMesh {
    /// <summary>
    /// Measures text in font units (one unit per line height): the sum of the glyph advances plus
    /// the kerning between neighbours. Characters the font lacks measure zero.
    /// </summary>
    internal class TextWidthTextMesh {
        private readonly FontInfo m_fontInfo;

        public TextWidthTextMesh(FontInfo fontInfo, MelnoliaTextStyle style) {
            // Font units do not depend on the style; the caller scales by its character size.
            m_fontInfo = fontInfo;
        }

        /// <summary>The width that c adds after previous (null at a line start).</summary>
        internal float Advance(FontInfo.Glyph previous, char c, out FontInfo.Glyph glyph) {
            glyph = (m_fontInfo != null) ? m_fontInfo.GetGlyph(c) : null;
            if (glyph == null) {
                return 0f;
            }
            return m_fontInfo.GetKerning(previous, c) + glyph.m_xAdvance;
        }

        /// <summary>The width of length characters of s from start.</summary>
        internal float Measure(Substring s, int start, int length) {
            var width = 0f;
            FontInfo.Glyph previous = null;
            for (var index = start; index < start + length; index++) {
                FontInfo.Glyph glyph;
                width += Advance(previous, s[index], out glyph);
                previous = glyph;
            }
            return width;
        }
    }
}
