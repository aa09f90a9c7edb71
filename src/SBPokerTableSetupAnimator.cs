using System;
using UnityEngine;

/// <summary>
/// SBPoker table animator.
/// </summary>
public class SBPokerTableSetupAnimator : TableSetupAnimator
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
		// Load graph
		var path = "TCPokerCamera" + (int)m_Table.Slot % 2;
		// Odd and even slots load different camera graphs. For example, slot 3 loads
		// "TCPokerCamera1" and slot 4 loads "TCPokerCamera0".
		return Resources.Load<SMAnimGraph>( path );
	}

	#endregion

	/// <summary>
	/// Table states.
	///  * Relative to me
	/// </summary>
	public enum TableState
	{
		None = 0,
		Spectate = 1, // Spectate everybody
		/// <summary>
		/// Only three seat states and three bet states exist, so a place index above 2 has no
		/// state.
		/// </summary>
		Place0= 2, // Support for only 3 game right now
		Place1 = 3,
		Place2 = 4,
		BetPlace0 = 5,
		BetPlace1 = 6,
		BetPlace2 = 7
	}
}
