/*
 * Shows a label with the player's Gold in a format set by the caller. The value is cached, and
 * Update rebuilds the text only when Gold changes. Full formats a value as a grouped number.
 */
using System;
using UnityEngine;

public class UIPlayerCoins : UINode {

    private PlayerInfo m_Player;

    private double m_Value;

    private Func<double, string> m_Convert;

    private UIText m_Label;

    public static UIPlayerCoins Create(UINode _Group, string _ID, Rect _Rect, PlayerInfo _Profile, UIStyle _Style, Func<double, string> _Convert) {
        UIPlayerCoins tResult = UITools.CreateObject<UIPlayerCoins>(_Group, _ID);
        tResult.Create(_Rect, _Profile, _Style, _Convert);
        return tResult;
    }

    private void Update() {
        // Checking against the cached m_Value avoids calling the converter on every pass.
        if (m_Label.IsNotNULL() && m_Player.Gold != m_Value) {
            m_Value = m_Player.Gold;
            m_Label.Text = m_Convert(m_Value);
        }
    }

    public void Create(Rect _Rect, PlayerInfo _Profile, UIStyle _Style, Func<double, string> _Convert) {
        Create(_Rect);
        m_Player = _Profile;
        m_Convert = _Convert;

        m_Value = m_Player.Gold;
        m_Label = UIText.Create(this, "val", RectInLCS, m_Convert(m_Value), _Style);
    }

    public static string Full(double _Value) {
        // The standard "N" format gives a grouped number with the shared format info's separators
        // and no currency symbol.
        return _Value.ToString("N", Utility.CurrencyFormatInfo);
    }

}
