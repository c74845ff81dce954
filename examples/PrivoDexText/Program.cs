/*
 * A command-line demo of the text-mesh path. It builds a font spec from the RAWF bytes and a text
 * style, attaches a MelnoliaTextBase to a GameObject with a RectTransform, and has
 * Engine.PopulateMesh fill a vertex helper from it. It then breaks the text into lines separately
 * with WordBreaker and TextLineReader for the same font and width, prints those lines, the
 * graphic's local bounds and one line per quad of the mesh, and exits with 0, or with 1 when the
 * font bytes are not a RAWF description.
 */
using System;
using System.IO;
using PrivoDex;
using PrivoDex.Support;
using PrivoDex.TextMesh;
using UnityEngine;
using UnityEngine.UI;

namespace PrivoDexText {
    /// <summary>
    /// Loads a RAWF font description, lays a text out with a MelnoliaTextBase on a GameObject,
    /// and prints the wrapped lines and the glyph quads of the mesh it populates.
    /// Usage: PrivoDexText [font.rawf] [text] [width]
    /// </summary>
    internal static class Program {
        private static int Main(string[] args) {
            // Each argument falls back to a default: the demo font next to the executable, a
            // two-line sample text and a width of 120.
            var fontPath = args.Length > 0 ? args[0] : Path.Combine(AppContext.BaseDirectory, "Font", "demo.rawf");
            var text = args.Length > 1 ? args[1] : "Hello World! AVA Toad\nTea Halo";
            var width = args.Length > 2 ? float.Parse(args[2], System.Globalization.CultureInfo.InvariantCulture) : 120f;

            var spec = new PrivoDexSpec();
            spec.m_FontData = File.ReadAllBytes(fontPath);
            spec.m_Texture = new Texture2D();
            var fontInfo = spec.GetFontInfo();
            if (fontInfo == null) {
                Console.Error.WriteLine("not a RAWF font description: " + fontPath);
                return 1;
            }
            var style = new MelnoliaTextStyle();
            style.m_CharacterSize = 16f;
            style.m_LineSpacing = 1.25f;
            style.m_Color = new Color(1f, 0.5f, 0f, 1f);
            style.m_WrapMode = HorizontalWrapMode.Wrap;

            var go = new GameObject("Text", typeof(RectTransform));
            var rt = (RectTransform) go.transform;
            // A top-left pivot makes the rect grow right and down from its origin; the height of
            // 200 only bounds the layout.
            rt.pivot = new Vector2(0f, 1f);
            rt.sizeDelta = new Vector2(width, 200f);
            var graphic = go.AddComponent<MelnoliaTextBase>();
            graphic.text = text;
            graphic.FontSpec = spec;
            graphic.FontStyle = style;

            var vh = Engine.PopulateMesh(graphic);

            Console.WriteLine("rect " + rt.rect.xMin + "," + rt.rect.yMin + " " + rt.rect.width + "x" + rt.rect.height +
                              ", size " + style.m_CharacterSize + ", spacing " + style.m_LineSpacing);
            Console.WriteLine("wrapped lines:");
            var breaker = new WordBreaker(new TextWidthTextMesh(fontInfo, style));
            var reader = new TextLineReader(text, false, false);
            // count-- > 0 runs the body ComputeNumLines times, and each pass reads the next hard
            // line, which is wrapped on its own.
            for (var count = reader.ComputeNumLines(); count-- > 0; ) {
                // The width is passed in units of the character size: 120 / 16 = 7.5.
                foreach (var line in breaker.BreakIntoLines(reader.GetNextLineAsSubstring(), width / style.m_CharacterSize)) {
                    Console.WriteLine("  \"" + line.CreateString() + "\"");
                }
            }

            var bounds = graphic.ComputeLocalBoundingRectangle();
            Console.WriteLine("bounds x " + bounds.x + " top " + bounds.y + " " + bounds.width + "x" + bounds.height);
            // Four vertices make one quad, so the count divided by four gives the number of glyph
            // quads.
            Console.WriteLine("quads (" + vh.currentVertCount / 4 + "): bottom-left .. top-right, uv, colour");
            var v0 = new UIVertex();
            var v2 = new UIVertex();
            for (var i = 0; i < vh.currentVertCount; i += 4) {
                vh.PopulateUIVertex(ref v0, i);
                // Vertices 0 and 2 of each quad are taken as its opposite corners; the colour
                // comes from vertex 0 only.
                vh.PopulateUIVertex(ref v2, i + 2);
                Console.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture,
                    "  ({0,6:0.##},{1,7:0.##})..({2,6:0.##},{3,7:0.##})  uv ({4:0.###},{5:0.###})..({6:0.###},{7:0.###})  #{8:X2}{9:X2}{10:X2}{11:X2}",
                    v0.position.x, v0.position.y, v2.position.x, v2.position.y,
                    v0.uv0.x, v0.uv0.y, v2.uv0.x, v2.uv0.y, v0.color.r, v0.color.g, v0.color.b, v0.color.a));
            }
            return 0;
        }
    }
}
