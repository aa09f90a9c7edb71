/*
 * Gets the player onto a game table from the lobby: observing, joining, creating, and several
 * play-now and tournament modes. Public entry points first switch to an already open view or call
 * TryFreeSlot, which may quit another table and then re-run the same entry point. Next come chip
 * checks, then a splash shown with the shared Lock raised, and then an abstract request
 * implemented by a subclass. Successful requests lead into the protected Play and then
 * LoadAndJoin, which joins an open view directly or preloads, observes with a reservation, loads
 * the table and joins. Failures and cancels go through OnRequestFailed or OnRequestCanceled, which
 * remove the splash, release the Lock and optionally stop listening to table events.
 */
using System;
using System.Collections;
using System.Linq;

using UnityEngine;

using Network;
using static Network.Packet;


#region Table Loader
/// <summary>
/// TState is the subclass's table state. ObserveRequest delivers it, and it is then handed to
/// CanSit and LoadTable; this base class never inspects it.
/// </summary>
public abstract class TableLoader<TState> : MonoBehaviour, ITableLoader
{
	/// <summary>
	/// Chooses the splash factory in GetSplashFactory: PROCESSING always uses UIProcessing.Factory,
	/// while ANIMATION uses the caller's factory or falls back to UIBlurredLoader.Factory.
	/// </summary>
	protected enum ELoaderType
	{
		#region Enumerator
		ANIMATION,
		PROCESSING,
		#endregion
	}
	
	/// <summary>
	/// Set by Init. Create refuses any TableInfo whose GameID differs from this value.
	/// </summary>
	protected GameID            GameID { get; private set; }
	/// <summary>
	/// Raised while a splash is up, a table is being left, or a lock-on-show dialog is open, and
	/// released when each of those ends. Every use checks it for null, so a loader initialised
	/// without a lock still works.
	/// </summary>
	protected LockCounter       Lock   { get; private set; }
	
	protected TableLoader()
	{
		
	}
	
	public abstract void Leave(TableInfo _Table, Action _Success);
	public abstract void PlayShootout(DeskType _Round, Action _Success);
	public abstract void RequestInfo(TableInfo _Info, Action<TableInfo> _Success, Action<string> _Failed);
	
	protected abstract bool CanSit(TState _State);
	/// <summary>
	/// Called from Play only for tables that are not IsSingle and where the player has no seated
	/// session, to hold _Place before the buy-in dialog or join.
	/// </summary>
	protected abstract void ReserveRequest(TableInfo _TableInfo, int? _Place, Action _Success, Action<string> _Failed, Action _Canceled);
	/// <summary>
	/// OnJoinTable calls this with _Reserve true and the wanted place. OnObserveTable calls it with
	/// false and no place, for pure spectating.
	/// </summary>
	protected abstract void ObserveRequest(TableInfo _TableInfo, bool _Reserve, int? _Place, Action<TState> _Success, Action<string> _Failed, Action _Canceled);
	protected abstract void PlayNowRequest(TableInfo _TableInfo, Action<TableInfo> _Success, Action<ErrorType> _Failed, Action _Cancel);
	protected abstract void PlayNowPartyRequest(PokerCategory _Category, Action<TableInfo> _Success, Action<ErrorType> _Failed, Action _Cancel);
	protected abstract void PlayNowSitnGoRequest(ITournamentCategory _Category, Action<TableInfo> _Success, Action<string> _Failed, Action _Cancel);
	protected abstract void PlayNowBoostRequest(ITournamentCategory _Category, Action<TableInfo> _Success, Action<string> _Failed, Action _Cancel);
	protected abstract void PlayNowMTTRequest(Action<TableInfo> _Success, Action<string> _Failed, Action _Cancel);
	protected abstract void CreateRequest(TableInfo _Create, Action<TableInfo> _Success, Action<string> _Failed, Action _Cancel);
	/// <summary>
	/// Receives the chip amount and auto-rebuy flag already resolved by Join, so the defaulting
	/// rules live there and not in subclasses.
	/// </summary>
	protected abstract void JoinRequest(TableInfo _Join, int? _Place, Action<TableInfo> _Success, Action<string> _Failed, Action _Cancel, long _Amount, bool _AutoRebuy);
	/// <summary>
	/// OnObserveTable passes a _Success that only destroys the splash. OnJoinTable passes one that
	/// issues Join, so the seat request follows the table load.
	/// </summary>
	protected abstract void LoadTable(TState _State, TableInfo _TableInfo, bool _Spectate, bool _IsPlayNow = false, Action _Success = null, Action _Return = null, IUISplash _Splash = null);
	/// <summary>
	/// Every caller routes _Failed to OnPreloadFailed, giving the player a retry that restarts the
	/// whole entry point.
	/// </summary>
	protected abstract void PreloadTable(IUISplash _Splash, Action _Success, Action<BundleManager.ErrorCode> _Failed, Action _Cancel);
	
	//Multilingual replacement
	protected virtual string JoinTableErrorString    { get { return Language.Get("ERROR_PACKET_JOINTABLE"   , false); } }
	protected virtual string SpectateErrorString     { get { return Language.Get("ERROR_PACKET_SPECTATE"    , false); } }
	protected virtual string PlayNowErrorString      { get { return Language.Get("ERROR_PACKET_PLAYNOW"     , false); } }
	/// <summary>
	/// Null by default, so PlayNow falls back to the server's error text for an outdated client.
	/// </summary>
	protected virtual string PlayNowOldVersionErrorString  { get { return null; } }
	protected virtual string CreateTableErrorString  { get { return Language.Get("ERROR_PACKET_CREATE_TABLE", false); } }

	/// <summary>
	/// Must run before any entry point so that GameID comparisons in Create and Lock handling use
	/// the intended values.
	/// </summary>
	public void Init(GameID _GameID, LockCounter _LockObject)
	{
		GameID = _GameID;
		Lock   = _LockObject;
	}
	
