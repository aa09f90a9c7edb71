/*
 * Extension methods that read typed values out of LINQ to XML trees. They select elements by
 * slash-separated path, check how many children of a name exist against an Occurs bound, and get
 * int, long, ulong, float, double, bool, string, enum and DateTime values from child element text
 * or from attributes. Most getters come in pairs: a strict form that throws when the child or
 * attribute is missing or its text does not parse, and a form that returns a supplied default for
 * a null node, a missing child or attribute, or unparsable text. When an Occurs is passed, its
 * quantity check runs before any value is read and throws even in the defaulting forms.
 */
using System;
using System.Globalization;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;


public static class ExtensionXElement
{
	/// <summary>
	/// Walks the path one level at a time over every match, not just the first, so "a/b" yields
	/// every b under every a child. The query is lazy and is evaluated only when enumerated or
	/// counted.
	/// </summary>
	public static IEnumerable<XElement> SelectElements(this XContainer _Element, string _Path, Occurs _Occurs = null)
	{
		IEnumerable<XElement> result = null;
		foreach (string nodeName in _Path.Split('/'))
		{
			// Empty segments are skipped, so leading, trailing or doubled slashes such as "/a//b/"
			// act like "a/b".
			if (!string.IsNullOrEmpty(nodeName))
			{
				if (result == null)
				{
					result = _Element.Elements(nodeName);
				}
				else
				{
					result = result.Elements(nodeName);
				}
			}
		}
		// The count check enumerates the query once here, and the caller enumerates it again when
		// reading the results.
		if (_Occurs != null)
		{
			AssertQuantityElements(_Path, result, _Occurs);
		}
		return result;
	}

	public static XElement SelectSingleElement(this XContainer _Element, string _Path, Occurs _Occurs = null)
	{
		XElement result = null;
		// Without an Occurs this follows only the first match at each level, so if the first a has
		// no b the result is null even when a later a has one.
		if (_Occurs == null)
		{
			foreach (string nodeName in _Path.Split('/'))
			{
				if (!string.IsNullOrEmpty(nodeName))
				{
					if (result == null)
					{
						result = _Element.Element(nodeName);
					}
					else
					{
						result = result.Element(nodeName);
					}
				}
			}
		}
		else
		{
			// With an Occurs the search covers all branches and takes the first match overall,
			// after the count of all matches has been checked.
			result = _Element.SelectElements(_Path, _Occurs).FirstOrDefault();
		}
		return result;
	}

	public static void AssertQuantityElements(string _Path, IEnumerable<XElement> _Elements, Occurs _Occurs)
	{
		if (_Occurs != null)
		{
			int count = _Elements.Count();
			// Min and Max are both inclusive: with Min 1 and Max 1, zero or two matches throw and
			// exactly one passes.
			if (count < _Occurs.Min || count > _Occurs.Max)
			{
				throw new Exception(string.Format("Error in XML-response format: Invalid quantity of nodes '{0}' - {1}", _Path, count));
			}
		}
	}

	/// <summary>
	/// Counts only direct children with this name, unlike the path-based overload, which counts
	/// whatever its element sequence yields.
	/// </summary>
	public static void AssertQuantityElements(this XContainer _Element, string _Name, Occurs _Occurs)
	{
		if (_Occurs != null)
		{
			var allElements = _Element.Elements(_Name);
			int count = allElements.Count();
			if (count < _Occurs.Min || count > _Occurs.Max)
			{
				throw new Exception(string.Format("Error in XML-response format: Invalid quantity of nodes '{0}' - {1}", _Name, count));
			}
		}
	}

	public static IEnumerable<XElement> GetElementsSubArray(this XElement _Node, XName _Name)
	{
		// A null node or a missing child yields an empty array rather than null, so callers can
		// iterate the result without checks.
		XElement node = _Node == null ? null : _Node.Element(_Name);
		return node == null ? new XElement[0] : (IEnumerable<XElement>)node.Elements();
	}

	// Integer
	public static int GetIntValue(this XElement _Node, string _Name, Occurs _Occurs = null)
	{
		if (_Occurs != null)
		{
			AssertQuantityElements(_Node, _Name, _Occurs);
		}

		var child = _Node.Element(_Name);
		if (child == null)
		{
			throw new Exception(string.Format("Error in XML-response format: Node '{0}' must have '{1}' node", _Node.Name, _Name));
		}

		// int.Parse is given no culture, so it uses the current culture, and it throws on empty,
		// non-numeric or out-of-range text.
		return int.Parse(child.Value);
	}

