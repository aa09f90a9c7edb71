using System.Collections.Generic;
public class GSUBTable
{
	/// <summary>
	/// Maps a first character code to every lookup with a rule that can start on it, so that Apply
	/// can skip lookups that cannot match.
	/// </summary>
	private Dictionary<int, HashSet<Lookup>> m_LookupCache = new Dictionary<int, HashSet<Lookup>>();

	public string ScriptName
	{get; protected set;}

	protected GDEFTable GDEF
	{get; set;}

	protected List<Lookup> Lookups
	{get; set;}

	/// <summary>
	/// Must run once Lookups is set; until then Apply finds no lookups and returns the input
	/// unchanged. A lookup listed under several symbols lands once per set.
	/// </summary>
	protected void CacheTable()
	{
		foreach (var lookup in Lookups)
		{
			foreach (var symbol in lookup.GetFirstSymbolsOfSubstitutions())
			{
				if (m_LookupCache.ContainsKey(symbol))
				{
					m_LookupCache[symbol].Add(lookup);
				}
				else
				{
					var set = new HashSet<Lookup>();
					m_LookupCache[symbol] = set;
					set.Add(lookup);
				}
			}
		}
	}

	/// <summary>
	/// Only lookups keyed by a character in the original string are chosen, so one lookup cannot
	/// trigger another keyed on a character it produced. An empty string returns the same instance.
	/// </summary>
	public UIString Apply(UIString _This)
	{
		//NOTE: подстановка одного щимвола может породить цепочку символов в результате всех применяемых правил,
		//что может зациклить алгоритм проверки всех правил, НО для этого нужны определённые условия заполнения таблицы правил,
		//(для разных языков, по крайней мере для одного стандарта, будет разно)
		//(то есть правила типа тройного угла "<<<" -> "«"
		UIString result = _This;
		var lookups = new HashSet<Lookup>();
		// NOTE: отфильтровываем подходящие правила, используя индекс первых символов,
		// что почти сводит на нет устойства небольшой строки от проверки различных правил (которых в таблице может быть многовато для какого-то шрифта)
		foreach (var symbol in _This)
		{
			HashSet<Lookup> val;
			if (m_LookupCache.TryGetValue(symbol.ToInt32(), out val))
			{
				// A lookup whose rules start on several characters of the string is still applied
				// only once.
				lookups.UnionWith(val);
			}
		}

		//NOTE: вот теперь мы лезем в небольшый список который вероятно содержит правила
		if (lookups.Count > 0)
			foreach (var lookup in Lookups)
			{
				if (!lookups.Contains(lookup))
					continue;
				// Each lookup works on the previous lookup's output, not on the original string.
				result = lookup.Apply(result);
			}
		return result;
	}

	protected class GDEFTable
	{
		public GDEFTable(Dictionary<int, int> _MarkAttachClassDef)
		{
			MarkAttachClassDef = _MarkAttachClassDef;
		}

		public Dictionary<int, int> MarkAttachClassDef
		{get; private set;}
	}

	/// <summary>
	/// One lookup walks the whole string; each of its rules is tried at each position.
	/// </summary>
	protected class Lookup
	{
		public Lookup(GSUB.LookupType _LookupType, ISubstitution[] _Substitutions, int _Index, GDEFTable _GDEF, int _LookupFlag)
		{
			LookupType = _LookupType;
			Substitutions = _Substitutions;
			Index = _Index;
			GDEF = _GDEF;
			LookupFlag = _LookupFlag;
		}

		public GSUB.LookupType LookupType
		{get; private set;}

		public ISubstitution[] Substitutions
		{get; private set;}

		public int Index
		{get; private set;}

		public GDEFTable GDEF
		{get; private set;}

		public int LookupFlag
		{get; private set;}

