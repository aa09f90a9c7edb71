using UnityEngine;

/// <summary>
/// The three-card poker payout table: a modal window showing the table's paytable picture (the
/// ante bonus and the LUCKY3 and LUCKY6 side bets), scaled to fit the window.
/// </summary>
public class UIDialogTCPokerPaytable
{
	public static string ID { get { return "UIDialogTCPokerPaytable"; } }

	public static UIDialogModal Instantiate(TCPoker _Table)
	{
		return Instantiate(ID, _Table, "TCPOKER_PAYTABLE_TITLE", "tcpoker_paytable");
	}

	/// <summary>
	/// A window with the title over the picture of the style, kept to the picture's aspect inside
	/// the frame; tapping the close button removes it.
	/// </summary>
	public static UIDialogModal Instantiate(string _ID, Table _Table, string _TitleKey, string _PictureStyle)
	{
		UIDialogModal dialog = null;
		System.Action close = delegate
		{
			if (dialog.IsNotNULL())
				dialog.Remove(false);
		};

		dialog = UIDialogModal.Instantiate(_ID, _Table.IsNotNULL() ? _Table : null, new UISize(900f, 560f), delegate(Rect _DialogRect)
		{
			return UIWindowFrame.Create(null, "window_paytable", _DialogRect, delegate(UINode _Frame, Rect _FrameRect)
			{
				UIText.Create(_Frame, "title", new Rect(_FrameRect.x, _FrameRect.y, _FrameRect.width, 45f), Language.Get(_TitleKey), UIRender.GetStyle("blackjack_paytable_title"));

				Rect area = new Rect(_FrameRect.x, _FrameRect.y + 55f, _FrameRect.width, _FrameRect.height - 55f);
				UIStyle picture = UIRender.GetStyle(_PictureStyle);
				UISize size = picture.SpriteSize;
				float scale = size.width > 0f && size.height > 0f ? Mathf.Min(area.width / size.width, area.height / size.height) : 1f;
				Rect pictureRect = size.width > 0f && size.height > 0f
					? new Rect(area.center.x - size.width * scale * 0.5f, area.center.y - size.height * scale * 0.5f, size.width * scale, size.height * scale)
					: area;
				UIImage.Create(_Frame, "paytable", pictureRect, picture);

				return _FrameRect;
			}, close);
		}, true, null, UIPriority.Dialog, null, UIDialog.BehaviourType.HideIfHidden, null);

		return dialog;
	}
}
