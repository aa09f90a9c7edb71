/*
 * Tracks a roulette player's balance and stake, and keeps a per-cell queue of chip amounts
 * remembered for repeating bets. Money and TotalBet are both read and written through the sum of
 * that queue, so chips moved into it still count in the stake and stay out of the balance.
 * RememberRepeatedChips fills the queues, SubstructBetFromRepeatBetMap drains them first in, first
 * out, and EndPlay discards them. Concrete players supply the betting, timing and appearance
 * members.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public abstract class PlayerRoulette : PlayerBase, IPlayerColor
{
    protected PlayerInfo m_Info;
	/// <summary>
	/// Per cell, the remembered chip amounts in the order they were added; a drained list is left
	/// empty in the dictionary rather than removed.
	/// </summary>
	protected Dictionary<Cell, LinkedList<double>> m_RepeatBetMap = new Dictionary<Cell, LinkedList<double>>();
    private double m_TotalBet;

    #region Properties

    public override double Money
    {
        get 
		{ 
			// Amounts held in the repeat map are taken out here and added back by the setter, so
			// reading and then writing the same value leaves DAmount unchanged.
			return m_Info.DAmount - RepeatBetMapSum; 
		}
        set 
		{ 
			m_Info.DAmount = value + RepeatBetMapSum; 
		}
    }

	public virtual double TotalBet
    {
        get 
		{ 
			// m_TotalBet stores only the part not held in the repeat map; the map's sum is added
			// on read and subtracted on write.
			return m_TotalBet + RepeatBetMapSum; 
		}
        set 
		{ 
			m_TotalBet = value - RepeatBetMapSum;
		}
    }

	public abstract string Name
	{
		get;
	}

    public abstract Texture Avatar
    {
        get;
        set;
    }
    
    public abstract int ChipColor
    {
        get;
        set;
    }

    public abstract bool BetsConfirmed
    {
        get;
        set;
    }

	protected double RepeatBetMapSum
	{
		get{ return m_RepeatBetMap.Sum(bets => bets.Value.Sum()); }
	}

    #endregion

    #region Methods

	public abstract double TotalLastBet(CellType[] _Cells, out BetInfo2[] lastBetInfo);
    public abstract void Process(float _Time);
    public abstract void OnRepeatChip(params BetInfo2[] _Bets);
	public abstract void CreateBets(bool _InstantBets, params BetInfo2[] _Bets);
    public abstract void BeginPlay();

	public virtual void EndPlay()
	{
		// Replacing the map drops its sum to zero, so afterwards Money reads higher and TotalBet
		// lower by the discarded amount.
		m_RepeatBetMap = new Dictionary<Cell, LinkedList<double>>();
	}

    public void UpdateTotalBet(double _NewTotalBet)
    {
        // Lowering the stake refunds the difference: TotalBet going from 50 to 30 gives a delta of
        // 20, which is added to Money, while raising the stake gives a negative delta that charges
        // Money.
        var delta = TotalBet - _NewTotalBet;
        Money += delta;
        TotalBet = _NewTotalBet;
    }

	public void RememberRepeatedChips(params BetInfo2[] _Bets)
	{
		foreach (var bet in _Bets)
		{
			// Enqueueing first raises TotalBet's reading by the amount, so the next call sets it
			// back to its old value. With a chip of 5, the delta is 5, Money and TotalBet read as
			// before, DAmount grows by 5 and m_TotalBet shrinks by 5.
			EnqueueBetToRepeatBets(bet.Cell, bet.Amount);
            UpdateTotalBet(TotalBet - bet.Amount);
		}
	}

    #endregion

    #region  Helpers
	
    public Color GetBetColor(Color _DefaultColor)
    {
        // Any colour value not listed falls back to the caller's default.
        switch (ChipColor)
        {
            case (int)Roulette.BetChipColor.RED:   return new Color(242f / 255f, 17f / 255f, 56f / 255f);
            case (int)Roulette.BetChipColor.GREEN:  return new Color(0f / 255f, 179f / 255f, 0f / 255f);
            case (int)Roulette.BetChipColor.BLUE:   return new Color(0f / 255f, 162f / 255f, 255f / 255f);
            case (int)Roulette.BetChipColor.ORANGE: return new Color(255f / 255f, 144f / 255f, 0f / 255f);
			case (int)Roulette.BetChipColor.VIOLET: return new Color(204f / 255f, 0f / 255f, 255f / 255f);
			default: return _DefaultColor;
        }
    }
    
	public double RepeatBetMapCellSum(Cell _Cell)
	{
		if (!m_RepeatBetMap.ContainsKey(_Cell))
		{
			return 0;
		}

		return m_RepeatBetMap[_Cell].Sum();
	}

	public BetInfo2[] SubstructBetFromRepeatBetMap(BetInfo2 _Bet)
	{
		if (!m_RepeatBetMap.ContainsKey(_Bet.Cell))
		{
			return new BetInfo2[] { _Bet };
		}

		var resultBets = new List<BetInfo2>();

		var amount = _Bet.Amount;

		// Takes chips from the front of the cell's queue, splitting the last one if needed: queue
		// [10, 5] and a bet of 12 yield pieces 10 and 2 and leave [3]. An amount of zero or less
		// yields no pieces.
		while (amount > 0)
		{
			if (m_RepeatBetMap[_Bet.Cell].Count == 0)
			{
				break;
			}

			resultBets.Add(new BetInfo2 { Cell = _Bet.Cell, Amount = Math.Min(m_RepeatBetMap[_Bet.Cell].First.Value, amount) });

			if (amount >= m_RepeatBetMap[_Bet.Cell].First.Value)
			{
				amount -= m_RepeatBetMap[_Bet.Cell].First.Value;
				m_RepeatBetMap[_Bet.Cell].RemoveFirst();
			}
			else
			{
				m_RepeatBetMap[_Bet.Cell].First.Value -= amount;
				amount = 0;
			}
		}

		// Whatever the queue could not cover is returned as one extra piece, so queue [10] and a
		// bet of 15 give [10, 5] and leave the queue empty.
		if (amount > 0)
		{
			resultBets.Add(new BetInfo2 { Amount = amount, Cell = _Bet.Cell });
		}

		return resultBets.ToArray();
	}

	public void EnqueueBetToRepeatBets(Cell _Cell, double _Amount)
	{
		if (!m_RepeatBetMap.ContainsKey(_Cell))
		{
			m_RepeatBetMap[_Cell] = new LinkedList<double>();
		}

		m_RepeatBetMap[_Cell].AddLast(_Amount);
	}
    #endregion
}
