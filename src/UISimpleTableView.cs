/*
 * Builds a lobby card for one table: the table image, a nickname, avatar and cash column for each
 * seat, a min/max stakes block, and sit, view, play and check buttons. Create builds the fixed
 * parts and then calls UpdateView. UpdateView runs again from EnableCtrls and shows or hides each
 * part by the enabled state and by which seats are taken. The buttons are built the first time
 * UpdateView sees the card enabled. Each node in m_ScaleList is scaled by m_Phase, which
 * UpdateAnimations raises toward 1 every frame while the card is enabled, so those nodes grow in.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public abstract class UISimpleTableView : UIBaseTableView
{
    /// <summary>
    /// Unscaled side of a seat's avatar square. It is used before ScaleRect in CreatePlayers and is
    /// multiplied by Scale inside the per-seat node.
    /// </summary>
    const float AVATAR_SIZE = 76f;

    UINode m_Stakes;
    UIText m_MinStake;
    UIText m_MaxStake;
    UINode m_ViewButton;
    UINode m_PlayButton;
    UINode m_CheckButton;
    /// <summary>
    /// Set on the first CreateButtons call so the buttons are built once. UpdateView only touches
    /// the view, play and check buttons after this is true.
    /// </summary>
    bool m_ButtonsCreated;

    /// <summary>
    /// Every node whose localScale follows m_Phase: the stakes block, the seat nodes, the
    /// sit-button pivots and the three action-button nodes.
    /// </summary>
    readonly List<UINode> m_ScaleList = new List<UINode>();
    /// <summary>
    /// Filled only by CreateButtons, and only for games in AppConfig.GAMES_ID, so it can be empty
    /// while the other seat lists are full.
    /// </summary>
    readonly List<UIButton> m_SitButtons = new List<UIButton>();
    /// <summary>
    /// These seat lists are indexed by seat in PlayerPlaces order and are filled together by
    /// CreatePlayers, so index i means the same seat in each.
    /// </summary>
    readonly List<UIImage> m_Avatars = new List<UIImage>();
    readonly List<UIPlayerNick> m_PlayerNicks = new List<UIPlayerNick>();
    readonly List<UIPlayerAvatar> m_PlayerAvatars = new List<UIPlayerAvatar>();
    readonly List<UIText> m_PlayerAmounts = new List<UIText>();

    protected abstract GameID GameID { get; }
    protected abstract BetMinMax BetMinMax { get; }
    protected abstract UIStyle TableStyle { get; }
    protected abstract Vector2[] PlayerPlaces { get; }
    protected abstract UIStyle SitButtonStyle { get; }
    protected abstract Rect ViewButtonRect { get; }
    protected abstract Rect PlayButtonRect { get; }
    protected abstract float StakesVOffset { get; }

    protected UISimpleTableView() { }

    public override bool HasBuyinInfo
    {
        get { return true; }
    }

    protected override float TableWidth
    {
        get { return 500f; }
    }

    float SitButtonSize
    {
        get { return 74.4f * Scale; }
    }

    /// <summary>
    /// Unity calls this every frame, which drives the appear animation.
    /// </summary>
    void Update()
    {
        UpdateAnimations();
    }

    protected override float GetScale()
    {
        return 1f;
    }

    /// <summary>
    /// Joins without a seat (null place), unlike PlayOnPlace, which passes a seat number.
    /// </summary>
    void DoPlay()
    {
        if (!Enabled || TableInfo == null)
        {
            return;
        }

        TableManager.Instance.Play(TableInfo, null, Controller.Return, ExternalApp.Location.TABLES, false, null);
    }

    protected override void DoView()
    {
        if (!Enabled || TableInfo == null)
        {
            return;
        }

        TableManager.Instance.Observe(TableInfo, Controller.Return, ExternalApp.Location.TABLES, null);
    }

    protected override void Create(float _MaxTableWidth, float _MaxTableHeight, UILobbyController.UISettings _Settings, UIDraggable _List, UILobbyController _Controller)
    {
        base.Create(_MaxTableWidth, _MaxTableHeight, _Settings, _List, _Controller);

        // Widens the table image in HD while keeping it centred. Width 500 at scale 1.1 gives 550,
        // and x moves by (500 - 550) * 0.5 = -25. Only the height grows downward. tableOffset is
        // zero, so it adds nothing.
        float tableScale = AppConfig.IS_HD ? 1.1f : 1f;
        Vector2 tableOffset = Vector2.zero;
        Rect tableRect = new Rect(RectInLCS.x + tableOffset.x * Scale + (RectInLCS.width - RectInLCS.width * tableScale) * 0.5f, RectInLCS.y + tableOffset.y * Scale, RectInLCS.width * tableScale, RectInLCS.height * tableScale);
        UIImage.Create(Origin, "lobby_table", tableRect, TableStyle, false);

        // CreatePlayers and CreateStakes must run before UpdateView, which indexes the seat lists
        // and dereferences m_Stakes and the stake labels.
        CreatePlayers();
        CreateStakes();
        UpdateView();

        // A button with no text covering the whole card, which calls TapToTable.
        UIButton.Create(Origin, "lobby_table_button", Origin.RectInLCS, string.Empty, UIStyle.none, TapToTable, (UIButtonHoverModificator)null);
    }

    public override void EnableCtrls(bool _Enable, float _Phase = 0.01f)
    {
        // Reapplies the current m_Phase to every scaled node after the base class changes the
        // enabled state. Without this, the nodes would keep their old scale until the animation
        // ran.
        base.EnableCtrls(_Enable, _Phase);

        foreach (UINode node in m_ScaleList)
        {
            node.transform.localScale = new Vector3(m_Phase, m_Phase, 1f);
        }

        UpdateView();
    }

    protected override void UpdateView()
    {
        base.UpdateView();

        // Does nothing when there is no table or the table belongs to another game.
        if (TableInfo == null || TableInfo.GameID != GameID)
        {
            return;
        }

        // The buttons are built lazily, on the first update that finds the card enabled.
        if (Enabled)
        {
            CreateButtons();
        }

        if (m_MinStake.IsNotNULL() && m_MaxStake.IsNotNULL())
        {
            BetMinMax betMinMax = BetMinMax;
            m_MinStake.Text = Utility.StringFormat("${0}", Utility.CashToCompactString((long)betMinMax.MinBet));
            m_MaxStake.Text = Utility.StringFormat("${0}", Utility.CashToCompactString((long)betMinMax.MaxBet));
            CenterStakes();
        }

        m_Stakes.gameObject.SetActive(Enabled);

        // For each seat index i, the player whose Place equals i fills that seat. Seats with no
        // match count as empty.
        for (int i = 0; i < PlayerPlaces.Length; i++)
        {
            int place = i;
            PlayerInfo player = TableInfo.Players.FirstOrDefault(_Player => _Player.Place == place);
            bool hasPlayer = player != null;

            if (hasPlayer)
            {
                m_PlayerNicks[i].Player = player;
                m_PlayerAvatars[i].Player = player;
                m_PlayerAmounts[i].Text = Utility.StringFormat("${0}", Utility.CashToCompactString(player.DAmount));
            }

            // When enabled, a taken seat shows its nickname, avatar and cash. When disabled, a
            // taken seat shows only the plain default avatar. An empty seat shows its sit button,
            // and only while enabled.
            m_PlayerNicks[i].gameObject.SetActive(Enabled && hasPlayer);
            m_PlayerAvatars[i].gameObject.SetActive(Enabled && hasPlayer);
            m_PlayerAmounts[i].gameObject.SetActive(Enabled && hasPlayer);
            m_Avatars[i].gameObject.SetActive(!Enabled && hasPlayer);

            // Guards the case where no sit buttons were built, which happens for games outside
            // GAMES_ID or before the first enabled update.
            if (m_SitButtons.Count > i && m_SitButtons[i].IsNotNULL())
            {
                m_SitButtons[i].gameObject.SetActive(!hasPlayer && Enabled);
            }
        }

        if (m_ButtonsCreated)
        {
            // Play and check share one spot. Play shows when the table is Available and check when
            // it is not, so at most one appears. Both need the game to be in GAMES_ID. View needs
            // only Enabled.
            bool gameAvailable = Enabled && AppConfig.GAMES_ID.Contains(GameID);
            m_PlayButton.gameObject.SetActive(gameAvailable && TableInfo.Available);
            m_ViewButton.gameObject.SetActive(Enabled);
            m_CheckButton.gameObject.SetActive(gameAvailable && !TableInfo.Available);
        }
    }

    void CreateButtons()
    {
        if (m_ButtonsCreated)
        {
            return;
        }

        m_ButtonsCreated = true;

        if (AppConfig.GAMES_ID.Contains(GameID))
        {
            UIStyle sitStyle = SitButtonStyle;
            for (int i = 0; i < PlayerPlaces.Length; i++)
            {
                Vector2 position = ScalePosition(PlayerPlaces[i]);
                // A per-iteration copy, so each button's lambda keeps its own seat index and not
                // the loop variable's final value.
                int place = i;
                // The pivot is centred on the seat position and the button rect is centred on the
                // pivot's local origin, so scaling the pivot grows the button from that point. At
                // Scale 1 and position (100, 200), the pivot is (62.8, 162.8, 74.4, 74.4) and the
                // button is (-37.2, -37.2, 74.4, 74.4).
                Rect pivotRect = new Rect(position.x - 0.5f * SitButtonSize, position.y - 0.5f * SitButtonSize, SitButtonSize, SitButtonSize);
                UINode pivot = UINode.Create(Origin, "pivot", pivotRect, true);
                UIButton sitButton = UIButton.Create(pivot, "sit_buttons", new Rect(-0.5f * pivotRect.width, -0.5f * pivotRect.height, pivotRect.width, pivotRect.height), string.Empty, sitStyle,
                    () => PlayOnPlace(place), (UIButtonHoverModificator)null);
                m_SitButtons.Add(sitButton);
                m_ScaleList.Add(pivot);
            }
        }

        Rect viewRect = ScaleRect(ViewButtonRect);
        m_ViewButton = UINode.Create(Origin, "lobby_view_node", viewRect, true);
        UIButton.Create(m_ViewButton, "lobby_view_button", new Rect(-viewRect.width * 0.5f, -viewRect.height * 0.5f, viewRect.width, viewRect.height), true, true, AppConfig.IS_HD,
            Language.Get("LOBBY_VIEW_BUTTON"), null,
            AppConfig.IS_HD ? UIRender.GetStyle("lobby_view_button_blackjack_hd") : UIRender.GetStyle("lobby_view_button_blackjack"),
            DoView, UIButtonHoverModificator.AppearingEffect, null);
        m_ScaleList.Add(m_ViewButton);

        Rect playRect = ScaleRect(PlayButtonRect);
        m_PlayButton = UINode.Create(Origin, "lobby_play_node", playRect, true);
        UIButton.Create(m_PlayButton, "lobby_play_button", new Rect(-playRect.width * 0.5f, -playRect.height * 0.5f, playRect.width, playRect.height), true, true, AppConfig.IS_HD,
            Language.Get("LOBBY_PLAY_BUTTON"), null,
            AppConfig.IS_HD ? UIRender.GetStyle("lobby_play_button_blackjack_hd") : UIRender.GetStyle("lobby_play_button_blackjack"),
            DoPlay, UIButtonHoverModificator.AppearingEffect, null);
        m_ScaleList.Add(m_PlayButton);

        // The check button reuses the play button's rect. UpdateView never shows both at once.
        Rect checkRect = ScaleRect(PlayButtonRect);
        m_CheckButton = UINode.Create(Origin, "lobby_check_node", checkRect, true);
        UIButton.Create(m_CheckButton, "lobby_check_button", new Rect(-checkRect.width * 0.5f, -checkRect.height * 0.5f, checkRect.width, checkRect.height), true, true, AppConfig.IS_HD,
            Language.Get("LOBBY_PLAY_BUTTON"), null,
            AppConfig.IS_HD ? UIRender.GetStyle("lobby_check_button_blackjack_hd") : UIRender.GetStyle("lobby_check_button_blackjack"),
            DoCheck, UIButtonHoverModificator.AppearingEffect, null);
        m_ScaleList.Add(m_CheckButton);

        // Gives the new nodes the current phase if the appear animation is still running.
        // Otherwise they keep their creation scale.
        UpdateAnimations();
    }

    void DoCheck()
    {
        if (!Enabled || TableInfo == null)
        {
            return;
        }

        // A full table gets a dialog and a logged error. Otherwise IsEnoughChips checks the
        // table's minimum buy-in, and DoPlay runs only if that returns true.
        if (TableInfo.Players.Length >= TableInfo.Places)
        {
            UIDialogText.Instantiate(UIDialogModal.DEFAULT_ID, Language.Get("NOT_ENOUGH_PLACES_TITLE"), Language.Get("NOT_ENOUGH_PLACES_MESSAGE"), true, UIDialog.BehaviourType.HideIfHidden);
            StatisticManager.LogErrorMessage("NOT_ENOUGH_PLACES_MESSAGE");
        }
        else if (GameManager.instance.IsEnoughChips(TableInfo.Buyin.MinBuyin, () => { }, "NOT_ENOUGH_CHIPS_TITLE", null))
        {
            DoPlay();
        }
    }

    void UpdateAnimations()
    {
        if (m_Enabled && m_Phase < 1f)
        {
            // Grows at 4 per second, so going from 0 to 1 takes about 0.25 s. A 0.016 s frame adds
            // 0.064. Clamp01 stops at 1, after which this block is skipped.
            m_Phase = Mathf.Clamp01(m_Phase + Time.deltaTime * 4f);
            foreach (UINode node in m_ScaleList)
            {
                node.transform.localScale = new Vector3(m_Phase, m_Phase, 1f);
            }
        }
    }

    int GetStakeIconSize()
    {
        return AppConfig.IS_HD ? 12 : 18;
    }

    int GetStakePadding()
    {
        // HD gives a 12 px icon with 17 px padding. SD gives 18 px and 25 px.
        return GetStakeIconSize() + (AppConfig.IS_HD ? 5 : 7);
    }

    void CenterStakes()
    {
        float minWidth = m_MinStake.Bounding.width;
        float maxWidth = m_MaxStake.Bounding.width;
        // Centres the icon-plus-label block on the card using the wider label. SD widths 40 and 61
        // give -0.5 * (61 + 25) = -43, and then +2 gives -41, so the block starts 41 px left of
        // the centre.
        float offset = Mathf.Round(-0.5f * (Mathf.Max(minWidth, maxWidth) + GetStakePadding())) + 2f;

        Rect stakesRect = m_Stakes.Rect;
        stakesRect.x = RectInLCS.center.x + offset;
        m_Stakes.Rect = stakesRect;
    }

    void CreateStakes()
    {
        // A zero-size anchor. The min row sits above it (y = -2 - icon size) and the max row sits
        // below it (y = 2). Its x is set later by CenterStakes.
        m_Stakes = UINode.Create(Origin, "stakes", new Rect(0f, StakesVOffset + TableStyle.ContentOffset.y, 0f, 0f), false);

        UIImage.Create(m_Stakes, "lobby_table_blackjack_icon_min_stakes", new Rect(0f, -2 - GetStakeIconSize(), GetStakeIconSize(), GetStakeIconSize()), UIRender.GetStyle("lobby_table_blackjack_icon_min_stakes"), false);
        m_MinStake = UIText.Create(m_Stakes, "lobby_table_blackjack_label_min", new Rect(GetStakePadding(), -2 - GetStakeIconSize(), 150f, GetStakeIconSize()), string.Empty, UIRender.GetStyle("lobby_blackjack_table_stakes"));
        UIImage.Create(m_Stakes, "lobby_table_blackjack_icon_max_stakes", new Rect(0f, 2f, GetStakeIconSize(), GetStakeIconSize()), UIRender.GetStyle("lobby_table_blackjack_icon_max_stakes"), false);
        m_MaxStake = UIText.Create(m_Stakes, "lobby_table_blackjack_label_max", new Rect(GetStakePadding(), 2f, 150f, GetStakeIconSize()), string.Empty, UIRender.GetStyle("lobby_blackjack_table_stakes"));

        m_ScaleList.Add(m_Stakes);
    }

    void CreatePlayers()
    {
        // Holds the plain avatars shown for taken seats while the card is disabled.
        UINode defaultAvatars = UINode.Create(Origin, "default_avatars", new Rect(0f, 0f, 0f, 0f), false);
        defaultAvatars.OptimizeStrategy = UIOptimizeStrategy.Parallel;

        UINode avatarsGroup = UINode.Create(Origin, "avatars_group", new Rect(0f, 0f, 0f, 0f), false);
        avatarsGroup.OptimizeStrategy = UIOptimizeStrategy.Parallel;

        float nickHeight = 28f;
        float amountHeight = 28f;

        foreach (Vector2 place in PlayerPlaces)
        {
            // A column centred on the seat: nickname above, avatar, cash below. Seat (100, 100)
            // unscaled gives x 62, y 100 - 38 - 28 = 34, width 76 and height 132, which is then
            // passed through ScaleRect.
            Rect placeRect = ScaleRect(new Rect(place.x - AVATAR_SIZE / 2f, place.y - AVATAR_SIZE / 2f - nickHeight, AVATAR_SIZE, AVATAR_SIZE + nickHeight + amountHeight));

            UIStyle emptyAvatarStyle = AppConfig.IS_HD ? UIRender.GetStyle("lobby_mini_avatar_hd") : UIRender.GetStyle("lobby_mini_avatar_circle");
            float emptyAvatarSize = emptyAvatarStyle.SpriteSize.width;
            // The size comes from the style's sprite width times Scale, centred on the seat
            // column.
            m_Avatars.Add(UIImage.Create(defaultAvatars, "avatar.empty", new Rect(placeRect.center.x - emptyAvatarSize * 0.5f * Scale, placeRect.center.y - emptyAvatarSize * 0.5f * Scale, emptyAvatarSize * Scale, emptyAvatarSize * Scale), emptyAvatarStyle, false));

            // A zero-size node at the column centre. Its children use negative offsets, so scaling
            // it grows the seat from its centre.
            UINode avatarNode = UINode.Create(avatarsGroup, "avatar", new Rect(placeRect.center.x, placeRect.center.y, 0f, 0f), false);
            avatarNode.OptimizeStrategy = UIOptimizeStrategy.Parallel;

            // The avatar sits just under the nickname, lifted by 2 * Scale. The cash label is
            // pinned to the column's bottom edge.
            Rect avatarRect = new Rect(-placeRect.width * 0.5f, -placeRect.height * 0.5f + nickHeight * Scale - 2f * Scale, AVATAR_SIZE * Scale, AVATAR_SIZE * Scale);
            Rect nickRect = new Rect(-placeRect.width * 0.5f, -placeRect.height * 0.5f, AVATAR_SIZE * Scale, nickHeight * Scale);
            Rect amountRect = new Rect(-placeRect.width * 0.5f, placeRect.height * 0.5f - amountHeight * Scale, AVATAR_SIZE * Scale, amountHeight * Scale);

            m_PlayerAvatars.Add(UIPlayerAvatar.Create(avatarNode, "opponent_avatar", avatarRect, null, false));
            m_PlayerNicks.Add(UIPlayerNick.Create(avatarNode, "opponent_name", nickRect, null, UIRender.GetStyle("lobby_opponent_label"), false, 8));
            m_PlayerAmounts.Add(UIText.Create(avatarNode, "opponent_cash", amountRect, string.Empty, UIRender.GetStyle("lobby_opponent_label")));

            m_ScaleList.Add(avatarNode);
        }
    }

    void PlayOnPlace(int _Place)
    {
        if (!Enabled || TableInfo == null)
        {
            return;
        }

        // Sends the seat index plus one as the place number.
        TableManager.Instance.Play(TableInfo, _Place + 1, Controller.Return, ExternalApp.Location.TABLES, false, null);
    }
}
