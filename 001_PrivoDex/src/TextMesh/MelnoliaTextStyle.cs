using UnityEngine;

namespace PrivoDex.TextMesh {
    /// <summary>
    /// A text style asset: character size (pixels per line of the font), line spacing (in lines),
    /// colour and wrapping. The nested snapshots record one property group each, so a graphic can
    /// tell which group an inspector edit touched.
    /// </summary>
    public class MelnoliaTextStyle : ScriptableObject {
        public float m_CharacterSize = 16f;
        public float m_LineSpacing = 1f;
        public Color m_Color = Color.white;
        public HorizontalWrapMode m_WrapMode = HorizontalWrapMode.Wrap;

        /// <summary>Snapshot of the layout group: size, spacing and wrapping.</summary>
        public struct LayoutProperties {
            private float m_characterSize;
            private float m_lineSpacing;
            private HorizontalWrapMode m_wrapMode;

            public LayoutProperties(MelnoliaTextStyle s) {
                m_characterSize = s.m_CharacterSize;
                m_lineSpacing = s.m_LineSpacing;
                m_wrapMode = s.m_WrapMode;
            }

            public bool EqualsLayoutOf(MelnoliaTextStyle s) {
                return EqualsWrappingOf(s) && EqualsLineHeightOf(s);
            }

            // The wrap width is the rect width in font units, so it depends on the size too.
            public bool EqualsWrappingOf(MelnoliaTextStyle s) {
                return m_wrapMode == s.m_WrapMode && m_characterSize == s.m_CharacterSize;
            }

            public bool EqualsLineHeightOf(MelnoliaTextStyle s) {
                return m_characterSize == s.m_CharacterSize && m_lineSpacing == s.m_LineSpacing;
            }
        }

        /// <summary>
        /// Snapshot of the effect group. The style has no effect fields besides those of the other
        /// groups, so only the style taken is recorded: a default snapshot or another style differs.
        /// </summary>
        public struct EffectProperties {
            private MelnoliaTextStyle m_style;

            public EffectProperties(MelnoliaTextStyle s) {
                m_style = s;
            }

            public bool EqualsEffectOf(MelnoliaTextStyle s) {
                return ReferenceEquals(m_style, s);
            }
        }

        /// <summary>Snapshot of the gradient tiling group; like EffectProperties it records the style taken.</summary>
        public struct GradientTilingProperties {
            private MelnoliaTextStyle m_style;

            public GradientTilingProperties(MelnoliaTextStyle s) {
                m_style = s;
            }

            public bool EqualsGradientTilingOf(MelnoliaTextStyle s) {
                return ReferenceEquals(m_style, s);
            }
        }
    }
}
