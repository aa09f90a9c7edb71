/*
 * Collects server, friend, quest and tournament notifications into a per-category history and a
 * presentation queue, and hands queued items one at a time to presenters. Start subscribes every
 * EventSink and schedule event, and OnDisable removes the same handlers. Most handlers end in
 * EnqueueEvent, which first offers the item to its category's EventsList and queues it for display
 * only if it was accepted. Each Update presents at most one queued item, writes any changed
 * history to per-account XML files, and expires the promote and conditional events. Initialize
 * must run first, because it builds the history lists and puts this object in the presenter list.
 */
using Network;
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;

using UnityEngine;
using Network.Packets;


/// <summary>
/// Singleton MonoBehaviour that is also the fallback presenter. It shows modal-capable events
/// through their own PresentView.
/// </summary>
public class EventManager : MonoBehaviour, IEventPresenter
{
	/// <summary>
	/// Set in Awake and cleared in OnDestroy, so it is null before Awake and after this object is
	/// destroyed.
	/// </summary>
	public static EventManager Instance;

	/// <summary>
	/// Cap on the length of one EventsList. CleanList only enforces it by dropping Deleted items,
	/// so a list can grow past it.
	/// </summary>
	private const int MAX_HISTORY_ELEMENTS = 100;

	/// <summary>
	/// One EventsList per key of FILE_NAMES. Initialize replaces the whole dictionary, so a
	/// category missing here is neither recorded nor de-duplicated.
	/// </summary>
	private Dictionary<ServerEventType, EventsList> m_History = new Dictionary<ServerEventType, EventsList>();
	/// <summary>
	/// Events waiting for presentation in arrival order. ProcessEvents removes at most one per
	/// frame, and ReadAndRemoveEvents or ClearEventQueue can remove more.
	/// </summary>
	private readonly List<ServerEventArgs> m_EventQueue = new List<ServerEventArgs>();
	/// <summary>
	/// Presenters are checked front to back. RegisterPresenter inserts at index 0, so the latest
	/// one registered is asked first and this object, added by Initialize, is asked last.
	/// </summary>
	private readonly List<IEventPresenter> m_Presenters = new List<IEventPresenter>();
	/// <summary>
	/// Exact runtime types that ProcessEvents skips over. A subclass of a listed type is not
	/// delayed.
	/// </summary>
	private readonly HashSet<Type> m_EventDelayedTypes = new HashSet<Type>();
	/// <summary>
	/// Passed to every PresentView call. While it is locked, ProcessEvents presents nothing.
	/// </summary>
	private readonly LockObject m_LockObject = new LockObject();

	/// <summary>
	/// Raised by EventsList.SetDirty with the category whose contents or unread count changed.
	/// </summary>
	public static event Action<ServerEventType> OnUpdateEvents;
	public static event Action OnPromoteEventReseted;
	public static event Action OnConditionalEventReseted;

	public Dictionary<ServerEventType, EventsList> History {
		get {
			return this.m_History;
		}
	}

	/// <summary>
	/// Builds a fresh array on each access, in the params shape taken by StartDelayEvents and
	/// StopDelayEvents.
	/// </summary>
	public static Type[] GameEventTypes {
		get {
			return new Type[] {
				typeof(AchievementGotEventArgs),
				typeof(LevelEarnedEventArgs),
				typeof(QuestUpdatedEventArgs),
				typeof(NewTableCategoryAvailableEventArgs),
				typeof(PlayerHelpEventArgs)
			};
		}
	}

	public LockObject Lock {
		get {
			return this.m_LockObject;
		}
	}

	/// <summary>
	/// Always true, so this object never declines an event it supports.
	/// </summary>
	public bool PresenterIsEnabled {
		get {
			return true;
		}
	}

	/// <summary>
	/// Update clears this when either the timeout passes or the reset condition returns true.
	/// </summary>
	public ServerEventType? PromoteEvent {
		get;
		private set;
	}

	public float? TimeToResetPromoteEvent {
		get;
		private set;
	}

	public Func<bool> PromoteEventResetCondition {
		get;
		private set;
	}

	public IConditionalEvent ConditionalEvent {
		get;
		set;
	}

	public NewTableCategoryAvailableEventArgs LastNewTableCategoryEvent {
		get;
		private set;
	}

	private static Action<string> _logException;

	/// <summary>
	/// Set on the first Start so that OnEnable can resubscribe after a disable. On the very first
	/// enable Unity calls Start itself, so OnEnable does nothing then.
	/// </summary>
	private bool m_Started;

	private void Awake() {
		Instance = this;
	}

	private void OnDestroy() {
		this.SaveHistory();
		Instance = null;
	}

	/// <summary>
	/// OnDisable removes every handler, so re-enabling must run Start again. Without this, a
	/// disabled and re-enabled manager would stop receiving events.
	/// </summary>
	private void OnEnable() {
		if (this.m_Started) {
			this.Start();
		}
	}

