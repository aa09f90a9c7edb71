/// <summary>
/// Settings-and-help window for the Texas variant: the static Create makes the node and runs the
/// inherited setup unchanged, and its help-center tab is a poker help page given a URL format
/// template with three placeholders.
/// </summary>
public class UISettingsHelpTexas : UISettingsHelpGarbetia
{
    public static UISettingsHelpTexas Create(UINode _Parent, string _ID, UnityEngine.Rect _Rect, UISettingsHelp.WindowType _Type,
        System.Enum _Start, System.Action _CloseAction, bool _Preload, GameID _GameID)
    {
        UISettingsHelpTexas settingsHelp = UITools.CreateObject<UISettingsHelpTexas>(_Parent, _ID);
        settingsHelp.Create(_Rect, _Type, _Start, _CloseAction, _Preload, _GameID);

        return settingsHelp;
    }

    private string HelpUrl { get { return "{0}/poker/help/{1}/?lang={2}"; } }

    protected override UINode CreateHelpCenter(UINode _Group, string _ID, UnityEngine.Rect _Rect) 
    {
        return UIHelpCenterPokerPage.Create(_Group, _ID, _Rect, HelpUrl);
    }

}
