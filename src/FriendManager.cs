/*
 * Keeps the local player's friend list in step with the server and tells listeners when it
 * changes. Initialize starts a 30-second repeating refresh and also runs one at once. Each refresh
 * sends GetBuddyList and merges the reply into m_Friends. Between refreshes, FriendStatusChanged
 * events from EventSink patch the list in place. A change in membership raises OnUpdateList, and a
 * change in online state or app raises OnUpdateStatus with the affected entries. Unitialize clears
 * the list and stops the timer, and friend lookups are linear scans by ID.
 */
using System;
using System.Collections.Generic;
using Network.Packets;
using UnityEngine;

public class FriendManager : MonoBehaviour
{

	public static FriendManager instance;
	/// <summary>
	/// True while a GetBuddyList request is in flight. Each of the three request callbacks clears
	/// it, and RefreshFriends drops any call made while it is set.
	/// </summary>
	bool m_Updating = false;

	List<PlayerInfo> m_Friends = new List<PlayerInfo>();
	public List<PlayerInfo> Friends => m_Friends;

	public static event Action OnUpdateList;
	public static event Action<List<PlayerInfo>> OnUpdateStatus;

	static FriendManager()
	{
		PluginUtility.CreateSinglton<FriendManager>();
	}

	void Awake()
	{
		instance = this;
	}

	void OnEnable()
	{
		EventSink.FriendStatusChanged += new FriendStatusChangedEventHandler(EventSink_FriendStatusChanged);
	}

	void OnDisable()
	{
		EventSink.FriendStatusChanged -= new FriendStatusChangedEventHandler(EventSink_FriendStatusChanged);
	}

	public void Initialize()
	{
		// The timer starts with no delay and repeats every 30 seconds. The direct call below can
		// overlap the first timed refresh, and the m_Updating guard then drops whichever call
		// comes second.
		InvokeRepeating("RefreshFriendsByTime", 0, 30);
		RefreshFriends(false);
	}

	public void Unitialize()
	{
		m_Friends.Clear();
		CancelInvoke("RefreshFriendsByTime");
	}

	public PlayerInfo GetFriend(ulong _ID)
	{
		foreach (PlayerInfo friend in m_Friends)
		{
			if (friend.ID == _ID)
			{
				return friend;
			}
		}
		return null;
	}

	public bool IsFriend(ulong _ID)
	{
		foreach (PlayerInfo friend in m_Friends)
		{
			if (friend.ID == _ID)
			{
				return true;
			}
		}
		return false;
	}


	public void RefreshFriends(bool _LockScreen)
	{
		if (m_Updating)
			return;

		if (_LockScreen)
			UIProcessing.Instantiate(Language.Get("FRIENDS_UPDATE_FRIENDS_PROCESS"));
		m_Updating = true;

		GameClient.instance.Send(new GetBuddyList((PlayerInfo[] _Friends) =>
		{
			if (_LockScreen)
				UIProcessing.DestroyInstance();
			// The old list is copied before Clear so existing PlayerInfo objects can be reused. A
			// friend who is kept stays the same instance, updated in place by CopyFrom, so
			// references held elsewhere see the new data. Example: old [A online, B] and reply [A
			// offline, C] keep A with a status change, drop B and append C, which raises both
			// events.
			List<PlayerInfo> oldFriendsList = new List<PlayerInfo>(m_Friends);
			List<PlayerInfo> removedFriends = new List<PlayerInfo>();
			m_Friends.Clear();
			bool updateList = false;
			List<PlayerInfo> updatedStatuses = new List<PlayerInfo>();
			foreach (PlayerInfo friend in oldFriendsList)
			{
				PlayerInfo updatedFriend = Array.Find(_Friends, (f) => f.ID == friend.ID);
				if (updatedFriend != null)
				{
					if (updatedFriend.Online != friend.Online || updatedFriend.OnlineAppID != friend.OnlineAppID)
					{
						// The comparison happens before CopyFrom. The object added here is the
						// same instance that CopyFrom then updates, so listeners receive the new
						// values.
						updatedStatuses.Add(friend);
					}
					friend.CopyFrom(updatedFriend);
					m_Friends.Add(friend);
				}
				else
				{
					removedFriends.Add(friend);
					updateList = true;
				}
			}

			foreach (PlayerInfo friend in _Friends)
			{
				// Server entries that are not already in the list are appended, except an entry
				// carrying the local account's own ID.
				if (friend.ID != Account.instance.ID && !m_Friends.Exists(f => f.ID == friend.ID))
				{
					m_Friends.Add(friend);
					updateList = true;
				}
			}

			// Pending message events are discarded when they carry no message or come from a
			// friend who was just removed.
			EventManager.Instance.ReadAndRemoveEvents<MessageReceiveEventArgs>(ServerEventType.Message, true,
				_Args => _Args.Message == null || removedFriends.Exists(f => f.ID == _Args.Message.PlayerID));

			if (updateList && OnUpdateList != null)
				OnUpdateList();
			if (updatedStatuses.Count > 0 && OnUpdateStatus != null)
				OnUpdateStatus(updatedStatuses);

			m_Updating = false;
		},
	   (string _Message) =>
	   {
		   if (_LockScreen)
			   UIProcessing.DestroyInstance();
		   m_Updating = false;
	   },
	   () =>
	   {
		   if (_LockScreen)
			   UIProcessing.DestroyInstance();
		   m_Updating = false;
	   }));
	}



