// Replacement for the Unity.IO.Compression library: the window of bytes an encoder still has to
// write into a deflate block.
namespace Unity.IO.Compression
{
    public class DeflateInput
    {
        public DeflateInput(byte[] _Buffer, int _StartIndex, int _Count)
        {
            Buffer = _Buffer;
            StartIndex = _StartIndex;
            Count = _Count;
        }

        public byte[] Buffer { get; private set; }
        public int StartIndex { get; private set; }
        public int Count { get; private set; }

        public void ConsumeBytes(int _N)
        {
            StartIndex += _N;
            Count -= _N;
        }
    }
}
