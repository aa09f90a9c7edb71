public delegate void BigBlindPrivateEventHandler(BigBlindEventArgsPrivate _Args);

/// <summary>
/// Variant of the big blind event with the minimum for the next bet; it can be passed wherever a
/// BigBlindEventArgs is expected.
/// </summary>
public class BigBlindEventArgsPrivate : BigBlindEventArgs
{
	public long NextMinimalBet
	{
		get;
		private set;
	}

	/// <summary>
	/// The shared fields go through the base constructor, so the two blind payloads cannot drift
	/// apart.
	/// </summary>
	public BigBlindEventArgsPrivate(int _DeskID, int _PlayerID, long _Value, long _NextMinimalBet)
		: base(_DeskID, _PlayerID, _Value)
	{
		NextMinimalBet = _NextMinimalBet;
	}
}
