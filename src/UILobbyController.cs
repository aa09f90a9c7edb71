/*
 * Base MonoBehaviour for a game lobby. It drives sets of table collections, displays, friend
 * filters and loaders, which are registered into the HashSets created in Awake. Init sets the
 * slot, the selected player and friends mode. PushValues triggers the first load and schedules
 * RefreshTableDelay every 120 seconds. Each refresh runs RefreshTableCoroutine, which stamps a
 * start time, waits half a second and goes on only if no newer refresh has started. Friend results
 * come back from SearchUser into OnFriendsTablesRequested, and non-friend loading goes to the
 * subclass with the same stamp. If friends mode shows no tables for 5 seconds, Update switches it
 * off.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Kingdoms.UIExtensions;
using UnityEngine;
using Network.Packets;
using System.Collections;

public abstract class UILobbyController : MonoBehaviour
{
    public abstract GameID GameID { get; }
    
    public class UISettings
    {
        public bool ShowFriends;
    }
    private readonly UISettings m_Settings = new UISettings();

    public void Init (MultiviewSlot _MultiviewSlot, PlayerInfo _SelectedFriend, Action _Return)
    {
        Slot = _MultiviewSlot;
        SelectedPlayer = _SelectedFriend;
        // Friends mode is enabled exactly when a friend is preselected.
        ShowFriends = _SelectedFriend != null;
        Return = _Return;
    }

    protected UILobbyController () { }


    public HashSet<IUITableCollection>  TableCollections    { get; private set; }
    public HashSet<IUITableDisplay>     TableDisplays       { get; private set; }
    public HashSet<IUIFriendsFilter>    TableFilters        { get; private set; }
    public HashSet<IUITablesLoader>     TablesLoaders       { get; private set; }
    public MultiviewSlot                Slot                { get; private set; }
    public PlayerInfo                   SelectedPlayer      { get; private set; }

    /// <summary>
    /// Maps each friend found seated at a table to that friend's tables. It is assigned only in
    /// OnFriendsTablesRequested.
    /// </summary>
    Dictionary<PlayerInfo, TableInfo[]>  m_TableCollection;
    private TableInfo[]                 CurrentTables       { get; set; }
    public UISettings                   SettingsUI          { get { return m_Settings; } }
    public Action                       Return              { get; private set; }
    public bool                         ShowFriends         { get; private set; }
    public TableInfo                    CurrentTable        { get { return m_CurrentTable; } }
    /// <summary>
    /// Holds the Time.time at which an empty table list was first shown. It is cleared by a
    /// non-empty list, by OnDisable and after the filters are eased.
    /// </summary>
    float?                              m_TablesEmptySince;

    public virtual bool CanLock                 { get { return false; } }
    public virtual bool IsPro                   { get { return false; } }
    public virtual bool ShowCreatePrivateTables { get { return !ShowFriends; } }

    protected Categories Categories             { get { return DeskCategoriesGroup.GetCategories(GameID); } }

    public virtual string SearchTableString { get { return Language.Get ("LOBBY_SEARCH_TABLES"); } }

    public virtual UIDraggable.DraggableBehavior ScrollDraggableMode { get { return UIDraggable.DraggableBehavior.Auto; } }
    public virtual float ScrollDraggablePadding { get { return 0f; } }

    public abstract UIBasePrivateView CreatePrivateTableView(UIDraggable _TableList);
    public         abstract void CreatePrivateTable();


    /// <summary>
    /// When set, ShowTables sorts CurrentTables in place with this comparison before handing them
    /// to the collections.
    /// </summary>
    protected Comparison<TableInfo>     m_TableSorter;

    public virtual void PushValues ()
    {
        // In this base class, UpdateCategory called with the current category's own ID returns
        // without refreshing. In non-friend mode the load therefore comes from UpdateShowFriend
        // below, whose _Refresh defaults to true.
        if (ShowFriends)
            RefreshTables ();
        else
            UpdateCategory(Categories.Current.ID, true);

        UpdateShowFriend(ShowFriends, false);

        // The method is named by string, and OnDisable cancels it by the same name. Extra
        // coroutines started here are harmless, because older ones drop out at the timestamp
        // check.
        InvokeRepeating("RefreshTableDelay", 0, 120f);
    }



    public void SelectFriend (PlayerInfo _Friend)
    {
        SelectedPlayer = _Friend;

        TableInfo table = null;
        // The friend's first table becomes current. If the friend has no entry, the current table
        // stays but the filters are still updated.
        if (m_TableCollection.Count > 0 && m_TableCollection.ContainsKey(_Friend))
        {
            table = m_TableCollection[_Friend].ToArray().FirstOrDefault();
        }

        // Forced, so displays re-select the table even if it is already current.
        if (table != null)
            SetCurrentTable(table, false, true);

        if (TableFilters != null)
        {
            foreach (var filter in TableFilters)
            {
                if (Utility.IsNull(filter))
                    continue;

                filter.DisplayFriends(m_TableCollection.Keys.ToArray(), _Friend);
            }
        }
    }

    public virtual void SelectTable (TableInfo _Table, bool _Immediate)
    {
        // Null and the already-current table are ignored.
        if (CurrentTable == _Table || _Table == null)
            return;

        SetCurrentTable (_Table, _Immediate, false);

        if (m_TableCollection == null || m_TableCollection.Count <= 0) 
            return;

        // Each friend seated at the chosen table triggers a DisplayFriends call, so with several
        // such friends the filters end on the last one enumerated.
        foreach (var pair in m_TableCollection) {
            if (!pair.Value.Any(_Info => _Info == _Table))
                continue;

            var selectedPlayer = pair.Key;

            foreach (var filter in TableFilters) {
                if (Utility.IsNull(filter))
                    continue;

                filter.DisplayFriends(m_TableCollection.Keys.ToArray(), selectedPlayer);
            }
        }
    }


    public virtual bool UpdateShowFriend (bool _Value, bool _UpdateCategory, bool _Refresh = true) 
    {
        // Enabling friends mode is refused, returning false with nothing changed, when no player
        // is preselected and the user has no friends.
        if (SelectedPlayer == null && _Value && !FriendManager.instance.CheckUserHasFriends())
            return false;

        if (!_Value)
            SelectedPlayer = null;

        ShowFriends = _Value;
        
        if (TableFilters != null) 
        {
            foreach (var filter in TableFilters) 
            {
                if (Utility.IsNull(filter))
                    continue;

                filter.SwitchDisplayFriend(_Value, _UpdateCategory);
            }
        }

        if (TableCollections != null) 
        {
            foreach (var collection in TableCollections) 
            {
                if (Utility.IsNull(collection))
                    continue;

                collection.ShowFriends = _Value;
            }
        }

        // OnFriendsTablesRequested passes false here, because RefreshTables would restart the
        // coroutine and make its own result stale.
        if (_Refresh)
            RefreshTables();

        return true;
    }


    public void RemoveTables ()
    {
        foreach (var collection in TableCollections) {
            if (Utility.IsNull(collection))
                continue;

            collection.RemoveTables ();
        }
    }


    public virtual void UpdateValuesToDefault ()
    {
        UpdateCategory (Categories.Default.ID, false);
        RefreshTables ();
    }


    public virtual void UpdateCategory (string _CategoryID, bool _Instant) 
    {
        // Category changes are ignored in friends mode, and choosing the same category does not
        // refresh.
        if (ShowFriends || Categories.Current.ID == _CategoryID)
            return;

        Categories.Current = Categories.GetCategoryByID (_CategoryID);
        RefreshTables ();
    }

    protected virtual TableInfo GetDefaultTable(TableInfo[] _Tables)
    {
        return _Tables == null || _Tables.Length < 1 ? 
            null : 
            _Tables[0];
    }

    public void SortTables (Comparison<TableInfo> _TableSorter)
    {
        m_TableSorter = _TableSorter;

        // Re-sorts the shown tables with _Reload false, without a new network request.
        ShowTables(false);
    }



    public void RefreshTables ()
    {
        // Makes the next ShowTables select the default table instead of keeping the current one.
        m_UserRefresh = true;

        foreach (var loader in TablesLoaders)
        {
            if (Utility.IsNull(loader))
                continue;

            // Loaders stay in their loading state until ShowTables removes them.
            loader.CreateLoader ();
        }

        StartCoroutine(RefreshTableCoroutine());
    }

    private void OnEnable()
    {
        VipManager.instance.OnVipSkinEnable += OnVipSkinEnabled ;
    }

    void OnDisable ()
    {
        // OnEnable does not restart this repeating refresh; only PushValues schedules it.
        CancelInvoke("RefreshTableDelay");

        VipManager.instance.OnVipSkinEnable -= OnVipSkinEnabled ;

        m_TablesEmptySince = null;
    }

    protected virtual void Awake()
    {
        TableCollections = new HashSet<IUITableCollection> ();
        TableDisplays    = new HashSet<IUITableDisplay>    ();
        TableFilters     = new HashSet<IUIFriendsFilter>   ();
        TablesLoaders    = new HashSet<IUITablesLoader>    ();
    }

    private void Update ()
    {
        var emptySince = m_TablesEmptySince;
        
        // If tables empty since for too long, ease filters
        if (emptySince.HasValue  && 
            Time.time - m_TablesEmptySince.Value >= 5f && 
            TryEaseFilters()) {
            
            m_TablesEmptySince = null;
        }
    }

    private bool TryEaseFilters () {
        if (ShowFriends) {
            // Easing means leaving friends mode with a category update, which triggers a normal
            // refresh.
            UpdateShowFriend(false, true);
            return true;
        }

        return false;
    }

    protected bool IsFreshRefresh (float _InternalTimeStamp)
    {
        // This is effectively exact equality. A coroutine or callback stamped 12.5 is stale once a
        // later refresh sets m_StartRefreshTime to 13.1.
        return Math.Abs(_InternalTimeStamp - m_StartRefreshTime) <= float.Epsilon;
    }

    private void OnVipSkinEnabled() {
        RefreshTables ();
    }

    float m_StartRefreshTime;

    void RefreshTableDelay () { StartCoroutine(RefreshTableCoroutine()); }
    private IEnumerator RefreshTableCoroutine()
    {
        m_StartRefreshTime = Time.realtimeSinceStartup;
        var internalTimeStamp = m_StartRefreshTime;

        yield return new WaitForSeconds (0.5f); // wait for network throttling

        if (!gameObject.activeInHierarchy) { yield break;}
        if (!IsFreshRefresh (internalTimeStamp)) { yield break; }

        if (ShowFriends)
        {
            var friends = FriendManager.instance.Friends.ToArray();

            // With no selected player, or a selected player who is a friend, all friends are
            // searched. Otherwise only the selected non-friend player is searched.
            if (SelectedPlayer == null || friends.Any(_Friend => _Friend.ID == SelectedPlayer.ID))
                RequestFriendTables (internalTimeStamp, SelectedPlayer);
            else
                RequestFriendTables (internalTimeStamp, new[] { SelectedPlayer }, SelectedPlayer);
        }
        else
        {
            RefreshTableNoFriends (internalTimeStamp);
        }
    }

    void OnFriendsTablesRequested (IEnumerable<PlayerInfo> _Players, TableInfo[] _Tables, float _InternalTimeStamp, PlayerInfo _SelectedUser) 
    {
        // Results from a superseded refresh, or arriving while the object is inactive, are
        // dropped.
        if (Utility.IsNull(this) || !IsFreshRefresh(_InternalTimeStamp) || !gameObject.activeInHierarchy)
            return;

        // Tables repeated in the response are reduced by ID, keeping the first occurrence.
        var distinctTables = new List<TableInfo>(_Tables)
            .DistinctBy(_Table => _Table.ID)
            .ToList();
        
        // Keeps only searched players who actually sit at a returned table, deduplicated by ID and
        // in table order.
        var distinctUsers  = distinctTables
            .SelectMany(_Table => _Table.Players)
            .Where(_TablePlayer => _Players.Any(_Player => _Player.ID == _TablePlayer.ID))
            .DistinctBy(_Player => _Player.ID)
            .ToList();
        
        // The selected user and the first table containing them are moved to the front, so the
        // filters list them first and GetDefaultTable picks that table.
        if (_SelectedUser != null)
        {
            var foundUser = distinctUsers.FirstOrDefault(_User => _User.ID == _SelectedUser.ID);
            if (foundUser != null) {
                distinctUsers.Remove(foundUser);
                distinctUsers.Insert(0, foundUser);

                var foundTable = distinctTables.FirstOrDefault(_Table => _Table.Players.Any(_Player => _Player.ID == _SelectedUser.ID));
                if (foundTable != null) {
                    distinctTables.Remove(foundTable);
                    distinctTables.Insert(0, foundTable);
                }
            }
        }

        m_TableCollection = new Dictionary<PlayerInfo, TableInfo[]>();

        foreach (var userOnline in distinctUsers)
        {
            // Keys are the player objects taken from the tables, not the searched PlayerInfo
            // instances.
            m_TableCollection.Add(userOnline, distinctTables.Where(_Table => _Table.HasPlayer(userOnline.ID)).ToArray());
        }

        // Falls back to the first found user, or to null when nobody was found.
        if (_SelectedUser == null || distinctUsers.All(_UserOnline => _SelectedUser.ID != _UserOnline.ID)) 
        {
            _SelectedUser = distinctUsers.FirstOrDefault ();
        }

        // Passes _Refresh false so that confirming friends mode does not start another search.
        UpdateShowFriend (true, false, false);

        foreach (var filter in TableFilters) 
        {
            if (Utility.IsNull (filter))
                continue;

            filter.DisplayFriends (distinctUsers.ToArray(), _SelectedUser);
        }

        
        // This overload also records when an empty result began, which feeds the 5-second easing
        // in Update.
        ShowTables (distinctTables.ToArray());
    }
    void RequestFriendTables (float _InternalTimeStamp, PlayerInfo[] _Players, PlayerInfo _SelectedUser)
    {
        // Searches only the given players. The other overload reads FriendManager.instance.Friends
        // inside the callback, so it uses the friend list as of the response.
        GameClient.instance.Send(new SearchUser(_Players, _Tables => OnFriendsTablesRequested(_Players, _Tables, _InternalTimeStamp, _SelectedUser), Print.LogError));
    }
    void RequestFriendTables (float _InternalTimeStamp, PlayerInfo _SelectedUser)
    {
        GameClient.instance.Send(new SearchUser(_Tables => OnFriendsTablesRequested(FriendManager.instance.Friends, _Tables, _InternalTimeStamp, _SelectedUser), Print.LogError));
    }

    protected void ShowTables (TableInfo[] _Tables)
    {
        CurrentTables = _Tables;

        // The first empty list starts the timer, and later empty lists keep the original start.
        if (CurrentTables.Any()) {
            m_TablesEmptySince = null;
        } else {
            if (!m_TablesEmptySince.HasValue) {
                m_TablesEmptySince = Time.time;    
            }
        }

        ShowTables();
    }

    private void ShowTables(bool _Reload = true)
    {
        // Before any result arrives, SortTables only stores the sorter.
        if (CurrentTables == null)
        {
            return;
        }

        foreach (var loader in TablesLoaders) {
            if (Utility.IsNull(loader))
                continue;
            
            loader.RemoveLoader ();
        }

        if (m_TableSorter != null) 
        {
            // The sort is in place, so the array passed to ShowTables(TableInfo[]) is reordered.
            Array.Sort(CurrentTables, m_TableSorter);
        }

        foreach (var collection in TableCollections) 
        {
            if (Utility.IsNull (collection))
                continue;

            collection.UpdateTableView(CurrentTables, _Reload);
        }

        // Show Default Table
        var currentTable = m_UserRefresh ? GetDefaultTable(CurrentTables) : CurrentTable;
        // After a user refresh the first table is selected. Otherwise the previous current table
        // is re-sent, even if it is no longer listed, and forced so that displays rebuild.
        if (currentTable != null)
        {
            SetCurrentTable(currentTable, true, true);
        }

        // Reset so that later re-sorts keep the user's selection.
        if (m_UserRefresh)
            m_UserRefresh = false;
    }

    void SetCurrentTable(TableInfo _Info, bool _Immediate, bool _Force)
    {
        // _Force notifies the displays again even when the table is unchanged.
        if (_Info == m_CurrentTable && !_Force)
            return;

        m_CurrentTable = _Info;

        if (TableDisplays != null)
        {
            foreach (var display in TableDisplays)
            {
                if (Utility.IsNull(display))
                    continue;

                display.SelectTable(_Info, _Immediate);
            }
        }
    }


    /// <summary>
    /// Subclasses load the non-friend tables. They receive the refresh stamp to check with
    /// IsFreshRefresh before calling ShowTables(TableInfo[]).
    /// </summary>
    protected abstract void RefreshTableNoFriends(float _InternalTimeStamp);

    TableInfo                           m_CurrentTable;
    float                               m_LastUpdateTime;
    bool                                m_UserRefresh;

}
