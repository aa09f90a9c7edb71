/*
 * Settles one player's cells by comparing each cell's payout with the chips the player currently
 * has on it. Cells that should grow get a pay-chips action for the difference, and cells that
 * should shrink are gathered into one store-chips action. Start adds the store action to the pool
 * before the pay actions and then calls Pop, so Update, Stop and Abort are empty.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using ChipsSystem;
using GameActions;
using UnityEngine;

public class SBPokerDealerPayoutAction : GameAction
{
	/// <summary>
	/// The amount is either fixed or a function called when Start runs.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Size = 1)]
	public struct PayoutInfo
	{
		public SBPokerCell Cell { get; private set; }

		public Func<long> GetAmount { get; private set; }

		public PayoutInfo(SBPokerCell _Cell, long _Amount)
		{
			this = default(PayoutInfo);
			Cell = _Cell;
			// Wraps the fixed amount in a closure, so both constructors expose it the same way.
			GetAmount = () => _Amount;
		}

		public PayoutInfo(SBPokerCell _Cell, Func<long> _GetAmount)
		{
			this = default(PayoutInfo);
			Cell = _Cell;
			GetAmount = _GetAmount;
		}
	}

	private readonly PlayerAvatar m_Player;

	private readonly PayoutInfo[] m_PayoutInfo;

	private readonly SBPokerDealer m_Dealer;

	private readonly DealerChipTrayCollection2 m_DealerTrays;

	private readonly Action<PlayerAvatar, SBPokerCell, ChipStack> m_OnWonStack;

	private readonly Action<ChipsCountInfo, Vector3> m_OnChipsInHandSound;

	private readonly Action<ChipsCountInfo, Vector3> m_OnPickupChipsSound;

	public SBPokerDealerPayoutAction(PlayerAvatar _Player, PayoutInfo[] _PayoutInfo, SBPokerDealer _Dealer, DealerChipTrayCollection2 _DealerTrays, Action<PlayerAvatar, SBPokerCell, ChipStack> _OnWonStack = null, Action<ChipsCountInfo, Vector3> _OnChipsInHandSound = null, Action<ChipsCountInfo, Vector3> _OnPickupChipsSound = null)
	{
		m_Player = _Player;
		m_PayoutInfo = _PayoutInfo;
		m_Dealer = _Dealer;
		m_DealerTrays = _DealerTrays;
		m_OnWonStack = _OnWonStack;
		m_OnChipsInHandSound = _OnChipsInHandSound;
		m_OnPickupChipsSound = _OnPickupChipsSound;
	}

	public override void Start()
	{
		List<SBPokerCell> _Cells = new List<SBPokerCell>();
		List<GameAction> payActions = new List<GameAction>();
		PayoutInfo[] payoutInfo = m_PayoutInfo;
		for (int i = 0; i < payoutInfo.Length; i++)
		{
			PayoutInfo _PayoutInfo = payoutInfo[i];
			long _CurrentBet = _PayoutInfo.Cell.ChipStack.GetTotalCostByOwner(m_Player);
			// A missing getter counts as a payout of zero.
			long payout = ((_PayoutInfo.GetAmount != null) ? _PayoutInfo.GetAmount() : 0);
			// With a bet of 100 and a payout of 250, 150 is paid; with a payout of 0 the
			// difference is -100 and the cell is stored; equal values create no action.
			long difference = payout - _CurrentBet;
			if (difference > 0)
			{
				// _PayoutInfo is declared inside the loop, so each callback reports its own cell.
				SBPokerDealerPayChipsAction payAction = new SBPokerDealerPayChipsAction(difference, m_Dealer, m_DealerTrays, m_Player, _PayoutInfo.Cell, delegate(PlayerAvatar _Player, ChipStack _Stack)
				{
					if (m_OnWonStack != null)
					{
						m_OnWonStack(_Player, _PayoutInfo.Cell, _Stack);
					}
				});
				payActions.Add(payAction);
			}
			else if (difference < 0)
			{
				_Cells.Add(_PayoutInfo.Cell);
			}
		}
		// All cells that shrink share one store action.
		if (_Cells.Count > 0)
		{
			SBPokerDealerStoreChipsAction storeAction = new SBPokerDealerStoreChipsAction(m_Dealer, m_DealerTrays, m_Player, _Cells.ToArray(), m_OnChipsInHandSound, m_OnPickupChipsSound);
			Pool.Add(storeAction);
		}
		foreach (GameAction payAction in payActions)
		{
			Pool.Add(payAction);
		}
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
