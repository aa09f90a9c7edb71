/*
 * Chips bets manager that hands bet availability and cancelable amounts to the table, casting
 * generic cells to TCPokerCell.
 */
using System;
using UnityEngine;
using ChipsSystem;

public class TCPokerBetsManager : ChipsSystem.BetsManager
{
    private TCPoker m_Table;

    /// <summary>
    /// Must run before any bet query, since the overrides use m_Table.
    /// </summary>
    public void Init(TCPoker _Table)
    {
        m_Table = _Table;
        Init(_Table, _Table.Screen, _Table.GUICamera, _Table.CellsManager, _Table.SoundStore);
    }

    protected override AvailableBet GetAvailableBet(PlayerAvatar _Player, ChipsSystem.Cell _Cell, Int64 _Amount, ChipsSystem.Cell _FromCell = null)
    {
        // The as casts give null for cells that are not TCPokerCell, as for an absent _FromCell.
        return m_Table.GetAvailableBet(_Player, _Cell as TCPokerCell, _Amount, _FromCell as TCPokerCell);
    }

    protected override Int64 GetCancelableBet(PlayerAvatar _Player, ChipsSystem.Cell _Cell)
    {
        return m_Table.GetCancelableBet(_Player, _Cell as TCPokerCell);
    }
}
