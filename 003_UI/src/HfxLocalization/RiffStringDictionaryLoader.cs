using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace HfxLocalization
{
    /// <summary>
    /// Reads a RIFF-chunked binary string dictionary. Format (integers little-endian): "RIFF",
    /// uint32 size of everything after this field, form type "STRD", then chunks, each a 4-byte
    /// id, a uint32 data size, the data and one pad byte when the size is odd. A "STRS" chunk holds
    /// int32 count, then count entries of int32 string id, int32 byte length and that many UTF-8
    /// bytes, and must be filled exactly by them; each STRS chunk is handed to addItems as one
    /// list. Other chunks are skipped. A wrong header, a chunk running past the RIFF size or an
    /// entry not fitting its chunk is an InvalidDataException naming the file.
    /// </summary>
    public class RiffStringDictionaryLoader
    {
        private readonly BinaryReader m_Reader;
        private readonly Action<List<KeyValuePair<int, string>>> m_AddItems;
        private readonly string m_FilePath;

        public RiffStringDictionaryLoader(BinaryReader reader, Action<List<KeyValuePair<int, string>>> addItems, string filePath)
        {
            m_Reader = reader;
            m_AddItems = addItems;
            m_FilePath = filePath;
        }

        public void Load()
        {
            if (ReadFourCC() != "RIFF")
            {
                throw Invalid("not a RIFF file");
            }
            long remaining = m_Reader.ReadUInt32();
            if (ReadFourCC() != "STRD")
            {
                throw Invalid("not a string dictionary");
            }
            remaining -= 4;
            while (remaining > 0)
            {
                if (remaining < 8)
                {
                    throw Invalid("chunk header runs past the RIFF size");
                }
                string chunkId = ReadFourCC();
                long size = m_Reader.ReadUInt32();
                long padded = size + (size & 1);
                remaining -= 8;
                if (padded > remaining)
                {
                    throw Invalid("chunk " + chunkId + " runs past the RIFF size");
                }
                byte[] data = m_Reader.ReadBytes((int)padded);
                if (data.Length != padded)
                {
                    throw Invalid("file ends inside chunk " + chunkId);
                }
                if (chunkId == "STRS")
                {
                    m_AddItems(ReadStrings(data, (int)size));
                }
                remaining -= padded;
            }
        }

        private List<KeyValuePair<int, string>> ReadStrings(byte[] data, int size)
        {
            var items = new List<KeyValuePair<int, string>>();
            if (size < 4)
            {
                throw Invalid("STRS chunk has no count");
            }
            int count = BinaryPrimitives.ReadInt32LittleEndian(data);
            int pos = 4;
            for (int i = 0; i < count; ++i)
            {
                if (size - pos < 8)
                {
                    throw Invalid("STRS entry " + i + " runs past its chunk");
                }
                int id = BinaryPrimitives.ReadInt32LittleEndian(data.AsSpan(pos));
                int length = BinaryPrimitives.ReadInt32LittleEndian(data.AsSpan(pos + 4));
                pos += 8;
                if (length < 0 || length > size - pos)
                {
                    throw Invalid("STRS entry " + i + " runs past its chunk");
                }
                items.Add(new KeyValuePair<int, string>(id, Encoding.UTF8.GetString(data, pos, length)));
                pos += length;
            }
            if (count < 0 || pos != size)
            {
                throw Invalid("STRS chunk size does not match its entries");
            }
            return items;
        }

        private string ReadFourCC()
        {
            byte[] bytes = m_Reader.ReadBytes(4);
            if (bytes.Length != 4)
            {
                throw Invalid("unexpected end of file");
            }
            return Encoding.ASCII.GetString(bytes);
        }

        private InvalidDataException Invalid(string message)
        {
            return new InvalidDataException(m_FilePath + ": " + message);
        }
    }
}
