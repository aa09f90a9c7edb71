/*
 * Turns the lobby's table operations for roulette into roulette packets sent through
 * GameClient.instance. The caller's success, failure and cancel callbacks travel inside each
 * packet, so they run when the server answers rather than when the method returns. The two name
 * properties tell the base loader which asset bundle and scene open a roulette table.
 */
using System;

using Network;
using Network.Packets;
using static Network.Packet;

/// <summary>
/// Enters roulette tables: the roulette packets for seats and lists, and the roulette scene.
/// </summary>
[SupportGame(GameID.ROULETTE)]
public class RouletteTableLoader : SceneTableLoader
{
    /// <summary>
    /// The asset bundle that holds the table scene named below; both must match the built bundle.
    /// </summary>
    protected override string BundleFileName { get { return "roulette.scene"; } }
    protected override string SceneFileName { get { return "RouletteTable"; } }

    public override void Leave(TableInfo _Table, Action _Success)
    {
        // ulong.MaxValue marks a table the server does not know, so nothing is sent.
        if (_Table.ID != ulong.MaxValue)
            GameClient.instance.Send(new LeaveRouletteTable(_Table.ID, _Success));
    }

    public override void RequestInfo(TableInfo _Table, Action<TableInfo> _Success, Action<string> _Failed)
    {
        // Failure reaches the caller as a string, unlike play-now, which reports an ErrorType.
        GameClient.instance.Send(new ShowRouletteTable(_Table.ID, _Success, _Failed));
    }

    /// <summary>
    /// Play-now picks a table of the given table's wheel type, else of the lobby's choice.
    /// </summary>
    protected override void PlayNowRequest(TableInfo _TableInfo, Action<TableInfo> _Success, Action<ErrorType> _Failed, Action _Cancel)
    {
        RouletteTableInfo table = _TableInfo as RouletteTableInfo;
        // The wheel type is chosen in this order: a roulette table's own Type, then the lobby's
        // stored TypeChoose, then European when there are no settings yet. For example, a plain
        // TableInfo with RouletteSettings.Instance unset yields European.
        RouletteType type = table != null ? table.Type : RouletteSettings.Instance != null ? RouletteSettings.Instance.TypeChoose : RouletteType.European;
        GameClient.instance.Send(new PlayNowRoulette(type, _Success, _Failed, _Cancel));
    }

    protected override void PlayNowSitnGoRequest(ITournamentCategory _Category, Action<TableInfo> _Success, Action<string> _Failed, Action _Cancel)
    {
        GameClient.instance.Send(new PlayNowRouletteSitnGo(_Category.ID, _Success, _Failed, _Cancel));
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
        RouletteTableInfo table = (RouletteTableInfo)_Create;
        // The cast throws if _Create is not a RouletteTableInfo. Category falls back to an empty
        // category carrying the same CategoryID, so the ID sent is the table's own either way.
        GameClient.instance.Send(new CreateRouletteTable(table.Category.ID, table.Type, _Create.Private, _Success, _Failed, _Cancel));
    }

    protected override void ReserveRequest(TableInfo _TableInfo, int? _Place, Action _Success, Action<string> _Failed, Action _Canceled)
    {
        GameClient.instance.Send(new RouletteReserve(_TableInfo.ID, _Place, _Success, _Failed, _Canceled));
    }

    /// <summary>
    /// Roulette has no rebuy, so _AutoRebuy is not sent.
    /// </summary>
    protected override void JoinRequest(TableInfo _Join, int? _Place, Action<TableInfo> _Success, Action<string> _Failed, Action _Cancel, Int64 _Amount, bool _AutoRebuy)
    {
        // _Amount is sent as given; _Place may be null.
        GameClient.instance.Send(new JoinRouletteTable(_Join.ID, _Place, _Amount, _Success, _Failed, _Cancel));
    }

    protected override void ObserveRequest(TableInfo _TableInfo, bool _Reserve, int? _Place, Action<TableInfo> _Success, Action<string> _Failed, Action _Canceled)
    {
        // _Reserve is passed through unchanged together with the optional place.
        GameClient.instance.Send(new ObserveRouletteTable(_TableInfo.ID, _Reserve, _Place, _Success, _Failed, _Canceled));
    }
}
