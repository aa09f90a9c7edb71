/// <summary>
/// The dialog of the party tournament: its rules, stakes and the play button.
/// </summary>
public static class UIDialogParty
{
	public const string ID = "party_tournament";

	public static UIDialogModal Instantiate()
	{
		return UIDialogNotification.Instantiate<UIPartyTournament>(ID);
	}
}
