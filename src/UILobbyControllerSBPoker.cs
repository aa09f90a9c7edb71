/*
 * Lobby controller for the SBPOKER game. It creates private tables from the current category and
 * builds the private-table view. It passes category updates on to the registered table filters and
 * refreshes the table list with a ShowSBPokerTables packet. Awake creates the filter set, so
 * UpdateCategory must not run before Awake. Both refresh callbacks first check that the controller
 * still exists, is active and that IsFreshRefresh accepts the request's timestamp, before they
 * act.
 */
using System.Collections.Generic;
using System.Linq;

public class UILobbyControllerSBPoker : UILobbyController
{
	public UILobbyControllerSBPoker(){}

	#region implemented abstract members of UILobbyController

	public override GameID GameID
	{
		get { return GameID.SBPOKER; }
	}

	#endregion

	/// <summary>
	/// Gets the filter views.
	/// </summary>
	/// <value>The filter views.</value>
	public HashSet<IUISBPokerTableFilter> SBPokerTableFilter { get; private set; }

	/// <summary>
	/// Create this Table.
	/// </summary>
	public override void CreatePrivateTable()
	{
		// When the current category is not an SBPokerCategory, no table is created.
		var categoty = Categories.Current as SBPokerCategory;
		if( categoty != null )
		{
			// Create a table info
			var table = new SBPokerTableInfo()
			{
				ID = ulong.MaxValue,
				CategoryID = categoty.ID,
				Buyin = categoty.Buyin,
				Private = true,
				GameID = GameID.SBPOKER
			};
			// The table carries ID ulong.MaxValue because it does not yet exist on the server; the
			// loader's Leave sends nothing for that ID.
			TableManager.Instance.Create( table, Return );
		}
	}

	public override UIBasePrivateView CreatePrivateTableView( UIDraggable _TableList )
	{
		return UISBPokerPrivateView.Create( _TableList, "private", CreatePrivateTable );
	}

	/// <summary>
	/// Updates the state of the given category.
	/// </summary>
	/// <param name="_CategoryID">Category I.</param>
	/// <param name="_Instant">If set to <c>true</c> instant.</param>
	public override void UpdateCategory( string _CategoryID, bool _Instant )
	{
		base.UpdateCategory( _CategoryID, _Instant );
		// Entries for which Utility.IsNull is true are skipped but stay in the set.
		foreach( var filter in SBPokerTableFilter )
			if( !Utility.IsNull( filter ) )
				filter.UpdateCategory( _CategoryID, _Instant );
	}

	public override bool UpdateShowFriend( bool _Value, bool _UpdateCategory, bool _Refresh = true )
	{
		// If the base rejects the change, no category refresh happens and false is returned.
		if( !base.UpdateShowFriend( _Value, _UpdateCategory, _Refresh ) )
			return false;

		if( _UpdateCategory )
			UpdateCategory( Categories.Current.ID, false );

		return true;
	}

	protected override void RefreshTableNoFriends( float _InternalTimeStamp )
	{
		GameClient.instance.Send( new Network.Packets.ShowSBPokerTables( Categories.Current.ID, ( _Tables ) =>
		{
			// Under Unity's overloaded equality, this == null is true once the controller is
			// destroyed. A reply whose timestamp IsFreshRefresh rejects is dropped.
			if( this == null || !gameObject.activeInHierarchy || !IsFreshRefresh( _InternalTimeStamp ) )
				return;
			// For 3 tables, 2 of them with players, the metric logs count "3" and usable "2";
			// stake is the first table's MinBuyin.
			if( _Tables != null && _Tables.Any() )
				MetricsManager.LogMetric( MetricsEventType.DESKS_LIST, new Dictionary<string,object>{ { "count", _Tables.Length.ToString() }, { "usable", _Tables.Count( _Table => _Table.Players.Length > 0 ).ToString() }, { "stake", _Tables[ 0 ].Buyin.MinBuyin.ToString() } } );
			else
				MetricsManager.LogMetric( MetricsEventType.DESKS_LIST, new Dictionary<string,object>{ { "count", "0" } } );
			// ShowTables still runs on a null or empty list, after the count "0" metric is logged.
			ShowTables( _Tables );
		}, ( string a ) =>
		{
			if( this == null || !gameObject.activeInHierarchy || !IsFreshRefresh( _InternalTimeStamp ) )
				return;
			MetricsManager.LogMetric( MetricsEventType.DESKS_LIST_ERROR, null );
			// On error, each table collection's view is cleared by passing null before the error
			// dialog opens.
			foreach( var collection in TableCollections )
				if( collection.IsNotNULL() )
					collection.UpdateTableView( null, true );
			UIDialogText.Instantiate( UIDialogModal.DEFAULT_ID, Language.Get( "ERROR" ), Language.Get( "ERROR_PACKET_SHOWTABLES" ), true, UIDialog.BehaviourType.HideIfHidden );
			StatisticManager.LogErrorMessage( "ERROR_PACKET_SHOWTABLES" );
		} ) );
	}

	#region implemented abstract members of UILobbyController

	protected override void Awake()
	{
		base.Awake();
		// The filter set starts empty.
		SBPokerTableFilter = new HashSet<IUISBPokerTableFilter>();
	}

	#endregion
}
