/*
 * Shows one roulette table as a lobby card. The French table image is always drawn, with American
 * or European overlays chosen by the table type, and small placeholder avatars appear while the
 * card is disabled. When the card becomes enabled, real player nicks and avatars and the View,
 * Play and Check buttons are created once, then reused. EnableCtrls and the per-frame Update scale
 * those nodes in through m_Phase, while UpdateView switches visibility from Enabled and the table
 * info. The buttons call TableManager to create, observe or join a table, and Check first tests
 * free seats and chips.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

class UIRouletteTableView : UIBaseTableView
{
    UINode m_American;
    UINode m_European;

    UINode m_ViewButton;
    UINode m_PlayButton;
    UINode m_CheckButton;

    /// <summary>
    /// Nodes scaled together by m_Phase: the real avatar roots and the three button nodes.
    /// </summary>
    List<UINode> m_ScaleList = new List<UINode>();

    /// <summary>
    /// Five placeholder images shown while disabled. Slot i in this list, in m_PlayerNicks and in
    /// m_PlayerAvatars belongs to player i.
    /// </summary>
    List<UIImage> m_Avatars = new List<UIImage>();
    List<UIPlayerNick> m_PlayerNicks = new List<UIPlayerNick>();
    List<UIPlayerAvatar> m_PlayerAvatars = new List<UIPlayerAvatar>();

    /// <summary>
    /// One-time creation guards for the lazily built buttons and real avatars.
    /// </summary>
    bool m_ButtonsCreated = false;
    bool m_RealAvatarsCreated = false;

    public static UIRouletteTableView Create(UINode _Group, string _ID, float _MaxTableWidth, float _MaxTableHeight, UILobbyController.UISettings _Settings, UIDraggable _List, UILobbyController _Controller, TableInfo _TableInfo)
    {
        UIRouletteTableView table = UITools.CreateObject<UIRouletteTableView>(_Group, _ID);
        // TableInfo is set before Create, so the base creation and the view updates it triggers
        // can read it.
        table.TableInfo = _TableInfo;
        table.Create(_MaxTableWidth, _MaxTableHeight, _Settings, _List, _Controller);

        return table;
    }

    public override bool HasBuyinInfo
    {
        get
        {
            return false;
        }
    }

    /// <summary>
    /// Decides between Play, for an available non-tournament table, and Check for every other
    /// table.
    /// </summary>
    bool CanPlay
    {
        get
        {
            return (TableInfo.Available && !TableInfo.IsTournament);
        }
    }

    private void Update()
    {
        UpdateAnimations();
    }

    public override void EnableCtrls(bool _Enable, float _Phase = 0.01f)
    {
        // After the base call, the current m_Phase is applied to every scaled node at once, before
        // UpdateView refreshes visibility.
        base.EnableCtrls(_Enable, _Phase);

        foreach (var item in m_ScaleList)
        {
            item.transform.localScale = new Vector3(m_Phase, m_Phase, 1.0f);
        }

        UpdateView();
    }

    protected override void Create(float _MaxTableWidth, float _MaxTableHeight, UILobbyController.UISettings _Settings, UIDraggable _List, UILobbyController _Controller)
    {
        base.Create(_MaxTableWidth, _MaxTableHeight, _Settings, _List, _Controller);

        // In HD the frame is 10% larger and shifted by (-24, 10) times Scale. All table images
        // share this frame, so the overlays line up with the base image.
        float scaleMultiply = AppConfig.IS_HD ? 1.1f : 1f;
        Vector2 positionCorrection = AppConfig.IS_HD ? new Vector2(-24f, 10f) : Vector2.zero;
        Rect tableFrame = new Rect(RectInLCS.x + positionCorrection.x * Scale, RectInLCS.y + positionCorrection.y * Scale, RectInLCS.width * scaleMultiply, RectInLCS.height * scaleMultiply);

        // The French image is always the base layer. UpdateView shows the American node only for
        // American tables and the European node only for European ones, so a French table shows
        // neither.
        UIImage.Create(Origin, "lobby_roulette_table", tableFrame, AppConfig.IS_HD ? UIRender.GetStyle("lobby_table_french_hd") : UIRender.GetStyle("lobby_table_french"), false);

        m_American = UINode.Create(Origin, "american", tableFrame, false);
        UIImage.Create(m_American, "lobby_roulette_table_grid", m_American.RectInLCS, AppConfig.IS_HD ? UIRender.GetStyle("lobby_table_american_hd") : UIRender.GetStyle("lobby_table_american"), false);
        UIImage.Create(m_American, "lobby_roulette_table_wheel", m_American.RectInLCS, AppConfig.IS_HD ? UIRender.GetStyle("lobby_table_american_wheel_hd") : UIRender.GetStyle("lobby_table_american_wheel"), false);

        m_European = UINode.Create(Origin, "european", tableFrame, false);
        UIImage.Create(m_European, "lobby_roulette_table_grid", m_European.RectInLCS, AppConfig.IS_HD ? UIRender.GetStyle("lobby_table_euro_hd") : UIRender.GetStyle("lobby_table_euro"), false);

        CreateDefaultAvatars();

        // create table invisible button
        UIButton.Create(Origin, "lobby_roulette_table_button", Origin.RectInLCS, string.Empty, UIStyle.none, TapToTable);
    }

    protected override void UpdateView()
    {
        base.UpdateView();

        // Table info that is not RouletteTableInfo stops here after the base update, leaving
        // overlays, avatars and buttons as they were.
        RouletteTableInfo roulettTableInfo = TableInfo as RouletteTableInfo;
        if(roulettTableInfo == null)
        {
            return;
        }

        if (m_American.IsNotNULL())
        {
            m_American.gameObject.SetActive(roulettTableInfo.Type == RouletteType.American);
        }

        if (m_European.IsNotNULL())
        {
            m_European.gameObject.SetActive(roulettTableInfo.Type == RouletteType.European);
        }

        // Placeholders show only while disabled, one per seated player, up to the five slots.
        // Players beyond five are not shown.
        for (int i = 0; i < m_Avatars.Count; i++)
        {
            m_Avatars[i].gameObject.SetActive(!Enabled && i < roulettTableInfo.Players.Length);
        }

        // Real avatars are built the first time the card is enabled and kept afterward. The loop
        // below uses m_Avatars.Count because both sets have five slots.
        if (Enabled)
        {
            CreateRealAvatars();
        }

        if (m_RealAvatarsCreated)
        {
            for (int i = 0; i < m_Avatars.Count; i++)
            {
                bool activeCondition = Enabled && i < roulettTableInfo.Players.Length;
                m_PlayerNicks[i].gameObject.SetActive(activeCondition);
                m_PlayerAvatars[i].gameObject.SetActive(activeCondition);
                if (activeCondition)
                {
                    m_PlayerNicks[i].Player = roulettTableInfo.Players[i];
                    m_PlayerAvatars[i].Player = roulettTableInfo.Players[i];
                }
            }
        }

        // Buttons are likewise built on first enable. View shows when roulette is not in GAMES_ID,
        // in the friends view, or in MultiPlay mode. Play and Check share a spot and are exclusive
        // through CanPlay.
        if (Enabled)
        {
            CreateButtons();
        }

        if (m_ButtonsCreated)
        {
            bool hasRouletteGame = AppConfig.GAMES_ID.Contains(GameID.ROULETTE);
            m_ViewButton.gameObject.SetActive(Enabled && (!hasRouletteGame || Settings.ShowFriends || RouletteSettings.Instance.GameMode == RouletteGameMode.MultiPlay));
            bool condition = Enabled && hasRouletteGame;
            m_PlayButton.gameObject.SetActive(condition && CanPlay);
            m_CheckButton.gameObject.SetActive(condition && !CanPlay);
            // A Check button on a tournament table ignores input, and DoCheck also returns early
            // for tournaments.
            m_CheckButton.IgnoreEvents = TableInfo.IsTournament;
        }
    }

    private void CreateDefaultAvatars()
    {
        // Slots in base coordinates that ScaleRect maps to the card size, placed in a zero-size
        // parent group.
        Rect[] avatarsRects =
        {
            new Rect(62, 48, 64, 64),
            new Rect(139, 48, 64, 64),
            new Rect(220, 48, 64, 64),
            new Rect(301, 48, 64, 64),
            new Rect(382, 48, 64, 64),
        };

        UINode group = UINode.Create(Origin, "mini_group", new Rect(0.0f, 0.0f, 0.0f, 0.0f), false);
        group.OptimizeStrategy = UIOptimizeStrategy.Parallel;

        foreach (var item in avatarsRects)
        {
            m_Avatars.Add(UIImage.Create(group, "mini", ScaleRect(item), AvatarStyle, false));
        }
    }

    private void CreateRealAvatars()
    {
        if (m_RealAvatarsCreated)
        {
            return;
        }

        m_RealAvatarsCreated = true;

        // Each slot is 94 high from y 18: a 28-high nick on top and a 64-high avatar 30 units
        // lower. With a Scale of 1, slot (62, 18, 64, 94) puts its root at (94, 65), the nick at
        // (-32, -47) and the avatar at (-32, -17) from that root.
        Rect[] avatarsRects =
        {
            new Rect(62 - 0, 18, 64, 94),
            new Rect(139 - 0, 18, 64, 94),
            new Rect(220 - 0, 18, 64, 94),
            new Rect(301 - 0, 18, 64, 94),
            new Rect(382 - 0, 18, 64, 94),
        };

        UINode group = UINode.Create(Origin, "avatars_group", new Rect(0.0f, 0.0f, 0.0f, 0.0f), false);
        group.OptimizeStrategy = UIOptimizeStrategy.Parallel;

        foreach (var item in avatarsRects)
        {
            Rect corrected = ScaleRect(item);
            UINode avatarRoot = UINode.Create(group, "avatar", new Rect(corrected.center.x, corrected.center.y, 0.0f, 0.0f), false);
            avatarRoot.OptimizeStrategy = UIOptimizeStrategy.Parallel;
            m_PlayerNicks.Add(UIPlayerNick.Create(avatarRoot, "opponent_name", new Rect(-corrected.width * 0.5f, -corrected.height * 0.5f, 64 * Scale, 28 * Scale), null, AppConfig.IS_HD ? UIRender.GetStyle("lobby_opponent_label_hd") : UIRender.GetStyle("lobby_opponent_label"), false));
            m_PlayerAvatars.Add(UIPlayerAvatar.Create(avatarRoot, "opponent_avatar", new Rect(-corrected.width * 0.5f, -corrected.height * 0.5f + 30 * Scale, 64 * Scale, 64 * Scale), null, false));

            m_ScaleList.Add(avatarRoot);
        }
    }

    private void CreateButtons()
    {
        if (m_ButtonsCreated)
        {
            return;
        }

        m_ButtonsCreated = true;

        // Each node takes the scaled rect, and its button is offset by minus half its size inside
        // it. Play and Check use the same rect because only one of them is visible.
        Rect buttonsRect = new Rect(32, 369, 140, 43);
        // Rect correction
        buttonsRect = ScaleRect(buttonsRect);
        m_ViewButton = UINode.Create(Origin, "lobby_view_node", buttonsRect, true);
        UIStyle viewButtonStyle = AppConfig.IS_HD ? UIRender.GetStyle("lobby_view_button_hd") : UIRender.GetStyle("lobby_view_button");
        UIButton.Create(m_ViewButton, "lobby_view_button", new Rect(-buttonsRect.width * 0.5f, -buttonsRect.height * 0.5f, buttonsRect.width, buttonsRect.height), true, true, AppConfig.IS_HD, Language.Get("LOBBY_VIEW_BUTTON"), (_Group) =>
        {
            UIImage.Create(_Group, "lobby_view_button_icon", _Group.RectInLCS, AppConfig.IS_HD ? UIRender.GetStyle("lobby_view_button_icon_hd") : UIRender.GetStyle("lobby_view_button_icon"), false);
        }, viewButtonStyle, DoView, UIButtonHoverModificator.AppearingEffect, null);
        m_ScaleList.Add(m_ViewButton);

        buttonsRect = new Rect(185, 369, 162, 43);
        // Rect correction
        buttonsRect = ScaleRect(buttonsRect);
        m_PlayButton = UINode.Create(Origin, "lobby_play_node", buttonsRect, true);
        UIButton.Create(m_PlayButton, "lobby_play_button", new Rect(-buttonsRect.width * 0.5f, -buttonsRect.height * 0.5f, buttonsRect.width, buttonsRect.height), true, true, AppConfig.IS_HD, Language.Get("LOBBY_PLAY_BUTTON"), (_Group) =>
        {
            UIImage.Create(_Group, "lobby_play_button_icon", _Group.RectInLCS, AppConfig.IS_HD ? UIRender.GetStyle("lobby_play_button_icon_hd") : UIRender.GetStyle("lobby_play_button_icon"), false);
        }, AppConfig.IS_HD ? UIRender.GetStyle("lobby_play_button_hd") : UIRender.GetStyle("lobby_play_button"), DoPlay, UIButtonHoverModificator.AppearingEffect, null);
        m_ScaleList.Add(m_PlayButton);

        buttonsRect = new Rect(185, 369, 162, 43);
        // Rect correction
        buttonsRect = ScaleRect(buttonsRect);
        m_CheckButton = UINode.Create(Origin, "lobby_check_node", buttonsRect, true);
        UIButton.Create(m_CheckButton, "lobby_check_button", new Rect(-buttonsRect.width * 0.5f, -buttonsRect.height * 0.5f, buttonsRect.width, buttonsRect.height), true, true, AppConfig.IS_HD, Language.Get("LOBBY_PLAY_BUTTON"), (_Group) =>
        {
            UIImage.Create(_Group, "lobby_play_button_icon", _Group.RectInLCS, AppConfig.IS_HD ? UIRender.GetStyle("lobby_play_button_icon_hd") : UIRender.GetStyle("lobby_play_button_icon"), false);
        }, AppConfig.IS_HD ? UIRender.GetStyle("lobby_check_button_hd") : UIRender.GetStyle("lobby_check_button"), DoCheck, UIButtonHoverModificator.AppearingEffect, null);
        m_ScaleList.Add(m_CheckButton);

        // Gives the new nodes the current phase and sets Play or Check visibility right away.
        UpdateAnimations();
    }

    protected override void DoView()
    {
        if (!Enabled || TableInfo == null)
        {
            return;
        }

        // In single play outside the friends view a new table is created, public unless the info
        // is private; otherwise the existing table is observed.
        if (RouletteSettings.Instance.GameMode == RouletteGameMode.SinglePlay && Settings.ShowFriends == false)
        {
            TableManager.Instance.Create(TableInfo, Controller.Return, ExternalApp.Location.TABLES, !TableInfo.Private, null);
        }
        else
        {
            TableManager.Instance.Observe(TableInfo, Controller.Return, ExternalApp.Location.TABLES, null);
        }
    }

    private void DoPlay()
    {
        if (!Enabled || TableInfo == null)
        {
            return;
        }

        // Single play outside the friends view creates a table as DoView does; otherwise the
        // player joins the listed table.
        if (RouletteSettings.Instance.GameMode == RouletteGameMode.SinglePlay && Settings.ShowFriends == false)
        {
            TableManager.Instance.Create(TableInfo, Controller.Return, ExternalApp.Location.TABLES, !TableInfo.Private, null);
        }
        else
        {
            TableManager.Instance.Play(TableInfo, null, Controller.Return, ExternalApp.Location.TABLES, false, null);
        }
    }

    private void DoCheck()
    {
        if (!Enabled || TableInfo == null || TableInfo.IsTournament)
        {
            return;
        }

        // A table with no free seat shows a dialog and logs the message instead of joining.
        if (TableInfo.Players.Length >= TableInfo.Places)
        {
            UIDialogText.Instantiate(UIDialogModal.DEFAULT_ID, Language.Get("NOT_ENOUGH_PLACES_TITLE"), Language.Get("NOT_ENOUGH_PLACES_MESSAGE"), true, UIDialog.BehaviourType.HideIfHidden, false);
            StatisticManager.LogErrorMessage("NOT_ENOUGH_PLACES_MESSAGE");
            return;
        }

        // Play continues only when IsEnoughChips accepts the table's minimum buy-in; otherwise
        // nothing more happens here.
        if (GameManager.instance.IsEnoughChips(TableInfo.Buyin.MinBuyin, null, "NOT_ENOUGH_CHIPS_TITLE", null))
        {
            DoPlay();
            return;
        }
    }

    private void UpdateAnimations()
    {
        // While enabled, the phase grows by 4 per second up to 1, so a full scale-in from 0 takes
        // about a quarter second, about 0.067 per frame at 60 fps.
        if(m_Enabled && m_Phase < 1.0f)
        {
            m_Phase = Mathf.Clamp01(m_Phase + Time.deltaTime * 4.0f);

            foreach (var item in m_ScaleList)
            {
                item.transform.localScale = new Vector3(m_Phase, m_Phase, 1.0f);
            }
        }

        if (TableInfo != null)
        {
            // Play and Check visibility is checked again every frame, so it follows changes in
            // table availability.
            bool roulettePathID = Enabled && AppConfig.GAMES_ID.Contains(GameID.ROULETTE);
            if (m_PlayButton.IsNotNULL())
            {
                m_PlayButton.gameObject.SetActive(roulettePathID && CanPlay);
            }
            if (m_CheckButton.IsNotNULL())
            {
                m_CheckButton.gameObject.SetActive(roulettePathID && !CanPlay);
            }
        }
    }
}
