/*
 * Exercises the two string table loaders and the "$[id]" placeholder expansion. Input is built in
 * memory, loaded into the shared static LocalizationSelector.stringTable the way
 * LocalizationLoader does, and then expanded against it. The constructor clears the table before
 * each test, because it is static. Binary input comes from the Chunk, Strs and Riff helpers, which
 * can misstate sizes or cut bytes off to reach the loader's error paths.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using HfxLocalization;
using HfxLocalization.UI;
using Xunit;

namespace Game.Tests {
    /// <summary>The string table loaders, fed as LocalizationLoader feeds them, and placeholder expansion.</summary>
    public class LocalizationTests {
        /// <summary>
        /// Source name passed to the loaders; error messages are expected to begin with it.
        /// </summary>
        private const string k_Path = "strings_test";

        public LocalizationTests() {
            LocalizationSelector.stringTable.Clear();
        }

        // As LocalizationLoader.LoadCookieJar does.
        private static void LoadCookieJar(string text) {
            var items = new List<KeyValuePair<int, string>>();
            new CookieJarLoader(new StringReader(text), items, k_Path).Load();
            LocalizationSelector.stringTable.AddItems(items);
            LocalizationSelector.stringTable.FinishAdding();
        }

        // As LocalizationLoader.LoadStringDictionary does.
        private static void LoadStringDictionary(byte[] bytes) {
            var reader = new BinaryReader(new MemoryStream(bytes));
            new RiffStringDictionaryLoader(reader, LocalizationSelector.stringTable.AddItems, k_Path).Load();
            LocalizationSelector.stringTable.FinishAdding();
        }

        /// <summary>
        /// One RIFF chunk: four ASCII id bytes, a little-endian uint size (statedSize may misstate
        /// it), the data, and a pad byte when the data length is odd. A 3-byte chunk therefore
        /// takes 8 + 3 + 1 = 12 bytes.
        /// </summary>
        private static byte[] Chunk(string id, byte[] data, int? statedSize = null) {
            var ms = new MemoryStream();
            var w = new BinaryWriter(ms);
            w.Write(Encoding.ASCII.GetBytes(id));
            w.Write((uint)(statedSize ?? data.Length));
            w.Write(data);
            if ((data.Length & 1) != 0) {
                w.Write((byte)0);
            }
            return ms.ToArray();
        }

        /// <summary>
        /// Arguments alternate id and text. The payload is an int count, then for each entry an int
        /// id, the UTF-8 byte length and the bytes, so Strs(5, "Tap") is 4 + 4 + 4 + 3 = 15 bytes.
        /// </summary>
        private static byte[] Strs(params object[] idsAndTexts) {
            var ms = new MemoryStream();
            var w = new BinaryWriter(ms);
            w.Write(idsAndTexts.Length / 2);
            for (int i = 0; i < idsAndTexts.Length; i += 2) {
                byte[] text = Encoding.UTF8.GetBytes((string)idsAndTexts[i + 1]);
                w.Write((int)idsAndTexts[i]);
                w.Write(text.Length);
                w.Write(text);
            }
            return ms.ToArray();
        }

        /// <summary>
        /// The header size counts the 4-byte form tag plus every chunk, shifted by sizeDelta so
        /// tests can make it disagree with the bytes that follow.
        /// </summary>
        private static byte[] Riff(string riff, string form, int sizeDelta, params byte[][] chunks) {
            var body = new MemoryStream();
            foreach (byte[] chunk in chunks) {
                body.Write(chunk);
            }
            var ms = new MemoryStream();
            var w = new BinaryWriter(ms);
            w.Write(Encoding.ASCII.GetBytes(riff));
            w.Write((uint)(4 + body.Length + sizeDelta));
            w.Write(Encoding.ASCII.GetBytes(form));
            w.Write(body.ToArray());
            return ms.ToArray();
        }

        [Fact]
        public void CookieJarReadsMultiLineStringsAndEveryRecord() {
            // Leading blank lines and a doubled "%" are skipped, and blank lines inside a record
            // stay in its text. Id 30, with nothing after it, maps to an empty string.
            LoadCookieJar("\n7\nLEVEL UP\n%\n%\n\n12\nline one\n\nline three\n%\n30\n");

            Assert.Equal("LEVEL UP|line one\n\nline three|", "$[7]|$[12]|$[30]".ExpandLocPlaceholders());
        }

        [Theory]
        [InlineData("1\nA\n%\nx2\nB\n", "(4)")]
        [InlineData("1\nA\n%\n2\nB\n%\n1\nC\n", "(7)")]
        public void CookieJarRejectsBadOrRepeatedIds(string text, string line) {
            var e = Assert.Throws<FormatException>(() => LoadCookieJar(text));
            Assert.Contains(k_Path + line, e.Message);
            Assert.Equal("$[1]", "$[1]".ExpandLocPlaceholders());
        }

        [Fact]
        public void StringDictionarySkipsOtherChunksAndReadsUtf8() {
            // The odd-length LIST chunk is padded and must be skipped; both STRS chunks are read,
            // non-ASCII UTF-8 survives, and id 6 expands to empty, giving "[]".
            LoadStringDictionary(Riff("RIFF", "STRD", 0,
                Chunk("LIST", new byte[] { 1, 2, 3 }),
                Chunk("STRS", Strs(5, "Dégâts ×2 — 伤害", 6, "")),
                Chunk("STRS", Strs(9, "two\nlines"))));

            Assert.Equal("Dégâts ×2 — 伤害[]two\nlines", "$[5][$[6]]$[9]".ExpandLocPlaceholders());
        }

        [Theory]
        [InlineData("header")]
        [InlineData("form")]
        [InlineData("chunkPastRiff")]
        [InlineData("truncatedFile")]
        [InlineData("entryPastChunk")]
        [InlineData("chunkLongerThanEntries")]
        public void StringDictionaryRejectsMalformedFiles(string fault) {
            byte[] strs = Strs(5, "Tap");
            // In entryPastChunk the chunk claims 13 of the 15 payload bytes, and the header is
            // shortened by 2 to match. The sizes then agree, and only the entry runs past its
            // chunk. chunkLongerThanEntries adds two zero bytes after the last entry.
            byte[] bytes = fault switch {
                "header" => Riff("RIFX", "STRD", 0, Chunk("STRS", strs)),
                "form" => Riff("RIFF", "STRX", 0, Chunk("STRS", strs)),
                "chunkPastRiff" => Riff("RIFF", "STRD", -2, Chunk("STRS", strs)),
                "truncatedFile" => Riff("RIFF", "STRD", 0, Chunk("STRS", strs))[..^3],
                "entryPastChunk" => Riff("RIFF", "STRD", -2, Chunk("STRS", strs, strs.Length - 2)),
                "chunkLongerThanEntries" => Riff("RIFF", "STRD", 0, Chunk("STRS", [.. strs, 0, 0])),
                _ => throw new ArgumentException(fault),
            };

            // Each fault must throw InvalidDataException with the source name first, and no string
            // from the bad file may be expanded.
            var e = Assert.Throws<InvalidDataException>(() => LoadStringDictionary(bytes));
            Assert.StartsWith(k_Path + ":", e.Message);
            Assert.Equal("$[5]", "$[5]".ExpandLocPlaceholders());
        }

        [Fact]
        public void ExpansionReplacesKnownIdsAndLeavesOthersAsWritten() {
            LoadCookieJar("463\nTap Damage\n%\n8\nLVL\n");

            // Known ids 463 and 8 are replaced. Unknown id 999, a non-numeric id and brackets
            // without "$" are left as written.
            Assert.Equal("Tap Damage: 5 LVL $[999] $[x] [8]", "$[463]: 5 $[8] $[999] $[x] [8]".ExpandLocPlaceholders());
        }
    }
}
