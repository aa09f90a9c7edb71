/*
 * Writes a Deflate stored block: a 3-bit header, byte alignment, the length and its ones'
 * complement, then raw input bytes.
 */
using System;

namespace Unity.IO.Compression
{
    internal class CopyEncoder
    {
        private const int	PaddingSize					= 5;
        private const int	MaxUncompressedBlockSize	= 65536;

        public void GetBlock(DeflateInput input, OutputBuffer output, bool isFinal)
        {
            int count = 0;

            if (input != null)
            {
                // With 1000 free bytes and 3 pending bits, count is at most 1000-5-3=992.
                count = Math.Min(input.Count, output.FreeBytes - PaddingSize - output.BitsInBuffer);
                if (count > MaxUncompressedBlockSize - PaddingSize)
                    count = MaxUncompressedBlockSize - PaddingSize;
            }

            uint finalBit = isFinal ? 1u : 0u;
            // Final flag in the low bit, block type 00 (stored) above it.
            output.WriteBits(3, finalBit);
            // Stored data must start on a byte boundary.
            output.FlushBits();
            WriteLenNLen((ushort)count, output);

            if ((input != null) && (count > 0))
            {
                output.WriteBytes(input.Buffer, input.StartIndex, count);
                input.ConsumeBytes(count);
            }
        }

        private void WriteLenNLen(ushort len, OutputBuffer output)
        {
            output.WriteUInt16(len);
            // NLEN lets a decoder check LEN; for 5 it is 0xFFFA.
            ushort onesComplement = (ushort)~len;
            output.WriteUInt16(onesComplement);
        }
    }
}
