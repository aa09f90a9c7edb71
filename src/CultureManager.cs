/// <summary>
/// Reads short date, time and date-time patterns from Language, passing fixed day-month-year and
/// 24-hour patterns as the third argument.
/// </summary>
public static class CultureManager
{
    public static string ShortDatePattern
    {
        get { return Language.Get("SHORT_DATE_PATTERN", true, "d.MM.yyyy"); }
    }
    public static string ShortTimePattern
    {
        get { return Language.Get("SHORT_TIME_PATTERN", true, "H:mm"); }
    }

    public static string ShortDateTimePattern
    {
        get { return Language.Get("SHORT_DATE_TIME_PATTERN", true, "d.MM.yyyy, H:mm"); }
    }
}
