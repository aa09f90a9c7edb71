/*
 * Holds a raw texture file header made of a magic number, a texture format, a size and a UI
 * suffix, and converts it to and from bytes through Utility helpers that work on the struct's
 * layout. FromBytes throws when the magic number does not match, while ReadFromStream returns the
 * struct unchecked.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using UnityEngine;

public struct RawFileHeader
{
	/// <summary>
	/// Both constructors store this value, so headers built in code pass CheckMagic while bytes
	/// from another format fail it.
	/// </summary>
	const int MAGIC = 0x30574152;

    public RawFileHeader ( TextureFormat _Format, int _Width, int _Height, UISuffixSet _SuffixSet )
    {
        Magic			= MAGIC;
        Format 			= _Format;
        Width 			= _Width;
        Height 			= _Height;
        Suffix			= _SuffixSet.Set;
    }
    
    public RawFileHeader ( Texture2D _Tex, UISuffixSet _SuffixSet )
	{
        Magic			= MAGIC;
        Format 			= _Tex.format;
        Width 			= _Tex.width;
        Height 			= _Tex.height;
        Suffix			= _SuffixSet.Set;
	}

    public int Magic { get; private set; }
    public TextureFormat Format { get; set; }
    public int Width { get; set; }
    public int Height { get; set; }
    UISuffix Suffix { get; set; }

    public bool CheckMagic ()
    {
        return Magic == MAGIC;
    }

    public UISuffixSet GetSuffixSet ()
    {
        return new UISuffixSet ( Suffix );
    }

    public byte[] GetBytes ()
    {
        return Utility.GetStructureBytes ( this );
    }

    public static RawFileHeader FromBytes ( byte[] _Bytes )
    {
        var Header = Utility.StructFromBytes<RawFileHeader> ( _Bytes, 0 );

        if ( !Header.CheckMagic () )
        {
            throw new InvalidRawFileHeaderException ();
        }

        return Header;
    }

    public static RawFileHeader ReadFromStream ( Stream _Stream, out int _Length )
    {
        return Utility.ReadStructFromStream<RawFileHeader> ( _Stream, out _Length );
    }

    /// <summary>
    /// Byte count of the struct as Marshal lays it out, so it changes whenever fields are added,
    /// removed or reordered.
    /// </summary>
    public static int Length { get { return Marshal.SizeOf ( typeof ( RawFileHeader ) ); } }
}

public class InvalidRawFileHeaderException : Exception
{}
