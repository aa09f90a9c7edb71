using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

/// <summary>
/// Lobby stake category of a game, as the login response lists them. Categories order by their
/// SortValue (the smallest stake first).
/// </summary>
public abstract partial class Category : ICategory, IComparable<Category>
{
	public string ID { get; set; }

	public Buyin Buyin;

	/// <summary>
	/// Smallest balance that opens the category.
	/// </summary>
	public long MinBalance;

	protected Category()
	{
		ID = string.Empty;
	}

	protected Category(string _ID)
	{
		ID = _ID;
	}

	public abstract long SortValue { get; }

	public abstract string BetsString();

	public int CompareTo(Category _Other)
	{
		return _Other == null ? 1 : SortValue.CompareTo(_Other.SortValue);
	}

	/// <summary>
	/// A missing BUYIN node gives no buy-in.
	/// </summary>
	protected static Buyin ParseBuyin(XElement _Node)
	{
		return _Node != null ? new Buyin(_Node) : null;
	}

	/// <summary>
	/// Chip values from the VALUE of each CHIP node, smallest first.
	/// </summary>
	protected static long[] ParseAllChips(IEnumerable<XElement> _Chips)
	{
		if (_Chips == null)
			return new long[0];

		return _Chips.Select(_Chip => _Chip.GetLongAttr("VALUE", 0L)).OrderBy(_Value => _Value).ToArray();
	}

	/// <summary>
	/// Builds a T from each node through its XElement constructor and sorts the list by SortValue.
	/// </summary>
	public static List<Category> ParseAll<T>(IEnumerable<XElement> _Nodes) where T : Category
	{
		List<Category> categories = new List<Category>();
		if (_Nodes != null)
		{
			foreach (XElement node in _Nodes)
				categories.Add((T)Activator.CreateInstance(typeof(T), node));
		}
		return categories.OrderBy(_Category => _Category.SortValue).ToList();
	}

	public override string ToString()
	{
		return ID + " " + BetsString();
	}
}
