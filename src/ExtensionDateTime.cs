using System;
using System.Globalization;

/// <summary>
/// Dates as the lists show them: by day, counted back from today.
/// </summary>
public static class ExtensionDateTime
{
	/// <summary>
	/// "Today", "Yesterday", "N days ago" within a week, else the short date.
	/// </summary>
	public static string ToLastActionString(this DateTime _Date)
	{
		int days = (int)(DateTime.Now.Date - _Date.Date).TotalDays;
		if (days <= 0)
			return Language.Get("LAST_ACTION_TODAY");
		if (days == 1)
			return Language.Get("LAST_ACTION_YESTERDAY");
		if (days < 7)
			return Language.Format("LAST_ACTION_DAYS_AGO", days);
		return _Date.ToString(Language.Get("SHORT_DATE_PATTERN"), CultureInfo.InvariantCulture);
	}
}
