/*
 * Builds the tournament rating dialog: a window with a title, two toggles that switch between a
 * players list and a desks list, a prize-pool block, a parameter block with players, desks,
 * average balance and a duration timer, and a clipped table area. Create lays out the frames with
 * loaders in them, then either uses the given MTTRatingInfo or asks the server for it, with
 * CreateContent as the reply handler. CreateContent replaces the loaders with the header blocks
 * and builds the selected list. Each list is built on first selection and afterwards only shown or
 * hidden, and toggle text colors follow button state and the VIP suffix.
 */
using System;
using UnityEngine;

public class UIMTTTournamentRating : UINode
{
    const float        TOGGLE_WIDTH           = 176f;
    const float        TOGGLE_HEIGHT          = 42;
    const float        SPACE_BETWEEN_RECTS    = 18;
    const float        HORIZONTAL_PADDING     = 36;
    const float        BOTTOM_PADDING         = 20;

    const float        POT_RECT_POS_Y         = 58f;
    /// <summary>
    /// The pot block takes this share of the width inside the horizontal padding; the params block
    /// takes the rest.
    /// </summary>
    const float        POT_RECT_WIDTH_PERCENT = 0.3f;
    const float        POT_RECT_HEIGHT        = 110f;

    const float        TOOGLE_POS_Y           = 12f;
    const float        TITLE_POS_Y            = 16f;
    const float        TITLE_HEIGHT           = 40f;

    const float        NOT_FRAME_EXTRA_PADDING= 3f;

    // Right Bar
    const float        PARAM_NAME_HEIGHT      = 32f;
    const float        TIMER_WIDTH            = 180f;
    const float        PARAMS_PADDING         = 20f;

    MTTRatingInfo      m_TournamentInfo;
    /// <summary>
    /// True while the players list is selected; Create sets it to true before any content exists.
    /// </summary>
    bool               m_PlayersActive;
    UIStyle            m_ParamStyle;
    UIStyle            m_ParamNameStyle;
    UIButton           m_TogglePlayers;
    UIButton           m_ToggleDesks;
    UINode             m_PotNode;
    UINode             m_ParamsNode;
    UINode             m_TableNode;


    /// <summary>
    /// Built lazily in UpdateRatingToogle the first time its toggle is selected after info arrives,
    /// then reused and only toggled active.
    /// </summary>
    UINode             m_ContentPlayers;
    UINode             m_ContentDesks;


    public static UIMTTTournamentRating Create( UINode _Group, string _ID, Rect _Rect, Action _Close, MTTRatingInfo _TournamentInfo = null)
    {
        var node = UITools.CreateObject<UIMTTTournamentRating>(_Group,_ID);
        node.Create(_Rect, _Close, _TournamentInfo);
        return node;
    }


    /// <summary>
    /// The active text color depends on whether the node has the VIP suffix; inactive text is
    /// opaque white.
    /// </summary>
    Color32            ToggleColorActive      => this.HasVipSuffix() ? new Color32(217, 33, 33, 255) : new Color32(51, 189, 253, 255);
    Color32            ToggleColorInactive    => new Color32(255, 255, 255, 255);

    /// <summary>
    /// The desks toggle is right-aligned inside padding plus NOT_FRAME_EXTRA_PADDING, the players
    /// toggle sits immediately to its left, and the title runs from x 39 to 45 short of the players
    /// toggle.
    /// </summary>
    Rect               ToggleDesksRect        => new Rect(RectInLCS.xMax - TOGGLE_WIDTH - HORIZONTAL_PADDING - NOT_FRAME_EXTRA_PADDING, TOOGLE_POS_Y, TOGGLE_WIDTH, TOGGLE_HEIGHT);
    Rect               ToggleOverallRect      => new Rect(ToggleDesksRect.xMin - TOGGLE_WIDTH, TOOGLE_POS_Y, TOGGLE_WIDTH, TOGGLE_HEIGHT);
    Rect               TitleRect              => new Rect(39f, TITLE_POS_Y, ToggleOverallRect.xMin - 45f, TITLE_HEIGHT);
    /// <summary>
    /// Example with a 1000-wide local rect starting at 0: inner width 928, pot block 278.4 wide at
    /// x 36; the params block starts 18 later at 332.4 and is 631.6 wide.
    /// </summary>
    Rect               TournamentPotRect      => new Rect(HORIZONTAL_PADDING, POT_RECT_POS_Y, POT_RECT_WIDTH_PERCENT * (RectInLCS.width - (HORIZONTAL_PADDING * 2)), POT_RECT_HEIGHT);
    Rect               TournamentParamsRect   => new Rect(TournamentPotRect.xMax + SPACE_BETWEEN_RECTS, POT_RECT_POS_Y, RectInLCS.xMax - HORIZONTAL_PADDING - (TournamentPotRect.xMax + SPACE_BETWEEN_RECTS), POT_RECT_HEIGHT);
    /// <summary>
    /// The list area starts 18 below the pot and params blocks and ends 20 above the bottom edge.
    /// </summary>
    Rect               RatingContentRect      => new Rect(HORIZONTAL_PADDING, TournamentPotRect.yMax + SPACE_BETWEEN_RECTS, RectInLCS.width - (HORIZONTAL_PADDING * 2), RectInLCS.yMax - BOTTOM_PADDING - (TournamentPotRect.yMax + SPACE_BETWEEN_RECTS));

