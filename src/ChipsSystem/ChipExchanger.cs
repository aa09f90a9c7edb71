/*
 * Turns a money amount into a list of chip types whose costs add up to it, with a cap on how many
 * chips come back. A chip list is first reduced to its total cost. ChangeChips reads the
 * provider's chip categories and reverses them. It then asks Change for a count per category that
 * hits the amount exactly, found by the recursive search in GetValidNominalNumForElement. If the
 * cap's worth of the largest chip can't reach the amount, or the search gives no chips,
 * ChangeWithCloseNotEmptyResult fills greedily up to, but not over, the amount. The counts are
 * then expanded into chip types by cost until the cap is reached.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ChipsSystem
{
	public abstract class ChipExchanger : IChipExchanger
	{
		private readonly IChipInfoProvider m_Provider;

		public abstract List<ChipType> Exchange(List<ChipType> _Chips, int _Limit = int.MaxValue);

		public abstract List<ChipType> Exchange(long _Amount, int _Limit = int.MaxValue);

		protected ChipExchanger(IChipInfoProvider _Provider)
		{
			m_Provider = _Provider;
		}

		/// <summary>
		/// Only the total cost of the input survives, so the result may use different chip types
		/// than the chips passed in.
		/// </summary>
		protected List<ChipType> ChangeChips(List<ChipType> _Chips, bool _MinimumStack, int _MaxChipsNum = int.MaxValue)
		{
			return ChangeChips(GetChipsAmount(_Chips), _MinimumStack, _MaxChipsNum);
		}

		protected long GetChipsAmount(List<ChipType> _Chips)
		{
			return _Chips.Sum((ChipType _ChipType) => m_Provider.GetChipCostByType(_ChipType));
		}

		/// <summary>
		/// Works on the provider's categories reversed; slot j of every count list below matches
		/// categories[j], so the order must stay the same throughout.
		/// </summary>
		protected List<ChipType> ChangeChips(long _Amount, bool _MinimumStack, int _MaxChipsNum = 64)
		{
			List<long> categories = new List<long>();
			foreach (long category in m_Provider.ChipCategories())
			{
				categories.Add(category);
			}
			categories.Reverse();
			bool useFallback = false;
			long maxCategory = 0L;
			for (int i = 0; i < categories.Count; i++)
			{
				maxCategory = Math.Max(categories[i], maxCategory);
			}
			// Skips the exact search when even _MaxChipsNum of the largest chip can't reach the
			// amount: with a largest chip of 100 and a cap of 5, an amount of 600 goes straight to
			// the greedy fallback.
			if (maxCategory * _MaxChipsNum < _Amount)
			{
				useFallback = true;
			}
			List<int> counts = new List<int>();
			List<ChipType> chips = new List<ChipType>();
			if (!useFallback)
			{
				counts = Change(_Amount, categories, _MinimumStack, _MaxChipsNum);
				long totalCount = 0L;
				foreach (int item in counts)
				{
					totalCount += item;
				}
				// A failed exact search returns all zeros, so a positive amount is then sent to
				// the fallback instead of giving no chips.
				if (_Amount > 0 && totalCount == 0)
				{
					useFallback = true;
				}
			}
			if (useFallback)
			{
				counts = ChangeWithCloseNotEmptyResult(_Amount, categories);
			}
			// Chips come out slot by slot in category order, and the cap can cut a slot short, so
			// the returned total can be below the amount.
			int chipCount = 0;
			for (int j = 0; j < counts.Count; j++)
			{
				int count = counts[j];
				if (count == 0)
				{
					continue;
				}
				long chipCost = categories[j];
				ChipType chipTypeByCost = m_Provider.GetChipTypeByCost(chipCost);
				for (int k = 0; k < count; k++)
				{
					chips.Add(chipTypeByCost);
					chipCount++;
					if (chipCount >= _MaxChipsNum)
					{
						break;
					}
				}
				if (chipCount >= _MaxChipsNum)
				{
					break;
				}
			}
			return chips;
		}

		/// <summary>
		/// Greedy fallback: each slot takes the largest count from its descending candidate list
		/// that keeps the running total within the amount. Candidates are computed from the whole
		/// amount, not from what remains. With reversed categories 25 and 10 and an amount of 37,
		/// it picks 1 and 1, for a total of 35.
		/// </summary>
		private List<int> ChangeWithCloseNotEmptyResult(long _Amount, List<long> _NominalList)
		{
			Dictionary<int, List<int>> avaibleValuesForMap = GetAvaibleValuesForMap(_Amount, _NominalList, true);
			Dictionary<int, int> dictionary = new Dictionary<int, int>();
			long total = 0L;
			for (int i = 0; i < _NominalList.Count; i++)
			{
				if (avaibleValuesForMap[i].Count == 0)
				{
					continue;
				}
				for (int j = 0; j < avaibleValuesForMap[i].Count; j++)
				{
					long newTotal = total + avaibleValuesForMap[i][j] * _NominalList[i];
					if (newTotal <= _Amount)
					{
						total = newTotal;
						dictionary.Add(i, avaibleValuesForMap[i][j]);
						break;
					}
				}
			}
			List<int> list = InitNominalList(dictionary);
			int totalCount = 0;
			foreach (int item in list)
			{
				totalCount += item;
			}
			// Nothing fit, for example when the amount is zero or below every chip, so the result
			// becomes one chip of the last slot.
			if (totalCount == 0)
			{
				list.Clear();
				for (int k = 0; k < _NominalList.Count - 1; k++)
				{
					list.Add(0);
				}
				list.Add(1);
			}
			return list;
		}

		/// <summary>
		/// Exact search: it tries each slot in turn as the root of GetValidNominalNumForElement and
		/// keeps the first full assignment it finds, otherwise all counts stay zero. With reversed
		/// categories 25, 5 and 1, an amount of 37 and ascending lists, it settles on 1, 2, 2.
		/// </summary>
		private List<int> Change(long _Amount, List<long> _NominalList, bool _GetMinimumStack, int _MaxChipsNum = -1)
		{
			Dictionary<int, int> dictionary = InitMap(_NominalList);
			// Minimum stack keeps the candidate lists ascending. The search walks them from the
			// end, so this mode tries the largest count per slot first, and the other mode tries
			// the smallest first.
			Dictionary<int, List<int>> avaibleValuesForMap = GetAvaibleValuesForMap(_Amount, _NominalList, !_GetMinimumStack, _MaxChipsNum);
			Dictionary<int, List<int>> _ResultValues = null;
			for (int i = 0; i < _NominalList.Count; i++)
			{
				GetValidNominalNumForElement(i, _Amount, _NominalList, avaibleValuesForMap, _MaxChipsNum, out _ResultValues);
				if (_ResultValues != null)
				{
					break;
				}
			}
			bool unresolved = false;
			if (_ResultValues != null)
			{
				foreach (KeyValuePair<int, List<int>> _ResultValue in _ResultValues)
				{
					if (_ResultValue.Value != null && _ResultValue.Value.Count == 1)
					{
						dictionary[_ResultValue.Key] = _ResultValue.Value[0];
					}
					else
					{
						unresolved = true;
					}
				}
			}
			if (unresolved)
			{
				dictionary = InitMap(_NominalList);
			}
			return InitNominalList(dictionary);
		}

		private Dictionary<int, int> InitMap(List<long> _NominalList)
		{
			Dictionary<int, int> dictionary = new Dictionary<int, int>();
			for (int i = 0; i < _NominalList.Count; i++)
			{
				dictionary[i] = 0;
			}
			return dictionary;
		}

		private List<int> InitNominalList(Dictionary<int, int> _Map)
		{
			// The list is sized by the map's count, so the keys must run from 0 to Count-1.
			List<int> list = new List<int>(new int[_Map.Count]);
			foreach (KeyValuePair<int, int> _MapItem in _Map)
			{
				list[_MapItem.Key] = _MapItem.Value;
			}
			return list;
		}

		private Dictionary<int, List<int>> GetAvaibleValuesForMap(long _Amount, List<long> _NominalList, bool _FromHightToSmall, int _MaxChipsNum = -1)
		{
			Dictionary<int, List<int>> dictionary = new Dictionary<int, List<int>>();
			for (int i = 0; i < _NominalList.Count; i++)
			{
				dictionary[i] = GetAvaibleValuesForTheVar(_Amount, i, _NominalList, _MaxChipsNum);
				if (_FromHightToSmall)
				{
					dictionary[i].Reverse();
				}
			}
			return dictionary;
		}

		private List<int> GetAvaibleValuesForTheVar(long _Amount, int _VarIndex, List<long> _Vars, int _MaxChipsNum = -1)
		{
			List<int> list = new List<int>();
			// Integer division sets the highest count, for example 37 over 25 gives 1. A zero
			// category allows only 0, and a positive _MaxChipsNum caps the count further.
			int maxCount = ((_Vars[_VarIndex] != 0) ? UnityEngine.Mathf.FloorToInt(_Amount / _Vars[_VarIndex]) : 0);
			if (_MaxChipsNum > 0)
			{
				maxCount = UnityEngine.Mathf.Min(maxCount, _MaxChipsNum);
			}
			for (int i = 0; i <= maxCount; i++)
			{
				list.Add(i);
			}
			return list;
		}

		/// <summary>
		/// Returns a count for _SelfIndex that, with counts chosen recursively for every other
		/// slot, sums exactly to _Amount, or -1 if none exists. On success _ResultValues holds one
		/// fixed count per slot. A slot with a single candidate returns that candidate. It returns
		/// 0 when the other fixed slots already match the amount and -1 when they exceed it.
		/// </summary>
		private int GetValidNominalNumForElement(int _SelfIndex, long _Amount, List<long> _NominalList, Dictionary<int, List<int>> _AvaibleIndicesMap, int _MaxChipsNum, out Dictionary<int, List<int>> _ResultValues)
		{
			_ResultValues = null;
			List<int> list = new List<int>(_AvaibleIndicesMap[_SelfIndex]);
			if (list.Count == 1)
			{
				return list[0];
			}
			long fixedSum = 0L;
			for (int i = 0; i < _AvaibleIndicesMap.Count; i++)
			{
				if (i != _SelfIndex && _AvaibleIndicesMap[i].Count == 1)
				{
					fixedSum += _NominalList[i] * _AvaibleIndicesMap[i][0];
				}
			}
			if (fixedSum == _Amount)
			{
				return 0;
			}
			if (fixedSum > _Amount)
			{
				return -1;
			}
			for (int candidateIndex = list.Count - 1; candidateIndex >= 0; candidateIndex--)
			{
				long othersSum = 0L;
				// Each candidate works on a copy of the map, so fixing counts never changes the
				// caller's candidate lists. A partial sum over the amount rejects the candidate
				// early.
				Dictionary<int, List<int>> dictionary = new Dictionary<int, List<int>>(_AvaibleIndicesMap);
				dictionary[_SelfIndex] = new List<int>(new int[1] { list[candidateIndex] });
				for (int j = 0; j < _AvaibleIndicesMap.Count; j++)
				{
					if (j == _SelfIndex)
					{
						continue;
					}
					int otherCount = GetValidNominalNumForElement(j, _Amount, _NominalList, dictionary, _MaxChipsNum, out _ResultValues);
					if (otherCount < 0)
					{
						othersSum = -1L;
						break;
					}
					othersSum += _NominalList[j] * otherCount;
					dictionary[j] = new List<int>(new int[1] { otherCount });
					if (_NominalList[_SelfIndex] * list[candidateIndex] + othersSum > _Amount)
					{
						othersSum = -1L;
						break;
					}
				}
				if (othersSum >= 0)
				{
					if (_NominalList[_SelfIndex] * list[candidateIndex] + othersSum == _Amount)
					{
						_ResultValues = dictionary;
						return list[candidateIndex];
					}
					continue;
				}
			}
			return -1;
		}
	}
}
