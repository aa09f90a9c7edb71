using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// The stake categories of one game or tournament kind and the one the player has chosen.
/// </summary>
public partial class Categories
{
	private readonly List<Category> m_Categories;
	private readonly Func<Category> m_Default;
	private readonly Func<Category> m_MaxPlayed;
	private Category m_Current;

	public Categories() : this(string.Empty, null, null)
	{
	}

	/// <summary>
	/// _Default and _MaxPlayed are asked each time no category was chosen yet; with _Sort the list
	/// is put in SortValue order.
	/// </summary>
	public Categories(string _Name, List<Category> _Categories, Func<Category> _Default, Func<Category> _MaxPlayed = null, bool _Sort = false)
	{
		Name = _Name;
		m_Categories = _Categories ?? new List<Category>();
		if (_Sort)
			m_Categories.Sort();
		m_Default = _Default;
		m_MaxPlayed = _MaxPlayed;
	}

	public string Name { get; private set; }

	public int Count { get { return m_Categories.Count; } }

	/// <summary>
	/// The default category, else the most played one, else the first of the list.
	/// </summary>
	public Category Default
	{
		get
		{
			Category category = m_Default != null ? m_Default() : null;
			if (category == null && m_MaxPlayed != null)
				category = m_MaxPlayed();
			return category ?? m_Categories.FirstOrDefault();
		}
	}

	/// <summary>
	/// The chosen category, or Default while none is chosen.
	/// </summary>
	public Category Current
	{
		get { return m_Current ?? Default; }
		set { m_Current = value; }
	}

	public List<Category> GetCategories()
	{
		return m_Categories;
	}

	public Category GetCategoryByID(string _ID)
	{
		return m_Categories.FirstOrDefault(_Category => _Category.ID == _ID);
	}
}
