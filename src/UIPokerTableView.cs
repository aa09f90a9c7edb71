/*
 * Builds and animates one poker table card in the lobby: a scaled table image with nine chairs,
 * labels that depend on the table kind (pro, boost, tournament or regular), seat avatars and a
 * play/view button. Create lays out the card's nodes once and sorts them into four fade lists.
 * Update then advances m_Phase each frame, and UpdateAnimations fades those lists in staggered
 * time windows. Pro tables also run a separate stakes counter animation, triggered when the card's
 * scale crosses 0.9. UpdateView, called from EnableCtrls, fills labels, wires the button to DoPlay
 * or DoView and maps TableInfo.Players onto chairs through GetSeatIndices.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

class UIPokerTableView : UIBaseTableView
{
    /// <summary>
    /// Unscaled side of a seat avatar box, also used as the width of its nick and amount labels;
    /// Scale or ScaleRect converts it to screen units.
    /// </summary>
    const float AVATAR_SIZE = 76;

    /// <summary>
    /// Unscaled size of the table area; Create passes it through ScaleRect to get tableRect, whose
    /// center anchors the chairs.
    /// </summary>
    const float POKER_HEIGHT = 329;
    const float POKER_WIDTH = 588;

    /// <summary>
    /// Phase windows in seconds of m_Phase, since Update adds Time.deltaTime: list A fades in over
    /// 0 to 0.1, B over 0.1 to 0.2, B1 over 0.2 to 0.4 and C over 0.5 to 0.9, so labels appear
    /// first, then list B, then seat avatars, then the play button.
    /// </summary>
    const float PHASE_START_A = 0.0f;
    const float PHASE_END_A = 0.1f;

    const float PHASE_START_B = 0.1f;
    const float PHASE_END_B = 0.2f;

    const float PHASE_START_B1 = 0.2f;
    const float PHASE_END_B1 = 0.4f;

    const float PHASE_START_C = 0.5f;
    const float PHASE_END_C = 0.9f;

    /// <summary>
    /// PHASE_START_D0 is the lower clamp of every local phase and the start value of m_StakesPhase;
    /// PHASE_END_D0 is how long, in seconds, the stakes digits spin.
    /// </summary>
    const float PHASE_START_D0 = 0.01f;
    const float PHASE_END_D0 = 0.5f;

    /// <summary>
    /// Compact-number prefixes that ChangeCounter cycles through alongside digits.
    /// </summary>
    readonly string[] m_Prefixes = Utility.GetCurrentCompactStringPrefixes();
    /// <summary>
    /// Total intro length; Update stops advancing m_Phase once it reaches this value, which equals
    /// the end of the last window (C).
    /// </summary>
    float m_AllAnimTime = PHASE_END_C;

    /// <summary>
    /// Center points and box sizes of the nine seats in unscaled units, in the same order as the
    /// chairs created in Create; CreatePlayers converts each to a top-left rect.
    /// </summary>
    Rect[] m_PlayerRects;

    /// <summary>
    /// Which of these labels exist depends on the table kind chosen in Create; unused ones stay
    /// null and every writer checks IsNotNULL first.
    /// </summary>
    UIText m_SpeedLabel;
    UIText m_StakesLabel;
    UIText m_BuyinLabel;
    UIText m_PotLabel;
    UIText m_TournamentNameLabel;

    UIButton m_PlayButton;
    UIImage m_TableLogo;
    UIText m_JackpotText;

    /// <summary>
    /// Fade groups read by UpdateAnimations; each node is shown or hidden with m_Enabled and given
    /// the alpha of its window, and B1 nodes are also scaled.
    /// </summary>
    List<UINode> m_AnimListA = new List<UINode>();
    List<UINode> m_AnimListB = new List<UINode>();
    List<UINode> m_AnimListB1 = new List<UINode>();
    List<UINode> m_AnimListC = new List<UINode>();

    /// <summary>
    /// Per-seat lists filled with one entry per m_PlayerRects entry, so index i refers to the same
    /// seat in all of them and in m_Seats; UpdateView depends on this alignment.
    /// </summary>
    List<UIImage> m_Avatars = new List<UIImage>();
    List<UIImage> m_Seats = new List<UIImage>();
    List<UIPlayerNick> m_PlayerNicks = new List<UIPlayerNick>();
    List<UIPlayerAvatar> m_PlayerAvatars = new List<UIPlayerAvatar>();
    List<UIText> m_PlayerAmounts = new List<UIText>();

    /// <summary>
    /// State of the pro stakes animation: m_PrevScale is the last GetScale value, used to detect an
    /// upward crossing of 0.9; m_StakesPhase runs from 0.01 to 1 while active and rests at 0 or 1
    /// otherwise; m_StakesNode holds the pro buy-in and stakes labels and is null on other tables.
    /// </summary>
    float m_PrevScale = 1;
    float m_StakesPhase;
    UINode m_StakesNode;

    /// <summary>
    /// TableInfo must be set before Create runs, because Create's layout and style choices read it.
    /// </summary>
    public static UIPokerTableView Create(UINode _Group, string _ID, float _MaxTableWidth, float _MaxTableHeight, UILobbyController.UISettings _Settings, UIDraggable _List, UILobbyController _Controller, TableInfo _TableInfo)
    {
        UIPokerTableView view = UITools.CreateObject<UIPokerTableView>(_Group, _ID);
        view.TableInfo = _TableInfo;
        view.Create(_MaxTableWidth, _MaxTableHeight, _Settings, _List, _Controller);

        return view;
    }

    public override bool HasBuyinInfo
    {
        get { return true; }
    }

    /// <summary>
    /// Picks the play or view button style from CanPlay, with the _hd variant on HD builds.
    /// </summary>
    UIStyle ButtonStyle
    {
        get { return UIRender.GetStyle("lobby_" + (CanPlay ? "play" : "view") + "_pokertable_button" + (AppConfig.IS_HD ? "_hd" : String.Empty)); }
    }

    /// <summary>
    /// Jackpot line for boost tournament tables, formatted with the tournament pot; any other table
    /// gets null, which UpdateView writes into m_JackpotText as is.
    /// </summary>
    string TableJackpotText
    {
        get
        {
            PokerTournamentTableInfo tournamentInfo = TableInfo as PokerTournamentTableInfo;
            if (tournamentInfo == null) return null;
            if (!tournamentInfo.IsBoost) return null;
            return Language.Format("POKER_TOURNAMENT_BOOST_TABLE_TEXT", new object[]
            {
                Utility.ToDisplayCurrencyString(tournamentInfo.TournamentPot, false, false, true, true)
            });
        }
    }

    /// <summary>
    /// Shootout desks show their round number, sit-and-go and MTT desks the compact pot; other
    /// desks and non-tournament tables get an empty string, so the ToUpperInvariant call in
    /// UpdateLebels always receives a string.
    /// </summary>
    string TournamentPotText
    {
        get
        {
            PokerTournamentTableInfo tournamentInfo = TableInfo as PokerTournamentTableInfo;
            if (tournamentInfo == null) return string.Empty;
            switch (tournamentInfo.DeskType)
            {
                case DeskType.SHOOTOUT_ROUND_1: case DeskType.SHOOTOUT_ROUND_2: case DeskType.SHOOTOUT_ROUND_3:
                    return Language.Format("TOURNAMENTS_ROUND", new object[] { tournamentInfo.DeskType.ToShootoutRound() });
                case DeskType.SITNGO: case DeskType.MTT:
                    return Language.Format("TOURNAMENTS_POT", new object[] { Utility.CashToCompactString(tournamentInfo.TournamentPot) });
                default:
                    return string.Empty;
            }
        }
    }

    /// <summary>
    /// Title for the tournament-name label; other desk types give an empty string.
    /// </summary>
    string TournamentName
    {
        get
        {
            switch (TableInfo.DeskType)
            {
                case DeskType.SHOOTOUT_ROUND_1: case DeskType.SHOOTOUT_ROUND_2: case DeskType.SHOOTOUT_ROUND_3:
                    return Language.Get("TOURNAMENTS_SHOOTOUT_TITLE");
                case DeskType.SITNGO:
                    return Language.Get("TOURNAMENTS_SITNGO_TITLE");
                case DeskType.MTT:
                    return  Language.Get("TOURNAMENTS_MTT_TITLE_SHORT");
                default:
                    return string.Empty;
            }
        }
    }

    /// <summary>
    /// Party styling takes precedence over VIP or pro styling, and each choice has an HD variant;
    /// TableStyleRight follows the same order.
    /// </summary>
    UIStyle TableStyleLeft
    {
        get
        {
            string styleName;
            if (this.TableInfo.IsParty)
            {
                styleName = AppConfig.IS_HD ? "lobby_table_party_left_hd" : "lobby_table_party_left";
            }
            else if (TableInfo.IsVip || TableInfo.IsPro)
            {
                styleName = AppConfig.IS_HD ? "lobby_table_poker_left_vip_hd" : "lobby_table_poker_left_vip";
            }
            else
            {
                styleName = AppConfig.IS_HD ? "lobby_table_poker_left_hd" : "lobby_table_poker_left";
            }
            return UIRender.GetStyle(styleName);
        }
    }

    UIStyle TableStyleRight
    {
        get
        {
            string styleName;
            if (this.TableInfo.IsParty)
            {
                styleName = AppConfig.IS_HD ? "lobby_table_party_right_hd" : "lobby_table_party_right";
            }
            else if (TableInfo.IsVip || TableInfo.IsPro)
            {
                styleName = AppConfig.IS_HD ? "lobby_table_poker_right_vip_hd" : "lobby_table_poker_right_vip";
            }
            else
            {
                styleName = AppConfig.IS_HD ? "lobby_table_poker_right_hd" : "lobby_table_poker_right";
            }
            return UIRender.GetStyle(styleName);
        }
    }

    /// <summary>
    /// VIP or pro tables use the vip chair sprite, others the plain one, each with an HD variant.
    /// </summary>
    UIStyle ChairStyle
    {
        get { return UIRender.GetStyle(TableInfo.IsVip || TableInfo.IsPro ? AppConfig.IS_HD ? "lobby_table_poker_chair_vip_hd" : "lobby_table_poker_chair_vip" : AppConfig.IS_HD ? "lobby_table_poker_chair_hd" : "lobby_table_poker_chair"); }
    }

    /// <summary>
    /// Logo priority: the party logo from TournamentManager for party poker tables, then boost,
    /// then the poker logo (VIP skin when enabled globally), and the omaha logo for any other game
    /// id.
    /// </summary>
    UIStyle TableLogoStyle
    {
        get
        {
            if (TableInfo.IsParty && TableInfo is PokerTableInfo)
            {
                PokerTableInfo tInfo = TableInfo as PokerTableInfo;
                return TournamentManager.Instance.GetPartyLogo(tInfo.PartyType);
            }
            if (TableInfo.IsBoost)
            {
                return AppConfig.IS_HD ? UIRender.GetStyle("lobby_table_boost_logo_hd") : UIRender.GetStyle("lobby_table_boost_logo");
            }
            if (TableInfo.GameID == GameID.POKER)
            {
                if (VipManager.instance.VipSkinEnabled)
                {
                    return AppConfig.IS_HD ? UIRender.GetStyle("lobby_table_poker_logo_vip_hd") : UIRender.GetStyle("lobby_table_poker_logo_vip");
                }
                return AppConfig.IS_HD ? UIRender.GetStyle("lobby_table_poker_logo_hd") : UIRender.GetStyle("lobby_table_poker_logo");
            }

            return AppConfig.IS_HD ? UIRender.GetStyle("lobby_table_omaha_logo_hd") : UIRender.GetStyle("lobby_table_omaha_logo");
        }
    }

    /// <summary>
    /// Insets applied with Remove to the table rect to place the logo. Equal negative top and
    /// positive bottom values, as for boost (-10, 10), move the rect by 10 along y without changing
    /// its height; the SD party offset shrinks it by 170 in width and 200 in height.
    /// </summary>
    RectOffset TableLogoOffset
    {
        get
        {
            if (TableInfo.IsParty)
            {
                return AppConfig.IS_HD ? new RectOffset(0, 0, 20, 25) : new RectOffset(85, 85, 95, 105);
            }
            if (TableInfo.IsBoost)
            {
                return new RectOffset(0, 0, -10, 10);
            }
            if (TableInfo.IsTournament)
            {
                return AppConfig.IS_HD ? new RectOffset(0, 0, -12, 12) : new RectOffset(0, 0, -18, 18);
            }
            return new RectOffset(0, 0, 0, 0);
        }
    }

    /// <summary>
    /// A table is playable only when it is available; tournament tables whose DeskType has an
    /// integer value of 3 or less are view-only.
    /// </summary>
    bool CanPlay
    {
        get
        {
            if (!TableInfo.Available) return false;
            if (TableInfo is PokerTournamentTableInfo)
            {

                if ((int) ((TableInfo as PokerTournamentTableInfo).DeskType) <= 3) return false;
            }
            return true;
        }
    }

    /// <summary>
    /// m_Phase only advances while enabled and below m_AllAnimTime, so the intro plays once and
    /// UpdateAnimations then stops being called from here; the stakes animation runs every frame
    /// regardless.
    /// </summary>
    void Update()
    {
        if (m_Enabled)
        {
            if (m_Phase < m_AllAnimTime)
            {
                m_Phase = Mathf.Clamp(m_Phase + Time.deltaTime, 0.0f, m_AllAnimTime);
                UpdateAnimations();
            }
        }
        UpdateStakesAnimation();
    }

    /// <summary>
    /// Refreshes contents and applies the new enabled state at once; without the explicit
    /// UpdateAnimations call, a card whose intro had already finished would keep its nodes' active
    /// state, because Update only animates while m_Phase is below m_AllAnimTime.
    /// </summary>
    public override void EnableCtrls(bool _Enable, float _Phase = 0.01f)
    {
        base.EnableCtrls(_Enable, _Phase);

        UpdateView();
        UpdateAnimations();
    }

    /// <summary>
    /// Converts m_Phase into one local phase per window. Example: at m_Phase 0.3, lists A and B are
    /// at 1, B1 at 0.5 (half alpha and half size) and C at the 0.01 floor.
    /// </summary>
    void UpdateAnimations()
    {
        float phaseA = CalculateLocalPhase(PHASE_START_A, PHASE_END_A);
        float phaseB = CalculateLocalPhase(PHASE_START_B, PHASE_END_B);
        float phaseB1 = CalculateLocalPhase(PHASE_START_B1, PHASE_END_B1);
        float phaseC = CalculateLocalPhase(PHASE_START_C, PHASE_END_C);

        foreach (UINode node in m_AnimListA)
        {
            node.gameObject.SetActive(m_Enabled);
            node.Color = new Color(1, 1, 1, phaseA);
        }
        foreach (UINode node in m_AnimListB)
        {
            node.gameObject.SetActive(m_Enabled);
            node.Color = new Color(1, 1, 1, phaseB);
        }
        foreach (UINode node in m_AnimListB1)
        {
            node.gameObject.SetActive(m_Enabled);
            node.Color = new Color(1, 1, 1, phaseB1);
            // Avatar nodes grow from 0.01 to full size together with their fade.
            node.transform.localScale = new Vector3(phaseB1, phaseB1, 1);
        }
        foreach (UINode node in m_AnimListC)
        {
            node.gameObject.SetActive(m_Enabled);
            node.Color = new Color(1, 1, 1, phaseC);
        }
    }

    /// <summary>
    /// Pro tables only: when the card's scale rises through 0.9 the animation restarts at 0.01;
    /// m_PrevScale is stored each frame, so the restart fires once per crossing.
    /// </summary>
    void UpdateStakesAnimation()
    {
        if (TableInfo.IsPro && m_StakesNode.IsNotNULL())
        {
            float scale = GetScale();
            if (scale >= PHASE_END_C && m_PrevScale < PHASE_END_C)
            {
                m_StakesPhase = PHASE_START_D0;
            }
            m_PrevScale = scale;
            // Runs until the clamp pins m_StakesPhase at 1, which ends the animation until the
            // next crossing.
            if (m_StakesPhase > 0 && m_StakesPhase < 1)
            {
                m_StakesPhase = Mathf.Clamp(m_StakesPhase + Time.deltaTime, PHASE_START_D0, 1);
                PokerTableInfo tableInfo = TableInfo as PokerTableInfo;
                if (tableInfo != null)
                {
                    // Pulse: scaling rises from 1 to 1.15 during the first 0.1 s, holds, and falls
                    // back between 0.9 and 1.0. Example: m_StakesPhase 0.05 gives 1 + 0.15 * 0.5 =
                    // 1.075; 0.95 gives 1 + 0.15 * (1 - 0.5) = 1.075; 1 gives exactly 1.
                    float scaling = 1.0f + 0.15f * (Mathf.Clamp01(m_StakesPhase / PHASE_START_B) - Mathf.Clamp01((m_StakesPhase - PHASE_END_C) / PHASE_START_B));
                    // Counter phase goes from 0 at m_StakesPhase 0.01 to 1 at 0.51, so the digits
                    // spin for half a second and then show the real values.
                    float phase = Mathf.Clamp01((m_StakesPhase - PHASE_START_D0) / PHASE_END_D0);
                    m_StakesNode.transform.localScale = new Vector3(scaling, scaling, 1);
                    // Texts are rebuilt each frame from the real bets and buy-ins and then
                    // scrambled by ChangeCounter; at phase 1 the scramble leaves them unchanged.
                    m_StakesLabel.Text = GetStakesText(ChangeCounter(Utility.TwoBetsString(tableInfo.MinBet, tableInfo.MaxBet), phase));
                    m_BuyinLabel.Text = GetBuyInText(ChangeCounter(Utility.TwoBetsString(tableInfo.Buyin.MinBuyin, tableInfo.Buyin.MaxBuyin), phase));
                }
            }
        }
    }

    /// <summary>
    /// Scrambles each digit and each single-character compact prefix by an offset that depends on
    /// _Phase, keeping other characters. Both offsets wrap around at _Phase 1, so the input comes
    /// back unchanged.
    /// </summary>
    string ChangeCounter(string _Str, float _Phase)
    {
        for (int i = 0; i < _Str.Length; ++i)
        {
            float phase = _Phase;
            string symbolStr = _Str.Substring(i, 1);
            int intValue = 0;
            if (int.TryParse(symbolStr, out intValue))
            {
                // Digit offset is an even step from 0 to 10. Example: digit 7 at phase 0.5 becomes
                // (7 + 2 * 2) % 10 = 1; at phase 1 it becomes (7 + 10) % 10 = 7.
                intValue += (int) (phase * 5) * 2;
                intValue %= 10;
                // Rebuilds the string around position i; a single digit replaces a single digit,
                // so later indices stay valid.
                _Str = (i > 0 ? _Str.Substring(0, i) : string.Empty) + intValue + (i < _Str.Length - 1 ? _Str.Substring(i + 1, _Str.Length - 1 - i) : string.Empty);
            }
            else if (Array.Exists(m_Prefixes, r => r.Equals(symbolStr)))
            {
                // Finds the position of the character in m_Prefixes; the Array.Exists check above
                // guarantees a match.
                int prefixIdx = 0;
                for (int j = 0; j < m_Prefixes.Length; j++)
                {
                    if (m_Prefixes[j] == symbolStr)
                    {
                        prefixIdx = j;
                        break;
                    }
                }
                // The offset steps from 0 up to the prefix count as phase rises; the 0.99 factor
                // stops it from passing the count at phase 1. Example with 4 prefixes and index 1:
                // phase 1 gives (int)(0.99 * 5) + 1 = 5, and 5 % 4 = 1, the original prefix.
                intValue = (int) (0.99f * phase * (m_Prefixes.Length + 1)) + prefixIdx;
                intValue %= m_Prefixes.Length;
                _Str = (i > 0 ? _Str.Substring(0, i) : string.Empty) + m_Prefixes[intValue] + (i < _Str.Length - 1 ? _Str.Substring(i + 1, _Str.Length - 1 - i) : string.Empty);
            }
        }
        return _Str;
    }

    /// <summary>
    /// Maps m_Phase onto [_MinValue, _MaxValue] and clamps the result to 0.01..1, so faded nodes
    /// keep a tiny alpha and scale instead of zero. Example: window 0.5..0.9 at m_Phase 0.7 gives
    /// 0.5.
    /// </summary>
    float CalculateLocalPhase(float _MinValue, float _MaxValue)
    {
        float globalInterval = _MaxValue - _MinValue;
        float localPhase = (m_Phase - _MinValue) / globalInterval;
        localPhase = Mathf.Clamp(localPhase, PHASE_START_D0, 1.0f);
        return localPhase;
    }

    /// <summary>
    /// Builds the card's children: table images and chairs, kind-specific labels, seat avatars, a
    /// full-card tap button and the play button. Nodes meant to fade in are added to the animation
    /// lists here; layout values are unscaled and go through ScaleRect.
    /// </summary>
    protected override void Create(float _MaxTableWidth, float _MaxTableHeight, UILobbyController.UISettings _Settings, UIDraggable _List, UILobbyController _Controller)
    {
        base.Create(_MaxTableWidth, _MaxTableHeight, _Settings, _List, _Controller);

        // Seeds m_PrevScale so that a card already at full scale does not trigger the stakes
        // animation on its first frame.
        m_PrevScale = GetScale();

        // Vertical layout shift, 10 on SD and -8 on HD; the table rect's y becomes ceil(0.5 * (118
        // + 2 * addY)), which is 69 on SD and 51 on HD.
        float addY = AppConfig.IS_HD ? -8 : 10;
        Rect tableRect = ScaleRect(new Rect(Mathf.Ceil(6), Mathf.Ceil(0.5f * (118 + 2 * addY)), POKER_WIDTH, POKER_HEIGHT));

        // Zero-size pivot at the table center; chairs and table halves are placed relative to it.
        UINode table = UINode.Create(Origin, "table", new Rect(tableRect.center.x, tableRect.center.y, 0, 0), false);

        // Adds a chair at an offset from the pivot, rotated by _Angle, and records it in m_Seats
        // in creation order.
        Action<float, float, float> setChair = (float _X, float _Y, float _Angle) =>
        {
            UIImage chair = UIImage.Create(table, "chair", new Rect(_X, _Y, 0, 0), ChairStyle, false);
            chair.transform.localRotation = Quaternion.Euler(0, 0, _Angle);
            if (m_Seats != null) m_Seats.Add(chair);
        };

        // Nine chairs, mirrored left to right, in the same order as m_PlayerRects, so chair i and
        // seat i match; HD scales offsets by 0.67 and moves them by 2 along y.
        float scaling = AppConfig.IS_HD ? 0.67f : 1;
        float addPos = AppConfig.IS_HD ? 2 : 0;
        setChair(107 * scaling, -123 * scaling + addPos, -175);
        setChair(220 * scaling, -83 * scaling + addPos, -136);
        setChair(247 * scaling, 33 * scaling + addPos, -78);
        setChair(154 * scaling, 115 * scaling + addPos, -15);
        setChair(0 * scaling, 125 * scaling + addPos, 0);
        setChair(-154 * scaling, 115 * scaling + addPos, 15);
        setChair(-247 * scaling, 33 * scaling + addPos, 78);
        setChair(-220 * scaling, -83 * scaling + addPos, 136);
        setChair(-107 * scaling, -123 * scaling + addPos, 175);

        // Table rect centered on the pivot, then moved 21 along y.
        Rect tRect = ScaleRect(new Rect(-tableRect.width * 0.5f, -tableRect.height * 0.5f, tableRect.width, tableRect.height));
        tRect.y += 21;

        // The left half ends and the right half starts at the center of tRect, so the two sprites
        // meet there.
        UIImage.Create(table, "lobby_poker_table_left", new Rect(tRect.center.x - TableStyleLeft.SpriteSize.width, tRect.center.y - TableStyleLeft.SpriteSize.height * 0.5f, TableStyleLeft.SpriteSize.width, TableStyleLeft.SpriteSize.height), TableStyleLeft, false);
        UIImage.Create(table, "lobby_poker_table_right", new Rect(tRect.center.x, tRect.center.y - TableStyleLeft.SpriteSize.height * 0.5f, TableStyleRight.SpriteSize.width, TableStyleRight.SpriteSize.height), TableStyleRight, false);
        
        // Pro tables get no logo; m_TableLogo stays null and UpdateView skips it.
        if (!TableInfo.IsPro)
        {
            m_TableLogo = UIImage.Create(table, "lobby_poker_table_logo", TableLogoOffset.Remove(tRect), TableLogoStyle, false);
        }

        // Reference point for label layout, with the same y as the table rect: 69 on SD, 51 on HD.
        Vector2 point = new Vector2(5 + 6, 0.5f * (118 + 2 * addY));

        // VIP and pro labels sit 2 units further along y.
        float addBalanceY = (TableInfo.IsVip || TableInfo.IsPro) ? 2 : 0;

        // Exactly one label layout is built, chosen in the order pro, boost, tournament, regular.
        if (TableInfo.IsPro)
        {
            // Pro labels sit in one scaled node so that UpdateStakesAnimation can pulse them
            // together; they are not in any fade list.
            m_StakesNode = UINode.Create(Origin, "scale", ScaleRect(new Rect(point.x + 150 + 140, point.y + 111 + 17 + addBalanceY + 39, 0, 0)), false);
            UIImage.Create(m_StakesNode, "buyin.bg", ScaleRect(new Rect(-140, -39, 280, 36)), AppConfig.IS_HD ? UIRender.GetStyle("lobby_poker_table_label_background_hd") : UIRender.GetStyle("lobby_poker_table_label_background"), false);
            m_BuyinLabel = UIText.Create(m_StakesNode, "buyin", ScaleRect(new Rect(-139, -37, 280, 32)), string.Empty, UIRender.GetStyle("lobby_poker_table_buyin_pro"));
            UIImage.Create(m_StakesNode, "speed.bg", ScaleRect(new Rect(-140, 3, 280, 36)), AppConfig.IS_HD ? UIRender.GetStyle("lobby_poker_table_label_background_hd") : UIRender.GetStyle("lobby_poker_table_label_background"), false);
            m_StakesLabel = UIText.Create(m_StakesNode, "speed", ScaleRect(new Rect(-139, 5, 280, 32)), string.Empty, UIRender.GetStyle("lobby_poker_table_stakes_pro"));
        }
        else if (TableInfo.IsBoost)
        {
            // Boost tables show only the jackpot line, filled later by UpdateView, and it fades in
            // with list B.
            Rect doubletapRect = new Rect(point.x + 136, point.y + (AppConfig.IS_HD ? 200 : 194), 300, 45);
            m_JackpotText = UIText.Create(Origin, "doubletap", ScaleRect(doubletapRect), string.Empty, UIRender.GetStyle("lobby_boost_table_doubletap"));
            m_AnimListB.Add(m_JackpotText);
        }
        else if (TableInfo.IsTournament)
        {
            // Tournament tables show pot and name in list A, and a tap hint with its background in
            // list B.
            Rect potRect = ScaleRect(new Rect(point.x + 226, point.y + (AppConfig.IS_HD ? 103 : 106), 120, 22));
            UIImage potBg = UIImage.Create(Origin, "po.bg", potRect, AppConfig.IS_HD ? UIRender.GetStyle("lobby_poker_table_label_background_hd") : UIRender.GetStyle("lobby_poker_table_label_background"), false);
            m_PotLabel = UIText.Create(Origin, "pot", potRect, string.Empty, UIRender.GetStyle("lobby_poker_table_tournament_pot"));
            m_AnimListA.Add(potBg);
            m_AnimListA.Add(m_PotLabel);

            Rect nameRect = new Rect(point.x + 136, point.y + (AppConfig.IS_HD ? 178 : 167), 300, 40);
            m_TournamentNameLabel = UIText.Create(Origin, "tournament_name", ScaleRect(nameRect), string.Empty, AppConfig.IS_HD ? UIRender.GetStyle("lobby_poker_table_tournament_name_hd") : UIRender.GetStyle("lobby_poker_table_tournament_name"));
            m_AnimListA.Add(m_TournamentNameLabel);

            Rect doubletapRect = new Rect(point.x + 141, point.y + (AppConfig.IS_HD ? 205 : 194), 290, 40);
            UIImage doubletapBg = UIImage.Create(Origin, "doubletap.bg", ScaleRect(new RectOffset(0, 0, 8, 6).Remove(doubletapRect)), AppConfig.IS_HD ? UIRender.GetStyle("lobby_poker_table_label_background_hd") : UIRender.GetStyle("lobby_poker_table_label_background"), false);
            UIText dobutapLabel = UIText.Create(Origin, "doubletap", ScaleRect(doubletapRect), Language.Get("LOBBY_POKER_TABLE_DOUBLETAP"), UIRender.GetStyle("lobby_poker_table_doubletap_tournament"));
            m_AnimListB.Add(doubletapBg);
            m_AnimListB.Add(dobutapLabel);
        }
        else
        {
            // Regular and party tables get buy-in and speed boxes in list A and a tap hint in list
            // B; party tables move the hint further along y.
            UIImage buyinBg = UIImage.Create(Origin, "buyin.bg", ScaleRect(new Rect(point.x + 158, point.y + 111 + addBalanceY, 120, 28)), AppConfig.IS_HD ? UIRender.GetStyle("lobby_poker_table_label_background_hd") : UIRender.GetStyle("lobby_poker_table_label_background"), false);
            m_BuyinLabel = UIText.Create(Origin, "buyin", ScaleRect(new Rect(point.x + 159, point.y + 113 + addBalanceY, 120, 25)), string.Empty, UIRender.GetStyle("lobby_poker_table_buyin"));
            m_AnimListA.Add(buyinBg);
            m_AnimListA.Add(m_BuyinLabel);

            UIImage speedBg = UIImage.Create(Origin, "speed.bg", ScaleRect(new Rect(point.x + 293, point.y + 111 + addBalanceY, 120, 28)), AppConfig.IS_HD ? UIRender.GetStyle("lobby_poker_table_label_background_hd") : UIRender.GetStyle("lobby_poker_table_label_background"), false);
            m_SpeedLabel = UIText.Create(Origin, "speed", ScaleRect(new Rect(point.x + 294, point.y + 113 + addBalanceY, 120, 25)), string.Empty, UIRender.GetStyle("lobby_poker_table_speed"));
            m_AnimListA.Add(m_SpeedLabel);
            m_AnimListA.Add(speedBg);

            Rect doubletapRect = new Rect(point.x + 136, point.y + (AppConfig.IS_HD ? 200 : 194) + 5, 300, 45);
            if (TableInfo.IsParty)
            {
                doubletapRect.y += AppConfig.IS_HD ? 30 : 20;
            }
            UIText dobutapLabel = UIText.Create(Origin, "doubletap", ScaleRect(doubletapRect), Language.Get("LOBBY_POKER_TABLE_DOUBLETAP"), TableInfo.IsParty ? UIRender.GetStyle("lobby_party_table_doubletap") : UIRender.GetStyle("lobby_poker_table_doubletap"));
            m_AnimListB.Add(dobutapLabel);
        }

        // Seat rects hold center points; only the HD set is nudged to match the HD chair
        // positions.
        float size = 130;
        if (!AppConfig.IS_HD)
        {
            m_PlayerRects = new Rect[]
            {
                new Rect(109, addY - 142, AVATAR_SIZE, size),
                new Rect(235, addY - 96, AVATAR_SIZE, size),
                new Rect(267, addY + 40, AVATAR_SIZE, size),
                new Rect(159, addY + 138, AVATAR_SIZE, size),
                new Rect(0, addY + 148, AVATAR_SIZE, size),
                new Rect(-159, addY + 138, AVATAR_SIZE, size),
                new Rect(-267, addY + 40, AVATAR_SIZE, size),
                new Rect(-235, addY - 96, AVATAR_SIZE, size),
                new Rect(-109, addY - 142, AVATAR_SIZE, size),
            };
        }
        else
        {
            m_PlayerRects = new Rect[]
            {
                new Rect(114, addY - 142 - 8, AVATAR_SIZE, size),
                new Rect(250, addY - 96 - 7, AVATAR_SIZE, size),
                new Rect(288.5f, addY + 40 + 3, AVATAR_SIZE, size),
                new Rect(170.5f, addY + 138 + 9, AVATAR_SIZE, size),
                new Rect(0, addY + 148 + 9, AVATAR_SIZE, size),
                new Rect(-170.5f, addY + 138 + 9, AVATAR_SIZE, size),
                new Rect(-288.5f, addY + 40 + 3, AVATAR_SIZE, size),
                new Rect(-250, addY - 96 - 7, AVATAR_SIZE, size),
                new Rect(-114, addY - 142 - 8, AVATAR_SIZE, size),
            };
        }

        // Must run after m_PlayerRects is assigned, since CreatePlayers iterates it.
        CreatePlayers();

        // Invisible button covering the whole card, expanded by 25 on HD, that calls TapToTable.
        UIButton.Create(Origin, "lobby_poker_table", AppConfig.IS_HD ? Utility.ExpandRect(Origin.RectInLCS, 25) : Origin.RectInLCS, string.Empty, UIStyle.none, () => TapToTable());

        CreateButtons();

        // Pro labels get their text once here; UpdateView refreshes them again whenever the card
        // is enabled.
        if (TableInfo.IsPro)
        {
            UpdateLebels(TableInfo as PokerTableInfo);
        }
    }

    /// <summary>
    /// Fills whichever labels this table kind created and skips null ones. Pro buy-in and stakes
    /// are wrapped in the localized templates, while other buy-ins are upper-cased as is.
    /// </summary>
    void UpdateLebels(PokerTableInfo _Info)
    {
        if (_Info == null) return;

        if (m_SpeedLabel.IsNotNULL()) m_SpeedLabel.Text = _Info.SpeedToString().ToUpperInvariant();

        if (m_StakesLabel.IsNotNULL()) m_StakesLabel.Text = GetStakesText(_Info.BlindsToString());

        if (m_BuyinLabel.IsNotNULL())
        {
            if (TableInfo.IsPro)
            {
                m_BuyinLabel.Text = GetBuyInText(_Info.Buyin.ToString().ToUpperInvariant());
            }
            else
            {
                m_BuyinLabel.Text = _Info.Buyin.ToString().ToUpperInvariant();
            }
        }
        if (m_PotLabel.IsNotNULL()) m_PotLabel.Text = TournamentPotText.ToUpperInvariant();
        if (m_TournamentNameLabel.IsNotNULL()) m_TournamentNameLabel.Text = TournamentName.ToUpperInvariant();
    }

    /// <summary>
    /// The localized template receives the value plus two colour strings, half-transparent white
    /// and opaque white.
    /// </summary>
    string GetBuyInText(string _Value)
    {
        return Language.Format("LOBBY_POKER_TABLE_PRO_BUYINS", new object[] { _Value, "#FFFFFF7F", "#FFFFFFFF" });
    }

    string GetStakesText(string _Value)
    {
        return Language.Format("LOBBY_POKER_TABLE_PRO_STAKES", new object[] { _Value, "#FFFFFF7F", "#FFFFFFFF" });
    }

    /// <summary>
    /// Non-poker table infos stop after the base update. Labels and the button are refreshed only
    /// when enabled, while chairs and seat placeholders are updated in every case.
    /// </summary>
    protected override void UpdateView()
    {
        base.UpdateView();
        PokerTableInfo tableInfo = TableInfo as PokerTableInfo;
        if (tableInfo == null)
        {
            return;
        }

        if (m_TableLogo.IsNotNULL())
        {
            m_TableLogo.ImageStyle = TableLogoStyle;
        }

        if (m_JackpotText.IsNotNULL())
        {
            m_JackpotText.Text = TableJackpotText;
        }

        if (Enabled)
        {
            UpdateLebels(tableInfo);

            if (m_PlayButton.IsNotNULL())
            {
                // When neither poker nor omaha is among the app's games the button always
                // observes; otherwise CanPlay chooses between play and observe.
                if (AppConfig.GAMES_ID.Contains(GameID.POKER) || AppConfig.GAMES_ID.Contains(GameID.OMAHA))
                {
                    if (CanPlay)
                    {
                        m_PlayButton.Text = Language.Get("LOBBY_PLAY_BUTTON").ToUpperInvariant();
                        m_PlayButton.Action = () => DoPlay();
                    }
                    else
                    {
                        m_PlayButton.Text = Language.Get("LOBBY_VIEW_BUTTON").ToUpperInvariant();
                        m_PlayButton.Action = () => DoView();
                    }
                }
                else
                {
                    m_PlayButton.Text = Language.Get("LOBBY_VIEW_BUTTON").ToUpperInvariant();
                    m_PlayButton.Action = () => DoView();                    
                }
                // The style follows CanPlay alone.
                m_PlayButton.Style = ButtonStyle;
            }
        }
        // Chair i is visible only when it is among the seats used for this table size.
        List<int> seatIndices = GetSeatIndices(tableInfo.Places);
        for (int i = 0; i < m_Seats.Count; i++)
        {
            m_Seats[i].gameObject.SetActive(seatIndices.Contains(i));
        }
        for (int i = 0; i < m_Avatars.Count; i++)
        {
            // The player index is the position of seat i in seatIndices. Example: 5 places gives
            // {0, 4, 8, 2, 6}, so seat 8 shows Players[2] and seat 1 gets -1 and no player;
            // indices past Players.Length also give null.
            int pIdx = seatIndices.FindIndex(_Seat => _Seat == i);
            PlayerInfo pInfo = pIdx >= 0 && pIdx < tableInfo.Players.Length ? tableInfo.Players[pIdx] : null;

            // The empty placeholder shows for any occupied seat, while avatar, nick and amount
            // show only when enabled.
            m_Avatars[i].gameObject.SetActive(pInfo != null);
            m_PlayerAvatars[i].gameObject.SetActive(Enabled && pInfo != null);
            m_PlayerNicks[i].gameObject.SetActive(Enabled && pInfo != null);
            m_PlayerAmounts[i].gameObject.SetActive(Enabled && pInfo != null);

            if (Enabled && pInfo != null)
            {
                m_PlayerAvatars[i].Player = pInfo;
                m_PlayerNicks[i].Player = pInfo;
                m_PlayerAmounts[i].Text = string.Format("${0}", Utility.CashToCompactString(pInfo.DAmount));
            }
        }
    }

    /// <summary>
    /// Order in which players fill chairs: 3 places use chairs 1, 4, 7; 5 places use 0, 4, 8, 2, 6;
    /// any other count uses the nine-chair order, so every chair is shown.
    /// </summary>
    List<int> GetSeatIndices(int _Places)
    {

        switch (_Places)
        {
            case 3:
                return new List<int>() { 1, 4, 7 };
            case 5:
                return new List<int>() { 0, 4, 8, 2, 6 };
            default:
                return new List<int>() { 0, 4, 8, 2, 6, 1, 7, 3, 5 };
        }
    }

    /// <summary>
    /// For each seat rect, creates a placeholder image in one group and a node with avatar, nick
    /// and amount in another, appending to the four per-seat lists in lockstep; each node joins
    /// list B1 so it fades and grows in.
    /// </summary>
    private void CreatePlayers()
    {
        UINode avatarGroup = UINode.Create(Origin, "default_avatars", new Rect(RectInLCS.width * 0.5f, RectInLCS.height * 0.5f, 0, 0), false);
        avatarGroup.OptimizeStrategy = UIOptimizeStrategy.Parallel;
        UINode avatars = UINode.Create(Origin, "avatars_group", new Rect(RectInLCS.width * 0.5f, RectInLCS.height * 0.5f, 0, 0), false);
        avatars.OptimizeStrategy = UIOptimizeStrategy.Parallel;
        foreach (Rect rect in m_PlayerRects)
        {
            // Converts the stored center point into a top-left rect before scaling.
            Rect pRect = new Rect(rect.x - 0.5f * rect.width, rect.y - 0.5f * rect.height, rect.width, rect.height);
            Rect scaledRect = ScaleRect(pRect);

            UIStyle avatarStyle = AppConfig.IS_HD ? UIRender.GetStyle("lobby_mini_avatar_hd") : UIRender.GetStyle("lobby_mini_avatar");
            float avatarSize = avatarStyle.SpriteSize.width;
            // The placeholder is centered on the seat and sized from the mini-avatar sprite width
            // times Scale.
            m_Avatars.Add(UIImage.Create(avatarGroup, "avatar.empty", new Rect(scaledRect.center.x - avatarSize * 0.5f * Scale, scaledRect.center.y - avatarSize * 0.5f * Scale, avatarSize * Scale, avatarSize * Scale), AvatarStyle, false));

            UINode node = UINode.Create(avatars, "avatar", new Rect(scaledRect.center.x, scaledRect.center.y, 0, 0), false);
            node.OptimizeStrategy = UIOptimizeStrategy.Parallel;

            float labelHeight = 27 * Scale;
            // Inside the node, the nick label sits above the avatar box and the amount label below
            // it.
            Rect avatarRect = new Rect(-scaledRect.width * 0.5f, -scaledRect.height * 0.5f + labelHeight, AVATAR_SIZE * Scale, AVATAR_SIZE * Scale);
            Rect labelRect = new Rect(-scaledRect.width * 0.5f, -AVATAR_SIZE * Scale * 0.5f - labelHeight, AVATAR_SIZE * Scale, labelHeight);
            Rect balanceRect = new Rect(-scaledRect.width * 0.5f, AVATAR_SIZE * Scale * 0.5f, AVATAR_SIZE * Scale, labelHeight);
            m_PlayerAvatars.Add(UIPlayerAvatar.Create(node, "opponent_avatar", avatarRect, null, false));
            m_PlayerNicks.Add(UIPlayerNick.Create(node, "opponent_name", labelRect, null, UIRender.GetStyle("lobby_opponent_label"), false, 8));
            m_PlayerAmounts.Add(UIText.Create(node, "opponent_cash", balanceRect, string.Empty, UIRender.GetStyle("lobby_opponent_amount")));

            m_AnimListB1.Add(node);
        }
    }

    /// <summary>
    /// The play button starts with the play style and no action; UpdateView sets its text, action
    /// and final style. It joins list C, so it fades in last.
    /// </summary>
    private void CreateButtons()
    {
        string styleName = "lobby_play_pokertable_button" + (AppConfig.IS_HD ? "_hd" : String.Empty);
        UIStyle style = UIRender.GetStyle(styleName);
        Rect rect = new Rect(300 - style.SpriteSize.width * 0.5f, Origin.RectInLCS.yMin + 7 + (AppConfig.IS_HD ? -10 : 10), style.SpriteSize.width, style.SpriteSize.height);
        m_PlayButton = UIButton.Create(Origin, "playButton", ScaleRect(rect), string.Empty, style, null);
        if (this.TableInfo.IsPro)
        {
            // Pro tables add a crown image as a child of the button.
            var crownStyle = UIRender.GetStyle("lobby_play_pokertable_button_crown");
            UIImage.Create(m_PlayButton, "crown", ScaleRect(new Rect(0, 18, rect.width, crownStyle.SpriteSize.height)), crownStyle, false);
        }
        m_AnimListC.Add(m_PlayButton);
    }

    /// <summary>
    /// Ignored while disabled, since the button's Action, once set by UpdateView, is not cleared
    /// when the card is disabled.
    /// </summary>
    void DoPlay()
    {
        if (!Enabled) return;
        TableManager.Instance.Play(this.TableInfo, null, Controller.Return, ExternalApp.Location.TABLES);
    }

    /// <summary>
    /// Same guard as DoPlay; opens the table as an observer.
    /// </summary>
    override protected void DoView()
    {
        if (!Enabled) return;
        TableManager.Instance.Observe(this.TableInfo, Controller.Return, ExternalApp.Location.TABLES);
    }
}
