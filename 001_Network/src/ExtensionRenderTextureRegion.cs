using UnityEngine;

/// <summary>
/// Reads the part of a render texture under a rect of the UI screen back into a new texture.
/// </summary>
public static class ExtensionRenderTextureRegion
{
	/// <summary>
	/// A new texture holding the part of the render texture under a rect of the UI screen (the
	/// render texture covers UICamera.ScreenRect; the UI's y runs down, the texture's up). Null
	/// when the rect misses the texture.
	/// </summary>
	public static Texture2D ToTexture2D(this RenderTexture _Source, Rect _ScreenRect)
	{
		Rect screen = UICamera.ScreenRect;
		if (screen.width <= 0f || screen.height <= 0f)
			return null;

		float scaleX = _Source.width / screen.width;
		float scaleY = _Source.height / screen.height;
		int xMin = Mathf.Clamp(Mathf.RoundToInt((_ScreenRect.xMin - screen.xMin) * scaleX), 0, _Source.width);
		int xMax = Mathf.Clamp(Mathf.RoundToInt((_ScreenRect.xMax - screen.xMin) * scaleX), 0, _Source.width);
		int yMin = Mathf.Clamp(Mathf.RoundToInt((screen.yMax - _ScreenRect.yMax) * scaleY), 0, _Source.height);
		int yMax = Mathf.Clamp(Mathf.RoundToInt((screen.yMax - _ScreenRect.yMin) * scaleY), 0, _Source.height);
		if (xMax <= xMin || yMax <= yMin)
			return null;

		RenderTexture previous = RenderTexture.active;
		RenderTexture.active = _Source;
		var result = new Texture2D(xMax - xMin, yMax - yMin, TextureFormat.RGBA32, false);
		result.ReadPixels(new Rect(xMin, yMin, xMax - xMin, yMax - yMin), 0, 0, false);
		result.Apply(false);
		RenderTexture.active = previous;
		return result;
	}
}
