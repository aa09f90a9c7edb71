using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

/// <summary>
/// A conversation between players (MSGTHREAD node: ID, READLIMIT, UNREAD, COMPLETE, DATE; players
/// under PLAYERS/BDY, messages under MSGS/MSG, oldest first). Threads are told apart by the set of
/// their players' IDs; a thread made on the client before the server knows it has INVALID_ID.
/// Messages stay null until the thread's messages are requested.
/// </summary>
public class MessageThread
{
	public const ulong INVALID_ID = ulong.MaxValue;

	public MessageThread(ulong _ID, int _ReadLimit, int _Unread, bool _Complete, IEnumerable<PlayerInfo> _Players, List<Message> _Messages, DateTime _Date)
	{
		ID = _ID;
		ReadLimit = _ReadLimit;
		Unread = _Unread;
		Complete = _Complete;
		Players = _Players == null ? new PlayerInfo[0] : _Players.ToArray();
		Messages = _Messages;
		Date = _Date;
	}

	public ulong ID { get; set; }
	/// <summary>
	/// How many messages one request returns.
	/// </summary>
	public int ReadLimit { get; private set; }
	public int Unread { get; private set; }
	/// <summary>
	/// True once the oldest message of the thread is held.
	/// </summary>
	public bool Complete { get; set; }
	public PlayerInfo[] Players { get; private set; }
	public List<Message> Messages { get; private set; }
	public DateTime Date { get; private set; }

	public HashSet<ulong> HashKey
	{
		get { return new HashSet<ulong>(Players.Select(_Player => (ulong)_Player.ID)); }
	}

	public bool HasOpponents
	{
		get { return Players.Any(_Player => !_Player.IsAccount); }
	}

	/// <summary>
	/// The first player of the thread who is not the local account.
	/// </summary>
	public PlayerInfo FirstContact
	{
		get { return Players.FirstOrDefault(_Player => !_Player.IsAccount); }
	}

	/// <summary>
	/// A thread with the official support.
	/// </summary>
	public bool IsSupport
	{
		get { return Players.Any(_Player => _Player.OfficialSupport); }
	}

	/// <summary>
	/// Players who are friends take the friend list's copy, which stays up to date.
	/// </summary>
	public void AssignPlayersWithFriendManager()
	{
		for (int i = 0; i < Players.Length; i++)
		{
			PlayerInfo friend = FriendManager.instance.GetFriend(Players[i].ID);
			if (friend != null)
				Players[i] = friend;
		}
	}

	/// <summary>
	/// Adds the players of _Other this thread lacks; true when any was added.
	/// </summary>
	public bool CombinePlayers(MessageThread _Other)
	{
		HashSet<ulong> known = HashKey;
		PlayerInfo[] added = _Other.Players.Where(_Player => !known.Contains(_Player.ID)).ToArray();
		if (added.Length == 0)
			return false;
		Players = Players.Concat(added).ToArray();
		return true;
	}

	/// <summary>
	/// Merges the messages of _Other by ID, keeping them in date order; true when any was added or
	/// changed.
	/// </summary>
	public bool CombineMessages(MessageThread _Other)
	{
		if (_Other.Messages == null)
			return false;
		if (Messages == null)
			Messages = new List<Message>();
		bool changed = false;
		foreach (Message message in _Other.Messages)
			changed |= Add(message);
		return changed;
	}

	/// <summary>
	/// Adds a message, or updates the one with its ID; true when the thread changed.
	/// </summary>
	public bool Add(Message _Message)
	{
		if (_Message == null)
			return false;
		if (Messages == null)
			Messages = new List<Message>();
		Message known = Messages.FirstOrDefault(_Known => _Known.ID == _Message.ID);
		if (known != null)
			return known.Update(_Message);
		int index = Messages.FindLastIndex(_Known => _Known.Date <= _Message.Date) + 1;
		Messages.Insert(index, _Message);
		if (_Message.Date > Date)
			Date = _Message.Date;
		return true;
	}

	public static MessageThread Parse(XElement _Node)
	{
		if (_Node == null)
			return null;
		ulong id = _Node.GetULongAttr("ID", INVALID_ID);
		XElement messages = _Node.Element("MSGS");
		return new MessageThread(id,
		                         _Node.GetIntAttr("READLIMIT", 0),
		                         _Node.GetIntAttr("UNREAD", 0),
		                         _Node.GetBoolAttr("COMPLETE", false),
		                         PlayerInfo.ParseAll(_Node.SelectElements("PLAYERS/BDY"), GameID.INVALID, false),
		                         messages == null ? null : Message.ParseAll(messages.Elements("MSG"), id),
		                         _Node.GetDateTimeAttr("DATE", DateTime.Now));
	}

	public static MessageThread[] ParseAll(IEnumerable<XElement> _Nodes)
	{
		return _Nodes == null ? new MessageThread[0] : _Nodes.Select(Parse).Where(_Thread => _Thread != null).ToArray();
	}

	public override string ToString()
	{
		return ID.ToString();
	}
}
