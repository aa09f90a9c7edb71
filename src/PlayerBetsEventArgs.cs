/*
 * Announces a table's bets; a null array from the caller becomes an empty one, so Bets is never
 * null.
 */
using Network;
using System.Runtime.CompilerServices;
using UnityEngine;

public class PlayerBetsEventArgs : GameEventArgs
{
	public PlayerBetsEventArgs(ulong _TableID, PlayerBetInfo[] _Bets) : base(_TableID)
	{
		if (_Bets != null)
		{
			this.Bets = _Bets;
		}
		else
		{
			this.Bets = new PlayerBetInfo[0];
		}
	}

	public PlayerBetInfo[] Bets { get; private set; }

	public override void Invoke()
	{
		EventSink.InvokePlayerBets(this);
	}
}
