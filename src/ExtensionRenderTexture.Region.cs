using UnityEngine;

/// <summary>
/// Reads a part of a whole-screen render texture, named by a rect of the UI.
/// </summary>
public static partial class ExtensionRenderTexture
{
	/// <summary>
	/// Copies what lies under _Rect (in UI world units) of a render texture that holds the whole
	/// screen, at whatever scale it was taken, into a new texture; null when the rect lies off the
	/// screen. UI rects grow downwards and texture rows upwards.
	/// </summary>
	public static Texture2D ToTexture2D(this RenderTexture _Source, Rect _Rect)
	{
		Rect screen = UICamera.ScreenRect;
		if (screen.width <= 0f || screen.height <= 0f)
			return null;

		float scaleX = _Source.width / screen.width;
		float scaleY = _Source.height / screen.height;
		float xMin = Mathf.Max(0f, (_Rect.xMin - screen.xMin) * scaleX);
		float xMax = Mathf.Min(_Source.width, (_Rect.xMax - screen.xMin) * scaleX);
		float yMin = Mathf.Max(0f, _Source.height - (_Rect.yMax - screen.yMin) * scaleY);
		float yMax = Mathf.Min(_Source.height, _Source.height - (_Rect.yMin - screen.yMin) * scaleY);
		int width = Mathf.FloorToInt(xMax - xMin);
		int height = Mathf.FloorToInt(yMax - yMin);
		if (width <= 0 || height <= 0)
			return null;

		Texture2D texture = new Texture2D(width, height, TextureFormat.RGB24, false);
		RenderTexture previous = RenderTexture.active;
		RenderTexture.active = _Source;
		texture.ReadPixels(new Rect(xMin, yMin, width, height), 0, 0, false);
		texture.Apply(false);
		RenderTexture.active = previous;
		return texture;
	}
}
