/*
 * 128-bit value held as two 64-bit halves, built from parts or from exactly 16 bytes, with value
 * equality and conversion to and from hex text via Utility.
 */
using System;
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential)]
public struct UInt128
{
	public UInt128(ulong _Low, ulong _High)
	{
		Low = _Low;
		High = _High;
	}

	public UInt128(byte[] _bytes)
	{
		if (_bytes.Length != 16)
		{
			throw new Exception("Invalid size of bytes array. Must be a 16.");
		}

		// Bytes 0-7 become Low and bytes 8-15 High, each read in machine byte order.
		Low = BitConverter.ToUInt64(_bytes, 0);
		High = BitConverter.ToUInt64(_bytes, 8);
	}

	public ulong Low { get; set; }
	public ulong High { get; set; }

	public override string ToString()
	{
		byte[] bytes1 = BitConverter.GetBytes(Low);
		byte[] bytes0 = BitConverter.GetBytes(High);

		// Low's bytes come first in the text, the same order the byte constructor reads, which
		// Parse relies on.
		return Utility.ByteArrayToHexString(bytes1) + Utility.ByteArrayToHexString(bytes0);
	}

	public override int GetHashCode()
	{
		// Multiplying Low by 397 before the xor makes swapped halves usually hash differently.
		return Low.GetHashCode() * 397 ^ High.GetHashCode();
	}

	public override bool Equals(object _Object)
	{
		return _Object is UInt128 && Equals((UInt128) _Object);
	}

	public bool Equals(UInt128 _Object)
	{
		return _Object.Low == Low && _Object.High == High;
	}

	public static UInt128 Parse(string _Hex)
	{
		return new UInt128(Utility.HexStringToByteArray(_Hex));
	}
}
