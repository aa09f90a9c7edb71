// Replacement for the Unity.IO.Compression library: a deflate stream that hands the work on to
// System.IO.Compression.DeflateStream.
using System.IO;

namespace Unity.IO.Compression
{
    public class DeflateStream : Stream
    {
        private readonly System.IO.Compression.DeflateStream m_Inner;

        public DeflateStream(Stream _Stream, CompressionMode _Mode)
            : this(_Stream, _Mode, false)
        {
        }

        public DeflateStream(Stream _Stream, CompressionMode _Mode, bool _LeaveOpen)
        {
            m_Inner = new System.IO.Compression.DeflateStream(_Stream,
                _Mode == CompressionMode.Compress ? System.IO.Compression.CompressionMode.Compress : System.IO.Compression.CompressionMode.Decompress,
                _LeaveOpen);
        }

        public override bool CanRead { get { return m_Inner.CanRead; } }
        public override bool CanSeek { get { return false; } }
        public override bool CanWrite { get { return m_Inner.CanWrite; } }
        public override long Length { get { throw new System.NotSupportedException(); } }
        public override long Position
        {
            get { throw new System.NotSupportedException(); }
            set { throw new System.NotSupportedException(); }
        }

        public override int Read(byte[] _Buffer, int _Offset, int _Count) { return m_Inner.Read(_Buffer, _Offset, _Count); }
        public override void Write(byte[] _Buffer, int _Offset, int _Count) { m_Inner.Write(_Buffer, _Offset, _Count); }
        public override void Flush() { m_Inner.Flush(); }
        public override long Seek(long _Offset, SeekOrigin _Origin) { throw new System.NotSupportedException(); }
        public override void SetLength(long _Value) { throw new System.NotSupportedException(); }

        protected override void Dispose(bool _Disposing)
        {
            if (_Disposing) m_Inner.Dispose();
            base.Dispose(_Disposing);
        }
    }
}
