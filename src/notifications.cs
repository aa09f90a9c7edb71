/*
 * Defines the event objects for poker table and tournament notifications. Table events are built
 * from a server XML node, copied through a copy constructor in Clone, and passed to EventSink in
 * Invoke. Tournament events derive from ServerEventArgs, report ServerEventType.Tournaments, and
 * give a GroupId that picks their news feed group. For these events, HasValidView says which
 * UIContentStyle a view exists for, and CreateView builds a news feed row, a table popup or a
 * modal dialog to match. The win and weekly events call DeleteEvent at the start of every
 * CreateView call, before they build anything.
 */
using Network;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Xml.Serialization;
using UnityEngine;

/// <summary>
/// Adds no fields of its own, so parsing and copying happen entirely in PrivatePokerEventArgs; the
/// class only fixes which EventSink handler Invoke calls.
/// </summary>
public class SmallBlindEventArgsPrivate : PrivatePokerEventArgs
{
    public SmallBlindEventArgsPrivate(XContainer _Node) : base(_Node)
    {

    }

    public SmallBlindEventArgsPrivate(SmallBlindEventArgsPrivate _Original) : base(_Original)
    {
    }

    /// <summary>
    /// Clone goes through the copy constructor, so the result is a new object of the same concrete
    /// type and Invoke still reaches the same handler.
    /// </summary>
    public override GameEventArgs Clone()
    {
        return new SmallBlindEventArgsPrivate(this);
    }

    public override void Invoke()
    {
        EventSink.InvokeSmallBlindPrivate(this);
    }
}
/// <summary>
/// Holds no data beyond the base GameEventArgs; its only job is to send Invoke to
/// EventSink.InvokeTableClosed.
/// </summary>
public class TableClosedEventArgs : GameEventArgs
{
    public TableClosedEventArgs(XContainer _Node) : base(_Node)
    {

    }

    public TableClosedEventArgs(TableClosedEventArgs _Original) : base(_Original)
    {
    }

    public override GameEventArgs Clone()
    {
        return new TableClosedEventArgs(this);
    }

    public override void Invoke()
    {
        EventSink.InvokeTableClosed(this);
    }
}
public class TimeOutEventArgs : PokerEventArgs
{
    /// <summary>
    /// Reads both values from the single element at /R/P/C/M: WHO becomes an int and TIME a double.
    /// </summary>
    public TimeOutEventArgs(XContainer _Node) : base(_Node)
    {
        var _Elem = _Node.SelectSingleElement("/R/P/C/M");

        Who = _Elem.GetIntAttr("WHO");

        Time = _Elem.GetDoubleAttr("TIME");
    }

    /// <summary>
    /// Who and Time have private setters, so the copy constructor must copy them itself for Clone
    /// to keep the parsed values.
    /// </summary>
    public TimeOutEventArgs(TimeOutEventArgs _Original) : base(_Original)
    {
        Who = _Original.Who;
        Time = _Original.Time;
    }

    public double Time
    {
        get;
        private set;
    }

    public int Who
    {
        get;
        private set;
    }

    public override GameEventArgs Clone()
    {
        return new TimeOutEventArgs(this);
    }

    public override void Invoke()
    {
        EventSink.InvokeTimeout(this);
    }
}
/// <summary>
/// Base for invitations to tournaments of one schedule type T. Subclasses supply the texts, icon,
/// schedule, statistics ID and the DoPlay action, and this class lays out the views. The
/// parameterless constructor exists for XmlSerializer, which the XmlIgnore attributes show is in
/// use.
/// </summary>
public abstract class TournamentInviteEventArgs<T> : ServerEventArgs, IPlayerInfoProvider where T : TournamentInfo
{
    protected TournamentInviteEventArgs()
    {
    }

    /// <summary>
    /// Stores the inviting player; every view formats that player's Nick, and HasValidView rejects
    /// a null PlayerInfo.
    /// </summary>
    protected TournamentInviteEventArgs(PlayerInfo _PlayerInfo) : base(false)
    {
        PlayerInfo = _PlayerInfo;
    }

    public PlayerInfo PlayerInfo { get; set; }

    [XmlIgnore]
    public override ServerEventType Type
    {
        get
        {
            return ServerEventType.Tournaments;
        }
    }

    [XmlIgnore]
    public override int GroupId
    {
        get
        {
            return (int)NewsFeed.GroupId.Invites;
        }
    }

    /// <summary>
    /// Formatted with the inviting player's Nick for the table popup's name line; InviteText below
    /// gets the same treatment for the news feed row.
    /// </summary>
    [XmlIgnore]
    protected abstract string TableInviteText { get; }

    [XmlIgnore]
    protected abstract string InviteText { get; }

    [XmlIgnore]
    protected abstract UIStyle Icon { get; }

    /// <summary>
    /// The schedule and its Current entry must both be non-null, or HasValidView reports no view.
    /// </summary>
    [XmlIgnore]
    protected abstract TournamentSchedule<T> Schedule { get; }

