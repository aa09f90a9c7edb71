/*
 * Builds a profile panel of top achievements grouped by game, with a header per game and then a
 * row of achievement tiles, where empty placeholder tiles fill unused slots. Create works out how
 * many tiles fit across the width and asks AchievementManager for that many achievements. It lays
 * out content only inside the asynchronous callback. The callback walks the sorted game IDs, and
 * each CreateAchievements call returns the rect it used, so the next game starts at that rect's
 * bottom edge. When every game is placed, the node's height is set to fit the content, and _Loaded
 * receives the final rect.
 */
using UnityEngine;

public class UITopAchievements : UINode
{
    /// <summary>
    /// Upper bound on tiles per game; the per-row count is clamped to this even when the width
    /// would fit more.
    /// </summary>
    private const int MAX_COUNT = 5;
    /// <summary>
    /// Extra space added below each game's tile row, before the separator or the next game.
    /// </summary>
    private const float OFFSET_Y = 18;
    private const float SEPARATOR_HEIGHT = 2;
    /// <summary>
    /// Vertical step added per tile row in the tile position formula.
    /// </summary>
    private const float DISTANCE_BETWEEN_GAMES_Y = 38;

    /// <summary>
    /// Selects 128 or 100 pixel icons, and through IconSize it sets the size of every tile and
    /// label.
    /// </summary>
    private bool m_BigIcons;

    private PlayerInfo m_Player;
    private int m_RowsCount;

    /// <summary>
    /// Full list returned by the request; it is filtered per game and passed on unchanged to the
    /// group dialog.
    /// </summary>
    private Achievement[] m_Achievements;

    public static UITopAchievements Create(UINode _Group, string _ID, Rect _Rect, PlayerInfo _Player, System.Action<Rect> _Loaded, bool _BigIcons)
    {
        UITopAchievements _object = UITools.CreateObject<UITopAchievements>(_Group, _ID);
        _object.Create(_Rect, _Player, _Loaded, _BigIcons);
        return _object;
    }

    private UISize IconSize
    {
        get
        {
            return m_BigIcons ? new UISize(128, 128) : new UISize(100, 100);
        }
    }

    /// <summary>
    /// A tile is as wide as its label (icon width plus 30) and as tall as the icon plus the 31
    /// pixel label, which gives 130 by 131 for small icons and 158 by 159 for big ones.
    /// </summary>
    private UISize ItemSize
    {
        get
        {
            return new UISize(TextSize.width, IconSize.height + TextSize.height);
        }
    }
    
    private UISize TextSize
    {
        get
        {
            return new UISize(IconSize.width + 30, 31);
        }
    }

    private void Create(Rect _Rect, PlayerInfo _Player, System.Action<Rect> _Loaded, bool _BigIcons)
    {
        base.Create(_Rect);

        OptimizeStrategy = UIOptimizeStrategy.Parallel;

        m_BigIcons = _BigIcons;
        m_Player = _Player;

        // Tiles per row come from the available width. A width of 700 gives 700 / 130 = 5.38,
        // floored to 5, with small icons, and 700 / 158 = 4.43, floored to 4, with big ones. The
        // same count is the request size.
        m_RowsCount = Mathf.Clamp(Mathf.FloorToInt(RectInLCS.width / ItemSize.width), 0, MAX_COUNT);

        AchievementManager.RequestAchievements(m_Player.ID, m_RowsCount, m_Player.IsAccount,
            (Achievement[] _Achievements) =>
            {
                // The request completes later, so nothing is built if this node already counts as
                // null by then.
                if (this.IsNULL())
                {
                    return;
                }

                m_Achievements = _Achievements;

                // Big icons get a 7 pixel left inset and a 9 pixel top inset; the remaining rect
                // is the cursor that each game block advances.
                Rect _rect = new RectOffset(_BigIcons ? 7 : 0, 0, _BigIcons ? 9 : 0, 0).Remove(RectInLCS);

                System.Collections.Generic.List<GameID> _sortedGames = AchievementManager.Instance.GetSortedGameIDs();
                int _count = _sortedGames.Count;
                int _index = 0;
                foreach (GameID _id in _sortedGames)
                {
                    // Every game but the last gets a separator line under its block.
                    _rect = CreateAchievements(this, _rect, _id, _index < _count - 1);
                    // The returned rect spans the block just built, so moving y to its yMax stacks
                    // the next game directly beneath it.
                    _rect.y = _rect.yMax;
                    ++_index;
                }

                // The final cursor y, which includes the top inset, becomes the node's height
                // before the caller is notified.
                RectInLCS = new Rect(RectInLCS.x, RectInLCS.y, RectInLCS.width, _rect.y);

                if (_Loaded != null)
                {
                    _Loaded(RectInLCS);
                }
            }, null);
    }

