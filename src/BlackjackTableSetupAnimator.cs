using System;
using UnityEngine;

/// <summary>
/// Blackjack table camera animator: the spectator view and, for each of the three seats, the seat,
/// its bet and its hands.
/// </summary>
public class BlackjackTableSetupAnimator : TableSetupAnimator
{
	#region implemented abstract members of TableSetupAnimator

	protected override Type EnumType
	{
		get { return typeof( TableState ); }
	}

	protected override Enum InvalidValue
	{
		get { return TableState.None; }
	}

	protected override Enum DefaultValue
	{
		get { return TableState.Spectate; }
	}

	protected override ISMAnimGraph LoadGraph()
	{
		return Resources.Load<SMAnimGraph>( "BlackjackCamera" );
	}

	#endregion

	/// <summary>
	/// Table states. The seat states follow the seat order, so Player1 + 2 is the third seat.
	/// </summary>
	public enum TableState
	{
		None = 0,
		Spectate = 1,
		Player1 = 2,
		Player2 = 3,
		Player3 = 4,
		Bet1 = 5,
		Bet2 = 6,
		Bet3 = 7,
		PlayersHand1 = 8,
		PlayersHand2 = 9,
		PlayersHand3 = 10
	}
}
