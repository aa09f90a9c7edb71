/*
 * Builds a player's profile page as a vertical linked list of stacked child nodes. Create stores
 * its settings and then appends blocks in a fixed order: a description block with info, best hand,
 * statistics and optional actions; top icons; a moderator section when a moderator views someone
 * else; then achievements, property, collection and cups sections. Each block is preceded by an
 * empty spacer node that sets the vertical gap. Clicks on the top icons either call the caller's
 * callbacks or open the matching inline section. m_PropertyNode is shared with the actions block,
 * which reloads it after an action.
 */
using UnityEngine;

public class UIPlayerProfile : UILinkedList
{
    private PlayerInfo m_Player;
    private Table m_Table;
    /// <summary>
    /// Hide omits the action buttons; ShowWithText makes the block taller and passes a flag for
    /// text.
    /// </summary>
    private ActionBlock m_ShowActions = ActionBlock.Show;
    private bool m_ShowDetails = true;
    private System.Action m_Action = null;
    /// <summary>
    /// Narrow mode uses smaller fixed sizes throughout the description block and detail sections.
    /// </summary>
    private bool m_IsNarrow = true;

    private UIPlayerAchievementSection m_AchievementNode;
    private UIPlayerPropertySection m_PropertyNode;
    private UIPlayerCollectionSection m_CollectionNode;
	private UIPlayerCupsSection m_CupsNode;
    private System.Action m_OnTopAchievementClick;
    private System.Action m_OnTopPropertyClick;
    private System.Action m_OnTopCollectionClick;
    private System.Action m_OnTopCupClick;
    private System.Action m_Close;

    /// <summary>
    /// Passed to the statistics block as a vertical offset for its upper elements.
    /// </summary>
    private const float UPPER_ELEMENTS_OFFSET = -2f;

    public enum ActionBlock
    {
        Hide,
        Show,
        ShowWithText
    }

    public static UIPlayerProfile Create(UINode _Group, string _ID, Rect _Rect, PlayerInfo _Profile, System.Action _Action, ActionBlock _ShowActions = ActionBlock.Show, bool _ShowDetails = true, bool _IsNarrow = true, Table _Table = null,
                                         System.Action _OnTopAchievementClick = null, System.Action _OnTopPropertyClick = null, System.Action _OnTopCollectionClick = null, System.Action _OnTopTournamentClick = null, System.Action _Close = null)
    {
        var node = UITools.CreateObject<UIPlayerProfile>(_Group, _ID);
        node.Create(_Rect, _Profile, _Action, _ShowActions, _ShowDetails, _IsNarrow, _Table, _OnTopAchievementClick, _OnTopPropertyClick, _OnTopCollectionClick, _OnTopTournamentClick, _Close);
        return node;
    }

    public PlayerInfo Player
    {
        get
        {
            return m_Player;
        }
    }

    private bool IsSmallSize
    {
        get
        {
            // Layout switches to the compact variants below a width of 610.
            return RectInLCS.width < 610;
        }
    }

    private float DetailsOffset
    {
        get
        {
            // Side inset of the detail sections, which get the full width minus twice this value.
            return m_IsNarrow ? 8f : 10f;
        }
    }

    public void Create(Rect _Rect, PlayerInfo _Player, System.Action _Action, ActionBlock _ShowActions, bool _ShowDetails, bool _IsNarrow, Table _Table,
                       System.Action _OnTopAchievementClick, System.Action _OnTopPropertyClick, System.Action _OnTopCollectionClick, System.Action _OnTopTournamentClick, System.Action _Close)
    {
        this.Create(_Rect, UILinkedList.Direction.Vertical);

        m_Player = _Player;
        m_Action = _Action;
        m_ShowActions = _ShowActions;
        m_ShowDetails = _ShowDetails;
        m_IsNarrow = _IsNarrow;
        m_Table = _Table;
        m_Close = _Close;
        m_OnTopAchievementClick = _OnTopAchievementClick;
        m_OnTopPropertyClick = _OnTopPropertyClick;
        m_OnTopCollectionClick = _OnTopCollectionClick;
        m_OnTopCupClick = _OnTopTournamentClick;

        // Call order is the top-to-bottom order of the blocks, since each call appends to the
        // list.
        CreateDescrNode();
        CreateTopIconsNode();

        // Only a moderator viewing another player gets the moderator section.
        if (Account.instance.Info.IsModerator && _Player.ID != Account.instance.ID)
        {
            this.CreateModeratorNode();
        }

        CreateAchievementsNode();
        CreatePropertyNode();
        CreateCollectionNode();
        CreateCupsNode();
    }