    [XmlIgnore]
    public abstract string LogStatID { get; }

    protected abstract void DoPlay();

    /// <summary>
    /// Returns null when HasValidView fails. NewsFeed builds the row laid out below. Table builds a
    /// violet popup whose action opens the tournament news feed. Because HasValidView passes only
    /// these two styles, the switch covers every style that can get this far.
    /// </summary>
    public override UINode CreateView(UINode _Group, Rect _Rect, UIContentStyle _Style, int _Index)
    {
        if (!HasValidView(_Style))
        {
            return null;
        }

        switch (_Style)
        {
            case UIContentStyle.NewsFeed:
                return CreateNewsFeedView(_Group, _Rect, _Index);
            case UIContentStyle.Table:
                return UIPopupNotification.Create(_Group, "notification", _Rect, new PopupNotificationConfig
                {
                    EventType = Type,
                    Action = OpenNewsFeed,
                    BackgroundStyle = PopupNotificationConfig.VioletStyle,
                    Icon = Icon,
                    NameText = TableInviteText.StringFormat(PlayerInfo.Nick),
                    ResultText = Language.Get("NOTIFICATION_MESSAGE_PLAY").ToUpperInvariant(),
                    PlayerInfo = PlayerInfo
                });
        }

        return null;
    }

    /// <summary>
    /// A view needs a player, a schedule with a current entry, and either the NewsFeed or the Table
    /// style; a false result makes CreateView return null.
    /// </summary>
    public override bool HasValidView(UIContentStyle _Style)
    {
        return PlayerInfo != null &&
               Schedule != null &&
               Schedule.Current != null &&
               (_Style == UIContentStyle.NewsFeed ||
                _Style == UIContentStyle.Table);
    }

    /// <summary>
    /// Logs the open with the subclass's LogStatID first, then opens the news feed page filtered to
    /// tournament events.
    /// </summary>
    private void OpenNewsFeed()
    {
        StatisticManager.LogTournamentListOpen(LogStatID);

        MenuSignals.Instantiate(UISignals.PageType.NewsFeed, null, true, false, ServerEventType.Tournaments);
    }

    /// <summary>
    /// Builds a 120-high row. The 88-pixel avatar is centred vertically at y = 0.5 * (120 - 88) =
    /// 16. A play button sits on the right, and the text block fills the space between the avatar
    /// and the button.
    /// </summary>
    private UINode CreateNewsFeedView(UINode _Group, Rect _SuggestedRect, int _IndexInList)
    {
        UINode _Content = UINode.Create(_Group, "content", new Rect(_SuggestedRect.x, _SuggestedRect.y, _SuggestedRect.width, 120f));

        //Avatar
        UINewsFeedUtility.CreateFriendAvatar(_Content, new Rect(17f, 0.5f * (_Content.Rect.height - 88f), 88f, 88f), PlayerInfo);

        //Button
        string _Text = Language.Get("NOTIFICATION_MESSAGE_PLAY").ToUpperInvariant();
        
        UIStyle _Style = UIRender.GetStyle("events_box_accept_button");
        
        float _Width = _Style.CalcWidth(_Text);

        // A 100-pixel base is added to the measured text width and the sum is clamped to 100..208.
        // For example, text 60 wide gives 160, and text 150 wide gives 250, which is capped at
        // 208.
        float _ButtonWidth = Mathf.Clamp(100f + _Width, 100f, 208f);

        // The button is 14 wider than _ButtonWidth and starts at width - _ButtonWidth - 25, so its
        // right edge always ends 11 pixels from the row's edge.
        UIButton.Create(_Content, "button", new Rect(_Content.Rect.width - _ButtonWidth - 14f - 11f, 31f, _ButtonWidth + 14f, 62f), _Text, _Style, DoPlay);

        //Text
        UINode _NodeText = UINode.Create(_Content, "content", new Rect(120f, 10f, _Content.Rect.width - (24f + _ButtonWidth) - (120f + 18f), 100f));

        string _Content1 = InviteText.StringFormat(PlayerInfo.Nick);

        UIStyle _StyleContent1 = UIRender.GetStyle("news_feed_tournaments_invite_text");
        
        UISize _Advisable = (UISize)_StyleContent1.CalcSize(_Content1, _NodeText.Rect.width);

        // Centres the text, a 10-pixel gap and the 26-high friend info line inside the 100-high
        // block. The text height is capped at 70, so a 40-high text gives y = 0.5 * (100 - 36 -
        // 40) = 12.
        float _Y = 0.5f * (_NodeText.Rect.height - 26f - 10f - Mathf.Min(_Advisable.height, 70f));

        UIText _TextNode = UIText.Create(_NodeText, "text", new Rect(0f, _Y, _NodeText.Rect.width, Mathf.Min(_Advisable.height, 70f)), _Content1, _StyleContent1);

        // Only the first entry in the list keeps the text fully opaque; later entries are dimmed
        // to 0.8.
        if (_IndexInList > 0)
        {
            _TextNode.Alpha = 0.8f;
        }

        // The friend info line follows the text's actual bottom edge, so it moves up or down with
        // the capped text height.
        UINewsFeedUtility.CreateFriendInfo(_NodeText, new Rect(0f, _TextNode.Rect.yMax + 10f, _NodeText.Rect.width, 26f), PlayerInfo);

        return _Content;
    }
}
/// <summary>
/// Result of a finished tournament, whether the player won or lost. GameID and DeskType pick the
/// news feed group, the texts, the icons and the buttons. Roulette is tested before any desk type,
/// and a reward counts as a win.
/// </summary>
public class TournamentWinEventArgs : ServerEventArgs
{
    public TournamentWinEventArgs()
    {
    }

