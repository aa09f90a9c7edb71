// Stand-in for the phone's native alert dialog plug-in: there is no native dialog here, so the
// alert goes to the log.
public static class NativeDialogController
{
	public static void ShowAlert(string _Title, string _Message, string _Button)
	{
		UnityEngine.Debug.LogWarning("[Alert] " + _Title + ": " + _Message + " [" + _Button + "]");
	}
}
