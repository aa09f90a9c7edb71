/*
 * Ties the generic scene table loader to three-card poker. It names the asset bundle and scene,
 * and turns each table action (leave, info, play now, create, reserve, join, observe) into the
 * matching packet sent through GameClient. The caller's callbacks travel inside the packet, so
 * their results come back from the network layer.
 */
using System;
using Network;
using Network.Packets;

[SupportGame(GameID.TCPOKER)]
public class ThreeCardPokerTableLoader : SceneTableLoader
{
	protected override string BundleFileName
	{
		get { return "tcpoker.scene"; }
	}

	protected override string SceneFileName
	{
		get { return "TCPokerTable"; }
	}

	public override void Leave(TableInfo _Table, Action _Success)
	{
		// ulong.MaxValue is the ID the lobby gives a private table that is not created yet; no
		// leave packet is sent for it, and _Success is then not called.
		if (_Table.ID != ulong.MaxValue)
			GameClient.instance.Send(new LeaveThreeCardPokerTable(_Table.ID, _Success));
	}

	public override void RequestInfo(TableInfo _Table, Action<TableInfo> _Success, Action<string> _Failed)
	{
		GameClient.instance.Send(new ShowThreeCardPokerTable(_Table.ID, _Success, _Failed));
	}

	protected override void PlayNowRequest(TableInfo _TableInfo, Action<TableInfo> _Success,
		Action<Packet.ErrorType> _Failed, Action _Cancel)
	{
		GameClient.instance.Send(new PlayNowThreeCardPoker(_Success, _Failed, _Cancel));
	}

	/// <summary>
	/// The sit-and-go, boost, party and MTT play-now requests send nothing and call none of their
	/// callbacks.
	/// </summary>
	protected override void PlayNowSitnGoRequest(ITournamentCategory _Category, Action<TableInfo> _Success,
		Action<string> _Failed, Action _Cancel)
	{
	}

	protected override void PlayNowBoostRequest(ITournamentCategory _Category, Action<TableInfo> _Success,
		Action<string> _Failed, Action _Cancel)
	{
	}

	protected override void PlayNowPartyRequest(PokerCategory _Category, Action<TableInfo> _Success,
		Action<Packet.ErrorType> _Failed, Action _Cancel)
	{
	}

	protected override void PlayNowMTTRequest(Action<TableInfo> _Success, Action<string> _Failed, Action _Cancel)
	{
	}

	protected override void CreateRequest(TableInfo _Create, Action<TableInfo> _Success,
		Action<string> _Failed, Action _Cancel)
	{
		// Only the category ID and the privacy flag are sent; the cast requires _Create to be a
		// ThreeCardPokerTableInfo.
		GameClient.instance.Send(new CreateThreeCardPokerTable(((ThreeCardPokerTableInfo)_Create).Category.ID,
			_Create.Private, _Success, _Failed, _Cancel));
	}

	protected override void ReserveRequest(TableInfo _TableInfo, int? _Place, Action _Success, Action<string> _Failed,
		Action _Canceled)
	{
		GameClient.instance.Send(new ThreeCardPokerReserve(_TableInfo.ID, _Place, _Success, _Failed, _Canceled));
	}

	protected override void JoinRequest(TableInfo _Join, int? _Place, Action<TableInfo> _Success, Action<string> _Failed,
		Action _Cancel, long _Amount, bool _AutoRebuy)
	{
		GameClient.instance.Send(new JoinThreeCardPokerTable(_Join.ID, _Place, _Amount, _AutoRebuy,
			_Success, _Failed, _Cancel));
	}

	protected override void ObserveRequest(TableInfo _TableInfo, bool _Reserve, int? _Place, Action<TableInfo> _Success,
		Action<string> _Failed, Action _Canceled)
	{
		GameClient.instance.Send(new ObserveThreeCardPokerTable(_TableInfo.ID, _Reserve, _Place, _Success, _Failed, _Canceled));
	}
}