    /// <summary>
    /// Each value text is empty while no tournament info is set.
    /// </summary>
    string             TournamentPotText      => m_TournamentInfo == null ? string.Empty : Utility.ToDisplayCurrencyString(m_TournamentInfo.PrizePool, false, false, true, true, false);
    string             PlayersCountText       => m_TournamentInfo == null ? string.Empty : Language.Format("MTT_COUNT_OF_TOTAL", m_TournamentInfo.ActivePlayersCount, m_TournamentInfo.RegistredPlayersCount);
    string             DesksCountText         => m_TournamentInfo == null ? string.Empty : Language.Format("MTT_COUNT_OF_TOTAL", m_TournamentInfo.DesksCount,           m_TournamentInfo.DesksTotal);
    string             BalanceAverageText     => m_TournamentInfo == null ? string.Empty : Utility.ToDisplayCurrencyString(m_TournamentInfo.BalanceAverage, false, false, true, true, false);
    string             TournamentPotNameText  => Language.Get("MTT_PRIZE_POOL");
    string             PlayersCountNameText   => Language.Get("MTT_PLAYERS_LEFT");
    string             DesksCountNameText     => Language.Get("MTT_DESKS_LEFT");
    string             BalanceAverageNameText => Language.Get("MTT_BALANCE_AVERAGE");
    string             DurationNameText       => Language.Get("MTT_DURATION");

    public override void AttachAttribute(int _TypeID, UIAttribute _Attribute)
    {
        base.AttachAttribute(_TypeID, _Attribute);
        // ToggleColorActive depends on HasVipSuffix, so toggle colors are recomputed when a
        // force-suffix attribute is attached.
        if (_Attribute is UIAttributeForceSuffix)
        {
            UpdateTextColors();
        }
    }


    void Create(Rect _Rect, Action _Close, MTTRatingInfo _TournamentInfo)
    {
        Create(_Rect);

        // Window
        UIUtils.CreateDialogWindow(this, "window", RectInLCS);

        // Title
        UIText.Create(this, "title", TitleRect, Language.Get("TOURNAMENT_MTT_RATING_WINDOW_TITLE"), UIRender.GetStyle("tournaments_rating_window_title"));

        // Toggle
        m_TogglePlayers = UIButton.Create(this, "toggle_players", ToggleOverallRect, Language.Get("TOURNAMENT_MTT_COLUMN_PLAYERS"), 
            UIRender.GetStyle("tournaments_rating_toggle_left"), () => SwitchRatingToggle(true));
        m_ToggleDesks   = UIButton.Create(this, "toggle_desks", ToggleDesksRect, Language.Get("TOURNAMENT_MTT_RATING_TOGGLE_DESKS"), 
            UIRender.GetStyle("tournaments_rating_toggle_right"), () => SwitchRatingToggle(false));
        // Needs both buttons to exist. The list branch in UpdateRatingToogle is skipped here
        // because m_TournamentInfo is still null, so m_TableNode, not yet created, is not touched.
        SwitchRatingToggle(true);

        // Fames
        UIUtils.CreateInnerFrame(this, RatingContentRect, _ContentRect =>
        {
            // Parented to this node at the frame's content rect; a loader fills it until
            // CreateContent clears it, and clipping is enabled on the table node.
            m_TableNode = Create(this, "table", _ContentRect);
            UILoader.Create(m_TableNode, "loader", m_TableNode.RectInLCS, string.Empty);  
            m_TableNode.EnableAttribute(UIAttributeClipping.ID, true);

        });
        UIUtils.CreateInnerFrame(this, TournamentPotRect,    _ContentRect =>
        {
            m_PotNode = Create(this, "pot", _ContentRect);
            UILoader.Create(m_PotNode, "loader", m_PotNode.RectInLCS, string.Empty);
        });
        UIUtils.CreateInnerFrame(this, TournamentParamsRect, _ContentRect =>
        {
            m_ParamsNode = Create(this, "params", _ContentRect);
            UILoader.Create(m_ParamsNode, "loader", m_ParamsNode.RectInLCS, string.Empty);
        });

        // Close Button
        UIUtils.CreateDialogFrameButtonClose(this, RectInLCS, UIRender.GetStyle("dialog_button_close"), _Close);

        // With no info supplied, the active category info is requested; CreateContent runs with
        // the reply, and errors go to Print.LogError.
        if (_TournamentInfo == null)
        {
            GameClient.instance.Send(new Network.Packets.GetMTTActiveCategoryInfo(CreateContent, Print.LogError));
        }
        else
        {
            CreateContent(_TournamentInfo);
        }
    }


