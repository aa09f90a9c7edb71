/*
 * Gives a seated baccarat player its shared behaviour: it binds to a Baccarat table and its info,
 * registers with the table's player and dealer animators, and unregisters in Unitialize. Actions
 * granted through SetActions start a countdown. Update lowers that countdown by elapsed wall-clock
 * time until it reaches zero and the actions are cleared. Payouts and bet display are handed to
 * the dealer animator.
 */
using System;

public abstract class PlayerBaccarat : PlayerBase
{
	protected Baccarat m_Table;
	protected BaccaratPlayerInfo m_Info;
	protected long m_DealID;
	private double m_Money;
	protected BaccaratPlayerAction m_Actions;

	/// <summary>
	/// Holds the tick of the last countdown step. It is set when a timed action starts and after
	/// each Update, so each step subtracts only the time since the step before.
	/// </summary>
	private long m_CurrTick;

	protected PlayerBaccarat()
	{
	}

	public override PlayerInfo Info
	{
		get
		{
			return this.m_Info;
		}
	}

	public BaccaratPlayerInfo BccInfo
	{
		get
		{
			return this.m_Info;
		}
	}

	public override double Money
	{
		get
		{
			return this.m_Money;
		}
		set
		{
			this.m_Money = value;
		}
	}

	public override double LastWin { get; set; }

	public override int PlaceIndex { get; set; }

	public override bool Leave { get; set; }

	public override Gift Gift { get; set; }

	public Table Table
	{
		get
		{
			return this.m_Table;
		}
	}

	public float Countdown { get; private set; }

	public float Timeout { get; private set; }

	public BaccaratPlayerAction Actions
	{
		get
		{
			return this.m_Actions;
		}
	}

	public long DealID
	{
		get
		{
			return this.m_DealID;
		}
	}

	public virtual void PlayWinSound()
	{
	}

	public virtual void PlayChipsComeSound()
	{
	}

	protected virtual void DisableHandAction(BaccaratPlayerAction _Action)
	{
		GUIPlayerView playerView = this.m_Table.GUIPlayersAnim.GetPlayerView(this.PlaceIndex);
		if (playerView.IsNotNULL<GUIPlayerView>())
		{
			playerView.StopTimeout();
		}
	}

	protected virtual void EnableHandAction(BaccaratPlayerAction _Action, float _Timeout, float _Countdown)
	{
		this.SetConfirm(false);
		// A timer starts only if both values are positive; otherwise Countdown and Timeout keep
		// their previous values.
		if (_Countdown > 0f && _Timeout > 0f)
		{
			GUIPlayerView playerView = this.m_Table.GUIPlayersAnim.GetPlayerView(this.PlaceIndex);
			if (playerView.IsNotNULL<GUIPlayerView>())
			{
				playerView.StartTimeout(_Countdown, _Timeout);
			}
			this.Countdown = _Countdown;
			this.Timeout = _Timeout;
			this.m_CurrTick = DateTime.Now.Ticks;
		}
	}

	protected virtual void UpdateHandAction(float _Countdown)
	{
		GUIPlayerView playerView = this.m_Table.GUIPlayersAnim.GetPlayerView(this.PlaceIndex);
		if (playerView.IsNotNULL<GUIPlayerView>())
		{
			playerView.StartTimeout(_Countdown, this.Timeout);
		}
		// At zero the actions are cleared while the player is still in game. SetActions with None
		// sets Countdown to 0, which ends the countdown in Update.
		if (_Countdown <= 0f && this.InGame())
		{
			this.SetActions(this.m_DealID, BaccaratPlayerAction.None, 0f, 0f);
		}
	}

	protected virtual void Update()
	{
		if (this.Countdown > 0f)
		{
			// Example: with Countdown at 10 and 5,000,000 ticks since the last step (0.5 s),
			// Countdown becomes 9.5 before UpdateHandAction runs.
			TimeSpan timeSpan = new TimeSpan(DateTime.Now.Ticks - this.m_CurrTick);
			this.m_CurrTick = DateTime.Now.Ticks;
			this.Countdown -= (float)timeSpan.TotalSeconds;
			this.UpdateHandAction(this.Countdown);
		}
	}

	/// <summary>
	/// Actions are bit flags. Testing None always returns false, because any value AND 0 is 0.
	/// </summary>
	protected bool HasAction(BaccaratPlayerAction _Action)
	{
		return (this.m_Actions & _Action) != BaccaratPlayerAction.None;
	}