    /// <summary>
    /// The weekly and MTT arguments are optional and default to zero, null or default(DateTime) for
    /// events that are neither weekly nor MTT.
    /// </summary>
    public TournamentWinEventArgs(bool _Offline, DateTime _Date, ulong _EventID, GameID _GameID, int _Place, DeskType _DeskType, ulong _DeskID, long _Amount, string _Comment, bool _IsWeekly = false, long _WeeklyPoints = 0, int _WeeklyRank = 0, int _WeeklyPlace = 0, ulong _TotalWeeklyPoints = 0, int _TournamentID = 0, string _CategoryID = null, int _MTTRoom = 0, DateTime _MTTExpiredTime = default(DateTime)) : base(_Offline, _Date, _EventID)
    {
        GameID = _GameID;
        Place = _Place;
        DeskType = _DeskType;
        DeskID = _DeskID;
        Amount = _Amount;
        Comment = _Comment;

        IsWeekly = _IsWeekly;
        WeeklyPoints = _WeeklyPoints;
        WeeklyRank = _WeeklyRank;
        WeeklyPlace = _WeeklyPlace;
        TotalWeeklyPoints = _TotalWeeklyPoints;

        TournamentID = _TournamentID;
        CategoryID = _CategoryID;
        MTTRoom = _MTTRoom;

        MTTExpiredTime = _MTTExpiredTime;
    }

    public GameID GameID { get; set; }
    public int Place { get; set; }
    public DeskType DeskType { get; set; }
    public ulong DeskID { get; set; }
    public long Amount { get; set; }
    public string Comment { get; set; }

    public bool IsWeekly { get; set; }
    public long WeeklyPoints { get; set; }
    public int WeeklyRank { get; set; }
    public int WeeklyPlace { get; set; }

    public int TournamentID { get; set; }
    public string CategoryID { get; set; }
    public int MTTRoom { get; set; }

    /// <summary>
    /// Compared against local DateTime.Now by ShowNewsFeedButton. The default value,
    /// DateTime.MinValue, is never later than now, so it hides the MTT results button.
    /// </summary>
    public DateTime MTTExpiredTime { get; set; }

    /// <summary>
    /// Shown in the dialog only for weekly Sit'n'Go events, and only when greater than zero.
    /// </summary>
    public ulong TotalWeeklyPoints { get; set; }

    [XmlIgnore]
    public override ServerEventType Type
    {
        get
        {
            return ServerEventType.Tournaments;
        }
    }

    /// <summary>
    /// The tests run in a fixed order: roulette first, whatever its desk type, then Sit'n'Go,
    /// shootout, boost and MTT. Any desk type that matches none of these also lands in
    /// RouletteSitNGoHistory.
    /// </summary>
    [XmlIgnore]
    public override int GroupId
    {
        get
        {
            if (GameID == GameID.ROULETTE)
            {
                return (int)NewsFeed.GroupId.RouletteSitNGoHistory;
            }

            if (DeskType.IsSitnGo())
            {
                return (int)NewsFeed.GroupId.SitNGoHistory;
            }

            if (DeskType.IsShootout())
            {
                return (int)NewsFeed.GroupId.TournamentHistory;
            }

            if (DeskType.IsBoost())
            {
                return (int)NewsFeed.GroupId.BoostHistory;
            }

            if (DeskType.IsMTT())
            {
                return (int)NewsFeed.GroupId.MTTHistory;
            }

            return (int)NewsFeed.GroupId.RouletteSitNGoHistory;
        }
    }

    /// <summary>
    /// Re-scans the open multiview tables on every access, looking for one whose session's table ID
    /// equals DeskID. It returns null when there is no table view or no table matches. HasTable and
    /// ExitTable both depend on it.
    /// </summary>
    private Table Table
    {
        get
        {
            if (TableManager.Instance.HasTableView())
            {
                foreach (var Table in MultiviewManager.Instance.Views.OfType<Table>())
                {
                    var _Session = Table.Session;
                    if (_Session != null && _Session.Table != null && _Session.Table.ID == DeskID)
                    {
                        return Table;
                    }
                }
            }

            return null;
        }
    }

