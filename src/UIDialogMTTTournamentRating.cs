using UnityEngine;

/// <summary>
/// The rating of a running multi-table tournament in a dialog. Without the rating given, the
/// content asks the server for the active one itself. Opened from a table, the dialog belongs to
/// that table's screen.
/// </summary>
public class UIDialogMTTTournamentRating
{
	public static string ID { get { return "UIDialogMTTTournamentRating"; } }

	public static UIDialogModal Instantiate(MTTRatingInfo _Info = null, Table _Table = null)
	{
		UIDialogModal dialog = null;
		System.Action close = delegate
		{
			if (dialog.IsNotNULL())
				dialog.Remove();
		};

		UINodeObserver holder = _Table.IsNotNULL() ? (UINodeObserver)_Table : Account.instance.DialogHolder;
		dialog = UIDialogModal.Instantiate(ID, holder, new UISize(1000f, 680f), delegate(Rect __DialogRect)
			{
				return UIWindowFrame.Create(null, "window_mtt_rating", __DialogRect, delegate(UINode __Frame, Rect __FrameRect)
					{
						return UIMTTTournamentRating.Create(__Frame, "mtt_rating", __FrameRect, close, _Info).Rect;
					}, close);
			});
		return dialog;
	}
}
