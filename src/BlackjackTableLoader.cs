/*
 * Turns table actions of the shared scene loader into blackjack network packets sent through
 * GameClient.instance, handing the caller's callbacks to each packet along with the table data.
 * The bundle and scene names below tell the base loader which scene to load for this game.
 */
using System;


using Network;
using Network.Packets;
using static Network.Packet;

/// <summary>
/// INFO: Class determines game specific load steps,
///       sequence for entering a game.  
/// </summary>
[SupportGame(GameID.BLACKJACK)]

public class BlackjackTableLoader : SceneTableLoader
{
    protected override string BundleFileName { get { return "blackjack.scene"; } }
    protected override string SceneFileName { get { return "BlackjackTable"; } }

    public override void Leave(TableInfo _Table, Action _Success)
    {
        // A table whose ID is ulong.MaxValue gets no leave packet, and _Success is then not called
        // from here.
        if (_Table.ID != ulong.MaxValue)
            GameClient.instance.Send(new LeaveBlackjackDesk(_Table.ID, _Success));
    }

    public override void RequestInfo(TableInfo _Table, Action<TableInfo> _Success, Action<string> _Failed)
    {
        // Only the table ID is sent; the packet also receives the success and failure callbacks.
        GameClient.instance.Send(new ShowBlackjackTable(_Table.ID, _Success, _Failed));
    }

    protected override void PlayNowRequest(TableInfo _TableInfo, Action<TableInfo> _Success, Action<ErrorType> _Failed, Action _Cancel)
    {
        GameClient.instance.Send(new PlayNowBlackjack(_Success, _Failed, _Cancel));
    }

    protected override void PlayNowSitnGoRequest(ITournamentCategory _Category, Action<TableInfo> _Success, Action<string> _Failed, Action _Cancel)
    {
        //not implemented
    }
    protected override void PlayNowPartyRequest(PokerCategory _Category, Action<TableInfo> _Success, Action<ErrorType> _Failed, Action _Cancel)
    {
        //not implemented
    }
    protected override void PlayNowBoostRequest(ITournamentCategory _Category, Action<TableInfo> _Success, Action<string> _Failed, Action _Cancel)
    {
        //not implemented
    }
    protected override void PlayNowMTTRequest(Action<TableInfo> _Success, Action<string> _Failed, Action _Cancel)
    {
        //not implemented
    }

    protected override void CreateRequest(TableInfo _Create, Action<TableInfo> _Success, Action<string> _Failed, Action _Cancel)
    {
        // The cast requires a BlackjackTableInfo, otherwise InvalidCastException is thrown; only
        // its category ID and the private flag are sent.
        GameClient.instance.Send(new CreateBlackjackTable(((BlackjackTableInfo)_Create).Category.ID, _Create.Private, _Success, _Failed, _Cancel));
    }

    protected override void ReserveRequest(TableInfo _TableInfo, int? _Place, Action _Success, Action<string> _Failed, Action _Canceled)
    {
        // _Place is forwarded as given, including null.
        GameClient.instance.Send(new BlackjackReserve(_TableInfo.ID, _Place, _Success, _Failed, _Canceled));
    }

    protected override void JoinRequest(TableInfo _Join, int? _Place, Action<TableInfo> _Success, Action<string> _Failed, Action _Cancel, Int64 _Amount, bool _AutoRebuy)
    {
        // The packet takes the table ID, seat, buy-in amount and auto-rebuy flag before the
        // callbacks, an order that differs from this method's parameters.
        GameClient.instance.Send(new JoinBlackjackTable(_Join.ID, _Place, _Amount, _AutoRebuy, _Success, _Failed, _Cancel));
    }

    protected override void ObserveRequest(TableInfo _TableInfo, bool _Reserve, int? _Place, Action<TableInfo> _Success, Action<string> _Failed, Action _Canceled)
    {
        GameClient.instance.Send(new ObserveBlackjackTable(_TableInfo.ID, _Reserve, _Place, _Success, _Failed, _Canceled));
    }
}
