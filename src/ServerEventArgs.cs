/*
 * Base for server-sent events shown as notifications or news-feed items; it tracks whether each
 * one is still unread. An event built with INVALID_ID starts as Deleted. Otherwise DeleteEvent
 * marks it Submit, has EventManager recount unread items and sends a DeleteUserEvent packet, and
 * OnSended settles the state when the reply arrives. Subclasses override Type, CreateView and
 * PresentationDelay to supply their kind, view and delay.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Xml.Serialization;
using Subclasses = System.Collections.Generic.List<System.Type>;

[XmlInclude(typeof(BoostTournamentInviteEventArgs))]
[XmlInclude(typeof(BoostTournamentStartedEventArgs))]
[XmlInclude(typeof(MTTInviteEventArgs))]
[XmlInclude(typeof(MTTInviteToTableEventArgs))]
[XmlInclude(typeof(MTTStartSoonEventArgs))]
[XmlInclude(typeof(MTTTournamentStartedEventArgs))]
[XmlInclude(typeof(PartyStartedEventArgs))]
[XmlInclude(typeof(TournamentWinEventArgs))]
[XmlInclude(typeof(WeeklyTournamentFinishedEventArgs))]
[XmlInclude(typeof(WeeklyTournamentInviteEventArgs))]
[XmlInclude(typeof(WeeklyTournamentLostRankEventArgs))]
[XmlInclude(typeof(WeeklyTournamentStartedEventArgs))]
[XmlInclude(typeof(RouletteSitNGoStartedEventArgs))]
[XmlInclude(typeof(Network.FriendOnlineEventArgs))]
[XmlInclude(typeof(MarathonBonusDayCompletedEventArgs))]
[XmlInclude(typeof(QuestsNewDayStartedEventArgs))]
[XmlInclude(typeof(SaleFinishedEventArgs))]
[XmlInclude(typeof(SaleStartedEventArgs))]
[XmlInclude(typeof(SpecialOfferStartedEventArgs))]
[XmlInclude(typeof(WelcomeBonusReceivedEventArgs))]
[XmlInclude(typeof(LocalEventArgs))]
[XmlInclude(typeof(AcceptedAsBuddyEventArgs))]
[XmlInclude(typeof(AchievementGotEventArgs))]
[XmlInclude(typeof(BroadcastEventArgs))]
[XmlInclude(typeof(CampRewardEventArgs))]
[XmlInclude(typeof(CollectionStateUpdatedEventArgs))]
[XmlInclude(typeof(FriendshipRequestEventArgs))]
[XmlInclude(typeof(GameInviteEventArgs))]
[XmlInclude(typeof(GiftOfferEventArgs))]
[XmlInclude(typeof(GiftReceivedEventArgs))]
[XmlInclude(typeof(LevelEarnedEventArgs))]
[XmlInclude(typeof(MessageReceiveEventArgs))]
[XmlInclude(typeof(NewTableCategoryAvailableEventArgs))]
[XmlInclude(typeof(NewWorkerBalanceAvailableEventArgs))]
[XmlInclude(typeof(PurchaseBonusRankCompletedEventArgs))]
[XmlInclude(typeof(PurchaseBonusUpdatedEventArgs))]
[XmlInclude(typeof(QuestUpdatedEventArgs))]
[XmlInclude(typeof(ServerMessageEventArgs))]
[XmlInclude(typeof(BoughtChipsEventArgs))]
[XmlInclude(typeof(BoughtGoldEventArgs))]
[XmlInclude(typeof(BoughtLotteryTicketsEventArgs))]
[XmlInclude(typeof(BoughtVipEventArgs))]
[XmlInclude(typeof(ChipsGiftedEventArgs))]
[XmlInclude(typeof(EarnedChipsEventArgs))]
[XmlInclude(typeof(EverydayLotteryEventArgs))]
[XmlInclude(typeof(InviteBonusEventArgs))]
[XmlInclude(typeof(LossbonusEventArgs))]
[XmlInclude(typeof(OfferCompleteEventArgs))]
[XmlInclude(typeof(PlayerHelpEventArgs))]
[XmlInclude(typeof(SlotsJackpotGotEventArgs))]
[Subclass("EventManager")]
public class ServerEventArgs : EventArgs, INewsFeedView, UIGrouppedEventsList.IGroupItem
{
	public const ulong INVALID_ID = ulong.MaxValue;

	// Sets only DateOfLastChange; Date, ID and Deleted keep their defaults, so such an event has
	// ID 0 and counts as not deleted.
	public ServerEventArgs() 
	{
		DateOfLastChange = DateTime.Now;
	}
	
	public ServerEventArgs(bool _Offline) : this(_Offline, DateTime.Now)
	{
	}

	public ServerEventArgs(bool _Offline, DateTime _Date) : this(_Offline, _Date, INVALID_ID)
	{
	}

	// Deleted is true exactly when no real ID was given, so events built through the shorter
	// constructors never count as unread.
	public ServerEventArgs(bool _Offline, DateTime _Date, ulong _ID)
	{
		DateOfLastChange = Date = _Date;
		ID = _ID;
		Offline = _Offline;
		Deleted = ID == INVALID_ID;
	}

	public DateTime Date { get; set; }
	
	public ulong ID { get; set; }
	
	public bool Deleted { get; set; }

	[XmlIgnore]
	public DateTime DateOfLastChange { get; set; }

	[XmlIgnore]
	public bool Submit { get; set; }

	[XmlIgnore]
	public bool Offline { get; private set; }

	#region Properties

	[XmlIgnore]
	public virtual ServerEventType Type { get { return ServerEventType.None; } }

	// Turns false as soon as DeleteEvent sets Submit, before the server replies.
	[XmlIgnore]
	public virtual bool IsUnread { get { return !Deleted && !Submit; } }

	[XmlIgnore]
	public virtual int GroupId { get { return (int)Type; } }

	// Example: Date 12:00 with a five-minute PresentationDelay gives 12:05; the base delay of zero
	// gives Date itself.
	[XmlIgnore]
	public DateTime PresentAfter { get { return Date + PresentationDelay; } }

	[XmlIgnore]
	protected virtual TimeSpan PresentationDelay { get { return TimeSpan.Zero; } }

	#endregion

	#region Methods

	// Holds the lock for as long as the modal view lives. The base CreateView returns null, so no
	// lock is taken unless a subclass supplies a view.
	public void PresentView(LockObject _LockObject)
	{
		UINode node = CreateView(null, default(Rect), UIContentStyle.Modal);
		if (node.IsNotNULL())
		{
			_LockObject.SetLock(true);
			Action<UINode> action = (UINode _Notification) => _LockObject.SetLock(false);
			if (node is UINotificationModal)
				(node as UINotificationModal).OnLifeTimeEnd += action;
			else
				node.OnRemove += action;
		}
	}

	// False only for the news-feed style when the event has no Type.
	public virtual bool HasValidView(UIContentStyle _Style)
	{
		return _Style != UIContentStyle.NewsFeed || Type != ServerEventType.None;
	}

	public virtual UINode CreateView(UINode _Group, Rect _Rect, UIContentStyle _Style, int _IndexInList = 0)
	{
		return null;
	}

	/// <summary> Mark as read </summary>
	public virtual ServerEventArgs DeleteEvent(Action _Sended = null)
	{
		if (Deleted || ID == INVALID_ID)
			return this;

		if (Submit)
			return this;

		// Submit is set before the recount, so the unread count drops right away.
		Submit = true;
		DateOfLastChange = DateTime.Now;
		EventManager.Instance.ComputeUnreadCount(Type);

		GameClient.instance.Send(new Network.Packets.DeleteUserEvent(ID, () => OnSended(_Sended, true), (string msg) => OnSended(_Sended, false)));
		return this;
	}

	// Clears Submit and sets Deleted whether or not the send succeeded, then runs the caller's
	// callback. A success marks the type dirty; a failure only recounts unread items.
	protected void OnSended(Action _Sended, bool _Success)
	{
		Submit = false;
		Deleted = true;

		if (_Sended != null) 
			_Sended.Invoke();

		if (_Success) 
			EventManager.Instance.SetDirty(Type);
		else
			EventManager.Instance.ComputeUnreadCount(Type);
	}

	#endregion
}
