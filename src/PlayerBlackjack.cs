/*
 * Keeps one blackjack seat's state (balance, the hand now acting, its allowed action flags, payout
 * counters) and turns server events and table snapshots into queued dealer animations. Initialize
 * copies the player info, registers with the GUI and dealer animators, subscribes to EventSink,
 * and replays the table's current round; StopListening and Unitialize undo that. Each event
 * handler drops events for other tables or places, queues its work through
 * DealerAnimator.DealerWait, and checks InGame() again inside every callback. SetActions is the
 * one path into EnableHandAction and DisableHandAction, which run the decision countdown.
 * CheckPayout and CheckInsurance chain animation callbacks that credit Money and track
 * PayoutInProgress.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public abstract class PlayerBlackjack : PlayerBase
{
	/// <summary>
	/// Seconds UpdateStackValue waits before ShowStackValueInvoke runs; each new call restarts the
	/// wait.
	/// </summary>
	private const float SHOW_STACK_VALUE_BREAK_TIME = 2f;

	protected Blackjack							m_Table;
	protected BlackjackPlayerInfo				m_Info;

	/// <summary>
	/// Local balance: loaded from m_Info.DAmount in Initialize and Reset, then changed by payouts,
	/// doubles, splits and insurance.
	/// </summary>
	double										m_Money = 0;
	
	/// <summary>
	/// Number of the hand now acting. Only SetActions writes it, and only for a non-None action
	/// set.
	/// </summary>
	public int									m_HandID;

	/// <summary>
	/// Bit flags, always tested with a bitwise AND, so several actions can be allowed at once.
	/// </summary>
	protected BlackjackPlayerAction				m_Actions = BlackjackPlayerAction.None;
	/// <summary>
	/// Deal id stored by SetActions and passed back by the handlers that clear actions.
	/// </summary>
	protected long								m_DealID;

	/// <summary>
	/// Count of CheckPayout sequences not yet finished: each accepted call adds one, and the final
	/// idle callback removes one if the player is still in game.
	/// </summary>
	int m_PayoutRequest = 0;

	#region Public properties
	public override PlayerInfo Info
	{
		get { return m_Info; }
	}

	public BlackjackPlayerInfo BjInfo
	{
		get { return m_Info; }
	}

	public override double Money
	{
		get
		{
			return m_Money;
		}
		
		set
		{
			m_Money = value;
		}
	}

	public override double LastWin
	{
		get;
		set;
	}

	/// <summary>
	/// Reads and writes m_Info.Place, so Initialize must have set m_Info first.
	/// </summary>
	public override Int32 PlaceIndex
	{
		get { return m_Info.Place; }
		set { m_Info.Place = value; }
	}

	public override bool Leave
	{
		get;
		set;
	}

	public override Gift Gift
	{
		get;
		set;
	}

	public Table Table
	{
		get { return m_Table; }
	}

	public int HandId
	{
		get { return m_HandID; }
	}

	/// <summary>
	/// Seconds on the decision timer. EnableHandAction sets it when it starts the timer;
	/// DisableHandAction sets it to zero.
	/// </summary>
	public float Countdown
	{
		get;
		private set;
	}

	public BlackjackPlayerAction Actions
	{
		get { return m_Actions; }
	}

	/// <summary>
	/// Set when a payout or insurance animation starts and cleared at its end, or by HardReset and
	/// Reset.
	/// </summary>
	public bool PayoutInProgress
	{
		get;
		set;
	}

	public int PayoutRequested
	{
		get { return m_PayoutRequest; }
		private set { m_PayoutRequest = value; }
	}

	[Obsolete("User m_Info.Hands instead.")]
	public BlackjackHandInfo[] Hands
	{
		get { return m_Info.Hands; }
	}

	public virtual bool ZoomOnPayout
	{
		get { return false; }
	}

	public virtual bool MuteAchiviementsOnDeal
	{
		get { return false; }
	}
	#endregion

	#region Public functions

	/// <summary>
	/// Drops the winner effect and both payout counters at once, however many payout sequences are
	/// still queued; Money and hands are left as they are.
	/// </summary>
	public void HardReset()
	{
		GUIPlayerView plv = m_Table.GUIPlayersAnim.GetPlayerView(PlaceIndex);
		if (plv.IsNotNULL())
		{
			plv.EndWinnerEffectWithFade();
		}

		PayoutInProgress = false;
		PayoutRequested = 0;
	}
	/// <summary>
	/// Checks the payout.
	/// </summary>
	/// <param name="_Hand">Hand.</param>
	/// <param name="_Instant">True if it is no need to show payout result. For example on game joining </param>
	public bool CheckPayout(BlackjackHandInfo _Hand, Boolean _Instant, System.Action _OnFinish = null)
	{

		// A negative payout means the hand is not settled yet: returns false, queues nothing and
		// never calls _OnFinish.
		if (_Hand.Payout < 0)
		{
			return false;
		}

		// Counted before anything is queued, so PayoutRequested stays above zero for the whole
		// animation chain.
		PayoutRequested++;

		// save ref to this before player reset
		Int32 number = _Hand.Number;

		BlackjackHandState state = BlackjackHandState.NONE;
		// Example: stake 10. Payout 20 gives won and gotProfit; payout 10 (a push) gives won only;
		// payout 0 gives neither.
		bool won = _Hand.Payout > 0;
		bool gotProfit = _Hand.Payout > _Hand.Amount;

		// Passed to DealerAnimator.Payout. It adds the whole payout, stake included, to Money, but
		// shows the money change only on profit.
		System.Action updateMoney =
			delegate()
			{
				if (!this.InGame())
				{
					return;
				}

				Money += _Hand.Payout;

				if (gotProfit)
				{
					GUIPlayerView plv = m_Table.GUIPlayersAnim.GetPlayerView(PlaceIndex);

					if (plv.IsNotNULL())
					{
						plv.ShowMoneyChanged(_Hand.Payout);
					}
				}
			};

		// The first wait picks zoom or no zoom and poses the dealer. A second wait then starts the
		// payout, so it runs after animations queued before it.
		m_Table.DealerAnimator.DealerWait(
			delegate()
			{
				if (!this.InGame())
				{
					return;
				}

				if (gotProfit && ZoomOnPayout)
				{
					m_Table.ShowPlace(true);
				}
				else
				{
					m_Table.ShowPlace(false);
				}

				// Hand ids and place are captured here so the bust-card grab later uses the values
				// from this moment.
				Int32[] handIds = BlackjackHandInfo.GetIds(BjInfo.Hands);
				Int32 place = BjInfo.Place;
				// The idle pose is used only for a bust shown live; instant replays (for example
				// on join) skip it.
				bool handIdle = _Hand.HandState == BlackjackHandState.BUST && !_Instant;

				if (handIdle)
				{
					m_Table.DealerAnimator.IdleHand(new BlackjackDealerAnimator.HandDescriptor(PlaceIndex, _Hand.Number, BlackjackHandInfo.GetIds(BjInfo.Hands)));
				}
				else
				{
					m_Table.DealerAnimator.WaitForDecision();
				}

				m_Table.DealerAnimator.DealerWait(
					delegate()
					{
						// If the player left between the waits, the zoom and idle pose are undone
						// and _OnFinish still runs so the caller's chain goes on. The counter is
						// not decremented on this path.
						if (!this.InGame())
						{
							if (ZoomOnPayout)
							{
								m_Table.ShowPlace(false);
							}

							if ( handIdle )
							{
								m_Table.DealerAnimator.WaitForDecision();
							}

							if (_OnFinish != null)
							{
								_OnFinish();
							}

							return;
						}

						// Payout receives a start callback that sets the result label, an end
						// callback that cleans up, then updateMoney and the instant flag.
						m_Table.DealerAnimator.Payout(this, _Hand.Payout, _Hand.Number,
						                              delegate()
						{
							if (!this.InGame())
							{
								return;
							}

							PayoutInProgress = true;

							if (won)
							{
								if (gotProfit)
								{
									PlayWinSound();

									var plv = m_Table.GUIPlayersAnim.GetPlayerView(PlaceIndex);
									if (plv.IsNotNULL())
									{
										// Single.MaxValue keeps the effect on until the end
										// callback fades it.
										plv.EnableWinnerEffect(Single.MaxValue);
									}
								}

								if (_Hand.HandState == BlackjackHandState.BJ
								    || _Hand.HandState == BlackjackHandState.BJ_ROYAL
								    || _Hand.HandState == BlackjackHandState.SEVENS)
								{
									// For blackjack-type hands the shown win is 0 on a push, else
									// the payout. Example: stake 10 and payout 25 show 25; stake
									// 10 and payout 10 show 0.
									double win = Mathf.Approximately(0, (float)(_Hand.Amount - _Hand.Payout)) ? 0 : _Hand.Payout;

									state = _Hand.HandState;
									m_Table.DealerAnimator.SetPoints(this,  _Hand.Number, _Hand.HandState, true, win, false, false, false);
								}
								else
								{
									// Other winning hands become DRAW when payout equals stake,
									// else WIN. Example: stake 10 and payout 20 give WIN.
									state = Mathf.Approximately(0, (float)(_Hand.Amount - _Hand.Payout)) ? BlackjackHandState.DRAW : BlackjackHandState.WIN;
									m_Table.DealerAnimator.SetPoints(this,  _Hand.Number, state, true, _Hand.Payout, false, false, false);
								}
							}
							else if (_Hand.HandState == BlackjackHandState.BUST)
							{
								// Payout 0 on a busted hand keeps the BUST label.
								state = BlackjackHandState.BUST;
								m_Table.DealerAnimator.SetPoints(this, _Hand.Number, BlackjackHandState.BUST, true, 0, false, false, false);
							}
							else
							{
								// Payout 0 in any other state is shown as LOSE.
								state = BlackjackHandState.LOSE;
								m_Table.DealerAnimator.SetPoints(this, _Hand.Number, BlackjackHandState.LOSE, true, 0, false, false, false);
							}
						}, delegate()
						{
							// Final step: a 0.5 s dealer idle on the hand that ignores cooldown,
							// then the counter decrement and _OnFinish.
							System.Action act =
								delegate()
							{
								bool ignoreCooldown = true;

								m_Table.DealerAnimator.Idle(_Hand.Number, 0.5f, ignoreCooldown, delegate() {
									if (this.InGame())
									{
										PayoutInProgress = false;
										PayoutRequested --;
									}

									if ( ZoomOnPayout )
									{
										 m_Table.ShowPlace(false);
									}

									if (_OnFinish != null)
									{
										_OnFinish();
									}
								});
							};



							// For a bust, act runs only after GrabBustedCard removes the cards,
							// using the captured place and hand ids. Other states call act
							// directly below.
							if ( state == BlackjackHandState.BUST)
							{
								m_Table.DealerAnimator.GrabBustedCard(place, _Hand.Number, handIds, _Instant,
								                                       act);
							}
					
							if (this.InGame())
							{
								if (state == BlackjackHandState.BUST)
								{
									// A bust's label is cleared to NONE, while other results keep
									// their state; -1f is passed as the value here.
									m_Table.DealerAnimator.SetPoints(this, number, BlackjackHandState.NONE, true, -1f,false, false, false);
								}
								else
								{
									act();
									m_Table.DealerAnimator.SetPoints(this, number, state, true, -1f,false, false, false);
								}

								// Fades the winner effect turned on in the start callback.
								if (gotProfit)
								{
									var plv = m_Table.GUIPlayersAnim.GetPlayerView(PlaceIndex);
									if (_Hand.Payout > 0 && plv.IsNotNULL())
									{
										plv.EndWinnerEffectWithFade();
									}

								}
							}
							else
							{
								// Player left during the payout: only the zoom is undone and
								// _OnFinish runs; the counters are not touched.
								if ( ZoomOnPayout )
								{
									m_Table.ShowPlace(false);
								}

								if (_OnFinish != null)
								{
									_OnFinish();
								}
							} 
						}, updateMoney, _Instant);
					});
			});

		// True means a sequence was queued, not that it has finished.
		return true;
	}

	public void CheckInsurance(BlackjackHandInfo _Hand, System.Action _OnFinish = null)
	{
		// Either value negative: nothing is queued and _OnFinish is never called.
		if (_Hand.InsurancePayout < 0 || _Hand.Insurance < 0)
		{
			return;
		}



		// Any positive insurance payout counts as profit; it is not compared with the insurance
		// stake.
		bool gotProfit = _Hand.InsurancePayout > 0;
		double payoutValue = _Hand.InsurancePayout;

		System.Action updateMoney =
			delegate()
			{
				if (!this.InGame())
				{
					return;
				}

				Money += payoutValue;

				if (gotProfit)
				{
					GUIPlayerView plv = m_Table.GUIPlayersAnim.GetPlayerView(PlaceIndex);
					
					if (plv.IsNotNULL())
					{
						plv.ShowMoneyChanged(payoutValue);
					}
				}

		};


		// Arguments: a start callback, an end callback, updateMoney, false, and the hand number.
		// Unlike CheckPayout, PayoutRequested is not touched.
		m_Table.DealerAnimator.PayoutInsurance(this, payoutValue, () =>
		{
			if (!this.InGame())
			{
				return;
			}

			if (gotProfit)
			{
				if (ZoomOnPayout)
				{
					m_Table.ShowPlace(true);
				}

				GUIPlayerView plv = m_Table.GUIPlayersAnim.GetPlayerView(PlaceIndex);				
				if (plv.IsNotNULL())
				{
					plv.EnableWinnerEffect();
				}
			}

			PayoutInProgress = true;


		},
		() =>
		{
			// Unzooms even when the player has already left.
			m_Table.ShowPlace(false);

			if (this.InGame())
			{
				if (gotProfit)
				{
					GUIPlayerView plv = m_Table.GUIPlayersAnim.GetPlayerView(PlaceIndex);
					
					if (plv.IsNotNULL())
					{
						plv.EndWinnerEffectWithFade();
					}
				}
				PayoutInProgress = false;
			}

			if (_OnFinish != null)
			{
				_OnFinish();
			}}, updateMoney, false, _Hand.Number);
	}

	/// <summary>
	/// Linear search by hand Number, not by array index; returns null when no hand matches.
	/// </summary>
	public BlackjackHandInfo GetHand(Int32 _Number)
	{
		for (int i = 0; i < m_Info.Hands.Length; ++i)
		{
			if (m_Info.Hands[i].Number == _Number)
			{
				return m_Info.Hands[i];
			}
		}

		return null;
	}

	/// <summary>
	/// Sums the stakes of every hand; 0 for an empty array.
	/// </summary>
	public double GetTotalBetForAllHands()
	{
		double sum = 0;

		foreach (var hand in m_Info.Hands)
		{
			sum += hand.Amount;
		}

		return sum;
	}

	/// <summary>
	/// Order matters: casts first, then money, animator registration and event subscriptions, then
	/// the current round is rebuilt. _Info must be a BlackjackPlayerInfo and _Table a Blackjack, or
	/// the as-casts give null and the next dereference throws.
	/// </summary>
	public override void Initialize(Table _Table, PlayerInfo _Info, Boolean _Created)
	{
		base.Initialize(_Table, _Info, _Created);

		Print.Log("Create player: " + GetType().ToString());

		m_Info = _Info as BlackjackPlayerInfo;
		m_Table = _Table as Blackjack;
		Gift = m_Info.Gift;

		m_Money = m_Info.DAmount;
		Leave = false;

		m_Table.GUIPlayersAnim.RegisterPlayer(this);
		m_Table.DealerAnimator.RegisterPlayer(this);

		EventSink.BlackjackPlayerInsure += EventSink_PlayerInsure;
		EventSink.BlackjackPlayerHit += EventSink_PlayerHit;
		EventSink.BlackjackPlayerStand += EventSink_PlayerStand;
		EventSink.BlackjackPlayerDouble += EventSink_PlayerDouble;
		EventSink.BlackjackPlayerSplit += EventSink_PlayerSplit;
		EventSink.BlackjackPlayerDecision += EventSink_PlayerDecision;

		// The confirm mark is restored only in the betting round and cleared in every other round.
		if ((m_Table.Session.Table as BlackjackTableInfo).Round == BlackjackTableInfo.RoundType.Bets)
		{
			SetConfirm(m_Info.Confirmed);
		}
		else
		{
			SetConfirm(false);
		}

		ChatView = GUIPlayerChatView.Instantiate(m_Table.UIRootForPlayerChat, m_Table, this);

		BlackjackTableInfo table = m_Table.Session.Table as BlackjackTableInfo;

		foreach (var hand in m_Info.Hands)
		{
			// True while the round is Result and the table's payout is running; hand actions are
			// then not restored. It does not depend on the hand.
			bool isMakinDecision = ((m_Table.Session.Table as BlackjackTableInfo).Round == BlackjackTableInfo.RoundType.Result && m_Table.PayoutInProgrerss);
			if (!isMakinDecision)
			{
				// Each call with a non-None action set makes that hand the current one, so if
				// several hands have actions, the last one in the array wins.
				SetActions(table.DealID, hand.Number, hand.Actions, table.Timeout, table.Countdown);
			}

			if ((m_Table.Session.Table as BlackjackTableInfo).Round == BlackjackTableInfo.RoundType.Bets)
			{
				// Bets round: the chip stack is drawn instantly (true) and its value label is
				// shown.
				m_Table.DealerAnimator.Stack(this, hand.Amount, null, null, true, hand.Number);
				m_Table.Miscellaneous.ShowStackValue(this, false);
			}
			
			if ((m_Table.Session.Table as BlackjackTableInfo).Round == BlackjackTableInfo.RoundType.Insurance)
			{
				m_Table.DealerAnimator.Stack(this, hand.Amount, null, null, true, hand.Number);
				// Insurance round: chips, cards and points are restored, insurance chips are
				// placed on hand m_HandID, then the payout is replayed instantly.
				m_Table.DealerAnimator.DealDiff(this, hand.Number, hand.Cards);
				m_Table.DealerAnimator.SetPoints(this, hand.Number, hand.HandState, false);
				
				if (hand.Insurance > 0)
				{
					m_Table.DealerAnimator.Insurance(this, hand.Insurance, null, null, true, m_HandID);
				}

				// Does nothing for hands whose payout is still negative.
				CheckPayout(hand, true, null);
			}

			if ((m_Table.Session.Table as BlackjackTableInfo).Round == BlackjackTableInfo.RoundType.CheckInsurance)
			{
				m_Table.DealerAnimator.Stack(this, hand.Amount, null, null, true, hand.Number);
				m_Table.DealerAnimator.DealDiff(this, hand.Number, hand.Cards);
				m_Table.DealerAnimator.SetPoints(this, hand.Number, hand.HandState, false);
				
				CheckPayout(hand, true, null);
			}

			// Deal and Decisions rounds: a busted hand's cards are not redealt, though its points
			// and payout still are.
			if ((m_Table.Session.Table as BlackjackTableInfo).Round == BlackjackTableInfo.RoundType.Deal || 
				(m_Table.Session.Table as BlackjackTableInfo).Round == BlackjackTableInfo.RoundType.Decisions)
			{
				m_Table.DealerAnimator.Stack(this, hand.Amount, null, null, true, hand.Number);

				if (hand.HandState != BlackjackHandState.BUST)
				{
					m_Table.DealerAnimator.DealDiff(this, hand.Number, hand.Cards);
				}

				m_Table.DealerAnimator.SetPoints(this, hand.Number, hand.HandState, false);

				CheckPayout(hand, true, null);
			}
		}
	}

	/// <summary>
	/// Must mirror the subscriptions made in Initialize; each -= removes one handler.
	/// </summary>
	public virtual void StopListening()
	{
		EventSink.BlackjackPlayerInsure -= EventSink_PlayerInsure;
		EventSink.BlackjackPlayerHit -= EventSink_PlayerHit;
		EventSink.BlackjackPlayerStand -= EventSink_PlayerStand;
		EventSink.BlackjackPlayerDouble -= EventSink_PlayerDouble;
		EventSink.BlackjackPlayerSplit -= EventSink_PlayerSplit;
		EventSink.BlackjackPlayerDecision -= EventSink_PlayerDecision;
	}

	public override void Unitialize()
	{
		// Leave is set first. Clearing actions cancels the timer; then the player is unregistered,
		// its labels are cleared and any pending stack-value call is cancelled.
		Leave = true;
		StopListening();

		SetActions(m_DealID, m_HandID, BlackjackPlayerAction.None);
		m_Table.GUIPlayersAnim.UnregisterPlayer(this);
		m_Table.DealerAnimator.UnregisterPlayer(this);
		m_Table.Miscellaneous.RemoveStackValue(this, true);

		m_Table.DealerAnimator.SetPoints(this, m_HandID, BlackjackHandState.NONE, true, -1f, false, false, false);

		CancelInvoke("ShowStackValueInvoke");
	}

	/// <summary>
	/// A None action set disables only when _HandID equals the current hand. Example: with m_HandID
	/// 2, SetActions(d, 1, None) changes nothing. A non-None set overwrites deal, hand and actions
	/// and starts the timer.
	/// </summary>
	public virtual void SetActions(Int64 _DealID, Int32 _HandID, BlackjackPlayerAction _Actions, float _Timeout = 0, float _Countdown = 0)
	{
		if (_Actions == BlackjackPlayerAction.None)
		{
			if (m_HandID == _HandID)
			{
				DisableHandAction();
			}
		}
		else
		{
			m_DealID = _DealID;
			m_HandID = _HandID;
			m_Actions = _Actions;

			EnableHandAction(_Actions, _Timeout, _Countdown);
		}
	}

	/// <summary>
	/// Copies the new data into the existing m_Info, reloads money, zeroes the payout counters and
	/// clears place visuals and the confirm mark.
	/// </summary>
	public void Reset(BlackjackPlayerInfo _Info)
	{
		m_Info.CopyFrom(_Info);
		m_Money = _Info.DAmount;

		PayoutInProgress = false;
		PayoutRequested = 0;

		m_Table.DealerAnimator.ResetPlace(this);
		m_Table.Miscellaneous.RemoveStackValue(this, true);
		m_Table.DealerAnimator.ResetHandStatus(PlaceIndex, false);


		SetConfirm(false);
	}

	public void SetConfirm(Boolean _Confirm)
	{
		// Views that are not the portrait type give null, and the call is skipped.
		GUIPlayerViewPortraitBlackjack view = m_Table.GUIPlayersAnim.GetPlayerView(PlaceIndex) as GUIPlayerViewPortraitBlackjack;

		if ( view.IsNotNULL() )
		{
			view.SetConfirm(_Confirm);
		}
	}

	public void SetPlayerState(BlackjackPlayerAction _Action)
	{
		GUIPlayerViewPortraitBlackjack view = m_Table.GUIPlayersAnim.GetPlayerView(PlaceIndex) as GUIPlayerViewPortraitBlackjack;
		
		if ( view.IsNotNULL()  )
		{
			view.SetState(_Action);
		}
	}

	public void CheckProgressAvailability()
	{
		var plv = m_Table.GUIPlayersAnim.GetPlayerView(PlaceIndex);
		if (plv.IsNotNULL())
		{
			// Progress is muted whenever the subclass's ShouldShowProgress returns false.
			plv.MuteProgress = !ShouldShowProgress();
		}
	}

	protected abstract Boolean ShouldShowProgress();

	public virtual void TryShowHand(Boolean _NewHand, Boolean _Instant)
	{
		// Runs only if at least one of Hit, Split, Double or Stand is allowed. It unzooms, then
		// points the dealer at the current hand once queued animations finish.
		if ((m_Actions & BlackjackPlayerAction.Hit) != 0 || 
		    (m_Actions & BlackjackPlayerAction.Split) != 0 ||
		    (m_Actions & BlackjackPlayerAction.Double) != 0 || 
		    (m_Actions & BlackjackPlayerAction.Stand) != 0)
		{
			m_Table.ShowPlace(false);

			m_Table.DealerAnimator.DealerWait(
				delegate()
				{
					if (!this.InGame())
					{
						return;
					}

					// The Split flag is passed so the pointing animation can treat a splittable
					// hand differently.
					m_Table.DealerAnimator.PointHand(new BlackjackDealerAnimator.HandDescriptor(PlaceIndex, m_HandID, GetHandInts(BjInfo.Hands)), (m_Actions & BlackjackPlayerAction.Split) != 0, _Instant);

					m_Table.DealerAnimator.EnableScoresVisibilityForHands(GetVisibleStatusHandList(), false);
				});
		}
	}
	#endregion

	#region "Events"
	void EventSink_PlayerInsure(BlackjackPlayerInsureEventArgs _Args)
	{
		// Events for another table or place are ignored; the same filter opens every handler
		// below.
		if (_Args.TableID != Table.Session.Table.ID || _Args.PlaceID != m_Info.Place)
		{
			return;
		}

		m_Table.DealerAnimator.DealerWait(
			delegate()
			{
		
				if (!this.InGame())
				{
					return;
				}
		
				// After the insurance chips are queued, DAmount and Money both take the server's
				// balance, and the actions are cleared.
				m_Info.DAmount = _Args.DAmount;

		BlackjackHandInfo h = GetCurrHand();
		if (h != null)
		{
			h.Insurance = _Args.Amount;
		}
		
				m_Table.DealerAnimator.Insurance(this, _Args.Amount, null, null, false, m_HandID);
				
				Money = _Args.DAmount;
				SetActions(m_DealID, m_HandID, BlackjackPlayerAction.None);
			});
	}

	void EventSink_PlayerDouble(BlackjackPlayerDoubleEventArgs _Args)
	{
		if (_Args.TableID != Table.Session.Table.ID || _Args.PlaceID != m_Info.Place)
		{
			return;
		}

		// OnCardActionBegin and OnCardActionEnd bracket only the queuing; the animations run
		// later.
		OnCardActionBegin();

		m_Table.DealerAnimator.DealerWait(
			delegate()
			{
				if (!this.InGame())
				{
					return;
				}
		
				SetPlayerState(BlackjackPlayerAction.Double);
				SetActions(m_DealID, m_HandID, BlackjackPlayerAction.None);
				m_Info.DAmount = _Args.DAmount;

				foreach (BlackjackHandInfo hand in m_Info.Hands)
				{
					if (hand.Number == _Args.Hand.Number)
					{
						// The event carries the hand's new total stake.
						hand.Amount = _Args.Hand.Amount;
					}
				}


				m_Table.DealerAnimator.Doubledown(this, _Args.Hand.Amount,
				                                  delegate()
				                                  {
					                                  if (!this.InGame())
					                                  {
						                                  return;
					                                  }

					                                  // Takes off half the new total, which is the added
					                                  // stake. Example: stake 10 doubled to 20 lowers
					                                  // Money by 10.
					                                  Money -= _Args.Hand.Amount * 0.5;
				}, null, false, _Args.Hand.Number);

				// One-second pause between the chip move and the card deal.
				m_Table.DealerAnimator.Delay(1f, false, null);

				m_Table.DealerAnimator.Deal(this, _Args.Hand.Number, _Args.Card,
				                            delegate()
				                            {
					                            if (!this.InGame())
					                            {
						                            return;
					                            }

					                            m_Table.DealerAnimator.SetPoints(this, _Args.Hand.Number, _Args.Hand.HandState, true, -1f, true, false, false);
					                            
					                            CheckPayout(_Args.Hand, false, null);
					                            		
					                            SetPlayerState(BlackjackPlayerAction.None);
				                            }, false);

				// Extra pause when the doubled hand is still unsettled.
				if (_Args.Hand.Payout < 0)
				{
					m_Table.DealerAnimator.Delay(1f, false, null);
				}
			});

		OnCardActionEnd();
	}

	/// <summary>
	/// Expects exactly two resulting hands, each with at least two cards; the second card of each
	/// is the one moved.
	/// </summary>
	void EventSink_PlayerSplit(BlackjackPlayerSplitEventArgs _Args)
	{		
		if (_Args.TableID != Table.Session.Table.ID || _Args.PlaceID != m_Info.Place)
		{
			return;
		}

		OnCardActionBegin();

		m_Table.DealerAnimator.DealerWait(
			delegate()
			{
				if (!this.InGame())
				{
					return;
				}

				SetPlayerState(BlackjackPlayerAction.Split);
				m_Info.DAmount = _Args.DAmount;
				// The hand list is replaced with the server's split result.
				m_Info.Hands = _Args.Hands;

				m_Table.DealerAnimator.SetPoints(this, _Args.HandID, BlackjackHandState.NONE, false);

				CardInfo[] cards = new CardInfo[] {
					_Args.Hands[0].Cards[1],
					_Args.Hands[1].Cards[1]
				};

				m_Table.DealerAnimator.SplitChips(this, _Args.Hands[0].Amount, _Args.HandID, _Args.Hands[0].Number, _Args.Hands[1].Number,
				                                  delegate()
				                                  {
					                                  if (!this.InGame())
					                                  {
						                                  return;
					                                  }

					                                  // Money drops by the new hand's stake.
					                                  Money -= _Args.Hands[1].Amount;
				}
				                                  , null);

				m_Table.DealerAnimator.SplitCards(this, _Args.HandID, _Args.Hands[0].Number, _Args.Hands[1].Number, cards,
				                                  delegate()
				                                  {
					                                  if (!this.InGame())
					                                  {
						                                  return;
					                                  }

					                                  CheckPayout(_Args.Hands[0], false, null);

					                                  m_Table.DealerAnimator.SetPoints(this, _Args.Hands[0].Number, _Args.Hands[0].HandState, false, -1f,true, false, true);
				                                  }, 
				                                  delegate()
				                                  {
				                                      if (!this.InGame())
				                                      {
				                                          return;
				                                      }

					CheckPayout(_Args.Hands[1], false, null);
					
					SetPlayerState(BlackjackPlayerAction.None);
					m_Table.DealerAnimator.SetPoints(this, _Args.Hands[1].Number, _Args.Hands[1].HandState, false, -1f,true, false, true);

				});

				// The second hand is idled while the first is played.
				m_Table.DealerAnimator.IdleHand(new BlackjackDealerAnimator.HandDescriptor(PlaceIndex, _Args.Hands[1].Number, BlackjackHandInfo.GetIds(_Args.Hands)));

				m_Table.DealerAnimator.Delay(1f, false, null);
			});

		OnCardActionEnd();
	}
	
	void EventSink_PlayerHit(BlackjackPlayerHitEventArgs _Args)
	{		
		if (_Args.TableID != Table.Session.Table.ID || _Args.PlaceID != m_Info.Place)
		{
			return;
		}

		OnCardActionBegin();

		m_Table.DealerAnimator.DealerWait(
			delegate()
			{
		
				if (!this.InGame())
				{
					return;
				}
		
		
				SetPlayerState(BlackjackPlayerAction.Hit);
		
				m_Table.DealerAnimator.Deal(this, _Args.Hand.Number, _Args.Card,
				                            delegate()
				                            {
					                            if (!this.InGame())
					                            {
						                            return;
					                            }

					                            // Points are updated and settled hands are paid out
					                            // after the card lands.
					                            m_Table.DealerAnimator.SetPoints(this, _Args.Hand.Number, _Args.Hand.HandState, false, -1,true, false, false);

					                            CheckPayout(_Args.Hand, false, null);
					
					                            SetPlayerState(BlackjackPlayerAction.None);
				                            }, false);


				// Extra pause only when the hand is unsettled and has no further actions.
				if (_Args.Hand.Payout < 0 && _Args.Hand.Actions == BlackjackPlayerAction.None)
				{
					m_Table.DealerAnimator.Delay(1f, false, null);
				}

				// Waiting, not the real flags, is stored while the hand can still act, so the next
				// Decision event treats it as a new hand and starts no timer.
				SetActions(m_DealID, m_HandID, _Args.Hand.Actions == BlackjackPlayerAction.None ? BlackjackPlayerAction.None : BlackjackPlayerAction.Waiting);
			});

		OnCardActionEnd();
	}
	
	void EventSink_PlayerStand(BlackjackPlayerStandEventArgs _Args)
	{
		if (_Args.TableID != Table.Session.Table.ID || _Args.PlaceID != m_Info.Place)
		{
			return;
		}

		m_Table.DealerAnimator.DealerWait(
			delegate()
			{
				if (!this.InGame())
				{
					return;
				}

				SetPlayerState(BlackjackPlayerAction.Stand);
				SetActions(m_DealID, m_HandID, BlackjackPlayerAction.None);

		m_Table.DealerAnimator.SetPoints(this, _Args.Hand.Number, _Args.Hand.HandState, true, -1f, false, false, false);

			});
	}

	void EventSink_PlayerDecision(BlackjackPlayerDecisionEventArgs _Args)
	{
		if (_Args.TableID != Table.Session.Table.ID || _Args.PlaceID != m_Info.Place)
		{
			return;
		}

		m_Table.DealerAnimator.DealerWait(
			delegate()
			{
				if (!this.InGame())
				{
					return;
				}

				m_Info.DAmount = _Args.DAmount;

				// Waiting here means the previous event came from a hit on a hand that could still
				// act.
				bool newHand = (m_Actions == BlackjackPlayerAction.Waiting);

				if (newHand)
				{
					SetActions(_Args.DealID, _Args.Hand.Number, _Args.Hand.Actions, 0, 0);
				}
				else
				{
					// The event's Countdown is passed both as the timeout length and as the time
					// remaining.
					SetActions(_Args.DealID, _Args.Hand.Number, _Args.Hand.Actions, _Args.Countdown, _Args.Countdown);
				}

				TryShowHand(!newHand, false);

			});
	}

	#endregion

	#region Virtual

	protected virtual void PlayWinSound()
	{
		
	}

	protected virtual void OnCardActionBegin()
	{
		
	}
	
	protected virtual void OnCardActionEnd()
	{
		
	}

	/// <summary>
	/// Scores are shown for the dealer's hand and the current hand of this player.
	/// </summary>
	protected virtual List<BlackjackDealerAnimator.HandDescriptor> GetVisibleStatusHandList()
	{

		return  new List<BlackjackDealerAnimator.HandDescriptor>(){m_Table.DealerAnimator.DealerHandDesc(),  new BlackjackDealerAnimator.HandDescriptor(PlaceIndex, m_HandID, BlackjackHandInfo.GetIds(BjInfo.Hands))};
	}

	protected virtual void DisableHandAction()
	{
		m_Actions = BlackjackPlayerAction.None;
		Countdown = 0;

		// Cancels a pending auto-reset so it cannot clear actions set later.
		CancelInvoke("InvokeResetAction");

		GUIPlayerView plv = m_Table.GUIPlayersAnim.GetPlayerView(PlaceIndex);
		if (plv.IsNotNULL())
		{
			plv.StopTimeout();
		}
	}

	protected virtual void EnableHandAction(BlackjackPlayerAction _Action, float _Timeout, float _Countdown)
	{
		SetConfirm(false);

		
		// Do some things if player has bet and placed it on table
		if ((_Action & BlackjackPlayerAction.Bet) != 0)
		{
			// Bet allowed: the place is reset for new chips; otherwise only the stack value label
			// is removed.
			m_Table.DealerAnimator.ResetPlace(this);
		}
		else
		{
			m_Table.Miscellaneous.RemoveStackValue(this, false);
		}

		// Start timeout animation
		if (_Countdown > 0 && _Timeout > 0)
		{
			CancelInvoke("InvokeResetAction");
			GUIPlayerView plv = m_Table.GUIPlayersAnim.GetPlayerView(PlaceIndex);
			if (plv.IsNotNULL())
			{
				plv.StartTimeout(_Countdown, _Timeout);
			}
			Countdown = _Countdown;

			// Cancel actions if timeout
			if (_Countdown > 0)
			{
				// After _Countdown seconds InvokeResetAction clears the actions, unless
				// DisableHandAction or a new timer cancels it first.
				Invoke("InvokeResetAction", _Countdown);
			}
		}

		CheckProgressAvailability();
	}

	protected virtual void InvokeResetAction()
	{
		// Clears the actions only if the player is still in game when the delay ends.
		if (this.InGame())
		{
			SetActions(m_DealID, m_HandID, BlackjackPlayerAction.None);
		}
	}
	#endregion

	#region Utils

	protected BlackjackHandInfo GetCurrHand()
	{
		return GetHand(m_HandID);
	}

	/// <summary>
	/// Debounce: each call cancels the pending show and schedules a new one
	/// SHOW_STACK_VALUE_BREAK_TIME seconds later; skipped when there is no current hand.
	/// </summary>
	protected void UpdateStackValue()
	{		
		if (this == null)
		{
			return;
		}

		if (GetCurrHand() == null)
		{
			return;
		}
		
		CancelInvoke("ShowStackValueInvoke");
		Invoke("ShowStackValueInvoke", SHOW_STACK_VALUE_BREAK_TIME);
	}

	protected void ShowStackValueInvoke()
	{
		if (this == null)
		{
			return;
		}
		
		// Shown only during the betting round and only when the total bet is non-zero, compared as
		// a float with Mathf.Approximately.
		if ((Table.Session.Table as BlackjackTableInfo).Round != BlackjackTableInfo.RoundType.Bets)
		{
			return;
		}

		if (Mathf.Approximately(0, (float)GetTotalBetForAllHands()))
		{
			return;
		}
		
		if (GetCurrHand() != null)
		{
			m_Table.DealerAnimator.Stack(this, GetCurrHand().Amount, null, null, false, GetCurrHand().Number);
		}
	}

	protected bool HasAction(BlackjackPlayerAction _Action)
	{
		return (m_Actions & _Action) != 0;		
	}

	/// <summary>
	/// Returns the hand Numbers in array order, or null for a null array.
	/// </summary>
	private Int32[] GetHandInts(BlackjackHandInfo[] _Hands)
	{
		if (_Hands == null)
		{
			return null;
		}

		List<Int32> hands = new List<int>();
		
		foreach (BlackjackHandInfo hand in _Hands)
		{
			hands.Add(hand.Number);
		}
		
		return hands.ToArray();
	}

	#endregion
}