	/// <summary>
	/// Forwards with _IsPlayNow false, so the protected Play runs CheckTable first. It passes no
	/// auto-rebuy override and no splash, which lets Play decide on its own splash and buy-in
	/// dialog.
	/// </summary>
	public virtual void Play(TableInfo _Join, int? _Place = null, Action _Return = null, bool _ChipsDialog = false, IUISplashFactory _SplashFactory = null)
	{
		Play(_Join, _Place, _Return, _ChipsDialog, false, null, null, _SplashFactory);
	}
	
	/// <summary>
	/// Observe: stay at table without places
	/// </summary>
	public virtual void Observe(TableInfo _Join, Action _Return, IUISplashFactory _SplashFactory = null)
	{
		// If a view for this table is already open, the call only switches to it and loads
		// nothing.
		if (TableManager.Instance.SwitchToTableViewIfAvaliable(_Join))
			return;
		
		// When TryFreeSlot has to quit another table it returns false and keeps a lambda that
		// calls Observe again with the same arguments after the quit succeeds.
		if (!TryFreeSlot(_Join, () => Observe(_Join, _Return, _SplashFactory), null))
			return;
		
		// Inside the splash, assets are preloaded before observing. A preload failure offers a
		// retry that restarts Observe from the top, including the view and slot checks.
		Action<IUISplash> _createSplash = _SplashInstance =>
		{
			PreloadTable(
				_SplashInstance,
				() => OnObserveTable(_Join, _SplashInstance),
				_Error => OnPreloadFailed(_Join, _Error, _SplashInstance, () => Observe(_Join, _Return, _SplashFactory)),
				() => OnRequestCanceled(_Join, false, _SplashInstance)
			);
		};
		
		CreateSplash(ELoaderType.ANIMATION, _SplashFactory, _createSplash);
	}

	// Table info passed by lobby after PlayNow request was sent.
	public virtual void PlayNow(TableInfo _TableInfo, Action _Return, bool _SwitchToTableIfAvaiale)
	{
		// The default FindTableForPlayNow matches any regular table view. An open regular table
		// therefore wins over a new play-now request when the caller allows switching.
		if (_SwitchToTableIfAvaiale && TableManager.Instance.SwitchToTableViewIfAvaliable(FindTableForPlayNow(_TableInfo)))
			return;
		
		if (!TryFreeSlot(_TableInfo, () => PlayNow(_TableInfo, _Return, _SwitchToTableIfAvaiale), null))
			return;
		
		// This one dictionary is shared by the three callbacks. Each adds its own key before
		// logging, so the success metric carries game_id plus players, and the failure metric
		// carries game_id plus text.
		var metricsData = new System.Collections.Generic.Dictionary <string, object> 
		{ { "game_id", ((uint)_TableInfo.GameID).ToString () } };
		MetricsManager.LogMetric (MetricsEventType.PLAYNOW_REQUEST, metricsData);
		
		Action<IUISplash> createSplash = (splash) =>
		{
			// On success the same splash goes on into Play with _IsPlayNow true. This skips
			// CheckTable and keeps the one splash on screen until the join completes.
			PlayNowRequest (_TableInfo,
				(table) => {
					metricsData.Add ("players", table.Players.Length.ToString ());
					MetricsManager.LogMetric (MetricsEventType.PLAYNOW_SUCCESS, metricsData);
					Play (table, null, null, false, true, null, splash, null);
				},
				(error) => {
					metricsData.Add ("text", error.Text);
					MetricsManager.LogMetric (MetricsEventType.PLAYNOW_FAILED, metricsData);
					// An outdated client gets a dialog with Cancel and an Update button that opens
					// the app through ExternalApp.OpenApp. Any other code shows the generic
					// play-now error.
					if (error.Code == "OLD_CLIENT_VERSION")
					{
						OnRequestFailed (null, PlayNowOldVersionErrorString ?? error.Text, false, splash, Language.Get ("MESSAGES_EVENT_CROSSLOGIN_TITLE", false), new[] {
							new UIContentButton {
								Text = Language.Get ("GENERAL_CANCEL", false)
							},
							new UIContentButton {
								Text = Language.Get ("UPDATE", false),
								Type = UIContentButton.ButtonType.Positive,
								Delegate = () => ExternalApp.OpenApp (AppConfig.APP_ID)
							}
						});
					}
					else
						OnRequestFailed (null, PlayNowErrorString, false, splash);
				},
				() => {
					// A cancelled play-now request is logged as a timeout, and only the splash is
					// removed.
					metricsData.Add ("text", "Cancelled");
					MetricsManager.LogMetric (MetricsEventType.PLAYNOW_TIMEOUT, metricsData);
					DestroySplash (null, splash);
				});
		};
		
		
		// A null factory with ANIMATION means the UIBlurredLoader splash is used.
		CreateSplash(ELoaderType.ANIMATION, null, createSplash);
	}

	public virtual void PlaySitnGo(ITournamentCategory _Category, Action _Close)
	{
		// No real table exists yet, so a placeholder TableInfo holding only GameID and DeskType
		// lets TryFreeSlot apply its slot and shootout rules.
		if (!TryFreeSlot(new TableInfo { GameID = GameID.POKER, DeskType = DeskType.SITNGO }, () => PlaySitnGo(_Category, _Close), null))
			return;

		// The chip check needs buy-in plus fee, for example 100 + 10 means at least 110 chips.
		// _Close is handed over as the failure callback.
		CheckSitnGo(_Category.TournamentBuyIn, _Category.TournamentFee, () =>
		{
			CreateSplash(ELoaderType.ANIMATION, null, _SplashInstance =>
			{
				PlayNowSitnGoRequest(_Category, 
				(_TableInfo) =>
				{
					// The caller's window is closed before Play starts, so it is gone once the
					// table begins loading.
					if(_Close != null)
						_Close();
					
					MetricsManager.LogMetric(MetricsEventType.PLAYNOW_TN_SUCCESS, new System.Collections.Generic.Dictionary <string, object>
	                {{"players", _TableInfo.Players.Length.ToString()}});
					Play(_TableInfo, null, null, false, true, null, _SplashInstance, null);
				},
				(_Msg) =>
				{
					// The server message is ignored; the player always sees the localized play-now
					// error.
					OnRequestFailed(null, PlayNowErrorString, false, _SplashInstance);
				},
				() =>
				{
					DestroySplash(null, _SplashInstance);
				});
			});
		}, _Close);
	}