	public static int GetIntValue(this XElement _Node, string _Name, int _Default, Occurs _Occurs = null)
	{
		// A null node returns the default before the Occurs check, so no count is checked for a
		// null node.
		if (_Node == null)
		{
			return _Default;
		}

		if (_Occurs != null)
		{
			AssertQuantityElements(_Node, _Name, _Occurs);
		}

		var child = _Node.Element(_Name);
		if (child == null)
		{
			return _Default;
		}
		int result;
		// Any text TryParse rejects, including overflow such as "3000000000" for an int, gives the
		// default instead of throwing.
		return int.TryParse(child.Value, out result) ? result : _Default;
	}


	// Long
	public static long GetLongValue(this XElement _Node, string _Name, Occurs _Occurs = null)
	{
		if (_Occurs != null)
		{
			AssertQuantityElements(_Node, _Name, _Occurs);
		}

		var child = _Node.Element(_Name);
		if (child == null)
		{
			throw new Exception(string.Format("Error in XML-response format: Node '{0}' must have '{1}' node", _Node.Name, _Name));
		}
		return long.Parse(child.Value);
	}

	public static long GetLongValue(this XElement _Node, string _Name, long _Default, Occurs _Occurs = null)
	{
		if (_Node == null)
		{
			return _Default;
		}

		if (_Occurs != null)
		{
			AssertQuantityElements(_Node, _Name, _Occurs);
		}

		var child = _Node.Element(_Name);
		if (child == null)
		{
			return _Default;
		}
		long result;
		return long.TryParse(child.Value, out result) ? result : _Default;
	}


	// Long Attributes
	public static long GetLongAttr(this XElement _Node, string _Name)
	{
		var attr = _Node.Attribute(_Name);
		if (attr == null)
		{
			throw new Exception(string.Format("Error in XML-response format: Node '{0}' must have '{1}' attribute", _Node.Name, _Name));
		}
		// Unlike the double and float readers, the integer attribute readers pass no culture, so
		// parsing follows the current culture.
		return long.Parse(attr.Value);
	}

	public static long GetLongAttr(this XElement _Node, string _Name, long _Default)
	{
		if (_Node == null)
		{
			return _Default;
		}
		var attr = _Node.Attribute(_Name);
		if (attr == null)
		{
			return _Default;
		}
		long result;
		return long.TryParse(attr.Value, out result) ? result : _Default;
	}


	// ULong
	public static ulong GetULongAttr(this XElement _Node, string _Name)
	{
		var attr = _Node.Attribute(_Name);
		if (attr == null)
		{
			throw new Exception(string.Format("Error in XML-response format: Node '{0}' must have '{1}' attribute", _Node.Name, _Name));
		}
		// A negative value such as "-1" is outside the ulong range, so it throws here and gives
		// the default in the overload below.
		return ulong.Parse(attr.Value);
	}

	public static ulong GetULongAttr(this XElement _Node, string _Name, ulong _Default)
	{
		if (_Node == null)
		{
			return _Default;
		}
		var attr = _Node.Attribute(_Name);
		if (attr == null)
		{
			return _Default;
		}
		ulong result;
		return ulong.TryParse(attr.Value, out result) ? result : _Default;
	}


	// Double Attribute
	public static double GetDoubleAttr(this XElement _Node, string _Name)
	{
		var attr = _Node.Attribute(_Name);
		if (attr == null)
		{
			throw new Exception(string.Format("Error in XML-response format: Node '{0}' must have '{1}' attribute", _Node.Name, _Name));
		}
		// Invariant culture makes "." the decimal separator whatever the machine locale is.
		return double.Parse(attr.Value, CultureInfo.InvariantCulture);
	}

	public static double GetDoubleAttr(this XElement _Node, string _Name, double _Default)
	{
		if (_Node == null)
		{
			return _Default;
		}
		var attr = _Node.Attribute(_Name);
		if (attr == null)
		{
			return _Default;
		}
		double result;
		// NumberStyles.Any also allows thousands separators, so under invariant culture "1,5"
		// parses as 15, not 1.5.
		return double.TryParse(attr.Value, NumberStyles.Any, CultureInfo.InvariantCulture, out result) ? result : _Default;
	}