    void CreateDescrNode()
    {
        // Spacer above the description block: 20 in HD wide layout, otherwise 12.
        float heightOffset = AppConfig.IS_HD && !m_IsNarrow ? 20.0f : 12.0f;
        CreateEmptyNode(heightOffset);

        float infoHeight = m_IsNarrow ? 155 : 190;

        float infoWidth = RectInLCS.width - 30;
        UINode info = UINode.Create(this, "info", new Rect(15, 0, infoWidth, infoHeight), false);

        float minInfoWidth = m_IsNarrow ? 130 : 180;
        float statisticsWidth = m_IsNarrow ? 270 : 360;

        // The statistics width is 240 when narrow, else 360 for the own account and 305 for
        // others.
        float statisticsInfoWidth = m_IsNarrow ? 240 : m_Player.IsAccount ? 360 : 305;
        // Best hand takes what remains after statistics and statistics info, but never less than
        // minInfoWidth. Half of any extra room widens the info block, which is drawn under the
        // best hand.
        float bestHandWidth = Mathf.Max(info.Rect.width - statisticsWidth - statisticsInfoWidth, minInfoWidth);

        float spaceBetweenInfoBlockAndBestCard = (bestHandWidth - minInfoWidth) / 2;

        CreateInfoBlock(info, new Rect(0, 0, statisticsWidth + spaceBetweenInfoBlockAndBestCard, infoHeight));

        float spaceBetweenStatisticsAndInfo = 5;
        float spaceBetweenInfoAndBestHand = 5;
        // With a single configured game, statistics sit near the top at y 7 with full height;
        // otherwise they start at 58 and lose 51 in height.
        bool enablessMargin = AppConfig.GAMES_ID.Count == 1;


        UIPlayerProfileStatistics.Create(info, "statistics",
            new Rect(
                statisticsWidth + spaceBetweenInfoAndBestHand + bestHandWidth + spaceBetweenStatisticsAndInfo,
                enablessMargin ? 7 : 67 - 9,
                statisticsInfoWidth,
                infoHeight - (enablessMargin ? 0 : 51)), 
            m_Player,
            m_Table,
            !m_IsNarrow,
            enablessMargin,
            m_IsNarrow ? 52 : 62,
            m_IsNarrow ? 160 : 190,
            m_IsNarrow ? 22 : 30,
            m_IsNarrow ? 3 : 2,
            UPPER_ELEMENTS_OFFSET);

        CreateBestHand(info, new Rect(statisticsWidth + spaceBetweenInfoAndBestHand, 0, bestHandWidth, infoHeight));

        // Example: narrow, width 600 gives infoWidth 570 and bestHand max(60, 130) = 130. desired
        // is 270 + 5 + 240 + 130 + 5 = 650, so scale is about 0.877.
        float desiredInfoWith = statisticsWidth + spaceBetweenInfoAndBestHand + statisticsInfoWidth + bestHandWidth + spaceBetweenStatisticsAndInfo;

        float scale = Mathf.Clamp01(infoWidth / desiredInfoWith);
        if (scale < 1)
        {
            // fit to parent rect
            info.transform.localScale = new Vector3(scale, scale, 1.0f);
        }

        if(m_ShowActions != ActionBlock.Hide)
        {
            // The info node is scaled but keeps its layout height. The gap above the actions is
            // therefore reduced by the height lost to scaling, but not below 0. Example: 16 -
            // 0.123 * 155 is negative, so the gap is 0.
            CreateEmptyNode(Mathf.Max((IsSmallSize ? 16 : 20) - (1f - scale) * info.Rect.height, 0));

            float buttonsHeight = IsSmallSize ? 51 : 64;
            if (m_ShowActions == ActionBlock.ShowWithText)
            {
                buttonsHeight += IsSmallSize ? 25 : 38;
            }

            float iconSize = IsSmallSize ? 51 : 64;
            float topMargin = IsSmallSize ? 20 : 25;
            
            // Space below the icon, at least 13. Example: small with text gives 51 + 25 - 20 - 51
            // = 5, so 13 is used.
            float additionalSize = Mathf.Max(buttonsHeight - topMargin - iconSize, 13);
            UIPlayerProfileActions.Create(this, "actions", new Rect(15, 0, RectInLCS.width - 30, buttonsHeight), m_Player, m_Table, m_Action, m_ShowActions == ActionBlock.ShowWithText, iconSize, topMargin, additionalSize,
                () => { if (m_PropertyNode.IsNotNULL()) { m_PropertyNode.Reload(); } });
        }
    }

