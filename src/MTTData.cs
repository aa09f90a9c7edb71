using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

/// <summary>
/// The player's multi-table tournament state from login: the registration status with its category
/// and the payout tables the categories refer to by ID.
/// </summary>
public class MTTData
{
	/// <summary>
	/// One row of a payout table: the places from PlaceMin to PlaceMax share Percent of the prize
	/// pool (a fraction, so 0.25 pays a quarter).
	/// </summary>
	public class Payout
	{
		public int   PlaceMin;
		public int   PlaceMax;
		public float Percent;

		public Payout(XElement _Node)
		{
			PlaceMin = _Node.GetIntAttr("PLACE_MIN");
			PlaceMax = _Node.GetIntAttr("PLACE_MAX", PlaceMin);
			Percent  = _Node.GetFloatAttr("PERCENT");
		}
	}

	/// <summary>
	/// A payout table: its rows ordered by first place.
	/// </summary>
	public class PayoutTable
	{
		public int      ID;
		public Payout[] OrderedPayouts;

		/// <summary>
		/// The last paid place, 0 for a table without rows.
		/// </summary>
		public int RewardedPlaces => OrderedPayouts.Length == 0 ? 0 : OrderedPayouts.Max(_Payout => _Payout.PlaceMax);

		public PayoutTable(XElement _Node)
		{
			ID             = _Node.GetIntAttr("ID");
			OrderedPayouts = _Node.Elements("PAYOUT").Select(_Row => new Payout(_Row)).OrderBy(_Row => _Row.PlaceMin).ToArray();
		}

		public static List<PayoutTable> ParseAll(IEnumerable<XElement> _Nodes)
		{
			List<PayoutTable> tables = new List<PayoutTable>();
			if (_Nodes == null)
				return tables;
			foreach (XElement node in _Nodes)
				tables.Add(new PayoutTable(node));
			return tables;
		}
	}

	private readonly Dictionary<int, PayoutTable> m_Payouts = new Dictionary<int, PayoutTable>();

	public MTTStatus Status { get; private set; } = MTTStatus.NOT_REGISTERED;

	/// <summary>
	/// The category the player is registered in or plays; empty when not registered.
	/// </summary>
	public string CategoryID { get; private set; } = string.Empty;

	public void SetStatus(MTTStatus _Status, string _CategoryID)
	{
		Status     = _Status;
		CategoryID = _CategoryID ?? string.Empty;
	}

	/// <summary>
	/// Replaces the known tables; a later table with the same ID wins.
	/// </summary>
	public void SetPayouts(IEnumerable<PayoutTable> _Tables)
	{
		m_Payouts.Clear();
		foreach (PayoutTable table in _Tables)
			m_Payouts[table.ID] = table;
	}

	/// <summary>
	/// Null when no table has that ID.
	/// </summary>
	public PayoutTable GetPayoutTable(int _ID)
	{
		PayoutTable table;
		return m_Payouts.TryGetValue(_ID, out table) ? table : null;
	}
}
