/*
 * Shows the online player count from the OnlinePlayersCounter singleton as localised text. Create
 * writes the current count once. While the node is enabled it also listens to the counter's update
 * event, and it unsubscribes on disable.
 */
using UnityEngine;

public class UIOnlineCounter : UINode
{
    private UIText m_OnlineCount;

    public UIOnlineCounter() { }

    public static UIOnlineCounter Create(UINode _Group, string _ID, Rect _Rect, UIStyle _Style = null)
    {
        var view = UITools.CreateObject<UIOnlineCounter>(_Group, _ID);
        view.Create(_Rect, _Style);
        return view;
    }

    protected override void DoEnable()
    {
        base.DoEnable();

        OnlinePlayersCounter.instance.UpdatePlayersCount += OnUpdatePlayersCount;
    }

    protected override void DoDisable()
    {
        base.DoDisable();

        OnlinePlayersCounter.instance.UpdatePlayersCount -= OnUpdatePlayersCount;
    }

    private void Create(Rect _Rect, UIStyle _Style)
    {
        base.Create(_Rect);

        // A style passed in takes precedence; otherwise the HD or standard label style is chosen
        // by AppConfig.IS_HD.
        m_OnlineCount = UIText.Create(this, "player_online_label", RectInLCS, string.Empty, _Style ?? UIRender.GetStyle(AppConfig.IS_HD ? "player_online_label_hd" : "player_online_label"));

        OnUpdatePlayersCount(OnlinePlayersCounter.instance.PlayersCount);
    }

    private void OnUpdatePlayersCount(int _Count)
    {
        // The count is formatted with the "N" number format and Utility.CurrencyFormatInfo, and
        // the result is inserted into the localised MAIN_PLAYERS_ONLINE text.
        m_OnlineCount.Text = Language.Format("MAIN_PLAYERS_ONLINE", _Count.ToString("N", Utility.CurrencyFormatInfo));
    }
}