	/// <summary>
	/// The as casts give null for a non-baccarat table or info, and the member accesses below would
	/// then throw.
	/// </summary>
	public override void Initialize(Table _Table, PlayerInfo _Info, bool _Created)
	{
		base.Initialize(_Table, _Info, _Created);
		Print.Log("Create player: " + base.GetType());
		this.m_Info = (_Info as BaccaratPlayerInfo);
		this.m_Table = (_Table as Baccarat);
		this.Gift = this.m_Info.Gift;
		this.m_Money = this.m_Info.DAmount;
		this.Leave = false;
		this.m_Table.GUIPlayersAnim.RegisterPlayer(this);
		this.m_Table.DealerAnimator.RegisterPlayer(this);
		BaccaratTableInfo baccaratTableInfo = this.m_Table.Session.Table as BaccaratTableInfo;
		if (baccaratTableInfo.Round == BaccaratTableInfo.RoundType.Bets)
		{
			this.SetConfirm(this.m_Info.Confirmed);
		}
		else
		{
			this.SetConfirm(false);
		}
		this.ChatView = GUIPlayerChatView.Instantiate(this.m_Table.UIRootForPlayerChat, this.m_Table, this);
		this.m_Table.DealerAnimator.UpdateAllBets(this, true, null);
	}

	/// <summary>
	/// None clears the actions, stores the given timing and stops the timer display, but keeps
	/// m_DealID. Any other value records the deal id and starts the timer through EnableHandAction.
	/// </summary>
	public virtual void SetActions(long _DealID, BaccaratPlayerAction _Actions, float _Timeout = 0f, float _Countdown = 0f)
	{
		Print.Log(string.Concat(new object[]
		{
			"[PlayeManual SetActions] DealId = ",
			_DealID,
			"; Actions = ",
			_Actions,
			"; _Timeout = ",
			_Timeout,
			"; Countdown = ",
			_Countdown
		}));
		if (_Actions == BaccaratPlayerAction.None)
		{
			this.m_Actions = BaccaratPlayerAction.None;
			this.Countdown = _Countdown;
			this.Timeout = _Timeout;
			this.DisableHandAction(this.m_Actions);
		}
		else
		{
			this.m_DealID = _DealID;
			this.m_Actions = _Actions;
			this.EnableHandAction(_Actions, _Timeout, _Countdown);
		}
	}

	/// <summary>
	/// Runs behind DealerWait. If the player has left the game by then, the callbacks run directly
	/// in the order start, dealer-finished, finish, so callers still see completion.
	/// </summary>
	public void Payout(BaccaratBetInfo[] _Bets, BaccaratPayoutInfo[] _Payouts, bool _Instant = false, Action _OnStart = null, Action _OnFinish = null, Action _OnDealerFinished = null)
	{
		this.m_Table.DealerAnimator.DealerWait(delegate
		{
			if (!this.InGame())
			{
				if (_OnStart != null)
				{
					_OnStart();
				}
				if (_OnDealerFinished != null)
				{
					_OnDealerFinished();
				}
				if (_OnFinish != null)
				{
					_OnFinish();
				}
			}
			else
			{
				this.m_Table.DealerAnimator.Payout(this, _Bets, _Payouts, _Instant, _OnStart, _OnFinish, _OnDealerFinished);
			}
		});
	}

	/// <summary>
	/// Copies into the existing info object so references to m_Info stay valid, then resets money,
	/// the confirm mark and this place's chips and win stacks.
	/// </summary>
	public void Reset(BaccaratPlayerInfo _Info)
	{
		this.m_Info.CopyFrom(_Info);
		this.m_Money = _Info.DAmount;
		this.SetConfirm(false);
		this.m_Table.DealerAnimator.ResetPlace(this);
		this.m_Table.Miscellaneous.RemoveStackValue(this, true);
		this.m_Table.Miscellaneous.RemoveWinStackValues(this);
	}

	public void HardReset()
	{
		GUIPlayerView playerView = this.m_Table.GUIPlayersAnim.GetPlayerView(this.PlaceIndex);
		if (playerView.IsNotNULL<GUIPlayerView>())
		{
			playerView.EndWinnerEffectWithFade();
		}
	}

	public double GetTotalBets()
	{
		return this.m_Info.TotalBet;
	}

	public virtual void StopListening()
	{
	}

	public void SetConfirm(bool _Confirm)
	{
		GUIPlayerViewPortrait playerViewPortrait = this.m_Table.GUIPlayersAnim.GetPlayerView(this.PlaceIndex) as GUIPlayerViewPortrait;
		if (playerViewPortrait.IsNotNULL<GUIPlayerViewPortrait>())
		{
			playerViewPortrait.SetConfirm(_Confirm);
		}
	}

	/// <summary>
	/// Leave is set and listening stops before the actions are cleared. The player is then removed
	/// from both animators it registered with in Initialize.
	/// </summary>
	public override void Unitialize()
	{
		this.Leave = true;
		this.StopListening();
		this.SetActions(this.m_DealID, BaccaratPlayerAction.None, 0f, 0f);
		this.m_Table.GUIPlayersAnim.UnregisterPlayer(this);
		this.m_Table.DealerAnimator.UnregisterPlayer(this);
		this.m_Table.Miscellaneous.RemoveStackValue(this, true);
		this.m_Table.Miscellaneous.RemoveWinStackValues(this);
	}
}
