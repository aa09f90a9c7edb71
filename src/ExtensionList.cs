using System;
using System.Collections.Generic;
using System.Linq;

public static class ExtensionList
{
	/// <summary>
	/// Sorts the list in place by the comparison, keeping the order of items that compare equal
	/// (List.Sort may swap them).
	/// </summary>
	public static void SortStable<T>(this List<T> _List, Comparison<T> _Comparison)
	{
		// OrderBy is a stable sort.
		List<T> sorted = _List.OrderBy(_Item => _Item, Comparer<T>.Create(_Comparison)).ToList();
		_List.Clear();
		_List.AddRange(sorted);
	}
}
