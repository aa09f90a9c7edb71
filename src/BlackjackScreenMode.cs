/// <summary>
/// Layouts of the blackjack screen, named by where the chat sits.
/// </summary>
public enum BlackjackScreenMode
{
	LeftChat,
	RightChat,
	CenterChat,
	CenterChatReflect,
	DownChat,
	OpenChat
}