    /// <summary>
    /// Dialog heading with the finishing place. Roulette is handled before any desk type. Shootout
    /// also passes the round from ToShootoutRound, and unmatched desk types give an empty string.
    /// </summary>
    private string Title
    {
        get
        {
            switch (GameID)
            {
                case GameID.ROULETTE:
                    return Language.Format("NOTIFICATION_BOX_TOURNAMENT_ROULETTE_SITNGO_PLACE", Place);
            }

            if (DeskType.IsSitnGo())
            {
                return Language.Format("NOTIFICATION_BOX_TOURNAMENT_SITNGO_PLACE", Place);
            }

            if (DeskType.IsBoost())
            {
                return Language.Format("NOTIFICATION_BOX_TOURNAMENT_BOOST_PLACE", Place);
            }

            if (DeskType.IsShootout())
            {
                return Language.Format("NOTIFICATION_BOX_TOURNAMENT_SHOOTOUT_PLACE", Place, DeskType.ToShootoutRound());
            }

            if (DeskType.IsMTT())
            {
                return Language.Format("NOTIFICATION_BOX_TOURNAMENT_MTT_PLACE", Place);
            }

            return string.Empty;
        }
    }

    /// <summary>
    /// MTT shows the button only until MTTExpiredTime. Boost and roulette Sit'n'Go require their
    /// schedule's current entry to exist and be active. Every other case shows the button.
    /// </summary>
    private bool ShowNewsFeedButton
    {
        get
        {
            if (DeskType.IsMTT())
            {
                return DateTime.Now < MTTExpiredTime;
            }

            if (DeskType.IsBoost())
            {
                var _Current = TournamentManager.Instance.BoostSchedule.Current;
                return _Current != null && _Current.IsActive;
            }

            if (DeskType.IsSitnGo() && GameID == GameID.ROULETTE)
            {
                var _Current = TournamentManager.Instance.RouletteSitNGoSchedule.Current;
                return _Current != null && _Current.IsActive;
            }

            return true;
        }
    }

    private string NewsFeedButtonText
    {
        get
        {
            if (DeskType.IsMTT())
            {
                return Language.Get("TOURNAMENT_MTT_COMPLETED_RESULTS_BUTTON");
            }

            return Language.Get("MORE_TOURNAMENTS");
        }
    }

    /// <summary>
    /// Decides whether the dialog offers a play-again button. Weekly Sit'n'Go checks the weekly
    /// schedule before roulette is tested. A non-weekly, non-roulette Sit'n'Go is always active,
    /// shootout follows ShootoutEnabled, and MTT or any other type is inactive.
    /// </summary>
    private bool IsActive
    {
        get
        {
            if (DeskType.IsBoost())
            {
                var _Current = TournamentManager.Instance.BoostSchedule.Current;
                return _Current != null && _Current.IsActive;
            }

            if (DeskType.IsSitnGo())
            {
                if (IsWeekly)
                {
                    var _Current = TournamentManager.Instance.WeeklySchedule.Current;
                    return _Current != null && _Current.IsActive;
                }

                if (GameID == GameID.ROULETTE)
                {
                    var _Current = TournamentManager.Instance.RouletteSitNGoSchedule.Current;
                    return _Current != null && _Current.IsActive;
                }

                return true;
            }

            if (DeskType.IsShootout())
            {
                return TournamentManager.ShootoutEnabled;
            }

            return false;
        }
    }

    /// <summary>
    /// The exit button appears when play cannot continue, or when this event's table is open, the
    /// player placed below second and multiview is off. Active events add a play button; inactive
    /// MTT events add a tournament-list button. For example, an active Sit'n'Go at place 5 with its
    /// table open and multiview off shows both buttons, while place 1 shows only the play button.
    /// </summary>
    private UIContentButton[] DialogButtons
    {
        get
        {
            List<UIContentButton> _Result = new List<UIContentButton>();

            // IsActive queries the schedules, so it is read once here and the same value serves
            // both decisions below.
            bool _IsActive = IsActive;

            if (!_IsActive || (HasTable() && (!ShouldLeaveTable && !Account.instance.EnableMultiview)))
            {
                _Result.Add(new UIContentButton
                {
                    Delegate = () => ExitTable(_Complete: _Complete =>
                    {
                        if (Account.instance.EnableMultiview)
                        {
                            MenuTournaments.InstantiateMenuOrDialog(MenuTournaments.TableType.TOURNAMENT);
                        }
                        else
                        {
                            MenuMain.Instantiate();
                        }
                    }),
                    Type = UIContentButton.ButtonType.NeutralRadial,
                    Text = Language.Get("POKER_TUTORIAL_BUTTON_EXIT").ToUpperInvariant()
                });
            }

            if (_IsActive)
            {
                _Result.Add(new UIContentButton
                {
                    Delegate = () =>
                    {
                        // DoPlay runs only after the table exit has completed, or at once when no
                        // table is open; the statistic is logged right away in both cases.
                        ExitTable(_Complete => DoPlay());

                        StatisticManager.LogTournamentListOpen("tournament_win_lose_notification");
                    },
                    Type = UIContentButton.ButtonType.PositiveRadial,
                    Text = Language.Get("MORE_TOURNAMENTS").ToUpperInvariant()
                });
            }
            else if (DeskType.IsMTT())
            {
                _Result.Add(new UIContentButton
                {
                    Delegate = () =>
                    {
                        ExitTable(_Complete =>
                        {
                            MenuTournaments.InstantiateMenuOrDialog(MenuTournaments.TableType.TOURNAMENT);
                        });

                        StatisticManager.LogTournamentListOpen("tournament_win_lose_notification");
                    },
                    Type = UIContentButton.ButtonType.PositiveRadial,
                    Text = Language.Get("MTT_MORE_TOURNAMENTS").ToUpperInvariant()
                });
            }

            return _Result.ToArray();
        }
    }

