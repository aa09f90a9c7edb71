using System;
using System.Text;

public static class ExtensionSuffix
{
	/// <summary>
	/// The file-name part of each flag, lower case, each after the prefix: HD gives "hd",
	/// Retina | VIP with "@" gives "@retina@vip", None gives "".
	/// </summary>
	public static string ToFilenameSuffix(this UISuffix _Suffix, string _Prefix = "")
	{
		if (_Suffix == UISuffix.None)
		{
			return string.Empty;
		}

		StringBuilder result = new StringBuilder();
		foreach (UISuffix flag in Enum.GetValues(typeof(UISuffix)))
		{
			if (flag != UISuffix.None && (_Suffix & flag) == flag)
			{
				result.Append(_Prefix).Append(flag.ToString().ToLowerInvariant());
			}
		}
		return result.ToString();
	}
}
