/// <summary>
/// Listens for create-bet events for its own player on its table and keeps only the newest. It
/// applies that event at once if confirmed, when a Bet action is granted, or on a repeating
/// two-second poll. Applying copies the event's amounts and bets into the player info, animates the
/// bets and, once confirmed, shows the stack, updates Money and clears the actions.
/// </summary>
public class PlayerHostBaccarat : PlayerBaccarat
{
	public const float UPDATE_BETS_TIMEOUT = 2f;

	private BaccaratPlayerCreateBetEventArgs m_LastBet;

	public PlayerHostBaccarat()
	{
	}

	public override PlayerType Type
	{
		get
		{
			return PlayerType.Host;
		}
	}

	public override void Initialize(Table _Table, PlayerInfo _Info, bool _Created)
	{
		base.Initialize(_Table, _Info, _Created);
		EventSink.BaccaratPlayerCreateBet += EventSink_CreateBet;
		// InvokeRepeating finds the method by name, so renaming InvokeLastBet stops the poll;
		// StopListening cancels it by the same name.
		base.InvokeRepeating("InvokeLastBet", 0f, 2f);
	}

	public override void StopListening()
	{
		base.StopListening();
		EventSink.BaccaratPlayerCreateBet -= EventSink_CreateBet;
		base.CancelInvoke("InvokeLastBet");
	}

	private void InvokeLastBet()
	{
		if (this.m_LastBet == null)
		{
			return;
		}
		// An event for another table or player is dropped. An event arriving in the wrong round or
		// deal is kept for a later try.
		if (this.m_LastBet.TableID != this.Table.Session.Table.ID || this.m_LastBet.Player.ID != this.m_Info.ID)
		{
			this.m_LastBet = null;
			return;
		}
		BaccaratTableInfo baccaratTableInfo = this.m_Table.Session.Table as BaccaratTableInfo;
		if (baccaratTableInfo.Round != BaccaratTableInfo.RoundType.Bets)
		{
			return;
		}
		if (this.m_LastBet.DealID != this.m_DealID)
		{
			return;
		}
		this.m_Info.Amount = this.m_LastBet.Player.Amount;
		this.m_Info.DAmount = this.m_LastBet.Player.DAmount;
		this.m_Info.TotalBet = this.m_LastBet.Player.TotalBet;
		this.m_Info.Bets = this.m_LastBet.Player.Bets;
		bool confirmed = this.m_LastBet.Player.Confirmed;
		// Money changes only after the bet animation finishes, and only if the player is still in
		// game and confirmed.
		this.m_Table.DealerAnimator.UpdateAllBets(this, false, delegate
		{
			if (!this.InGame())
			{
				return;
			}
			if (confirmed)
			{
				this.m_Table.Miscellaneous.ShowStackValue(this);
				this.Money = this.m_Info.DAmount;
			}
		});
		this.SetConfirm(this.m_LastBet.Player.Confirmed);
		if (this.m_LastBet.Player.Confirmed)
		{
			this.SetActions(this.m_DealID, BaccaratPlayerAction.None, 0f, 0f);
		}
		this.m_LastBet = null;
	}

	public override void SetActions(long _DealID, BaccaratPlayerAction _Actions, float _Timeout = 0f, float _Countdown = 0f)
	{
		base.SetActions(_DealID, _Actions, _Timeout, _Countdown);
		if (base.HasAction(BaccaratPlayerAction.Bet))
		{
			this.InvokeLastBet();
		}
	}

	private void EventSink_CreateBet(BaccaratPlayerCreateBetEventArgs _Args)
	{
		if (_Args.TableID != this.Table.Session.Table.ID || _Args.Player.ID != this.m_Info.ID)
		{
			return;
		}
		this.m_LastBet = _Args;
		if (this.m_LastBet.Player.Confirmed)
		{
			this.InvokeLastBet();
		}
	}
}
