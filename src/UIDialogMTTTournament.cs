/// <summary>
/// The dialog of the multi-table tournament: its rooms, the registration and the prize pool.
/// </summary>
public static class UIDialogMTTTournament
{
	public const string ID = "mtt_tournament";

	public static UIDialogModal Instantiate()
	{
		return UIDialogNotification.Instantiate<UIMTTTournament>(ID);
	}
}
