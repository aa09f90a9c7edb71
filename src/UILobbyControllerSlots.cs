/*
 * Slots version of the lobby controller. It reports the SLOTS game ID, turns off private tables,
 * and keeps a set of table filters that follow category changes. Awake creates the filter set and
 * a child animator object. A refresh sends a ShowSlotsTables request for the current category. The
 * reply either shows the tables or clears the table views and opens an error dialog, and both
 * paths notify the animator. The default table is the first with the same SlotsType as the current
 * table, falling back to the first in the list.
 */
using UnityEngine;

using System.Collections.Generic;


using Network;
using Network.Packets;


public class UILobbyControllerSlots : UILobbyController
{
    public override GameID GameID
    {
        get {
            return GameID.SLOTS;
        }
    }

    public HashSet<IUISlotsTableFilter> SlotsTableFilters { get; private set; }
    /// <summary>
    /// Locking is allowed only outside the friends view.
    /// </summary>
    public override bool CanLock { get { return !this.ShowFriends; } }
    public override bool ShowCreatePrivateTables { get { return false; } }
    public SlotsLobbyAnimator Animator { get; private set; }

    public override string SearchTableString { get { return Language.Get("LOBBY_SEARCH_SLOTS"); } }

    /// <summary>
    /// Outside the friends view the scroll uses AutoConstraint with the slots table padding. In the
    /// friends view it keeps the base behaviour.
    /// </summary>
    public override UIDraggable.DraggableBehavior ScrollDraggableMode { get { return this.ShowFriends ? base.ScrollDraggableMode : UIDraggable.DraggableBehavior.AutoConstraint; } }
    public override float ScrollDraggablePadding { get { return this.ShowFriends ? base.ScrollDraggablePadding : SlotsUtils.TablePadding; } }

    protected override void Awake()
    {
        base.Awake();
        this.SlotsTableFilters = new HashSet<IUISlotsTableFilter>();

        GameObject animatorObject = new GameObject("Animator");
        // Parents the animator under this controller and keeps its local transform values
        // (worldPositionStays is false).
        animatorObject.transform.SetParent(this.transform, false);
        this.Animator = animatorObject.AddComponent<SlotsLobbyAnimator>();
    }

    public override void UpdateCategory(string _CategoryID, bool _Instant)
    {
        base.UpdateCategory(_CategoryID, _Instant);

        // Filters are null-checked one by one because entries in the set can be null or destroyed
        // objects.
        foreach (IUISlotsTableFilter filter in this.SlotsTableFilters)
        {
            if (!Utility.IsNull(filter))
            {
                filter.UpdateCategory(_CategoryID, _Instant);
            }
        }
    }

    public override bool UpdateShowFriend(bool _Value, bool _UpdateCategory, bool _Refresh = true)
    {
        // When the base refuses the change, the category is not refreshed.
        if (!base.UpdateShowFriend(_Value, _UpdateCategory, _Refresh))
        {
            return false;
        }

        if (_UpdateCategory)
        {
            UpdateCategory(Categories.Current.ID, true);
        }

        return true;
    }

    public override void CreatePrivateTable()
    {
        // no support for private tables in slots lobby
    }

    public override UIBasePrivateView CreatePrivateTableView(UIDraggable _TableList)
    {
        // no support for private tables in slots lobby
        return null;
    }

    protected override void RefreshTableNoFriends(float _InternalTimeStamp)
    {
        // Both callbacks drop the reply if the controller is gone or inactive, or if a newer
        // refresh has started since this request's timestamp.
        GameClient.instance.Send(new ShowSlotsTables(
            Categories.Current.ID,
            (TableInfo[] _Tables) =>
            {
                if (Utility.IsNull(this) || !this.gameObject.activeInHierarchy) { return; }
                if (!IsFreshRefresh(_InternalTimeStamp)) { return; }

                ShowTables(_Tables);
                if (this.Animator != null) { this.Animator.InvokeTablesLoaded(); }
            },
            (string _Message) =>
            {
                if (Utility.IsNull(this) || !this.gameObject.activeInHierarchy) { return; }
                if (!IsFreshRefresh(_InternalTimeStamp)) { return; }

                MetricsManager.LogMetric(MetricsEventType.DESKS_LIST_ERROR);

                // Passes null to every table view so stale tables are cleared before the error
                // dialog appears.
                foreach (UITableCollection table in TableCollections)
                {
                    if (ExtensionUINode.IsNotNULL(table))
                    {
                        table.UpdateTableView(null, true);
                    }
                }

                UIDialogText.Instantiate(
                    UIDialogModal.DEFAULT_ID, Language.Get("ERROR"),
                    Language.Get("ERROR_PACKET_SHOWSLOTS"),
                    true, UIDialog.BehaviourType.HideIfHidden, false);
                StatisticManager.LogErrorMessage("ERROR_PACKET_SHOWSLOTS");

                // The animator is told that loading finished on failure too, so it is not left
                // waiting.
                if (this.Animator != null) { this.Animator.InvokeTablesLoaded(); }
            }));
    }

    protected override TableInfo GetDefaultTable(TableInfo[] _Tables)
    {
        if (_Tables == null || _Tables.Length < 1) { return null; }

        // Matches by SlotsType only and returns the first such table, ignoring entries that are
        // not SlotsTableInfo.
        SlotsTableInfo currentSlotsTable = CurrentTable as SlotsTableInfo;
        if (currentSlotsTable != null)
        {
            foreach (TableInfo table in _Tables)
            {
                SlotsTableInfo slotsTable = table as SlotsTableInfo;
                if (slotsTable == null) { continue; }

                if (slotsTable.SlotsType == currentSlotsTable.SlotsType)
                {
                    return slotsTable;
                }
            }
        }

        return _Tables[0];
    }
}
