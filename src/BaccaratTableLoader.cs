/*
 * Plugs baccarat into the generic table loader, registered for GameID.BACCARAT through the
 * attribute, and names its asset bundle and scene. Each supported request sends its own baccarat
 * packet through GameClient.instance, carrying the table ID and the caller's callbacks, so
 * outcomes come back through those callbacks rather than return values. The sit-and-go, party,
 * boost and MTT requests have empty bodies, so nothing is sent and their callbacks are never
 * called.
 */
using Network;
using static Network.Packet;
using Network.Packets;
using System;
using UnityEngine;

[SupportGame(new[]
{
	GameID.BACCARAT
})]
public class BaccaratTableLoader : SceneTableLoader
{
    protected override string BundleFileName
    {
        get
        {
            return "baccarat.scene";
        }
    }

    protected override string SceneFileName
    {
        get
        {
            return "BaccaratTable";
        }
    }

    public override void Leave(TableInfo _Table, Action _Success)
    {
        // A table ID of ulong.MaxValue sends nothing, and _Success is not called.
        if (_Table.ID != ulong.MaxValue)
        {
            GameClient.instance.Send(new LeaveBaccaratDesk(_Table.ID, _Success));
        }
    }

    public override void RequestInfo(TableInfo _Table, Action<TableInfo> _Success, Action<string> _Failed)
    {
        GameClient.instance.Send(new ShowBaccaratTable(_Table.ID, _Success, _Failed));
    }

    protected override void PlayNowRequest(TableInfo _TableInfo, Action<TableInfo> _Success, Action<ErrorType> _Failed, Action _Cancel)
    {
        GameClient.instance.Send(new PlayNowBaccarat(_Success, _Failed, _Cancel));
    }

    protected override void PlayNowSitnGoRequest(ITournamentCategory _Category, Action<TableInfo> _Success, Action<string> _Failed, Action _Cancel)
    {
    }

    protected override void PlayNowPartyRequest(PokerCategory _Category, Action<TableInfo> _Success, Action<ErrorType> _Failed, Action _Cancel)
    {
    }

    protected override void PlayNowBoostRequest(ITournamentCategory _Category, Action<TableInfo> _Success, Action<string> _Failed, Action _Cancel)
    {
    }

    protected override void PlayNowMTTRequest(Action<TableInfo> _Success, Action<string> _Failed, Action _Cancel)
    {
    }

    protected override void CreateRequest(TableInfo _Create, Action<TableInfo> _Success, Action<string> _Failed, Action _Cancel)
    {
        // The caller must pass a BaccaratTableInfo, since the cast throws otherwise; the ID comes
        // from Category, which falls back for unknown IDs.
        GameClient.instance.Send(new CreateBaccaratTable(((BaccaratTableInfo)_Create).Category.ID, _Create.Private, _Success, _Failed, _Cancel, false));
    }

    protected override void ReserveRequest(TableInfo _TableInfo, int? _Place, Action _Success, Action<string> _Failed, Action _Canceled)
    {
        // The nullable place is forwarded unchanged; how a null place is handled is left to the
        // packet.
        GameClient.instance.Send(new BaccaratReserve(_TableInfo.ID, _Place, _Success, _Failed, _Canceled));
    }

    protected override void JoinRequest(TableInfo _Join, int? _Place, Action<TableInfo> _Success, Action<string> _Failed, Action _Cancel, long _Amount, bool _AutoRebuy)
    {
        GameClient.instance.Send(new JoinBaccaratTable(_Join.ID, _Place, _Amount, _AutoRebuy, _Success, _Failed, _Cancel));
    }

    protected override void ObserveRequest(TableInfo _TableInfo, bool _Reserve, int? _Place, Action<TableInfo> _Success, Action<string> _Failed, Action _Canceled)
    {
        GameClient.instance.Send(new ObserveBaccaratTable(_TableInfo.ID, _Reserve, _Place, _Success, _Failed, _Canceled));
    }
}
