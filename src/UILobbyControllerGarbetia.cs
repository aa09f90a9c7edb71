/*
 * Poker lobby controller that keeps table filters (seats, speed, full and empty flags, VIP,
 * difficulty, category) in per-game PokerSettings, re-requests the table list from the server when
 * a filter changes, and shows the reply. Which request is sent depends on the pro flag and the
 * account's desk selection type. Each reply carries the timestamp of its refresh so late or
 * outdated replies are dropped, and the server's start table ID becomes the default table.
 * Registered IUIPokerTableFilter views are told of empty-flag, difficulty and category changes,
 * and private tables are built from the current settings and category.
 */
using System.Collections.Generic;
using System.Linq;

public class UILobbyControllerGarbetia : UILobbyController
{
    public enum FilterButtonType
    {
        Seats,
        Speed,
        FullTables,
        EmptyTables,
        VIPTables,
        Back,
    }

    /// <summary>
    /// ulong.MaxValue means no default table; each successful reply overwrites it with its start
    /// table ID.
    /// </summary>
    ulong m_DefaultTableID = ulong.MaxValue;

    /// <summary>
    /// Stays INVALID until Init runs, and Settings is looked up by this ID, so Init must come
    /// before anything reads Settings.
    /// </summary>
    GameID m_GameID = GameID.INVALID;
    public override GameID GameID { get { return m_GameID; } }

    /// <summary>
    /// Looked up again on every access rather than cached.
    /// </summary>
    protected virtual PokerSettings Settings { get { return GameSettings.Get<PokerSettings>(GameID); } }

    /// <summary>
    /// True only when friends are hidden, account info is loaded, the selection type is Inserts and
    /// the current category is a PokerCategory marked pro; any failing step gives false.
    /// </summary>
    public override bool IsPro
    {
        get
        {
            if (ShowFriends)
            {
                return false;
            }

            if (Account.instance.Info == null)
            {
                return false;
            }

            if (Account.instance.Info.PokerDesksSelectionType != PokerDeskSelectionType.Inserts)
            {
                return false;
            }

            PokerCategory pokerCategory = Categories.Current as PokerCategory;

            if (pokerCategory == null)
            {
                return false;
            }

            return pokerCategory.IsPro;
        }
    }

    /// <summary>
    /// The base rule comes first; pro views additionally need RemoteConfig.PrivateProTablesEnabled.
    /// </summary>
    public override bool ShowCreatePrivateTables
    {
        get
        {
            if (!base.ShowCreatePrivateTables)
            {
                return false;
            }
            if (IsPro)
            {
                return RemoteConfig.PrivateProTablesEnabled;
            }
            return true;
        }
    }

    /// <summary>
    /// Created in Awake; UpdateEmptyFlag, UpdateDifficulty and UpdateCategory iterate it.
    /// </summary>
    public HashSet<IUIPokerTableFilter> PokerTableFilters { get; private set; }

    public void Init(GameID _GameID)
    {
        m_GameID = _GameID;
    }

    /// <summary>
    /// Re-applies the stored values through the Update methods before the base push, so difficulty
    /// filters receive the stored value with _Instant set to true.
    /// </summary>
    public override void PushValues()
    {
        UpdateFullFlag(Settings.ShowFullTables);
        UpdateSeats(Settings.TableSeats);
        UpdateSpeed(Settings.TableSpeed);
        UpdateVIP(Settings.TableVIP);
        UpdateDifficulty(Settings.TableDifficulty, true);

        base.PushValues();
    }

    /// <summary>
    /// Pattern shared by the Update methods: in friends view nothing changes; otherwise a differing
    /// value is written to Settings and the list is re-requested, while an equal value does
    /// nothing.
    /// </summary>
    public void UpdateSeats(PokerTableSeats _Value)
    {
        if (!ShowFriends && Settings.TableSeats != _Value)
        {
            Settings.TableSeats = _Value;

            RefreshTables();
        }
    }

    public void UpdateSpeed(PokerTableSpeed _Value)
    {
        if (!ShowFriends && Settings.TableSpeed != _Value)
        {
            Settings.TableSpeed = _Value;

            RefreshTables();
        }
    }

