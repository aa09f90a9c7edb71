using UnityEngine;

/// <summary>
/// Reads a render texture's pixels back into a readable texture.
/// </summary>
public static class ExtensionRenderTexture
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
	/// A new texture holding every pixel of the render texture.
	/// </summary>
	public static Texture2D ToTexture2D(this RenderTexture _Source)
	{
		return _Source.ToTexture2D(new Rect(0f, 0f, _Source.width, _Source.height));
	}

	/// <summary>
	/// A new texture holding the pixels under a rect given as the UI places it (y down from the
	/// top), cut to the render texture; null when nothing of the rect lies on it.
	/// </summary>
	public static Texture2D ToTexture2D(this RenderTexture _Source, Rect _Rect)
	{
		float xMin = Mathf.Max(0f, _Rect.xMin);
		float xMax = Mathf.Min(_Source.width, _Rect.xMax);
		float yMin = Mathf.Max(0f, _Source.height - _Rect.yMax);
		float yMax = Mathf.Min(_Source.height, _Source.height - _Rect.yMin);
		int width = Mathf.RoundToInt(xMax - xMin);
		int height = Mathf.RoundToInt(yMax - yMin);
		if (width <= 0 || height <= 0)
			return null;

		RenderTexture previous = RenderTexture.active;
		RenderTexture.active = _Source;

		Texture2D result = new Texture2D(width, height, TextureFormat.RGB24, false);
		result.ReadPixels(new Rect(xMin, yMin, width, height), 0, 0, false);
		result.Apply(false);

		RenderTexture.active = previous;
		return result;
	}
}
