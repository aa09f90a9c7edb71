using System.Xml.Linq;

/// <summary>
/// The application's package identity from the BUNDLE_ID node of ProjectSettings:
/// &lt;BUNDLE_ID ID="..." DISPLAY_NAME="..." TITLE_NAME="..."/&gt;. A missing DISPLAY_NAME or
/// TITLE_NAME falls back to the project's DISPLAY_NAME element.
/// </summary>
public class BundleID
{
	private const string TESTER_SUFFIX = ".tester";

	public string ID { get; private set; }
	public string DisplayName { get; private set; }
	public string TitleName { get; private set; }

	public static BundleID Parse(XElement _Project)
	{
		var node = _Project.SelectSingleElement("BUNDLE_ID", Occurs.ONLY_ONE);
		string display = _Project.GetStrValue("DISPLAY_NAME", string.Empty, Occurs.NO_MORE_THAN_ONE);
		return new BundleID
		{
			ID = node.GetStrAttr("ID"),
			DisplayName = node.GetStrAttr("DISPLAY_NAME", display),
			TitleName = node.GetStrAttr("TITLE_NAME", display)
		};
	}

	/// <summary>
	/// The identifier the testers' build of a package carries.
	/// </summary>
	public static string GetTesterBundleID(string _ID)
	{
		return _ID + TESTER_SUFFIX;
	}
}