	// Integer Attribute
	public static int GetIntAttr(this XElement _Node, string _Name)
	{
		var attr = _Node.Attribute(_Name);
		if (attr == null)
		{
			throw new Exception(string.Format("Error in XML-response format: Node '{0}' must have '{1}' attribute", _Node.Name, _Name));
		}
		return int.Parse(attr.Value);
	}

	public static int GetIntAttr(this XElement _Node, string _Name, int _Default)
	{
		if (_Node == null)
		{
			return _Default;
		}
		var attr = _Node.Attribute(_Name);
		if (attr == null)
		{
			return _Default;
		}
		int result;
		return int.TryParse(attr.Value, out result) ? result : _Default;
	}


	// Boolean Attribute
	public static bool GetBoolAttr(this XElement _Node, string _Name)
	{
		var attr = _Node.Attribute(_Name);
		if (attr == null)
		{
			throw new Exception(string.Format("Error in XML-response format: Node '{0}' must have '{1}' attribute", _Node.Name, _Name));
		}
		// Booleans are stored as integers: only 1 is true, any other integer such as 0 or 2 is
		// false, and text like "true" throws.
		return int.Parse(attr.Value) == 1;
	}

	public static bool GetBoolAttr(this XElement _Node, string _Name, bool _Default)
	{
		if (_Node == null)
		{
			return _Default;
		}
		var attr = _Node.Attribute(_Name);
		if (attr == null)
		{
			return _Default;
		}
		int result;
		// Text that is not an integer, such as "true", gives the default; an integer other than 1
		// gives false.
		return int.TryParse(attr.Value, out result) ? result == 1 : _Default;
	}




	// Boolean Values
	public static bool GetBoolValue(this XElement _Node, string _Name, Occurs _Occurs = null)
	{
		if (_Occurs != null)
		{
			AssertQuantityElements(_Node, _Name, _Occurs);
		}

		var child = _Node.Element(_Name);
		if (child == null)
		{
			throw new Exception(string.Format("Error in XML-response format: Node '{0}' must have '{1}' attribute", _Node.Name, _Name));
		}
		// Same 1-means-true rule as the attribute form, applied to the child element's text.
		return int.Parse(child.Value) == 1;
	}

	public static bool GetBoolValue(this XElement _Node, string _Name, bool _Default, Occurs _Occurs = null)
	{
		if (_Node == null)
		{
			return _Default;
		}

		if (_Occurs != null)
		{
			AssertQuantityElements(_Node, _Name, _Occurs);
		}

		var child = _Node.Element(_Name);
		if (child == null)
		{
			return _Default;
		}
		int result;
		return int.TryParse(child.Value, out result) ? result == 1 : _Default;
	}



	// String Attribute
	public static string GetStrAttr(this XElement _Node, string _Name)
	{
		var attr = _Node.Attribute(_Name);
		if (attr == null)
		{
			throw new Exception(string.Format("Error in XML-response format: Node '{0}' must have '{1}' attribute", _Node.Name, _Name));
		}
		return attr.Value;
	}

	public static string GetStrAttr(this XElement _Node, string _Name, string _Default)
	{
		if (_Node == null)
		{
			return _Default;
		}
		var attr = _Node.Attribute(_Name);
		if (attr == null)
		{
			return _Default;
		}
		return attr.Value;
	}

	public static T GetEnumAttr<T>(this XElement _Node, string _Name, bool _IgnoreCase = false)
	{
		// The enum name match is case-sensitive unless _IgnoreCase is set, and an unknown name
		// throws.
		return (T)Enum.Parse(typeof(T), GetStrAttr(_Node, _Name), _IgnoreCase);
	}

	public static T GetEnumAttr<T>(this XElement _Node, string _Name, T _Default, bool _IgnoreCase = false)
	{
		try
		{
			// A missing attribute falls back to the default's own name, which parses back to the
			// default; any failure, including an unknown name, is caught and returns _Default.
			return (T)Enum.Parse(typeof(T), GetStrAttr(_Node, _Name, _Default.ToString()), _IgnoreCase);
		}
		catch
		{
			return _Default;
		}
	}


