using System.Globalization;

/// <summary>
/// String helpers for building server command lines.
/// </summary>
public static class ExtensionString
{
	/// <summary>
	/// string.Format with the invariant culture, so numbers in a command never take the device's
	/// decimal separator: "JOIN -d{0} -m{1}".Fmt(5, 200.5) gives "JOIN -d5 -m200.5".
	/// </summary>
	public static string Fmt(this string _Format, params object[] _Args)
	{
		return string.Format(CultureInfo.InvariantCulture, _Format, _Args);
	}
}
