using UnityEngine;

public static class ExtensionTexture2D
{
	/// <summary>
	/// Whether the texture's format keeps an alpha channel.
	/// </summary>
	public static bool HasAlpha(this Texture2D _Texture)
	{
		switch (_Texture.format)
		{
			case TextureFormat.Alpha8:
			case TextureFormat.ARGB4444:
			case TextureFormat.RGBA32:
			case TextureFormat.ARGB32:
			case TextureFormat.DXT5:
			case TextureFormat.RGBA4444:
			case TextureFormat.BGRA32:
			case TextureFormat.RGBAHalf:
			case TextureFormat.RGBAFloat:
			case TextureFormat.PVRTC_RGBA2:
			case TextureFormat.PVRTC_RGBA4:
			case TextureFormat.ETC2_RGBA8:
			case TextureFormat.ASTC_4x4:
				return true;
			default:
				return false;
		}
	}

	public static bool IsReadable(this Texture2D _Texture)
	{
		return _Texture.isReadable;
	}

	/// <summary>
	/// Loads PNG or JPG bytes into the texture; false when they are no image.
	/// </summary>
	public static bool LoadImageExtended(this Texture2D _Texture, byte[] _Data, bool _MarkNonReadable)
	{
		return _Texture.LoadImage(_Data, _MarkNonReadable);
	}
}
