/// <summary>
/// The dialog of the boost tournament: the buy-in wheel, the jackpot and the best players.
/// </summary>
public static class UIDialogBoostTournament
{
	public const string ID = "boost_tournament";

	public static UIDialogModal Instantiate()
	{
		return UIDialogNotification.Instantiate<UIBoostTournament>(ID);
	}
}