    public void UpdateFullFlag(bool _Value)
    {
        if (!ShowFriends && Settings.ShowFullTables != _Value)
        {
            Settings.ShowFullTables = _Value;

            RefreshTables();
        }
    }

    /// <summary>
    /// Only this flag is forwarded to the filters, and only when it actually changed.
    /// </summary>
    public void UpdateEmptyFlag(bool _Value)
    {
        if (!ShowFriends && Settings.ShowEmptyTables != _Value)
        {
            Settings.ShowEmptyTables = _Value;

            RefreshTables();

            foreach (IUIPokerTableFilter filter in PokerTableFilters)
            {
                filter.UpdateEmptyFlag(_Value);
            }
        }
    }

    /// <summary>
    /// TrySetTableVIP can refuse the value; a refusal leaves the list unrefreshed and shows a
    /// dialog whose button logs the click and opens the VIP store page.
    /// </summary>
    public void UpdateVIP(PokerTableVIP _Value)
    {
        if (!ShowFriends && Settings.TableVIP != _Value)
        {
            if (Settings.TrySetTableVIP(_Value))
            {
                RefreshTables();
            }
            else
            {
                UIDialogText.Instantiate(UIDialogModal.DEFAULT_ID,
                    Language.Get("VIP_ERROR_TITLE"),
                    Language.Get("VIP_ERROR_MESSAGE"),
                    new UIContentButton[]
                    {
                        new UIContentButton()
                        {
                            Type = UIContentButton.ButtonType.PositiveRadial,
                            Text = Language.Get("VIP_ERROR_BUTTON"),
                            Delegate = ()=>
                            {
                                StatisticManager.LogUIButtonClick("vip_error_store_button");
                                MenuStore.Instantiate(UIStore.PageType.Vip);
                            }
                        }
                    },
                    true,
                    UIPriority.Dialog,
                    UIDialog.BehaviourType.HideIfHidden);

                // The refusal is also recorded as an error message.
                StatisticManager.LogErrorMessage("VIP_ERROR_MESSAGE");
            }
        }
    }

    /// <summary>
    /// Does nothing outside Difficulty mode; filters are told the value even when it is unchanged
    /// or friends are shown, which is how PushValues syncs them.
    /// </summary>
    public void UpdateDifficulty(PokerTableDifficulty _Value, bool _Instant)
    {
        if (Account.instance.Info.PokerDesksSelectionType == PokerDeskSelectionType.Difficulty)
        {
            if (!ShowFriends && Settings.TableDifficulty != _Value)
            {
                Settings.TableDifficulty = _Value;
                RefreshTables();
            }

            foreach (IUIPokerTableFilter filter in PokerTableFilters)
            {
                filter.UpdateDifficulty(_Value, _Instant);
            }

        }
    }

    /// <summary>
    /// Categories apply only in Inserts mode; in other modes the call is ignored before reaching
    /// the base.
    /// </summary>
    public override void UpdateCategory(string _CategoryID, bool _Instant)
    {
        if (Account.instance.Info.PokerDesksSelectionType != PokerDeskSelectionType.Inserts)
        {
            return;
        }

        base.UpdateCategory(_CategoryID, _Instant);

        foreach (IUIPokerTableFilter filter in PokerTableFilters)
        {
            // Null entries in the set are skipped.
            if (!Utility.IsNull(filter))
            {
                filter.UpdateCategory(_CategoryID, _Instant);
            }
        }
    }

    /// <summary>
    /// If the base refuses the change, false is returned and the category is not re-applied.
    /// </summary>
    public override bool UpdateShowFriend(bool _Value, bool _UpdateCategory, bool _Refresh = true)
    {
        if (!base.UpdateShowFriend(_Value, _UpdateCategory, _Refresh))
        {
            return false;
        }

        if (_UpdateCategory)
        {
            UpdateCategory(Categories.Current.ID, false);
        }

        return true;
    }

    /// <summary>
    /// Writes seats, speed and the full flag straight to Settings, without the Update methods'
    /// refresh, before the base finishes; the VIP reset may be refused by TrySetTableVIP.
    /// </summary>
    public override void UpdateValuesToDefault()
    {
        Settings.TableSeats = PokerTableSeats.Any;
        Settings.TableSpeed = PokerTableSpeed.Any;
        Settings.ShowFullTables = false;
        Settings.TrySetTableVIP(PokerTableVIP.DoNotShowVIP);

        base.UpdateValuesToDefault();
    }

