/// <summary>
/// Checks on downloaded image files.
/// </summary>
public static class ImageUtility
{
	private static readonly byte[] PNG_SIGNATURE = { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A };
	private static readonly byte[] JPEG_SIGNATURE = { 0xFF, 0xD8, 0xFF };

	/// <summary>
	/// True for the bytes of a PNG or JPEG file (by their signature), which textures can load.
	/// </summary>
	public static bool IsValid(byte[] _Bytes)
	{
		return StartsWith(_Bytes, PNG_SIGNATURE) || StartsWith(_Bytes, JPEG_SIGNATURE);
	}

	private static bool StartsWith(byte[] _Bytes, byte[] _Signature)
	{
		if (_Bytes == null || _Bytes.Length < _Signature.Length)
			return false;
		for (int i = 0; i < _Signature.Length; i++)
		{
			if (_Bytes[i] != _Signature[i])
				return false;
		}
		return true;
	}
}
