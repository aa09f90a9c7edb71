using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

/// <summary>
/// Senders that are not players: messages from a clan or a coalition, which may carry an internal
/// link.
/// </summary>
public enum MessagePlayerID : ulong
{
	Clan = 1,
	Coalition = 2
}

/// <summary>
/// One message of a thread between players (MSG node: ID, THREAD, PID, DATE in Unix milliseconds,
/// DELETED, text in TEXT or the node's value). Support threads also carry control messages,
/// written with a "__SUPPORT_" prefix, that steer the input below the chat.
/// </summary>
public class Message
{
	public const string PROBLEM_SOLVED_QUESTION = "__SUPPORT_PROBLEM_SOLVED_QUESTION";
	public const string PROBLEM_SOLVED_YES = "__SUPPORT_PROBLEM_SOLVED_YES";
	public const string PROBLEM_SOLVED_NO = "__SUPPORT_PROBLEM_SOLVED_NO";
	public const string RATE_ANSWER = "__SUPPORT_RATE_ANSWER";
	public const string INTERNAL_LINK = "__INTERNAL_LINK";

	public event Action Updated;

	/// <summary>
	/// For reading a saved message event back.
	/// </summary>
	public Message()
	{
		Text = string.Empty;
	}

	public Message(ulong _ID, ulong _ThreadID, ulong _PlayerID, string _Text, DateTime _Date, bool _Deleted)
	{
		ID = _ID;
		ThreadID = _ThreadID;
		PlayerID = _PlayerID;
		Text = _Text ?? string.Empty;
		Date = _Date;
		Deleted = _Deleted;
	}

	public ulong ID { get; set; }
	public ulong ThreadID { get; set; }
	public ulong PlayerID { get; set; }
	public string Text { get; set; }
	public DateTime Date { get; set; }
	public bool Deleted { get; set; }

	/// <summary>
	/// The text of the yes/no question shown under a support thread.
	/// </summary>
	public static string ProblemSolvedQuestion
	{
		get { return Language.Get("MESSAGES_SUPPORT_PROBLEM_SOLVED"); }
	}

	/// <summary>
	/// The text above the stars when support asks for a rating.
	/// </summary>
	public static string RateAnswer
	{
		get { return Language.Get("MESSAGES_SUPPORT_RATE_ANSWER"); }
	}

	public bool IsProblemSolvedQuestion { get { return Text == PROBLEM_SOLVED_QUESTION; } }
	public bool IsProblemSolvedYes { get { return Text == PROBLEM_SOLVED_YES; } }
	public bool IsProblemSolvedNo { get { return Text == PROBLEM_SOLVED_NO; } }
	public bool IsRateAnswer { get { return Text.StartsWith(RATE_ANSWER, StringComparison.Ordinal); } }
	public bool IsInternalLink { get { return Text.StartsWith(INTERNAL_LINK, StringComparison.Ordinal); } }

	/// <summary>
	/// The stars of a rating answer, as written after the prefix ("__SUPPORT_RATE_ANSWER4" gives "4").
	/// </summary>
	public string Stars
	{
		get { return IsRateAnswer ? Text.Substring(RATE_ANSWER.Length).Trim() : string.Empty; }
	}

	/// <summary>
	/// The text a preview shows: a link's caption (its last word group) or the plain text.
	/// </summary>
	public string GetMessageText()
	{
		if (Deleted)
			return Language.Get("CHAT_MESSAGE_DELETED");
		if (IsInternalLink)
		{
			string[] parts = Text.Split(new[] { ' ' }, 3);
			return parts.Length < 2 ? string.Empty : parts[parts.Length - 1];
		}
		return Text;
	}

	/// <summary>
	/// Takes the newer state of the same message; true (and Updated raised) when anything changed.
	/// </summary>
	public bool Update(Message _Other)
	{
		if (_Other == null || _Other.ID != ID)
			return false;
		if (_Other.Text == Text && _Other.Deleted == Deleted)
			return false;
		Text = _Other.Text;
		Deleted = _Other.Deleted;
		if (Updated != null)
			Updated();
		return true;
	}

	public static Message Parse(XElement _Node, ulong _ThreadID = 0)
	{
		if (_Node == null)
			return null;
		string text = _Node.GetStrAttr("TEXT", null) ?? _Node.Value;
		return new Message(_Node.GetULongAttr("ID", 0),
		                   _Node.GetULongAttr("THREAD", _ThreadID),
		                   _Node.GetULongAttr("PID", 0),
		                   text,
		                   _Node.GetDateTimeAttr("DATE", DateTime.Now),
		                   _Node.GetBoolAttr("DELETED", false));
	}

	public static List<Message> ParseAll(IEnumerable<XElement> _Nodes, ulong _ThreadID)
	{
		return _Nodes == null ? new List<Message>() : _Nodes.Select(_Node => Parse(_Node, _ThreadID)).Where(_Message => _Message != null).ToList();
	}

	public override string ToString()
	{
		return ThreadID + ":" + ID;
	}
}
