public static partial class ExtensionSuffix
{
	/// <summary>
	/// The node draws its VIP graphics: the VIP skin is on, or the node (or a parent passing it
	/// down) forces the VIP suffix.
	/// </summary>
	public static bool HasVipSuffix(this UINode _Node)
	{
		if (VipManager.instance.VipSkinEnabled)
		{
			return true;
		}

		UIAttributeForceSuffix attribute = _Node.GetAttribute(UIAttributeForceSuffix.ID) as UIAttributeForceSuffix;
		return attribute != null && (attribute.Suffix & UISuffix.VIP) != 0;
	}
}
