using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace PrivoDex.Font {
    /// <summary>
    /// Reads binary bitmap font descriptions made of tagged, length-prefixed sections.
    /// </summary>
    internal class RawFontInfoReader {
        // Section identifiers: four ASCII characters read as a little-endian 32-bit value.
        private const UInt32 k_rawFontMagic = 0x46574152u;  // 'RAWF'
        private const UInt32 k_commonMagic = 0x4D4D4F43u;      // 'COMM'
        private const UInt32 k_kerningMagic = 0x4E52454Bu;     // 'KERN'
        private const UInt32 k_charInfoMagic = 0x52414843u;    // 'CHAR'
        private const UInt32 k_pageInfoMagic = 0x45474150u;    // 'PAGE'

        // Sections must be padded to this byte alignment.
        private const int k_sectionLengthGranularity = 4;

        // Receives the bitmap font data.
        private RawFontInfo m_rawFontInfo;

        // The reader providing the data.
        private BinaryReader m_reader;

        // True when kerning data is to be considered unnecessary, besides consuming RAM.
        private bool m_ignoreKerning;

        public RawFontInfoReader(bool ignoreKerning) {
            m_rawFontInfo = null;
            m_reader = null;
            m_ignoreKerning = ignoreKerning;
        }


        // Public API
        public bool Read(RawFontInfo rawFontInfo, BinaryReader reader) {
            // The outermost section must be RAWF; any other magic, or a rejected head, makes this
            // return false with nothing stored. BinaryReader reads little-endian and throws
            // EndOfStreamException on a truncated stream, so a short file ends in an exception
            // rather than false.
            m_rawFontInfo = rawFontInfo;
            m_reader = reader;
            return ReadSection(k_rawFontMagic);
        }


        // Implementation
        private bool IsValidMagic(uint magic) {
            // Each of the four bytes must be a 7-bit character
            // with at least one of its bits 5 and 6 set.
            const uint invalidMagicBits = 0x80808080u;

            // Example: 'RAWF' is 0x46574152; its bytes 0x46, 0x57, 0x41 and 0x52 are all below
            // 0x80 and each has bit 6 set. Zero fails, which is why zero can serve as the "any
            // section" value of soughtMagic.
            return 0 == (magic & invalidMagicBits) &&
                   0 != (magic & 0x60000000u) &&
                   0 != (magic & 0x00600000u) &&
                   0 != (magic & 0x00006000u) &&
                   0 != (magic & 0x00000060u);
        }

        private bool IsValidSectionLength(uint sectionLength) {
            // Make sure the length is a multiple of the granularity
            // and that it stays below 512 KiB.
            const uint invalidSectionLengthBits =
                0xFFF80000u | (k_sectionLengthGranularity - 1u);
            // The mask is 0xFFF80003, so a length passes only if it is below 0x80000 and divisible
            // by 4. Example: 12 passes, 14 fails on the low bits, and 0x80000 fails on the high
            // ones. Zero passes.
            return 0 == (sectionLength & invalidSectionLengthBits);
        }

        private bool ReadSectionHead(out uint magic, out uint sectionLength) {
            // Both words are consumed even when the head is rejected, so a false return leaves the
            // stream 8 bytes further on.
            magic = m_reader.ReadUInt32();
            sectionLength = m_reader.ReadUInt32();
            return IsValidMagic(magic) && IsValidSectionLength(sectionLength);
        }

        // Attempts to read a section header from the file,
        // and if it looks valid, reads its body. Returns true when it could read a section, false otherwise.
        // If soughtMagic is not zero, it returns true only if the read section header has that magic.
        // If you wish to read every section, call this without providing the soughtMagic parameter.
        private bool ReadSection(uint soughtMagic = 0) {
            uint magic, sectionLength;

            if (!ReadSectionHead(out magic, out sectionLength) || (soughtMagic != 0 && magic != soughtMagic)) {
                return false;
            }

            ReadSectionBody(magic, sectionLength);

            // Reports that we could read a section.
            return true;
        }

        // Reads a section body. Parameters are copied from the section whose body we're reading.
        private void ReadSectionBody(uint magic, uint sectionLength) {
            // Known sections are parsed by their own field layout, and sectionLength is used only
            // to skip. The body's real size must match what the parser reads, or the next head
            // will not line up.
            switch (magic) {
                case k_rawFontMagic:  ReadRawFont(sectionLength); break;
                case k_commonMagic:   ReadCommonSection(); break;
                case k_kerningMagic:
                    if (!m_ignoreKerning) { ReadKerningSection(); }
                    else { m_reader.BaseStream.Seek(sectionLength, SeekOrigin.Current); }
                    break;
                case k_charInfoMagic: ReadCharInfoSection(); break;
                case k_pageInfoMagic: ReadPageInfoSection(); break;
                // Unknown magics are skipped by their declared length, so a file may carry
                // sections this reader does not parse.
                default:              m_reader.BaseStream.Seek(sectionLength, SeekOrigin.Current); break;
            }

            // Eat padding up to the section granularity.
            for (var tell = m_reader.BaseStream.Seek(0, SeekOrigin.Current); (tell & (k_sectionLengthGranularity - 1u)) != 0; tell++) {
                // The position tested is absolute within the stream, so bodies are aligned to the
                // stream start, not to their section start. Example: at position 30, two bytes are
                // read to reach 32.
                m_reader.ReadByte();
            }
        }


        // Reads the -sectionLength- bytes as a sequence of sections
        private void ReadRawFont(uint sectionLength) {
            // Subsections are read until sectionLength bytes have been consumed. The do-while
            // reads at least one subsection even when sectionLength is zero. ReadSection's result
            // is ignored, so a rejected head still counts its 8 bytes toward the total. Example:
            // sectionLength 64 holds a COMM of 8 + 28 bytes and a 28-byte subsection, ending with
            // tell - start == 64.
            var start = (uint) m_reader.BaseStream.Seek(0, SeekOrigin.Current);
            var tell = start;

            do {
                // Try to read a section.
                ReadSection();
                tell = (uint) m_reader.BaseStream.Seek(0, SeekOrigin.Current);
            }
            while (tell - start < sectionLength);
        }

        // Read the Common Info section
        private void ReadCommonSection() {
            // Seven 4-byte fields, 28 bytes in all. ReadCharInfoSection starts from m_lineHeight,
            // so it sees this value only when COMM precedes CHAR in the file.
            m_rawFontInfo.m_commonInfo = new RawFontInfo.CommonInfo();
            m_rawFontInfo.m_commonInfo.m_scaleWidth = m_reader.ReadInt32();
            m_rawFontInfo.m_commonInfo.m_scaleHeight = m_reader.ReadInt32();
            m_rawFontInfo.m_commonInfo.m_atlasWidth = m_reader.ReadUInt32();
            m_rawFontInfo.m_commonInfo.m_atlasHeight = m_reader.ReadUInt32();
            m_rawFontInfo.m_commonInfo.m_lineHeight = m_reader.ReadInt32();
            m_rawFontInfo.m_commonInfo.m_base = m_reader.ReadInt32();
            m_rawFontInfo.m_commonInfo.m_numPages = m_reader.ReadInt32();
        }

        // Read Kerning table into the List m_rawFontInfo->m_kerningList
        private void ReadKerningSection() {
            // Each entry is 4 bytes: a ushort character and a signed 16-bit x amount. A negative
            // count makes the List constructor throw ArgumentOutOfRangeException.
            int listLength = m_reader.ReadInt32();
            m_rawFontInfo.m_kerningList = new List<RawFontInfo.KerningData>(listLength);

            while (listLength-- > 0)
            {
                // Read each Kerning Data entry field by field.
                var secondChar = m_reader.ReadUInt16();
                var xAmount = m_reader.ReadInt16();
                m_rawFontInfo.m_kerningList.Add(new RawFontInfo.KerningData(secondChar, xAmount));
            }
        }

        // Read CharInfo data into the Dictionary m_rawFontInfo->m_charInfoDictionary;
        private void ReadCharInfoSection()
        {
            // Each entry is 48 bytes: two ushorts and eleven ints. The Dictionary constructor
            // throws on a negative count.
            int count = m_reader.ReadInt32();
            int minYOffset = m_rawFontInfo.m_commonInfo.m_lineHeight;
            int maxBottom = 0;

            m_rawFontInfo.m_charInfoDictionary = new Dictionary<ushort, RawFontInfo.CharInfo>(count);
            while (count-- > 0) {
                // Read each CharInfo entry field by field.
                var charInfo = new RawFontInfo.CharInfo();
                charInfo.m_id = m_reader.ReadUInt16();
                charInfo.m_page = m_reader.ReadUInt16();
                charInfo.m_atlasRectX = m_reader.ReadInt32();
                charInfo.m_atlasRectY = m_reader.ReadInt32();
                charInfo.m_atlasRectWidth = m_reader.ReadInt32();
                charInfo.m_atlasRectHeight = m_reader.ReadInt32();
                charInfo.m_border = m_reader.ReadInt32();
                charInfo.m_borderOffset = m_reader.ReadInt32();
                charInfo.m_xOffset = m_reader.ReadInt32();
                charInfo.m_yOffset = m_reader.ReadInt32();
                charInfo.m_xAdvance = m_reader.ReadInt32();
                charInfo.m_numKernings = m_reader.ReadInt32();
                charInfo.m_firstKerningIndex = m_reader.ReadInt32();
                // The indexer overwrites, so a repeated id keeps the last entry instead of
                // throwing.
                m_rawFontInfo.m_charInfoDictionary[charInfo.m_id] = charInfo;

                // Track the vertical extent of the printable ASCII characters.
                if (charInfo.m_id >= 32 && charInfo.m_id < 127) {
                    minYOffset = Math.Min(minYOffset, charInfo.m_yOffset);
                    maxBottom  = Math.Max(maxBottom,  charInfo.m_yOffset + charInfo.m_atlasRectHeight);
                }
            }
            m_rawFontInfo.m_commonInfo.m_minYOffset = minYOffset;
            m_rawFontInfo.m_commonInfo.m_maxBottom = maxBottom;
        }

        // Read PageInfo data into the Dictionary m_rawFontInfo->m_pageInfoDictionary;
        private void ReadPageInfoSection() {
            // Page ids are the entry positions 0..n-1, not values from the file. Each name is a
            // uint byte count followed by that many bytes.
            int listLength = m_reader.ReadInt32();
            m_rawFontInfo.m_pageInfoDictionary = new Dictionary<int, RawFontInfo.PageInfo>(listLength);
            for (int index = 0; index < listLength; index++) {
                var pageInfo = new RawFontInfo.PageInfo();
                pageInfo.m_id = index;
                UInt32 len = m_reader.ReadUInt32(); // length-prefixed string
                var buffer = m_reader.ReadBytes((int) len);
                // Bytes above 0x7F decode as '?'. ReadBytes returns fewer bytes at end of stream
                // rather than throwing.
                pageInfo.m_fileName = Encoding.ASCII.GetString(buffer);
                m_rawFontInfo.m_pageInfoDictionary[index] = pageInfo;
            }
        }
    }
}
