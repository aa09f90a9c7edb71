/*
 * Describes one spin action at a table: the result cell, the ball, the spin time bounds, the
 * players, the bets and an optional sit-n-go state. All of these are fixed at construction, and
 * Invoke hands the object to EventSink.InvokeGameActionSpin.
 */
using Network;
using System;
using UnityEngine;

public class GameActionSpinEventArgs : GameEventArgs
{
	public GameActionSpinEventArgs(ulong _TableID, ulong _ID, float _Timeout, CellType _Result, int _Magic, BallType _Ball, int _BallDirection, float _Min, float _Max, PlayerInfo[] _Players, PlayerBetInfo[] _Bets, GameActionSpinEventArgs.RouletteSitngoState _SitngoState = null) : base(_TableID)
	{
		// The relative timeout becomes an absolute wall-clock time, so Remaining counts down from
		// the moment this object is built.
		this.FireTime = DateTime.Now.AddSeconds((double)_Timeout);
		this.Result = _Result;
		this.Magic = _Magic;
		this.Bets = _Bets;
		this.Players = _Players;
		this.ID = _ID;
		this.Ball = _Ball;
		this.BallDirection = _BallDirection;
		this.MinSpinTime = _Min;
		this.MaxSpinTime = _Max;
		this.SitngoState = _SitngoState;
	}

	/// <summary>
	/// Seconds left until FireTime, never negative: with a 5-second timeout, Remaining is 3 after 2
	/// seconds and 0 from 5 seconds on.
	/// </summary>
	public float Remaining
	{
		get
		{
			return Mathf.Max(0f, (float)(this.FireTime - DateTime.Now).TotalSeconds);
		}
	}

	public CellType Result { get; private set; }

	public PlayerBetInfo[] Bets { get; private set; }

	public PlayerInfo[] Players { get; private set; }

	public int Magic { get; private set; }

	public ulong ID { get; private set; }

	public BallType Ball { get; private set; }

	public int BallDirection { get; private set; }

	public float MinSpinTime { get; private set; }

	public float MaxSpinTime { get; private set; }

	private DateTime FireTime { get; set; }

	/// <summary>
	/// Null unless the caller passes a sit-n-go state.
	/// </summary>
	public GameActionSpinEventArgs.RouletteSitngoState SitngoState { get; private set; }

	public override void Invoke()
	{
		EventSink.InvokeGameActionSpin(this);
	}

	public class RouletteSitngoState
	{
		public PlayerSitngoPosition[] Positions;

		public int Round;

		public bool IsOver;
	}
}
