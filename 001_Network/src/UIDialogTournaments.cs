using UnityEngine;

/// <summary>
/// The tournaments list in a dialog, for a screen without multiview: the cards of every running or
/// upcoming tournament kind, scrolled to the asked kind. The list rebuilds the dialog when it asks to
/// be opened again.
/// </summary>
public class UIDialogTournaments
{
	public static string ID { get { return "UIDialogTournaments"; } }

	public static UIDialogModal Instantiate(GameID? _GameID = null, UITournamentsList.ButtonType? _RecenterTo = null)
	{
		GameID gameID = MenuTournaments.ValidateGameID(_GameID);

		UIDialogModal dialog = null;
		System.Action close = delegate
		{
			if (dialog.IsNotNULL())
				dialog.Remove();
		};

		dialog = UIDialogModal.Instantiate(ID, new UISize(960f, 560f), delegate(Rect __DialogRect)
			{
				return UIWindowFrame.Create(null, "window_tournaments", __DialogRect, delegate(UINode __Frame, Rect __FrameRect)
					{
						UITournamentsList list = UITournamentsList.Create(__Frame, "tournaments_list", __FrameRect, close, () => Instantiate(gameID, null));
						list.Showreel(_RecenterTo);
						return list.Rect;
					}, close);
			});

		TournamentManager.Instance.Read(gameID);
		return dialog;
	}
}
