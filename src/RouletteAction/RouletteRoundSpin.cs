/*
 * Runs one roulette round as a timeline of states in a StatesPool, driven by wall-clock seconds
 * counted from Start. A normal round chains a spin, a result, and a payout over fake chips rebuilt
 * from the server's bets. The payout state reports its end through SetPayoutTime, which appends a
 * pause, an optional game-over and the next betting phase. With the spin skipped, the round starts
 * directly at betting. In multiplayer, betting ends before the round timeout and a loop state
 * follows; single sessions bet with no end.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;


namespace RouletteAction
{
    public class RouletteRoundSpin : Round, IControl
    {
        /// <summary>
        /// Holds the round's states. Each state is added with its own start and stop time and is
        /// driven by the time passed to Start and Update.
        /// </summary>
        private readonly StatesPool m_States = new StatesPool();
        private readonly CellType m_Cell;
        private readonly float m_Timeout;
        /// <summary>
        /// Seconds since the round started; it begins at 0 and advances from DateTime.Now ticks in
        /// Update.
        /// </summary>
        private float m_CurrTime;
        private readonly int m_Magic;
        private readonly float m_Min;
        private readonly float m_Max;
        private readonly BallType m_Ball;
        private readonly int m_BallDirection;
        private readonly PlayerInfo[] m_Players;
        /// <summary>
        /// Bets merged per player and per cell by ParseBets; never null after construction.
        /// </summary>
        private RouletteBetInfo[] m_Bets;
        private readonly Roulette m_Roulette;
        /// <summary>
        /// DateTime ticks at the last Update, used to measure the time elapsed since then.
        /// </summary>
        private long m_CurrTick;
        private readonly bool m_SkipSpin;
        private readonly bool m_FirstSpin;
        private float m_PayoutStopTime;


        public RouletteRoundSpin(Roulette _Roulette, bool _SkipSpin, CellType _Cell, float _Timeout, int _Magic,
                                 float _Min, float _Max, BallType _Ball, int _BallDirection,
                                 PlayerInfo[] _Players, PlayerBetInfo[] _Bets, bool _FirstSpin)
            : base(0)
        {
            m_Cell = _Cell;
            m_Timeout = _Timeout;
            m_Players = _Players;
            m_Roulette = _Roulette;
            m_Magic = _Magic;
            m_Ball = _Ball;
            m_Min = _Min;
            m_Max = _Max;
            m_BallDirection = _BallDirection;
            m_FirstSpin = _FirstSpin;

            // ParseBets reads m_Roulette, so it runs after that field is set.
            ParseBets(_Bets);
            
            m_SkipSpin = _SkipSpin;
        }

        public bool IsBetsState
        {
	        get { return m_States.Current is BetsState; }
        }
        
        public bool IsLoopState
        {
	        get { return m_States.Current is LoopState; }
        }

        /// <summary>
        /// True only while the current state is a LoopState whose CheckDuration is set.
        /// </summary>
        public bool WaitForNextSpin
        {
	        get
	        {
		        LoopState state = m_States.Current as LoopState;
		        return state != null && state.CheckDuration;
	        }
        }

        /// <summary>
        /// Single sessions never time out; otherwise the round stays valid until m_CurrTime passes
        /// m_Timeout.
        /// </summary>
        public bool IsValid
        {
	        get { return m_Roulette.Session.IsSingle || m_CurrTime <= m_Timeout; }
        }
        
        public bool IsBetsEnded
        {
	        get { return m_States.Current is BetsState; }
        }

        public override void Start()
        {
			// Starts the wall clock. m_CurrTime below always comes out as 0, so every state time
			// is relative to this moment.
			m_CurrTick = DateTime.Now.Ticks;
            
            float newStartTime = m_Timeout;
            m_CurrTime         = newStartTime - m_Timeout;
            float currTime     = m_CurrTime;


            // Every cell is cleared. The visible stack place is reset when a manual player exists,
            // then general stacks are shown and chips reordered before any state is built.
            foreach (Cell cell in m_Roulette.CellObjectsList)
            {
                cell.Clear();
            }
            
            if(m_Roulette.ManualPlayer != null)
            {
                m_Roulette.VisibleChipStackPlace.Reset();
            }

            foreach (Cell cell in m_Roulette.CellObjectsList)
            {
                cell.FadeGeneralStack(1f, true);
            }
            
            m_Roulette.ChipAnimator.ReorderActiveCellChipsByOwner(m_Roulette.VisibleChipStackPlace.Place, true);
            
            if (m_Roulette.IsTournament)
            {
                m_Roulette.History.DisableRoulettist();
            }

            if (!m_SkipSpin)
            {
                // A random pause of 1.25 to 1.75 seconds is added. With a fall duration of 4 and a
                // buffer of 1.5, the spin state runs from 0 to 5.5 with its fifth argument at 1.5,
                // the result state runs from 5.5 to 8.5, and the payout starts at 8.5.
                float bufferTime = 1.25f + UnityEngine.Random.Range(0f, 0.5f);
                m_States.Add(
                    new SpinState(
                        m_Roulette, 
                        currTime, 
                        currTime + m_Roulette.CurrentTrackDesc.Track.FallDuration + bufferTime, 
                        m_Cell, 
                        currTime + bufferTime));
                currTime += m_Roulette.CurrentTrackDesc.Track.FallDuration + bufferTime;

                m_States.Add(new ResultState(m_Roulette, currTime, currTime + 3f));
                currTime += 3f;

                // Fake chips are built before the payout state so that it receives them. A chip
                // with a positive Payout wins its CountWin amount for the current result plus its
                // cost, and each winning chip is remembered by its owner as a bet to repeat.
                List<Chip> fakeChips = MakeFakeChipsFromBets();

                foreach (Chip chip in fakeChips)
                {
					if(chip.Owner != null && !chip.Owner.Leave)
					{
						long payout = (chip.Payout > 0) ? ((int)((chip.Cell as Cell).CountWin (chip.Cost, m_Roulette.Result)) + chip.Cost) : 0;
						if (payout > 0) 
						{
							(chip.Owner as PlayerRoulette).RememberRepeatedChips (new BetInfo2[] {
								new BetInfo2 (chip.Cost, chip.Cell as Cell) 
							});
						}
					}                    
                }
                
                // PayoutState decides its own end time and passes it to SetPayoutTime, which
                // appends the states that follow.
                m_States.Add(
                    new PayoutState(
                        m_Roulette, 
                        currTime, 
                        m_Players, 
                        m_Bets, 
                        SetPayoutTime, 
                        fakeChips)
                );

                if (!m_Roulette.Session.IsSingle)
                {
                    m_Roulette.GUICamera.SwitchToView(ViewModeRoulette.SPIN);
                }
            }
            else
            {
                if (!m_Roulette.Session.IsSingle)
                {
                    // Betting ends ConfirmTimeout seconds before the round timeout. With a timeout
                    // of 30 and a confirm time of 5, bets run until 25 and a loop state runs from
                    // 25 with no end.
                    float duration = (m_Roulette.Session.Table as RouletteTableInfo).ConfirmTimeout;
                    m_States.Add(
                        new BetsState(m_Roulette, m_Players, currTime, m_Timeout - duration, 
                                      m_FirstSpin, m_Ball, m_BallDirection, m_Magic, m_Min, m_Max));
                    m_States.Add(new LoopState(m_Roulette, m_Timeout - duration, float.PositiveInfinity, true, false));
                }
                else
                {
                    m_States.Add(
                        new BetsState(m_Roulette, m_Players, currTime, float.PositiveInfinity, 
                                      m_FirstSpin, m_Ball, m_BallDirection, m_Magic, m_Min, m_Max));
                }
                
                // Benefits are checked only in this branch, for every player against all parsed
                // bets.
                foreach(PlayerInfo info in m_Players)
                {
                    m_Roulette.CheckBenefits(info, m_Bets);
                }
            }

            // States are started and immediately updated at time 0, so the first state acts in
            // this same frame.
            m_States.Start(m_CurrTime);
            m_States.Update(m_CurrTime);
        }

        public override void Update()
        {
			// Uses DateTime.Now, so elapsed time is real time and does not follow Unity's time
			// scale.
			TimeSpan dt = new TimeSpan(DateTime.Now.Ticks - m_CurrTick);
			m_CurrTick         = DateTime.Now.Ticks;
			m_CurrTime        += (float)dt.TotalSeconds;
			m_States.Update(m_CurrTime);
        }

        protected override void StopInternal()
        {
            // When the roulette is not closing, states are first brought up to the current time,
            // and in multiplayer time jumps at least to the end of betting; then only the current
            // state is stopped. While closing, every state is stopped.
            if (!m_Roulette.Closing)
            {
                if (m_Roulette.Session.IsSingle)
                {
                    m_States.Update(m_CurrTime);
                }
                else
                {
                    m_States.Update(Mathf.Max(m_CurrTime, m_Timeout - (m_Roulette.Session.Table as RouletteTableInfo).ConfirmTimeout));
                }

                m_States.StopCurrent();
            }
            else
            {
                m_States.StopAll();
            }
        }
        
        /// <summary>
        /// Callback from PayoutState with its end time. It appends a 1-second pause, a 3-second
        /// game-over state when the game is over, and the betting phase, built as in Start's skip
        /// branch. A payout ending at 12 gives a pause from 12 to 13, a game-over from 13 to 16,
        /// and betting from 16.
        /// </summary>
        private void SetPayoutTime(float _PayoutStopTime)
        {
            if (m_SkipSpin)
            {
                return;
            }
            
            m_PayoutStopTime = _PayoutStopTime;
            
            float timeout = m_Timeout;
            float time    = m_PayoutStopTime;

			m_States.Add (new PauseState (time, time + 1f));
			time++;
            
            if (m_Roulette.GameOver)
            {
                m_States.Add(new GameOverState(m_Roulette, time, time + 3f));
				time += 3f;
            }
            
            if (!m_Roulette.Session.IsSingle)
            {
                float duration = (m_Roulette.Session.Table as RouletteTableInfo).ConfirmTimeout;
                m_States.Add(
                    new BetsState(m_Roulette, m_Players, time, timeout - duration, 
                                  m_FirstSpin, m_Ball, m_BallDirection, m_Magic, m_Min, m_Max));
                m_States.Add(new LoopState(m_Roulette, timeout - duration, float.PositiveInfinity, true, false));
            }
            else
            {
                m_States.Add(
                    new BetsState(m_Roulette, m_Players, time, float.PositiveInfinity, 
                                 m_FirstSpin, m_Ball, m_BallDirection, m_Magic, m_Min, m_Max));
            }
        }
        
        /// <summary>
        /// Keeps only RouletteBetInfo entries and groups them by PlayerID. A player's bets that
        /// resolve to the same cell are merged by adding Amount and Payout into the first bet
        /// object, which is changed in place, so bets of 10 and 5 on one cell become one bet of 15.
        /// Output order follows Hashtable enumeration.
        /// </summary>
        private void ParseBets(PlayerBetInfo[] _Bets)
        {
            if(_Bets == null)
            {
                m_Bets = new RouletteBetInfo[0];
                return;
            }
            
            List<RouletteBetInfo> bets = new List<RouletteBetInfo>();
            
            System.Collections.Hashtable playerBets = new System.Collections.Hashtable();
            foreach (PlayerBetInfo betInfo in _Bets)
            {
                if(betInfo is RouletteBetInfo)
                {
                    if(!playerBets.Contains(betInfo.PlayerID))
                    {
                        playerBets[betInfo.PlayerID] = new List<RouletteBetInfo>();
                    }
                    List<RouletteBetInfo> playerBetsList = playerBets[betInfo.PlayerID] as List<RouletteBetInfo>;
                    if(playerBetsList != null)
                    {
                        playerBetsList.Add(betInfo as RouletteBetInfo);
                    }
                }
            }
            
            // Group bets by cells
            foreach (System.Collections.DictionaryEntry playerBetsItem in playerBets)
            {
                if(playerBetsItem.Value == null || !(playerBetsItem.Value is List<RouletteBetInfo>))
                {
                    continue;
                }
                
                System.Collections.Hashtable groupCalls = new System.Collections.Hashtable();
                foreach (var betInfo in playerBetsItem.Value as List<RouletteBetInfo>)
                {
                    Cell c = m_Roulette.FindCellByTypes(betInfo.Cells);
                    if(!groupCalls.Contains(c))
                    {
                        groupCalls[c] = betInfo;
                    }
                    else
                    {
                        RouletteBetInfo rbi = groupCalls[c] as RouletteBetInfo;
                        if (rbi == null)
                        {
                            continue;
                        }
                        rbi.Amount += betInfo.Amount;
                        rbi.Payout += betInfo.Payout;
                    }
                }
                
                foreach (System.Collections.DictionaryEntry entry in groupCalls)
                {
                    bets.Add(entry.Value as RouletteBetInfo);
                }
            }
            
            m_Bets = bets.ToArray();
        }

        /// <summary>
        /// Account bets are built with stack clamping and opponents' bets without it; the combined
        /// list holds the account chips first.
        /// </summary>
        private List<Chip> MakeFakeChipsFromBets()
        {
            if(m_Bets == null)
            {
                return null;
            }

            List<RouletteBetInfo> accountBets = new List<RouletteBetInfo>();
            List<RouletteBetInfo> opponentsBets = new List<RouletteBetInfo>();
			
            foreach (RouletteBetInfo betInfo in m_Bets)
            {
                if (betInfo.PlayerID == Account.instance.ID)
                {
                    accountBets.Add(betInfo);
                }
                else
                {
                    opponentsBets.Add(betInfo);
                }
            }
            
            List<Chip> result = new List<Chip>();
            result.AddRange(MakeFakeChipsFromBets(accountBets, true));
            result.AddRange(MakeFakeChipsFromBets(opponentsBets, false));
            
            return result;
        }
        
        private List<Chip> MakeFakeChipsFromBets(List<RouletteBetInfo> _Bets, bool _Clamp)
        {
            if(_Bets == null)
            {
                return null;
            }
            
            List<Chip> chips = new List<Chip>();
            System.Collections.Hashtable chipIndexMap = new System.Collections.Hashtable();
            
            foreach (RouletteBetInfo betInfo in _Bets)
            {
                if(betInfo == null)
                {
                    continue;
                }
                
                BetInfo2[] previousBet;
                
                PlayerRoulette p = m_Roulette.GetPlayerByID(betInfo.PlayerID) as PlayerRoulette;

				if (p == null || p.Leave) {
					continue;
				}

                // TotalLastBet yields the player's previous bets on these cells; without them, no
                // chips are made for this bet.
                double totalPrevBet = p.TotalLastBet(betInfo.Cells, out previousBet);

                if (previousBet != null)
                {
                    // If the previous total differs from the server amount, or is zero, one stack
                    // for the full amount goes on the first previous bet's cell.
                    if (totalPrevBet != betInfo.Amount || totalPrevBet == 0f)
                    {
                        MakeChips(previousBet[0].Cell, betInfo.Amount, betInfo.Payout, betInfo.PlayerID, chipIndexMap, chips);
                    }
                    else
                    {
                        // With clamping, previous bets are grouped by cell hash. Amounts matching
                        // a chip cost become chip types, and other amounts add up into rest. The
                        // list is clamped with 1 and -1 as arguments, and each chip gets a payout
                        // share: Payout 70, Amount 20 and a chip cost of 10 give 70 / (20 / 10) =
                        // 35. Rest goes on one stack with Payout * rest / Amount.
                        if (_Clamp)
                        {
                            Dictionary<int, List<BetInfo2>> groups = new Dictionary<int, List<BetInfo2>>();
                            foreach (BetInfo2 item in previousBet)
                            {
                                if (!groups.ContainsKey(item.Cell.GetHashCode()))
                                {
                                    groups[item.Cell.GetHashCode()] = new List<BetInfo2>();
                                }
                                
                                groups[item.Cell.GetHashCode()].Add(item);
                            }
                            
                            foreach (var itemGroup in groups.Values)
                            {
                                Cell cell = itemGroup.Count > 0 ? itemGroup[0].Cell : null;
                                if (cell == null)
                                {
                                    continue;
                                }

                                List<ChipType> list = new List<ChipType>();
                                double rest = 0;
                                foreach (var item in itemGroup)
                                {
                                    ChipType type = m_Roulette.GetChipTypeByCost((long)item.Amount);
                                    if (type != ChipType.Unknown)
                                    {
                                        list.Add(type);
                                    }
                                    else
                                    {
                                        rest += item.Amount;
                                    }
                                    list = m_Roulette.ChipAnimator.ClampChipsStack(list, 1, -1);
                                }

                                foreach (ChipType item in list)
                                {
                                    double payout = betInfo.Payout / (betInfo.Amount / m_Roulette.GetChipCostByType(item));
                                    MakeChips(cell, m_Roulette.GetChipCostByType(item), payout, betInfo.PlayerID, chipIndexMap, chips);
                                }

                                if (rest > 0)
                                {
                                    MakeChips(cell, rest, betInfo.Payout * rest / betInfo.Amount, betInfo.PlayerID, chipIndexMap, chips);
                                }
                            }
                        }
                        else
                        {
                            // Without clamping, each previous bet becomes its own stack, with a
                            // payout in proportion to its amount.
                            foreach (BetInfo2 item in previousBet)
                            {
                                double payout = betInfo.Payout / (betInfo.Amount / item.Amount);
                                MakeChips(item.Cell, item.Amount, payout, betInfo.PlayerID, chipIndexMap, chips);
                            }
                        }
                    }
                }
            }
            
            // After all chips exist, stacks are reordered, general stacks shown, and every cell
            // invalidated.
            m_Roulette.ChipAnimator.ReorderActiveCellChipsByOwner(m_Roulette.VisibleChipStackPlace.Place, true);
            foreach (Cell cell in m_Roulette.CellObjectsList)
            {
                cell.FadeGeneralStack(1f, true);
                cell.Invalidate();
            }
            
            return chips;
        }
        
        /// <summary>
        /// Splits _Money into chip types and places them on _Cell at the player's place, with the
        /// payout truncated to int on each chip. _ChipIndexMap counts chips per cell across calls,
        /// so a stack keeps rising when a cell receives several bets.
        /// </summary>
        private void MakeChips(Cell _Cell, double _Money, double _Payout, ulong _PlayerID, 
                                   System.Collections.Hashtable _ChipIndexMap, List<Chip> _Chips)
        {
            if (!_ChipIndexMap.Contains(_Cell.GetHashCode()))
            {
                _ChipIndexMap[_Cell.GetHashCode()] = 0;
            }
            
            List<ChipType> chipsToCreate = ChipMath.ChangeChips(m_Roulette, (long)_Money, true);

            long remainder = (long)_Money;
            // Counts every entry of chipsToCreate, including skipped Unknown ones.
            int chipIndex = -1;

            foreach (ChipType t in chipsToCreate)
            {
                chipIndex++;
                if (t == ChipType.Unknown)
                {
                    Print.LogError("Unknown chipType for change, _Money: " + _Money);
                    continue;
                }

                PlayerRoulette player = m_Roulette.GetPlayerByID(_PlayerID) as PlayerRoulette;
                Chip chip = m_Roulette.ChipStore.CreateChip(player, t, false);

                chip.Cell = _Cell;

                remainder -= chip.Cost;
                // The last chip absorbs any rounding remainder, so the costs add up to _Money.
                // The position in the list is counted, so repeated types are handled too.
                if (chipIndex == chipsToCreate.Count-1 && remainder != 0)
                {
                    chip.Cost += remainder;
                }

				chip.Payout = (int)_Payout;

                chip.transform.parent = m_Roulette.transform;

                // Chips are stacked 0.04 apart from a base of 0.01 above the cell, with up to
                // 0.005 of random sideways jitter; the chip at index 2 on a cell sits at height
                // 0.09.
                chip.transform.position = chip.Cell.transform.position
                    + new Vector3(UnityEngine.Random.Range(-0.005f, 0.005f), 
                                  0.01f + (int)_ChipIndexMap[_Cell.GetHashCode()] * 0.04f,
                                  UnityEngine.Random.Range(-0.005f, 0.005f));

                _Chips.Add(chip);

                chip.LabelDisabled = true;

                _Cell.AddChip(player.PlaceIndex, chip);

                _ChipIndexMap[_Cell.GetHashCode()] = (int)_ChipIndexMap[_Cell.GetHashCode()] + 1;
            }
        }
        
        /// <summary>
        /// A touch whose ray from the GUI camera hits a cell or a LayerAnonce object calls
        /// TableManager.Instance.Play with this session's table.
        /// </summary>
        private void CheckTouchEventToSitDown(UIEvent _Event)
        {
            // The event position is in UI-camera world space, so it is converted to a screen point
            // before the GUI camera casts its ray.
            Vector2 p = UICamera.Camera.WorldToScreenPoint(_Event.Position);
            CollisionManager.HitInfo hit = CollisionManager.Raycast(
                m_Roulette.GUICamera.Camera.ScreenPointToRay(p),
                Layers.GetFlags(m_Roulette.LayerCell, m_Roulette.LayerButton, m_Roulette.LayerAnonce),
                Layers.GetFlags(m_Roulette.ObjectsLayer));

            if (hit != null)
            {
                if (hit.Layer == m_Roulette.LayerCell || hit.Layer == m_Roulette.LayerAnonce)
                {
                    TableManager.Instance.Play(m_Roulette.Session.Table);
                }
            }
        }

        #region IControl implementation
        /// <summary>
        /// Input is forwarded only while betting. When no player implements IControl, the touch is
        /// checked with CheckTouchEventToSitDown instead.
        /// </summary>
        public void Select(UIEvent _Event)
        {
            if (IsBetsState)
            {
                bool processed = false;
                foreach (PlayerRoulette player in m_Roulette.Players)
                {
                    if (player is IControl)
                    {
                        (player as IControl).Select(_Event);
                        processed = true;
                    }
                }

                if (!processed)
                {
                    CheckTouchEventToSitDown(_Event);
                }
            }
        }

		public void Swipe (Vector2 _StartPoint, Vector2 _EndPoint)
		{
			if (IsBetsState)
			{
				foreach (PlayerRoulette player in m_Roulette.Players)
				{
					if (player is IControl)
					{
						(player as IControl).Swipe (_StartPoint, _EndPoint);
					}
				}
			}
		}

        public void Drag(UIEvent _Event)
        {
            if (IsBetsState)
            {
                foreach (PlayerRoulette player in m_Roulette.Players)
                {
                    if (player is IControl)
                    {
                        (player as IControl).Drag(_Event);
                    }
                }
            }
        }

        public void Process()
        {
            if (IsBetsState)
            {
                foreach (PlayerRoulette player in m_Roulette.Players)
                {
                    if (player is IControl)
                    {
                        (player as IControl).Process();
                    }
                }
            }
        }

		public void SelectChip(ChipType _Type, bool _RepeatSelection = true)
        {
            if (IsBetsState)
			{
				foreach (PlayerRoulette player in m_Roulette.Players)
				{
					if (player is IControl)
					{
						(player as IControl).SelectChip(_Type, _RepeatSelection);
					}
				}
			}
        }

        public void ClearAllBets()
        {
            if (IsBetsState)
			{
				foreach (PlayerRoulette player in m_Roulette.Players)
				{
					if (player is IControl)
					{
						(player as IControl).ClearAllBets();
					}
				}
			}
        }

        public void ClearLastBet()
        {
            if (IsBetsState)
			{
				foreach (PlayerRoulette player in m_Roulette.Players)
				{
					if (player is IControl)
					{
						(player as IControl).ClearLastBet();
					}
				}
			}
        }

        public void RepeatAllBets()
        {
            if (IsBetsState)
			{
				foreach (PlayerRoulette player in m_Roulette.Players)
				{
					if (player is IControl)
					{
						(player as IControl).RepeatAllBets();
					}
				}
			}
        }

        public void RepeatCells(List<CellType> _Cells)
        {
            if (IsBetsState)
			{
				foreach (PlayerRoulette player in m_Roulette.Players)
				{
					if (player is IControl)
					{
						(player as IControl).RepeatCells(_Cells);
					}
				}
			}
        }

        /// <summary>
        /// The only forwarded command that is not limited to the betting state.
        /// </summary>
        public void EnlargeTable()
        {
            foreach (PlayerRoulette player in m_Roulette.Players)
            {
                if (player is IControl)
                {
                    (player as IControl).EnlargeTable();
                }
            }
        }

        /// <summary>
        /// Spin requests go to each player that implements IControl, and only during betting.
        /// </summary>
        public void DoSpin()
        {
            if (IsBetsState)
			{
				foreach (PlayerRoulette player in m_Roulette.Players)
				{
					if (player is IControl)
					{
						(player as IControl).DoSpin();
					}
				}
			}
        }
        #endregion
    }
}
