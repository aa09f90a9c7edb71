/*
 * Drives the roulette lobby. It keeps the chosen roulette type, game mode and full-table flag in
 * RouletteSettings, passes them to each registered table filter, and fetches the table list to
 * show. A setting is stored, and RefreshTables runs, only outside the friends view and only when
 * the value changes; filters are updated either way. RefreshTableNoFriends asks the server for
 * tables of the current type and category in multiplayer mode, or builds one local table in
 * single-play mode, and ignores answers that arrive after the view is gone, hidden or replaced by
 * a newer refresh. Private tables are built from the current category and created through
 * TableManager once the dialog confirms.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Network.Packets;
using Network;

public class UILobbyControllerRoulettist : UILobbyController
{
	#region Properties

    public override bool ShowCreatePrivateTables
    {
        // Single-play mode never offers private table creation, whatever the base allows.
        get { return base.ShowCreatePrivateTables && Settings.GameMode != RouletteGameMode.SinglePlay; }
    }

    public HashSet<IUIRouletteTableFilter> RouletteTableFilters { get; private set; }

    public override GameID GameID { get { return GameID.ROULETTE; } }

    private RouletteSettings Settings { get { return RouletteSettings.Instance; } }

    #endregion Properties

    #region Functions

    public override void PushValues()
    {
        // Settings are passed to the filters before the base pushes its own values.
        UpdateGameMode(Settings.GameMode);
        UpdateType(Settings.TypeChoose);
		UpdateTableFullFlag(Settings.ShowFullTables ? 1 : 0);

		base.PushValues();
    }

	public override bool UpdateShowFriend(bool _Value, bool _UpdateCategory, bool _Refresh = true)
	{
		// When the base declines the change, nothing is re-pushed and false is passed on.
		if (!base.UpdateShowFriend(_Value, _UpdateCategory, _Refresh))
		{
			return false;
		}

		UpdateGameMode(Settings.GameMode);
        UpdateType(Settings.TypeChoose);

		// The category is reapplied without the instant flag.
		if(_UpdateCategory)
			UpdateCategory(Categories.Current.ID, false);

		return true;
	}

    public void UpdateType(RouletteType _RouletteType)
	{
        // In the friends view the stored setting is left alone and no refresh happens, but the
        // filters still receive the type.
        if (!ShowFriends && Settings.TypeChoose != _RouletteType)
        {
            Settings.TypeChoose = _RouletteType;

            RefreshTables();
        }
        
		foreach (var filter in RouletteTableFilters)
		{
			if (!Utility.IsNull(filter))
				filter.UpdateType(_RouletteType);
		}
    }
    
    public void UpdateGameMode(RouletteGameMode _GameMode)
    {
        if (!ShowFriends && Settings.GameMode != _GameMode)
        {
            Settings.GameMode = _GameMode;

            RefreshTables();
        }

        foreach (var filter in RouletteTableFilters)
        {
            if (!Utility.IsNull(filter))
                filter.UpdateGameType(_GameMode);
        }
    }

	public void UpdateTableFullFlag(int _Value)
	{
		// True only when the stored flag disagrees with the request. With ShowFullTables false and
		// _Value 1, false equals false, so the flag is switched on; with ShowFullTables true and
		// _Value 0, it is switched off. Filters are not told about this flag.
		if (!ShowFriends && Settings.ShowFullTables == (_Value == 0))
		{
			Settings.ShowFullTables = _Value == 1;

			RefreshTables();
		}
	}
    
	public override void UpdateCategory(string _CategoryID, bool _Instant)
	{
		base.UpdateCategory(_CategoryID, _Instant);

		foreach (var filter in RouletteTableFilters)
		{
			if (!Utility.IsNull(filter))
				filter.UpdateCategory(_CategoryID, _Instant);
		}
	}

	public override void SelectTable(TableInfo _Table, bool _Immediate)
	{
		base.SelectTable(_Table, _Immediate);

		// In the friends view the lobby follows the chosen table's type and category; because
		// ShowFriends is true, UpdateType only passes the type on to the filters.
		if (ShowFriends && _Table.GameID == GameID.ROULETTE)
		{
            var selectedTable = _Table as RouletteTableInfo;
			UpdateType(selectedTable.Type);
			UpdateCategory(selectedTable.CategoryID, _Immediate);
		}
	}

	public override void CreatePrivateTable()
	{
        var category = Categories.Current as RouletteCategory;
        // Nothing happens unless the current category is a roulette category, because its ID and
        // Buyin fill in the new table.
        if (category != null)
        {
            var newTable = new RouletteTableInfo
            {
                ID = ulong.MaxValue,
                Type = Settings.TypeChoose,
                CategoryID = category.ID,
                Buyin = category.Buyin,
                Private = true,
                GameID = GameID.ROULETTE
            };

            UIDialogCreatePrivateTable.Instantiate(newTable, () =>
                {
                    // The table is created only from the dialog's confirm callback, with Return
                    // passed to TableManager.
                    TableManager.Instance.Create(newTable, Return);
                }
            );
        }
    }

	public override void UpdateValuesToDefault ()
	{
		Settings.ShowFullTables = false;

		base.UpdateValuesToDefault ();
	}

	public override UIBasePrivateView CreatePrivateTableView(UIDraggable _TableList)
	{
		return 
			UIRoulettePrivateView.Create(_TableList,
				"private",
				() => CreatePrivateTable()
			);
	}

	protected override void RefreshTableNoFriends(float _InternalTimeStamp)
	{
        var currentCategory = Categories.Current as RouletteCategory;
		// Without a roulette category no request can be built, so every table view is cleared and
		// an error dialog is shown.
		if (currentCategory == null)
		{
		    foreach (var tableCollection in TableCollections)
		    {
                if (tableCollection.IsNotNULL())
                {
                    tableCollection.UpdateTableView(null, true);
                }
		    }

            UIDialogText.Instantiate(UIDialogModal.DEFAULT_ID, Language.Get("ERROR"), Language.Get("ERROR_PACKET_SHOWTABLES"), true, UIDialog.BehaviourType.HideIfHidden);
			StatisticManager.LogErrorMessage("RESET_ALL_BETS");
			return;
		}

        switch (Settings.GameMode)
        {
            case RouletteGameMode.MultiPlay:
			    {
				    GameClient.instance.Send(new ShowRouletteTables(new RouletteType[] {Settings.TypeChoose}, currentCategory.ID, true, 
				        Settings.ShowFullTables, true, true, 20,
                all_tables =>
				        {
				            // The callback can fire after the controller is destroyed, and Unity's
				            // overloaded null comparison catches that case.
				            if (this == null)
				            {
				                return;
				            }
				            
				            if (!gameObject.activeInHierarchy)
				            {
				                return;
				            }

							// A newer refresh may have started since this request, and the
							// timestamp check drops the older answer.
							if (!IsFreshRefresh(_InternalTimeStamp))
							{
								return;
							}

							if (all_tables != null && all_tables.Any())
							{
								// Records how many tables came back, how many have at least one
								// player, and the first table's minimum buy-in as the stake; a
								// null or empty answer logs a count of 0.
								MetricsManager.LogMetric(MetricsEventType.DESKS_LIST, new Dictionary<string, object>
								{
									{ "count",  all_tables.Length.ToString() },
									{ "usable", all_tables.Count(_Table => _Table.Players.Length > 0).ToString() },
									{ "stake",  all_tables[0].Buyin.MinBuyin.ToString() }
								});
							}
							else
							{
								MetricsManager.LogMetric(MetricsEventType.DESKS_LIST, new Dictionary<string, object>
								{
									{ "count",  "0" }
								});
							}

							// A null list is passed to ShowTables unchanged.
							ShowTables(all_tables);
						},
                    _Error =>
                    {
						if (this == null)
						{
							return;
						}

						if (!gameObject.activeInHierarchy)
						{
							return;
						}

						if (!IsFreshRefresh(_InternalTimeStamp))
						{
							return;
						}

						// Errors pass the same three checks as results before the views are
						// cleared and the dialog is shown.
						MetricsManager.LogMetric(MetricsEventType.DESKS_LIST_ERROR, null);

						foreach (var tableCollection in TableCollections)
						{
							if (tableCollection.IsNotNULL())
							{
								tableCollection.UpdateTableView(null, true);
							}
						}

						UIDialogText.Instantiate(UIDialogModal.DEFAULT_ID,Language.Get("ERROR"), Language.Get("ERROR_PACKET_SHOWTABLES"), true, UIDialog.BehaviourType.HideIfHidden);
						StatisticManager.LogErrorMessage("ERROR_PACKET_SHOWTABLES");
                    }));
                break;
            }
            case RouletteGameMode.SinglePlay:
                // Single-play needs no server call: one local table with a single place is shown,
                // built from the current type and category.
                ShowTables(new TableInfo[]
                {
                    new RouletteTableInfo
                    {
                        ID = ulong.MaxValue,
                        Type = Settings.TypeChoose,
                        CategoryID = currentCategory.ID,
                        Buyin = currentCategory.Buyin,
                        GameID = GameID.ROULETTE,
                        Places = 1
                    }
                });
                break;
            default:
                Print.LogError("Unknown GameType: " + Settings.GameMode);
                break;
        }
    }

    protected override void Awake()
    {
        base.Awake();

        // The filter set exists only after Awake, and every Update method iterates it, so none of
        // them can run before this point.
        RouletteTableFilters = new HashSet<IUIRouletteTableFilter>();
    }

	public enum FilterButtonType
	{
		FullTables,
	}

    #endregion Functions
}