	/// <summary>
	/// Every += here has a matching -= in OnDisable. A handler added without its removal would be
	/// attached twice after the next disable and enable.
	/// </summary>
	private void Start() {
		this.m_Started = true;
		EventSink.Crosslogin += this.EventSink_Crosslogin;
		EventSink.Broadcast += this.EventSink_ServerEvent;
		EventSink.ServerMessage += this.EventSink_ServerEvent;
		EventSink.LevelEarned += this.EventSink_ServerEvent;
		EventSink.GiftReceived += this.EventSink_ServerEvent;
		EventSink.GiftOffer += this.EventSink_GiftOffer;
		EventSink.AchievementGot += this.EventSink_ServerEvent;
		EventSink.GameInvite += this.EventSink_ServerEvent;
		EventSink.MessageReceive += this.EventSink_MessageReceive;
		EventSink.BalanceUpdate += this.EventSink_BalanceUpdated;
		EventSink.PlayerHelp += this.EventSink_ServerEvent;
		EventSink.Lossbonus += this.EventSink_ServerEvent;
		EventSink.BoughtGold += this.EventSink_ServerEvent;
		EventSink.BoughtLotteryTickets += this.EventSink_ServerEvent;
		EventSink.OfferComplete += this.EventSink_ServerEvent;
		EventSink.EarnedChips += this.EventSink_ServerEvent;
		EventSink.InviteBonus += this.EventSink_ServerEvent;
		EventSink.EverydayLottery += this.EventSink_EverydayLottery;
		EventSink.ChipsGifted += this.EventSink_ServerEvent;
		EventSink.BoughtChips += this.EventSink_ServerEvent;
		EventSink.BoughtVip += this.EventSink_ServerEvent;
		EventSink.AcceptedAsBuddy += this.EventSink_AcceptedAsBuddy;
		EventSink.FriendshipRequest += this.EventSink_FriendshipRequest;
		DailyQuestManager.Instance.OnUpdateQuest += this.EventSink_QuestUpdated;
		EventSink.FriendStatusChanged += this.EventSink_FriendStatusChanged;
		EventSink.NewTableCategoryAvaialbe += this.EventSink_NewTableCategoryAvaialbe;
		EventSink.CollectionStateUpdated += this.EventSink_ServerEvent;
		EventSink.TournamentWin += this.EventSink_TournamentWin;
		EventSink.WeeklyTournamentFinished += this.EventSink_ServerEvent;
		EventSink.WeeklyTournamentInvite += this.EventSink_ServerEvent;
		EventSink.WeeklyTournamentLostRank += this.EventSink_ServerEvent;
		EventSink.BoostTournamentInvite += this.EventSink_ServerEvent;
		EventSink.MTTStartSoon += this.EventSink_ServerEvent;
		EventSink.MTTInvite += this.EventSink_ServerEvent;
		TournamentManager.Instance.WeeklySchedule.OnStarted += this.EventSink_ServerEvent;
		TournamentManager.Instance.BoostSchedule.OnStarted += this.EventSink_ServerEvent;
		TournamentManager.Instance.PartySchedule.OnStarted += this.EventSink_ServerEvent;
		TournamentManager.Instance.RouletteSitNGoSchedule.OnStarted += this.EventSink_ServerEvent;
		TournamentManager.Instance.MTTSchedule.OnStarted += this.EventSink_ServerEvent;
		EventSink.SaleStarted += this.EventSink_ServerEvent;
		EventSink.QuestsNewDayStarted += this.EventSink_ServerEvent;
		EventSink.SpecialOfferStarted += this.EventSink_ServerEvent;
		EventSink.CampReward += this.EventSink_ServerEvent;
		EventSink.MarathonBonusDayCompleted += this.EventSink_ServerEvent;
		EventSink.PurchaseBonusRankCompleted += this.EventSink_ServerEvent;
		EventSink.WelcomeBonusReceived += this.EventSink_ServerEvent;
		EventSink.SlotsJackpotGot += this.EventSink_ServerEvent;
	}