    void CreateContent(MTTRatingInfo _Info)
    {
        // Guards the reply path: by the time the server answers, this node may no longer exist.
        if (this.IsNULL())
        {
            return;
        }

        m_TournamentInfo = _Info;

        // Removes the loaders, and any content from an earlier call, from all three areas before
        // rebuilding.
        m_PotNode.RemoveAllNodes();
        m_ParamsNode.RemoveAllNodes();
        m_TableNode.RemoveAllNodes();

        CreateHeader();
        // Builds the currently selected list now that info is available.
        UpdateRatingToogle();
    }


    void CreateHeader()
    {
        // Must precede the blocks, which use the fitted m_ParamStyle and m_ParamNameStyle.
        LoadStyles();
        CreateParamBlock(m_PotNode,    "tournament_pot",   new Rect(0, 0, m_PotNode.RectInLCS.width, m_PotNode.RectInLCS.height),           TournamentPotText, TournamentPotNameText, UIRender.GetStyle("tournaments_rating_mtt_pot"));
        CreateParamBlock(m_ParamsNode, "players",         GetParamRect(0),                                                                 PlayersCountText,  PlayersCountNameText,  m_ParamStyle);
        CreateParamBlock(m_ParamsNode, "desks",           GetParamRect(1),                                                                 DesksCountText,    DesksCountNameText,    m_ParamStyle);
        CreateParamBlock(m_ParamsNode, "balance_average", GetParamRect(2),                                                                 BalanceAverageText,BalanceAverageNameText,m_ParamStyle);
        // Timer sits at the params node's right edge above the name row; its getter reads
        // m_TournamentInfo on each call, returning a zero TimeSpan when it is null.
        UITimer.Create(m_ParamsNode,   "timer",      new Rect(m_ParamsNode.RectInLCS.width - TIMER_WIDTH - PARAMS_PADDING, 0,  TIMER_WIDTH, m_ParamsNode.RectInLCS.height - PARAM_NAME_HEIGHT),  new UISize(25, 54), 
                () => m_TournamentInfo == null ? default(TimeSpan) : m_TournamentInfo.Duration, true);
        UIText.Create(m_ParamsNode,    "timer_name", new Rect(m_ParamsNode.RectInLCS.width - TIMER_WIDTH - PARAMS_PADDING, m_ParamsNode.RectInLCS.y + m_ParamsNode.RectInLCS.height - PARAM_NAME_HEIGHT, TIMER_WIDTH, PARAM_NAME_HEIGHT), DurationNameText, m_ParamNameStyle);
    }


    Rect GetParamRect(int _Index)
    {
        // Width left of the timer, minus padding on both sides, split into three equal slots.
        // Example: params width 631.6 gives w = 411.6, slots 137.2 wide, slot 2 at x 20 + 274.4 =
        // 294.4.
        float w = m_ParamsNode.RectInLCS.width - TIMER_WIDTH - (PARAMS_PADDING * 2);
        return new Rect(PARAMS_PADDING + (w * _Index / 3f), 0, w / 3, m_ParamsNode.RectInLCS.height);
    }


