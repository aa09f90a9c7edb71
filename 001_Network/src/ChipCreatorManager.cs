using UnityEngine;

public class ChipCreatorManager
{
	/// <summary>
	/// A chip stack spread over several cells; its cell creates the chips.
	/// </summary>
	public class ChipStack
	{
		OneCellChips[] _CellChips;
		ChipCreatorCell _Cell;

		public ChipStack(ChipCreatorCell _Cell, OneCellChips[] _CellChips)
		{
			this._Cell = _Cell;
			this._CellChips = _CellChips;
		}

		/// <summary>
		/// Clears every cell, but the stack itself stays.
		/// </summary>
		public void Clear()
		{
			foreach (OneCellChips _OneCellChips in _CellChips)
			{
				_OneCellChips.Clear();
			}
		}

		/// <summary>
		/// Rebuilds the stack for the amount by asking the owning cell.
		/// </summary>
		public void Set(long _Amount, bool _Counted)
		{
			_Cell.CreateStack(_Amount, this, _Counted);
		}

		/// <summary>
		/// Copies cell by cell by index; the source must not have more cells than this stack, or
		/// the index goes out of range.
		/// </summary>
		public void Clone(ChipStack _SourceChipStack)
		{
			int _OneCellChipsIndex = 0;

			foreach (OneCellChips _OneCellChips in _SourceChipStack._CellChips)
			{
				_CellChips[_OneCellChipsIndex].Clone(_OneCellChips);
				_OneCellChipsIndex++;
			}
		}
	}
}