	/// <summary>
	/// Mirrors Start. It relies on DailyQuestManager.Instance and TournamentManager.Instance still
	/// existing when this object is disabled.
	/// </summary>
	private void OnDisable() {
		EventSink.Crosslogin -= this.EventSink_Crosslogin;
		EventSink.Broadcast -= this.EventSink_ServerEvent;
		EventSink.ServerMessage -= this.EventSink_ServerEvent;
		EventSink.LevelEarned -= this.EventSink_ServerEvent;
		EventSink.GiftReceived -= this.EventSink_ServerEvent;
		EventSink.GiftOffer -= this.EventSink_GiftOffer;
		EventSink.AchievementGot -= this.EventSink_ServerEvent;
		EventSink.GameInvite -= this.EventSink_ServerEvent;
		EventSink.MessageReceive -= this.EventSink_MessageReceive;
		EventSink.BalanceUpdate -= this.EventSink_BalanceUpdated;
		EventSink.PlayerHelp -= this.EventSink_ServerEvent;
		EventSink.Lossbonus -= this.EventSink_ServerEvent;
		EventSink.BoughtGold -= this.EventSink_ServerEvent;
		EventSink.BoughtLotteryTickets -= this.EventSink_ServerEvent;
		EventSink.OfferComplete -= this.EventSink_ServerEvent;
		EventSink.EarnedChips -= this.EventSink_ServerEvent;
		EventSink.InviteBonus -= this.EventSink_ServerEvent;
		EventSink.EverydayLottery -= this.EventSink_EverydayLottery;
		EventSink.ChipsGifted -= this.EventSink_ServerEvent;
		EventSink.BoughtChips -= this.EventSink_ServerEvent;
		EventSink.BoughtVip -= this.EventSink_ServerEvent;
		EventSink.AcceptedAsBuddy -= this.EventSink_AcceptedAsBuddy;
		EventSink.FriendshipRequest -= this.EventSink_FriendshipRequest;
		DailyQuestManager.Instance.OnUpdateQuest -= this.EventSink_QuestUpdated;
		EventSink.FriendStatusChanged -= this.EventSink_FriendStatusChanged;
		EventSink.NewTableCategoryAvaialbe -= this.EventSink_NewTableCategoryAvaialbe;
		EventSink.CollectionStateUpdated -= this.EventSink_ServerEvent;
		EventSink.TournamentWin -= this.EventSink_TournamentWin;
		EventSink.WeeklyTournamentFinished -= this.EventSink_ServerEvent;
		EventSink.WeeklyTournamentInvite -= this.EventSink_ServerEvent;
		EventSink.WeeklyTournamentLostRank -= this.EventSink_ServerEvent;
		EventSink.BoostTournamentInvite -= this.EventSink_ServerEvent;
		EventSink.MTTStartSoon -= this.EventSink_ServerEvent;
		EventSink.MTTInvite -= this.EventSink_ServerEvent;
		TournamentManager.Instance.WeeklySchedule.OnStarted -= this.EventSink_ServerEvent;
		TournamentManager.Instance.BoostSchedule.OnStarted -= this.EventSink_ServerEvent;
		TournamentManager.Instance.PartySchedule.OnStarted -= this.EventSink_ServerEvent;
		TournamentManager.Instance.RouletteSitNGoSchedule.OnStarted -= this.EventSink_ServerEvent;
		TournamentManager.Instance.MTTSchedule.OnStarted -= this.EventSink_ServerEvent;
		EventSink.SaleStarted -= this.EventSink_ServerEvent;
		EventSink.QuestsNewDayStarted -= this.EventSink_ServerEvent;
		EventSink.SpecialOfferStarted -= this.EventSink_ServerEvent;
		EventSink.CampReward -= this.EventSink_ServerEvent;
		EventSink.MarathonBonusDayCompleted -= this.EventSink_ServerEvent;
		EventSink.PurchaseBonusRankCompleted -= this.EventSink_ServerEvent;
		EventSink.WelcomeBonusReceived -= this.EventSink_ServerEvent;
		EventSink.SlotsJackpotGot -= this.EventSink_ServerEvent;
	}

	/// <summary>
	/// Order per frame: present one event, flush the dirty history lists, then expire the promote
	/// and conditional events. Saving every frame is cheap because EventsList.SaveHistory writes
	/// only when dirty.
	/// </summary>
	private void Update() {
		this.ProcessEvents();

		this.SaveHistory();
		
		// && binds tighter than ||, so either condition alone triggers the reset. Subscribers are
		// notified after the properties are already cleared.
		if (this.TimeToResetPromoteEvent.HasValue && Time.time > this.TimeToResetPromoteEvent.Value ||
			this.PromoteEventResetCondition != null && this.PromoteEventResetCondition()) {
			this.ResetPromoteEvent();
			if( OnPromoteEventReseted != null ) {
				OnPromoteEventReseted();
			}
		}
		
		// A conditional event is kept only while its ShowCondition holds. On the first frame it
		// returns false, it is dropped and subscribers are told.
		if (this.ConditionalEvent != null && !this.ConditionalEvent.ShowCondition())
		{
			this.ConditionalEvent = null;
			if( OnConditionalEventReseted != null ) {
				OnConditionalEventReseted();
			}
		}
	}

	public void ResetPromoteEvent() {
		this.TimeToResetPromoteEvent = null;
		this.PromoteEvent = null;
		this.PromoteEventResetCondition = null;
	}

	/// <summary>
	/// A null timeout leaves only the condition, and a null condition leaves only the timeout. If
	/// both are null, the event stays until ResetPromoteEvent is called.
	/// </summary>
	public void SetPromoteEvent(ServerEventType _Type, float? _Timeout, Func<bool> _ResetCondition) {
		this.PromoteEvent = _Type;
		// The timeout is relative to the current game time. For example, Time.time 12.5 with a
		// timeout of 30 gives 42.5, and Update resets once Time.time exceeds 42.5.
		this.TimeToResetPromoteEvent = (_Timeout != null) ? Time.time + _Timeout.Value : default(float?);
		this.PromoteEventResetCondition = _ResetCondition;
	}

	public void ClearEventQueue() {
		this.m_EventQueue.Clear();
	}

	/// <summary>
	/// Delayed events stay in the queue. Once their type is removed here, ProcessEvents can present
	/// them on a later frame.
	/// </summary>
	public void StopDelayEvents(params Type[] _Types) {
		foreach (Type type in _Types) {
			this.m_EventDelayedTypes.Remove(type);
		}
	}

	/// <summary>
	/// Matches on the exact runtime type compared in ProcessEvents, so pass concrete event classes
	/// such as those in GameEventTypes.
	/// </summary>
	public void StartDelayEvents(params Type[] _Types) {
		foreach (var type in _Types) {
			if (!this.m_EventDelayedTypes.Contains(type)) {
				this.m_EventDelayedTypes.Add(type);
			}
		}
	}