    /// <summary>
    /// Maps filters to concrete table options: speed Any or Normal becomes NORMAL and Fast becomes
    /// FAST; seats Any or Nine give 9 places and Five gives 5. Any other value logs an error and
    /// creates nothing.
    /// </summary>
    public override void CreatePrivateTable()
    {
        if (!IsPro)
        {
            PokerSpeedType speed;
            switch (Settings.TableSpeed)
            {
                case PokerTableSpeed.Any:
                case PokerTableSpeed.Normal: speed = PokerSpeedType.NORMAL; break;
                case PokerTableSpeed.Fast: speed = PokerSpeedType.FAST; break;
                default:
                    Print.LogError(
                        "Unknown poker table speed: " + Settings.TableSpeed
                    );
                    return;
            }

            int places;
            switch (Settings.TableSeats)
            {
                case PokerTableSeats.Five: places = 5; break;
                case PokerTableSeats.Any:
                case PokerTableSeats.Nine: places = 9; break;
                default:
                    Print.LogError(
                        "Unknown poker table seats: " + Settings.TableSeats
                    );
                    return;
            }

            // The direct cast throws if the current category is not a PokerCategory; a null
            // category creates nothing.
            PokerCategory category = (PokerCategory)Categories.Current;
            if (category != null)
            {
                // The category's small blind becomes MinBet and its big blind MaxBet, with its
                // buy-in copied as is.
                PokerTableInfo newTable = new PokerTableInfo()
                {
                    ID = ulong.MaxValue,
                    Private = true,
                    GameID = this.GameID,
                    Speed = speed,
                    Places = places,
                    Buyin = category.Buyin,
                    MinBet = category.SmallBlind,
                    MaxBet = category.BigBlind
                };

                // The table is created only when the dialog's confirm callback runs, with Return
                // as the completion callback.
                UIDialogCreatePrivateTable.Instantiate(newTable,
                    () => { TableManager.Instance.Create(newTable, Return); });
            }
        }
        else
        {
            UIDialogCreatePrivateProTable.Instantiate(Return);
        }
    }

    public override UIBasePrivateView CreatePrivateTableView(UIDraggable _TableList)
    {
        return UIPokerPrivateView.Create(_TableList, "private", CreatePrivateTable, this);
    }

    /// <summary>
    /// Base setup runs first, then the filter set is made so the Update methods have something to
    /// iterate.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();