    /// <summary>
    /// The &amp;&amp; binds tighter than ||, so this is true for any chip reward, or for a weekly
    /// event with positive points and no chips.
    /// </summary>
    private bool IsWinner
    {
        get
        {
            return Amount > 0 || 
                   IsWeekly && WeeklyPoints > 0;
        }
    }

    /// <summary>
    /// Top-two finishers get a dialog whose close action leaves the table, and they get no exit
    /// button while their table is open.
    /// </summary>
    private bool ShouldLeaveTable
    {
        get
        {
            return Place <= 2;
        }
    }

    public bool HasTable()
    {
        return Table.IsNotNULL();
    }

    /// <summary>
    /// Every style except the table popup is accepted; the Modal dialog goes through CreateView's
    /// fallback path.
    /// </summary>
    public override bool HasValidView(UIContentStyle _Style)
    {
        return _Style != UIContentStyle.Table;
    }

    /// <summary>
    /// DeleteEvent runs first for every style. NewsFeed gets the row layout, and any other style
    /// gets a modal dialog. The banner is yellow for weekly events and green otherwise, and closing
    /// the dialog leaves the table only for top-two places.
    /// </summary>
    public override UINode CreateView(UINode _Group, Rect _Rect, UIContentStyle _Style, int _Index)
    {
        DeleteEvent();

        if (_Style == UIContentStyle.NewsFeed)
        {
            return CreateNewsFeedView(_Group, _Rect, _Index);
        }

        Action _Close = null;
        if (ShouldLeaveTable)
        {
            _Close = () => ExitTable();
        }

        return UIDialogNotification.Instantiate(IsWeekly ? UIDialogNotificationContent.BannerColor.Yellow : UIDialogNotificationContent.BannerColor.Green,
                                                Title.ToUpperInvariant(),
                                                null,
                                                UIDialogNotificationContent.CreateInnerFrame(GetIconStyle(false), false, null, CreateDialogIcon),
                                                CreateDialogContent,
                                                _CloseDialog => DialogButtons,
                                                UIDialog.BehaviourType.HideIfHidden,
                                                _Close);
    }

    /// <summary>
    /// For the news feed, roulette says no reward and everything else gets one generic line. For
    /// other styles, roulette still says no reward, while other desk types insert their own title
    /// into the loss text; unmatched types give an empty string.
    /// </summary>
    private string GetLoseText(UIContentStyle _Style)
    {
        if (_Style == UIContentStyle.NewsFeed)
        {
            switch (GameID)
            {
                case GameID.ROULETTE:
                    return Language.Get("NEWS_FEED_TOURNAMENT_NOREWARD_TEXT");
            }

            return Language.Get("NEWS_FEED_TOURNAMENT_LOSE_TEXT");
        }

        switch (GameID)
        {
            case GameID.ROULETTE:
                return Language.Get("NEWS_FEED_TOURNAMENT_NOREWARD_TEXT");
        }

        if (DeskType.IsSitnGo())
        {
            return Language.Format("NOTIFICATION_TOURNAMENT_LOSE_TEXT", Language.Get("TOURNAMENTS_SITNGO_TITLE"));
        }

        if (DeskType.IsBoost())
        {
            return Language.Format("NOTIFICATION_TOURNAMENT_LOSE_TEXT", Language.Get("TOURNAMENTS_BOOST_TITLE_SHORT"));
        }

        if (DeskType.IsShootout())
        {
            return Language.Format("NOTIFICATION_TOURNAMENT_LOSE_TEXT", Language.Get("TOURNAMENTS_SHOOTOUT_TITLE"));
        }

        if (DeskType.IsMTT())
        {
            return Language.Format("NOTIFICATION_TOURNAMENT_LOSE_TEXT", Language.Get("TOURNAMENTS_MTT_TITLE_SHORT"));
        }

        return string.Empty;
    }

