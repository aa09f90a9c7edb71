/*
 * Builds and queries the table's cells. Cells come from scene transforms whose names encode bet
 * type and seat, such as "Ante_2"; queries filter by seat or type, and bet errors are sent to the
 * table.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using ChipsSystem;

public class TCPokerCellsManager : ChipsSystem.CellsManager
{
    /// <summary>
    /// Stack limit passed to every cell this manager creates.
    /// </summary>
    private const int CHIP_STACK_LIMIT = 5;

    private TCPoker m_Table;

    public void Init(TCPoker _Table)
    {
        m_Table = _Table;
        Init(_Table.BetsManager, _Table.Screen, _Table.GUICamera, new FulFillChipExchanger(_Table));
    }

    public IEnumerable<TCPokerCell> GetPlayerCells(int _Place)
    {
        return Cells.Cast<TCPokerCell>().Where(_Cell => _Cell.Place == _Place);
    }

    /// <summary>
    /// Returns null when no cell matches.
    /// </summary>
    public TCPokerCell GetCell(int _Place, TCPokerBetType _BetType)
    {
        return Cells.Cast<TCPokerCell>().FirstOrDefault(_Cell => _Cell.Place == _Place && _Cell.Type == _BetType);
    }

    /// <summary>
    /// Enables input only on the given seat's cells, and never on the PLAY cell.
    /// </summary>
    public void ActvateCellsOnPlaceOnly(int _PlaceIndex)
    {
        foreach (var cell in Cells)
        {
            cell.InputEnabled = (cell as TCPokerCell).Place == _PlaceIndex && !((cell as TCPokerCell).Type == TCPokerBetType.PLAY);
        }
    }

    public void UtilizeAllWonStacks()
    {
        foreach (var cell in Cells)
        {
            cell.UtilizeAllWonStacks();
        }
    }

    public void UtilizeAllWonStacksByPlace(int _PlaceIndex)
    {
        foreach (var cell in GetPlayerCells(_PlaceIndex))
        {
            cell.UtilizeAllWonStacks();
        }
    }

    public override void ShowError(ChipsSystem.Cell _Cell, ChipsSystem.AvailableBet.ErrorDescr _Error)
    {
        m_Table.ShowError(_Cell as TCPokerCell, _Error as TCPokerBetResultError);
    }

    /// <summary>
    /// For "LuckySix_3": type text "LuckySix" gives LUCKY6, and the place is the single character
    /// after the first underscore, 3, so only seats 0–9 fit. It returns null for an unknown type or
    /// a non-digit place.
    /// </summary>
    protected override ChipsSystem.Cell CreateCell(Transform _Transform, IChipExchanger _ChipExchanger)
    {
        string cellName = _Transform.name;
        string typeString = cellName.Substring(0, cellName.IndexOf("_"));
        string placeString = cellName.Substring(cellName.IndexOf("_") + 1, 1);

        TCPokerBetType type = ParseBetTypeString(typeString);
        int place;

        if (type != TCPokerBetType.INVALID && int.TryParse(placeString, out place))
        {
            var cell = _Transform.gameObject.AddComponent<TCPokerCell>();

            // The parsed place also indexes the seat setup for the win-stack positions.
            cell.Init(m_ChipsFactory, _ChipExchanger, CHIP_STACK_LIMIT, m_ChipScale, m_CellStyle, type, place,
              m_Table.TableSetup.PlayerPlaces[place].WinStackPositions);

            return cell;
        }

        return null;
    }

    private TCPokerBetType ParseBetTypeString(string _BetType)
    {
        // Matching ignores case.
        switch (_BetType.ToLowerInvariant())
        {
            case "ante":
                return TCPokerBetType.ANT;
            case "luckythree":
                return TCPokerBetType.LUCKY3;
            case "luckysix":
                return TCPokerBetType.LUCKY6;
            case "play":
                return TCPokerBetType.PLAY;
            default:
                return TCPokerBetType.INVALID;
        }
    }
}
