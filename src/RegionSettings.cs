using UnityEngine;
using System.Xml.Linq;

public class RegionSettings
{
	/// <summary>
	/// Determine the appearance of the login screen from strings from localization file
	/// </summary>
	public RegionSettingsType	Type						{get;	private set;}
	/// <summary>
	/// Virtual hardware button "Start" in Unity replacement for the acceptance of any information in active fields
	/// </summary>
	public KeyCode				AcceptButton				{get {return KeyCode.Return;}}
	/// <summary>
	/// Virtual hardware button "Esc"
	/// </summary>
	public KeyCode				BackButton					{get {return KeyCode.Escape;}}

	/// <summary>
	/// Parse the set of regions from XML (one record of XML-file "Global.xml"/node "COUNTRIES/COUNTRY")
	/// </summary>
	public static RegionSettings	Parse(XElement _Node)
	{
		// A missing COUNTRY node still yields settings, with the Default type.
		if (_Node == null)
		{
			return new RegionSettings
			{
				Type = RegionSettingsType.Default,
			};
		}
		else
		{
			return new RegionSettings
			{
				Type					= _Node.GetEnumAttr<RegionSettingsType>("TYPE", RegionSettingsType.Default, false),
			};
		}
	}
}