	/// <summary>
	/// Follows the same sequence as PlaySitnGo, with the BOOST desk type in the slot check and
	/// PlayNowBoostRequest as the request.
	/// </summary>
	public virtual void PlayBoost(ITournamentCategory _Category, Action _Close)
	{
		if (!TryFreeSlot(new TableInfo { GameID = GameID.POKER, DeskType = DeskType.BOOST }, () => PlayBoost(_Category, _Close), null))
			return;
		
		CheckSitnGo(_Category.TournamentBuyIn, _Category.TournamentFee, () =>
		{
			CreateSplash(ELoaderType.ANIMATION, null, _SplashInstance =>
			{
				PlayNowBoostRequest(_Category, 
				(_TableInfo) =>
				{
					if(_Close != null)
						_Close();
					
					MetricsManager.LogMetric(MetricsEventType.PLAYNOW_TN_SUCCESS, new System.Collections.Generic.Dictionary <string, object>
	                {{"players", _TableInfo.Players.Length.ToString()}});
					Play(_TableInfo, null, null, false, true, null, _SplashInstance, null);
				},
				(_Error) =>
				{
					OnRequestFailed(null, PlayNowErrorString, false, _SplashInstance);
				},
				() =>
				{
					DestroySplash(null, _SplashInstance);
				});
			});
		}, _Close);
	}
	
	public virtual void PlayMTT(Action _Close, IUISplashFactory _SplashFactory = null)
	{
		// At most one MTT flow is entered here: any open MTT table view is brought forward instead
		// of sending a new request.
		var tableView = TableManager.Instance.GetTableView(_Table => _Table.IsMTT);
		if (ExtensionUINode.IsNotNULL (tableView))
		{
			MultiviewManager.Instance.SwitchToView(tableView.Slot);
			return;
		}

		if (!TryFreeSlot(new TableInfo { GameID = GameID.POKER, DeskType = DeskType.MTT }, () => PlayMTT(_Close, _SplashFactory), null))
			return;

			// This is the only entry point that overrides the splash text, using LOADING_MTT
			// instead of TABLE_LOADING_TITLE.
			CreateSplash(ELoaderType.ANIMATION, _SplashFactory, _SplashInstance =>
			{
				PlayNowMTTRequest(
				(_TableInfo) =>
				{
					if(_Close != null)
						_Close();
					
					MetricsManager.LogMetric(MetricsEventType.PLAYNOW_TN_SUCCESS, new System.Collections.Generic.Dictionary<string, object>
					{{"players", _TableInfo.Players.Length.ToString()}});
					Play(_TableInfo, null, null, false, true, null, _SplashInstance, _SplashFactory);
				},
				(_Error) =>
				{
					OnRequestFailed(null, PlayNowErrorString, false, _SplashInstance);
				},
				() => 
				{
					DestroySplash(null, _SplashInstance);
				});
			}, Language.Get ("LOADING_MTT", false));
	}
	
	/// <summary>
	/// Play Party
	/// </summary>
	/// <param name="_Category">Category</param>
	/// <param name="_AutoRebuy">Should we rebuy automatically?</param>
	/// <param name="_Close">Close action</param>
	public virtual void PlayParty(PokerCategory _Category, bool _AutoRebuy, Action _Close)
	{
		// The placeholder is marked IsParty because no table is known yet.
		if (!TryFreeSlot(new TableInfo {GameID = GameID.POKER, IsParty = true}, () => PlayParty(_Category, _AutoRebuy, _Close), null))
			return;

		// Only the category's minimum buy-in is required before the request is sent.
		CheckRegular(_Category.Buyin.MinBuyin, () =>
		{
			CreateSplash(ELoaderType.ANIMATION, null, (_SplashInstance) =>
			{
				PlayNowPartyRequest(_Category,
				(_TableInfo)=>
				{
					if (_Close != null)
						_Close();

					// The caller's auto-rebuy choice is passed as an explicit override, so it
					// takes precedence over the server's TableInfo.AutoRebuyEnabled.
					Play(_TableInfo, null, null, false, true, _AutoRebuy, _SplashInstance, null);
				},
				(_Error)=>
				{
					if (_Error.Code == "OLD_CLIENT_VERSION")
					{
						// The message names the current party event's short title when a schedule
						// entry and its party data both exist. Otherwise it shows the server's
						// text.
						PartyData _PartyData = null;
						if(TournamentManager.Instance.PartySchedule.Current != null)
						{
							_PartyData = TournamentManager.Instance.GetPartyData(TournamentManager.Instance.PartySchedule.Current.Type);
						}
						OnRequestFailed (null, _PartyData != null ? Language.Format("ERROR_PACKET_PLAYNOW_OLD_VERSION", _PartyData.ShortTitle) : _Error.Text, false, _SplashInstance,
							Language.Get ("MESSAGES_EVENT_CROSSLOGIN_TITLE", false), new[] {
							new UIContentButton {
								Text = Language.Get ("GENERAL_CANCEL", false)
							},
							new UIContentButton {
								Text = Language.Get ("UPDATE", false),
								Type = UIContentButton.ButtonType.Positive,
								Delegate = () => ExternalApp.OpenApp (AppConfig.APP_ID)
							}
						});
					}else
						OnRequestFailed(null, PlayNowErrorString, false, _SplashInstance);
				},
				() =>
				{
					DestroySplash(null, _SplashInstance);
				});
			});
		}, _Close);
	}

