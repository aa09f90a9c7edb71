/*
 * Shows a player's level as formatted text. Update compares the profile's Level with the last
 * shown value each frame and rewrites the label only when it changed.
 */
using UnityEngine;

public class UIPlayerLevel : UINode
{
    private PlayerInfo m_Player;
    private int m_Value;

    private UIText m_Label;

    public static UIPlayerLevel Create(UINode _Group, string _ID, Rect _Rect, PlayerInfo _Profile, UIStyle _Style)
    {
        UIPlayerLevel node = UITools.CreateObject<UIPlayerLevel>(_Group, _ID);
        node.Create(_Rect, _Profile, _Style);
        return node;
    }

    void Update()
    {
        // Polls the shared PlayerInfo, so level changes show up without any event wiring.
        if (m_Label.IsNotNULL() && m_Player.Level != m_Value)
        {
            m_Value = m_Player.Level;
            m_Label.Text = Level2String(m_Value);
        }
    }

    public void Create(Rect _Rect, PlayerInfo _Profile, UIStyle _Style)
    {
        this.Create(_Rect);

        m_Player = _Profile;
        m_Value = m_Player.Level;

        m_Label = UIText.Create(this, "val", this.RectInLCS, Level2String(m_Value), _Style);
    }

    private string Level2String(int _Level)
    {
        // "N" format takes group separators and decimal places from Utility.CurrencyFormatInfo.
        return _Level.ToString("N", Utility.CurrencyFormatInfo);
    }
}
