/*
 * Draws a padded text box: a background image, a slightly larger frame, and the text. All three
 * are inset by PADDING and shifted horizontally by the given rect's x.
 */
using UnityEngine;

public class UISupportTextCategory : UINode
{
	private const float PADDING = 8;

	public static UISupportTextCategory Create(UINode _Parent, string _ID, Rect _Rect, string _Text, UIStyle _TextStyle)
	{
		UISupportTextCategory _window = UITools.CreateObject<UISupportTextCategory>(_Parent, _ID);
		_window.Create(_Rect, _Text, _TextStyle);
		return _window;
	}

	private void Create(Rect _Rect, string _Text, UIStyle _TextStyle)
	{
		Create(_Rect);

		UIImage.Create(this, "background", new Rect(_Rect.x + PADDING, PADDING, _Rect.width - PADDING * 2, RectInLCS.height - PADDING * 2), UIRender.GetStyle("support_text_category_background"), false);
		// Compared with the background, the frame reaches 5 further left, right and below, and 2
		// higher. With PADDING 8 the background starts at y 8 and the frame at y 6.
		UIFrame.Create(this, "frame", new Rect(_Rect.x + PADDING - 5, PADDING - 2, _Rect.width - PADDING * 2 + 10, RectInLCS.height - PADDING * 2 + 7), UIRender.GetStyle("support_text_category_frame"));
		UIText.Create(this, "desc", new Rect(_Rect.x + PADDING, PADDING, _Rect.width - PADDING * 2, RectInLCS.height - PADDING * 2), _Text, _TextStyle, false);
	}
}
