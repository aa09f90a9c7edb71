/*
 * Builds a table's mute panel. Its avatar grid puts the dealer in the first slot and each
 * non-account player in the following slots, and each avatar carries a mute toggle. The panel also
 * has an all-players toggle and a section for lobby observers. The static Create picks a
 * game-specific subclass, which draws the table picture through CreateTableImage. Create lays out
 * the static parts once and subscribes to the table's PlayerAdded and PlayerRemoved events; those
 * handlers rebuild the avatar layer through UpdateAvatars. Mute flags live on the Table and its
 * players, and the toggles only write them. DoDestroy removes the subscriptions.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public abstract class UIChatBlock : UINode
{
    protected const float TABLE_PLACE_SIZE = 35;
    private const int ROW_CELLS_COUNT = 5;
    /// <summary>
    /// Slot layout in two rows of five, 128 px apart horizontally and 160 px vertically. Slot 0 is
    /// the dealer. Create keeps only the first Places + 1 of these slots in m_PlayerRects.
    /// </summary>
    private readonly Rect[] m_AvailablePlayerRects = new[]
    {
        new Rect(30, 40, 120, 120),
        new Rect(158, 40, 120, 120),
        new Rect(286, 40, 120, 120),
        new Rect(414, 40, 120, 120),
        new Rect(542, 40, 120, 120),
        new Rect(30, 200, 120, 120),
        new Rect(158, 200, 120, 120),
        new Rect(286, 200, 120, 120),
        new Rect(414, 200, 120, 120),
        new Rect(542, 200, 120, 120),
    };

    private const float AVATAR_SIZE = 120;
    private const float AVATAR_NICK_OFFSET = 25;
    private const float AVATAR_VERTICAL_OFFSET = 40;
    private const float AVATAR_HORIZONTAL_OFFSET = 8;
    private const float INNER_FRAME_VERTICAL_OFFSET = 45;
    private const float INNER_FRAME_HORIZONTAL_OFFSET = 10;

    // ReSharper disable once InconsistentNaming
    private const float ALL_PLAYERS_TOGGLE_LEFT = 670;

    // ReSharper disable once InconsistentNaming
    private const float ALL_PLAYERS_TOGGLE_TOP = 75;

    // ReSharper disable once InconsistentNaming
    private const float OBSERVERS_PLAYERS_TOGGLE_TOP = 400;

    // ReSharper disable once InconsistentNaming
    private const float ALL_PLAYERS_TOGGLE_LABEL_HEIGHT = 60;

    private const float TOGGLE_LABEL_OFFSET = 5;

    /// <summary>
    /// True puts the panel into the shorter layout (480 instead of 550 high), with the observer
    /// section shifted up by 140 and no row offset.
    /// </summary>
    private bool m_OnPlayerRowMode;

    private Table m_Table;
    private UINode m_AvatarNode;
    /// <summary>
    /// The last seat's hole, shown only while the session is spectating.
    /// </summary>
    private UINode m_LastEmptyAvatar;
    private UINode m_ObserversLocks;
    private UINode m_ObserveresNode;
    /// <summary>
    /// One placeholder image per kept slot. UpdateAvatars moves them whenever the row offset
    /// changes.
    /// </summary>
    private List<UIImage> m_EmptyHoles;

    private Rect[] m_PlayerRects;

    /// <summary>
    /// Maps the game to its subclass factory. The default GameID value is treated as Omaha poker,
    /// and any unlisted game returns null, so callers must handle a missing block.
    /// </summary>
    public static UIChatBlock Create(UINode _Group, string _ID, Rect _Rect, bool _OnPlayerRowMode, Table _Table, GameID _GameID)
    {
        switch (_GameID)
        {
            case default(GameID):
            case GameID.OMAHA:
                return UIChatBlockPoker.Create(_Group, _ID, _Rect, _OnPlayerRowMode, _Table);

            case GameID.ROULETTE:
                return UIChatBlockRoulette.Create(_Group, _ID, _Rect, _OnPlayerRowMode, _Table);

            case GameID.BLACKJACK:
                return UIChatBlockBlackjack.Create(_Group, _ID, _Rect, _OnPlayerRowMode, _Table);

            case GameID.BACCARAT:
                return UIChatBlockBaccarat.Create(_Group, _ID, _Rect, _OnPlayerRowMode, _Table);

            case GameID.TCPOKER:
                return UIChatBlockTCPoker.Create(_Group, _ID, _Rect, _OnPlayerRowMode, _Table);

            case GameID.SBPOKER:
                return UIChatBlockSBPoker.Create(_Group, _ID, _Rect, _OnPlayerRowMode, _Table);

            default:
                return null;
        }
    }

    protected abstract void CreateTableImage(UINode _Group, string _ID, Rect _Rect, TableInfo _TableInfo);

    /// <summary>
    /// Builds everything except the per-player avatars. If the table is null, it stops after sizing
    /// the node, so no events are subscribed and nothing else exists. The Update methods check for
    /// that null table before using it.
    /// </summary>
    protected virtual void Create(Rect _Rect, bool _OnPlayerRowMode, Table _Table)
    {
        base.Create(new Rect(_Rect.x, _Rect.y, _Rect.width, _OnPlayerRowMode ? 480 : 550));
        this.m_OnPlayerRowMode = _OnPlayerRowMode;

        this.m_Table = _Table;
        if (this.m_Table.IsNULL())
        {
            return;
        }

        this.m_Table.PlayerAdded += this.TableOnPlayerAdded;
        this.m_Table.PlayerRemoved += this.TableOnPlayerRemoved;

        // One extra slot for the dealer. For example, 6 places keep the slots at indices 0 to 6.
        int placesCount = this.m_Table.Session.Table.Places + 1;
        this.m_PlayerRects = new List<Rect>(this.m_AvailablePlayerRects).GetRange(0, placesCount).ToArray();

        UIStyle labelStyle = UIRender.GetStyle("block_chat_semibold_shadow");
        Rect captionRect = new Rect(0, 0, this.RectInLCS.width, 30);
        UIText.Create(this, "Caption", captionRect, Language.Get("CHAT_BLOCK_CAPTION"), labelStyle, false);

        UIStyle innerFrame = UIRender.GetStyle("menu_inner_frame");

        Rect innerFrameRect = new Rect(INNER_FRAME_HORIZONTAL_OFFSET, INNER_FRAME_VERTICAL_OFFSET,
            this.RectInLCS.width - 20,
            this.RectInLCS.height - INNER_FRAME_VERTICAL_OFFSET - 7);
        UINode innerFrameNode = UINode.Create(this, "InnerFrame", innerFrameRect);

        // In player-row mode the observer node starts 140 above the inner frame and grows by 140,
        // so its fixed coordinates (365, 380, 400) land higher in the panel.
        float observersNodeOffset = this.m_OnPlayerRowMode ? -140f : 0f;
        this.m_ObserveresNode = UINode.Create(innerFrameNode, "ObserveresNode",
            new Rect(0, observersNodeOffset, innerFrameNode.RectInLCS.width, innerFrameNode.RectInLCS.height - observersNodeOffset)
        );

        UIFrame.Create(innerFrameNode, "InnerFrame", innerFrameNode.RectInLCS, innerFrame);

        this.m_EmptyHoles = new List<UIImage>(this.m_AvailablePlayerRects.Length);
        // The offset is computed once here for the holes and toggles. UpdateAvatars recomputes it
        // later, because joining players can change it.
        float offset = this.GetRowOffset();
        for (int i = 0; i < this.m_PlayerRects.Length; i++)
        {
            Rect rect = this.m_PlayerRects[i];
            rect.y += offset;

            UIImage avatarHole = UIImage.Create(innerFrameNode, "EmptyAvatar", rect, UIRender.GetStyle("block_chat_empty_place"));

            // The hole for the final kept slot is remembered so UpdateAvatars can show or hide it.
            if (i + 1 == this.m_PlayerRects.Length)
            {
                this.m_LastEmptyAvatar = avatarHole;
            }

            this.m_EmptyHoles.Add(avatarHole);
        }

        // Created after the holes, so the avatars rebuilt into this node draw above the
        // placeholders.
        this.m_AvatarNode = UINode.Create(innerFrameNode, "AvatarNode", innerFrameNode.RectInLCS);

        Rect allToggleRect = new Rect(ALL_PLAYERS_TOGGLE_LEFT, ALL_PLAYERS_TOGGLE_TOP + offset, 144, 44);
        // The label's top is 10 + offset, which puts it above the toggle at 75 + offset.
        Rect allToggleLabelRect = new Rect(ALL_PLAYERS_TOGGLE_LEFT, 15 + offset - 5, 144, ALL_PLAYERS_TOGGLE_LABEL_HEIGHT);

        // Turning all-mute on or off rebuilds the avatars, because every per-player toggle takes
        // its shown state and its Condition from AllMuted.
        UIUtils.CreateToggle(innerFrameNode, allToggleRect, this.m_Table.AllMuted, (_Value) =>
        {
            this.m_Table.AllMuted = _Value;
            this.UpdateAvatars();
            if (RemoteConfig.LogPokerTableButton)
            {
                StatisticManager.LogUIButtonClick("chat_block_lock_all_players");
            }
            return true;
        });

        UIText.Create(innerFrameNode, "AllToggleLabel", allToggleLabelRect, Language.Get("CHAT_BLOCK_ALL"), labelStyle, false);

        float separatorOffset = this.m_OnPlayerRowMode ? 165 : 325;
        Rect separatorRect = new Rect(20, separatorOffset, innerFrameNode.RectInLCS.width - AVATAR_VERTICAL_OFFSET, 4);
        UIStyle separatorStyle = UIRender.GetStyle("chat_block_separator");
        UIImage.Create(innerFrameNode, "Separator", separatorRect, separatorStyle);
        float labelOffset = this.m_OnPlayerRowMode ? 14 : 4;

        Rect observersLabelRect = new Rect(separatorRect.x, separatorRect.y + labelOffset, separatorRect.width, 30);
        UIText.Create(innerFrameNode, "ObserversLabel", observersLabelRect, Language.Get("CHAT_BLOCK_FROM_LOBBY"), labelStyle, false);

        UIStyle observerPeopleLeftStyle = UIRender.GetStyle("chat_block_observers_people_left");
        UIStyle observerPeopleRightStyle = UIRender.GetStyle("chat_block_observers_people_right");

        // The observer pictures and the clickable area over them are created only when both styles
        // exist. The lock toggles below are created either way.
        if (observerPeopleLeftStyle != null && observerPeopleRightStyle != null)
        {
            Rect observersLeftImageRect = new Rect(80, 365, observerPeopleLeftStyle.SpriteSize.width, AVATAR_SIZE);
            Rect observersRightImageRect = new Rect(600 - observerPeopleRightStyle.SpriteSize.width, 365, observerPeopleRightStyle.SpriteSize.width, AVATAR_SIZE);

            // The table picture fills the gap between the two people images inside the span from
            // 80 to 600. For example, side widths of 100 and 120 give a table image at x 180 with
            // width 300, ending at 480, where the right image starts.
            Rect observersTableImageRect = new Rect(80 + observersLeftImageRect.width, 365,
                520 - observersLeftImageRect.width - observersRightImageRect.width, AVATAR_SIZE);

            UIImage.Create(this.m_ObserveresNode, "ObserverImageLeft", observersLeftImageRect, observerPeopleLeftStyle);
            UIImage.Create(this.m_ObserveresNode, "ObserverImageRight", observersRightImageRect, observerPeopleRightStyle);

            this.CreateTableImage(this.m_ObserveresNode, "TableImage", observersTableImageRect, _Table.Session.Table);

            Rect observersToggleRect = new Rect(80, 365, 500, AVATAR_SIZE);
            // This invisible toggle covers the observer pictures and acts as a second switch for
            // ObserversMuted. It rebuilds the lock icons so they show the new state.
            UIToggle.Create(this.m_ObserveresNode, "ObserversToggleImage", observersToggleRect, this.m_Table.ObserversMuted, string.Empty, UIStyle.none,
                (_Value) =>
                {
                    this.m_Table.ObserversMuted = _Value;
                    this.UpdateObserverLocks();
                    if (RemoteConfig.LogPokerTableButton)
                    {
                        StatisticManager.LogUIButtonClick("chat_block_lock_observers_image");
                    }
                });
        }

        this.m_ObserversLocks = UINode.Create(this.m_ObserveresNode, "ObserversLocks", new Rect(0, 0, innerFrameNode.RectInLCS.width, this.m_ObserveresNode.RectInLCS.height));

        // Both layers are filled once here; later changes come from the event handlers and toggle
        // callbacks.
        this.UpdateAvatars();
        this.UpdateObserverLocks();
    }


    /// <summary>
    /// The table's event handlers are removed, so the table no longer calls back into this
    /// destroyed block.
    /// </summary>
    protected override void DoDestroy()
    {
        base.DoDestroy();
        if (this.m_Table.IsNotNULL())
        {
            this.m_Table.PlayerAdded -= this.TableOnPlayerAdded;
            this.m_Table.PlayerRemoved -= this.TableOnPlayerRemoved;
        }
    }

    /// <summary>
    /// Clears and recreates the observer toggle, its label, and two lock icons, all reflecting
    /// Table.ObserversMuted. Its own toggle callback calls it again, so each change redraws the
    /// icons from the stored flag.
    /// </summary>
    private void UpdateObserverLocks()
    {
        if (this.m_Table.IsNULL() || this.m_ObserversLocks.IsNULL())
        {
            return;
        }

        this.m_ObserversLocks.RemoveAllNodes();

        Rect toggleRect = new Rect(ALL_PLAYERS_TOGGLE_LEFT, OBSERVERS_PLAYERS_TOGGLE_TOP, 144, 44);
        Rect toggleLabelRect = new Rect(ALL_PLAYERS_TOGGLE_LEFT, 400 - 65, 144, ALL_PLAYERS_TOGGLE_LABEL_HEIGHT);

        UIUtils.CreateToggle(this.m_ObserversLocks, toggleRect, this.m_Table.ObserversMuted, (_Value) =>
        {
            this.m_Table.ObserversMuted = _Value;
            this.UpdateObserverLocks();
            if (RemoteConfig.LogPokerTableButton)
            {
                StatisticManager.LogUIButtonClick("chat_block_lock_observers_toggle");
            }
            return true;
        });

        UIText.Create(this.m_ObserversLocks, "AllToggleLabel", toggleLabelRect, Language.Get("CHAT_BLOCK_SPECTATORS"), UIRender.GetStyle("block_chat_semibold_shadow"), false);

        // These lock icons have no callback, and their group ignores events, so they only display
        // the muted state.
        UINode togglesGroup = UINode.Create(this.m_ObserversLocks, "Toggles", new Rect(0, 0, 0, 0));

        UIToggle leftToggle = UIToggle.Create(togglesGroup, "PlayerLockToggle",
            new Rect(110, 380, ALL_PLAYERS_TOGGLE_LABEL_HEIGHT, 80),
            this.m_Table.ObserversMuted, string.Empty, UIRender.GetStyle("chat_block_locker_toggle"), null);

        UIToggle rightToggle = UIToggle.Create(togglesGroup, "PlayerLockToggle",
            new Rect(510, 380, ALL_PLAYERS_TOGGLE_LABEL_HEIGHT, 80),
            this.m_Table.ObserversMuted, string.Empty, UIRender.GetStyle("chat_block_locker_toggle"), null);

        leftToggle.Condition = true;
        rightToggle.Condition = true;
        togglesGroup.IgnoreEvents = true;
    }

    /// <summary>
    /// Discards and recreates the dealer and player avatars with their nick labels and lock
    /// toggles, then moves the empty holes to the current row offset. The account's own player is
    /// filtered out, so the players fill slots 1 onward in list order.
    /// </summary>
    private void UpdateAvatars()
    {
        if (this.m_Table.IsNULL() || this.m_AvatarNode.IsNULL())
        {
            return;
        }

        this.m_LastEmptyAvatar.gameObject.SetActive(this.m_Table.Session.Spectate);

        this.m_AvatarNode.RemoveAllNodes();

        float offset = this.GetRowOffset();

        Rect dealerAvatarRect = this.m_PlayerRects[0];
        dealerAvatarRect.y += offset;
        UIImage.Create(this.m_AvatarNode, "DealerAvatar", dealerAvatarRect, UIRender.GetStyle("chat_dealer_avatar"));

        // The toggle shows locked when either all-mute or dealer-mute is set. Its callback writes
        // only DealerMuted.
        UIToggle dealerLocker = UIToggle.Create(this.m_AvatarNode, "PlayerLockToggle", dealerAvatarRect, this.m_Table.AllMuted || this.m_Table.DealerMuted, string.Empty,
            UIRender.GetStyle("chat_block_locker_toggle"), (_Value) =>
            {
                this.m_Table.DealerMuted = _Value;
                if (RemoteConfig.LogPokerTableButton)
                {
                    StatisticManager.LogUIButtonClick("chat_block_lock_dealer");
                }
            });

        // Condition is cleared while AllMuted is on, matching the locked state forced in the line
        // above.
        dealerLocker.Condition = !this.m_Table.AllMuted;

        Rect dealerNickRect = new Rect(this.m_PlayerRects[0].x, this.m_PlayerRects[0].y - AVATAR_NICK_OFFSET + offset,
            this.m_PlayerRects[0].width, AVATAR_NICK_OFFSET);
        UIText.Create(this.m_AvatarNode, "DealerNick", dealerNickRect, Language.Get("DEALER"), UIRender.GetStyle("chat_block_nick_label"), false);

        PlayerBase[] players = this.m_Table.Players.Where(_Player => !_Player.Info.IsAccount).ToArray();

        for (int playerIndex = 0; playerIndex < players.Length; playerIndex++)
        {
            Rect avatarRect = this.m_PlayerRects[playerIndex + 1];
            Rect avatarImageRect = new Rect(avatarRect.x, avatarRect.y + offset, avatarRect.width, avatarRect.height);
            Rect nickLabelRect = new Rect(avatarRect.x, avatarRect.y - AVATAR_NICK_OFFSET + offset,
                avatarRect.width, AVATAR_NICK_OFFSET);
            Rect playerLockToggleRect = new Rect(avatarRect.x, avatarRect.y + offset, avatarRect.width, avatarRect.height);

            PlayerBase player = players[playerIndex];

            UIPlayerAvatar.Create(this.m_AvatarNode, "PlayerAvatar", avatarImageRect, player.Info);

            // Each callback captures its own player from this loop pass. Toggling writes only that
            // player's Muted flag, and AllMuted is left unchanged.
            UIToggle playerLocker = UIToggle.Create(this.m_AvatarNode, "PlayerLockToggle", playerLockToggleRect, this.m_Table.AllMuted || players[playerIndex].Muted, string.Empty,
                UIRender.GetStyle("chat_block_locker_toggle"), _ToggleValue =>
                {
                    if (player != null)
                    {
                        player.Muted = _ToggleValue;
                    }
                    if (RemoteConfig.LogPokerTableButton)
                    {
                        StatisticManager.LogUIButtonClick("chat_block_lock_player");
                    }
                });

            playerLocker.Condition = !this.m_Table.AllMuted;

            UIText.Create(this.m_AvatarNode, "PlayerNick", nickLabelRect, player.Info.Nick, UIRender.GetStyle("chat_block_nick_label"), false);
        }

        // Moves the existing holes instead of recreating them, so their number stays as it was in
        // Create, while their y follows an offset that may have changed since then.
        for (int playerHoleIndex = 0; playerHoleIndex < this.m_EmptyHoles.Count; playerHoleIndex++)
        {
            if (playerHoleIndex < this.m_PlayerRects.Length)
            {
                Rect emptyRect = this.m_PlayerRects[playerHoleIndex];
                emptyRect.y += offset;
                if (this.m_EmptyHoles[playerHoleIndex].IsNotNULL())
                {
                    this.m_EmptyHoles[playerHoleIndex].Rect = emptyRect;
                }
            }
        }
    }

    /// <summary>
    /// Returns 60 (the label height, reused as a shift) when all the slots to fill fit in one row
    /// of five, which moves a single row down; otherwise it returns 0. The account's own player
    /// does not need a slot. For example, 5 places give 6 slots: 5 with the account seated returns
    /// 60, and 6 without it returns 0.
    /// </summary>
    private float GetRowOffset()
    {
        if (this.m_OnPlayerRowMode)
        {
            return 0;
        }

        int placesCount = this.m_Table.Session.Table.Places + 1;
        bool hasAccount = this.m_Table.Players.FirstOrDefault(_Player => _Player.Info.IsAccount) != null;
        int rowsCount = hasAccount ? placesCount - 1 : placesCount;
        if (rowsCount <= ROW_CELLS_COUNT)
        {
            return ALL_PLAYERS_TOGGLE_LABEL_HEIGHT;
        }

        return 0;
    }

    /// <summary>
    /// Keeps the sprite's aspect ratio at the base rect's height and centers it horizontally. For
    /// example, a 200×100 sprite in (0, 0, 300, 50) becomes width 100 at x 100.
    /// </summary>
    protected Rect GetTableImageRect(Rect _BaseRect, UIStyle _ImageStyle)
    {
        float x = _ImageStyle.SpriteSize.width/_ImageStyle.SpriteSize.height*_BaseRect.height;
        return new Rect(_BaseRect.xMin + (_BaseRect.width - x)/2f, _BaseRect.yMin, x, _BaseRect.height);
    }

    /// <summary>
    /// Fills each given rect with an empty mini-avatar image. Subclasses use it to mark the seats
    /// in their table pictures.
    /// </summary>
    protected void CreatePlaceAvatars(UINode _Group, Rect[] _Rects)
    {
        UIStyle avatarStyle = UIRender.GetStyle("lobby_mini_avatar_hd");
        foreach (Rect rect in _Rects)
        {
            UIImage.Create(_Group, "avatar.empty", rect, avatarStyle);
        }
    }

    /// <summary>
    /// Any seat change triggers a full avatar rebuild, which also recomputes the row offset.
    /// </summary>
    private void TableOnPlayerRemoved(PlayerBase _Player)
    {
        Print.Log("Leave");
        this.UpdateAvatars();
    }

    private void TableOnPlayerAdded(PlayerBase _Player)
    {
        Print.Log("Enter");
        this.UpdateAvatars();
    }
}