	/// <summary>
	/// Does nothing for a category with no EventsList, such as any type outside FILE_NAMES.
	/// </summary>
	public void ComputeUnreadCount(ServerEventType _Type) {
		EventsList events = null;
		if (this.m_History.TryGetValue(_Type, out events)) {
			events.ComputeUnreadCount();
		}
	}

	public void SetDirty(ServerEventType _Type) {
		EventsList events = null;
		if (this.m_History.TryGetValue(_Type, out events)) {
			events.SetDirty();
		}
	}

	/// <summary>
	/// Resets the presenters to just this object and empties the queue, the delays and the lock. It
	/// writes out the current history before replacing it, so pending changes of the old lists are
	/// not lost.
	/// </summary>
	public void Initialize(bool _Offline = true) {
		this.m_Presenters.Clear();
		this.m_Presenters.Add(this);
		this.m_EventQueue.Clear();
		this.m_EventDelayedTypes.Clear();
		this.m_LockObject.SetLock(false);
		this.SaveHistory();
		// Each new EventsList loads its own file in its constructor. Message has an empty file
		// name, so its list starts empty and is never written.
		this.m_History = new Dictionary<ServerEventType, EventsList>();
		foreach (var name in FILE_NAMES) {
			this.m_History.Add(name.Key, new EventsList(name.Key, name.Value));
		}
		// Asks the server for the user's events. The answers come back through the EventSink
		// handlers subscribed in Start.
		this.GetUserEvents(_Offline);
	}

	public void GetUserEvents(bool _Offline) {
		GameClient.instance.Send(new GetUserEvents(_Offline));
	}

	/// <summary>
	/// Matching history entries have DeleteEvent called on them. When _Remove is set, the object
	/// DeleteEvent returns is removed from the list. Matching queued items are dropped even if the
	/// category has no history list.
	/// </summary>
	public void ReadAndRemoveEvents<T>(ServerEventType _Type, bool _Remove, Predicate<T> _Predicate) where T : ServerEventArgs {
		EventsList eventsList = null;
		if (this.m_History.TryGetValue(_Type, out eventsList) && eventsList != null) {
			List<T> list = new List<T>();
			foreach (var sType in eventsList.List) {
				var eventType = sType as T;
				if (eventType != null && _Predicate(eventType))
				list.Add(eventType);
			}
			
			// Matches are gathered first and changed after, because removing from eventsList.List
			// while enumerating it would throw.
			foreach (var item in list) {
				var serverEvent = item.DeleteEvent();
				if (_Remove) {
					eventsList.List.Remove(serverEvent);
				}
			}

			if (list.Count > 0) {
				eventsList.SetDirty();
			}
		}
		// Runs even when nothing matched in history, so queued items of an unrecorded category can
		// still be withdrawn.
		this.m_EventQueue.RemoveAll(_Args => {
			var eventArgs = _Args as T;
			return eventArgs != null && _Predicate(eventArgs);
		});
	}

	/// <summary>
	/// Returns PushEvent's result, or true when the category has no list. Callers such as
	/// EventSink_MessageReceive use that result to decide whether to announce the item.
	/// </summary>
	public bool EnqueueEvent(ServerEventArgs _Args, bool _ForcePush = false) {
		EventsList eventsList = null;
		bool pushed = true;
		if (this.m_History.TryGetValue(_Args.Type, out eventsList) && eventsList != null) {
			pushed = eventsList.PushEvent(_Args);
		}

		// Offline items are recorded in history but never queued for display. An offline item
		// whose category has no list gets only DeleteEvent. Online items are queued if history
		// accepted them, or if _ForcePush is set.
		if (_Args.Offline) {
			if (eventsList == null) {
				_Args.DeleteEvent();
			}
		} else if (pushed || _ForcePush) {
			this.StartUpdateUnsafeZone();
			this.m_EventQueue.Add(_Args);
			this.EndUpdateUnsafeZone();
		}

		return pushed;
	}

	/// <summary>
	/// The Conditional attribute keeps calls to this and to EndUpdateUnsafeZone only where
	/// UNITY_EDITOR is defined.
	/// </summary>
	[System.Diagnostics.Conditional("UNITY_EDITOR")]
	public void StartUpdateUnsafeZone() {
	}

	[System.Diagnostics.Conditional("UNITY_EDITOR")]
	public void EndUpdateUnsafeZone() {
	}

	/* IEventPresenter */

	public void RegisterPresenter(IEventPresenter _Presenter) {
		// Inserting at the front makes a newly registered presenter take priority over earlier
		// ones and over this object.
		this.m_Presenters.Insert(0, _Presenter);
	}

	public void UnregisterPresenter(IEventPresenter _Presenter) {
		this.m_Presenters.Remove(_Presenter);
	}

	/// <summary>
	/// The lock is passed along so the event's view can hold off further presentations while it is
	/// shown.
	/// </summary>
	public void PresentEvent(ServerEventArgs _Args) {
		_Args.PresentView(this.Lock);
	}