	public virtual void Create(TableInfo _Create, Action _Return, bool _ChipsDialog = false, IUISplashFactory _SplashFactory = null)
	{
		#region Hot Fix
		// A null table, or one for a different game, is logged and dropped, and no callback is
		// invoked.
		if (_Create == null || _Create.GameID != GameID)
		{
			Print.LogError(string.Format("Expected {0}, got: {1}", GameID, (_Create == null ? "null" : _Create.GameID.ToString())));
			return;
		}
		#endregion
		
		// Runs only after CheckTable confirms the player is seated or has the required chips or
		// coins.
		Action check = () =>
		{
			if (TableManager.Instance.SwitchToTableViewIfAvaliable(_Create))
				return;
			
			if (!TryFreeSlot(_Create, () => Create(_Create, _Return, _ChipsDialog, _SplashFactory), null))
				return;
			
			// With a chips dialog a PROCESSING splash is used and destroyed before Play. Play
			// shows its buy-in dialog only when _SplashInstance is null, so clearing it here is
			// what enables that dialog.
			CreateSplash((_ChipsDialog ? ELoaderType.PROCESSING : ELoaderType.ANIMATION), _SplashFactory, _SplashInstance =>
			{
				CreateRequest(_Create,
				(_Table) =>
				{
					if (_ChipsDialog)
					{
						DestroySplash(null, _SplashInstance);
						_SplashInstance = null;
					}
					
					Play(_Table, null, _Return, _ChipsDialog, false, null, _SplashInstance, _SplashFactory);
				},
				(_Msg) =>
				{
					OnRequestFailed(null, CreateTableErrorString, false, _SplashInstance);
				},
				() =>
				{
					DestroySplash(null, _SplashInstance);
				});
			});
		};
		
		CheckTable(_Create, check, null);
	}

	public virtual void StopLoading()
	{
		// Stops every coroutine running on this MonoBehaviour, such as FreeResources if a subclass
		// started it.
		StopAllCoroutines ();
	}

	/// <summary>
	/// Central join path shared by every entry point. _IsPlayNow skips CheckTable because play-now
	/// and tournament flows have already done their own checks.
	/// </summary>
	protected void Play(TableInfo _Join, int? _Place, Action _Return, bool _ChipsDialog, bool _IsPlayNow, bool? _AutoRebuyEnabled, IUISplash _SplashInstance, IUISplashFactory _SplashFactory)
	{
		Action checkTable = () =>
		{
			// The early return happens only when no view exists and TryFreeSlot could not free a
			// slot. When a view does exist, the code continues so the player can take a seat at a
			// table they are watching.
			if (!TableManager.Instance.SwitchToTableViewIfAvaliable(_Join) && !TryFreeSlot(_Join, () => Play(_Join, _Place, _Return, _ChipsDialog, _IsPlayNow, _AutoRebuyEnabled, _SplashInstance, _SplashFactory), _SplashInstance))
				return;
				
			Table _Table = TableManager.Instance.GetTableView(_Join);
			// The buy-in dialog is shown only when requested, dialogs are allowed, no splash is
			// running, and the player is not already seated. Seating is checked in the open view
			// if there is one, otherwise in the TableInfo player list.
			if (_ChipsDialog && TableManager.AllowDialogs && _SplashInstance == null && ((ExtensionUINode.IsNULL(_Table) && null == _Join.GetPlayerByID<PlayerInfo>(Account.instance.ID)) || (ExtensionUINode.IsNotNULL(_Table) && null == _Table.GetPlayerByID<PlayerBase>(Account.instance.ID))))
			{
				Action action = () =>
				{
					// Tournaments skip the buy-in dialog and pass no chip amount, so Join works
					// out the default.
					if (_Join.IsTournament)
					{
						LoadAndJoin(_Join, _Place, _Return, _AutoRebuyEnabled.HasValue ? _AutoRebuyEnabled : _Join.AutoRebuyEnabled, _IsPlayNow, null, null, _SplashFactory);
					}
					else
					{
						// The dialog returns the chosen amount and auto-rebuy flag. Its initial
						// auto-rebuy comes from the override, then the open session, then the
						// TableInfo.
						UIDialogChipsBuyInGame.Instantiate(null, _Join, _Table, (_Amount, _AutoRebuy) =>
						{
							LoadAndJoin(_Join, _Place, _Return, _AutoRebuy, _IsPlayNow, _Amount, null, _SplashFactory);
						}, null, _AutoRebuyEnabled.HasValue ? _AutoRebuyEnabled : (ExtensionUINode.IsNotNULL(_Table) ? _Table.Session.AutoRebuyEnabled : _Join.AutoRebuyEnabled));
					}
				};
				
				// For multi-seat tables with no seated session (no view, no session, or only
				// spectating), a seat is reserved before the dialog or join. UIProcessing covers
				// the wait, a failure shows ERROR_NO_PLACE, and a cancel only removes the
				// processing overlay.
				if(!_Join.IsSingle && (ExtensionUINode.IsNULL(_Table) || null == _Table.Session || _Table.Session.Spectate))
				{
					Print.Log(string.Format("Reserve place = {0}, DeskID = {1}", _Place, _Join.ID));

					UIProcessing.Instantiate();
					ReserveRequest(_Join, _Place,
						() => 
					{
						UIProcessing.DestroyInstance();
						
						action();
					},
					(_Msg) => 
					{
						UIProcessing.DestroyInstance();
						
						UIDialogText.Instantiate(UIDialogModal.DEFAULT_ID, new UISize(740f, 100f), 
						                         Language.Get("ERROR"                , false), 
						                         Language.Get("ERROR_NO_PLACE"       , false), 
						                         new[] { new UIContentButton() { Text = Language.Get("GENERAL_OK", false) } }, 
						                         true, 
						                         UIPriority.Dialog, UIDialog.BehaviourType.HideIfHidden);
					}, UIProcessing.DestroyInstance);
				}
				else
				{
					action.Invoke();
				}
			}
			else
			{
				// Without a dialog, the join goes ahead with no amount and reuses any existing
				// splash.
				LoadAndJoin(_Join, _Place, _Return, _AutoRebuyEnabled.HasValue ? _AutoRebuyEnabled : _Join.AutoRebuyEnabled, _IsPlayNow, null, _SplashInstance, _SplashFactory);
			}
		};
		
		// Play-now results come straight from the server, so only other callers are re-checked for
		// chips or seating.
		if (_IsPlayNow)
			checkTable();
		else
			CheckTable(_Join, checkTable, null);
	}
	
