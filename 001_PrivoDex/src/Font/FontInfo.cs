using System.Collections.Generic;

namespace PrivoDex.Font {
    /// <summary>
    /// Runtime font metrics built from a RawFontInfo. Lengths are in font units, where one unit is
    /// the font's line height, so a style's character size in pixels scales them directly; atlas
    /// rectangles are in texture coordinates (0..1, v upwards).
    /// </summary>
    public class FontInfo {
        /// <summary>A glyph in font units, with its atlas rectangle and the kerning after it.</summary>
        internal class Glyph {
            public float m_xOffset;
            public float m_yOffset;
            public float m_width;
            public float m_height;
            public float m_xAdvance;
            public float m_uMin, m_vMin, m_uMax, m_vMax;
            public Dictionary<char, float> m_kerning;
        }

        private readonly Dictionary<char, Glyph> m_glyphs = new Dictionary<char, Glyph>();

        internal FontInfo(RawFontInfo raw) {
            var common = raw.m_commonInfo;
            float unit = common.m_lineHeight > 0 ? common.m_lineHeight : 1f;
            float atlasWidth = common.m_atlasWidth > 0 ? common.m_atlasWidth : 1f;
            float atlasHeight = common.m_atlasHeight > 0 ? common.m_atlasHeight : 1f;

            if (raw.m_charInfoDictionary == null) {
                return;
            }
            foreach (var info in raw.m_charInfoDictionary.Values) {
                var glyph = new Glyph();
                glyph.m_xOffset = info.m_xOffset / unit;
                glyph.m_yOffset = info.m_yOffset / unit;
                glyph.m_width = info.m_atlasRectWidth / unit;
                glyph.m_height = info.m_atlasRectHeight / unit;
                glyph.m_xAdvance = info.m_xAdvance / unit;
                // Atlas rows count from the top, texture v from the bottom.
                glyph.m_uMin = info.m_atlasRectX / atlasWidth;
                glyph.m_uMax = (info.m_atlasRectX + info.m_atlasRectWidth) / atlasWidth;
                glyph.m_vMax = 1f - info.m_atlasRectY / atlasHeight;
                glyph.m_vMin = 1f - (info.m_atlasRectY + info.m_atlasRectHeight) / atlasHeight;
                if (raw.m_kerningList != null && info.m_numKernings > 0) {
                    glyph.m_kerning = new Dictionary<char, float>(info.m_numKernings);
                    var end = System.Math.Min(raw.m_kerningList.Count, info.m_firstKerningIndex + info.m_numKernings);
                    for (var index = System.Math.Max(0, info.m_firstKerningIndex); index < end; index++) {
                        var kerning = raw.m_kerningList[index];
                        glyph.m_kerning[(char) kerning.m_secondChar] = kerning.m_xAmount / unit;
                    }
                }
                m_glyphs[(char) info.m_id] = glyph;
            }
        }

        /// <summary>The glyph of c, or null when the font lacks it.</summary>
        internal Glyph GetGlyph(char c) {
            Glyph glyph;
            return m_glyphs.TryGetValue(c, out glyph) ? glyph : null;
        }

        /// <summary>The kerning between first and second, in font units (zero when there is none).</summary>
        internal float GetKerning(Glyph first, char second) {
            float amount;
            return (first != null && first.m_kerning != null && first.m_kerning.TryGetValue(second, out amount)) ? amount : 0f;
        }
    }
}
