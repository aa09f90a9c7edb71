/*
 * Draws the large roulette sit-n-go tournament button and keeps it in step with the roulette
 * schedule. Create stores its arguments and reads the current and upcoming tournaments from the
 * schedule, then hands the current one, or the upcoming one if there is none, to the base button.
 * Each frame Update checks whether the current tournament has ended or the upcoming one has
 * started. On either change it calls the reopen callback or rebuilds through the static factory.
 * The layout overrides place the caption, description, timer and play button in the space to the
 * right of the square icon.
 */
using System;
using UnityEngine;

public class UITournamentButtonRouletteSitNGoBig : UITournamentButtonRouletteSitNGo
{
    //--------------------------------------------------------------------------
    private UINode m_Parent = null;
    private Action m_Close = null;
    private Action m_Reopen = null;
    private bool m_WithFrame = false;

    /// <summary>
    /// Snapshots taken in Create, and each is set to null once its change has been handled, so a
    /// finish or a start triggers a rebuild only once.
    /// </summary>
    private RouletteSitNGoInfo m_CurrentTournament = null;
    private RouletteSitNGoInfo m_NextTournament = null;

    //--------------------------------------------------------------------------

    public static UITournamentButtonRouletteSitNGoBig Create(UINode _Group, string _ID, Rect _Rect, Action _Close, Action _Reopen, bool _WithFrame = true)
    {
        UITournamentButtonRouletteSitNGoBig result = UITools.CreateObject<UITournamentButtonRouletteSitNGoBig>(_Group, _ID);
        result.Create(_Group, _Rect, _Close, _Reopen, _WithFrame);
        return result;
    }

    //--------------------------------------------------------------------------

    protected override UIStyle FrameStyle
    {
        get { return m_WithFrame ? base.FrameStyle : UIStyle.none; }
    }

    protected override UIStyle TileStyle
    {
        get { return UIRender.GetStyle("button_tile_2"); }
    }

    /// <summary>
    /// Midpoint of the area between the icon's right edge and the button's right edge, with a local
    /// origin at 0. For example, height 200 gives an icon of 180 that ends at 200, and width 600
    /// gives (180 + 20) / 2 + 300 = 400.
    /// </summary>
    private float EmptySpaceCenterX
    {
        get { return (GetIconSize() + 20) / 2f + RectInLCS.width / 2f; }
    }

    private float EmptySpaceWidth
    {
        // Half the button width. With the example above, the timer and its label span 400 ± 150,
        // which is 250 to 550.
        get { return RectInLCS.width / 2f; }
    }

    protected override float TimerBottomOffset
    {
        // The timer sits lower while the tournament is active (offset 37) than before it starts
        // (57).
        get { return m_Tournament != null && m_Tournament.IsActive ? 37f : 57f; }
    }

    protected override float TimerDescrHeight
    {
        get { return 20f; }
    }

    protected override float TimerHeight
    {
        get { return 58f; }
    }

    protected override float TimerDescrPaddingBot
    {
        get { return 5f; }
    }

    protected override float TimerPaddingBot
    {
        get { return 15f; }
    }

    protected override Rect TimerDescrRect
    {
        get { return new Rect(EmptySpaceCenterX - EmptySpaceWidth / 2f, TimerDescrY, EmptySpaceWidth, TimerDescrHeight); }
    }

    protected override Rect TimerRect
    {
        get { return new Rect(EmptySpaceCenterX - EmptySpaceWidth / 2f, TimerDescrY + TimerDescrHeight + TimerDescrPaddingBot, EmptySpaceWidth, TimerHeight); }
    }

    protected override Rect MainIconRect
    {
        get
        {
            float iconSize = GetIconSize();
            return new Rect(Root.RectInLCS.x + 20f, Root.RectInLCS.center.y - iconSize / 2, iconSize, iconSize);
        }
    }