    /// <summary>
    /// Only weekly Sit'n'Go events with a positive TotalWeeklyPoints add the personal info strip,
    /// which takes the bottom 80 pixels of the icon rect.
    /// </summary>
    private void CreateDialogIcon(UINode _Parent, Rect _Rect)
    {
        if (IsWeekly && DeskType.IsSitnGo() && TotalWeeklyPoints > 0)
        {
            UIWeeklyTournamentPersonalInfo.Create(_Parent, "tournament_personal_info",
                                                    new Rect(_Rect.x, _Rect.yMax - 80f, _Rect.width, 80f),
                                                    TotalWeeklyPoints, WeeklyRank, WeeklyPlace);
        }
    }

    /// <summary>
    /// Insets the rect by 15 on the left and right, so a 400-wide rect becomes 370, and returns
    /// that inset rect. A winner gets the reward title in the top half and reward strings in the
    /// bottom half; a loser gets the loss text filling the whole area.
    /// </summary>
    private Rect CreateDialogContent(UINode _Parent, Rect _Rect)
    {
        _Rect = new RectOffset(15, 15, 0, 0).Remove(_Rect);

        UINode _TextsNode = UINode.Create(_Parent, "texts", _Rect);
        
        var _HalfHeight = _TextsNode.RectInLCS.height / 2f;

        if (IsWinner)
        {
            UIText.Create(_TextsNode, "title",
                            new Rect(0, 0, _TextsNode.RectInLCS.width, _HalfHeight),
                            Language.Get("DAILY_QUESTS_DIALOG_REWARD").ToUpperInvariant(), UIRender.GetStyle("notification_value_yellow"));

            var _Rewards = new List<string>();

            // The chips line is always added first for a winner; the weekly points line follows
            // only when the points are positive.
            _Rewards.Add(Language.Format("NOTIFICATION_MESSAGE_CHIPS_COUNT", Utility.ToDisplayCurrencyString(Amount)));

            if (IsWeekly && WeeklyPoints > 0)
            {
                _Rewards.Add(Language.Format("TOURNAMENTS_WEEKLY_POINTS_TEXT", WeeklyPoints));
            }

            UITournamentRewardString.Create(_TextsNode, "tournament_reward_string",
                                                new Rect(0, _HalfHeight, _TextsNode.RectInLCS.width, _HalfHeight),
                                                _Rewards.ToArray(),
                                                UIRender.GetStyle("notification_tournament_reward_text"),
                                                true);
        }
        else
        {
            UIText.Create(_TextsNode, "text",
                            _TextsNode.RectInLCS,
                            GetLoseText(UIContentStyle.Modal).ToUpperInvariant(), UIRender.GetStyle("notification_text"));
        }

        return _Rect;
    }

    /// <summary>
    /// When the matching table is open, it quits to the menu and passes the callback along.
    /// Otherwise the callback runs at once with true, so the caller's follow-up happens in both
    /// cases.
    /// </summary>
    private void ExitTable(Action<bool> _Complete = null)
    {
        var _Table = Table;

        if (_Table.IsNotNULL())
        {
            _Table.QuitToMenu(false, false, _Complete: _Complete);
        }
        else
        {
            _Complete?.Invoke(true);
        }
    }