        PokerTableFilters = new HashSet<IUIPokerTableFilter>();
    }

    /// <summary>
    /// Pro views request without filters; every callback captures _InternalTimeStamp so
    /// IsFreshRefresh can drop replies overtaken by a newer refresh.
    /// </summary>
    protected override void RefreshTableNoFriends(float _InternalTimeStamp)
    {
        if (IsPro)
        {
            GameClient.instance.Send(new Network.Packets.ShowPokerTables(
                (_Tables, _StartTableID) => { TableResponseOK(_Tables, _StartTableID, _InternalTimeStamp); },
                (_Error) => { TableResponseError(_Error, _InternalTimeStamp); }
            ));

            return;
        }

        PokerDeskSelectionType selectionType = Account.instance.Info.PokerDesksSelectionType;
        switch (selectionType)
        {
            // Filters by the current category's small blind, or 0 when no PokerCategory is
            // current.
            case PokerDeskSelectionType.Inserts:
                GameClient.instance.Send(new Network.Packets.ShowPokerTables(
                    GameID,
                    (Categories.Current as PokerCategory)?.SmallBlind ?? 0,
                    Settings.TableSeats,
                    Settings.TableSpeed,
                    Settings.ShowFullTables,
                    Settings.ShowEmptyTables,
                    Settings.TableVIP,
                    (_Tables, _StartTableID) => { TableResponseOK(_Tables, _StartTableID, _InternalTimeStamp); },
                    (_Error) => { TableResponseError(_Error, _InternalTimeStamp); }
                ));
                break;
            case PokerDeskSelectionType.Simple:
                GameClient.instance.Send(new Network.Packets.ShowPokerTables(
                    GameID,
                    Settings.TableSeats,
                    Settings.TableSpeed,
                    Settings.ShowFullTables,
                    Settings.ShowEmptyTables,
                    Settings.TableVIP,
                    (_Tables, _StartTableID) => { TableResponseOK(_Tables, _StartTableID, _InternalTimeStamp); },
                    (_Error) => { TableResponseError(_Error, _InternalTimeStamp); }
                ));
                break;
            // Adds the stored difficulty; the Simple request carries neither blind nor difficulty.
            case PokerDeskSelectionType.Difficulty:
                GameClient.instance.Send(new Network.Packets.ShowPokerTables(
                    GameID,
                    Settings.TableDifficulty,
                    Settings.TableSeats,
                    Settings.TableSpeed,
                    Settings.ShowFullTables,
                    Settings.ShowEmptyTables,
                    Settings.TableVIP,
                    (_Tables, _StartTableID) => { TableResponseOK(_Tables, _StartTableID, _InternalTimeStamp); },
                    (_Error) => { TableResponseError(_Error, _InternalTimeStamp); }
                ));
                break;
            default:
                Print.LogError("Unknown selection type: " + selectionType);
                break;
        }
    }

    /// <summary>
    /// Prefers the table the server named as start table; if none is stored or it is absent from
    /// _Tables, the base choice is used.
    /// </summary>
    protected override TableInfo GetDefaultTable(TableInfo[] _Tables)
    {
        TableInfo defaultTableInfo = null;

        if (m_DefaultTableID != ulong.MaxValue)
        {
            defaultTableInfo = _Tables.FirstOrDefault((x) => x.ID == m_DefaultTableID);
        }

        return defaultTableInfo ?? base.GetDefaultTable(_Tables);
    }

    void TableResponseOK(TableInfo[] _Tables, ulong _StartTableID, float _InternalTimeStamp)
    {
        // Unity's overloaded equality makes a destroyed component compare equal to null, so a
        // reply arriving after destruction is ignored.
        if (this == null)
        {
            return;
        }

        if (!gameObject.activeInHierarchy)
        {
            return;
        }

        // Replies from an earlier refresh are dropped.
        if (!IsFreshRefresh(_InternalTimeStamp)) { return; }

        // count is the number of tables, usable counts tables with at least one player, and stake
        // is the first table's MinBet; three tables with two seated give count "3" and usable "2".
        // A null or empty list logs only count "0".
        if (_Tables != null && _Tables.Length > 0)
        {
            PokerTableInfo poker = _Tables[0] as PokerTableInfo;
            MetricsManager.LogMetric(MetricsEventType.DESKS_LIST, new Dictionary<string, object>
                {
                    {"count", _Tables.Length.ToString()},
                    {"usable", _Tables.Count(_Table => _Table.Players.Length > 0).ToString()},
                    {"stake", poker != null ? poker.MinBet.ToString() : "0"}
                }
            );
        }
        else
        {
            MetricsManager.LogMetric(MetricsEventType.DESKS_LIST, new Dictionary<string, object>
                {
                    {"count", "0"}
                }
            );
        }

        // Stored before ShowTables, so any GetDefaultTable call during it uses this reply's start
        // table.
        m_DefaultTableID = _StartTableID;
        ShowTables(_Tables);
    }

    /// <summary>
    /// Same guards as TableResponseOK; then every collection view is cleared with a null list, an
    /// error dialog is shown and the error is logged.
    /// </summary>
    void TableResponseError(string _Error, float _InternalTimeStamp)
    {
        if (this == null)
        {
            return;
        }

        if (!gameObject.activeInHierarchy)
        {
            return;
        }

        if (!IsFreshRefresh(_InternalTimeStamp)) { return; }

        MetricsManager.LogMetric(MetricsEventType.DESKS_LIST_ERROR, null);

        foreach (UITableCollection collection in TableCollections)
        {
            if (collection.IsNotNULL())
            {
                collection.UpdateTableView(null, true);
            }
        }

        UIDialogText.Instantiate(UIDialogModal.DEFAULT_ID,
            Language.Get("ERROR"),
            Language.Get("ERROR_PACKET_SHOWTABLES"),
            true,
            UIDialog.BehaviourType.HideIfHidden );

        StatisticManager.LogErrorMessage("ERROR_PACKET_SHOWTABLES");
    }
}