	/// <summary>
	/// This object presents only events that have a valid modal view. Other events wait in the
	/// queue until a registered presenter accepts them.
	/// </summary>
	public bool SupportsEvent(ServerEventArgs _Args) {
		return _Args.HasValidView(UIContentStyle.Modal);
	}

	/// <summary>
	/// When the account has gifts disabled, the offer is answered at once with AcceptGift and a
	/// false flag, and it never reaches history or the queue.
	/// </summary>
	private void EventSink_GiftOffer(GiftOfferEventArgs _Args) {
		if (_Args != null) {
			if (Account.instance != null && !Account.instance.EnableGifts) {
				GameClient.instance.Send(new AcceptGift(_Args.OfferID, false));
			} else {
				this.EventSink_ServerEvent(_Args);
			}
		}
	}

	private void EventSink_EverydayLottery(EverydayLotteryEventArgs _Args) {
		if (_Args != null) {
			this.EventSink_ServerEvent(_Args);
		}
	}

	/// <summary>
	/// DeleteEvent is called before enqueuing, so the item reaches history and the queue already
	/// marked by it.
	/// </summary>
	private void EventSink_AcceptedAsBuddy(ServerEventArgs _Args) {
		FriendManager.instance.RefreshFriends(true);
		_Args.DeleteEvent();
		this.EventSink_ServerEvent(_Args);
	}

	/// <summary>
	/// A declined request is only marked with DeleteEvent and is not recorded or queued.
	/// </summary>
	private void EventSink_FriendshipRequest(FriendshipRequestEventArgs _Args) {
		if (Account.instance.DeclineFriendsRequests) {
			_Args.DeleteEvent();
		} else {
			this.EventSink_ServerEvent(_Args);
		}
	}

	/// <summary>
	/// Reacts only while the account is not disconnected and the client is connected.
	/// </summary>
	private void EventSink_Crosslogin() {
		if (Account.instance.Status != AccountStatus.Disconnect && GameClient.instance.IsConnected) {
			MenuLogin.Relogin("MESSAGES_EVENT_CROSSLOGIN_TEXT", null);
		}
	}

	/// <summary>
	/// Only online transitions of a known friend produce anything: a FriendOnline event. Nothing is
	/// queued or recorded here.
	/// </summary>
	private void EventSink_FriendStatusChanged(FriendStatusChangedEventArgs _Args) {
		if (_Args != null && FriendManager.instance != null) {
			PlayerInfo player = FriendManager.instance.GetFriend(_Args.ID);
			if (_Args.Online && player != null) {
				EventSink.InvokeFriendOnline(new FriendOnlineEventArgs(player, _Args.GameID));
			}
		}
	}

	private void EventSink_NewTableCategoryAvaialbe(NewTableCategoryAvailableEventArgs _Args) {
		if (_Args != null)
		{
			this.LastNewTableCategoryEvent = _Args;
			this.EventSink_ServerEvent(_Args);
		}
	}

	/// <summary>
	/// Quest updates reuse the stored history entry for the same quest ID when one exists, so a
	/// quest keeps a single entry that is updated in place.
	/// </summary>
	private void EventSink_QuestUpdated(QuestUpdatedEventArgs _Args) {
		if (_Args == null) {
			return;
		}
		var modifiedArgs = _Args;
		EventsList list;
		if (History.TryGetValue(_Args.Type, out list)) {
			foreach (ServerEventArgs arg in list.List) {
				if (arg is QuestUpdatedEventArgs &&
				    (arg as QuestUpdatedEventArgs).Quest != null &&
					_Args.Quest != null &&
					(arg as QuestUpdatedEventArgs).Quest.ID == _Args.Quest.ID) {
					modifiedArgs = arg as QuestUpdatedEventArgs;
					break;
				}
			}
		}
		// When history already holds an entry for the same quest ID, that stored instance is
		// re-queued unless it is still waiting in the queue. PushEvent then rejects it as a
		// duplicate, so the force flag is what queues
		// it. Its fields are updated after enqueuing, which still reaches the queued item because
		// it is the same object, and presentation happens in a later Update.
		if (!this.m_EventQueue.Contains(modifiedArgs)) {
			this.EnqueueEvent(modifiedArgs, true);
		}
		// These updates land on the stored object that history and the queue both reference.
		// SetDirty then recomputes unread counts and flags the file for the next save.
		modifiedArgs.DateOfLastChange = DateTime.Now;
		modifiedArgs.Quest = _Args.Quest;
		modifiedArgs.Claimed = _Args.Claimed;
		this.SetDirty(_Args.Type);
	}

	/// <summary>
	/// A win that has a table is dropped here. Only wins without one are queued.
	/// </summary>
	private void EventSink_TournamentWin(TournamentWinEventArgs _Args)
	{
		if( !_Args.HasTable() )
			this.EventSink_ServerEvent( _Args );
	}

	private void EventSink_ServerEvent(ServerEventArgs _Args) {
		this.EnqueueEvent(_Args);
	}

