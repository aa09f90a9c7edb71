using System;
using UnityEngine;

/// <summary>
/// Baccarat table camera animator: the spectator view, the view of the player's own seat and the
/// close view of the bet cells.
/// </summary>
public class BaccaratTableSetupAnimator : TableSetupAnimator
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
		return Resources.Load<SMAnimGraph>( "BaccaratCamera" );
	}

	#endregion

	/// <summary>
	/// The state the camera is in, or the one it is going to while it moves.
	/// </summary>
	public TableState State
	{
		get { return (TableState)( InTransition ? ToState : CurState ); }
	}

	/// <summary>
	/// The ends of the running transition; null when the camera stands still.
	/// </summary>
	public Enum TableStateFrom
	{
		get { return InTransition ? FromState : null; }
	}

	public Enum TableStateTo
	{
		get { return InTransition ? ToState : null; }
	}

	/// <summary>
	/// The phase of the running transition, 0 when none runs.
	/// </summary>
	public new float AnimationPhase
	{
		get { return base.AnimationPhase ?? 0f; }
	}

	/// <summary>
	/// Table states.
	/// </summary>
	public enum TableState
	{
		None = 0,
		Spectate = 1,
		Place = 2,
		BetPlace = 3
	}
}
