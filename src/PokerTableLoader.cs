/*
 * Loads poker and Omaha tables: the overrides turn the base loader's request hooks into
 * game-specific network packets, and LoadTable builds a session and loads the table view into a
 * multiview slot by coroutine. PlayNow first asks an unanswered player whether they are new
 * through CheckNovice and, when the dialog is shown, leaves the actual play request to the
 * dialog's answer. Shootout play chains a free-slot check, a shootout check, a loading splash and
 * the network request, each step continuing in the previous one's callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

[SupportGame(new GameID[] { GameID.POKER, GameID.OMAHA })]
public class PokerTableLoader : TableLoader<PokerTableState>
{
	PokerSettings Settings
	{
		get { return GameSettings.Get<PokerSettings>(GameID); }
	}

	public override void Leave(TableInfo _Table, Action _Success)
	{
		// An ID of ulong.MaxValue has no server table; nothing is sent and _Success is not called.
		if (_Table.ID == ulong.MaxValue) return;
		
		GameClient.instance.Send(new Network.Packets.LeavePokerDesk(_Table.ID, _Success));
	}

	public override void PlayNow(TableInfo _TableInfo, Action _Return, bool _SwitchToTableIfAvaiale)
	{
		if (CheckNovice(_TableInfo, _Return, _SwitchToTableIfAvaiale)) return;
		
		base.PlayNow(_TableInfo, _Return, _SwitchToTableIfAvaiale);
	}

	public override void PlayShootout(DeskType _Round, Action _Close)
	{
		// When no slot is free, TryFreeSlot gets this same call as its continuation and the
		// request stops here.
		if (!TryFreeSlot(new TableInfo { GameID = GameID.POKER, DeskType = _Round}, () => PlayShootout(_Round, _Close), null))
		{
			return;
		}

		CheckShootout(_Round, () =>
		{
			CreateSplash(ELoaderType.ANIMATION, null, _SplashInstance =>
			{
				GameClient.instance.Send(new Network.Packets.PlayNowPokerShootout(_Round, _Table =>
				{
					if (_Close != null) _Close();
					
					MetricsManager.LogMetric(MetricsEventType.PLAYNOW_TN_SUCCESS, new Dictionary<string, object> { { "players", _Table.Players.Length.ToString() } });
					
					Play(_Table, null, null, false, true, null, _SplashInstance, null);
				}, _Msg => OnRequestFailed(null, PlayNowErrorString, false, _SplashInstance), () => DestroySplash(null, _SplashInstance)));
			}, null);
		}, _Close);
	}

	public override void RequestInfo(TableInfo _Table, Action<TableInfo> _Success, Action<string> _Failed)
	{
		GameClient.instance.Send(new Network.Packets.DesksInfo(new TableInfo[]{ _Table }, 
			_Tables =>
			{
				// The response is searched by ID; a missing table reports "Cant find table"
				// instead of success.
				TableInfo table = Array.Find(_Tables, _Obj => _Obj.ID == _Table.ID);
				if (table != null)
				{
					if (_Success != null) _Success(table);
				}
				else if (_Failed != null) _Failed("Cant find table");
			}, _Failed));
	}
	
	protected override void PlayNowSitnGoRequest(ITournamentCategory _Category, Action<TableInfo> _Success, Action<string> _Failed, Action _Cancel)
	{
		GameClient.instance.Send(new Network.Packets.PlayNowPokerSitnGo(_Category.TournamentBuyIn, _Success, _Failed, _Cancel));
	}
	
	protected override void PlayNowBoostRequest(ITournamentCategory _Category, Action<TableInfo> _Success, Action<string> _Failed, Action _Cancel)
	{
		GameClient.instance.Send(new Network.Packets.PlayNowPokerBoost(_Category.TournamentBuyIn, _Success, _Failed, _Cancel));
	}

	protected override void PlayNowMTTRequest(Action<TableInfo> _Success, Action<string> _Failed, Action _Cancel)
	{
		GameClient.instance.Send(new Network.Packets.PlayNowPokerMTT(_Success, _Failed, _Cancel));
	}

	protected override void PlayNowPartyRequest(PokerCategory _Category, Action<TableInfo> _Success, Action<Network.Packet.ErrorType> _Failed, Action _Cancel)
	{
		GameClient.instance.Send(new Network.Packets.PlayNowPokerParty(_Category.SmallBlind, _Success, _Failed, _Cancel));
	}

	protected override void LoadTable(PokerTableState _State, TableInfo _TableInfo, bool _Spectate, bool _IsPlayNow = false, Action _Success = null, Action _Return = null, IUISplash _Splash = null)
	{
		StartCoroutine(LoadAsync(new Session(_TableInfo, _Spectate, _Return, _IsPlayNow, _State.AutoRebuyEnabled), _State, _Success));
	}

	protected override void PreloadTable(IUISplash _Splash, Action _Success, Action<BundleManager.ErrorCode> _Failed, Action _Cancel)
	{
		// Nothing is preloaded for these games, so success is reported at once.
		if (_Success != null) _Success();
	}

	protected override bool CanSit(PokerTableState _State)
	{
		// With no player or reservation data the seat is treated as available.
		if (_State.Players == null && _State.ReservedPlaces == null) return true;

		// The count prefers the seated list over reservations; for example 6 seat places with 6
		// players gives false unless the account is among the players or holds a reservation.
		int playerCount = _State.Players != null ? _State.Players.Count : _State.ReservedPlaces != null ? _State.ReservedPlaces.Length : 0;
		return _State.SeatPlaces.Length > playerCount
			|| (_State.Players != null && _State.Players.Any(_Player => _Player.ID == Account.instance.ID))
				|| (_State.ReservedPlaces != null && _State.ReservedPlaces.Any(_Place => _Place.PlayerID == Account.instance.ID));
	}

	protected override void ReserveRequest(TableInfo _TableInfo, int? _Place, Action _Success, Action<string> _Failed, Action _Canceled)
	{
		GameClient.instance.Send(new Network.Packets.PokerReserve(_TableInfo.ID, _Place, _Success, _Failed, _Canceled));
	}

	protected override void ObserveRequest(TableInfo _TableInfo, bool _Reserve, int? _Place, Action<PokerTableState> _Success, Action<string> _Failed, Action _Canceled)
	{
		GameClient.instance.Send(new Network.Packets.ObservePokerTable(_TableInfo.ID, _Reserve, _Place, _Success, _Failed, _Canceled));
	}

	protected override void CreateRequest(TableInfo _Create, Action<TableInfo> _Success, Action<string> _Failed, Action _Cancel)
	{
		// The first packet only returns the new desk ID; the nested Desk packet fetches its table
		// info, which is what _Success receives.
		GameClient.instance.Send(new Network.Packets.CreatePokerTable(GameID, Account.instance.Info.PokerDesksSelectionType, Settings.TableDifficulty, ((PokerTableInfo)_Create).MinBet,
			_Create.Places, ((PokerTableInfo)_Create).Speed, _Create.IsPro, _DeskId =>
			{
				GameClient.instance.Send(new Network.Packets.Desk(_DeskId, true, _Success, _Failed));
			}, _Failed, _Cancel));
	}

	protected override void PlayNowRequest(TableInfo _TableInfo, Action<TableInfo> _Success, Action<Network.Packet.ErrorType> _Failed, Action _Cancel)
	{
		// IsNovice is nullable, so an unanswered question is sent as false.
		GameClient.instance.Send(new Network.Packets.PlayNowPoker(GameID, Settings.IsNovice == true, _Success, _Failed, _Cancel));
	}

	protected override void JoinRequest(TableInfo _Join, int? _Place, Action<TableInfo> _Success, Action<string> _Failed, Action _Cancel, long _Amount, bool _AutoRebuy)
	{
		// The join packet's success carries no table, so the requested TableInfo is passed to
		// _Success.
		GameClient.instance.Send(new Network.Packets.JoinPokerTable(_Join.ID, _Place, _Amount, _AutoRebuy, () => _Success(_Join), _Failed, _Cancel));
	}

	// Returns true when the novice dialog was shown, telling PlayNow to stop; the dialog's Return
	// then stores the answer and either replays PlayNow or opens help. The question is skipped
	// when the remote flag is off, an answer is stored, dialogs are not allowed, or the player is
	// in a tournament with no tournament table view.
	bool CheckNovice(TableInfo _TableInfo, Action _Return, bool _SwitchToTableIfAvaiale)
	{
		if (!RemoteConfig.CheckNovicePlayers) return false;
		if (Settings.IsNovice != null) return false;
		if (!TableManager.AllowDialogs) return false;
		if (TournamentManager.Instance.MTTStatus == MTTStatus.IN_TOURNAMENT)
		{
			if (!TableManager.Instance.HasTableView(_Table => _Table.IsMTT)) return false;
		}

		bool? isNovice = null;
		// The lock stays held until the dialog returns.
		if (Lock != null) Lock.SetLock(true);

		UIDialogModal dialog = UIDialogText.Instantiate("QUESTION_IS_NOVICE", Language.Get("DIALOG_QUESTION_IS_NOVICE_TITLE", false, null), string.Empty, new[] {
			new UIContentButton { Text = Language.Get("DIALOG_QUIT_YES", false, null), Delegate = () => isNovice = false },
			new UIContentButton { Text = Language.Get("DIALOG_QUIT_NO", false, null), Delegate = () => isNovice = true } });
			
		// Closing without a button leaves isNovice null: false is stored, yet the novice branch
		// runs, opening the tutorial for poker or the help center otherwise. Because IsNovice is
		// no longer null, the replayed PlayNow passes CheckNovice.
		dialog.Return = () =>
		{
			if (Lock != null) Lock.SetLock(false);
			
			StatisticManager.LogNoviceAnswer(isNovice == true);
			Settings.IsNovice = isNovice == true;
			if (isNovice == false)	PlayNow(_TableInfo, _Return, _SwitchToTableIfAvaiale);
			else if (GameID == GameID.POKER) PokerTutorial.Instantiate(true, MultiviewSlot.ALL);
			else MenuSettingsHelp.Instantiate(GameID, MenuSettingsHelp.Type.HELP, UISettingsHelpGarbetia.PageType.HELP_CENTER);
		};

		return true;
	}

	void SwitchNovice()
	{
		Settings.IsNovice = false;
	}

	IEnumerator LoadAsync(Session _Session, PokerTableState _State, Action _Success = null)
	{
		MultiviewSlot slot = GetFreeSlot(_Session.IsTemporal, MultiviewManager.Instance.CurrentSlot);

		// Without multiview every table uses the top-left slot.
		if (!Account.instance.EnableMultiview) slot = MultiviewSlot.TOP_LEFT;

		// The slot's view is detached before resources are freed, and the coroutine waits for the
		// freeing to finish before creating the new view.
		MultiviewManager.Instance.DetachViewFromSlot(slot);
		yield return StartCoroutine(FreeResources());
		
		RefreshLobby();
		
		Poker poker = MenuUtils.CreateAndAttachView<Poker>(slot, false);
		poker.Initialize(GameID, _Session, _State, true);
		
		MultiviewManager.Instance.SwitchToView(slot, true);

		UIDialogGiftsShop.Instantiate(null, null, null, null, true);
			
		// Loading any table marks the player as not novice, so the question is not asked
		// afterwards.
		SwitchNovice();
		
		StatisticManager.LogTableJoined(_Session.Spectate);

		if (_Success != null) _Success();
	}
}