		//application of substitution
		public UIString Apply(UIString _This)
		{
			// A new string is built, so the input is never changed in place.
			UIString result = new UIString(_This.Length, _This.MaxLength);

			//foreach inputgroup
			for (int i = 0; i < _This.Length;)
			{
				bool isApplied = false;
				//try to find rule
				foreach (var subst in this.Substitutions)
				{
					//on success the substitution appends to result and advances the index
					if (subst.Substitute(_This, result, ref i))
					{
						isApplied = true;
						break;
					}
				}
				//if substitution not found copy original to result
				if (!isApplied)
				{
					// Every position is consumed either by a rule or by this copy, so the loop
					// always moves forward.
					result.Append(_This[i]);
					i++;
				}
			}

			return result;
		}

		public System.Collections.Generic.IEnumerable<int> GetFirstSymbolsOfSubstitutions()
		{
			foreach (var s in Substitutions)
				foreach (var i in s.GetFirstSymbolsOfSubstitutions())
					yield return i;
		}
	}

	/// <summary>
	/// Type: 1
	/// </summary>
	protected class SingleSubstitution : ISubstitution
	{
		private Dictionary<int, int> m_Dict;

		public SingleSubstitution(Dictionary<int, int> _Dict)
		{
			m_Dict = _Dict;
		}

		public bool Substitute(UIString _This, UIString _Result, ref int _Index)
		{
			var origChar = _This[_Index];
			int result;
			if (m_Dict.TryGetValue(origChar.ToInt32(), out result))
			{
				// The new hunk keeps the original character's font data and changes only its code.
				_Result.Append(new CharHunk((char)result, origChar.FontData));
				_Index++;
				return true;
			}
			return false;
		}

		public IEnumerable<int> GetFirstSymbolsOfSubstitutions()
		{
			return m_Dict.Keys;
		}
	}

	/// <summary>
	/// Type: 2
	/// </summary>
	protected class MultipleSubstitution : ISubstitution
	{
		private Dictionary<int, int[]> m_Dict;

		public MultipleSubstitution(Dictionary<int, int[]> _Dict)
		{
			m_Dict = _Dict;
		}

		public bool Substitute(UIString _This, UIString _Result, ref int _Index)
		{
			int[] result;
			if (m_Dict.TryGetValue(_This[_Index].ToInt32(), out result))
			{
				foreach (int character in result)
				{
					// Every output character takes the font data of the replaced character.
					_Result.Append(character, _This[_Index].FontData);
				}
				// The source advances by one even though several characters may have been written.
				_Index++;
				return true;
			}
			return false;
		}

		public IEnumerable<int> GetFirstSymbolsOfSubstitutions()
		{
			return m_Dict.Keys;
		}
	}

	/// <summary>
	/// Type: 4
	/// </summary>
	protected class LigatureSubstitution : ISubstitution
	{
		/// <summary>
		/// The first character selects a set of tails; each tail maps to one ligature character.
		/// </summary>
		private Dictionary<int, Dictionary<int[], int>> m_Dict;

		public LigatureSubstitution(Dictionary<int, Dictionary<int[], int>> _Dict)
		{
			m_Dict = _Dict;
		}

		public bool Substitute(UIString _This, UIString _Result, ref int _Index)
		{
			var firstChar = _This[_Index].ToInt32();
			Dictionary<int[], int> subDict;
			if (!m_Dict.TryGetValue(firstChar, out subDict))
				return false;

			foreach (var pair in subDict)
			{
				// Количество символов справа от индекса оказалось меньше длины предполагаемой подстрновки =>
				if (_This.Length - _Index - 1 < pair.Key.Length)
					continue;

				//NOTE: Do not mind, that maybe there is one more pair with different key who can match smaller string
				//example: key0 ="ae" key1 = "aer"
				// Таким образом первыми должны идти длинные шаблоны поиска, чтобы уменьшить вероятность "не заметить" таких как key1

				//check tail
				bool next = true;
				for (int i = 0; i < pair.Key.Length; i++)
					if (_This[_Index + i + 1].ToInt32() != pair.Key[i])
					{
						next = false;
						break;
					}

				if (!next)
					continue;

				//if found replace it
				_Result.Append(pair.Value, _This[_Index].FontData);
				// The first character and the tail are consumed: index 2 with a 3-character tail
				// moves on to 6.
				_Index = _Index + pair.Key.Length + 1;
				return true;
			}
			return false;
		}

