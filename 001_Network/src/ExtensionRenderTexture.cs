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
		return ToTexture2D(_Source, new Rect(0f, 0f, _Source.width, _Source.height));
	}

	/// <summary>
	/// A new readable texture holding the part of the render texture inside _Rect (clipped to the
	/// render texture's bounds).
	/// </summary>
	public static Texture2D ToTexture2D(this RenderTexture _Source, Rect _Rect)
	{
		Rect area = Rect.MinMaxRect(Mathf.Max(0f, _Rect.xMin), Mathf.Max(0f, _Rect.yMin),
			Mathf.Min(_Source.width, _Rect.xMax), Mathf.Min(_Source.height, _Rect.yMax));
		Texture2D result = new Texture2D(Mathf.Max(1, Mathf.RoundToInt(area.width)), Mathf.Max(1, Mathf.RoundToInt(area.height)), TextureFormat.RGB24, false);

		RenderTexture previous = RenderTexture.active;
		RenderTexture.active = _Source;
		result.ReadPixels(area, 0, 0, false);
		result.Apply(false);
		RenderTexture.active = previous;
		return result;
	}
}
