/// <summary>
/// The avatar a player shows; an empty seat (no player) shows none.
/// </summary>
public static class ExtensionPlayerInfo
{
	/// <summary>
	/// The casino's own picture for its support accounts; else the uploaded picture, or none
	/// without a picture hash, with the nick's first letter written over it then.
	/// </summary>
	public static AvatarInfo GetAvatarInfo(this PlayerInfo _Player)
	{
		if (_Player == null)
			return new AvatarInfo { Style = UIStyle.none, Text = string.Empty };

		if (_Player.UseSupportAvatar)
			return new AvatarInfo { Style = UIRender.GetStyle(_Player.ID == PlayerInfo.VIP_SUPPORT_ID ? "avatar_support_vip" : "avatar_support") };

		UIStyle style = AtlasManager.instance.PrefetchAvatar(_Player.ID, _Player.Avatar);
		bool noPicture = style == null || style == UIStyle.none;
		return new AvatarInfo { Style = style, Text = noPicture && !string.IsNullOrEmpty(_Player.Nick) ? _Player.Nick.Substring(0, 1).ToUpperInvariant() : string.Empty };
	}
}
