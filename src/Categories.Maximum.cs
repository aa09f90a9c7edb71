using System.Linq;

/// <summary>
/// The highest category the player has reached: the best one the balance opens (MinBalance) or the
/// one of a table the player sat at. A balance that opens a higher one announces it once.
/// </summary>
public partial class Categories
{
	private Category m_Maximum;

	/// <summary>
	/// Returns the category the balance newly opens above the maximum reached, or null. The first
	/// balance seen only sets the maximum.
	/// </summary>
	public Category TryChangeMaximum(double _Balance)
	{
		Category best = m_Categories.Where(_Category => _Category.MinBalance <= _Balance).OrderBy(_Category => _Category.SortValue).LastOrDefault();
		if (best == null)
			return null;
		if (m_Maximum == null)
		{
			m_Maximum = best;
			return null;
		}
		if (best.SortValue <= m_Maximum.SortValue)
			return null;
		m_Maximum = best;
		return best;
	}

	/// <summary>
	/// Sitting at a table raises the maximum to the category of its buy-in, so it is not announced
	/// later.
	/// </summary>
	public void TryChangeMaximum(Buyin _Buyin)
	{
		if (_Buyin == null)
			return;
		Category category = m_Categories.FirstOrDefault(_Category => _Category.Buyin != null && _Category.Buyin.MinBuyin == _Buyin.MinBuyin && _Category.Buyin.MaxBuyin == _Buyin.MaxBuyin);
		if (category != null && (m_Maximum == null || category.SortValue > m_Maximum.SortValue))
			m_Maximum = category;
	}
}
