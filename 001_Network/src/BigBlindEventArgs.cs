public delegate void BigBlindEventHandler(BigBlindEventArgs _Args);

/// <summary>
/// Public big blind posted at a desk; the values are set once in the constructor and are read-only
/// to other code.
/// </summary>
public class BigBlindEventArgs : ServerEventArgs
{
	public int DeskID
	{
		get;
		private set;
	}
	
	public int PlayerID
	{
		get;
		private set;
	}

	/// <summary>
	/// Blind amount as a long, matching the 64-bit chip amounts used by boost and tournament
	/// payloads.
	/// </summary>
	public long Value
	{
		get;
		private set;
	}

	public BigBlindEventArgs(int _DeskID, int _PlayerID, long _Value)
	{
		DeskID = _DeskID;
		PlayerID = _PlayerID;
		Value = _Value;
	}
}
