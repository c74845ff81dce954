using System.Collections.Generic;
using PrivoDex.Font;
using PrivoDex.Support;

namespace PrivoDex.TextMesh {
    /// <summary>
    /// Greedy word wrapping: a line is cut at the last space run that keeps it within the width,
    /// the space run itself being dropped; a word wider than the width is cut between characters,
    /// keeping at least one character per line. The pieces are Substrings of the source line.
    /// </summary>
    internal class WordBreaker {
        private readonly TextWidthTextMesh m_measure;

        public WordBreaker(TextWidthTextMesh measure) {
            m_measure = measure;
        }

        public IEnumerable<Substring> BreakIntoLines(Substring line, float maxWidth) {
            var length = line.length;
            if (length == 0) {
                yield return line;
                yield break;
            }

            var start = 0;
            while (start < length) {
                var width = 0f;
                FontInfo.Glyph previous = null;
                var breakEnd = -1;
                var index = start;
                for (; index < length; index++) {
                    var c = line[index];
                    FontInfo.Glyph glyph;
                    var next = width + m_measure.Advance(previous, c, out glyph);
                    if (c == ' ') {
                        // Spaces never overflow; the first of a run after a word is a break point.
                        if (index > start && line[index - 1] != ' ') {
                            breakEnd = index;
                        }
                    }
                    else if (next > maxWidth && index > start) {
                        break;
                    }
                    width = next;
                    previous = glyph;
                }

                if (index >= length) {
                    yield return new Substring(line, start, length - start);
                    yield break;
                }

                var end = (breakEnd > start) ? breakEnd : index;
                yield return new Substring(line, start, end - start);
                // The next line starts after the space run.
                for (start = end; start < length && line[start] == ' '; start++) { }
            }
        }
    }
}
