using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

/// <summary>
/// The members of Utility that read the game's own model: the account and build settings, players,
/// cards and text styles.
/// </summary>
public static partial class Utility
{
	/// <summary>
	/// The query string every HTTP request of the client carries ("app=...&ver=...&..."), with no
	/// leading '&'. With _IncludeUser the signed-in player's id and token are added.
	/// </summary>
	public static string GetRequestParams(bool _IncludeUser = true)
	{
		var pairs = new List<KeyValuePair<string, string>>
		{
			new KeyValuePair<string, string>("app", AppConfig.APP_ID.GetName()),
			new KeyValuePair<string, string>("bundle", HWUtils.getBundleIdentifier()),
			new KeyValuePair<string, string>("ver", Application.version),
			new KeyValuePair<string, string>("platform", AppConfig.PLATFORM.ToString()),
			new KeyValuePair<string, string>("client", AppConfig.CLIENT_TYPE),
			new KeyValuePair<string, string>("device", SystemInfo.deviceModel),
			new KeyValuePair<string, string>("udid", SystemInfo.deviceUniqueIdentifier),
			new KeyValuePair<string, string>("lang", Language.Current)
		};
		if (_IncludeUser && Account.instance.ID != 0)
		{
			pairs.Add(new KeyValuePair<string, string>("uid", Account.instance.ID.ToString()));
			pairs.Add(new KeyValuePair<string, string>("token", Account.instance.AuthToken));
		}
		return string.Join("&", pairs.Select(_Pair => _Pair.Key + "=" + WWW.EscapeURL(_Pair.Value ?? string.Empty)).ToArray());
	}

	/// <summary>
	/// Player IDs joined by commas, as the packets send them.
	/// </summary>
	public static string GenerateUsersList(PlayerInfo[] _Players)
	{
		return _Players == null ? string.Empty : string.Join(",", _Players.Select(_Player => _Player.ID.ToString()).ToArray());
	}

	public static HashSet<ulong> CreateHashSetFromPlayers(List<PlayerInfo> _Players)
	{
		return new HashSet<ulong>(_Players.Select(_Player => (ulong)_Player.ID));
	}

	/// <summary>
	/// Orders cards by value, high first, then by suite.
	/// </summary>
	public static int CardsSorting(CardInfo _A, CardInfo _B)
	{
		int byValue = _B.Value.CompareTo(_A.Value);
		return byValue != 0 ? byValue : _A.Suite.CompareTo(_B.Suite);
	}

	/// <summary>
	/// A card's name in the current language, from the sheet keys CARD_VALUE_&lt;value&gt; and
	/// CARD_SUITE_&lt;suite&gt;; a missing key falls back to the enum name.
	/// </summary>
	public static string GetPokerCardLocalizedName(this CardInfo _Card)
	{
		if (_Card == null)
			return string.Empty;
		string value = Language.Get("CARD_VALUE_" + _Card.Value.ToString().ToUpperInvariant(), true, _Card.Value.ToString());
		string suite = Language.Get("CARD_SUITE_" + _Card.Suite.ToString().ToUpperInvariant(), true, _Card.Suite.ToString());
		return Language.Get("CARD_NAME_FORMAT", true, "{0} {1}").StringFormat(value, suite);
	}

	public static string GetPokerCardLocalizedName(CardInfo[] _Cards)
	{
		return _Cards == null ? string.Empty : string.Join(" ", _Cards.Select(_Card => _Card.GetPokerCardLocalizedName()).ToArray());
	}

	/// <summary>
	/// Cuts the text so that it fills no more than _Rows lines of _MaxWidth in the style, ending
	/// the cut text with "...".
	/// </summary>
	public static string ShortenString(this string _Text, int _Rows, float _MaxWidth, UIStyle _Style)
	{
		const string ELLIPSIS = "...";
		if (string.IsNullOrEmpty(_Text) || _Style == null)
			return _Text;
		float limit = _MaxWidth * Mathf.Max(1, _Rows);
		if (_Style.CalcSize(_Text).x <= limit)
			return _Text;
		int low = 0, high = _Text.Length;
		// The longest prefix that still fits with the ellipsis after it.
		while (low < high)
		{
			int middle = (low + high + 1) / 2;
			if (_Style.CalcSize(_Text.Substring(0, middle).TrimEnd() + ELLIPSIS).x <= limit)
				low = middle;
			else
				high = middle - 1;
		}
		return _Text.Substring(0, low).TrimEnd() + ELLIPSIS;
	}

	/// <summary>
	/// Writes the invite picture (Resources "InviteImage") as a PNG into the cache folder and
	/// returns its path for the e-mail composer; null when the build ships no picture.
	/// </summary>
	public static string PrepareImageForEMailInvite()
	{
		var texture = Resources.Load<Texture2D>("InviteImage");
		if (texture == null)
			return null;
		string path = HWPath.Combine(HWPath.TemporaryCachePath, "invite.png");
		File.WriteAllBytes(path, texture.EncodeToPNG());
		return path;
	}
}