    private Rect CreateAchievements(UINode _Group, Rect _Rect, GameID _GameID, bool _CreateSeparator)
    {
        // The header comes first, and the tiles start 6 pixels under the title's bottom edge.
        Rect _headerRect = CreateGameInfo(_Group, _Rect, _GameID);
        int _index = 0;
        float _offsetY = _headerRect.yMax + 6;
        // The spare width is shared between the gaps between tiles. Example: width 650, 4 items of
        // 158 leaves 18, which gives 6 per gap. With one tile per row the divisor is kept at one.
        float _gapX = Mathf.Floor((_Rect.width - (m_RowsCount * ItemSize.width)) / Mathf.Max(m_RowsCount - 1, 1));
        Rect _itemRect = new Rect();

        // Only entries with a Description become tiles, up to m_RowsCount of them; entries without
        // one are skipped and use no slot.
        Achievement[] _achievements = Achievement.GetTopAchievements(m_Player, _GameID, m_Achievements);
        for (int _i = 0; _i < _achievements.Length && _index < m_RowsCount; _i++)
        {
            Achievement _item = _achievements[_i];
            if (_item.Description == null)
            {
                continue;
            }

            // The group supplies the label text and the dialog opened on click.
            AchievementGroup _group = AchievementManager.Instance.GetAchievementGroup(_item.Description.GroupID);

            // Tile x steps by tile width plus gap per slot. For example, slot 2 with 158 pixel
            // tiles and a 6 pixel gap sits 328 pixels from the left edge.
            _itemRect = new Rect(_Rect.x + ((ItemSize.width + _gapX) * (_index % m_RowsCount)), _offsetY + ((ItemSize.height + DISTANCE_BETWEEN_GAMES_Y) * Mathf.FloorToInt((float)(_index / m_RowsCount))), ItemSize.width, ItemSize.height);
            UINode _item_group = Create(_Group, "item", _itemRect);

            UIAchievementIcon.Create(_item_group, "icon", new Rect((ItemSize.width - IconSize.width) / 2, 0, IconSize.width, IconSize.height), _item.Description,
                () =>
                {
                    // On the account's own profile, an achieved but unclaimed tile opens the
                    // reward dialog; every other case opens the group dialog with the full
                    // achievement list.
                    if (m_Player.IsAccount && _item.Achieved && !_item.Claimed)
                    {
                        UIDialogAchievementReward.Instantiate(_item.Description);
                    }
                    else
                    {
                        UIDialogAchievementGroup.Instantiate(m_Player, _group, m_Achievements);
                    }
                });

            // The label shows the withdraw text in the claim style when the account's own
            // achievement is unclaimed, and the group name otherwise.
            bool _show_reward_title = m_Player.IsAccount && !_item.Claimed;
            UIText.Create(_item_group, "claim_reward", new Rect(0, _item_group.RectInLCS.yMax - TextSize.height, TextSize.width, TextSize.height),
                 (_show_reward_title ? Language.Get("WITHDRAW_TICKETS") : _group.Name).ToUpperInvariant(), _show_reward_title ? UIRender.GetStyle("achievements_claim_text_small") : UIRender.GetStyle("achievements_name_text_small"));

            _index++;

            if (_index == m_RowsCount)
            {
                break;
            }
        }

        // Slots the top list did not fill get an empty icon and label, so every game shows
        // m_RowsCount tiles.
        for (int i = _index; i < m_RowsCount; ++i)
        {
            _itemRect = new Rect(_Rect.x + ((ItemSize.width + _gapX) * (i % m_RowsCount)), _offsetY + ((ItemSize.height + DISTANCE_BETWEEN_GAMES_Y) * Mathf.FloorToInt((float)(i / m_RowsCount))), ItemSize.width, ItemSize.height);
            UINode _item_group = Create(_Group, "item", _itemRect);
            UIImage.Create(_item_group, "empty_icon", new Rect((ItemSize.width - IconSize.width) / 2, 0, IconSize.width, IconSize.height), UIRender.GetStyle("profile_empty_achievements"));
            UIText.Create(_item_group, "title", new Rect(0, _item_group.RectInLCS.yMax - TextSize.height, TextSize.width, TextSize.height),
              Language.Get("EMPTY").ToUpperInvariant(), UIRender.GetStyle("achievements_name_text_small"));
        }

        // Block height runs from the block top to the last tile's bottom plus OFFSET_Y, and grows
        // by 2 more when a separator is drawn.
        _Rect.height = _itemRect.yMax - _Rect.y;
        _Rect.height += OFFSET_Y;

        if (_CreateSeparator)
        {
            // separator
            UIImage.Create(_Group, "achievement_separator", new Rect(_Rect.xMin + 15, _Rect.yMax, _Rect.width - 30, 2), UIRender.GetStyle("achievement_divider"));
            _Rect.height += 2;
        }

        return _Rect;
    }