    void CreateBestHand(UINode _Group, Rect _Rect)
    {
        var cardSize = m_IsNarrow ? 22 : 30;
        var halfCardSize = m_IsNarrow ? new Vector2(55, 75) : new Vector2(70, 95);
        var playtimeSize = m_IsNarrow ? 80 : 120;

        // With several games configured, the chips variant is always used. Otherwise the choice
        // follows APP_ID, and an ID not listed here creates no best-hand node.
        if (AppConfig.GAMES_ID.Count > 1)
            UIPlayerProfileChipsBestHand.Create(_Group, "best_hand", _Rect, m_Player, cardSize);
        else
            switch(AppConfig.APP_ID)
            {
                case GameID.POKER:
                case GameID.OMAHA:
                    UIPlayerProfilePokerBestHand.Create(_Group, "best_hand", _Rect, m_Player, cardSize, halfCardSize, playtimeSize, AppConfig.APP_ID);
                    break;
                case GameID.BLACKJACK:
                    UIPlayerProfileBlackjackBestHand.Create(_Group, "best_hand", _Rect, m_Player, cardSize, halfCardSize, playtimeSize);
                    break;
                case GameID.TCPOKER:
                case GameID.SLOTS:
                    UIPlayerProfileChipsBestHand.Create(_Group, "best_hand", _Rect, m_Player, cardSize);
                    break;
            }
    }

    void CreateInfoBlock(UINode _Group, Rect _Rect)
    {
        UIPlayerProfileInfoBlock.Create(_Group, "PlayerInfoBlock", _Rect, m_Player, m_IsNarrow, m_Table);
    }

    void CreateAchievementsNode()
    {
        CreateEmptyNode(12.0f);
        if (m_ShowDetails)
        {
            m_AchievementNode = UIPlayerAchievementSection.Create(this, "achievemets", new Rect(DetailsOffset, 0, RectInLCS.width - 2 * DetailsOffset, 30), m_Player, m_Table, 100);
        }
    }

    void CreatePropertyNode()
    {
        CreateEmptyNode(12.0f);
        if (m_ShowDetails)
        {
            m_PropertyNode = UIPlayerPropertySection.Create(this, "property", new Rect(DetailsOffset, 0, RectInLCS.width - 2 * DetailsOffset, 30), m_Player, m_Table, m_Close);
        }
    }
    
