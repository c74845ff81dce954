// Stand-in for Unity.IO.Compression's OutputBuffer (the DeflateStream port): bit and byte output of the encoder.
using System;

namespace Unity.IO.Compression
{
    /// <summary>
    /// Writes bits (least significant first, as deflate does) and bytes into a byte array given by UpdateBuffer.
    /// </summary>
    internal class OutputBuffer
    {
        private byte[] m_ByteBuffer = new byte[0];
        private int m_Pos;
        private uint m_BitBuf;
        private int m_BitCount;

        /// <summary>Starts writing at the beginning of output.</summary>
        internal void UpdateBuffer(byte[] output)
        {
            m_ByteBuffer = output;
            m_Pos = 0;
        }

        internal int BytesWritten { get { return m_Pos; } }

        internal int FreeBytes { get { return m_ByteBuffer.Length - m_Pos; } }

        /// <summary>The bytes the pending bits will take, plus one.</summary>
        internal int BitsInBuffer { get { return (m_BitCount / 8) + 1; } }

        internal void WriteUInt16(ushort value)
        {
            m_ByteBuffer[m_Pos++] = (byte)value;
            m_ByteBuffer[m_Pos++] = (byte)(value >> 8);
        }

        /// <summary>Appends the n low bits of bits; whole 16-bit words go out as soon as they are complete.</summary>
        internal void WriteBits(int n, uint bits)
        {
            m_BitBuf |= bits << m_BitCount;
            m_BitCount += n;
            if (m_BitCount >= 16)
            {
                m_ByteBuffer[m_Pos++] = (byte)m_BitBuf;
                m_ByteBuffer[m_Pos++] = (byte)(m_BitBuf >> 8);
                m_BitCount -= 16;
                m_BitBuf >>= 16;
            }
        }

        /// <summary>Writes out the pending bits, padding the last byte with zeros, so output is byte aligned.</summary>
        internal void FlushBits()
        {
            while (m_BitCount >= 8)
            {
                m_ByteBuffer[m_Pos++] = (byte)m_BitBuf;
                m_BitCount -= 8;
                m_BitBuf >>= 8;
            }
            if (m_BitCount > 0)
            {
                m_ByteBuffer[m_Pos++] = (byte)m_BitBuf;
                m_BitBuf = 0;
                m_BitCount = 0;
            }
        }

        internal void WriteBytes(byte[] byteArray, int offset, int count)
        {
            if (m_BitCount == 0)
            {
                Array.Copy(byteArray, offset, m_ByteBuffer, m_Pos, count);
                m_Pos += count;
                return;
            }
            for (int i = 0; i < count; ++i)
            {
                WriteBits(8, byteArray[offset + i]);
            }
        }
    }
}