	/// <summary>
	/// May announce a newly reachable table category after a balance change. The announcement goes
	/// back through EventSink into EventSink_NewTableCategoryAvaialbe, which records and queues it.
	/// </summary>
	private void EventSink_BalanceUpdated(BalanceUpdateEventsArgs _Args) {
		if( Account.instance != null && Account.instance.Info != null && MultiviewManager.Instance.IsNotNULL() )
		{
			Table table = MultiviewManager.Instance.CurrentView as Table;
			if (table.IsNotNULL() && table.Session.IsTemporal)
			{
				Print.Log("It is Tournament Table, don't show notification");
				return;
			}

			// More than one playing table suppresses the announcement. For example, two open
			// tables return here before any category is checked.
			var playingTables = TableManager.Instance.GetPlayingTables();
			if (playingTables.Count() > 1)
			{
				Print.Log("Count of Playing Tables > 1, don't show notificaiton");
				return;
			}

			// TryChangeMaximum runs for every game with categories, but only a result for the
			// current game is announced.
			foreach( GameID gameID in AppConfig.GAMES_ID )
			{
				Categories tables = DeskCategoriesGroup.GetCategories(gameID);
				if( tables == null )
					continue;
					
				Category newTable = tables.TryChangeMaximum( _Args.Amount );
				
				if( newTable != null && gameID == Account.instance.CurrentGame)
					EventSink.InvokeNewTableCategoryAvailabe( new NewTableCategoryAvailableEventArgs( newTable, gameID ) );
			}
		}
	}

	/// <summary>
	/// Resolves the sender before queuing, either from the friend list or through an asynchronous
	/// FindUsers request. MessageEnqueue is raised only when history accepted the message.
	/// </summary>
	private void EventSink_MessageReceive(MessageReceiveEventArgs _Args) {
		// The player's own messages and deleted messages are marked with DeleteEvent but still go
		// through the steps below.
		if (_Args.Message.PlayerID == Account.instance.ID || _Args.Message.Deleted) {
			_Args.DeleteEvent();
		}
		_Args.Player = FriendManager.instance.GetFriend(_Args.Message.PlayerID);
		// On this path enqueuing happens later, in the server callback. If no player is found, a
		// placeholder with the sender's ID and an empty nick is used.
		if (_Args.Player == null) {
			GameClient.instance.Send(new FindUsers(_Args.Message.PlayerID, delegate (PlayerInfo[] _Players) {
				if (_Players != null && _Players.Length > 0) {
					_Args.Player = _Players[0];
				} else {
					_Args.Player = new PlayerInfo { ID = _Args.Message.PlayerID, Nick = string.Empty };
				}

				if (this.EnqueueEvent(_Args))
				{
					EventSink.InvokeMessageEnqueue(_Args);
				}
			}, Print.LogError));
		} else {
			if (this.EnqueueEvent(_Args))
			{
				EventSink.InvokeMessageEnqueue(_Args);
			}
		}
	}

	/// <summary>
	/// Each list decides for itself whether to write, so non-dirty lists and lists without a file
	/// cost nothing.
	/// </summary>
	private void SaveHistory() {
		if (this.m_History != null) {
			foreach (var item in this.m_History) {
				item.Value.SaveHistory();
			}
		}
	}