    void CreateCollectionNode()
    {
        // Without poker configured, neither the spacer nor the section is added.
        if (AppConfig.GAMES_ID.Contains(GameID.POKER))
        {
            CreateEmptyNode(12.0f);
            if (m_ShowDetails)
            {
                m_CollectionNode = UIPlayerCollectionSection.Create(this, "collection", new Rect(DetailsOffset, 0, RectInLCS.width - 2 * DetailsOffset, 30), m_Player, m_Table);
            }
        }
    }
	void CreateCupsNode()
	{
		CreateEmptyNode(12.0f);
        if (m_ShowDetails)
        {
            m_CupsNode = UIPlayerCupsSection.Create(this, "cups", new Rect(DetailsOffset, 0, RectInLCS.width - 2 * DetailsOffset, 30), m_Player, m_Table);
        }
	}
	void CreateTopIconsNode()
	{
        // Gap above the icons: 30, 20 or 40 in HD and 16, 20 or 10 otherwise, for small size,
        // details shown and details hidden in that order.
        float heightOffset = AppConfig.IS_HD ? (IsSmallSize ? 30 : m_ShowDetails ? 20 : 40) : (IsSmallSize ? 16 : m_ShowDetails ? 20 : 10);
        CreateEmptyNode(heightOffset);
        float xOffset = IsSmallSize ? 0 : 6;
        float height = IsSmallSize ? 160 : AppConfig.IS_HD && !m_ShowDetails ? 220 : 180;
        UIPlayerProfileTopIcons.Create(this, "profile_icons", new Rect(xOffset, 0, RectInLCS.width - xOffset * 2, height), m_Player, m_Table,
            OnTopAchievementClick, OnTopPropertyClick, OnTopCollectionClick, OnTopCupClick,
            IsSmallSize ? 70 : 90, IsSmallSize ? 60 : 75, IsSmallSize ? 22 : 25, IsSmallSize ? 12 : 10);
	}
    
    private void OnTopAchievementClick()
    {
        // A caller callback takes priority and is logged with false; otherwise the inline section
        // is enabled, opened and logged with true. When neither exists, the click does nothing.
        // The other icon handlers follow the same pattern.
        if (m_OnTopAchievementClick != null)
        {
            StatisticManager.LogUIProfilePageOpen(m_Player, m_Table, "achievements", false, true);
            m_OnTopAchievementClick();
        }
        else if(m_AchievementNode.IsNotNULL())
        {
            StatisticManager.LogUIProfilePageOpen(m_Player, m_Table, "achievements", true, true);
            m_AchievementNode.EnableSection = true;
            m_AchievementNode.OpenSection();
        }
    }

    private void OnTopPropertyClick()
    {
        if (m_OnTopPropertyClick != null)
        {
            StatisticManager.LogUIProfilePageOpen(m_Player, m_Table, "property", false, true);
            m_OnTopPropertyClick();
        }
        else if(m_PropertyNode.IsNotNULL())
        {
            StatisticManager.LogUIProfilePageOpen(m_Player, m_Table, "property", true, true);
            m_PropertyNode.EnableSection = true;
            m_PropertyNode.OpenSection();
        }
    }

    private void OnTopCollectionClick()
    {
        if (AppConfig.GAMES_ID.Contains(GameID.POKER))
        {
            if (m_OnTopCollectionClick != null)
            {
                StatisticManager.LogUIProfilePageOpen(m_Player, m_Table, "collection", false, true);
                m_OnTopCollectionClick();
            }
            else if(m_CollectionNode.IsNotNULL())
            {
                StatisticManager.LogUIProfilePageOpen(m_Player, m_Table, "collection", true, true);
                m_CollectionNode.EnableSection = true;
                m_CollectionNode.OpenSection();
            }
		}
		else
		{
            // Without poker, the collection icon opens the collections screen instead of a
            // section.
            CollectionManager.Instance.OpenCollections(m_Table);
		}
	}

	private void OnTopCupClick()
	{
        if (m_OnTopCupClick != null)
        {
            StatisticManager.LogUIProfilePageOpen(m_Player, m_Table, "cups", false, true);
            m_OnTopCupClick();
        }
        else if (m_CupsNode.IsNotNULL())
        {
            StatisticManager.LogUIProfilePageOpen(m_Player, m_Table, "cups", true, true);
            m_CupsNode.EnableSection = true;
            m_CupsNode.OpenSection();
        }
	}

    void CreateModeratorNode()
    {
        // The spacer is added even when details are hidden, matching the other section builders.
        CreateEmptyNode(12.0f);
        if (m_ShowDetails)
        {
            UIPlayerModerator.Create(this, "moderator", new Rect(DetailsOffset, 0, RectInLCS.width - 2 * DetailsOffset, 30), m_Player);
        }
	}

    void CreateEmptyNode(float _Height)
    {
        // A zero-width node whose only role is its height, which the vertical list turns into a
        // gap. Every spacer shares the name "null".
        UINode.Create(this, "null", new Rect(0, 0, 0, _Height), false);
    }
}
