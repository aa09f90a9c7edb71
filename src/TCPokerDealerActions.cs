/*
 * Three dealer chip actions for the three-card table. The payout action compares each cell's win
 * with the player's own stake on that cell (taken as zero for a bonus cell). A positive difference
 * becomes a pay-chips action for that difference, and a negative one adds the cell to a single
 * store-chips action that collects the lost chips. The payout action queues these into Pool, store
 * action first, and then pops itself, so it animates nothing itself. The pay and store actions
 * override hooks of generic dealer base actions to call TCPokerDealer with the cell's bet type and
 * place. The store action moves the dealer's hand to each stack along an arcing spline and back
 * before reporting the chips taken.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;
using ChipsSystem;

/// <summary>
/// Pays one cell's winnings and keeps every cell of the seat, so that an ANT payout can look at the
/// PLAY cell.
/// </summary>
public class TCPokerDealerPayChipsAction : DealerPayChipsAction<TCPokerDealer>
{
	private TCPokerCell[] m_AllCells;

    public TCPokerDealerPayChipsAction(long _Amount, TCPokerDealer _Dealer, DealerChipTrayCollection2 _DealerTrays, PlayerAvatar _PlayerAvatar, TCPokerCell _Cell, TCPokerCell[] _AllCells, Action<PlayerAvatar, ChipStack> _OnStackPlaced = null) : base(_Amount, _Dealer, _DealerTrays, _PlayerAvatar, _Cell, _OnStackPlaced)
	{
		m_AllCells = _AllCells;
    }

    /// <summary>
    /// The cast assumes a TCPokerCell; any other cell type ends in a NullReferenceException on the
    /// next line.
    /// </summary>
    protected override int DealerTakeChipsFromTray(TCPokerDealer _Dealer, PlayerAvatar _Player, ChipsSystem.Cell _Cell, ChipType _ChipType, int _ChipsCount, DealerChipTrayCollection2 _DealerTrays, Action<bool> _OnTakeChips, Action<bool> _OnStageChips)
    {
        int count;
        TCPokerCell cell = _Cell as TCPokerCell;
        // The dealer reports through count how many chips he actually took, and that count goes
        // back to the base action instead of _ChipsCount.
        _Dealer.TakeChipsFromTray(cell.Type == TCPokerBetType.PLAY, cell.Place, _ChipType, _ChipsCount, _DealerTrays, _OnTakeChips, _OnStageChips, out count);
        return count;
    }

    protected override void DealerPayPlayerChips(TCPokerDealer _Dealer, PlayerAvatar _Player, ChipsSystem.Cell _Cell, Action<bool> _OnStageChips)
    {
        TCPokerCell cell = _Cell as TCPokerCell;

        // Stays false for any cell other than ANT, and also when the seat has no cells or no PLAY
        // cell.
        bool hasPlayBets = false;
        if (cell.Type == TCPokerBetType.ANT && m_AllCells != null && m_AllCells.Length > 0) {
            // Only the first PLAY cell is checked, and it counts as having bets once it holds at
            // least one won stack.
            TCPokerCell c = m_AllCells.FirstOrDefault(o => o.Type == TCPokerBetType.PLAY);
            if (c != null) {
                hasPlayBets = c.WonChipStacksCount > 0;
            }
        }

        _Dealer.PayPlayerChips(new TCPokerDealer.WinStackModifierDescriptor(cell, cell.WonChipStacksCount, hasPlayBets) , _OnStageChips);
    }

    protected override int GetMaxStacksCount(ChipsSystem.Cell _Cell)
    {
        TCPokerCell cell = _Cell as TCPokerCell;
        // An ANT cell takes at most one won stack; any other cell takes the room it has left, e.g.
        // WonStacksMaxCount 3 with 1 stack already placed gives 2.
        return (cell.Type == TCPokerBetType.ANT) ? 1 : (cell.WonStacksMaxCount - cell.WonChipStacksCount);
    }
}

/// <summary>
/// Settles one seat by choosing, cell by cell, whether the dealer pays or collects.
/// </summary>
public class TCPokerDealerPayoutAction : GameActions.GameAction
{
	ChipsSystem.PlayerAvatar m_Player;
    PayoutInfo[] m_PayoutInfo;
	TCPokerCell[] m_AllCells;
	TCPokerDealer m_Dealer;
	DealerChipTrayCollection2 m_DealerTrays;
    Action<PlayerAvatar, TCPokerCell, ChipsSystem.ChipStack> m_OnWonStack;
    private Action<ChipsCountInfo, Vector3> m_OnChipsInHandSound;
    private Action<ChipsCountInfo, Vector3> m_OnPickupChipsSound;

    public TCPokerDealerPayoutAction(
        ChipsSystem.PlayerAvatar _Player, 
        PayoutInfo[] _PayoutInfo, 
        TCPokerCell[] _AllCells, 
        TCPokerDealer _Dealer, 
        DealerChipTrayCollection2 _DealerTrays, 
        Action<ChipsSystem.PlayerAvatar, TCPokerCell, ChipsSystem.ChipStack> _OnWonStack = null,
        Action<ChipsCountInfo, Vector3> _OnChipsInHandSound = null,
        Action<ChipsCountInfo, Vector3> _OnPickupChipsSound = null)
    {
		m_Player = _Player;
		m_PayoutInfo = _PayoutInfo;
		m_AllCells = _AllCells;
		m_Dealer = _Dealer;
		m_DealerTrays = _DealerTrays;
		m_OnWonStack = _OnWonStack;
		m_OnChipsInHandSound = _OnChipsInHandSound;
		m_OnPickupChipsSound = _OnPickupChipsSound;
	}

 	[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 1)]
	public struct PayoutInfo
    {
		/// <summary>
		/// The fixed amount is wrapped in a lambda so that both constructors leave GetAmount as a
		/// Func.
		/// </summary>
		public PayoutInfo (TCPokerCell _Cell, long _Amount, bool _Bonus = false) : this()
		{
			this.Cell = _Cell;
			GetAmount = () => _Amount;	
			Bonus = _Bonus;
		}
		/// <summary>
		/// The amount is read only when Start runs, not when the action is built.
		/// </summary>
		public PayoutInfo (TCPokerCell _Cell, Func<long> _GetAmount, bool _Bonus = false) : this()
		{
			this.Cell = _Cell;
			this.GetAmount = _GetAmount;
			this.Bonus = _Bonus;
		}
		public TCPokerCell Cell { get; private set; }
		public Func<long> GetAmount { get; private set; }
		public bool Bonus { get; private set; }
	}

    /// <summary>
    /// Shortcut for a payout of a single cell.
    /// </summary>
    public TCPokerDealerPayoutAction(
        Func<long> _GetPayout, 
        ChipsSystem.PlayerAvatar _Player, 
        TCPokerCell _PayoutCell, 
        TCPokerCell[] _AllCells, 
        TCPokerDealer _Dealer, 
        DealerChipTrayCollection2 _DealerTrays, 
        bool _Bonus, 
        Action<ChipsSystem.PlayerAvatar, TCPokerCell, ChipsSystem.ChipStack> _OnWonStack = null,
        Action<ChipsCountInfo, Vector3> _OnChipsInHandSound = null,
        Action<ChipsCountInfo, Vector3> _OnPickupChipsSound = null)
    {
		m_Player = _Player;
		m_PayoutInfo = new PayoutInfo[] { new PayoutInfo(_PayoutCell, _GetPayout, _Bonus ) };
		m_AllCells = _AllCells;
		m_Dealer = _Dealer;
		m_DealerTrays = _DealerTrays;
		m_OnWonStack = _OnWonStack;
		m_OnChipsInHandSound = _OnChipsInHandSound;
		m_OnPickupChipsSound = _OnPickupChipsSound;
	}

    public override void Start()
    {
        List<TCPokerCell> cellsToStore = new List<TCPokerCell>();
        List<GameActions.GameAction> actionsToPush = new List <GameActions.GameAction>();

		foreach (var item in m_PayoutInfo) {
			// Example for a non-bonus cell with a stake of 10: a win of 25 gives change 15, which
			// is paid; a win of 0 gives -10 and the cell is collected; a win of 10 gives 0 and the
			// chips stay.
			long amount = item.Bonus ? 0 : item.Cell.ChipStack.GetTotalCostByOwner(m_Player);
			// A null GetAmount counts as a win of 0, so a staked non-bonus cell is collected.
			long win = item.GetAmount != null ? item.GetAmount() : 0;
			long change = win - amount;
			if (change > 0) {
				// The callback forwards each placed stack, with this entry's cell, to m_OnWonStack
				// when one was given.
				TCPokerDealerPayChipsAction payAction = new TCPokerDealerPayChipsAction(change, m_Dealer, m_DealerTrays, m_Player, item.Cell, m_AllCells, (_Player, _Stack) => { if (m_OnWonStack != null) { m_OnWonStack(_Player, item.Cell, _Stack); } });
                actionsToPush.Add(payAction);
            }else if (change < 0) {
				cellsToStore.Add(item.Cell);
			}
		}


        // All losing cells share one store action, which goes into Pool ahead of the pay actions.
        if (cellsToStore.Count > 0)
        {
            TCPokerDealerStoreChipsAction storeAction = new TCPokerDealerStoreChipsAction(m_Dealer, m_DealerTrays, m_Player, cellsToStore.ToArray(), m_OnChipsInHandSound, m_OnPickupChipsSound);
            Pool.Add(storeAction);
        }

        foreach(var action in actionsToPush)
            Pool.Add(action);

        // The action ends as soon as its work is queued, which is why Update, Stop and Abort are
        // empty.
        Pop();
    }

    public override void Update()
    {
    }

    public override void Stop()
    {
    }

    public override void Abort()
    {
    }
}

/// <summary>
/// Collects the chips of the given cells into the dealer's trays, moving his hand stack by stack.
/// </summary>
public class TCPokerDealerStoreChipsAction : DealerStoreChipsAction<TCPokerDealer>
{
	/// <summary>
	/// Grip weight set once the hand has covered 60% of its approach to a stack.
	/// </summary>
	private const float MAX_CHIP_HOLD_WEIGHT = 0.25f;

    private Action<ChipsCountInfo, Vector3> m_OnChipsInHandSound;
    private Action<ChipsCountInfo, Vector3> m_OnPickupChipsSound;

    public TCPokerDealerStoreChipsAction(TCPokerDealer _Dealer, DealerChipTrayCollection2 _DealerTrays, PlayerAvatar _PlayerAvatar, TCPokerCell[] _Cells,
        Action<ChipsCountInfo, Vector3> _OnChipsInHandSound = null,
        Action<ChipsCountInfo, Vector3> _OnPickupChipsSound = null) : base(_Dealer, _DealerTrays, _PlayerAvatar, _Cells)
    {
		m_OnChipsInHandSound = _OnChipsInHandSound;
		m_OnPickupChipsSound = _OnPickupChipsSound;
	}

    protected override void DealerTakeStack(TCPokerDealer _Dealer, ChipsSystem.Cell _Cell, int _ChipsCount, Action<bool> _OnTakeChips)
    {
        _Dealer.TakePlayerChips(_Cell as TCPokerCell, _ChipsCount, _OnTakeChips);
    }

    protected override void DropChipsToTray(TCPokerDealer _Dealer, int _TrayIndex, int _ChipsCount, Action _OnStageChips)
    {
        _Dealer.DropChipsToTray(_TrayIndex, _ChipsCount, _OnStageChips);
    }

    protected override bool DealerTakeNextStack(TCPokerDealer _Dealer, ChipsSystem.Cell _Cell, int _ChipsCount, bool _RightHand, Action _OnStageChips, Action _OnTakeChips)
    {
        TCPokerCell cell = _Cell as TCPokerCell;

        // The dealer stays frozen through both moves and is unfrozen only in the last callback,
        // before _OnTakeChips runs.
        _Dealer.Freeze();
        // Offset from the stack's base to the slot one above the top chip (index Count), so the
        // hand aims at the top of the stack.
        Vector3 cellLocalPos = cell.ChipStack.ChipPosition(cell.ChipStack.Count) - cell.ChipStack.Position;
        bool startGrip = false;
        // First move: to the stack top along GetSpline with 3.5 and EaseIn; the phase callback
        // uses startGrip so that the grip weight is set only once, when the phase first passes
        // 0.6.
        _Dealer.MoveCurrentModifierTo(new TCPokerDealer.CellModifierDescriptor(cell),
                                      cellLocalPos,
                                      GetSpline,
                                      GetRotationFunc,
                                      3.5f,
                                      EaseFunction.EaseIn,
                                      phase => { if (phase > 0.6f && !startGrip) { startGrip = true; _Dealer.SetGripLoseChipsWeight(MAX_CHIP_HOLD_WEIGHT, 0.4f); } },
                                      () =>
                                      {
                                          // On arrival the chips are staged and both sounds play
                                          // at the stack, and then the second move starts.
                                          if (_OnStageChips != null)
                                              _OnStageChips();
                                          if (m_OnChipsInHandSound != null)
                                              m_OnChipsInHandSound(new ChipsCountInfo(_ChipsCount, 0), cell.ChipStack.Position);
                                          if (m_OnPickupChipsSound != null)
                                              m_OnPickupChipsSound(new ChipsCountInfo(_ChipsCount, 0), cell.ChipStack.Position);
                                          // Second move: back to zero offset along a straight
                                          // Hermite segment with zero tangents and the target
                                          // rotation held constant.
                                          _Dealer.MoveCurrentModifierTo(new TCPokerDealer.CellModifierDescriptor(cell),
                                                                        Vector3.zero,
                                                                        (aPos, bPos) => { return new CubicHermiteSpline(new Vector3[] { aPos, bPos }, new Vector3[] { Vector3.zero, Vector3.zero }); },
                                                                        (aRot, bRot) => p => bRot,
                                                                        1,
                                                                        EaseFunction.EaseIn,
                                                                        null,
                                                                        () => {
                                                                            _Dealer.Unfreeze();

                                                                            if (_OnTakeChips != null)
                                                                                _OnTakeChips();

                                                                                } );
                                      });
        // Always reports true; the result of the take arrives later, through the callbacks.
        return true;
    }

    private Func<float, Quaternion> GetRotationFunc(Quaternion _From, Quaternion _To)
    {
        // The rotation is eased by UnitBezier(0, 1, phase) instead of turning linearly.
        return _Phase => { return Quaternion.Lerp(_From, _To, Utility.UnitBezier(0, 1, _Phase)); };
    }

    private ISpline3 GetSpline(Vector3 _From, Vector3 _To)
    {
        float distance = Vector3.Magnitude(_From - _To);
        // Arc height is half the distance times ten, capped at 2.7: a distance of 0.3 gives 1.5,
        // and a distance of 1 gives 5, which is capped to 2.7.
        float height = Mathf.Min(10 * distance * 0.5f, 2.7f);
        ISpline3 spline = new CubicHermiteSpline(new Vector3[] { _From, _To }, new Vector3[] { new Vector3(0, height, 0), new Vector3(0, 0, 0) });
        return new ConstantVelocitySpline3(spline, 10);
    }
}