	// String Values
	public static string GetStrValue(this XElement _Node, string _Name, Occurs _Occurs = null)
	{
		if (_Occurs != null)
		{
			AssertQuantityElements(_Node, _Name, _Occurs);
		}

		var child = _Node.Element(_Name);
		if (child == null)
		{
			throw new Exception(string.Format("Error in XML-response format: Node '{0}' must have '{1}' node", _Node.Name, _Name));
		}
		return child.Value;
	}

	public static string GetStrValue(this XElement _Node, string _Name, string _Default, Occurs _Occurs = null)
	{
		if (_Node == null)
		{
			return _Default;
		}

		if (_Occurs != null)
		{
			AssertQuantityElements(_Node, _Name, _Occurs);
		}

		var child = _Node.Element(_Name);
		if (child == null)
		{
			return _Default;
		}
		return child.Value;
	}

	public static T GetEnumValue<T>(this XElement _Node, string _Name, Occurs _Occurs = null)
	{
		return (T)Enum.Parse(typeof(T), GetStrValue(_Node, _Name, _Occurs));
	}

	/// <summary>
	/// Like the attribute version, an unknown enum name yields the default.
	/// </summary>
	public static T GetEnumValue<T>(this XElement _Node, string _Name, T _Default, Occurs _Occurs = null)
	{
		// The lookup and Occurs check sit outside the try, so a failed quantity check still throws
		// while only an unparsable name returns the default.
		string value = GetStrValue(_Node, _Name, _Default.ToString(), _Occurs);
		try
		{
			return (T)Enum.Parse(typeof(T), value);
		}
		catch
		{
			return _Default;
		}
	}


	// Float Attributes
	public static float GetFloatAttr(this XElement _Node, string _Name)
	{
		var attr = _Node.Attribute(_Name);
		if (attr == null)
		{
			throw new Exception(string.Format("Error in XML-response format: Node '{0}' must have '{1}' attribute", _Node.Name, _Name));
		}
		// float.Parse with invariant culture here matches GetDoubleAttr, so "." is the decimal
		// separator.
		return float.Parse(attr.Value, CultureInfo.InvariantCulture);
	}

	public static float GetFloatAttr(this XElement _Node, string _Name, float _Default)
	{
		if (_Node == null)
		{
			return _Default;
		}
		var attr = _Node.Attribute(_Name);
		if (attr == null)
		{
			return _Default;
		}
		float result;
		// As in GetDoubleAttr, NumberStyles.Any lets thousands separators and other symbols
		// through before falling back to the default.
		return float.TryParse(attr.Value, NumberStyles.Any, CultureInfo.InvariantCulture, out result) ? result : _Default;
	}


	// DateTime Attributes
	public static DateTime GetDateTimeAttr(this XElement _Node, string _Name, DateTime _Default)
	{
		if (_Node == null)
		{
			return _Default;
		}
		var attr = _Node.Attribute(_Name);
		if (attr == null)
		{
			return _Default;
		}

		long longTicks = 0;
		// Text that parses as a long is handed to Utility.DateTimeFromUnixMilliseconds and the
		// result is converted to local time, so a plain digit string such as "5000" never reaches
		// the text parse below.
		if (long.TryParse(attr.Value, out longTicks))
		{
			return Utility.DateTimeFromUnixMilliseconds(longTicks).ToLocalTime();
		}

		DateTime dateTimeResult = _Default;
		// Other text is parsed with DateTime.TryParse under the current culture, and a failure
		// returns the default.
		return DateTime.TryParse(attr.Value, out dateTimeResult) ? dateTimeResult : _Default;
	}


	public static DateTime GetDateTimeValue(this XElement _Node, string _Name, DateTime _Default, Occurs _Occurs = null)
	{
		if (_Node == null)
		{
			return _Default;
		}

		if (_Occurs != null)
		{
			AssertQuantityElements(_Node, _Name, _Occurs);
		}

		var valueElement = _Node.Element(_Name);
		if (valueElement == null)
		{
			return _Default;
		}

		long longTicks = 0;
		// Same order as the attribute form: an integer is tried first and converted to local time,
		// then the text is parsed with the current culture.
		if (long.TryParse(valueElement.Value, out longTicks))
		{
			return Utility.DateTimeFromUnixMilliseconds(longTicks).ToLocalTime();
		}

		DateTime dateTimeResult = _Default;
		return DateTime.TryParse(valueElement.Value, out dateTimeResult) ? dateTimeResult : _Default;
	}
}