	private void Join(TableInfo _Join, int? _Place, bool _AutoRebuyEnabled, long? _ChipsAmount, Action<TableInfo> _Success, Action _Failed, Action _Cancel)
	{
		// Default buy-in: YourBuyIn if nonzero; otherwise the min/max midpoint capped by
		// RealAmount; then raised to at least MinBuyin. For min 100, max 400, balance 200:
		// midpoint 250, capped to 200, result 200. With a balance of 50: capped to 50, raised to
		// 100. The cast truncates, so 250.5 becomes 250.
		if (!_ChipsAmount.HasValue)
		{
			long defBuyIn = (long)_Join.YourBuyIn;
			
			if(defBuyIn == 0)
				defBuyIn = (long) Math.Min((_Join.Buyin.MinBuyin + _Join.Buyin.MaxBuyin) / 2D, Account.instance.Info.RealAmount);
			
			_ChipsAmount = Math.Max(defBuyIn, _Join.Buyin.MinBuyin);
		}
		
		// Shared by the success, error and cancel callbacks, which each add players or text before
		// logging.
		var metricsData = new System.Collections.Generic.Dictionary <string, object> 
		{
			{ "table_id", _Join.ID.ToString() },
			{ "game_id", ((uint)_Join.GameID).ToString () },
			{ "desk_type", ((int)_Join.DeskType).ToString () }
		};
		MetricsManager.LogMetric (MetricsEventType.JOIN_REQUEST, metricsData);
		JoinRequest(_Join, _Place, 
		            (_TableInfo) =>
		            {
						metricsData.Add ("players", _TableInfo.Players.Length.ToString ());
						MetricsManager.LogMetric (MetricsEventType.JOIN_SUCCESS, metricsData);
		                Table _Table = TableManager.Instance.GetTableView(_TableInfo);
						// The open view takes the auto-rebuy value the server returned, replacing
						// what LoadAndJoin set before the request.
						if (ExtensionUINode.IsNotNULL(_Table))
							_Table.Session.AutoRebuyEnabled = _TableInfo.AutoRebuyEnabled;

		                if (_Success != null)
		                    _Success(_TableInfo);
		            }, (_Msg) =>
					{
						metricsData.Add ("text", _Msg);
						MetricsManager.LogMetric (MetricsEventType.JOIN_ERROR, metricsData);
						if (_Failed != null)
		                    _Failed();
					}, 
		            () =>
					{
						metricsData.Add ("text", "Cancelled");
						MetricsManager.LogMetric (MetricsEventType.JOIN_ERROR, metricsData);
						if (_Cancel != null)
		                    _Cancel();
					}, _ChipsAmount.Value, _AutoRebuyEnabled);
	}
	
	/// <summary>
	/// Splits on whether a table view is already open. An open view is joined directly; otherwise
	/// the table is preloaded, observed with a reservation, loaded and then joined through
	/// OnJoinTable.
	/// </summary>
	private void LoadAndJoin(TableInfo _Join, int? _Place, Action _Return, bool? _AutoRebuyEnabled, bool _IsPlayNow, long? _ChipsAmount, IUISplash _SplashInstance, IUISplashFactory _SplashFactory)
	{
		Table _Table = TableManager.Instance.GetTableView(_Join);
		if (ExtensionUINode.IsNotNULL(_Table))
		{
			// The session gets the nullable flag before the request; Join later overwrites it with
			// the server's value.
			_Table.Session.AutoRebuyEnabled = _AutoRebuyEnabled;
			
			Action<IUISplash> createSplash = _Splash => 
			{
				// On this path a missing place is sent as -1, whereas OnJoinTable passes null
				// through. A missing auto-rebuy flag becomes false.
				Join(_Join, _Place.HasValue ? _Place.Value : -1, _AutoRebuyEnabled.HasValue ? _AutoRebuyEnabled.Value : false, _ChipsAmount,
					_TableInfo => OnJoinSuccess(_TableInfo, _Splash),
					() => OnRequestFailed(_Join, JoinTableErrorString, false, _Splash),
					() => OnRequestCanceled(_Join, false, _Splash)
				);
			};
			
			// An existing splash is reused; otherwise the lighter PROCESSING splash is enough
			// because the table is already loaded.
			if (_SplashInstance == null)
				CreateSplash(ELoaderType.PROCESSING, _SplashFactory, createSplash);
			else
				createSplash(_SplashInstance);
			
		}
		else
		{
			Action<IUISplash> createSplash = _Splash => 
			{
				PreloadTable(
					_Splash,
					() => OnJoinTable(_Join, _Place, _Return, _AutoRebuyEnabled, _IsPlayNow, _ChipsAmount, _Splash),
					_Error => OnPreloadFailed(_Join, _Error, _Splash, () => LoadAndJoin(_Join, _Place, _Return, _AutoRebuyEnabled, _IsPlayNow, _ChipsAmount, null, _SplashFactory)),
					() => OnRequestCanceled(_Join, false, _Splash)
				);
			};
			
			if (_SplashInstance == null)
				CreateSplash(ELoaderType.ANIMATION, _SplashFactory, createSplash);
			else
				createSplash(_SplashInstance);
		}
	}
	
	private void OnPreloadFailed(TableInfo _Join, BundleManager.ErrorCode _Error, IUISplash _SplashInstance, Action _Retry)
	{
		// Lack of disk space gets its own message. OK refreshes the lobby lists, and Retry runs
		// _Retry. The last argument, true, means the dialog appears only when dialogs are allowed
		// and keeps the Lock raised until it is closed.
		OnRequestFailed(
			_Join,
			_Error == BundleManager.ErrorCode.OUT_OF_FREE_SPACE ? Language.Get("UPDATE_NOT_ENOUGH_SPACE", false) : Language.Get ("UPDATE_ERROR", false),
			false,
			_SplashInstance,
			Language.Get ("ERROR", false),
			new [] {
				new UIContentButton { Text = Language.Get ("GENERAL_OK", false), 						Delegate = () => RefreshLobby (), },
				new UIContentButton { Text = Language.Get ("SUPPORT_LOADING_BUTTON_RETRY", false),	Type = UIContentButton.ButtonType.Positive, HotKey = KeyCode.KeypadEnter,  Delegate = _Retry },
			},
			true);
	}
	