	public bool CheckUserHasFriends()
	{
		// On an empty list this shows a dialog with an OK button and an invite button. The invite
		// button opens the friends menu on the Invite_FB page when InviteManager.IsSupport is set,
		// and on the Invite page otherwise. The caller still gets false at once.
		bool hasFriends = m_Friends != null && m_Friends.Count > 0;
		if (!hasFriends)
		{
			UIDialogText.Instantiate(UIDialogModal.DEFAULT_ID, Language.Get("NO_FRIENDS_DIALOG_TITLE"), Language.Get("NO_FRIENDS_DIALOG_MESSAGE"),
				new UIContentButton[] {
				new UIContentButton() { Text = Language.Get("GENERAL_OK") },
				new UIContentButton() { Text = Language.Get("FRIENDS_INVITE_DIALOG_INVITE_FRIENDS"), Type = UIContentButton.ButtonType.Positive, Delegate = () => { MenuFriends.Instantiate(InviteManager.IsSupport ? UIFriends.PageType.Invite_FB : UIFriends.PageType.Invite, null, false); } } },
				true, UIPriority.Dialog, UIDialog.BehaviourType.HideIfHidden, false);
		}
		return hasFriends;
	}

	public void InviteToTable(PlayerInfo _Info, Table _Table, System.Action _Success, Action<string> _Failed)
	{
		// For a poker table with IsSitngo set while a weekly tournament is current, the rating
		// dialog is shown instead of sending an invite. In that case neither _Success nor _Failed
		// is called.
		if (_Table.GameID == GameID.POKER && _Table.IsSitngo && TournamentManager.Instance.WeeklySchedule.Current != null)
		{
			UIDialogWeeklyTournamentRating.Instantiate(TournamentManager.Instance.WeeklySchedule.Current, true);
			return;
		}
		if (_Table.IsBoost)
		{
			GameClient.instance.Send(new InviteBuddyBoostTn(_Info.ID, _Success, _Failed));
		}
		else
		{
			GameClient.instance.Send(new InviteBuddy(_Info.ID, _Table.Session.Table.ID, _Success, _Failed));
		}
	}

	public void RefreshFriendsByTime()
	{
		// Timer ticks do nothing while the connector is blocked or the client is disconnected.
		if (!Connector.Instance.Blocked && GameClient.instance.IsConnected)
			RefreshFriends(false);
	}

	private void EventSink_FriendStatusChanged(FriendStatusChangedEventArgs _Args)
	{
		foreach (var friend in m_Friends)
		{
			if (friend.ID == _Args.ID)
			{
				// OnUpdateStatus fires only when a value actually changes, and it receives a
				// one-element list.
				if (friend.Online != _Args.Online || friend.OnlineAppID != _Args.GameID)
				{
					friend.Online = _Args.Online;
					friend.OnlineAppID = _Args.GameID;
					if (OnUpdateStatus != null)
						OnUpdateStatus(new List<PlayerInfo> { friend });
				}
			}
		}
	}

}
