/*
 * Adapts the chip-system bet manager to the poker table: Init stores the table and passes its
 * screen, camera, cells and sounds to the base. Bet checks go to the table with cells cast to
 * SBPokerCell, so Init must run before any check.
 */
using ChipsSystem;

public class SBPokerBetsManager : BetsManager
{
	private SBPoker m_Table;

	public void Init(SBPoker _Table)
	{
		m_Table = _Table;
		Init(_Table, _Table.Screen, _Table.GUICamera, _Table.CellsManager, _Table.SoundStore);
	}

	protected override AvailableBet GetAvailableBet(PlayerAvatar _Player, ChipsSystem.Cell _Cell, long _Amount, ChipsSystem.Cell _FromCell = null)
	{
		return m_Table.GetAvailableBet(_Player, _Cell as SBPokerCell, _Amount, _FromCell as SBPokerCell);
	}

	protected override long GetCancelableBet(PlayerAvatar _Player, ChipsSystem.Cell _Cell)
	{
		return m_Table.GetCancelableBet(_Player, _Cell as SBPokerCell);
	}
}
