public delegate void BoostPotEventHandler(BoostPotEventArgs _Args);

/// <summary>
/// Pot value change in a boost tournament, with 64-bit amounts.
/// </summary>
public class BoostPotEventArgs : ServerEventArgs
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

	public long Value
	{
		get;
		private set;
	}

	public BoostPotEventArgs(int _DeskID, int _PlayerID, long _Value)
	{
		DeskID = _DeskID;
		PlayerID = _PlayerID;
		Value = _Value;
	}
}
