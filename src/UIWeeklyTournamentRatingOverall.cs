/*
 * Builds a two-column weekly tournament rating whose columns scroll in step. The tournament's
 * rating is loaded asynchronously, then grouped by rank into RankInfo records: a left scrolling
 * list of place rows and a right column of per-rank reward panels. Each rank gets a left span and
 * a shorter right span, and a ratio between the two is used to map one column's scroll offset onto
 * the other. On each scroll update the other column is repositioned, the right reward panels are
 * pinned, the sticky header text is switched to the rank at the top, and the player's own bar at
 * the bottom is shown or hidden.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;
using UnityEngine;

/// <summary>
/// Create(UINode, string, Rect, WeeklyTournamentInfo) is the entry point; everything else is built
/// once the rating arrives.
/// </summary>
public class UIWeeklyTournamentRatingOverall : UINode
{
    /// <summary>
    /// Caps a rank's right-column span at 1.2 viewport heights, so long ranks scroll more slowly on
    /// the right than on the left.
    /// </summary>
    private const float RIGHT_CONTENT_MAX_HEIGHT_COEFF     = 1.2f;

    private const float SEP_HEIGHT                          = 28f;
    private const float SEP_LABEL_PRETENDENTS_POS_X         = 105f;

    private const float MY_VIEW_HEIGHT                      = 68f;

    private const float LABEL_RIGHT_PLACES_HEIGHT           = 30f;
    private const float LABEL_PLACE_WIDTH                   = 110f;
    private const float LABEL_POINTS_WIDTH                  = 180f;

    /// <summary>
    /// Layout of one rank in both columns; positions are in content coordinates, with each rank
    /// starting where the previous one ended.
    /// </summary>
    private class RankInfo
    {
        /// <summary>
        /// Left span: start and end positions plus height; the height is at least the right content
        /// height, so a rank with few rows is padded.
        /// </summary>
        public float LeftPosStart;
        public float LeftPosEnd;
        public float LeftHeight;

        /// <summary>
        /// Right span; RightHeight is the left height clamped to RIGHT_CONTENT_MAX_HEIGHT_COEFF
        /// viewports.
        /// </summary>
        public float RightPosStart;
        public float RightPosEnd;
        public float RightHeight;

        /// <summary>
        /// Natural heights before padding: the summed left item heights and the reward panel
        /// height.
        /// </summary>
        public float LeftInnerHeight;
        public float RightInnerHeight;

        /// <summary>
        /// (RightHeight - viewport) / (LeftHeight - viewport), which converts left scroll inside
        /// this rank into right scroll; the inverse maps back.
        /// </summary>
        public float HeightDiffer;
        public float HeightDifferInverse;

        /// <summary>
        /// Reward panel that lives outside the right draggable and is placed by
        /// MoveRightInnerNodes.
        /// </summary>
        public UINode RightInnerNode;
        /// <summary>
        /// Number of places from the first to the last returned place of this rank, gaps included.
        /// </summary>
        public int    PretendentsNumber;

        /// <summary>
        /// Rows shown for this rank in the left list, in display order, including header, gap
        /// labels and padding.
        /// </summary>
        public List<LeftItem> LeftItems = new List<LeftItem>();
    }

    private WeeklyTournamentInfo    m_TnInfo;

    private bool                    m_TnIsActive;
    private int                     m_LeftBlockWidth;
    private int                     m_RightBlockWidth;

    /// <summary>
    /// One entry per tournament rank, in the same order and index as m_TnInfo.Ranks.
    /// </summary>
    private List<RankInfo>          m_Ranks                     = new List<RankInfo>();
    private UIObjectsList           m_LeftObjectList;
    private UIDraggable             m_Left;
    private UIDraggable             m_Right;
    /// <summary>
    /// Non-scrolling container for the reward panels, laid over the right draggable.
    /// </summary>
    private UINode                  m_RightInnerNodeParent;

    private UINode                  m_Header;
    private UIText                  m_HeaderDynamicText;
    /// <summary>
    /// Index of the rank whose count the sticky header shows; may hold -1 when the first rank sits
    /// below the header.
    /// </summary>
    private int                     m_HeaderRank;

    private UINode                  m_MyView;
    /// <summary>
    /// Scroll distance before the player bar may appear: the viewport height times the configured
    /// number of screens.
    /// </summary>
    private float                   m_MyViewOffset;
    /// <summary>
    /// Start and end of the player's own row in left content coordinates, set by CreateLeftItems or
    /// by CreateMyView.
    /// </summary>
    private float                   m_MyViewStartPos;
    private float                   m_MyViewEndPos;

    private UIImage                 m_Background;
    /// <summary>
    /// Per-rank tinted strips, kept so AttachAttribute can recolour them.
    /// </summary>
    private List<UIImage>           m_SeparatorBackgrounds      = new List<UIImage>();

    public static UIWeeklyTournamentRatingOverall Create(UINode _Group, string _ID, Rect _Rect, WeeklyTournamentInfo _Tournament)
    {
        var Overall = UITools.CreateObject<UIWeeklyTournamentRatingOverall>(_Group, _ID);
        Overall.Create(_Rect, _Tournament);
        return Overall;
    }

    /// <summary>
    /// Recomputed on each read, so the colour follows the current suffix state.
    /// </summary>
    private Color32 BackgroundColor => this.HasVipSuffix() ? new Color32(105, 1, 81, 255) : new Color32(133, 17, 17, 255);

    /// <summary>
    /// Sets up the background and a loader, then builds the layout only once the rating arrives.
    /// </summary>
    private void Create(Rect _Rect, WeeklyTournamentInfo _Tournament)
    {
        m_TnInfo       = _Tournament;
        m_TnIsActive   = m_TnInfo.IsActive;

        Create(_Rect);

        m_Background   = UIImage.Create(this, "background", this.RectInLCS, UIRender.GetStyle("white_pattern"));
        m_Background.Color = BackgroundColor;
        UILoader loader = UILoader.Create(this, "loader", RectInLCS, string.Empty);

        // The callback may run after this node is gone, so it returns early when IsNULL reports
        // so.
        m_TnInfo.GetRatingAsync(false, top => {
            if (this.IsNULL())
                return;
            // Right column is a fixed 385 wide and the left takes the rest plus one pixel, which
            // overlaps the divider; e.g. width 1280 gives a left width of 896 with the divider at
            // 895.
            m_RightBlockWidth = 385;
            m_LeftBlockWidth = (int)(RectInLCS.width - m_RightBlockWidth) + 1;
            UIImage.Create(this, "separator_hor_static", new Rect(m_LeftBlockWidth - 1, 0f, 20f, RectInLCS.height), UIRender.GetStyle("tournaments_rating_separator_hor_long"));
            // Ranks must be built first because every later step reads m_Ranks. The reward panels
            // are made before the right list, which hooks OnUpdateRight to the code that moves
            // them.
            CreateRanksInfo(top);
            CreateLeftList();
            CreateRightInnerNodes();
            CreateRightList();
            CreateHeader();
            CreateMyView();
            if (loader.IsNotNULL())
                loader.Remove();
        }, true);
    }

    /// <summary>
    /// Fills m_Ranks from the tournament's ranks, chaining each rank's start to the previous rank's
    /// end in both columns.
    /// </summary>
    private void CreateRanksInfo(WeeklyTournamentPlace[] _Top)
    {
        for (int i = 0; i < m_TnInfo.Ranks.Length; ++i)
        {
            var rank = m_TnInfo.Ranks[i];
            // Picks this rank's places by PlaceNumber range, keeping the order of _Top.
            var places = _Top.Where(place => place.PlaceNumber >= rank.FirstPlace && place.PlaceNumber <= rank.LastPlace).ToArray();

            RankInfo info = new RankInfo();
            m_Ranks.Add(info);

            // Takes the first and last entries in that order; e.g. places 11, 12 and 20 give 10,
            // while no places give 0.
            info.PretendentsNumber = places.Length == 0 ? 0 : places[places.Length - 1].PlaceNumber - places[0].PlaceNumber + 1;

            // The first rank has no inline separator because the sticky header already covers it.
            bool showHeader;
            if (i == 0)
            {
                info.LeftPosStart  = 0;
                info.RightPosStart = 0;

                showHeader = false;
            }
            else
            {
                info.LeftPosStart  = m_Ranks[i - 1].LeftPosEnd;
                info.RightPosStart = m_Ranks[i - 1].RightPosEnd;

                showHeader = true;
            }

            // LeftItems is rebuilt here, replacing the empty list the RankInfo started with.
            info.LeftItems         = CreateLeftItems(places, rank, info.LeftPosStart, info.PretendentsNumber, showHeader);
            info.LeftInnerHeight   = info.LeftItems.Sum(x => x.Height);
            info.RightInnerHeight  = GetRightContentHeight(rank);

            // The left span is grown to fit the reward panel, and the right span is capped. E.g.
            // with a 600 viewport, left items of 2000 and a panel of 300 give 2000 left and 720
            // right.
            info.LeftHeight        = Mathf.Max(info.LeftInnerHeight, info.RightInnerHeight);
            info.RightHeight       = Mathf.Min(info.LeftHeight, RectInLCS.height * RIGHT_CONTENT_MAX_HEIGHT_COEFF);

            // Pads the left list with a blank row so it really occupies LeftHeight.
            float diff = info.LeftHeight - info.LeftInnerHeight;
            if (diff > 0)
            {
                info.LeftItems.Add(new LeftItemEmpty(diff));
            }

            info.LeftPosEnd        = info.LeftPosStart + info.LeftHeight;
            info.RightPosEnd       = info.RightPosStart + info.RightHeight;

            // With the example above, (720 - 600) / (2000 - 600) is about 0.0857, so 700 pixels of
            // left scroll move the right column about 60.
            info.HeightDiffer      = (info.RightHeight - RectInLCS.height) / (info.LeftHeight - RectInLCS.height);
            info.HeightDifferInverse = 1f / info.HeightDiffer;
        }
    }

    /// <summary>
    /// Left scrolled: the right column follows, then the pinned panels, header and player bar are
    /// refreshed.
    /// </summary>
    private void OnUpdateLeft(bool _Instant, bool _Scrolled)
    {
        UpdateRightOffset();
        MoveRightInnerNodes();

        UpdateHeader();
        MoveMyView();
    }

    /// <summary>
    /// Right scrolled: the left list follows; the remaining refreshes are the same as for a left
    /// scroll.
    /// </summary>
    private void OnUpdateRight(bool _Instant, bool _Scrolled)
    {
        UpdateLeftOffset();
        MoveRightInnerNodes();

        UpdateHeader();
        MoveMyView();
    }

    /// <summary>
    /// Mirror of UpdateRightOffset: derives the left offset from the right one using the first rank
    /// visible on the right.
    /// </summary>
    private void UpdateLeftOffset()
    {
        // Offsets are negative when scrolled down, so position + y is a position on screen.
        float y = m_Right.Movable.Offset.y;

        for (int i = 0; i < m_Ranks.Count; ++i)
        {
            var info = m_Ranks[i];
            // Skips ranks entirely above or below the viewport.
            if (info.RightPosStart + y >= RectInLCS.height || info.RightPosEnd + y <= 0)
                continue;
            float value;
            // Aligns the rank ends when the right end is on screen, mirrors the raw offset when
            // the first rank is pulled down, and otherwise scales the start position by the
            // inverse ratio.
            if (info.RightPosEnd + y < RectInLCS.height)
                value = info.RightPosEnd + y - info.LeftPosEnd;
            else if (i == 0 && info.RightPosStart + y > 0)
                value = y;
            else
                value = (info.RightPosStart + y) * info.HeightDifferInverse - info.LeftPosStart;
            // UpdateOffset takes a delta, hence the subtraction of the current offset.
            m_LeftObjectList.UpdateOffset(new Vector2(0, value) - m_Left.Movable.Offset, true);
            break;
        }
    }

    /// <summary>
    /// Derives the right offset from the left one using the first rank that overlaps the viewport.
    /// </summary>
    private void UpdateRightOffset()
    {
        float y = m_Left.Movable.Offset.y;

        for (int i = 0; i < m_Ranks.Count; ++i)
        {
            var info = m_Ranks[i];
            // Only the first rank overlapping the screen decides; the loop breaks after it.
            if (info.LeftPosStart + y >= RectInLCS.height || info.LeftPosEnd + y <= 0)
                continue;
            float value;
            // When the rank's left end is on screen, the right end is placed at the same screen
            // height. Otherwise its on-screen start is scaled by HeightDiffer: e.g. start 0, y
            // -700 and ratio 0.0857 give a right offset of -60.
            if (info.LeftPosEnd + y < RectInLCS.height)
                value = info.LeftPosEnd + y - info.RightPosEnd;
            else if (i == 0 && info.LeftPosStart + y > 0)
                value = y;
            else
                value = (info.LeftPosStart + y) * info.HeightDiffer - info.RightPosStart;
            // Passed as a delta from the current offset.
            m_Right.UpdateOffsetWithSpringTarget(new Vector2(0, value) - m_Right.Movable.Offset);
            break;
        }
    }

    /// <summary>
    /// Builds the player's own bar pinned to the bottom, hidden until MoveMyView shows it.
    /// </summary>
    private void CreateMyView()
    {
        var place = m_TnInfo.MyPlaceOverall;
        // With no own place but a non-empty rating, a place one past the last listed entry is
        // shown for the account.
        if (place == null && m_TnInfo.RatingOverall.Any())
        {
            int placeNumber = m_TnInfo.RatingOverall[m_TnInfo.RatingOverall.Length - 1].PlaceNumber;
            place = new WeeklyTournamentPlace
            {
                PlaceNumber = placeNumber + 1,
                Player = Account.instance.Info
            };
        }

        var rank = m_TnInfo.MyRankOverall;
        // No bar without a place, or without a rank when IsPrevious is set.
        if (place == null || (rank == null && m_TnInfo.IsPrevious))
            return;

        // Without a rank, the row is placed past the end of the list, so scrolling never reaches
        // it and the bar is not hidden by the end test.
        if (rank == null)
        {
            m_MyViewStartPos = m_Ranks[m_Ranks.Count - 1].LeftPosEnd + 1000;
            m_MyViewEndPos   = m_MyViewStartPos + 1000;
        }

        // If the row starts within the skipped screens it is reached by plain scrolling, so no bar
        // is made.
        m_MyViewOffset       = Rect.height * RemoteConfig.TournamentRatingOverallSkipScreens;
        if (m_MyViewOffset > m_MyViewStartPos)
            return;

        // Initial rect sits at the bottom edge; MoveMyView slides it through Offset.
        m_MyView = UINode.Create(this, "me", new Rect(0, Rect.height - MY_VIEW_HEIGHT, Rect.width, MY_VIEW_HEIGHT));
        UIImage.Create(m_MyView, "background", new Rect(0, - 12f, m_MyView.RectInLCS.width, m_MyView.RectInLCS.height + 12f), UIRender.GetStyle("tournaments_rating_myview_bg"));

        // Uses the same label widths as the list rows, plus the right block width as a fourth
        // column.
        UIWeeklyTournamentPlace.Create(m_MyView, "place_content", new Rect(0, 6f, m_LeftBlockWidth, 53f), place, rank,
            new float [] {
                LABEL_PLACE_WIDTH,
                m_LeftBlockWidth - LABEL_PLACE_WIDTH - LABEL_POINTS_WIDTH,
                LABEL_POINTS_WIDTH,
                m_RightBlockWidth
            });

        // Jumping needs a real row position, so the button exists only with a rank.
        if (rank != null)
        {
            UIButton.Create(m_MyView, "jump_button", new Rect(m_MyView.RectInLCS.width - 200f , (m_MyView.RectInLCS.height - 40f) / 2f, LABEL_POINTS_WIDTH, 40),
                Language.Get ("DAILY_QUESTS_DIALOG_BUTTON_JUMP").ToUpperInvariant (), UIRender.GetStyle ("tournaments_rating_transparent_button"),
                () => MoveLeftToPos(m_MyViewStartPos));
        }

        // Hidden until the first scroll update decides otherwise.
        m_MyView.gameObject.SetActive(false);
    }

    /// <summary>
    /// pos is the scrolled distance. The bar is hidden before the threshold and once the viewport
    /// bottom reaches the row's end, so the real row takes over.
    /// </summary>
    private void MoveMyView()
    {
        if (m_MyView.IsNULL())
            return;
        float pos = -m_Left.Movable.Offset.y;
        if (pos < m_MyViewOffset || pos + RectInLCS.height >= m_MyViewEndPos)
            m_MyView.gameObject.SetActive(false);
        else
        {
            m_MyView.gameObject.SetActive(true);
            // Slides up with the scroll past the threshold: 20 pixels past it, the bar is 20 up;
            // from 68 on, it is fully shown.
            m_MyView.Offset = new Vector2(0, Rect.height - Mathf.Min(pos - m_MyViewOffset, MY_VIEW_HEIGHT));
        }
    }

    /// <summary>
    /// Scrolls so that _Position lands just above the player bar at the bottom of the viewport;
    /// MoveBy receives the delta from the current offset.
    /// </summary>
    private void MoveLeftToPos(float _Position)
    {
        m_Left.MoveBy(new Vector2(0, - _Position + Rect.height - MY_VIEW_HEIGHT) - m_Left.Movable.Offset, false);
    }

    /// <summary>
    /// Active tournaments show the contender count; otherwise the winners title is used.
    /// </summary>
    private static string GetHeaderText(int _PretendentsNumber, bool _IsTournamentActive)
    {
        return Language.Format(_IsTournamentActive ? "TOURNAMENTS_WEEKLY_RATING_WINDOW_CATEGORY_TITLE" : "TOURNAMENTS_WEEKLY_RATING_WINDOW_CATEGORY_TITLE_WINNERS", _PretendentsNumber).ToUpperInvariant();
    }

    /// <summary>
    /// Sticky top bar with column titles and a rank count, updated by UpdateHeader.
    /// </summary>
    private void CreateHeader()
    {
        m_Header = UINode.Create(this, "header", new Rect(0f, 0f, RectInLCS.width, SEP_HEIGHT));

        UIImage.Create(m_Header, "background", new Rect(0, 0, m_Header.RectInLCS.width, m_Header.RectInLCS.height + 12), UIRender.GetStyle("tournaments_rating_separator_ver_full"));
        // LABEL_RIGHT_PLACES_HEIGHT is used here as a 30-pixel left inset into the right block.
        UIText.Create(m_Header, "rewards", new Rect(m_LeftBlockWidth + LABEL_RIGHT_PLACES_HEIGHT, 0, LABEL_POINTS_WIDTH, SEP_HEIGHT), Language.Get("TOURNAMENTS_WEEKLY_REWARD_LONG").ToUpperInvariant(), UIRender.GetStyle ("tournaments_rating_separator_text"));
        UIText.Create(m_Header, "weekly_points", new Rect(m_LeftBlockWidth - LABEL_POINTS_WIDTH, 0, LABEL_POINTS_WIDTH, SEP_HEIGHT), Language.Format("TOURNAMENTS_WEEKLY_POINTS_LONG2_TEXT", string.Empty).ToUpperInvariant(), UIRender.GetStyle ("tournaments_rating_separator_text"));

        // Starts on rank 0, matching the initial text below.
        m_HeaderRank = 0;
        m_HeaderDynamicText = UIText.Create(m_Header, "pretendents", new Rect(SEP_LABEL_PRETENDENTS_POS_X, 0, m_LeftBlockWidth - LABEL_POINTS_WIDTH - SEP_LABEL_PRETENDENTS_POS_X - LABEL_RIGHT_PLACES_HEIGHT, SEP_HEIGHT), GetHeaderText(m_Ranks[0].PretendentsNumber, m_TnIsActive), UIRender.GetStyle ("tournaments_rating_separator_text"));
    }

    /// <summary>
    /// Rewrites the text only when the rank changes; -1 is clamped so rank 0's count is shown.
    /// </summary>
    private void ChangeHeaderRank(int _Rank)
    {
        if (m_HeaderRank != _Rank)
        {
            m_HeaderRank = _Rank;
            m_HeaderDynamicText.Text = GetHeaderText(m_Ranks[Mathf.Max(0, _Rank)].PretendentsNumber, m_TnIsActive);
        }
    }

    /// <summary>
    /// Finds the rank under the sticky header from each rank's on-screen start.
    /// </summary>
    private void UpdateHeader()
    {
        float y = m_Left.Movable.Offset.y;

        for (int i = 0; i < m_Ranks.Count; ++i)
        {
            var info = m_Ranks[i];

            float pos = info.LeftPosStart + y;
            // A rank still below the header means the previous rank is at the top, giving -1 for
            // the first rank. A later rank whose start lies inside the 28-pixel header switches
            // early; the last rank wins once scrolled past. Ranks above the screen that are not
            // last fall through to the next one.
            if (pos >= SEP_HEIGHT)
            {
                ChangeHeaderRank(i - 1);
                break;
            }
            else if (i > 0 && pos > 0 && pos < SEP_HEIGHT || pos <= 0 && i == m_Ranks.Count - 1)
            {
                ChangeHeaderRank(i);
                break;
            }
        }
    }

    /// <summary>
    /// Right draggable holding one spacer per rank at its right span, with a separator on all but
    /// the first; its scroll is driven by the left list.
    /// </summary>
    private void CreateRightList()
    {
        m_Right = UIDraggable.Create(this, "right_draggable", new Rect(Rect.width - m_RightBlockWidth, 0, m_RightBlockWidth, Rect.height), new Vector2(0, 1), UIDraggable.DraggableBehavior.None);
        for (int i = 0; i < m_Ranks.Count; ++i)
        {
            UINode node = UINode.Create(m_Right.Movable, string.Format ("node_{0}", i), new Rect (0f, m_Ranks[i].RightPosStart, m_RightBlockWidth, m_Ranks[i].RightHeight));

            // Matches the left side, where rank 0 also has no inline header.
            bool     showHeader = i > 0;
            if (showHeader)
                UIImage.Create(node, "separator_ver", new Rect(0, 0, m_RightBlockWidth, SEP_HEIGHT), UIRender.GetStyle("tournaments_rating_separator_ver_right"));
        }

        m_Right.OnUpdate += OnUpdateRight;
        // Sizes the movable to its children so the scroll range equals the summed right heights.
        m_Right.Movable.ApplyBoundChildRectToSelf();
    }

    /// <summary>
    /// Builds the reward panels in a fixed parent beside the right draggable; MoveRightInnerNodes
    /// positions them on each update.
    /// </summary>
    private void CreateRightInnerNodes()
    {
        m_RightInnerNodeParent                  = UINode.Create(this, "right_inner_node_parent", new Rect(Rect.width - m_RightBlockWidth, 0, m_RightBlockWidth, Rect.height));
        m_RightInnerNodeParent.OptimizeStrategy = UIOptimizeStrategy.Parallel;
        
        for (int i = 0; i < m_Ranks.Count; ++i)
        {
            var rankInfo         = m_Ranks[i];
            rankInfo.RightInnerNode = CreateRightInnerContent(m_RightInnerNodeParent, i.ToString ("D"), new Rect(0, rankInfo.RightPosStart, m_RightBlockWidth, rankInfo.RightInnerHeight), m_TnInfo.Ranks[i]);
        }
    }

    /// <summary>
    /// Must match the layout in CreateRightInnerContent: 270 base, plus 30 for each reward beyond
    /// two, plus 30 when the place range breaks onto its own line. E.g. three rewards and LastPlace
    /// 150 give 50 + 220 + 30 + 30 = 330.
    /// </summary>
    private float GetRightContentHeight(WeeklyTournamentRank _Rank)
    {
        const float reward_header             = 220f;
        const float separator                 = 50f;

        int  rewardItemsCount = 0;
        if (_Rank.RewardCupId != 0)
            ++rewardItemsCount;
        if (_Rank.RewardChips != 0)
            ++rewardItemsCount;
        if (_Rank.RewardGold != 0)
            ++rewardItemsCount;
        if (!string.IsNullOrEmpty(_Rank.RewardProperty))
            ++rewardItemsCount;

        return separator + reward_header + Mathf.Max(0, (rewardItemsCount - 2) * LABEL_RIGHT_PLACES_HEIGHT) + (MakePlacesLineBreak(_Rank) ? LABEL_RIGHT_PLACES_HEIGHT : 0f);
    }

    /// <summary>
    /// Lays out one rank panel top to bottom: name, place range, reward title, then one line for
    /// each reward that is set.
    /// </summary>
    private UINode CreateRightInnerContent(UINode _Group, string _ID, Rect _Rect, WeeklyTournamentRank _Rank)
    {
        const float extraSpace   = 0f;

        UINode node = UINode.Create(_Group, Utility.StringFormat("rank_{0}", _ID), _Rect);
        node.OptimizeStrategy = UIOptimizeStrategy.Parallel;

        const float icon_size  = 218f;
        const float icon_right = 0f;
        const float icon_top   = 55f;

        // Tinted strip down the left edge below the first 50 pixels, with the separator art drawn
        // on top.
        UIImage background = UIImage.Create(node, "separator_hor_background", new Rect(0f, 50f, 20f, node.RectInLCS.height - 50f), UIRender.GetStyle ("white_pattern"));
        background.Color = BackgroundColor;
        // Kept so AttachAttribute can recolour it later.
        m_SeparatorBackgrounds.Add(background);
        UIImage.Create(background, "separator_hor", background.RectInLCS, UIRender.GetStyle("tournaments_rating_separator_hor"));
        
        UIWebImage.Create(node, "icon", new Rect(m_RightBlockWidth - (icon_size + icon_right), icon_top, icon_size, icon_size), _Rank.GetIcon ());

        // Width left for the text beside the 218-pixel icon.
        float x = m_RightBlockWidth - icon_size - LABEL_RIGHT_PLACES_HEIGHT;

        UIText.Create(node, "name", new Rect(LABEL_RIGHT_PLACES_HEIGHT, 61f - extraSpace, x, 40f), Language.Format ("TOURNAMENTS_WEEKLY_RANK_NUMBER_TEXT", Utility.ToRoman(_Rank.Number)).ToUpperInvariant (), UIRender.GetStyle("tournaments_rating_category_name"));

        // A single place shows one number; otherwise a range is formatted.
        string placeNumber = _Rank.FirstPlace == _Rank.LastPlace ? Utility.ToDisplayCurrencyString(_Rank.FirstPlace, false) : Language.Format("TOURNAMENTS_WEEKLY_PLACES_COUNT_RANGE", Utility.ToDisplayCurrencyString(_Rank.FirstPlace, false), Utility.ToDisplayCurrencyString(_Rank.LastPlace, false));

        // On a break the places line shows only the title and the number goes on the next line.
        bool makeBreak = MakePlacesLineBreak (_Rank);
        float currentY = 103f - extraSpace;
        // The format's slot receives closing and opening font tags, so the number appears in a
        // different colour from the title.
        UIText.Create(node, "places", new Rect(LABEL_RIGHT_PLACES_HEIGHT, currentY, x, LABEL_RIGHT_PLACES_HEIGHT), Utility.StringFormat("<font color=\"#FFFFFF80\">" + Language.Get ("TOURNAMENTS_WEEKLY_PLACES_COUNT_TITLE") + "</font>", makeBreak ? string.Empty : "</font><font color=\"#FFFFFFFF\">" + placeNumber + "</font><font color=\"#FFFFFFFF\">").ToUpperInvariant(), UIRender.GetStyle("tournaments_rating_category_places"));
        if (makeBreak)
        {
            currentY += LABEL_RIGHT_PLACES_HEIGHT;
            UIText.Create(node, "places", new Rect(LABEL_RIGHT_PLACES_HEIGHT, currentY, x, LABEL_RIGHT_PLACES_HEIGHT), placeNumber, UIRender.GetStyle("tournaments_rating_category_places"));
        }

        const float field_height = 30f;

        // Fixed gap before the reward title; the reward lines start 35 below it.
        currentY += LABEL_RIGHT_PLACES_HEIGHT + 17f;
        UIText.Create (node, "reward_title", new Rect (LABEL_RIGHT_PLACES_HEIGHT, currentY, x, field_height), Language.Get ("DAILY_QUESTS_DIALOG_REWARD").ToUpperInvariant (), UIRender.GetStyle("tournaments_rating_category_reward_title"));
        // Despite its name this holds the vertical position of the next reward line.
        float currentItemX = currentY + LABEL_RIGHT_PLACES_HEIGHT + 5f;

        if (_Rank.RewardCupId != 0)
        {
            CupInfo cupInfo = CupManager.instance.GetCupInfo(_Rank.RewardCupId);
            // An unknown cup id yields an empty label rather than skipping the line.
            string info = cupInfo != null ? cupInfo.Title : string.Empty;
            UILabel.Create(node, "reward_cup", new Rect(LABEL_RIGHT_PLACES_HEIGHT, currentItemX, 160f, LABEL_RIGHT_PLACES_HEIGHT), info.ToUpperInvariant (), UIRender.GetStyle("tournaments_rating_category_reward_cup"));
            currentItemX += LABEL_RIGHT_PLACES_HEIGHT;
        }
        if (_Rank.RewardChips != 0)
        {
            UILabel.Create(node, "reward_chips", new Rect(LABEL_RIGHT_PLACES_HEIGHT, currentItemX, 160f, LABEL_RIGHT_PLACES_HEIGHT), Language.Format ("NOTIFICATION_MESSAGE_CHIPS_COUNT", Utility.ToDisplayCurrencyString ((double) _Rank.RewardChips, false, false, true, true)).ToUpperInvariant (), UIRender.GetStyle("tournaments_rating_category_reward_chips"));
            currentItemX += LABEL_RIGHT_PLACES_HEIGHT;
        }
        if (_Rank.RewardGold != 0)
        {
            UILabel.Create(node, "reward_gold", new Rect(LABEL_RIGHT_PLACES_HEIGHT, currentItemX, 160f, LABEL_RIGHT_PLACES_HEIGHT), Language.Format ("SHOP_COINS_PRICE", _Rank.RewardGold).ToUpperInvariant (), UIRender.GetStyle("tournaments_rating_category_reward_gold"));
            currentItemX += LABEL_RIGHT_PLACES_HEIGHT;
        }

        if (!string.IsNullOrEmpty(_Rank.RewardProperty))
        {
            var reward             = ShopManager.instance.GetItemByTypeID(_Rank.RewardProperty);
            // The line is skipped when the shop item is not found, although GetRightContentHeight
            // still counted it.
            if (reward != null)
                UILabel.Create(node, "reward_gift", new Rect(LABEL_RIGHT_PLACES_HEIGHT, currentItemX, 200f, LABEL_RIGHT_PLACES_HEIGHT), reward.Name.ToUpperInvariant (), UIRender.GetStyle("tournaments_rating_category_reward_gift"));
        }

        return node;
    }

    /// <summary>
    /// Shows each reward panel only while its rank's right span is on screen and pins it to the top
    /// until the span's end pushes it up.
    /// </summary>
    private void MoveRightInnerNodes()
    {
        float y = m_Right.Movable.Offset.y;

        for (int i = 0; i < m_Ranks.Count; ++i)
        {
            var rank    = m_Ranks[i];
            var beg     = rank.RightPosStart + y;
            var end     = rank.RightPosEnd + y;
            bool hidden = beg >= RectInLCS.height || end <= 0;

            rank.RightInnerNode.gameObject.SetActive (!hidden);
            if (hidden)     
                continue;
            // E.g. a 300 panel on a span from -100 to 500 stays at 0; on a span from -400 to 200
            // it sits at -100.
            rank.RightInnerNode.Offset = new Vector2(0, beg >= 0 ? beg : Mathf.Min(0, end - rank.RightInnerHeight));
        }
    }

    /// <summary>
    /// Place numbers of three or more digits go on their own line.
    /// </summary>
    private bool MakePlacesLineBreak(WeeklyTournamentRank _Rank)
    {
        return _Rank.LastPlace > 99;
    }

    /// <summary>
    /// Virtualised left list: the query callback flattens all ranks' items in rank order, and the
    /// factory turns each item into a row.
    /// </summary>
    private void CreateLeftList()
    {
        m_LeftObjectList = UIObjectsList.Create(this, "left_draggable", new Rect(0f, 0f, m_LeftBlockWidth, RectInLCS.height),
            (_Query, _QueryID, _Reset, _Response) => {
                var items = new ArrayList();
                foreach (var rankInfo in m_Ranks)
                    items.AddRange(rankInfo.LeftItems);
                if (_Response != null)
                    _Response(items, _QueryID, _Reset);
            },
            (_Group, _ObjectStyle, _Item, _Index) => {
                // Rows are made at zero height; each item class sets its own height.
                var item = _Item as LeftItem;
                return item != null ? item.Create(_Group, new Rect(0f, 0f, m_LeftBlockWidth, 0f)) : null;
            },
            null, null, null, false, UIDraggable.DraggableBehavior.None, true);

        m_Left = m_LeftObjectList.Draggable;
        m_Left.Movable.OptimizeStrategy = UIOptimizeStrategy.Parallel;
        m_Left.OnUpdate += OnUpdateLeft;
        // Triggers the first query, which fills the list.
        m_LeftObjectList.SearchAgainUsingLastQuery(false);
    }

    /// <summary>
    /// Builds the left rows of one rank and records the player's row position when it is among
    /// them.
    /// </summary>
    private List<LeftItem> CreateLeftItems(WeeklyTournamentPlace[] _Places, WeeklyTournamentRank _Rank, float _RankStartPos, int _PretendentsNumber, bool _ShowHeader)
    {
        var items = new List<LeftItem>();
        // The header comes first, so its height is part of later row positions.
        if (_ShowHeader)
            items.Add(new LeftItemHeader(_PretendentsNumber, m_TnIsActive));

        // A rank with no places shows a single placeholder row.
        if (_Places.Length == 0)
        {
            items.Add(new LeftItemRankEmpty());
        }
        else
        {
            // Starting one before FirstPlace also labels a gap before the first shown place. E.g.
            // range 11 to 50 with places 13 and 20 gives a 2-place gap label, place 13, a 6-place
            // gap label, place 20; no label follows the last place.
            int prevPlaceNumber = _Rank.FirstPlace - 1;
            for (int i = 0; i < _Places.Length; ++i)
            {
                var place = _Places[i];
                int skipped = place.PlaceNumber - prevPlaceNumber - 1;
                if (skipped > 0)
                    items.Add(new LeftItemLabelMore(skipped));

                var item = new LeftItemPlace(_Rank, place);
                if (place.Player.IsAccount)
                {
                    // Position is the rank start plus the heights of the rows already added in
                    // this rank.
                    m_MyViewStartPos = _RankStartPos + items.Sum(x => x.Height);
                    m_MyViewEndPos   = m_MyViewStartPos + item.Height;
                }
                items.Add(item);
                prevPlaceNumber = _Places[i].PlaceNumber;
            }
        }

        return items;
    }

    /// <summary>
    /// When a forced suffix is attached, BackgroundColor may change, so the stored backgrounds are
    /// recoloured.
    /// </summary>
    public override void AttachAttribute(int _TypeID, UIAttribute _Attribute)
    {
        base.AttachAttribute(_TypeID, _Attribute);
        if (_Attribute is UIAttributeForceSuffix)
        {
            if (m_Background.IsNotNULL())
                m_Background.Color = BackgroundColor;
            foreach (var background in m_SeparatorBackgrounds)
            {
                if (background.IsNotNULL())
                    background.Color = BackgroundColor;
            }
        }
    }

    /// <summary>
    /// List item for a rank's inline separator with its contender count.
    /// </summary>
    private class LeftItemHeader : LeftItem
    {
        private int  m_PretendentsNumber;
        private bool m_IsTournamentActive;

        public LeftItemHeader(int _PretendentsNumber, bool _IsTournamentActive)
        {
            m_PretendentsNumber    = _PretendentsNumber;
            m_IsTournamentActive   = _IsTournamentActive;
        }

        public float Height => UIObjectLeftItemHeader.Height;
        public UIObjectsListItem Create(UINode _Group, Rect _Rect)
        {
            var node               = UITools.CreateObject<UIObjectLeftItemHeader>(_Group, "header");
            node.Create(_Rect, m_PretendentsNumber, m_IsTournamentActive);
            return node;
        }
    }

    /// <summary>
    /// List item for one player's row; its height depends on the rank.
    /// </summary>
    private class LeftItemPlace : LeftItem
    {
        
        private WeeklyTournamentPlace m_Place;
        private WeeklyTournamentRank m_Rank;
        public LeftItemPlace(WeeklyTournamentRank _Rank, WeeklyTournamentPlace _Place)
        {
            m_Rank  = _Rank;
            m_Place = _Place;
        }

        public float Height => UIObjectLeftItemPlace.GetHeightByRank(m_Rank);

        public UIObjectsListItem Create(UINode _Group, Rect _Rect)
        {
            var node               = UITools.CreateObject<UIObjectLeftItemPlace>(_Group, "place");
            node.Create(_Rect, m_Rank, m_Place);
            return node;
        }
    }

    /// <summary>
    /// List item saying how many places were skipped between two shown places.
    /// </summary>
    private class LeftItemLabelMore : LeftItem
    {
        private int m_MoreCount;

        public LeftItemLabelMore(int _MoreCount)
        {
            m_MoreCount = _MoreCount;
        }

        public float Height => UIObjectLeftItemLabelMore.Height;

        public UIObjectsListItem Create(UINode _Group, Rect _Rect)
        {
            var node = UITools.CreateObject<UIObjectLeftItemLabelMore>(_Group, "label_more");
            node.Create(_Rect, m_MoreCount);
            return node;
        }
    }

    /// <summary>
    /// Blank filler of a given height, used to pad a rank's left span.
    /// </summary>
    private class LeftItemEmpty : LeftItem
    {
        private float m_Height;

        public LeftItemEmpty(float _Height)
        {
            m_Height = _Height;
        }

        public float Height => m_Height;

        public UIObjectsListItem Create(UINode _Group, Rect _Rect)
        {
            var node = UITools.CreateObject<UIObjectLeftItemEmpty>(_Group, "empty");
            node.Create(_Rect, m_Height);
            return node;
        }
    }

    /// <summary>
    /// Placeholder row for a rank without places.
    /// </summary>
    private class LeftItemRankEmpty : LeftItem
    {
        public float Height => UIObjectLeftItemRankEmpty.Height;

        public UIObjectsListItem Create(UINode _Group, Rect _Rect)
        {
            var node = UITools.CreateObject<UIObjectLeftItemRankEmpty>(_Group, "empty_rank");
            node.Create(_Rect);
            return node;
        }
    }

    /// <summary>
    /// Contract between the left list and its rows: Height feeds the position sums, and Create
    /// makes the view.
    /// </summary>
    private interface LeftItem
    {
        float Height
        {
            get;
        }

        UIObjectsListItem Create(UINode _Group, Rect _Rect);
    }

    /// <summary>
    /// Inline separator row drawn with the same label layout as the sticky header.
    /// </summary>
    private class UIObjectLeftItemHeader : UIObjectsListItem
    {
        public static float Height => SEP_HEIGHT;

        public void Create(Rect _Rect, int _PretendentsNumber, bool _IsTournamentActive)
        {
            base.Create(new Rect(0, 0, _Rect.width, Height));
            UIImage.Create(this, "separator_ver", RectInLCS, UIRender.GetStyle("tournaments_rating_separator_ver_left"));
            UIText.Create(this, "pretendents", new Rect(SEP_LABEL_PRETENDENTS_POS_X, 0, _Rect.width - LABEL_POINTS_WIDTH - SEP_LABEL_PRETENDENTS_POS_X - LABEL_RIGHT_PLACES_HEIGHT, RectInLCS.height), GetHeaderText(_PretendentsNumber, _IsTournamentActive), UIRender.GetStyle ("tournaments_rating_separator_text"));
        }
    }

    private class UIObjectLeftItemPlace : UIObjectsListItem
    {
        /// <summary>
        /// Rank number 1 gets tall 320-pixel rows and others 68; a null rank gives 0.
        /// </summary>
        public static float GetHeightByRank(WeeklyTournamentRank _Rank)
        {
            if (_Rank == null)
                return 0;
            else
                return _Rank.Number == 1 ? 320f : MY_VIEW_HEIGHT;
        }
            

        public void Create(Rect _Rect, WeeklyTournamentRank _Rank, WeeklyTournamentPlace _Place)
        {
            float height = GetHeightByRank(_Rank);
            base.Create(new Rect(0, 0, _Rect.width, height));
            UIImage.Create(this, "background", RectInLCS, _Place.Player.IsAccount ? UIRender.GetStyle("tournaments_rating_background_me") : UIRender.GetStyle("tournaments_rating_background_player"));
            // Capped at 120; e.g. a width of 896 leaves 896 - 110 - 180 - 133 = 473, so 120 is
            // used.
            float imageWidth = Mathf.Min(120f, _Rect.width - LABEL_PLACE_WIDTH - LABEL_POINTS_WIDTH - 133);
            // Rank 1 content is centred vertically at imageWidth high ((320 - 120) / 2 = 100);
            // other rows are inset 6 top and 9 bottom, leaving 53.
            UIWeeklyTournamentPlace.Create(this, "place_content", _Rank.Number == 1 ?
                new Rect(0f, (height - imageWidth) / 2, _Rect.width, imageWidth) :
                new RectOffset (0, 0, 6, 9).Remove (RectInLCS), _Place, _Rank, 
                new float [] {
                    LABEL_PLACE_WIDTH,
                    _Rect.width - LABEL_PLACE_WIDTH - LABEL_POINTS_WIDTH,
                    LABEL_POINTS_WIDTH
                });
        }
    }

    /// <summary>
    /// Fixed 52-pixel row with the skipped count.
    /// </summary>
    private class UIObjectLeftItemLabelMore : UIObjectsListItem
    {
        public static float Height => 52f;

        public void Create(Rect _Rect, int _MoreCount)
        {
            base.Create(new Rect(0, 0, _Rect.width, Height));
            UILabel.Create(this, "block_skip", RectInLCS, Language.Format("TOURNAMENTS_WEEKLY_RATING_WINDOW_SKIP_TEXT", _MoreCount), UIRender.GetStyle("tournaments_rating_background_skip"));
        }
    }

    /// <summary>
    /// Row with no content, at the height given by LeftItemEmpty.
    /// </summary>
    private class UIObjectLeftItemEmpty : UIObjectsListItem
    {
        public void Create(Rect _Rect, float _Height)
        {
            base.Create(new Rect(0, 0, _Rect.width, _Height));
        }
    }

    /// <summary>
    /// Fixed 280-pixel row with a message inset 30 on each side.
    /// </summary>
    private class UIObjectLeftItemRankEmpty : UIObjectsListItem
    {
        public static float Height => 280f;

        public override void Create(Rect _Rect)
        {
            base.Create(new Rect(0f, 0f, _Rect.width, Height));
            UIText.Create(this, "empty_rank_text", new RectOffset(30, 30, 30, 30).Remove(RectInLCS), Language.Get("TOURNAMENTS_WEEKLY_RATING_RANK_EMPTY"), UIRender.GetStyle ("tournaments_rating_rank_empty"));
        }
    }
}
