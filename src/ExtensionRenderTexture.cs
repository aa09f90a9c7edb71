using UnityEngine;

/// <summary>
/// Reads a render texture's pixels back into a readable texture.
/// </summary>
public static partial class ExtensionRenderTexture
{
	/// <summary>
	/// Sizes _Target to the render texture and copies every pixel into it; the previously active
	/// render texture is restored afterwards.
	/// </summary>
	public static void ToTexture2D(this RenderTexture _Source, Texture2D _Target, bool _MipMaps)
	{
		RenderTexture previous = RenderTexture.active;
		RenderTexture.active = _Source;

		if (_Target.width != _Source.width || _Target.height != _Source.height)
			_Target.Resize(_Source.width, _Source.height);

		_Target.ReadPixels(new Rect(0f, 0f, _Source.width, _Source.height), 0, 0, _MipMaps);
		_Target.Apply(_MipMaps);

		RenderTexture.active = previous;
	}

	/// <summary>
	/// A new readable texture holding the whole render texture.
	/// </summary>
	public static Texture2D ToTexture2D(this RenderTexture _Source)
	{
		Texture2D result = new Texture2D(_Source.width, _Source.height, TextureFormat.RGB24, false);
		_Source.ToTexture2D(result, false);
		return result;
	}
}
