/*
 * Inflates a byte range that is either a zlib stream or raw deflate data, returning the output as
 * a new array. Decompress reads a two-byte header through the nested struct and skips it when it
 * is valid, then drains a DeflateStream with ReadStreamToEnd. Any failure is logged and gives
 * null.
 */
using System;
using System.IO;
using Unity.IO.Compression;

public class Compressor
{
    struct ZlibHeader
    {
        public const byte PRESET_DICTIONARY = 0b0010_0000;
        public const byte VALID_CMF = 120;

        public byte CMF;
        public byte FLG;

        public bool IsValid
        {
            // Besides the fixed CMF value, the zlib check requires the 16-bit value CMF*256+FLG to
            // be a multiple of 31.
            get { return CMF == VALID_CMF && ((CMF << 8) + FLG) % 31 == 0; }
        }

        public bool HasPresetDictionary
        {
            get { return (FLG & PRESET_DICTIONARY) != 0; }
        }

        public static int ByteLength
        {
            get { return 2; }
        }

        public static bool TryRead(byte[] _Bytes, int _Offset, out ZlibHeader _Result)
        {
            //should have at least ByteLength bytes
            _Result = new ZlibHeader();
            if(_Bytes.Length - _Offset < ByteLength)
                return false;

            _Result.CMF = _Bytes[_Offset];
            _Result.FLG = _Bytes[_Offset + 1];

            return _Result.IsValid;
        }
    }

    public static byte[] Decompress(byte[] _Bytes, int _Offset, int _Count)
    {
        try
        {
            using (var ms = new MemoryStream(_Bytes, _Offset, _Count))
            {

                ZlibHeader header;
                // Without a valid header the position stays at 0, so the whole range is inflated
                // as raw deflate.
                if (ZlibHeader.TryRead(_Bytes, _Offset, out header))
                {
                    if (header.HasPresetDictionary)
                        throw new NotImplementedException("Protocol does not support preset dictionaries!");

                    // Begin is the start of the given range, not of the array, so this skips
                    // exactly the two header bytes.
                    ms.Seek(ZlibHeader.ByteLength, SeekOrigin.Begin);
                }

                using (var decompressionStream = new DeflateStream(ms, CompressionMode.Decompress))
                    return ReadStreamToEnd(decompressionStream);
            }
        }
        catch (Exception _Exception)
        {
            // This also catches the preset dictionary case, so callers get null rather than an
            // exception.
            Print.LogError("Exception while decompressing:\n" + _Exception);
        }
        return null;
    }

    private static byte[] ReadStreamToEnd(Stream _Stream)
    {
        var twistMemStream = new MemoryStream();
        var buffer = new byte[4096];
        while (true)
        {
            var read = _Stream.Read(buffer, 0, buffer.Length);
            if (read > 0)
                twistMemStream.Write(buffer, 0, read);
            else
                break;
        }
        return twistMemStream.ToArray();
    }
}
