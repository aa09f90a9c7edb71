/*
 * Copies a jagged array into a rectangular one whose column count is the longest row's length.
 * Cells past the end of a shorter row keep default(T), so rows of length 2 and 3 give a 2×3 result
 * with [0,2] left default.
 */
using System.Linq;

public static class ArrayExtension
{
	public static T[,] JaggedToMultidimensional<T>(this T[][] _JaggedArray)
	{
		int _Rows = _JaggedArray.Length;
		// Enumerable.Max throws on an empty outer array, so the input needs at least one row, and
		// every row must be non-null.
		int _RowSize = _JaggedArray.Max(_SubArray => _SubArray.Length);
		T[,] _MultiDimensional = new T[_Rows, _RowSize];
		for (int _Row = 0; _Row < _Rows; _Row++)
		{
			_RowSize = _JaggedArray[_Row].Length;
			for (int _Offset = 0; _Offset < _RowSize; _Offset++)
			{
				_MultiDimensional[_Row, _Offset] = _JaggedArray[_Row][_Offset];
			}
		}
		return _MultiDimensional;
	}
}
