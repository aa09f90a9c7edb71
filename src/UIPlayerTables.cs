/*
 * Shows a "view tables" button only while the viewed player is someone other than the own account
 * and is both online and in a game. Update checks that state every frame and rebuilds only when it
 * flips. The node is the button height plus 3 while the button is shown, and zero height
 * otherwise, so it reserves no space. Clicking opens the lobby for that player on all slots, then
 * runs the optional action.
 */
using UnityEngine;

public class UIPlayerTables : UINode
{
    public static UIPlayerTables Create(UINode _Group, string _ID, Rect _Rect, PlayerInfo _Profile, System.Action _Action)
    {
        return Create(_Group, _ID, _Rect, _Profile, UIRender.GetStyle("menu_page_button"), _Action);
    }

    public static UIPlayerTables Create(UINode _Group, string _ID, Rect _Rect, PlayerInfo _Profile, UIStyle _Style, System.Action _Action)
    {
        UIPlayerTables node = UITools.CreateObject<UIPlayerTables>(_Group, _ID);
        node.Create(_Rect, _Profile, _Style, _Action);
        return node;
    }

    private PlayerInfo m_Player;
    private bool m_IsInGame;
    private float m_Height;
    private UIStyle m_Style;
    private System.Action m_Action;
    
    void Update()
    {
        if (m_Player != null) {
            UpdateTables();
        }
    }

    public void Create(Rect _Rect, PlayerInfo _Player, UIStyle _Style, System.Action _Action)
    {
        Create(_Rect);

        m_Style = _Style;
        m_Action = _Action;

        m_Player = _Player;

        // A rect with zero height falls back to a 52-high button.
        m_Height = RectInLCS.height == 0f ? 52f : RectInLCS.height;

        // Forced so the first build happens even though the stored state already matches the
        // default false.
        UpdateTables(true);
    }

    private void UpdateTables(bool _Force = false)
    {
        bool is_in_game = !m_Player.IsAccount && m_Player.InGame && m_Player.Online;
        // Without a state change or a force, the current button is kept as is.
        if (m_IsInGame == is_in_game && _Force == false) {
            return;
        }

        m_IsInGame = is_in_game;

        RemoveAllNodes();

        if (m_IsInGame) {
            UIButton.Create(this, "button", new Rect(0, 0, RectInLCS.width, m_Height), Language.Get("PROFILE_VIEW_TABLES", false, null), m_Style, () =>
            {
                MenuLobby.Instantiate(m_Player, true, MultiviewSlot.ALL);

                if (m_Action != null) {
                    m_Action();
                }
            }, UIButtonHoverModificator.DarkeningEffect);

            // Adds 3 below the button: a 52-high button makes the node 55 high.
            RectInLCS = new Rect(0, 0, RectInLCS.width, (float)(m_Height + 3));
        } else {
            RectInLCS = new Rect(0, 0, RectInLCS.width, 0);
        }
    }
}
