using System;
using UnityEngine;

/// <summary>
/// Provides GUI representation class of the free spins reward window.
/// </summary>
public class UISlotsFreeSpinsWindow : UISlotsFXWindow
{
    private int m_FreeSpins;                // Free spins count.
    private int m_ExtraFreeSpins;           // Free spins bonus.
    private string m_FreeSpinsRules;        // Free spins rules.

    // Constructors

    /// <summary>
    /// Create an instance of this class as a child of the given group.
    /// </summary>
    /// <param name="_Group">Group node.</param>
    /// <param name="_Rect">Rectangle in parents space.</param>
    /// <param name="_BlurTexture">Blur texture.</param>
    /// <param name="_FreeSpins">Free spins.</param>
    /// <param name="_ExtraFreeSpins">Free spins bonus.</param>
    /// <param name="_FreeSpinsRules">Free spins rules.</param>
    /// <param name="_OnShow">Triggered when window show.</param>
    /// <param name="_OnClose">Triggered when window closes.</param>
    public static UISlotsFreeSpinsWindow Instantiate(UINode _Group, Rect _Rect, Texture2D _BlurTexture, int _FreeSpins, int _ExtraFreeSpins, string _FreeSpinsRules, Action _OnShow, Action _OnClose)
    {
        UISlotsFreeSpinsWindow m = UITools.CreateObject<UISlotsFreeSpinsWindow>(_Group, "free_spins_window");
        m.Create(_Rect, _BlurTexture, _FreeSpins, _ExtraFreeSpins, _FreeSpinsRules, _OnShow, _OnClose);
        return m;
    }

    // Internal

    private void Create(Rect _Rect, Texture2D _BlurTexture, int _FreeSpins, int _ExtraFreeSpins, string _FreeSpinsRules, Action _OnShow, Action _OnClose)
    {
        m_FreeSpins = _FreeSpins;
        m_ExtraFreeSpins = _ExtraFreeSpins;
        m_FreeSpinsRules = _FreeSpinsRules;

        // The effect shows the bonus count, while the window text depends on the base count.
        base.Create(_Rect, _BlurTexture, (_Group) => { return UISlotsFreeSpinsFX.Create(_Group, "fx", _Group.RectInLCS, m_ExtraFreeSpins); }, _OnShow, _OnClose);
    }

    protected override void CreateView(UINode _Group, Rect _Rect)
    {
        base.CreateView(_Group, _Rect);

        // A positive base count selects the extra-spins title and suppresses the rules subtitle.
        bool extraSpins = (m_FreeSpins > 0);

        UIText.Create(_Group, "title", new Rect(_Rect.x, _Rect.y + 22f, _Rect.width, 48f), extraSpins ? Language.Get("SLOTS_FREE_SPINS_EXTRA_SUBTITLE") : Language.Get("SLOTS_FREE_SPINS_SUBTITLE"), UIRender.GetStyle("slots_window_title"));
        if (!extraSpins && !string.IsNullOrEmpty(m_FreeSpinsRules))
            UIText.Create(_Group, "subtitle", new Rect(_Rect.x, _Rect.y + 76f, _Rect.width, 32f), m_FreeSpinsRules, UIRender.GetStyle("slots_window_subtitle"));
    }
}
