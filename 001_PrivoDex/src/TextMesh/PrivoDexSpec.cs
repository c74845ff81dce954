using System.IO;
using PrivoDex.Font;
using UnityEngine;

namespace PrivoDex.TextMesh {
    /// <summary>
    /// A bitmap font asset: the atlas texture and the binary font description (RAWF) that
    /// RawFontInfoReader parses into the FontInfo the text graphics lay out with.
    /// </summary>
    public class PrivoDexSpec : ScriptableObject {
        public Texture m_Texture;
        public byte[] m_FontData;

        // Parsed once; the same instance is handed out so that graphics compare it by reference.
        private FontInfo m_fontInfo;
        private byte[] m_parsedData;

        /// The font atlas.
        public Texture texture {
            get { return m_Texture; }
        }

        /// <summary>
        /// The metrics read from m_FontData, or null when there is no data or the reader rejects it.
        /// </summary>
        public FontInfo GetFontInfo() {
            if (!ReferenceEquals(m_parsedData, m_FontData)) {
                m_parsedData = m_FontData;
                m_fontInfo = null;
                if (m_FontData != null) {
                    var raw = new RawFontInfo();
                    using (var reader = new BinaryReader(new MemoryStream(m_FontData))) {
                        try {
                            if (new RawFontInfoReader(false).Read(raw, reader) && raw.m_commonInfo != null) {
                                m_fontInfo = new FontInfo(raw);
                            }
                        }
                        catch (EndOfStreamException) {
                            // A truncated description is rejected like a bad one.
                        }
                    }
                }
            }
            return m_fontInfo;
        }
    }
}
