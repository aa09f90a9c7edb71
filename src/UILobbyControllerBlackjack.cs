/*
 * Blackjack lobby controller. It creates private tables for the current category, passes category
 * changes on to registered filters, and requests the table list from the server. Both the success
 * and error callbacks of that request first check that the controller still exists and is active,
 * and that the response belongs to the latest refresh. Only then do they log metrics and update
 * the table views.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using Network.Packets;

#endregion

public class UILobbyControllerBlackjack : UILobbyController {
    public override GameID GameID {
        get { return global::GameID.BLACKJACK; }
    }

    protected override void Awake() {
        base.Awake();
        BlackjackTableFilters = new HashSet<IUIBlackjackTableFilter>();
    }


    public HashSet<IUIBlackjackTableFilter> BlackjackTableFilters { get; private set; }

    public override void CreatePrivateTable() {
        BlackjackCategory c = Categories.Current as BlackjackCategory;
        if (c != null) {
            // Uses ulong.MaxValue as the ID of a table that does not exist yet, and is skipped
            // when the current category is not a blackjack one.
            BlackjackTableInfo info = new BlackjackTableInfo {ID = ulong.MaxValue, CategoryID = c.ID, Buyin = c.Buyin, Private = true, GameID = global::GameID.BLACKJACK};
            TableManager.Instance.Create(info, Return);
        }
    }

    public override void UpdateCategory(string _CategoryID, bool _Instant) {
        base.UpdateCategory(_CategoryID, _Instant);

        // Every registered filter that is not null receives the same category and instant flag.
        foreach (IUIBlackjackTableFilter filter in BlackjackTableFilters) {
            if (!filter.IsNULL()) {
                filter.UpdateCategory(_CategoryID, _Instant);
            }
        }
    }

    public override UIBasePrivateView CreatePrivateTableView(UIDraggable _TableList) {
        return UIBlackjackPrivateView.Create(_TableList, "private", CreatePrivateTable);
    }

    public override bool UpdateShowFriend(bool _Value, bool _UpdateCategory, bool _Refresh = true) {
        if (!base.UpdateShowFriend(_Value, _UpdateCategory, _Refresh)) {
            return false;
        }

        if (_UpdateCategory) {
            // After the friends mode changes, the current category is pushed again so the wheels
            // and filters line up with it.
            UpdateCategory(Categories.Current.ID, false);
        }

        return true;
    }

    protected override void RefreshTableNoFriends(float _InternalTimeStamp) {
        GameClient.instance.Send(
            new ShowBlackjackTables(Categories.Current.ID, _Tables => {
                // A destroyed Unity object compares equal to null, so a response that arrives
                // after the controller is destroyed is ignored.
                if (this == null) {
                    return;
                }

                if (!gameObject.activeInHierarchy) {
                    return;
                }

                // Responses to an older refresh are dropped.
                if (!IsFreshRefresh(_InternalTimeStamp)) {
                    return;
                }

                if (_Tables != null && _Tables.Any()) {
                    // Logs the table count, the number of tables with at least one player, and the
                    // minimum buy-in of the first table as the stake.
                    MetricsManager.LogMetric(MetricsEventType.DESKS_LIST, new Dictionary<string, object> {
                        {"count", _Tables.Length.ToString()},
                        {
                            "usable", _Tables.Count((TableInfo _Table) => _Table.Players.Length > 0).ToString()
                        },
                        {
                            "stake", _Tables[0].Buyin.MinBuyin.ToString()
                        }
                    });
                } else {
                    MetricsManager.LogMetric(MetricsEventType.DESKS_LIST, new Dictionary<string, object> {{"count", "0"}});
                }

                ShowTables(_Tables);
            }, _A => {
                if (this == null) {
                    return;
                }

                if (!gameObject.activeInHierarchy) {
                    return;
                }

                if (!IsFreshRefresh(_InternalTimeStamp)) {
                    return;
                }

                MetricsManager.LogMetric(MetricsEventType.DESKS_LIST_ERROR);

                // On error, every table view is emptied by passing null before the error dialog
                // appears.
                foreach (UITableCollection collection in TableCollections) {
                    if (collection.IsNotNULL()) {
                        collection.UpdateTableView(null, true);
                    }
                }

                UIDialogText.Instantiate(UIDialogModal.DEFAULT_ID, Language.Get("ERROR"), Language.Get("ERROR_PACKET_SHOWTABLES"));
                StatisticManager.LogErrorMessage("ERROR_PACKET_SHOWTABLES");
            }
            ));
    }
}
