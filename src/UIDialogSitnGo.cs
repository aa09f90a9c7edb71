/// <summary>
/// The quick-start tournament dialog of a game: the roulette one for roulette, the poker one for
/// every other game.
/// </summary>
public class UIDialogSitnGo
{
	public static string ID { get { return "UIDialogSitnGo"; } }

	public static UIDialogModal Instantiate(GameID _GameID)
	{
		if (_GameID == GameID.ROULETTE)
		{
			return UIDialogNotification.Instantiate<UIRouletteSitnGo>(ID);
		}
		return UIDialogNotification.Instantiate<UIPokerSitnGo>(ID);
	}
}
