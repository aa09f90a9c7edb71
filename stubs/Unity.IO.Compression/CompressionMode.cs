// Replacement for the Unity.IO.Compression library: whether a DeflateStream reads or writes.
namespace Unity.IO.Compression
{
    public enum CompressionMode
    {
        Decompress = 0,
        Compress = 1,
    }
}