	private void OnObserveTable(TableInfo _Join, IUISplash _SplashInstance)
	{
		var metricsData = new System.Collections.Generic.Dictionary<string, object> 
		{
			{ "table_id", _Join.ID.ToString() },
			{ "game_id", ((uint)_Join.GameID).ToString () },
			{ "desk_type", ((int)_Join.DeskType).ToString () }
		};
		MetricsManager.LogMetric (MetricsEventType.OBSERVE_REQUEST, metricsData);
		// Listening starts before the observe request so that table events arriving during the
		// request are not lost. Failure and cancel stop it again.
		EventBuffer.BeginListenTable(_Join.ID);
		// Switches to the table's server when it differs; the returned flag is not used here.
		CheckServerIDIsValid (_Join);
		ObserveRequest(_Join, false, null,
			// in this delegate it is necessary to specify parameter type explicitly, 
			// otherwise Mono will produce System.InvalidCastExeption
			(TState _State) => 
			{
				MetricsManager.LogMetric (MetricsEventType.OBSERVE_SUCCESS, metricsData);
				// Loads in spectate mode; the splash is destroyed once the subclass reports the
				// load is finished.
				LoadTable(_State, _Join, true, false, () => DestroySplash(_Join, _SplashInstance), null, _SplashInstance);
			},
			(string _Msg) => 
			{
				metricsData.Add ("text", _Msg);
				MetricsManager.LogMetric (MetricsEventType.OBSERVE_ERROR, metricsData);
				// Passing true ends event listening for this table, because no view will use it.
				OnRequestFailed(_Join, SpectateErrorString, true, _SplashInstance);
			}, 
			() => 
			{
				metricsData.Add ("text", "Cancelled");
				MetricsManager.LogMetric (MetricsEventType.OBSERVE_ERROR, metricsData);
				OnRequestCanceled(_Join, true, _SplashInstance);
			});
	}
	
	private void OnJoinTable(TableInfo _Join, int? _Place, Action _Return, bool? _AutoRebuyEnabled, bool _IsPlayNow, long? _ChipsAmount, IUISplash _Splash)
	{
		EventBuffer.BeginListenTable(_Join.ID);
		CheckServerIDIsValid (_Join);
		// Observes with a reservation of _Place. The seat is joined only after CanSit accepts the
		// state and the table has loaded, so the view exists when the join reply arrives.
		ObserveRequest(_Join, true, _Place,
			(TState _State) => 
			{
				if (CanSit(_State))
				{
					LoadTable(_State, _Join, true, _IsPlayNow, 
						() =>
						{
							Join(_Join, _Place, _AutoRebuyEnabled.HasValue ? _AutoRebuyEnabled.Value : false, _ChipsAmount,
								_TableInfo => OnJoinSuccess(_TableInfo, _Splash)
								, () => OnRequestFailed(_Join, JoinTableErrorString, false, _Splash)
								, () => OnRequestCanceled(_Join, false, _Splash));
						}, _Return, _Splash);
				}
				else
				{
					// When no seat is free, the player sees ERROR_NO_PLACE with an OK that
					// refreshes the lobby, and the table is left with no success callback.
					OnRequestFailed(_Join, Language.Get("ERROR_NO_PLACE", false), true, _Splash,
						null, new[] { new UIContentButton { Text = Language.Get ("GENERAL_OK", false), Delegate = () =>
							{
								RefreshLobby();
							}, }, });
					
					Leave(_Join, null);
				}
			},
			(string _Msg) => 
			{
				// Any observe failure is reported as no free place, whatever the server message
				// was.
				OnRequestFailed(_Join, Language.Get("ERROR_NO_PLACE", false), true, _Splash,
					null, new[] { new UIContentButton { Text = Language.Get ("GENERAL_OK", false), Delegate = () =>
						{
							RefreshLobby();
						}, }, });
			}, 
			() => OnRequestCanceled(_Join, true, _Splash));
	}
	
	/// <summary>
	/// Marks the player as seated rather than spectating. DestroySplash then sets the view ready
	/// and releases the Lock.
	/// </summary>
	private void OnJoinSuccess(TableInfo _TableInfo, IUISplash _Splash)
	{
		Table _Table = TableManager.Instance.GetTableView(_TableInfo);
		if (ExtensionUINode.IsNotNULL(_Table))
			_Table.Session.Spectate = false;
		
		DestroySplash(_TableInfo, _Splash);
	}
	
	/// <summary>
	/// Every failure passes through here. _TableInfo may be null only when _FinishListen is false,
	/// because its ID is read for FinishListenTable.
	/// </summary>
	protected void OnRequestFailed(TableInfo _TableInfo, string _Message, bool _FinishListen, IUISplash _Splash, string _Title = null, UIContentButton[] _Buttons = null, bool _LockOnShow = false)
	{
		DestroySplash(_TableInfo, _Splash);

		// Equivalent to showing the dialog unless _LockOnShow is set while dialogs are disallowed;
		// in that case the message is only logged.
		if ((_LockOnShow && TableManager.AllowDialogs) || !_LockOnShow)
		{
			if (_LockOnShow && Lock != null)
				Lock.SetLock(true);
			
			var dialog = UIDialogText.Instantiate(UIDialogModal.DEFAULT_ID, new UISize(740f, 100f)
                                                      , _Title ?? Language.Get("ERROR"            , false)
                                                      , _Message
                                                      , _Buttons ?? new UIContentButton[] { new UIContentButton { Text = Language.Get ("GENERAL_OK", false), } }
			                                          , true, UIPriority.Dialog, UIDialog.BehaviourType.HideIfHidden);
			
			// Lock-on-show dialogs release the Lock through Return when the dialog closes.
			dialog.Return = () =>
			{
				if (_LockOnShow && Lock != null)
					Lock.SetLock(false);
			};
		}

		#region Statistics
		// The message is logged even when no dialog is shown.
		StatisticManager.LogErrorMessage(_Message);
		#endregion

		if (_FinishListen)
			EventBuffer.FinishListenTable(_TableInfo.ID);
	}
	
	/// <summary>
	/// Same cleanup as a failure, without a dialog or statistics.
	/// </summary>
	private void OnRequestCanceled(TableInfo _TableInfo, bool _FinishListen, IUISplash _Splash)
	{
		DestroySplash(_TableInfo, _Splash);
		
		if (_FinishListen)
			EventBuffer.FinishListenTable(_TableInfo.ID);
	}
	