    /// <summary>
    /// Fills the shared news feed template. The first entry gets the player's avatar and the result
    /// button text. Winners get a reward description, with Amount and WeeklyPoints cast to int;
    /// losers get an extra loss line.
    /// </summary>
    private UINode CreateNewsFeedView(UINode _Group, Rect _SuggestedRect, int _IndexInList)
    {
        return UINewsFeedUtility.CreateNewsFeedView(_Group, _SuggestedRect,
                                                        GetIconStyle(true),
                                                        _Content =>
                                                        {
                                                            const float _ScaleFactor = 0.8f;

                                                            float _TextOffset = 0f;

                                                            if (_IndexInList == 0)
                                                            {
                                                                // Narrow rows slide the avatar left. At width 250,
                                                                // (250 - 274) * 0.8 gives -19.2; from width 274 up
                                                                // the result clamps to 0. Adding 92 then puts the
                                                                // text at 72.8 and 92 respectively.
                                                                _TextOffset = Mathf.Min(0f, (_Content.RectInLCS.width - 274f) * _ScaleFactor);

                                                                UIPlayerAvatar2.Create(_Content, "avatar", new Rect(_TextOffset, 9f, 82f, 82f), Color.white, Account.instance.Info, false);

                                                                _TextOffset += 82f + 10f;
                                                            }

                                                            string _Text = String.Empty;

                                                            if (DeskType.IsSitnGo())
                                                            {
                                                                _Text = GameID == GameID.ROULETTE ? Language.Get("NEWS_FEED_TOURNAMENTS_TEXT_ROULETTE") : Language.Get("NEWS_FEED_TOURNAMENTS_TEXT_SITNGO");
                                                            }
                                                            else if (DeskType.IsBoost())
                                                            {
                                                                _Text = Language.Get("NEWS_FEED_TOURNAMENTS_TEXT_BOOST");
                                                            }
                                                            else if (DeskType.IsShootout())
                                                            {
                                                                _Text = Language.Get("NEWS_FEED_TOURNAMENTS_TEXT_SHOOTOUT");
                                                            }
                                                            else if (DeskType.IsMTT())
                                                            {
                                                                _Text = Language.Get("NEWS_FEED_TOURNAMENTS_TEXT_MTT");
                                                            }

                                                            UIStyle _Style = UIRender.GetStyle("news_feed_item_text_small");

                                                            // The small text is measured at the remaining width
                                                            // and capped at 48. _TextOffsetY = -0.5 * (h - 24)
                                                            // shifts the lines up by 12 at the cap and by 0 at a
                                                            // height of 24.
                                                            var _TextHeight = Mathf.Min(_Style.CalcHeight(_Text, _Content.Rect.width - _TextOffset, true), 48f);

                                                            float _TextOffsetY = -0.5f * (_TextHeight - 24f);

                                                            if (!IsWinner)
                                                            {
                                                                _TextOffsetY -= 20f;
                                                                UIText.Create(_Content, "loose_text", new Rect(_TextOffset, 0 + 28f + 28f + _TextHeight + _TextOffsetY, _Content.Rect.width - _TextOffset, 22f), GetLoseText(UIContentStyle.NewsFeed), UIRender.GetStyle("news_feed_item_additional_text"));
                                                            }

                                                            // Shootout uses its own place format with the round;
                                                            // every other desk type, MTT included, uses the
                                                            // Sit'n'Go place format.
                                                            UIText.Create(_Content, "text", new Rect(_TextOffset, 0 + 26f + _TextOffsetY, _Content.Rect.width - _TextOffset, 28f), DeskType.IsShootout() ? Language.Format("NEWS_FEED_TOURNAMENTS_PLACE_SHOOTOUT", Place, DeskType.ToShootoutRound()) : Language.Format("NEWS_FEED_TOURNAMENTS_PLACE_SITNGO", Place), UIRender.GetStyle("news_feed_item_text"));
                                                            UIText.Create(_Content, "text_small", new Rect(_TextOffset, 0 + 28f + 28f + _TextOffsetY, _Content.Rect.width - _TextOffset, _TextHeight), _Text, _Style);
                                                        },
                                                        _IndexInList == 0 && ShowNewsFeedButton ? NewsFeedButtonText : null,
                                                        NewsFeedButtonAction, (IsWinner) ? new RewardDescription(){Chips = (int)Amount, WeeklyPoints = IsWeekly ? (int)WeeklyPoints : 0} : null,
                                                        NotificationButtonStyle.GREEN);
    }

    /// <summary>
    /// Roulette is tested first. Sit'n'Go, boost and shootout have their own icons, and every
    /// remaining desk type falls through to the MTT icon.
    /// </summary>
    private UIStyle GetIconStyle(bool _Small)
    {
        switch (GameID)
        {
            case GameID.ROULETTE:
                return AtlasManager.instance.PrefetchNotificationIcon("notification_tournament_roulette", _Small);
        }

        if (DeskType.IsSitnGo())
        {
            return AtlasManager.instance.PrefetchNotificationIcon("notification_tournament_sitngo_win", _Small);
        }

        if (DeskType.IsBoost())
        {
            return AtlasManager.instance.PrefetchNotificationIcon("notification_tournament_boost", _Small);
        }

        if (DeskType.IsShootout())
        {
            return AtlasManager.instance.PrefetchNotificationIcon("notification_tournament_shootout_win", _Small);
        }

        return AtlasManager.instance.PrefetchNotificationIcon("notification_tournament_mtt", _Small);
    }

    /// <summary>
    /// For MTT, a processing overlay is shown while GetMTTResult is requested. Both the success and
    /// the error callback remove it, and the reply opens the results dialog if the tournament has
    /// finished, or the rating dialog if not. Other desk types go to DoPlay.
    /// </summary>
    private void NewsFeedButtonAction()
    {
        if (DeskType.IsMTT())
        {
            UIProcessing.Instantiate();
            GameClient.instance.Send(new global::Network.Packets.GetMTTResult(TournamentID, CategoryID, MTTRoom, _Info =>
            {
                UIProcessing.DestroyInstance();

                if (_Info.Finished)
                {
                    UIDialogMTTTournamentResults.Instantiate(_Info);
                }
                else
                {
                    UIDialogMTTTournamentRating.Instantiate(_Info);
                }
            },
                _Err =>
                {
                    UIProcessing.DestroyInstance();
                    Print.LogError(_Err);
                }));
        }
        else
        {
            DoPlay();
        }
    }