    private Rect CreateGameInfo(UINode _Group, Rect _Rect, GameID _GameID)
    {
        GameInfo _gameInfo = Account.instance.GetInfoByGameID(_GameID);

        const float HEIGHT = 54;
        // Without game info, the header falls back to the common achievements title.
        string _title = _gameInfo != null ? _gameInfo.Title : Language.Get("ACHIEVEMENTS_COMMON_TITLE_SHORT");
        UIStyle _titleStyle = UIRender.GetStyle("achievements_game_title");
        // The title is measured with its style, so the text node and any play button over it match
        // the text width.
        float _width = _titleStyle.CalcScreenWidth(_title);
        // game title
        UIText _game_title = UIText.Create(_Group, "game_title", new Rect(_Rect.xMin + 15, _Rect.y, _width, HEIGHT), _title, _titleStyle);

        // Only games flagged as other game content get a transparent button, 40 pixels wider than
        // the title, that opens that game.
        if (AchievementManager.Instance.IsOtherGameContent(_GameID))
        {
            // Play button (touchable area for game title)
            UIButton.Create(_Group, "play_button", new Rect(_game_title.Rect.xMin, _Rect.y, _game_title.Rect.width + 40, HEIGHT), null, UIStyle.none, () =>
                {
                    ExternalApp.OpenGame(_GameID, ExternalApp.Location.WINDOW_ACHIEVEMENTS);
                });
        }

        // button show more
        UIButton.Create(_Group, "button_more", new Rect(_Rect.xMax - 210, _Rect.y, 200, HEIGHT), Language.Get("ACHIEVEMENTS_BUTTON_SHOW_MORE").ToUpperInvariant(),
            UIRender.GetStyle("achievements_show_more_button"), () =>
            {
                // The click is logged before the full achievement dialog for this player and game
                // opens.
                StatisticManager.LogUIButtonClick("show_all_achievements");
                UIDialogAllAchievements.Instantiate(m_Player, _GameID);
            });

        // The caller places the tiles from this rect's bottom edge.
        return _game_title.Rect;
    }
}