    void CreateParamBlock(UINode _Group, string _Name, Rect _Rect, string _Text, string _ParamNameText, UIStyle _Style)
    {
        UIText.Create(_Group, _Name,              new Rect(_Rect.x, _Rect.y, _Rect.width, _Rect.height - PARAM_NAME_HEIGHT),  _Text,          _Style);
        // Every block puts its value above a PARAM_NAME_HEIGHT name row at the bottom of its rect.
        UIText.Create(_Group, _Name + "_name", new Rect(_Rect.x, _Rect.y + _Rect.height - PARAM_NAME_HEIGHT, _Rect.width, PARAM_NAME_HEIGHT), _ParamNameText, m_ParamNameStyle);
    }


    void LoadStyles()
    {
        m_ParamStyle           = UIRender.GetStyle("tournaments_rating_mtt_rich_text");
        // Fitted so all three values fit one slot, less the style's horizontal padding, above the
        // name row.
        m_ParamStyle           = m_ParamStyle.GetFitStyle(new [] { PlayersCountText, DesksCountText, BalanceAverageText }, GetParamRect(0).width - m_ParamStyle.Padding.horizontal, m_ParamsNode.RectInLCS.height - PARAM_NAME_HEIGHT);
        m_ParamNameStyle       = UIRender.GetStyle("tournaments_rating_mtt_param_name");
        // The name style is fitted three times in a row, each call starting from the previous
        // result: to the slot width, then the pot width, then the timer width.
        m_ParamNameStyle       = m_ParamNameStyle.GetFitStyle(new[] {PlayersCountNameText, DesksCountNameText, BalanceAverageNameText }, GetParamRect(0).width - m_ParamNameStyle.Padding.horizontal, PARAM_NAME_HEIGHT);
        m_ParamNameStyle       = m_ParamNameStyle.GetFitStyle(TournamentPotNameText, m_PotNode.RectInLCS.width - m_ParamNameStyle.Padding.horizontal, PARAM_NAME_HEIGHT);
        m_ParamNameStyle       = m_ParamNameStyle.GetFitStyle(DurationNameText, TIMER_WIDTH - m_ParamNameStyle.Padding.horizontal, PARAM_NAME_HEIGHT);
    }


    void SwitchRatingToggle(bool _Players)
    {
        m_PlayersActive = _Players;
        UpdateRatingToogle();
    }


    void UpdateRatingToogle()
    {
        // The selected toggle is Active and ignores events, so clicking it again does nothing; the
        // other is Normal and clickable.
        m_TogglePlayers.State      = m_PlayersActive ? UIStyleStateType.Active   : UIStyleStateType.Normal;
        m_TogglePlayers.IgnoreEvents = m_PlayersActive;
        m_ToggleDesks.State           = m_PlayersActive ? UIStyleStateType.Normal : UIStyleStateType.Active;
        m_ToggleDesks.IgnoreEvents    = !m_PlayersActive;
        UpdateTextColors();

        if (m_TournamentInfo != null)
        {
            // The players list is created only when selected and not yet built; both lists are
            // created with the same node ID.
            if (m_PlayersActive && m_ContentPlayers.IsNULL())
            {
                m_ContentPlayers = UIMTTTournamentRatingListPlaces.Create(m_TableNode, "mtt_rating_table_players", m_TableNode.RectInLCS, m_TournamentInfo, false);
            }
            // Shows the players list only while it is selected; the desks branch below does the
            // reverse.
            if (m_ContentPlayers.IsNotNULL())
            {
                m_ContentPlayers.gameObject.SetActive(m_PlayersActive);
            }

            if (!m_PlayersActive && m_ContentDesks.IsNULL())
            {
                m_ContentDesks = UIMTTTournamentRatingListDesks.Create(m_TableNode, "mtt_rating_table_players", m_TableNode.RectInLCS, m_TournamentInfo);
            }
            if (m_ContentDesks.IsNotNULL())
            {
                m_ContentDesks.gameObject.SetActive(!m_PlayersActive);
            }
        }
    }


    void UpdateTextColors()
    {
        // The null checks let AttachAttribute call this before Create has built the buttons.
        if (m_TogglePlayers.IsNotNULL())
        {
            m_TogglePlayers.TextColor = m_TogglePlayers.State == UIStyleStateType.Active ? ToggleColorActive : ToggleColorInactive;
        }

        if (m_ToggleDesks.IsNotNULL())
        {
            m_ToggleDesks.TextColor = m_ToggleDesks.State == UIStyleStateType.Active ? ToggleColorActive : ToggleColorInactive;
        }
    }
}
