using System;
using System.Linq;
#if UNITY_EDITOR
#endif
using UnityEngine;
using JetBrains.Annotations;

public class BlackjackStateInsureEventArgs : BlackjackEventArgs
{
	public BlackjackStateInsureEventArgs(ulong _TableID, long _DealID, PlayerInfo[] _Players, float _Timeout, float _Countdown, ulong _EventID) : base(_TableID, _EventID)
	{
		FireTime = DateTime.Now.AddSeconds(_Countdown);
		DealID = _DealID;
		Players = _Players;
		Timeout = _Timeout;
	}
	public long DealID { get; private set; }
	public PlayerInfo[] Players { get; private set; }
	public float Timeout { get; private set; }
	public float Countdown { get { return Mathf.Max(0f, (float)(FireTime - DateTime.Now).TotalSeconds); } }
	private DateTime FireTime { get; set; }
	public override void Invoke()
	{
		EventSink.InvokeBlackjackStateInsure(this);
	}
}

public class BlackjackStateResultEventArgs : BlackjackEventArgs
{
	public BlackjackStateResultEventArgs(ShoeInfo _Shoe, ulong _TableID, long _DealID, BlackjackHandInfo _Dealer, PlayerInfo[] _Players, ulong _EventID) : base(_TableID, _EventID)
	{
		Shoe = _Shoe;
		DealID = _DealID;
		Dealer = _Dealer;
		Players = _Players;
	}
	public long DealID { get; private set; }
	public BlackjackHandInfo Dealer { get; private set; }
	public PlayerInfo[] Players { get; private set; }
	public ShoeInfo Shoe { get; private set; }
	public override void Invoke()
	{
		EventSink.InvokeBlackjackStateResult(this);
	}
}
