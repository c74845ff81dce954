using System.Collections.Generic;

namespace PrivoDex.Font {
    /// <summary>
    /// The contents of a binary font description as RawFontInfoReader reads them: the common
    /// metrics, the kerning table, the glyphs by character code and the atlas pages.
    /// </summary>
    internal class RawFontInfo {
        /// <summary>Font-wide metrics (the COMM section).</summary>
        public class CommonInfo {
            public int m_scaleWidth;
            public int m_scaleHeight;
            public uint m_atlasWidth;
            public uint m_atlasHeight;
            public int m_lineHeight;
            public int m_base;
            public int m_numPages;
            // The vertical extent of the printable ASCII glyphs (the CHAR section).
            public int m_minYOffset;
            public int m_maxBottom;
        }

        /// <summary>One kerning entry: the amount added after the owning glyph when followed by m_secondChar.</summary>
        public struct KerningData {
            public ushort m_secondChar;
            public short m_xAmount;

            public KerningData(ushort secondChar, short xAmount) {
                m_secondChar = secondChar;
                m_xAmount = xAmount;
            }
        }

        /// <summary>One glyph: its atlas rectangle, placement, advance and its run in the kerning table.</summary>
        public class CharInfo {
            public ushort m_id;
            public ushort m_page;
            public int m_atlasRectX;
            public int m_atlasRectY;
            public int m_atlasRectWidth;
            public int m_atlasRectHeight;
            public int m_border;
            public int m_borderOffset;
            public int m_xOffset;
            public int m_yOffset;
            public int m_xAdvance;
            public int m_numKernings;
            public int m_firstKerningIndex;
        }

        /// <summary>One atlas page and the file holding it.</summary>
        public class PageInfo {
            public int m_id;
            public string m_fileName;
        }

        public CommonInfo m_commonInfo;
        public List<KerningData> m_kerningList;
        public Dictionary<ushort, CharInfo> m_charInfoDictionary;
        public Dictionary<int, PageInfo> m_pageInfoDictionary;
    }
}
