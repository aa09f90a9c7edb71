// Replacement for the Unity.IO.Compression library: the byte buffer a deflate encoder writes to,
// with the bit accumulator deflate headers need (bits go out least significant first).
namespace Unity.IO.Compression
{
    public class OutputBuffer
    {
        private readonly byte[] m_Bytes;
        private int m_Pos;
        private uint m_BitBuf;
        private int m_BitCount;

        public OutputBuffer(byte[] _Bytes)
        {
            m_Bytes = _Bytes;
        }

        public int BytesWritten { get { return m_Pos; } }
        public int FreeBytes { get { return m_Bytes.Length - m_Pos; } }
        public int BitsInBuffer { get { return m_BitCount; } }

        public void WriteBits(int _N, uint _Bits)
        {
            m_BitBuf |= _Bits << m_BitCount;
            m_BitCount += _N;
            while (m_BitCount >= 8)
            {
                m_Bytes[m_Pos++] = (byte)m_BitBuf;
                m_BitBuf >>= 8;
                m_BitCount -= 8;
            }
        }

        /// <summary>
        /// Writes the bits left in the accumulator, padded with zeros to a whole byte.
        /// </summary>
        public void FlushBits()
        {
            if (m_BitCount > 0)
                m_Bytes[m_Pos++] = (byte)m_BitBuf;
            m_BitBuf = 0;
            m_BitCount = 0;
        }

        public void WriteUInt16(ushort _Value)
        {
            m_Bytes[m_Pos++] = (byte)_Value;
            m_Bytes[m_Pos++] = (byte)(_Value >> 8);
        }

        public void WriteBytes(byte[] _Source, int _Offset, int _Count)
        {
            System.Array.Copy(_Source, _Offset, m_Bytes, m_Pos, _Count);
            m_Pos += _Count;
        }
    }
}
