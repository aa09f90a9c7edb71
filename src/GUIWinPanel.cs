/*
 * Shows a fading win banner. Create adds a label child in the panel's win style and runs Update
 * once. Enable sets the formatted winnings text and plays the win sound. Disable only clears the
 * flag. Update runs every frame, moving an opacity phase toward 1 or 0 and hiding the label while
 * the phase is zero.
 */
using UnityEngine;

public class GUIWinPanel : UINode
{
    private const float ANIM_TIME = 0.3f;

    private bool m_Enabled;
    private float m_ViewPhase;
    private Roulette m_Roulette;
    private UILabel m_Label;

    public static GUIWinPanel Create(UINode _Group, string _ID, Rect _Rect, Roulette _Roulette)
    {
        GUIWinPanel _NewPanel = UITools.CreateObject<GUIWinPanel>(_Group, _ID);
        _NewPanel.Create(_ID, _Rect, _Roulette);
        return _NewPanel;
    }

    public void Create(string _ID, Rect _Rect, Roulette _Roulette)
    {
        base.Create(_Rect);
        m_Roulette = _Roulette;
        m_Label = UILabel.Create(this, "win_label", RectInLCS, string.Empty, UIRender.GetStyle("game_win_panel"));
        // Running Update right away applies phase 0, so the panel starts fully transparent with
        // its label inactive.
        Update();
    }

    public void Enable(double _Result)
    {
        m_Enabled = true;
        if (m_Label.IsNotNULL())
        {
            m_Label.Text = Language.Format("GAME_WIN_LABEL", _Result.ToString("C", Utility.CurrencyFormatInfo));
        }
        m_Roulette.SoundStore.PlaySfx2D("WinHand", -1);
    }

    public void Disable()
    {
        m_Enabled = false;
    }

    void Update()
    {
        if (!m_Enabled && m_ViewPhase > 0)
        {
            // The phase moves by deltaTime / ANIM_TIME per frame, so at 0.1 s per frame it steps
            // by a third and a full fade takes about 0.3 s.
            m_ViewPhase = Mathf.Clamp01(m_ViewPhase - Time.deltaTime / ANIM_TIME);
        }
        else if (m_Enabled && m_ViewPhase < 1)
        {
            m_ViewPhase = Mathf.Clamp01(m_ViewPhase + Time.deltaTime / ANIM_TIME);
        }
        Color = new Color(1, 1, 1, m_ViewPhase);
        m_Label.gameObject.SetActive(!Mathf.Approximately(m_ViewPhase, 0f));
    }
}
