/*
 * Represents the table's host as a roulette player whose bets arrive already formed and are only
 * mirrored on screen. Initialize binds to the table as a Roulette, registers with the players
 * animator, refreshes the chip tray and opens a chat view, and Unitialize undoes those steps.
 * CreateBets turns each affordable bet into chips and adds it to the total bet. BeginPlay clears
 * bet confirmation for a round, and EndPlay sets it again.
 */
using System.Collections.Generic;
using UnityEngine;

public class PlayerHost : PlayerRoulette
{
	private bool m_Enable;

	private Roulette m_Roulette;

	public override PlayerType Type => PlayerType.Host;

	public override PlayerInfo Info => m_Info;

	public override string Name => m_Info.Nick;

	public override Texture Avatar
	{
		get;
		set;
	}

	public override double LastWin
	{
		get;
		set;
	}

	public override bool Leave
	{
		get;
		set;
	}

	public override int ChipColor
	{
		get;
		set;
	}

	public override int PlaceIndex
	{
		get;
		set;
	}

	public override bool BetsConfirmed
	{
		get;
		set;
	}

	public override Gift Gift
	{
		get;
		set;
	}

	public bool DisplayWin
	{
		get;
		set;
	}

	public override void Initialize(Table _Table, PlayerInfo _Info, bool _Created)
	{
		base.Initialize(_Table, _Info, _Created);
		m_Info = _Info;
		// The cast throws if the table is not a Roulette, and every later call depends on
		// m_Roulette.
		m_Roulette = (Roulette)_Table;
		Leave = false;
		PlaceIndex = -1;
		// This cast throws unless the info is a RoulettePlayerInfo, and the host starts with that
		// confirmation state.
		BetsConfirmed = ((RoulettePlayerInfo)_Info).Confirmed;
		Gift = _Info.Gift;
		DisplayWin = false;
		m_Roulette.GUIPlayersAnim.RegisterPlayer(this);
		GetTray().Refresh(this, true);
		ChatView = GUIPlayerChatView.Instantiate(m_Roulette.UIRootForPlayerChat, m_Roulette, this);
	}

	public override void Unitialize()
	{
		GetTray().FadeOut();
		Leave = true;
		m_Roulette.GUIPlayersAnim.UnregisterPlayer(this);
		m_Roulette.ChipAnimator.RemoveChipsForPlayer(this);
		ChatView.Remove(-1f);
	}

	public override void BeginPlay()
	{
		BetsConfirmed = false;
		DisplayWin = false;
	}

	public override void EndPlay()
	{
		base.EndPlay();
		BetsConfirmed = true;
	}

	public override void Process(float _Time)
	{
	}

	public override void OnRepeatChip(params BetInfo2[] _Bets)
	{
	}

	public override void CreateBets(bool _InstantBets, params BetInfo2[] _Bets)
	{
		// Bets from a player who has left are ignored.
		if (_Bets == null || _Bets.Length == 0 || this == null || Leave)
		{
			return;
		}
		if (!m_Roulette.IsTournament)
		{
			m_Roulette.GUIPlayersAnim.SetDisplayMoneyMode(Info.ID, GUIPlayerView.CurrentDisplayMoneyMode.TotalBet);
		}
		foreach (BetInfo2 betInfo in _Bets)
		{
			// A bet larger than the current Money is logged and skipped, so it shows no chips and
			// does not change the total.
			if (Money < betInfo.Amount)
			{
				if (Print.Enabled)
				{
					Print.LogError(string.Format("Invalid host player bet! Amount: {0}, Cell: {1}, playerID: {2}", betInfo.Amount, betInfo.Cell.Hash, Info.ID));
				}
				continue;
			}
			// Chips are drawn only when the repeat map holds nothing for this cell. Otherwise the
			// amount is taken off the repeat map further down.
			if (RepeatBetMapCellSum(betInfo.Cell) <= 0.0)
			{
				if (_InstantBets)
				{
					// Instant bets skip the animation. For a negative amount its size goes in the
					// last argument, so -5 passes 5.
					m_Roulette.ChipAnimator.AddChipsWithoutAnimation(this, betInfo.Cell, betInfo.Amount, false, (betInfo.Amount < 0.0) ? (0.0 - betInfo.Amount) : 0.0);
				}
				else if (betInfo.Amount >= 0.0)
				{
					m_Roulette.ChipAnimator.PlayBetAnimation(this, betInfo.Amount, betInfo.Cell, m_Roulette.ChipAnimator.GetOpponentsSpawnChipPlace(this), ChipType.Unknown, 0.1f, false, 0.4f, true, 0.0);
				}
				else
				{
					// Negative amounts are never animated. For example, -5 is added with the flag
					// set to true and a value of 5.
					m_Roulette.ChipAnimator.AddChipsWithoutAnimation(this, betInfo.Cell, betInfo.Amount, true, 0.0 - betInfo.Amount);
				}
			}
			if (RepeatBetMapCellSum(betInfo.Cell) > 0.0)
			{
				SubstructBetFromRepeatBetMap(betInfo);
			}
			// The total adds the raw amount, so a bet of -5 lowers it by 5.
			UpdateTotalBet(TotalBet + betInfo.Amount);
		}
	}

	/// <summary>
	/// Always returns zero and lists each cell of the given types with a 0.0 amount. lastBetInfo
	/// stays null when no cell matches.
	/// </summary>
	public override double TotalLastBet(CellType[] _Cells, out BetInfo2[] lastBetInfo)
	{
		lastBetInfo = null;
		List<BetInfo2> list = new List<BetInfo2>();
		foreach (Cell cell in m_Roulette.FindAllCellsWithTypes(_Cells))
		{
			list.Add(new BetInfo2(0.0, cell));
		}
		if (list.Count > 0)
		{
			lastBetInfo = list.ToArray();
		}
		return 0.0;
	}

	private GUIChipTray GetTray()
	{
		GUIChipTray _ChipTray = null;
		// The tray comes back through the ref argument and stays null if the animator assigns
		// nothing.
		m_Roulette.GUIPlayersAnim.GetChipTray(this, ref _ChipTray);
		return _ChipTray;
	}
}