	private IUISplashFactory GetSplashFactory(ELoaderType _LoaderType, IUISplashFactory _SplashFactory)
	{
		switch (_LoaderType)
		{
		case ELoaderType.PROCESSING: return UIProcessing.Factory;
		case ELoaderType.ANIMATION: return _SplashFactory ?? UIBlurredLoader.Factory;
		default: return null;
		}
	}
	/// <summary>
	/// The Lock is raised before instantiation and released by DestroySplash, so each CreateSplash
	/// needs a matching DestroySplash on every success, failure and cancel path.
	/// </summary>
	protected void CreateSplash(ELoaderType _LoaderType, IUISplashFactory _Factory, Action<IUISplash> _Success, string _Text = null)
	{
		if (Lock != null)
			Lock.SetLock(true);
		
		GetSplashFactory(_LoaderType, _Factory).Instantiate(_Text ?? Language.Get("TABLE_LOADING_TITLE", false), _Success);
	}
	/// <summary>
	/// The view is looked up before the splash is destroyed. When destruction completes, the Lock
	/// is released and the view is marked ready. _Splash is dereferenced, so it must not be null.
	/// </summary>
	protected void DestroySplash(TableInfo _TableInfo, IUISplash _Splash)
	{
		Table _Table = TableManager.Instance.GetTableView(_TableInfo);
		
		_Splash.Destroy(() =>
		{
			if (Lock != null)
				Lock.SetLock(false);
			
			if (ExtensionUINode.IsNotNULL(_Table))
				_Table.IsReady = true;
		});
	}

	/// <summary>
	/// Coroutine: defragments atlases, waits for UnloadUnusedAssets to finish, then runs GC.Collect
	/// so the collection sees the assets already released.
	/// </summary>
	protected IEnumerator FreeResources()
	{
		UIRuntimeAtlas.DefragmentateAtlases(true);

		yield return Resources.UnloadUnusedAssets ();
		GC.Collect ();
	}
	
	/// <summary>
	/// Check if serverID from lobby data is same as server ID that current game client use
	/// if _Reconnect is true it will change server
	/// </summary>
	private bool CheckServerIDIsValid (TableInfo _Table, bool _Reconnect = true)
	{
		if (_Table.IsSameServerID)
			return true;
		
		// The server change is started but the method still returns false. TryFreeSlot passes
		// false here and uses the result to decide whether to leave the open table.
		if (_Reconnect)
			GameClient.instance.ChangeServer (_Table.ServerID, true, true);

		return false;
	}

	/// <summary>
	/// Returns the slot a new table would use. ALL, in Mode2, means both bottom slots already hold
	/// tables.
	/// </summary>
	protected MultiviewSlot GetFreeSlot(bool _IsTemporal, MultiviewSlot _Slot = MultiviewSlot.ALL)
	{
		if (AppConfig.MULTIVIEW_MODE == Project.MultiviewMode.Mode1)
			return _IsTemporal ? MultiviewSlot.BOTTOM_LEFT : MultiviewSlot.BOTTOM_RIGHT;
		
		if (AppConfig.MULTIVIEW_MODE == Project.MultiviewMode.Mode2)
		{
			// In Mode2 a caller-requested bottom slot is honoured when it holds no table.
			// Otherwise temporal tables prefer bottom-left and others bottom-right, falling back
			// to the opposite side.
			if ((_Slot == MultiviewSlot.BOTTOM_LEFT || _Slot == MultiviewSlot.BOTTOM_RIGHT) && !MenuUtils.IsTable(MultiviewManager.Instance.GetViewInSlot(_Slot)))
				return _Slot;
			
			MultiviewSlot SetSlot = _IsTemporal ? MultiviewSlot.BOTTOM_LEFT : MultiviewSlot.BOTTOM_RIGHT;
			MultiviewSlot OtherSlot = _IsTemporal ? MultiviewSlot.BOTTOM_RIGHT : MultiviewSlot.BOTTOM_LEFT;
			
			if (!MenuUtils.IsTable(MultiviewManager.Instance.GetViewInSlot(SetSlot)))
				return SetSlot;
			
			if (!MenuUtils.IsTable(MultiviewManager.Instance.GetViewInSlot(OtherSlot)))
				return OtherSlot;
			
			return  MultiviewSlot.ALL;
		}
		
		// Modes other than Mode1 and Mode2 always use TOP_LEFT.
		return MultiviewSlot.TOP_LEFT;
	}

	/// <summary>
	/// Returns true when the new table can open now. Returns false after switching to the same
	/// table or starting to leave a conflicting one. In that case _RepeatAction reruns the entry
	/// point after a successful quit, and the rerun checks the remaining views.
	/// </summary>
	protected bool TryFreeSlot(TableInfo _TableInfo, Action _RepeatAction, IUISplash _SplashInstance)
	{
		if (!TableManager.Instance.HasTableView())
			return true;

		foreach (Table _View in MultiviewManager.Instance.Views.OfType<Table>())
		{
			// The tutorial view is never quit or switched to here.
			if (_View is PokerTutorial)
				continue;

			if (_View.Session.Table.ID == _TableInfo.ID)
			{
				MultiviewManager.Instance.SwitchToView(_View.Slot);
				return false;
			}
			else
			{
				if (AppConfig.MULTIVIEW_MODE == Project.MultiviewMode.Mode2)
				{
					TableInfo _NewTable = _View.Session.Table;
					// In Mode2 two shootout tables cannot coexist, so the open one is left first.
					if (_TableInfo.DeskType.IsShootout() && _NewTable.DeskType.IsShootout())
					{
						LeaveFromTable(_View, _RepeatAction,_SplashInstance);
						return false;
					}
				}
				// The open table is left when multiview is off or mode 0, when Mode1 would put two
				// tables of the same temporal kind together, or when Mode2 has no free slot.
				if ((!Account.instance.EnableMultiview || AppConfig.MULTIVIEW_MODE == 0) ||
				    (AppConfig.MULTIVIEW_MODE == Project.MultiviewMode.Mode1 && _View.IsTemporal == _TableInfo.IsTemporal) ||
				    (AppConfig.MULTIVIEW_MODE == Project.MultiviewMode.Mode2 && GetFreeSlot(_TableInfo.IsTemporal) == MultiviewSlot.ALL))
				{
					LeaveFromTable(_View, _RepeatAction, _SplashInstance);
					return false;
				}
				// A table on another server also forces the open one to be left, without
				// reconnecting here.
				if (!CheckServerIDIsValid (_TableInfo, false))
				{
					LeaveFromTable(_View, _RepeatAction, _SplashInstance);
					return false;
				}
			}
		}
		
		return true;
	}

