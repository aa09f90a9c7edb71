/*
 * Pays one cell: the dealer takes chips of a given type from a tray on the side matching the seat
 * and places them as won stacks. The number of stacks is limited by the cell's free win slots.
 */
using System;
using ChipsSystem;

public class SBPokerDealerPayChipsAction : DealerPayChipsAction<SBPokerDealer>
{
	public SBPokerDealerPayChipsAction(long _Amount, SBPokerDealer _Dealer, DealerChipTrayCollection2 _DealerTrays, PlayerAvatar _PlayerAvatar, SBPokerCell _Cell, Action<PlayerAvatar, ChipStack> _OnStackPlaced = null)
		: base(_Amount, _Dealer, _DealerTrays, _PlayerAvatar, _Cell, _OnStackPlaced)
	{
	}

	protected override int DealerTakeChipsFromTray(SBPokerDealer _Dealer, PlayerAvatar _Player, ChipsSystem.Cell _Cell, ChipType _ChipType, int _ChipsCount, DealerChipTrayCollection2 _DealerTrays, Action<bool> _OnTakeChips, Action<bool> _OnStageChips)
	{
		SBPokerCell obj = _Cell as SBPokerCell;
		// Places above 1 use the right arm's tray; place 2 goes right, places 0 and 1 go left.
		bool _RightArm = obj.Place > 1;
		int trayIndex = _DealerTrays.GetTrayIndex(_ChipType, _RightArm);
		// The first argument is true only for the LUCKY3 and LUCKY6 side bets.
		_Dealer.TakeChipsFromTray(obj.Type == SBPokerBetType.LUCKY3 || obj.Type == SBPokerBetType.LUCKY6, obj.Place, _ChipsCount, trayIndex, _OnTakeChips, _OnStageChips);
		return trayIndex;
	}

	protected override void DealerPayPlayerChips(SBPokerDealer _Dealer, PlayerAvatar _Player, ChipsSystem.Cell _Cell, Action<bool> _OnStageChips)
	{
		_Dealer.PayPlayerChips(new SBPokerDealer.WinStackModifierDescriptor(_Cell as SBPokerCell, _Cell.WonChipStacksCount), _OnStageChips);
	}

	protected override int GetMaxStacksCount(ChipsSystem.Cell _Cell)
	{
		SBPokerCell obj = _Cell as SBPokerCell;
		// Free win slots; with 3 Win children and 1 stack already won, the result is 2.
		return obj.WonStacksMaxCount - obj.WonChipStacksCount;
	}
}
