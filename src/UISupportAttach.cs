/*
 * Shows one attached screenshot in the support form: a background, a label with today's date, an
 * icon, and a delete button that reports the stored Title to the callback given at Create.
 */
using UnityEngine;

public class UISupportAttach : UINode
{
	public static UISupportAttach Create (UINode _Parent, string _ID, Rect _Rect, string _Name, System.Action<string> _DeleteScreenshot)
	{
		UISupportAttach viewItem = UITools.CreateObject<UISupportAttach>(_Parent, _ID);
		viewItem.Create(_Rect, _Name, _DeleteScreenshot);

		return viewItem;
	}

	public event System.Action<string> AttachDeleted;

	#region Public properties
	public string Title { get; private set; }
	#endregion
	#region Public methods
	public void Create (Rect _Rect, string _Name, System.Action<string> _DeleteScreenshot)
	{
		base.Create(_Rect);

		Title = _Name;
		// Assignment replaces any handlers added before Create with this single callback.
		AttachDeleted = _DeleteScreenshot;

		// Inset 6 units on the left and 2 units top and bottom; the delete button reuses the same
		// rect.
		Rect r = new Rect(RectInLCS.x + 6, RectInLCS.y + 2, RectInLCS.width - 6, RectInLCS.height - 4);

		UIImage.Create(this, "attach_button_back", r, UIRender.GetStyle("support_attach_back"));

		// The label shows the creation date in the current culture's short pattern, not _Name.
		UIText.Create(this, "label", new Rect(70, 0, RectInLCS.width - 70 - 30, RectInLCS.height),
			Language.Format("POKER_SUPPORT_DETACH", System.DateTime.Now.ToString(System.Globalization.DateTimeFormatInfo.CurrentInfo.ShortDatePattern)), UIRender.GetStyle("support_item_label"));

		UIImage.Create(this, "attach_icon",
			new Rect(6, RectInLCS.height / 4, RectInLCS.height, RectInLCS.height / 2),
			UIRender.GetStyle("support_attached_img"));


		UIButton.Create (this, "delete_button",
			r,
			string.Empty,
			UIRender.GetStyle("support_delete_attach"),
			DeleteScreenshot);
	}

	private void DeleteScreenshot ()
	{
		// Without a handler, a delete click does nothing.
		if (AttachDeleted != null)
			AttachDeleted(Title);
	}
	#endregion
}
