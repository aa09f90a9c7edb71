/*
 * Builds the baccarat statistics widgets: a popup stat bar with two swipeable pages, a three-page
 * tablo, and the panels those pages are made of. Both containers put their pages on a UICircleList
 * inside a UIDraggable and pick the visible page by indexing a node list, so the order in which
 * nodes are added decides what each index shows. The stat pages get a BaccaratStatInfo when they
 * are created, and their containers push newer stats into them through UpdateStat. The stat bar
 * receives those updates from EventSink, filtered to its own table. It can auto-advance on a
 * timer, while the tablo moves by recentering or by feeding itself a synthetic drag.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Popup bar showing the summary page and the bead-plate page for one Baccarat table; tapping
/// either page opens the full stat dialog.
/// </summary>
public class UIBccStatBar : UIPopupElement 
{
    /// <summary>
    /// Seconds MoveNextCoroutine waits before it advances to the next page.
    /// </summary>
    private const float NEXT_TIMEOUT = 2.0f;

    private Baccarat m_Bcc = null;
    private UIDraggable m_Draggable = null;
    private UIBccTabloMinStat m_MinStat = null;
    private UIBccTabloStat m_TabloStat = null;
    /// <summary>
    /// True while no scroll animation is running; OnScrollBegin clears it, OnScrollFinished sets
    /// it, and Moving returns its inverse.
    /// </summary>
    private bool m_Finished = false;
    private bool m_TouchMoved = false;

    /// <summary>
    /// Values are cast to int to index m_Nodes, so COMMON (0) selects m_MinStat and BEAD_PLATE (1)
    /// selects m_TabloStat; the enum order must match the order the pages are added to m_Nodes.
    /// </summary>
    public enum ViewType
    {
        COMMON,
        BEAD_PLATE
    };

    private List<UINode> m_Nodes = new List<UINode>();

    /// <summary>
    /// The public factory always opens the bar on the COMMON page.
    /// </summary>
    public static UIBccStatBar Create(UINode _Group, string _ID, UISize _Size, Vector2 _ShowPosition, Vector2 _HidePosition, Baccarat _Table)
    {
        UIBccStatBar ret = CreateObject<UIBccStatBar>(_Group, _ID);
        ret.Create(_Size, _ShowPosition, _HidePosition, _Table, UIBccStatBar.ViewType.COMMON);
        return ret;
    }

    public bool Moving
    {
        get { return !m_Finished; }
    }

    private ViewType m_CurrentIndex = ViewType.COMMON;
    public ViewType CurrentIndex
    {
        get { return m_CurrentIndex; }
        set { m_CurrentIndex = value; }
    }

    private BaccaratStatInfo m_StatInfo = null;

    /// <summary>
    /// m_Bcc and m_StatInfo are set before the frame is built because the content callback passes
    /// m_StatInfo to both pages and reads m_CurrentIndex. The BaccaratStatUpdated subscription made
    /// here is removed in OnDestroy.
    /// </summary>
    private void Create(UISize _Size, Vector2 _ShowPosition, Vector2 _HidePosition, Baccarat _Table, ViewType _FirstShowIndex = ViewType.COMMON)
    {
        m_Bcc = _Table;
        // Requires the session's table to be a BaccaratTableInfo; otherwise the as-cast yields
        // null and reading Stat throws.
        m_StatInfo = (m_Bcc.Session.Table as BaccaratTableInfo).Stat;
        m_CurrentIndex = _FirstShowIndex;
        Create(_Size, _ShowPosition, _HidePosition);
        EventSink.BaccaratStatUpdated += EventSink_BaccaratStatUpdated;

        // The callback builds the draggable, its circular list and both pages inside the frame,
        // then returns the frame rect unchanged as the content rect.
        m_StatBarFrame = UIStatBarFrame.Create(this, "stat_frame", new Rect(0, 0, Rect.width, Rect.height), (_Frame, _FrameRect) =>
        {
            m_Draggable = UIDraggable.Create(_Frame, "draggable", new Rect(0, 0, _FrameRect.width, _FrameRect.height), new Vector2(1, 0), UIDraggable.DraggableBehavior.Auto);
            m_Draggable.EnableAttribute(UIAttributeClipping.ID, true);
            m_Draggable.Movable = UICircleList.Create(m_Draggable, "movable", m_Draggable.RectInLCS);
            (m_Draggable.Movable as UICircleList).OffsetWhenHideNext = 0.9f;

            // Bead-plate page at x 0 using the small tablo styles and a 12-column grid.
            m_TabloStat = UIBccTabloStat.Create(m_Draggable.Movable, "bcc_tablo_stat", new Rect(0, 0, _FrameRect.width, _FrameRect.height), m_StatInfo,
                                    UIRender.GetStyle("bccstat_pwin_tablo_small"), UIRender.GetStyle("bccstat_bwin_tablo_small"), UIRender.GetStyle("bccstat_twin_tablo_small"),
                                    UIRender.GetStyle("bccstat_pwin_pp_tablo_small"), UIRender.GetStyle("bccstat_pwin_bp_tablo_small"), UIRender.GetStyle("bccstat_pwin_pp_bp_tablo_small"),
                                    UIRender.GetStyle("bccstat_bwin_pp_tablo_small"), UIRender.GetStyle("bccstat_bwin_bp_tablo_small"), UIRender.GetStyle("bccstat_bwin_pp_bp_tablo_small"),
                                    UIRender.GetStyle("bccstat_twin_pp_tablo_small"), UIRender.GetStyle("bccstat_twin_bp_tablo_small"), UIRender.GetStyle("bccstat_twin_pp_bp_tablo_small")
                                    , 12);
            // A full-size button with no text and no style sits over the page, so a tap anywhere
            // on it opens the stat dialog.
            UIButton.Create(m_TabloStat, "button", new Rect(0, 0, m_TabloStat.Rect.width, m_TabloStat.Rect.height), string.Empty, UIStyle.none, OpenStatDialog);
            
            // The summary page starts one frame width to the right of the bead-plate page.
            m_MinStat = UIBccTabloMinStat.Create(m_Draggable.Movable, "bcc_tablo_min_stat", new Rect(_FrameRect.width, 0, _FrameRect.width, _FrameRect.height), m_StatInfo);
            UIButton.Create(m_MinStat, "button", new Rect(0, 0, m_MinStat.Rect.width, m_MinStat.Rect.height), string.Empty, UIStyle.none, OpenStatDialog);

            // Add order fixes the ViewType mapping: index 0 is the summary page, index 1 the bead
            // plate.
            m_Nodes.Add(m_MinStat);
            m_Nodes.Add(m_TabloStat);

            // The movable strip is as wide as all pages together, e.g. two pages in a 300-wide
            // frame give 600.
            m_Draggable.Movable.RectInLCS = new Rect(0, 0, _FrameRect.width * m_Nodes.Count, _FrameRect.height);
            m_Draggable.Movable.ApplyBoundChildRectToSelf();

            // Jumps without animation to the page picked by _FirstShowIndex.
            m_Draggable.Recenter(m_Nodes[(int)m_CurrentIndex], true);

            m_Draggable.OnFinish += OnScrollFinished;
            m_Draggable.OnBegin += OnScrollBegin;

            return _FrameRect;
        });

        // Marks the bar as settled after construction, so Moving stays false until a scroll
        // begins.
        m_Finished = true;
    }

    /// <summary>
    /// Uses m_StatInfo, which the stat event handler replaces, so the dialog opens with the newest
    /// stats received.
    /// </summary>
    void OpenStatDialog()
    {
        UIDialogBccStat.Instantiate(m_StatInfo, m_Bcc, false);
    }

    void OnScrollBegin(bool _Instant)
    {
        m_Finished = false;
    }

    void OnScrollFinished(bool _Instant)
    {
        m_Finished = true;
    }

    protected override MultiviewSlot GetLinkedMultiviewSlot()
    {
        return m_Bcc.Slot;
    }

    /// <summary>
    /// The bar may show only if every check passes. The null checks on the table and session run
    /// first so that the later checks can dereference them.
    /// </summary>
    protected override bool CanShow()
    {
        if (m_Bcc.IsNULL() || m_Bcc.Session == null)
        {
            return false;
        }

        if (UIDialogBccStat.Shown() || m_Bcc.ChatIsShown())
        {
            return false;
        }

        if (m_Bcc.Session.Spectate)
        {
            return false;
        }

        // Same BaccaratTableInfo cast as in Create; only the Bets round allows showing.
        if ((m_Bcc.Session.Table as BaccaratTableInfo).Round != BaccaratTableInfo.RoundType.Bets)
        {
            return false;
        }

        if (m_Bcc.TableAnimator.State != BaccaratTableSetupAnimator.TableState.BetPlace)
        {
            return false;
        }

        return true;
    }

    protected override UIPopupElement.HidingMode GetHidingMode(MultiviewSlot _CurrentMultiviewSlot)
    {
        HidingMode mod = base.GetHidingMode(_CurrentMultiviewSlot);
        // Chat being shown makes the bar fade in place; otherwise the base mode is kept.
        return m_Bcc.ChatIsShown() ? HidingMode.FADE : mod;
    }

    /// <summary>
    /// On show, a game already in progress on the summary page schedules a switch to the bead
    /// plate; with no game in progress the bar returns to the summary page. In both cases it then
    /// snaps instantly to the current page. On hide, any pending switch is cancelled so it cannot
    /// fire while hidden.
    /// </summary>
    protected override void OnVisibleChanged(bool _Value)
    {
        if (_Value)
        {
            if (m_Bcc.Session.GameWasInProcess)
            {
                if (m_CurrentIndex == ViewType.COMMON)
                {
                    StartMoveNext();
                }
            }
            else
            {
                m_CurrentIndex = ViewType.COMMON;
            }
            // Runs after StartMoveNext, so the bar first shows the current page and the coroutine
            // animates away from it after NEXT_TIMEOUT.
            m_Draggable.Recenter(m_Nodes[(int)m_CurrentIndex], true);
        }
        else
        {
            if(m_MoveNextCoroutine != null)
            {
                StopCoroutine(m_MoveNextCoroutine);
                m_MoveNextCoroutine = null;
            }
        }

        base.OnVisibleChanged(_Value);
    }

    /// <summary>
    /// Advances one page and wraps past the last page: with two pages, 0 goes to 1 and 1 goes to 0.
    /// </summary>
    public void Next(bool _Instant)
    {
        int newIndex = ((int)CurrentIndex + 1);
        if (newIndex < 0)
        {
            newIndex = m_Nodes.Count - 1;
        }

        // Example: CurrentIndex BEAD_PLATE (1) gives newIndex 2, which exceeds Count - 1 = 1, so
        // it wraps to 0 (COMMON).
        if (newIndex > m_Nodes.Count - 1)
        {
            newIndex = 0;
        }

        m_CurrentIndex = (ViewType)newIndex;
        m_Draggable.Recenter(m_Nodes[newIndex], _Instant);
    }

    private IEnumerator m_MoveNextCoroutine = null;

    /// <summary>
    /// Keeps at most one pending auto-advance by stopping the previous one before starting a new
    /// one.
    /// </summary>
    private void StartMoveNext()
    {
        if (m_MoveNextCoroutine != null)
        {
            StopCoroutine(m_MoveNextCoroutine);
            m_MoveNextCoroutine = null;
        }

        // The enumerator is stored so that StartMoveNext and OnVisibleChanged can pass it to
        // StopCoroutine.
        StartCoroutine(m_MoveNextCoroutine = MoveNextCoroutine());
    }

    /// <summary>
    /// Waits NEXT_TIMEOUT seconds, then animates (non-instant) to the next page.
    /// </summary>
    private IEnumerator MoveNextCoroutine()
    {
        yield return new WaitForSeconds(NEXT_TIMEOUT);
        Next(false);
    }

    /// <summary>
    /// Removing a new delegate built from the same method and target detaches the subscription made
    /// in Create, since C# delegate removal matches by equality.
    /// </summary>
    protected override void OnDestroy()
    {
        EventSink.BaccaratStatUpdated -= new BaccaratStatUpdatedEventHanlder(EventSink_BaccaratStatUpdated);

        base.OnDestroy();
    }

    private UIStatBarFrame m_StatBarFrame = null;

    /// <summary>
    /// Skips the base per-frame update until the frame node exists; m_StatBarFrame is only assigned
    /// once UIStatBarFrame.Create returns.
    /// </summary>
    protected override void Update()
    {
        if (m_StatBarFrame.IsNULL())
        {
            return;
        }

        base.Update();
    }

    /// <summary>
    /// Applies a stats update to both pages when it belongs to this bar's table.
    /// </summary>
    private void EventSink_BaccaratStatUpdated(BaccaratStatUpdatedEventArgs _Args)
    {
        // CheckEvent on the table decides whether the event is for this table; other tables'
        // updates are ignored.
        if (!((Table)m_Bcc).CheckEvent(_Args))
        {
            return;
        }

        // Stored so that a dialog opened later gets these stats.
        m_StatInfo = _Args.Stat;

        if(m_TabloStat.IsNotNULL())
        {
            m_TabloStat.UpdateStat(_Args.Stat);
        }

        if(m_MinStat.IsNotNULL())
        {
            m_MinStat.UpdateStat(_Args.Stat);
        }
    }
}

/// <summary>
/// Window frame with the stat bar's own styles and zero padding around the content.
/// </summary>
public class UIStatBarFrame : UIWindowFrame
{
    /// <summary>
    /// Hides the base Create. The caller's content callback is wrapped so that a null callback
    /// yields an empty Rect as the content rect.
    /// </summary>
    public static new UIStatBarFrame Create(UINode _Group, string _ID, Rect _Rect, CreateContentMethod _CreateContent)
    {
        UIStatBarFrame ret = CreateObject<UIStatBarFrame>(_Group, _ID);
        ret.Create(_Rect, (_Frame, _FrameRect) =>
        {
            Rect ret_rect = new Rect();
            if (_CreateContent != null)
            {
                ret_rect = _CreateContent(_Frame, _FrameRect);
            }
            return ret_rect;
        }, null,new RectOffset(0, 0, 0, 0), UIRender.GetStyle("bcc_stat_frame"),
        UIRender.GetStyle("dialog_background_black"), UIStyle.none, UIRender.GetStyle("button_tile"));
        return ret;
    }
}


/// <summary>
/// Three-page carousel (bead plate, table bets, summary) that moves either by animated recentering
/// or by a synthetic drag.
/// </summary>
public class UIBccTablo : UINode
{
    public static UIBccTablo Create(UINode _Group, string _ID, Rect _Rect, BaccaratStatInfo _StatInfo, Bets _Bets)
    {
        UIBccTablo ret = CreateObject<UIBccTablo>(_Group, _ID);
        ret.Create(_Rect, _StatInfo, _Bets);
        return ret;
    }

    private UIDraggable m_Scroll = null;
    private UINode m_Bg = null;
    private UITabloTableBets m_BetsView = null;
    private UIBccTabloMinStat m_MinStat = null;
    private UIBccTabloStat m_TabloStat = null;
    /// <summary>
    /// Index into m_Nodes, not into the pages' x order; MoveTo wraps it into range.
    /// </summary>
    private int m_CurrentIndex = 0;
    private bool m_Manual = false;
    /// <summary>
    /// Set by Next and read by MoveTo to choose the direction of the synthetic drag.
    /// </summary>
    private bool m_LeftToRight = false;
    private bool m_Finished = true;
    private List<UINode> m_Nodes = new List<UINode>();

    private void Create(Rect _Rect, BaccaratStatInfo _StatInfo, Bets _Bets)
    {
        base.Create(_Rect);

        m_Scroll = UIDraggable.Create(this, "draggable", RectInLCS, new Vector2(1, 0), UIDraggable.DraggableBehavior.Auto);
        m_Scroll.Movable = UICircleList.Create(m_Scroll, "movable", m_Scroll.RectInLCS);

        // Post-incremented per page, so the pages sit at x = 0, width and 2 × width in creation
        // order.
        int curIndex = 0;
        
        m_MinStat = UIBccTabloMinStat.Create(m_Scroll.Movable, "bcc_tablo_min_stat", new Rect(RectInLCS.width * curIndex++, 0, RectInLCS.width, RectInLCS.height), _StatInfo);
        m_TabloStat = UIBccTabloStat.Create(m_Scroll.Movable, "bcc_tablo_stat", new Rect(RectInLCS.width * curIndex++, 0, RectInLCS.width, RectInLCS.height), _StatInfo,
                                            UIRender.GetStyle("bccstat_pwin_tablo"), UIRender.GetStyle("bccstat_bwin_tablo"), UIRender.GetStyle("bccstat_twin_tablo"),
                                            UIRender.GetStyle("bccstat_pwin_pp_tablo"), UIRender.GetStyle("bccstat_pwin_bp_tablo"), UIRender.GetStyle("bccstat_pwin_pp_bp_tablo"),
                                            UIRender.GetStyle("bccstat_bwin_pp_tablo"), UIRender.GetStyle("bccstat_bwin_bp_tablo"), UIRender.GetStyle("bccstat_bwin_pp_bp_tablo"),
                                            UIRender.GetStyle("bccstat_twin_pp_tablo"), UIRender.GetStyle("bccstat_twin_bp_tablo"), UIRender.GetStyle("bccstat_twin_pp_bp_tablo"), 10);
        m_BetsView = UITabloTableBets.Create(m_Scroll.Movable, "bcc_tablo_table_bets", new Rect(RectInLCS.width * curIndex++, 0, RectInLCS.width, RectInLCS.height), _Bets);

        // List order (bead plate, bets, summary) differs from x order (summary, bead plate, bets);
        // MoveTo, Next and Current all use list order.
        m_Nodes.Add(m_TabloStat);
        m_Nodes.Add(m_BetsView);
        m_Nodes.Add(m_MinStat);

        // Strip width is three page widths.
        m_Scroll.Movable.RectInLCS = new Rect(0, 0, RectInLCS.width * m_Nodes.Count, RectInLCS.height);
        m_Scroll.Movable.ApplyBoundChildRectToSelf();

        // Wraps the draggable in a horizontal scroll view; the local reference is not kept.
        UIScrollView _Scroll = UIScrollView.Create(this, "scroll_view", RectInLCS, m_Scroll, UIScrollView.Oreintation.Horizontal);

        m_Finished = true;

        m_Scroll.OnFinish += OnScrollFinished;
        m_Scroll.OnBegin += OnScrollBegin;

        // Starts on m_Nodes[0], the bead-plate page, without animation.
        m_Scroll.Recenter(m_Nodes[0], true);
    }

    public bool Moving
    {
        get { return !m_Finished; }
    }

    /// <summary>
    /// Unhooks the scroll callbacks only if the draggable still exists.
    /// </summary>
    protected override void OnDestroy()
    {
        base.OnDestroy();
        if(m_Scroll.IsNotNULL())
        {
            m_Scroll.OnFinish -= OnScrollFinished;
            m_Scroll.OnBegin -= OnScrollBegin;
        }
    }

    void OnScrollBegin(bool _Instant)
    {
        m_Finished = false;
    }

    void OnScrollFinished(bool _Instant)
    {
        m_Finished = true;
    }

    /// <summary>
    /// Wraps out-of-range indexes (−1 becomes Count − 1 = 2, 3 becomes 0) and stores the index and
    /// mode. An instant move snaps first, and one of the branches below still runs afterwards. A
    /// manual move uses a stiffer spring (8) and a synthetic drag; an automatic move uses spring 2
    /// and an animated recenter.
    /// </summary>
    private void MoveTo(int _Index, bool _Instant, bool _Manual)
    {
        if (_Index < 0)
        {
            _Index = m_Nodes.Count - 1;
        }

        if (_Index > m_Nodes.Count - 1)
        {
            _Index = 0;
        }

        m_CurrentIndex = _Index;
        m_Manual = _Manual;

        if (_Instant)
        {
            m_Scroll.Recenter(m_Nodes[m_CurrentIndex], _Instant);
        }

        if (m_Manual)
        {
            m_Scroll.RecenterSpringForce = 8f;
            // Left-to-right produces a −50 drag and right-to-left a +50 drag; the draggable then
            // settles with the stiffer spring.
            ProcessMove(m_LeftToRight ? -50 : 50);
        }
        else
        {
            m_Scroll.RecenterSpringForce = 2f;
            m_Scroll.Recenter(m_Nodes[m_CurrentIndex], false);
        }
    }

    /// <summary>
    /// Sends a mouse touch-down, touch-move and touch-up through the draggable's event path, as if
    /// the user had swiped by _Delta. The start x is |Δ| + 10 + Δ: for Δ = 50 it starts at 110 and
    /// ends at 160; for Δ = −50 it starts at 10 and ends at −40.
    /// </summary>
    private void ProcessMove(float _Delta)
    {
        Vector2 pos_down = new Vector2(Mathf.Abs(_Delta) + 10 + _Delta, 10);
        Vector2 delta = new Vector2(_Delta, 0);
        m_Scroll.OnProcessEvent(new UIEvent() { Type = UIEventType.TouchDown, Position = pos_down, Delta = delta, SourceType = UIEventSource.Mouse });
        m_Scroll.OnProcessEvent(new UIEvent() { Type = UIEventType.TouchMove, Position = pos_down + delta, Delta = delta, SourceType = UIEventSource.Mouse });
        m_Scroll.OnProcessEvent(new UIEvent() { Type = UIEventType.TouchUp, Position = pos_down + delta, Delta = delta, SourceType = UIEventSource.Mouse });
    }

    /// <summary>
    /// Steps the index one page in the chosen direction and hands off to MoveTo, which wraps it.
    /// </summary>
    public void Next(bool _LeftToRight, bool _Instant, bool _Manual)
    {
        m_Manual = _Manual;
        m_LeftToRight = _LeftToRight;

        // If a scroll is still animating, snaps to the current page first so the new move starts
        // from a settled position.
        if(Moving)
        {
            m_Scroll.Recenter(m_Nodes[m_CurrentIndex], true);
        }

        if (_LeftToRight)
        {
            m_CurrentIndex++;
        }
        else
        {
            m_CurrentIndex--;
        }

        MoveTo(m_CurrentIndex, _Instant, _Manual);
    }

    /// <summary>
    /// Re-shows the current page instantly with the automatic (non-manual) spring.
    /// </summary>
    public void Show()
    {
        MoveTo(m_CurrentIndex, true, false);
    }

    /// <summary>
    /// The index stays in range because MoveTo wraps it after each change.
    /// </summary>
    public UINode Current()
    {
        return m_Nodes[m_CurrentIndex];
    }

    /// <summary>
    /// Only the two stat pages are refreshed; the bets page is built once from Bets.
    /// </summary>
    public void UpdateStat(BaccaratStatInfo _Stat)
    {
        if(m_TabloStat.IsNotNULL())
        {
            m_TabloStat.UpdateStat(_Stat);
        }

        if(m_MinStat.IsNotNULL())
        {
            m_MinStat.UpdateStat(_Stat);
        }
    }
}

/// <summary>
/// Panel showing the games-count line over a background.
/// </summary>
public class UIBccTabloGamesCount : UINode
{
    public static UIBccTabloGamesCount Create(UINode _Group, string _ID, Rect _Rect, int _GamesCount)
    {
        UIBccTabloGamesCount ret = CreateObject<UIBccTabloGamesCount>(_Group, _ID);
        ret.Create(_Rect, _GamesCount);
        return ret;
    }

    private int m_GamesCount = 0;
    private UIText m_GamesCountText = null;

    public void Create(Rect _Rect, int _GamesCount)
    {
        base.Create(_Rect);
        m_GamesCount = _GamesCount;

        UIImage.Create(this, "bg", _Rect, UIRender.GetStyle("dialog_background_black"), false);
        // Text is inset 10 units on every side of the panel rect.
        m_GamesCountText = UIText.Create(this, "games_count", new RectOffset(10, 10, 10, 10).Remove(Rect), string.Empty, UIRender.GetStyle("bcc_stat_tablo_game_number"), false); 
        SetGamesCount(m_GamesCount);
    }

    /// <summary>
    /// The count is wrapped in a font-color tag, and the localized BACCARAT_GAME_NUMBER format
    /// receives the color string as {0} and the tagged count as {1}. Nothing is shown if the text
    /// node is gone.
    /// </summary>
    public void SetGamesCount(int _GamesCount)
    {
        m_GamesCount = _GamesCount;
        if (m_GamesCountText.IsNotNULL())
        {
            string white_color = "#808080FF";
            string blue_color = "#2EE0F0FF";

            string count = Utility.StringFormat("<font color={0}>{1}</font>", blue_color, m_GamesCount);
            m_GamesCountText.Text = Utility.StringFormat(Language.Get("BACCARAT_GAME_NUMBER"), white_color, count);
        }
    }
}

/// <summary>
/// Panel with a background and an inset logo.
/// </summary>
public class UIBccTabloLogo : UINode
{
    public static UIBccTabloLogo Create(UINode _Group, string _ID, Rect _Rect)
    {
        UIBccTabloLogo ret = CreateObject<UIBccTabloLogo>(_Group, _ID);
        ret.Create(_Rect);
        return ret;
    }

    public override void Create(Rect _Rect)
    {
        base.Create(_Rect);

        UIImage.Create(this, "bg", _Rect, UIRender.GetStyle("dialog_background_black"), false);
        // Logo inset 20 on each side, e.g. a 200 × 100 panel gives a 160 × 60 logo at (20, 20).
        UIImage.Create(this, "logo", new Rect(20, 20, _Rect.width - 40, _Rect.height - 40), UIRender.GetStyle("baccarat_logo"), false);
    }
}

/// <summary>
/// Summary page with five rows: player, banker and tie wins, a divider, then player-pair and
/// banker-pair wins.
/// </summary>
public class UIBccTabloMinStat : UINode
{
    public static UIBccTabloMinStat Create(UINode _Group, string _ID, Rect _Rect, BaccaratStatInfo _Stat)
    {
        UIBccTabloMinStat ret = CreateObject<UIBccTabloMinStat>(_Group, _ID);
        ret.Create(_Rect, _Stat);
        return ret;
    }

    private BaccaratStatInfo m_Stat = null;
    /// <summary>
    /// Score labels in creation order (player, banker, tie, player pair, banker pair); UpdateStat
    /// relies on this order.
    /// </summary>
    private List<UIText> m_Scores = new List<UIText>();

    private void Create(Rect _Rect, BaccaratStatInfo _Stat)
    {
        base.Create(_Rect);
        m_Stat = _Stat;

        // Five rows share the height minus 20 of padding, minus 5 per row for gaps, e.g. height
        // 120 gives (100 / 5) − 5 = 15.
        float row_height = (_Rect.height - 20) / 5f - 5f;
        Rect row_rect = new Rect(10, 10, Rect.width - 20, row_height);

        UINode node = UINode.Create(this, "group", new Rect(0, 0, Rect.width, Rect.height));
        node.OptimizeStrategy = UIOptimizeStrategy.Parallel;

        // One font size that fits all five labels in a row rect is applied to every row, so the
        // labels match in size.
        UIStyle min_font_style = UIRender.GetStyle("bcc_stat_tablo_player").GetFitStyle(new string[] {  Language.Get("BACCARAT_DIALOG_STAT_PLAYER"),
                                                                                                        Language.Get("BACCARAT_DIALOG_STAT_BANKER"), 
                                                                                                        Language.Get("BACCARAT_DIALOG_STAT_TIE"),
                                                                                                        Language.Get("BACCARAT_DIALOG_STAT_TABLO_PP"),
                                                                                                        Language.Get("BACCARAT_DIALOG_STAT_TABLO_BP")}, row_rect.width, row_rect.height);
        CreateRow(node, row_rect, UIRender.GetStyle("bccstat_pwin_tablo"), UIRender.GetStyle("bcc_stat_tablo_player"), min_font_style.FontSize,
                  Language.Get("BACCARAT_DIALOG_STAT_PLAYER"), m_Stat.PlayerWon.ToString());
       
        // Each row sits 5 below the previous one; with 15-high rows starting at 10, the rows are
        // at y 10, 30 and 50.
        Rect row_rect_b = new Rect(10, row_rect.y + row_rect.height + 5f, Rect.width - 20, row_height);
        CreateRow(node, row_rect_b, UIRender.GetStyle("bccstat_bwin_tablo"), UIRender.GetStyle("bcc_stat_tablo_banker"), min_font_style.FontSize,
                 Language.Get("BACCARAT_DIALOG_STAT_BANKER"), m_Stat.BankerWon.ToString());

        Rect row_rect_t = new Rect(10, row_rect_b.y + row_rect_b.height + 5f, Rect.width - 20, row_height);
        CreateRow(node, row_rect_t, UIRender.GetStyle("bccstat_twin_tablo"), UIRender.GetStyle("bcc_stat_tablo_tie"), min_font_style.FontSize,
                  Language.Get("BACCARAT_DIALOG_STAT_TIE"), m_Stat.TieWon.ToString());

        // A 2-high divider below the tie row, at y 70 in the 120-high example; the pair rows
        // follow 4 below it at 76 and 96.
        Rect line_rect = new Rect(0, row_rect_t.y + row_rect_t.height + 5, _Rect.width, 2);
        CreateLine(line_rect);

        Rect row_rect_pp = new Rect(10, line_rect.y + line_rect.height + 4f, Rect.width - 20, row_height);
        CreateRow(node, row_rect_pp, UIRender.GetStyle("bccstat_pwin_pp_tablo"), UIRender.GetStyle("bcc_stat_tablo_player"), min_font_style.FontSize,
                  Language.Get("BACCARAT_DIALOG_STAT_TABLO_PP"), m_Stat.PlayerPairWon.ToString());
        
        Rect row_rect_bp = new Rect(10, row_rect_pp.y + row_rect_pp.height + 5f, Rect.width - 20, row_height);
        CreateRow(node, row_rect_bp, UIRender.GetStyle("bccstat_bwin_bp_tablo"), UIRender.GetStyle("bcc_stat_tablo_banker"), min_font_style.FontSize,
                 Language.Get("BACCARAT_DIALOG_STAT_TABLO_BP"), m_Stat.BankerPairWon.ToString());
    }

    /// <summary>
    /// Lays out one row as icon, label, then score. For a 180-wide row with a 16-wide icon and a
    /// score measuring 10 (score_width 15), the label is 180 − 26 − 15 − 20 = 119 wide and the
    /// score starts at x 165.
    /// </summary>
    private void CreateRow(UINode _Group,Rect _Rect, UIStyle _Icon, UIStyle _TextStyle, int _FontSize, string _Text, string _Score)
    {
        // A new style is built from the row's text style with the shared fitted font size.
        _TextStyle = new UIStyle(_TextStyle) { FontSize = _FontSize };

        float width = 10;
        UIStyle score_style = UIRender.GetStyle("bcc_stat_tablo_score");
        // Centers the icon vertically within the row.
        float icon_y = (_Rect.height - _Icon.SpriteSize.height) * 0.5f;
        float score_width = score_style.CalcWidth(_Score) + 5;
        Rect icon_rect = new Rect(_Rect.x, icon_y + _Rect.y, _Icon.SpriteSize.width, _Icon.SpriteSize.height);
        width += icon_rect.width;
        UIImage.Create(_Group, "icon", icon_rect, _Icon, false);

        Rect text_rect = new Rect(icon_rect.x + icon_rect.width + 5, _Rect.y, _Rect.width - width - score_width - 20, _Rect.height);
        
        UIText.Create(_Group, "text", text_rect, _Text, _TextStyle, false);

        // Measured from the row's width, not from x + width, so the score ends at the row width.
        Rect score_rect = new Rect(_Rect.width - score_width, _Rect.y, score_width, _Rect.height);
        UIText score = UIText.Create(_Group, "score", score_rect, _Score, score_style, false);
        m_Scores.Add(score);
    }

    private void CreateLine(Rect _Rect)
    {
        UIImage.Create(this, "upline", _Rect, UIRender.GetStyle("bcc_line"), false);
    }

    /// <summary>
    /// Index i maps to the field in the order the rows were created; labels beyond five are left
    /// unchanged.
    /// </summary>
    public void UpdateStat(BaccaratStatInfo _StatInfo)
    {
        m_Stat = _StatInfo;

        for (int i = 0; i < m_Scores.Count; i++)
        {
            switch(i)
            {
                case 0:
                    m_Scores[i].Text = _StatInfo.PlayerWon.ToString();
                    break;
                case 1:
                    m_Scores[i].Text = _StatInfo.BankerWon.ToString();
                    break;
                case 2:
                    m_Scores[i].Text = _StatInfo.TieWon.ToString();
                    break;
                case 3:
                    m_Scores[i].Text = _StatInfo.PlayerPairWon.ToString();
                    break;
                case 4:
                    m_Scores[i].Text = _StatInfo.BankerPairWon.ToString();
                    break;
            }
        }
    }
}

/// <summary>
/// Bead-plate page: a games-count header, a divider, and a UIBccStat grid fed from BeadPlate.
/// </summary>
public class UIBccTabloStat : UINode
{
    private BaccaratStatInfo m_StatInfo = null;

    public static UIBccTabloStat Create(UINode _Group, string _ID, Rect _Rect, BaccaratStatInfo _StatInfo, UIStyle _PWin, UIStyle _BWin, UIStyle _TWin,
                                        UIStyle _PWinPP, UIStyle _PWinBP, UIStyle _PWinPPBP,
                                        UIStyle _BWinPP, UIStyle _BWinBP, UIStyle _BWinPPBP,
                                        UIStyle _TWinPP, UIStyle _TWinBP, UIStyle _TWinPPBP, int _ShowColumnsCount)
    {
        UIBccTabloStat ret = CreateObject<UIBccTabloStat>(_Group, _ID);
        ret.Create(_Rect, _StatInfo, _PWin, _BWin, _TWin, _PWinPP, _PWinBP, _PWinPPBP, _BWinPP, _BWinBP,
                    _BWinPPBP, _TWinPP, _TWinBP, _TWinPPBP, _ShowColumnsCount);
        return ret;
    }

    private UIBccStat m_Stat = null;
    private UIText m_GamesCountText = null;

    private void Create(Rect _Rect, BaccaratStatInfo _StatInfo, UIStyle _PWin, UIStyle _BWin, UIStyle _TWin,
                        UIStyle _PWinPP, UIStyle _PWinBP, UIStyle _PWinPPBP,
                        UIStyle _BWinPP, UIStyle _BWinBP, UIStyle _BWinPPBP,
                        UIStyle _TWinPP, UIStyle _TWinBP, UIStyle _TWinPPBP, int _ShowColumnsCount)
    {
        base.Create(_Rect);

        m_StatInfo = _StatInfo;

        UIStyle header_font_style = UIRender.GetStyle("bcc_stat_tablo_header_center");
        Rect header_rect = new Rect(0, 6, Rect.width, 18);

        m_GamesCountText = UIText.Create(this, "games_count", header_rect, string.Empty, header_font_style, false);
      
        // Grid height is the rect height less the header's 18 and 6 of offset, e.g. 100 − 24 = 76.
        float height = UnityEngine.Mathf.Min(_Rect.height, _Rect.height - header_rect.height - header_rect.y);
        
        Rect line_rect = new Rect(header_rect.x, header_rect.y + header_rect.height + 5,  header_rect.width, 2);
        CreateLine(line_rect);
        // The grid node starts directly below the divider (y 6 + 18 + 5 + 2 = 31), inset 10 on
        // each side.
        UINode node = UINode.Create(this, "node", new Rect(10, line_rect.height + line_rect.y, Rect.width - 20, height));
        // Draws the BeadPlate data as the BeadPlate stat type, with no background style and
        // _ShowColumnsCount columns (12 in the stat bar, 10 in the tablo).
        m_Stat = UIBccStat.Create(node, "bcc_stat", node.RectInLCS, m_StatInfo.BeadPlate, BaccaratStatInfo.StatType.BeadPlate, 
                                    UIStyle.none, _PWin, _BWin, _TWin, _PWinPP, _PWinBP, _PWinPPBP, _BWinPP, _BWinBP,
                                    _BWinPPBP, _TWinPP, _TWinBP, _TWinPPBP, _ShowColumnsCount);

        SetGamesCount();
    }

    /// <summary>
    /// Replaces the stats, redraws the grid from the new BeadPlate, then refreshes the header count
    /// from the new info.
    /// </summary>
    public void UpdateStat(BaccaratStatInfo _Info)
    {
        m_StatInfo = _Info;

        m_Stat.UpdateStat(_Info.BeadPlate);

        SetGamesCount();
    }

    /// <summary>
    /// Same two-color format as UIBccTabloGamesCount, taking the count from m_StatInfo.GamesCount.
    /// </summary>
    private void SetGamesCount()
    {
        if (m_GamesCountText.IsNotNULL())
        {
            string white_color = "#808080FF";
            string blue_color = "#2EE0F0FF";
            
            string count = Utility.StringFormat("<font color={0}>{1}</font>", blue_color, m_StatInfo.GamesCount);
            m_GamesCountText.Text = Utility.StringFormat(Language.Get("BACCARAT_GAME_NUMBER"), white_color, count);
        }
    }

    private void CreateLine(Rect _Rect)
    {
        UIImage.Create(this, "upline", _Rect, UIRender.GetStyle("bcc_line"), false);
    }
}

/// <summary>
/// Page showing the table's minimum and maximum bets under a header and a divider.
/// </summary>
public class UITabloTableBets : UINode
{
    public static UITabloTableBets Create(UINode _Group, string _ID, Rect _Rect, Bets _Bets)
    {
        UITabloTableBets ret = CreateObject<UITabloTableBets>(_Group, _ID);
        ret.Create(_Rect, _Bets);
        return ret;
    }

    private Bets m_Bets = null;

    private void Create(Rect _Rect, Bets _Bets)
    {
        base.Create(_Rect);

        m_Bets = _Bets;

        // Header gets 30% of the height and each bet row 30% of the rest, e.g. height 100 gives 30
        // and 21. The header sits at y 15 (20 high), the divider at 40, and the rows at 47 and 68.
        float height_1 = Rect.height * 0.3f;
        float height_2 = Rect.height - height_1;
        float height_3 = height_2 * 0.3f;

        UIStyle font_style_1 = UIRender.GetStyle("bcc_stat_tablo_header_bottom");
        UIStyle font_style_2 = UIRender.GetStyle("bcc_stat_tablo_header_top");

        Rect rect_1 = new Rect(10, 15, Rect.width - 20, height_1 - 10);
        // The divider is inset 65 on each side.
        Rect line_rect = new Rect(65, rect_1.y + rect_1.height + 5, Rect.width - 130, 2);

        Rect row_rect_1 = new Rect(15, line_rect.y + line_rect.height + 5, Rect.width - 30, height_3);

        // Both limits are turned into display currency strings, then wrapped in a font-color tag.
        string min_bets = Utility.ToDisplayCurrencyString(m_Bets.Min, true, false, true, true);
        string gray_color = "#808080FF";
        string blue_color = "#2EE0F0FF";
        string min_bets_text = Utility.StringFormat("<font color={0}>{1}</font>", blue_color, min_bets);

        Rect row_rect_2 = new Rect(15, row_rect_1.y + row_rect_1.height, Rect.width - 30, height_3);

        string max_bets = Utility.ToDisplayCurrencyString(m_Bets.Max, true, false, true, true);
        string max_bets_text = Utility.StringFormat("<font color={0}>{1}</font>", blue_color, max_bets);

        UIText.Create(this, "table_bets_text", rect_1, Language.Get("BACCARAT_STAT_TABLE_BETS"), font_style_1, false);
        CreateLine(line_rect);

        // The localized min and max formats receive the color string as {0} and the tagged amount
        // as {1}.
        UIText.Create(this, "min", row_rect_1, Utility.StringFormat(Language.Get("BACCARAT_STAT_MIN_BETS"), gray_color, min_bets_text), font_style_2, false);
        UIText.Create(this, "max", row_rect_2, Utility.StringFormat(Language.Get("BACCARAT_STAT_MAX_BETS"), gray_color, max_bets_text), font_style_2, false);
    }

    private void CreateLine(Rect _Rect)
    {
        UIImage.Create(this, "upline", _Rect, UIRender.GetStyle("bcc_line"), false);
    }
}
