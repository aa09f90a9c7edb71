using UnityEngine;

/// <summary>
/// The final results of a finished multi-table tournament in a dialog: the rating window with the
/// places the tournament ended with.
/// </summary>
public class UIDialogMTTTournamentResults
{
	public static string ID { get { return "UIDialogMTTTournamentResults"; } }

	public static UIDialogModal Instantiate(MTTRatingInfo _Info)
	{
		UIDialogModal dialog = null;
		System.Action close = delegate
		{
			if (dialog.IsNotNULL())
				dialog.Remove();
		};

		dialog = UIDialogModal.Instantiate(ID, Account.instance.DialogHolder, new UISize(1000f, 680f), delegate(Rect __DialogRect)
			{
				return UIWindowFrame.Create(null, "window_mtt_results", __DialogRect, delegate(UINode __Frame, Rect __FrameRect)
					{
						return UIMTTTournamentRating.Create(__Frame, "mtt_results", __FrameRect, close, _Info).Rect;
					}, close);
			});
		return dialog;
	}
}