    /// <summary>
    /// Opens the entry dialog for the desk type, passing GameID so the Sit'n'Go dialog can tell
    /// roulette apart. MTT and unmatched types do nothing here; IsActive is false for MTT, so the
    /// play button never calls this for MTT.
    /// </summary>
    private void DoPlay()
    {
        if (DeskType.IsSitnGo())
        {
            UIDialogSitnGo.Instantiate(GameID);
        }
        else if (DeskType.IsBoost())
        {
            UIDialogBoostTournament.Instantiate();
        }
        else if (DeskType.IsShootout())
        {
            UIDialogShootout.Instantiate();
        }
    }
}
/// <summary>
/// Weekly tournament result with a place, points and a rank. A null Rank means no view at all, and
/// the table popup also needs the previous weekly schedule.
/// </summary>
public class WeeklyTournamentFinishedEventArgs : ServerEventArgs
{
    public WeeklyTournamentFinishedEventArgs()
    {
    }

    public WeeklyTournamentFinishedEventArgs(bool _Offline, DateTime _DateTime, ulong _EventID, int _TournamentId, ulong _Points, int _Place, WeeklyTournamentRank _Rank) : base(_Offline, _DateTime, _EventID)
    {
        TournamentId = _TournamentId;
        Points = _Points;
        Place = _Place;
        Rank = _Rank;
    }

    public int TournamentId { get; set; }
    public ulong Points { get; set; }
    public int Place { get; set; }
    public WeeklyTournamentRank Rank { get; set; }

    [XmlIgnore]
    public override ServerEventType Type
    {
        get
        {
            return ServerEventType.Tournaments;
        }
    }

    [XmlIgnore]
    public override int GroupId
    {
        get
        {
            return (int)NewsFeed.GroupId.WeeklyHistory;
        }
    }

    /// <summary>
    /// DeleteEvent runs before the Rank check, so even a call that returns null still deletes the
    /// event. The table popup takes its cup icon and title from the previous weekly schedule and
    /// opens the tournament news feed.
    /// </summary>
    public override UINode CreateView(UINode _Group, Rect _Rect, UIContentStyle _Style, int _IndexInList)
    {
        DeleteEvent();
        if (Rank == null)
        {
            return null;
        }

        switch (_Style)
        {
            case UIContentStyle.NewsFeed:
                return CreateNewsFeedView(_Group, _Rect, _IndexInList);
            case UIContentStyle.Table:
                {
                    if (TournamentManager.Instance.WeeklySchedule.Previous == null)
                    {
                        return null;
                    }

                    return UIPopupNotification.Create(_Group, "notification", _Rect, new PopupNotificationConfig
                    {
                        EventType = Type,
                        Action = () => MenuSignals.Instantiate(UISignals.PageType.NewsFeed, null, true, false, ServerEventType.Tournaments),
                        BackgroundStyle = PopupNotificationConfig.VioletStyle,
                        Icon = TournamentManager.Instance.WeeklySchedule.Previous.GetCupIcon(),
                        NameText = TournamentManager.Instance.WeeklySchedule.Previous.Title,
                        SecondaryText = Language.Get("NOTIFICATION_TOURNAMENT_WEEKLY_SUBTITLE").ToUpperInvariant()
                    });
                }
        }

        return null;
    }

    /// <summary>
    /// Uses the same null checks as CreateView, so callers can test for a view before CreateView
    /// deletes the event.
    /// </summary>
    public override bool HasValidView(UIContentStyle _Style)
    {
        if (Rank == null)
        {
            return false;
        }

        switch (_Style)
        {
            case UIContentStyle.NewsFeed:
                return true;
            case UIContentStyle.Table:
                {
                    if (TournamentManager.Instance.WeeklySchedule.Previous != null)
                    {
                        return true;
                    }
                    break;
                }
        }

        return false;
    }

    /// <summary>
    /// The row takes its icon from the rank. The reward carries the rank's chips, gold and a single
    /// property in a one-element array.
    /// </summary>
    private UINode CreateNewsFeedView(UINode _Group, Rect _SuggestedRect, int _IndexInList)
    {
        return UINewsFeedUtility.CreateNewsFeedView(_Group, _SuggestedRect,
                                                    Rank.GetIcon(),
                                                    _Content =>
                                                    {
                                                        UIText.Create(_Content, "text", new Rect(0f, 0f + 26f, _Content.Rect.width, 28f), Language.Format("NEWS_FEED_TOURNAMENTS_PLACE_WEEKLY", Place), UIRender.GetStyle("news_feed_item_text"));
                                                        UIText.Create(_Content, "text_small", new Rect(0f, 0f + 28f + 28f, _Content.Rect.width, 24f), Language.Get("NEWS_FEED_TOURNAMENTS_TEXT_WEEKLY"), UIRender.GetStyle("news_feed_item_text_small"));
                                                    },
                                                    _Arguments: new RewardDescription
                                                    {
                                                        Chips = Rank.RewardChips,
                                                        Gold = Rank.RewardGold,
                                                        Properties = new string[] { Rank.RewardProperty }
                                                    });
    }
}
