/*
 * Creates and queries the poker bet cells. CreateCell parses each transform name as a type, an
 * underscore and a place digit; for example "ante1_2" becomes FIRST at place 2, and names that do
 * not parse give no cell. Queries filter Cells by place and type. Errors are shown through the
 * table, and won-stack cleanup runs on each cell.
 */
using System.Collections.Generic;
using System.Linq;
using ChipsSystem;
using UnityEngine;

public class SBPokerCellsManager : CellsManager
{
	/// <summary>
	/// Stack limit given to every cell created here.
	/// </summary>
	private const int CHIP_STACK_LIMIT = 5;

	private SBPoker m_Table;

	public void Init(SBPoker _Table)
	{
		m_Table = _Table;
		Init(_Table.BetsManager, _Table.Screen, _Table.GUICamera, new FulFillChipExchanger(_Table));
	}

	public IEnumerable<SBPokerCell> GetPlayerCells(int _Place, params SBPokerBetType[] _BetTypes)
	{
		return from _Cell in Cells.Cast<SBPokerCell>()
		where _Cell.Place == _Place && (_BetTypes == null || _BetTypes.Length == 0 || _BetTypes.Contains(_Cell.Type))
		select _Cell;
	}

	public SBPokerCell GetCell(int _Place, SBPokerBetType _BetType)
	{
		// Returns null when no cell matches.
		return Cells.Cast<SBPokerCell>().FirstOrDefault((SBPokerCell _Cell) => _Cell.Place == _Place && _Cell.Type == _BetType);
	}

	public void ActvateCellsOnPlaceOnly(int _PlaceIndex)
	{
		foreach (SBPokerCell cell in Cells)
		{
			// Enables input on cells at the given place and disables it on all others.
			cell.InputEnabled = cell.Place == _PlaceIndex;
		}
	}

	public override void ShowError(ChipsSystem.Cell _Cell, AvailableBet.ErrorDescr _Error)
	{
		m_Table.ShowBetError(_Cell as SBPokerCell, _Error as TCPokerBetResultError);
	}

	public void UtilizeAllWonStacks()
	{
		foreach (ChipsSystem.Cell cell in Cells)
		{
			cell.UtilizeAllWonStacks();
		}
	}

	public void UtilizeAllWonStacksByPlace(int _PlaceIndex)
	{
		foreach (SBPokerCell playerCell in GetPlayerCells(_PlaceIndex))
		{
			playerCell.UtilizeAllWonStacks();
		}
	}

	protected override ChipsSystem.Cell CreateCell(Transform _Transform, IChipExchanger _ChipExchanger)
	{
		string text = _Transform.name;
		string typeName = text.Substring(0, text.IndexOf("_"));
		// Only the single character after the first underscore is read, so places run from 0 to 9.
		string placeText = text.Substring(text.IndexOf("_") + 1, 1);
		SBPokerBetType _Type;
		int _Place;
		if (TryParseBetType(typeName, out _Type) && int.TryParse(placeText, out _Place))
		{
			SBPokerCell cell = _Transform.gameObject.AddComponent<SBPokerCell>();
			cell.Init(m_ChipsFactory, _ChipExchanger, CHIP_STACK_LIMIT, m_ChipScale, m_CellStyle, _Type, _Place);
			return cell;
		}
		return null;
	}

	private bool TryParseBetType(string _TypeString, out SBPokerBetType _Type)
	{
		// ANT is only a placeholder for the false case; the match is case-insensitive.
		_Type = SBPokerBetType.ANT;
		switch (_TypeString.ToLowerInvariant())
		{
		case "ante0":
			_Type = SBPokerBetType.ANT;
			return true;
		case "ante1":
			_Type = SBPokerBetType.FIRST;
			return true;
		case "ante2":
			_Type = SBPokerBetType.SECOND;
			return true;
		case "luckythree":
			_Type = SBPokerBetType.LUCKY3;
			return true;
		case "luckysix":
			_Type = SBPokerBetType.LUCKY6;
			return true;
		default:
			return false;
		}
	}
}
