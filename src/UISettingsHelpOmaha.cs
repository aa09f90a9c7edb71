/// <summary>
/// Settings-and-help window for the Omaha variant. The static Create makes the node under a parent
/// and runs the instance Create, which sets OmahaSettings.IsNovice to true when it has no value and
/// then hands off to the base setup. Its help-center tab is a poker help page given a URL format
/// template with three placeholders.
/// </summary>
public class UISettingsHelpOmaha : UISettingsHelpGarbetia
{
    public static UISettingsHelpOmaha Create(UINode _Parent, string _ID, UnityEngine.Rect _Rect, UISettingsHelp.WindowType _Type,
        System.Enum _Start, System.Action _CloseAction, bool _Preload, GameID _GameID)
    {
        UISettingsHelpOmaha settingsHelp = UITools.CreateObject<UISettingsHelpOmaha>(_Parent, _ID);
        settingsHelp.Create(_Rect, _Type, _Start, _CloseAction, _Preload, _GameID);

        return settingsHelp;
    }

    private string HelpUrl { get { return "{0}/omaha/help/{1}/?lang={2}"; } }

    protected override UINode CreateHelpCenter(UINode _Group, string _ID, UnityEngine.Rect _Rect) 
    {
        return UIHelpCenterPokerPage.Create(_Group, _ID, _Rect, HelpUrl);
    }

    protected override void Create(UnityEngine.Rect _Rect, UISettingsHelp.WindowType _Type,
        System.Enum _Start, System.Action _CloseAction, bool _Preload, GameID _GameID)
    {
        if (!OmahaSettings.Instance.IsNovice.HasValue)
            OmahaSettings.Instance.IsNovice = true;

        base.Create(_Rect, _Type, _Start, _CloseAction, _Preload, _GameID);
    }
}
