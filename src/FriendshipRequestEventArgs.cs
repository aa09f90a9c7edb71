using System;
using System.Xml.Serialization;
using Network.Packets;
using UnityEngine;

/// <summary>
/// Another player asks to become a friend. The news feed shows it with accept and decline
/// buttons; the answer goes to the server and the request is then marked read.
/// </summary>
public class FriendshipRequestEventArgs : ServerEventArgs
{
	public enum RequestResult
	{
		NEED_ACTIONS,
		ACCEPTED,
		DECLINED
	}

	public FriendshipRequestEventArgs()
	{
	}

	public FriendshipRequestEventArgs(bool _Offline, DateTime _Date, ulong _ID, PlayerInfo _Player) : base(_Offline, _Date, _ID)
	{
		Player = _Player;
	}

	public PlayerInfo Player { get; set; }

	public RequestResult Result { get; set; }

	[XmlIgnore]
	public override ServerEventType Type
	{
		get { return ServerEventType.Friends; }
	}

	/// <summary>
	/// The friends category's groups: requests waiting for an answer, declined, accepted.
	/// </summary>
	[XmlIgnore]
	public override int GroupId
	{
		get { return Result == RequestResult.NEED_ACTIONS ? 0 : Result == RequestResult.DECLINED ? 1 : 2; }
	}

	public override bool HasValidView(UIContentStyle _Style)
	{
		return _Style == UIContentStyle.NewsFeed && Player != null;
	}

	public override UINode CreateView(UINode _Group, Rect _Rect, UIContentStyle _Style, int _IndexInList = 0)
	{
		if (!HasValidView(_Style))
			return null;
		return UIFriendshipRequestNewsFeedView.Create(_Group, "friendship_request", _Rect, this);
	}

	public void AcceptFriend()
	{
		Answer(RequestResult.ACCEPTED);
		GameClient.instance.Send(new AcceptBuddy(Player.ID, () => FriendManager.instance.RefreshFriends(true), OnAnswerFailed));
	}

	public void DeclineFriend()
	{
		Answer(RequestResult.DECLINED);
		GameClient.instance.Send(new RemoveBuddy(Player.ID, null, OnAnswerFailed, null));
	}

	private void Answer(RequestResult _Result)
	{
		Result = _Result;
		DeleteEvent();
	}

	private void OnAnswerFailed(string _Error)
	{
		Print.LogError("Friendship request answer failed: " + _Error);
	}
}
