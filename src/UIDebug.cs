/*
 * Debug helpers for UI layout. Two of them add images inside a node: a translucent white box, or a
 * small red point marker. The other two outline a rectangle in the scene view through
 * Debug.DrawLine.
 */
using UnityEngine;

public class UIDebug
{
	public static UIImage CreateBlackBox (UINode _Group)
	{
		return CreateBlackBox(_Group, _Group.RectInLCS);
	}

	public static UIImage CreateBlackBox (UINode _Group, Rect _Rect)
	{
		UIImage image = UIImage.Create(_Group, "debugBox", _Rect, UIRender.GetStyle("blank_image"), false);
		image.Color = new Color(1f, 1f, 1f, 0.3f);
		return image;
	}

	public static UINode CreateRedPoint (UINode _Group, Vector2 _Point)
	{
		// The rectangle starts two units left of and below the point, so the 4-unit square is
		// centred on it; a point at (10, 10) gives a rect from (8, 8) to (12, 12).
		UIImage image = UIImage.Create(_Group, "debugPoint", new Rect(_Point.x - 2f, _Point.y - 2f, 4f, 4f), UIRender.GetStyle("white_pattern"), false);
		image.Color = new Color(1f, 0f, 0f, 0.8f);
		return image;
	}

	public static void DrawRect (Rect _Rect, Color _Color, float _Duration = 1f, bool _DepthText = false)
	{
		// The four edges run from (xMin, yMin) up the left side, across the top, down the right
		// side and back along the bottom, all at z = 0.
		Debug.DrawLine(new Vector3(_Rect.xMin, _Rect.yMin, 0f), new Vector3(_Rect.xMin, _Rect.yMax, 0f), _Color, _Duration, _DepthText);
		Debug.DrawLine(new Vector3(_Rect.xMin, _Rect.yMax, 0f), new Vector3(_Rect.xMax, _Rect.yMax, 0f), _Color, _Duration, _DepthText);
		Debug.DrawLine(new Vector3(_Rect.xMax, _Rect.yMax, 0f), new Vector3(_Rect.xMax, _Rect.yMin, 0f), _Color, _Duration, _DepthText);
		Debug.DrawLine(new Vector3(_Rect.xMax, _Rect.yMin, 0f), new Vector3(_Rect.xMin, _Rect.yMin, 0f), _Color, _Duration, _DepthText);
	}

	public static void DrawRect (Rect _Rect)
	{
		// Uses the defaults: a one-second duration and no depth test.
		DrawRect(_Rect, Color.white);
	}
}