	/// <summary>
	/// Presents at most one event per call. The first queued item that is not delayed, is not
	/// scheduled for later and has an accepting presenter is removed and presented, and then the
	/// method returns.
	/// </summary>
	private void ProcessEvents() {
		if (Account.instance.Status == AccountStatus.Logged) {
			if (!this.Lock.Locked && this.m_EventQueue.Count > 0) {
				for (int idx = 0; idx < this.m_EventQueue.Count; idx++)
				{
					ServerEventArgs args = this.m_EventQueue[idx];
					// Skipped items keep their place, so a later item can be presented before
					// them.
					if (this.m_EventDelayedTypes.Contains(args.GetType()))
					{
						continue;
					}

					// PresentAfter is compared with local time, so an item scheduled in the future
					// waits even when nothing else is queued.
					if (args.PresentAfter > DateTime.Now) {
						continue;
					}

					// The first presenter that both supports the event and is enabled takes it.
					// The item is removed from the queue before PresentView runs. If no presenter
					// accepts it, the item stays queued and the loop moves to the next one.
					foreach (var presenter in this.m_Presenters) {
						if (presenter.SupportsEvent(args) && presenter.PresenterIsEnabled) {
							this.m_EventQueue.RemoveAt(idx);
							presenter.PresentEvent(args);
							return;
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Categories that get history, and the file each is stored in under the account folder. The
	/// empty name for Message keeps a list for de-duplication but disables loading and saving.
	/// </summary>
	private static readonly Dictionary<ServerEventType, string> FILE_NAMES = new Dictionary<ServerEventType, string> {
		{ ServerEventType.Sale, "news_feed_sale.xml" },
		{ ServerEventType.DailyQuests, "news_feed_daily_quests.xml" },
		{ ServerEventType.Friends, "news_feed_friends.xml" },
		{ ServerEventType.Level, "news_feed_level.xml" },
		{ ServerEventType.Tournaments, "news_feed_tournaments.xml" },
		{ ServerEventType.Achievements, "news_feed_achievements.xml" },
		{ ServerEventType.Bonuses, "news_feed_bonuses.xml" },
		{ ServerEventType.Gifts, "news_feed_gifts.xml" },
		{ ServerEventType.SpecialOffers, "news_feed_specials.xml" },
		{ ServerEventType.WelcomeBonus, "news_feed_welcome_bonus.xml" },
		{ ServerEventType.Message, string.Empty }
	};

	#region CLASSES

	/// <summary>
	/// In-memory history for one category with XML persistence. Only items whose Deleted flag is
	/// set are written or loaded.
	/// </summary>
	public class EventsList
	{
		private const string EVENTS_ARRAY_TAG = "ArrayOfServerEventArgs";
		/// <summary>
		/// Known ServerEventArgs subclasses are passed as extra types so polymorphic items
		/// round-trip through the one base-type serializer.
		/// </summary>
		private static readonly XmlSerializer SERIALIZER = new XmlSerializer(typeof(ServerEventArgs), SubclassesPrebuild.Subclasses["EventManager"].ToArray());

		public EventsList(ServerEventType _Type, string _FileName) {
			this.Type = _Type;
			this.FileName = _FileName;
			this.List = new List<ServerEventArgs>();
			this.Unread = 0;
			this.LoadHistory();
		}

		public List<ServerEventArgs> List {
			get;
			private set;
		}

		public int Unread {
			get;
			private set;
		}

		private string FileName {
			get;
			set;
		}

		private ServerEventType Type {
			get;
			set;
		}

		/// <summary>
		/// False for an empty file name, which turns LoadHistory and SaveHistory into no-ops.
		/// </summary>
		private bool Flush {
			get {
				return !string.IsNullOrEmpty(this.FileName);
			}
		}

		private static XmlWriterSettings WriterSettings {
			get {
				return new XmlWriterSettings {
					Encoding = System.Text.Encoding.UTF8,
					Indent = true,
				    IndentChars = "    ",
				    NewLineChars = "\r\n",
				    NewLineHandling = NewLineHandling.Replace
				};
			}
		}

		private bool IsDirty {
			get;
			set;
		}

		/// <summary>
		/// Rejects null and rejects an object already in the list. It also rejects any item whose
		/// ID is already stored, unless the ID is ulong.MaxValue, which is exempt from the ID
		/// check. Accepting an item trims the list and marks it dirty.
		/// </summary>
		public bool PushEvent(ServerEventArgs _Args) {
			bool eventPushed = false;
			// For example, a second item with ID 7 is refused when an item with ID 7 exists, while
			// two items with ID ulong.MaxValue can both be added.
			if (_Args != null && (_Args.ID == ulong.MaxValue || this.List.Find(_Obj => _Obj.ID == _Args.ID) == null)
					&& !this.List.Contains(_Args)) {
				this.List.Add(_Args);
				this.CleanList();
				this.SetDirty();
				eventPushed = true;
			}
			return eventPushed;
		}

		/// <summary>
		/// Also recomputes Unread and raises OnUpdateEvents. That happens even when called from
		/// LoadHistory during construction.
		/// </summary>
		public void SetDirty() {
			this.IsDirty = true;
			this.ComputeUnreadCount();

			if (EventManager.OnUpdateEvents != null) {
				EventManager.OnUpdateEvents(this.Type);
			}
		}

		/// <summary>
		/// Writes the whole file again from the Deleted items. Errors are logged and not rethrown.
		/// </summary>
		public void SaveHistory() {
			if (this.Flush && this.IsDirty) {
				StreamWriter stream = null;
				try {
					string path = this.GetHistoryFileName();

					var copy = new List<ServerEventArgs>();
					foreach (var evtArgs in this.List) {
						// Only items marked Deleted are persisted. Items not marked Deleted are
						// left out of the file.
						if (evtArgs != null && evtArgs.Deleted) {
							copy.Add(evtArgs);
						}
					}

					this.CreateDirectory();
					stream = new StreamWriter(path);
					this.SerializeToStream(stream, copy);
					Print.Log("History saved to file: " + path);
				} catch (Exception ex) {
					Print.LogError(ex.ToString ());
				} finally {
					if (stream != null) {
						stream.Dispose();
					}
				}
			}
			// Cleared even after a logged failure, so the write is attempted again only after the
			// next SetDirty.
			this.IsDirty = false;
		}

		public void ComputeUnreadCount() {
			this.Unread = 0;
			foreach (var item in this.List) {
				if (item.IsUnread) {
					++this.Unread;
				}
			}
		}

		/// <summary>
		/// Loads the account's current file, then merges in and deletes the file at the legacy
		/// location. Both go through BuildCompletedList, so only Deleted items of this Type are
		/// kept.
		/// </summary>
		private void LoadHistory() {
			this.IsDirty = false;
			if (this.Flush) {
				try {
					string path = this.GetHistoryFileName();
					this.List = new List<ServerEventArgs>();
					if (File.Exists(path)) {
						using (var stream = new StreamReader(path)) {
							this.BuildCompletedList(this.DeserializeFromStream(stream));
						}
						Print.Log("History loaded from: " + path);
					}

					// Legacy items are appended after the current ones without de-duplication.
					// SetDirty makes the next save write the merged list to the new path.
					try {
						string legacyPath = this.GetLegacyHistoryFileName();
						if (!string.IsNullOrEmpty(legacyPath) && legacyPath != path && File.Exists(legacyPath)) {
							List<ServerEventArgs> legacyItems;
							using (var stream = new StreamReader(legacyPath)) {
								legacyItems = this.DeserializeFromStream(stream);
							}
							// The legacy file is deleted before its items are merged in, so a
							// failure in BuildCompletedList would lose them.
							File.Delete(legacyPath);
							this.BuildCompletedList(legacyItems);
							this.SetDirty();
							Print.Log("Legacy history loaded from: " + legacyPath);
						}
					} catch (Exception ex) {
						Print.LogError("There's some problem reading history file: " + ex);
					}
				} catch (InvalidOperationException ex) {
					Print.LogWarning("Unable to load the history file: " + this.GetHistoryFileName() + ", with exception: " + ex);
				} catch (Exception ex) {
					Print.Log("Unable to load the history file: " + this.GetHistoryFileName() + ", with exception: " + ex);
				}
			}

			this.ComputeUnreadCount();
		}

		/// <summary>
		/// Writes a single ArrayOfServerEventArgs root with one serialized element per item. An
		/// item that fails to serialize is logged and skipped, not written.
		/// </summary>
		private void SerializeToStream(TextWriter _Stream, List<ServerEventArgs> _Events) {
			using (var writer = XmlWriter.Create(_Stream, WriterSettings)) {
				writer.WriteStartDocument();
				writer.WriteStartElement(EVENTS_ARRAY_TAG);
				foreach (var item in _Events) {
					try {
						SERIALIZER.Serialize(writer, item);
					} catch (Exception ex) {
						Print.LogWarning("Couldn't serialize " + item + ", with exception: " + ex);
					}
				}
				writer.WriteEndElement();
			}
		}

		/// <summary>
		/// Reads the file with DTD processing prohibited and no resolver. Each child of the root is
		/// deserialized on its own, so one bad entry does not discard the rest.
		/// </summary>
		private List<ServerEventArgs> DeserializeFromStream(TextReader _Stream) {
			var list = new List<ServerEventArgs>();

			var readerSettings = new XmlReaderSettings {
				DtdProcessing = DtdProcessing.Prohibit,
				XmlResolver = null,
				IgnoreWhitespace = true
			};
			XDocument xml;
			using (var reader = XmlReader.Create(_Stream, readerSettings)) {
				xml = XDocument.Load(reader);
			}
			var array = xml.Element(EVENTS_ARRAY_TAG);
			if (array != null) {
				foreach (var item in array.Elements()) {
					try {
						var evt = SERIALIZER.Deserialize(item.CreateReader()) as ServerEventArgs;
						if (evt != null) {
							// Entries without a Deleted element get the flag from the ID sentinel.
							// Those with a real ID become not Deleted and are then dropped by
							// BuildCompletedList.
							var deleted = item.Element ("Deleted");
							if (deleted == null) {
								// В старых версиях сохранения нужно вручную определять
								evt.Deleted = (evt.ID == ulong.MaxValue);
							}
							list.Add(evt);
						} else {
							Print.LogWarning("Couldn't deserialize " + item);
						}
					} catch (Exception ex) {
						Print.LogWarning("Couldn't deserialize " + item + ", with exception: " + ex);
					}
				}
			}

			return list;
		}

		/// <summary>
		/// The path is PersistentDataPath/&lt;account ID&gt;/&lt;FileName&gt;, computed from
		/// Account.instance at call time. For example, account 42 and Sale give
		/// .../42/news_feed_sale.xml.
		/// </summary>
		private string GetHistoryFileName() {
			return HWPath.Combine(HWPath.Combine(HWPath.PersistentDataPath, Account.instance.ID.ToString()), this.FileName);
		}

		/// <summary>
		/// Returns null when the internal files directory is unavailable, and LoadHistory then
		/// skips the legacy merge.
		/// </summary>
		private string GetLegacyHistoryFileName() {
			var path = HWUtils.GetInternalFilesDir();
			if (string.IsNullOrEmpty(path)) {
				return null;
			}
			return HWPath.Combine(HWPath.Combine(path, Account.instance.ID.ToString()), this.FileName);
		}

		private void CreateDirectory() {
			var path = HWPath.Combine(HWPath.PersistentDataPath, Account.instance.ID.ToString());
			if (!Directory.Exists(path)) {
				Directory.CreateDirectory(path);
			}
		}

		/// <summary>
		/// While the list exceeds the cap, removes the earliest Deleted item and rescans. For
		/// example, with 102 items it removes the first two Deleted ones. If no item is Deleted, it
		/// stops and the list stays over the cap.
		/// </summary>
		private void CleanList() {
			while (this.List.Count > MAX_HISTORY_ELEMENTS) {
				var retry = false;
				for (int i = 0; i < this.List.Count; ++i) {
					if (this.List[i].Deleted) {
						this.List.RemoveAt(i);
						retry = true;
						break;
					}
				}

				if (!retry) {
					break;
				}
			}
		}

		/// <summary>
		/// Appends only Deleted items whose Type matches this list, so entries for other categories
		/// in a file are ignored.
		/// </summary>
		private void BuildCompletedList(List<ServerEventArgs> _InputEventList) {
			foreach (var item in _InputEventList) {
				if (item.Deleted && item.Type == this.Type) {
					this.List.Add(item);
				}
			}
		}
	}

	#endregion
}
