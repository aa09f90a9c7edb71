using Network;
using Network.Packets;
using System;
using System.Collections;

/// <summary>
/// Opens slots machines. A machine has no scene: its view is built in code by Slots.CreateView,
/// and the lobby's UISlotsLoader (when the table was picked from the slots lobby) slides its
/// splash away once the machine is on screen.
/// </summary>
[SupportGame(new[]
{
	GameID.SLOTS
})]
public class SlotsTableLoader : TableLoader<TableInfo>
{
	#region TableLoader overrides

	public override void Leave(TableInfo _Table, Action _Success)
	{
		// ulong.MaxValue marks a table with no server ID, so nothing is sent.
		if (_Table.ID == ulong.MaxValue)
			return;

		GameClient.instance.Send(new LeaveSlotsTable(_Table.ID, _Success, null, null));
	}

	public override void RequestInfo(TableInfo _Table, Action<TableInfo> _Success, Action<string> _Failed)
	{
		GameClient.instance.Send(new ShowSlotsTable(_Table.ID, _Success, _Failed));
	}

	// Shootouts and tournaments do not exist for slots: these requests send nothing.
	public override void PlayShootout(DeskType _Round, Action _Success)
	{
	}

	protected override void PlayNowSitnGoRequest(ITournamentCategory _Category, Action<TableInfo> _Success, Action<string> _Failed, Action _Cancel)
	{
	}

	protected override void PlayNowPartyRequest(PokerCategory _Category, Action<TableInfo> _Success, Action<Packet.ErrorType> _Failed, Action _Cancel)
	{
	}

	protected override void PlayNowBoostRequest(ITournamentCategory _Category, Action<TableInfo> _Success, Action<string> _Failed, Action _Cancel)
	{
	}

	protected override void PlayNowMTTRequest(Action<TableInfo> _Success, Action<string> _Failed, Action _Cancel)
	{
	}

	protected override void PlayNowRequest(TableInfo _TableInfo, Action<TableInfo> _Success, Action<Packet.ErrorType> _Failed, Action _Cancel)
	{
		// Play now keeps the player on the same machine when the lobby names one.
		SlotsType slotsType = SlotsUtils.GetSupportedSlotsType(_TableInfo as SlotsTableInfo);
		if (slotsType != SlotsType.INVALID)
			GameClient.instance.Send(new PlayNowSlots(slotsType, _Success, _Failed, _Cancel));
		else
			GameClient.instance.Send(new PlayNowSlots(_Success, _Failed, _Cancel));
	}

	protected override void CreateRequest(TableInfo _Create, Action<TableInfo> _Success, Action<string> _Failed, Action _Cancel)
	{
		GameClient.instance.Send(new CreateSlotsTable(SlotsUtils.GetSupportedSlotsType(_Create as SlotsTableInfo), _Create.CategoryID, _Success, _Failed, _Cancel));
	}

	protected override void ReserveRequest(TableInfo _TableInfo, int? _Place, Action _Success, Action<string> _Failed, Action _Canceled)
	{
		// Slots has no reserve command of its own: observing with the reserve flag holds the place.
		GameClient.instance.Send(new ObserveSlotsTable(_TableInfo.ID, true, _Place, _Table =>
		{
			if (_Success != null)
				_Success();
		}, _Failed, _Canceled));
	}

	protected override void JoinRequest(TableInfo _Join, int? _Place, Action<TableInfo> _Success, Action<string> _Failed, Action _Cancel, long _Amount, bool _AutoRebuy)
	{
		GameClient.instance.Send(new JoinSlotsTable(_Join.ID, _Place, _Amount, _AutoRebuy, _Success, _Failed, _Cancel));
	}

	protected override void ObserveRequest(TableInfo _TableInfo, bool _Reserve, int? _Place, Action<TableInfo> _Success, Action<string> _Failed, Action _Canceled)
	{
		GameClient.instance.Send(new ObserveSlotsTable(_TableInfo.ID, _Reserve, _Place, _Success, _Failed, _Canceled));
	}

	protected override bool CanSit(TableInfo _State)
	{
		// Seats taken count seated players and reservations; a full machine still lets in the
		// player who already sits or holds a reservation there.
		int count = (_State.Players != null ? _State.Players.Length : 0) + (_State.ReservedPlaces != null ? _State.ReservedPlaces.Length : 0);
		if (_State.Places > count)
			return true;

		return _State.HasPlayer(Account.instance.ID) || _State.HasPlayerReserve(Account.instance.ID);
	}

	protected override void LoadTable(TableInfo _State, TableInfo _TableInfo, bool _Spectate, bool _IsPlayNow = false, Action _Success = null, Action _Return = null, IUISplash _Splash = null)
	{
		StartCoroutine(LoadAsync(new Session(_State, _Spectate, _Return, _IsPlayNow, _State.AutoRebuyEnabled), _Splash as UISlotsLoader, _Success));
	}

	protected override void PreloadTable(IUISplash _Splash, Action _Success, Action<BundleManager.ErrorCode> _Failed, Action _Cancel)
	{
		// Machines are built from resources already in the client: nothing to download.
		if (_Success != null)
			_Success();
	}

	#endregion

	#region Operations

	IEnumerator LoadAsync(Session _Session, UISlotsLoader _Loader, Action _Success)
	{
		// With multiview off, every table shares the top-left slot and replaces whatever is there.
		MultiviewSlot slot = GetFreeSlot(_Session.IsTemporal, MultiviewManager.Instance.CurrentSlot);
		if (!Account.instance.EnableMultiview)
			slot = MultiviewSlot.TOP_LEFT;

		MultiviewManager.Instance.DetachViewFromSlot(slot);
		yield return StartCoroutine(FreeResources());

		RefreshLobby();

		Slots slots = MenuUtils.CreateAndAttachView<Slots>(slot, false);
		slots.Initialize(GameID, _Session, _Session.Table, _Loader);
		slots.CreateView();

		MultiviewManager.Instance.SwitchToView(slot, true);

		StatisticManager.LogTableJoined(_Session.Spectate);

		// The machine starts its queue once it is on screen: after the splash has slid away, or
		// at once when the table was opened without the slots lobby's loader.
		Action play = () =>
		{
			if (slots.IsNotNULL())
				slots.Play();

			if (_Success != null)
				_Success();
		};

		if (_Loader.IsNotNULL())
			_Loader.HideSplashScreen(slots, play);
		else
			play();
	}

	#endregion
}
