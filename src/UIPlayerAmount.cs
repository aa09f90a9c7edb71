/*
 * Shows a label with the player's Amount in a format set by the caller. The current value is
 * cached, and Update rebuilds the text only when the player's Amount differs from the cache.
 * Compact and Full are two ready-made formatters for the converter parameter.
 */
using UnityEngine;
using System;

public class UIPlayerAmount : UINode {

    private PlayerInfo m_Player;

    private double m_Amount;

    private Func<double, string> m_Convert;

    private UIText m_Label;

    public static UIPlayerAmount Create(UINode _Group, string _ID, Rect _Rect, PlayerInfo _Profile, UIStyle _Style, Func<double, string> _Convert) {
        UIPlayerAmount tResult = UITools.CreateObject<UIPlayerAmount>(_Group, _ID);
        tResult.Create(_Rect, _Profile, _Style, _Convert);
        return tResult;
    }

    /// <summary>
    /// Comparing with the cached m_Amount means the converter runs only when the value changes, not
    /// on every pass.
    /// </summary>
    private void Update() {
        if (m_Label.IsNotNULL() && m_Player.Amount != m_Amount) {
            m_Amount = m_Player.Amount;
            m_Label.Text = m_Convert(m_Amount);
        }
    }

    public void Create(Rect _Rect, PlayerInfo _Profile, UIStyle _Style, Func<double, string> _Convert) {
        Create(_Rect);
        m_Player = _Profile;
        m_Convert = _Convert;
        m_Amount = m_Player.Amount;
        m_Label = UIText.Create(this, "nick", RectInLCS, m_Convert(m_Amount), _Style);
    }

    public static string Compact(double _Amount) {
        return _Amount.ToDisplayCurrencyString(true, false, false, true, false);
    }

    public static string Full(double _Amount) {
        // Uses the standard "C" currency format with the shared Utility.CurrencyFormatInfo.
        return _Amount.ToString("C", Utility.CurrencyFormatInfo);
    }

}
