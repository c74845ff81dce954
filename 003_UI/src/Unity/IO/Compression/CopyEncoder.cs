/*
 * Writes one stored (uncompressed) DEFLATE block. It writes a 3-bit header whose low bit is BFINAL
 * and whose type bits are 00, pads to a byte boundary, and writes LEN and its complement NLEN. It
 * then copies up to 65531 raw bytes from the input and consumes them.
 */
using System;
namespace Unity.IO.Compression
{
    internal class CopyEncoder
    {
        private const int PaddingSize = 5;
        private const int MaxUncompressedBlockSize = 65536;
        public CopyEncoder()
        {
        }

        public void GetBlock(DeflateInput input, OutputBuffer output, bool isFinal)
        {
            int count = 0;
            if (input != null)
            {
                // Limits the copy to the output space left after the padding and the bits still
                // held in the buffer.
                count = Math.Min(input.Count, output.FreeBytes - PaddingSize - output.BitsInBuffer);
                if (count > 65531)
                {
                    count = 65531;
                }
            }
            if (isFinal)
            {
                output.WriteBits(3, 1u);
            }
            else
            {
                output.WriteBits(3, 0u);
            }
            output.FlushBits();
            this.WriteLenNLen((ushort)count, output);
            // A null or empty input still produces a valid block with LEN 0.
            if (input != null && count > 0)
            {
                output.WriteBytes(input.Buffer, input.StartIndex, count);
                input.ConsumeBytes(count);
            }
        }

        private void WriteLenNLen(ushort len, OutputBuffer output)
        {
            output.WriteUInt16(len);
            // Example: a LEN of 0x0010 gives an NLEN of 0xFFEF.
            ushort val = (ushort)(~len);
            output.WriteUInt16(val);
        }
    }
}