    protected override Rect PlayButtonRect
    {
        // A 213-wide button centred on EmptySpaceCenterX (106.5 is half of 213), placed just below
        // the timer block.
        get { return new Rect(EmptySpaceCenterX - 106.5f, TimerDescrY + TimerNodeHeight, 213, 50); }
    }

    //--------------------------------------------------------------------------

    void Update()
    {
        // The finish check runs first, so when both change in one frame the finish decides whether
        // to reopen or rebuild.
        CheckIfCurrentTournamentFinished();
        CheckIfNextTournamentStarted();
    }

    //--------------------------------------------------------------------------

    protected void Create(UINode _Parent, Rect _Rect, Action _Close, Action _Reopen, bool _WithFrame)
    {
        m_Close = _Close;
        m_Reopen = _Reopen;
        m_Parent = _Parent;
        m_WithFrame = _WithFrame;

        m_CurrentTournament = TournamentManager.Instance.RouletteSitNGoSchedule.Current;
        m_NextTournament = TournamentManager.Instance.RouletteSitNGoSchedule.Upcoming;

        // With no current tournament the button shows the upcoming one. With neither, null is
        // passed on.
        base.Create(_Rect, m_CurrentTournament ?? m_NextTournament, false, _Close);
    }

    protected override void CreateCaptionLabel(string _Text)
    {
        float width = Root.RectInLCS.width / 2f;
        UIStyle style = UIRender.GetStyle("tournaments_roulette_title");
        string text = _Text.ToUpperInvariant();
        UIText.Create(Root, "title",
            new Rect(EmptySpaceCenterX - width / 2f, 27f, width, style.CalcHeight(text, width)), text, style);
    }

    protected override void CreateShortDescrLabel(string _Text)
    {
        UIStyle style = UIRender.GetStyle("tournaments_roulette_short_descr");
        string text = _Text.ToUpperInvariant();
        float width = Root.RectInLCS.width / 2f;
        UIText.Create(Root, "label_short_descr", new Rect(EmptySpaceCenterX - width / 2f, 80f, width, 120f), text, style);
    }

    protected override float GetIconSize()
    {
        return RectInLCS.height - 20;
    }

    protected override UIStyle GetFrameBgStyle()
    {
        return UIRender.GetStyle("tournaments_background_roulette_sitngo");
    }

    protected override string GetCaptionLabelText()
    {
        return Language.Get("ROULETTE_SITNGO_TITLE");
    }

    protected override string GetShortDescLabelText()
    {
        return Language.Get("ROULETTE_SITNGO_DESCRIPTION_SHORT");
    }

    protected override void OnPlayButtonClicked()
    {
        base.OnPlayButtonClicked();

        StatisticManager.LogTournamentBuyinOpen("tournament_button_roulette_sitngo");
        UIDialogSitnGo.Instantiate(GameID.ROULETTE);
    }

    //--------------------------------------------------------------------------

    private void CheckIfCurrentTournamentFinished()
    {
        // Only acts on the frame when a tracked current tournament stops being active.
        if (m_CurrentTournament == null || m_CurrentTournament.IsActive)
            return;

        m_CurrentTournament = null;

        // If nothing is scheduled next, the owner rebuilds through the reopen callback. Without
        // that callback the button rebuilds itself.
        if (m_NextTournament == null && m_Reopen != null)
        {
            m_Reopen();
        }
        else
        {
            RecreateButtons();
        }
    }

    private void CheckIfNextTournamentStarted()
    {
        if (m_NextTournament == null || !m_NextTournament.IsActive)
            return;

        m_NextTournament = null;
        RecreateButtons();
    }

    private void RecreateButtons()
    {
        // Skips the rebuild once this node has been destroyed.
        if (ExtensionUINode.IsNULL(this))
            return;

        RemoveAllNodes();
        // The six arguments match the static factory, not the protected Create, so a new button
        // with the same name and rect is made under the stored parent after this one's children
        // are removed.
        Create(m_Parent, name, Rect, m_Close, m_Reopen, m_WithFrame);
    }
}
