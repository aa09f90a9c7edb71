/// <summary>
/// The suffix a node's styles are forced to (by the force-suffix attribute it holds or inherits).
/// </summary>
public static class ExtensionUISuffix
{
	/// <summary>
	/// True when the node is drawn with a VIP skin, so its colours follow the VIP palette.
	/// </summary>
	public static bool HasVipSuffix(this UINode _Node)
	{
		UIAttributeForceSuffix attribute = _Node.GetAttribute(UIAttributeForceSuffix.ID) as UIAttributeForceSuffix;
		return attribute != null && (attribute.Suffix & (UISuffix.VIP | UISuffix.Vip2)) != 0;
	}
}
