/*
 * Checks the bitmap-font library on the demo font. The binary reader fills a RawFontInfo with
 * common metrics, glyphs, pages and kerning pairs. PrivoDexSpec turns the same bytes into a cached
 * FontInfo, TextWidthTextMesh measures runs of it, and WordBreaker splits text into lines against
 * a width. MelnoliaTextBase, driven through Engine.PopulateMesh, emits one quad per visible glyph.
 * The helpers build a fresh spec and style on every call, so the tests share no font state.
 * Expected widths are pixel advances and kerning from the font, divided by 32.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using PrivoDex;
using PrivoDex.Font;
using PrivoDex.Support;
using PrivoDex.TextMesh;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests {
    /// <summary>The bitmap-font text library: reading font descriptions, wrapping and laying out text.</summary>
    public class PrivoDexTests {
        // The demo font ships with the example; it is found from this source file's place in the tree.
        private static byte[] DemoFont([CallerFilePath] string sourcePath = "") {
            // The compiler fills sourcePath with this file's path at build time. Two levels up
            // from its folder, tests/Game.Tests, is the tree root, so the read works only where
            // the sources are on disk at run time.
            return File.ReadAllBytes(Path.Combine(Path.GetDirectoryName(sourcePath), "..", "..",
                                                  "examples", "PrivoDexText", "Font", "demo.rawf"));
        }

        /// <summary>
        /// With character size 32 and line spacing 1, one measure unit is 32 px and lines sit 32 px
        /// apart in the graphic test. Wrap mode lets text break at the width.
        /// </summary>
        private static MelnoliaTextStyle Style(float size) {
            var style = new MelnoliaTextStyle();
            style.m_CharacterSize = size;
            style.m_LineSpacing = 1f;
            style.m_WrapMode = HorizontalWrapMode.Wrap;
            return style;
        }

        /// <summary>
        /// Every call parses the bytes again through a new spec, so no FontInfo is shared between
        /// callers.
        /// </summary>
        private static FontInfo DemoFontInfo() {
            var spec = new PrivoDexSpec();
            spec.m_FontData = DemoFont();
            return spec.GetFontInfo();
        }

        /// <summary>
        /// The width is in Measure's units, where a pixel advance is divided by 32. Each line comes
        /// back as a Substring and is copied out with CreateString for comparison.
        /// </summary>
        private static List<string> Wrap(string text, float width) {
            var breaker = new WordBreaker(new TextWidthTextMesh(DemoFontInfo(), Style(32f)));
            return breaker.BreakIntoLines(new Substring(text), width).Select(s => s.CreateString()).ToList();
        }

        [Fact]
        public void ReadsFontFileSections() {
            var raw = new RawFontInfo();
            using (var reader = new BinaryReader(new MemoryStream(DemoFont()))) {
                // Read reports failure by returning false, as the rejection test shows; here it
                // must succeed.
                Assert.True(new RawFontInfoReader(false).Read(raw, reader));
            }
            Assert.Equal(32, raw.m_commonInfo.m_lineHeight);
            Assert.Equal(26, raw.m_commonInfo.m_maxBottom);
            Assert.Equal(13, raw.m_charInfoDictionary.Count);
            Assert.Equal("demo-atlas.png", raw.m_pageInfoDictionary[0].m_fileName);
            var a = raw.m_charInfoDictionary['A'];
            Assert.Equal(17, a.m_xAdvance);
            // m_firstKerningIndex indexes the flat kerning list. The entry there is A followed by
            // V with -3, the pair the measuring tests rely on.
            var kerning = raw.m_kerningList[a.m_firstKerningIndex];
            Assert.Equal((ushort) 'V', kerning.m_secondChar);
            Assert.Equal((short) -3, kerning.m_xAmount);
        }

        [Fact]
        public void SpecKeepsOneFontInfoAndAppliesKerning() {
            var spec = new PrivoDexSpec();
            spec.m_FontData = DemoFont();
            var info = spec.GetFontInfo();
            // Repeated calls return the very same object, so the bytes are parsed once per spec.
            Assert.Same(info, spec.GetFontInfo());
            var measure = new TextWidthTextMesh(info, Style(32f));
            // For AV, A's advance 17 plus V's 17, less the A–V kerning of 3, gives 31 px, which is
            // 31/32 units. AH has no pair, so it measures 34/32. The last argument compares to 4
            // decimals.
            Assert.Equal((17f + 17f - 3f) / 32f, measure.Measure(new Substring("AV"), 0, 2), 4);
            Assert.Equal((17f + 17f) / 32f, measure.Measure(new Substring("AH"), 0, 2), 4);
        }

        [Fact]
        public void RejectsFileWithoutRawfHeadOrTruncated() {
            var data = DemoFont();
            // The copy leaves data intact for the truncation case below. Changing the first byte
            // is enough to fail the header check.
            var wrongMagic = (byte[]) data.Clone();
            wrongMagic[0] = (byte) 'X';
            using (var reader = new BinaryReader(new MemoryStream(wrongMagic))) {
                Assert.False(new RawFontInfoReader(false).Read(new RawFontInfo(), reader));
            }
            var spec = new PrivoDexSpec();
            spec.m_FontData = wrongMagic;
            Assert.Null(spec.GetFontInfo());
            // The first 40 bytes still start with the right header but cut the sections short.
            // This too yields null rather than an exception.
            spec.m_FontData = data.Take(40).ToArray();
            Assert.Null(spec.GetFontInfo());
        }

        [Fact]
        public void WrapsLongLineAtSpaces() {
            // "Hello" is 69/32 units, " " 8/32, "World" 68/32 (W-o kerning -1).
            Assert.Equal(new[] { "Hello World", "Hello World" }, Wrap("Hello World Hello World", 5f));
            // At width 5, "Hello World" is (69+8+68)/32 ≈ 4.53 and fits, while adding " Hello"
            // reaches 222/32 ≈ 6.94, so there are two lines. At width 3 even 4.53 is too wide, so
            // each word stands alone. The double space disappears at the break instead of staying
            // on a line.
            Assert.Equal(new[] { "Hello", "World", "Hello", "World" }, Wrap("Hello World  Hello World", 3f));
            Assert.Equal(new[] { "Hello World Hello World" }, Wrap("Hello World Hello World", 100f));
        }

        [Fact]
        public void CutsWordWiderThanLineAndKeepsEmptyLine() {
            // One unit is 32 px. A word wider than the line is cut between letters into the pieces
            // that fit. Empty text still yields one empty line, not an empty list.
            Assert.Equal(new[] { "He", "ll", "o" }, Wrap("Hello", 1f));
            Assert.Equal(new[] { "" }, Wrap("", 1f));
        }

        [Fact]
        public void GraphicBuildsOneQuadPerGlyphOnWrappedLines() {
            var spec = new PrivoDexSpec();
            spec.m_FontData = DemoFont();
            // Pivot (0,1) puts the origin at the top-left, so x grows right from 0 and lines go
            // down into negative y.
            var go = new GameObject("Text", typeof(RectTransform));
            var rt = (RectTransform) go.transform;
            rt.pivot = new Vector2(0f, 1f);
            rt.sizeDelta = new Vector2(40f, 64f);
            var graphic = go.AddComponent<MelnoliaTextBase>();
            graphic.text = "AV AV AV";
            graphic.FontSpec = spec;
            graphic.FontStyle = Style(32f);

            // PopulateMesh returns the vertex data the graphic would draw, four vertices per glyph
            // quad.
            var vh = Engine.PopulateMesh(graphic);

            // Each "AV" is 31/32 units = 31 px in a 40 px rect, so three lines; the 64 px rect shows two.
            Assert.Equal(4 * 4, vh.currentVertCount);
            var a = new UIVertex();
            var v = new UIVertex();
            var secondLineA = new UIVertex();
            // Vertex 1 lies in quad 0, the first A; vertex 5 in quad 1, its V; vertex 9 in quad 2,
            // the A that opens the second line.
            vh.PopulateUIVertex(ref a, 1);
            vh.PopulateUIVertex(ref v, 5);
            vh.PopulateUIVertex(ref secondLineA, 9);
            Assert.Equal(0f, a.position.x, 3);
            // V starts 14 px right of A: A's advance of 17 less the A–V kerning of 3.
            Assert.Equal(14f, v.position.x, 3);
            Assert.Equal(-6f, a.position.y, 3);
            // The two lines are exactly 32 px apart, one line height at size 32 with spacing 1.
            Assert.Equal(-38f, secondLineA.position.y, 3);
            // A texture v of 1 is the top edge of the atlas. V's u is expected at 32/128 of the
            // page width.
            Assert.Equal(1f, a.uv0.y, 3);
            Assert.Equal(32f / 128f, v.uv0.x, 3);

            // Style and font given before any text or fill, right after the component is added.
            var early = new GameObject("Early", typeof(RectTransform));
            ((RectTransform) early.transform).sizeDelta = new Vector2(40f, 64f);
            var earlyGraphic = early.AddComponent<MelnoliaTextBase>();
            earlyGraphic.FontStyle = Style(32f);
            earlyGraphic.FontSpec = spec;
            earlyGraphic.text = "AV";
            // "AV" is 31 px and fits on one 40 px line, so it gives two quads and eight vertices.
            Assert.Equal(2 * 4, Engine.PopulateMesh(earlyGraphic).currentVertCount);
        }
    }
}