	protected void RefreshLobby()
	{
		foreach (MultiviewSlot Slot in System.Enum.GetValues(typeof(MultiviewSlot)))
		{
			// ALL is not a real slot, so it is not queried.
			if (Slot == MultiviewSlot.ALL)
				continue;
			
			MultiviewNode _ViewSlot = MultiviewManager.Instance.GetViewInSlot(Slot);
			if (ExtensionUINode.IsNULL(_ViewSlot))
				continue;

			// Only lobby views are refreshed; table and empty slots are skipped.
			if (_ViewSlot is IUILobbyView)
				(_ViewSlot as IUILobbyView).Controller.RefreshTables();
		}
	}

	/// <summary>
	/// The Lock is held during the quit. A leave-confirmation dialog appears only when no splash is
	/// running, the player is seated, and dialogs are allowed. _Success runs only if the quit
	/// succeeded, and the Lock is released either way.
	/// </summary>
	private void LeaveFromTable(Table _Table, Action _Success, IUISplash _SplashInstance)
	{
		if (Lock != null)
			Lock.SetLock(true);
		
		_Table.QuitToMenu(true, _SplashInstance == null && !_Table.Session.Spectate && TableManager.AllowDialogs, _Table.DialogLeaveTableAndJoinOtherTitleKey, _Table.DialogLeaveTableAndJoinOtherTextKey, _bSuccess =>
		{
			if (_bSuccess && _Success != null)
				_Success();

			if (Lock != null)
				Lock.SetLock(false);
		}, null, true);
	}

	protected void CheckShootout(DeskType _Round, Action _Success, Action _Failed)
	{
		// Non-shootout desk types are logged and neither callback runs.
		if (!_Round.IsShootout())
		{
			Print.LogError(string.Format("Poker support only rounds 1-3 in shootout tournament but you are trying to load Round #{0}", _Round));
			return;
		}

		var info = TournamentManager.Instance.GetShootoutTournamentDeskType(_Round);
		var round = Account.instance.Info.ShootOutRound;

		// In the player's current round, the round's chip buy-in is required.
		if (round == _Round)
		{
            var cost = info.BuyIn;

            if (!GameManager.instance.IsEnoughChips(cost, _Failed))
				return;

			if (_Success != null)
				_Success();
		}
		else if (round < _Round)
		{
			UIDialogText.Instantiate("NotEnoughCoinsDialog", new UISize(640, 305f)
			                         , Language.Get("POKER_BUY_COINS_TO_SHOOTOUT_CAPTION", false)
			                         , Language.Format("POKER_BUY_COINS_TO_SHOOTOUT_TEXT", info.GoldBuyIn, _Round.ToShootoutRound())
			                         , new [] {
				new UIContentButton { 	Text = Language.Get ("GENERAL_CANCEL", false), },
				new UIContentButton { 	Text = Language.Format ("POKER_BUY_COINS_TO_SHOOTOUT", info.GoldBuyIn), 
					Delegate = () =>
					{
						if (!GameManager.instance.IsEnoughCoins (info.GoldBuyIn, _Failed))
							return;
						if (_Success != null)
							_Success();
					}, 
				},
			});
		}
	}

	private void CheckSitnGo(long _TournamentBuyIn, long _TournamentFee, Action _Success, Action _Failed)
	{
		// Tournament entry needs buy-in plus fee in chips.
		if (!GameManager.instance.IsEnoughChips(_TournamentBuyIn + _TournamentFee, _Failed))
			return;
		
		if (_Success != null)
			_Success();
	}
	
	private void CheckRegular(long _MinBuyin, Action _Success, Action _Failed)
	{
		if (!GameManager.instance.IsEnoughChips(_MinBuyin, _Failed))
			return;
		
		if (_Success != null)
			_Success();
	}

	/// <summary>
	/// Seated players pass without any chip check. Seating is read from the open view if there is
	/// one, otherwise from the TableInfo player list.
	/// </summary>
	private void CheckTable(TableInfo _Join, Action _Success, Action _Failed)
	{
		Table _TableView = TableManager.Instance.GetTableView(_Join);
		if ((ExtensionUINode.IsNULL(_TableView) && null != _Join.GetPlayerByID<PlayerInfo>(Account.instance.ID)) || 
		    (ExtensionUINode.IsNotNULL(_TableView) && null != _TableView.GetPlayerByID<PlayerBase>(Account.instance.ID)))
		{
			if (_Success != null)
				_Success();
			
			return;
		}
		
		#region Tournaments Check
		if (_Join.DeskType.IsTournament())
		{
			ITournamentTableInfo _Tournament = _Join as ITournamentTableInfo;
			// A tournament desk whose info lacks tournament data ends here silently, with neither
			// callback.
			if (_Tournament == null)
				return;
			
			if (_Join.DeskType.IsShootout())
				CheckShootout(_Join.DeskType, _Success, _Failed);
			else if (_Join.DeskType.IsSitnGo() || _Join.DeskType.IsBoost())
				CheckSitnGo(_Tournament.TournamentBuyIn, _Tournament.TournamentFee, _Success, _Failed);
			else if (_Success != null)
				_Success();
		}
		#endregion
		#region Regular Check
		else
		{
			CheckRegular(_Join.Buyin.MinBuyin, _Success, _Failed);
		}
		#endregion
	}

	/// <summary>
	/// Subclasses can override this to choose which open table a play-now request switches to.
	/// </summary>
	protected virtual Predicate<Table> FindTableForPlayNow(TableInfo _TableInfo)
	{
		return _Table => _Table.IsRegularTable;
	}
}
#endregion
