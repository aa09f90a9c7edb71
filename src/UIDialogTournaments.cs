using UnityEngine;

/// <summary>
/// The tournaments list in a dialog, for a screen without multiview: the cards of every running or
/// upcoming tournament kind, scrolled to the asked kind, or for roulette its sit'n'go tile. The list
/// or the tile rebuilds the dialog when it asks to be opened again.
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
						// Roulette has only its sit'n'go, shown as its big tile, as the tournaments menu does.
						if (gameID == GameID.ROULETTE)
							return UITournamentButtonRouletteSitNGoBig.Create(__Frame, "tournament", new Rect(__FrameRect.x, __FrameRect.y, 860f, 404f), close, () => Instantiate(gameID, null), true).Rect;
						UITournamentsList list = UITournamentsList.Create(__Frame, "tournaments_list", __FrameRect, close, () => Instantiate(gameID, null));
						list.Showreel(_RecenterTo);
						return list.Rect;
					}, close);
			});

		TournamentManager.Instance.Read(gameID);
		return dialog;
	}
}
