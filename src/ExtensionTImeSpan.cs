using System;

/// <summary>
/// A span of time in words, in its largest whole unit: "3 days", "1 hour", "12 minutes", or the
/// words for less than a minute. The unit words come from the language sheet, plural forms
/// included.
/// </summary>
public static class ExtensionTImeSpan
{
	public static string ToWords(this TimeSpan _Span)
	{
		if (_Span < TimeSpan.Zero)
		{
			_Span = TimeSpan.Zero;
		}

		if (_Span.TotalDays >= 1.0)
		{
			return Language.Numeric("TIME_SPAN_DAYS", (int)_Span.TotalDays);
		}
		if (_Span.TotalHours >= 1.0)
		{
			return Language.Numeric("TIME_SPAN_HOURS", (int)_Span.TotalHours);
		}
		if (_Span.TotalMinutes >= 1.0)
		{
			return Language.Numeric("TIME_SPAN_MINUTES", (int)_Span.TotalMinutes);
		}
		return Language.Get("TIME_SPAN_LESS_THAN_MINUTE");
	}
}
