using UnityEngine;

/// <summary>
/// The rating of a weekly tournament in a dialog, of all players or of the player's friends.
/// Nothing opens without a tournament.
/// </summary>
public class UIDialogWeeklyTournamentRating
{
	public static string ID { get { return "UIDialogWeeklyTournamentRating"; } }

	public static UIDialogModal Instantiate(WeeklyTournamentInfo _Tournament, bool _FriendsRating = false)
	{
		if (_Tournament == null)
			return null;

		UIDialogModal dialog = null;
		System.Action close = delegate
		{
			if (dialog.IsNotNULL())
				dialog.Remove();
		};

		dialog = UIDialogModal.Instantiate(ID, new UISize(1000f, 680f), delegate(Rect __DialogRect)
			{
				return UIWindowFrame.Create(null, "window_weekly_rating", __DialogRect, delegate(UINode __Frame, Rect __FrameRect)
					{
						return UIWeeklyTournamentRating.Create(__Frame, "weekly_rating", __FrameRect, _Tournament, close, _FriendsRating).Rect;
					}, close);
			});
		return dialog;
	}
}
