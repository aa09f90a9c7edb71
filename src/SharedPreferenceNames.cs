/// <summary>
/// The names of the sibling apps' shared settings files (ProjectSettings SHARED_PREFERENCE_NAMES):
/// the general settings, the login, and the lobby filters per multiview and VIP state.
/// </summary>
public class SharedPreferenceNames
{
	public string GARBETIA;
	public string LOGIN;
	public string MULTIVIEW;
	public string VIP;
	public string VIP_MULTIVIEW;
	public string EMPTY;
}
