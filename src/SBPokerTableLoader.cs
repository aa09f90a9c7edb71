/*
 * Registers a scene loader for the SBPOKER game through SupportGame. It names the asset bundle and
 * the scene to load, and turns each table request into the matching network packet sent through
 * GameClient.instance. The success, failure and cancel callbacks go into the packet unchanged, so
 * results reach the caller through that packet. The sit-and-go, party, boost and multi-table
 * play-now requests have empty bodies, so for this game they send nothing and call none of their
 * callbacks.
 */
using System;

[SupportGame( GameID.SBPOKER )]
public class SBPokerTableLoader : SceneTableLoader
{
	#region implemented abstract members of TableSceneLoader

	protected override string BundleFileName
	{
		get { return "sbpoker.scene"; }
	}

	protected override string SceneFileName
	{
		get { return "SplitBetPokerTable"; }
	}

	public override void Leave( TableInfo _Table, Action _Success )
	{
		// ulong.MaxValue is the ID the lobby gives a private table before it is created. For such
		// a table no packet is sent, so _Success is not called.
		if( _Table.ID != ulong.MaxValue )
			GameClient.instance.Send( new Network.Packets.LeaveSBPokerTable( _Table.ID, _Success ) );
	}

	public override void RequestInfo( TableInfo _Table, Action<TableInfo> _Success, Action<string> _Failed )
	{
		GameClient.instance.Send( new Network.Packets.ShowSBPokerTable( _Table.ID, _Success, _Failed ) );
	}

	protected override void PlayNowRequest( TableInfo _TableInfo, Action<TableInfo> _Success, Action<Network.Packet.ErrorType> _Failed, Action _Cancel )
	{
		GameClient.instance.Send( new Network.Packets.PlayNowSBPoker( _Success, _Failed, _Cancel ) );
	}

	/// <summary>
	/// Empty: no packet is sent and none of the callbacks runs.
	/// </summary>
	protected override void PlayNowSitnGoRequest( ITournamentCategory _Category, Action<TableInfo> _Success, Action<string> _Failed, Action _Cancel )
	{
	}

	protected override void PlayNowPartyRequest( PokerCategory _Category, Action<TableInfo> _Success, Action<Network.Packet.ErrorType> _Failed, Action _Cancel )
	{
	}

	protected override void PlayNowBoostRequest( ITournamentCategory _Category, Action<TableInfo> _Success, Action<string> _Failed, Action _Cancel )
	{
	}

	protected override void PlayNowMTTRequest( Action<TableInfo> _Success, Action<string> _Failed, Action _Cancel )
	{
	}

	protected override void CreateRequest( TableInfo _Create, Action<TableInfo> _Success, Action<string> _Failed, Action _Cancel )
	{
		// The cast throws InvalidCastException unless _Create is an SBPokerTableInfo; only the
		// category ID and the private flag are sent.
		GameClient.instance.Send( new Network.Packets.CreateSBPokerTable( ( (SBPokerTableInfo)_Create ).Category.ID,
																		  _Create.Private, _Success, _Failed, _Cancel ) );
	}

	protected override void ReserveRequest( TableInfo _TableInfo, int? _Place, Action _Success, Action<string> _Failed, Action _Canceled )
	{
		// A null _Place is passed on unchanged in the packet.
		GameClient.instance.Send( new Network.Packets.SBPokerReserve( _TableInfo.ID, _Place, _Success, _Failed, _Canceled ) );
	}

	protected override void JoinRequest( TableInfo _Join, int? _Place, Action<TableInfo> _Success, Action<string> _Failed, Action _Cancel, long _Amount, bool _AutoRebuy )
	{
		// The buy-in amount and the auto-rebuy flag go into the join packet together with the
		// place.
		GameClient.instance.Send( new Network.Packets.JoinSBPokerTable( _Join.ID, _Place, _Amount, _AutoRebuy, _Success, _Failed, _Cancel ) );
	}

	protected override void ObserveRequest( TableInfo _TableInfo, bool _Reserve, int? _Place, Action<TableInfo> _Success, Action<string> _Failed, Action _Canceled )
	{
		GameClient.instance.Send( new Network.Packets.ObserveSBPokerTable( _TableInfo.ID, _Reserve, _Place, _Success, _Failed, _Canceled ) );
	}

	#endregion
}
