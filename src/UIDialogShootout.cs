/// <summary>
/// The dialog of the shootout tournament: its three rounds and their prizes.
/// </summary>
public static class UIDialogShootout
{
	public const string ID = "shootout";

	public static UIDialogModal Instantiate()
	{
		return UIDialogNotification.Instantiate<UIShootout>(ID);
	}
}