		public IEnumerable<int> GetFirstSymbolsOfSubstitutions()
		{
			return m_Dict.Keys;
		}
	}

	/// <summary>
	/// Type: 6
	/// </summary>
	protected class ChainingContextualSubstitution : ISubstitution
	{
		public ChainingContextualSubstitution(
			HashSet<int>[] _InputCoverage,
			HashSet<int>[] _LookAhead,
			HashSet<int>[] _Backtrack,
			Lookup[] _Substitutions)
		{
			InputCoverage = _InputCoverage;
			LookAhead = _LookAhead;
			Backtrack = _Backtrack;
			Substitutions = _Substitutions;
		}

		public HashSet<int>[] InputCoverage
		{get; private set;}

		public HashSet<int>[] LookAhead
		{get; private set;}

		public HashSet<int>[] Backtrack
		{get; private set;}

		public Lookup[] Substitutions
		{get; private set;}

		public bool Substitute(UIString _This, UIString _Result, ref int _Index)
		{
			// Проверим не выходят ли границы предполагаемой подстановки = позиция_указателя + кол_во_ проверяемых_символов за пределы массива(строки)
			if (_Index + InputCoverage.Length + LookAhead.Length > _This.Length || _Index - Backtrack.Length < 0)
				return false;

			//проверяем содержит ли InputCoverage наш символ
			for (int i = 0; i < InputCoverage.Length; i++)
			{
				if (!InputCoverage[i].Contains(_This[_Index + i].ToInt32()))
					return false;
			}

			for (int i = 0; i < Backtrack.Length; i++)
			{
				// Backtrack entries run outward: entry 0 is checked against the character just
				// before the input.
				if (!Backtrack[i].Contains(_This[_Index - i - 1].ToInt32()))
					return false;
			}

			for (int i = 0; i < LookAhead.Length; i++)
			{
				if (!LookAhead[i].Contains(_This[_Index + InputCoverage.Length + i].ToInt32()))
					return false;
			}

			int startIndex = _Index;
			while (_Index < startIndex + InputCoverage.Length)
			{
				bool isApplied = false;
				foreach (var subst in Substitutions)
				{
					foreach (var exSubst in subst.Substitutions)
					{
						// Each nested rule is tried at the current index and may move it.
						if (exSubst.Substitute(_This, _Result, ref _Index))
						{
							isApplied = true;
							break;
						}
					}
					if (isApplied)
						break;
				}
				if (!isApplied)
				{
					_Result.Append(_This[_Index]);
					_Index++;
				}
			}
			// Net effect: the index becomes at least start plus input length, or further if a
			// nested rule consumed past the input. A start of 3 with 2 input sets gives 5.

			return true;
		}

		public System.Collections.Generic.IEnumerable<int> GetFirstSymbolsOfSubstitutions()
		{
			// Only the first input set is indexed, since a match always starts there.
			return InputCoverage[0];
		}
	}

	/// <summary>
	/// Type: 7
	/// </summary>
	protected class ExtensionSubstitution : ISubstitution
	{
		public ExtensionSubstitution(GSUB.LookupType _LookupType, ISubstitution[] _Substitutions)
		{
			LookupType = _LookupType;
			Substitutions = _Substitutions;
		}

		public GSUB.LookupType LookupType
		{get; private set;}

		public ISubstitution[] Substitutions
		{get; private set;}

		public bool Substitute(UIString _This, UIString _Result, ref int _Index)
		{
			foreach (var subst in Substitutions)
			{
				if (subst.Substitute(_This, _Result, ref _Index))
					return true;
			}
			return false;
		}

		public System.Collections.Generic.IEnumerable<int> GetFirstSymbolsOfSubstitutions()
		{
			foreach (var s in Substitutions)
				foreach (var i in s.GetFirstSymbolsOfSubstitutions())
					yield return i;
		}
	}

	protected interface ISubstitution
	{
		System.Collections.Generic.IEnumerable<int> GetFirstSymbolsOfSubstitutions();
		bool Substitute(UIString _This, UIString _Result, ref int _Index);
	}
}
