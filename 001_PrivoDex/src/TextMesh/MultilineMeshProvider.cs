using System.Collections.Generic;
using PrivoDex.Font;
using PrivoDex.Support;
using UnityEngine;

namespace PrivoDex.TextMesh {
    /// <summary>
    /// Turns a Multiline into vertices: one quad (four UIVertex: bottom-left, top-left, top-right,
    /// bottom-right) per visible glyph, placed by the font's offsets, advances and kerning and
    /// mapped to the glyph's atlas rectangle.
    /// </summary>
    internal class MultilineMeshProvider {
        private readonly bool m_isEditor;

        public MultilineMeshProvider(bool isEditor) {
            m_isEditor = isEditor;
        }

        public void Build(Multiline multi, MelnoliaTextStyle style, Rect rect, Color32 color, out List<UIVertex> vbo) {
            vbo = new List<UIVertex>();
            var fontInfo = multi.FontInfo;
            if (fontInfo == null) {
                return;
            }
            var size = style.m_CharacterSize;
            var measure = new TextWidthTextMesh(fontInfo, style);
            var lines = multi.lines;
            for (var lineIndex = 0; lineIndex < lines.Count; lineIndex++) {
                var line = lines[lineIndex];
                var top = rect.yMax - lineIndex * size * style.m_LineSpacing;
                var penX = 0f;
                FontInfo.Glyph previous = null;
                for (var index = 0; index < line.length; index++) {
                    FontInfo.Glyph glyph;
                    var advance = measure.Advance(previous, line[index], out glyph);
                    if (glyph != null) {
                        // Kerning moves this glyph; the advance is what follows it.
                        var x = rect.xMin + (penX + advance - glyph.m_xAdvance + glyph.m_xOffset) * size;
                        var y = top - glyph.m_yOffset * size;
                        if (glyph.m_width > 0f && glyph.m_height > 0f) {
                            var x2 = x + glyph.m_width * size;
                            var y2 = y - glyph.m_height * size;
                            vbo.Add(MakeVertex(x, y2, glyph.m_uMin, glyph.m_vMin, color));
                            vbo.Add(MakeVertex(x, y, glyph.m_uMin, glyph.m_vMax, color));
                            vbo.Add(MakeVertex(x2, y, glyph.m_uMax, glyph.m_vMax, color));
                            vbo.Add(MakeVertex(x2, y2, glyph.m_uMax, glyph.m_vMin, color));
                        }
                    }
                    penX += advance;
                    previous = glyph;
                }
            }
        }

        /// <summary>
        /// Applies the style's effects to built geometry. The style carries no effect fields beyond
        /// size, spacing, colour and wrapping, which the build and Recolor apply, so the plain glyph
        /// quads are the result.
        /// </summary>
        public void RebuildEffects(MelnoliaTextStyle style, ref List<UIVertex> vbo) {
        }

        public void Recolor(Color32 color, ref List<UIVertex> vbo) {
            for (var index = 0; index < vbo.Count; index++) {
                var vertex = vbo[index];
                vertex.color = color;
                vbo[index] = vertex;
            }
        }

        // Outlines each quad in world space; debug lines are seen in the editor only.
        public void DrawDebugMesh(Matrix4x4 worldMatrix, List<UIVertex> vbo) {
            if (!m_isEditor || vbo == null) {
                return;
            }
            var debugLine = new DebugLine();
            for (var index = 0; index + 3 < vbo.Count; index += 4) {
                debugLine.DrawBox(worldMatrix.MultiplyPoint3x4(vbo[index].position),
                                  worldMatrix.MultiplyPoint3x4(vbo[index + 1].position),
                                  worldMatrix.MultiplyPoint3x4(vbo[index + 3].position),
                                  worldMatrix.MultiplyPoint3x4(vbo[index + 2].position));
            }
        }

        private static UIVertex MakeVertex(float x, float y, float u, float v, Color32 color) {
            var vertex = new UIVertex();
            vertex.position = new Vector3(x, y, 0f);
            vertex.color = color;
            vertex.uv0 = new Vector2(u, v);
            return vertex;
        }
    }
}
