/*
 * Drives the three-card poker lobby. It creates private tables for the current category, forwards
 * category changes to the registered table filters, and refreshes the table list from the server.
 * Replies are dropped if the controller is gone, inactive or the refresh is stale; otherwise
 * metrics are logged and the tables shown, or on failure the views are cleared and an error dialog
 * is shown.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using Network;
using Network.Packets;

public class UILobbyControllerThreeCardPoker : UILobbyController
{
	public override GameID GameID
	{
		get { return GameID.TCPOKER; }
	}

	/// <summary>
	/// Created in Awake; UpdateCategory iterates it, so it throws if called before Awake.
	/// </summary>
	public HashSet<IUIThreeCardPokerTableFilter> ThreeCardPokerTableFilter
	{
		get;
		private set;
	}

	public override void CreatePrivateTable()
	{
		ThreeCardPokerCategory category = Categories.Current as ThreeCardPokerCategory;
		if (category != null)
		{
			ThreeCardPokerTableInfo table = new ThreeCardPokerTableInfo()
			{
				ID = ulong.MaxValue,
				CategoryID = category.ID,
				Buyin = category.Buyin,
				Private = true,
				GameID = GameID.TCPOKER
			};

			TableManager.Instance.Create(table, Return);
		}
	}

    public override UIBasePrivateView CreatePrivateTableView(UIDraggable _TableList)
    {
        return UIThreeCardPokerPrivateView.Create(_TableList, "private", CreatePrivateTable);
    }

	public override void UpdateCategory(string _CategoryID, bool _Instant)
	{
		base.UpdateCategory(_CategoryID, _Instant);

		foreach (IUIThreeCardPokerTableFilter _filter in ThreeCardPokerTableFilter)
		{
			// Entries for which Utility.IsNull is true are skipped, not removed.
			if (!Utility.IsNull(_filter))
			{
				_filter.UpdateCategory(_CategoryID, _Instant);
			}
		}
	}

	public override bool UpdateShowFriend(bool _Value, bool _UpdateCategory, bool _Refresh = true)
    {
		if (!base.UpdateShowFriend(_Value, _UpdateCategory, _Refresh))
			return false;
		// Categories are refreshed only when the base accepted the change and the caller asked for
		// it.
		if (_UpdateCategory)
			UpdateCategory(Categories.Current.ID, false);
        return true;
    }

	protected override void RefreshTableNoFriends(float _InternalTimeStamp)
	{
		GameClient.instance.Send(new ShowThreeCardPokerTables(Categories.Current.ID,
			(TableInfo[] _Tables) =>
			{
				// The reply can arrive after the controller was destroyed or deactivated, or after
				// IsFreshRefresh rejects this request's timestamp; in each case it is dropped.
				if (this == null) return;
				if (!gameObject.activeInHierarchy) return;
				if (!IsFreshRefresh(_InternalTimeStamp)) return;

				if (_Tables != null && _Tables.Any())
				{
					// usable counts tables with at least one player; stake is the minimum buy-in
					// of the first table only.
					MetricsManager.LogMetric(MetricsEventType.DESKS_LIST,
					new Dictionary<string, object>()
					{
						{ "count", _Tables.Length.ToString() },
						{ "usable", _Tables.Count(_Table => _Table.Players.Length > 0).ToString() },
						{ "stake", _Tables[0].Buyin.MinBuyin.ToString() }
					});
				}
				else
				{
					MetricsManager.LogMetric(MetricsEventType.DESKS_LIST,
					new Dictionary<string, object> { { "count", "0" } });
				}

				ShowTables(_Tables);
			},
				(string _Error) =>
				{
					if (this == null) return;
					if (!gameObject.activeInHierarchy) return;
					if (!IsFreshRefresh(_InternalTimeStamp)) return;

					MetricsManager.LogMetric(MetricsEventType.DESKS_LIST_ERROR);

					// Every table collection is given a null table list before the error dialog
					// appears.
					foreach (UITableCollection tableCollection in TableCollections)
					{
						if (tableCollection.IsNotNULL())
						{
							tableCollection.UpdateTableView(null, true);
						}
					}

					UIDialogText.Instantiate(UIDialogModal.DEFAULT_ID, Language.Get("ERROR"), Language.Get("ERROR_PACKET_SHOWTABLES"), true, UIDialog.BehaviourType.HideIfHidden);

					StatisticManager.LogErrorMessage("ERROR_PACKET_SHOWTABLES");
				}));
	}

	protected override void Awake()
	{
		base.Awake();
		// Filters are stored in a set, so one filter registered twice is still updated only once.
		ThreeCardPokerTableFilter = new HashSet<IUIThreeCardPokerTableFilter>();
	}
}
