/*
 * Describes one desk type of a shootout tournament read from XML: its level, type, buy-ins and
 * awards for places one to five. ParseAll turns a sequence of such elements into a dictionary
 * keyed and ordered by desk type, and PlaceAwardText formats one award for display.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;

public class ShootoutTournamentDeskType
{
	public int Round;

	public DeskType Type;

	public float BuyIn;

	public float[] PlaceAward;

	public float GoldBuyIn;

	public ShootoutTournamentDeskType(XElement _DeskType)
	{
		Round = _DeskType.GetIntAttr("TN_LEVEL");
		Type = (DeskType)_DeskType.GetIntAttr("TN_TYPE");
		BuyIn = _DeskType.GetFloatAttr("TN_BUYIN");
		PlaceAward = new float[5]
		{
			_DeskType.GetFloatAttr("TN_FIRST"),
			_DeskType.GetFloatAttr("TN_SECOND"),
			_DeskType.GetFloatAttr("TN_THIRD"),
			_DeskType.GetFloatAttr("TN_FOURTH"),
			_DeskType.GetFloatAttr("TN_FIFTH")
		};
		GoldBuyIn = _DeskType.GetFloatAttr("TN_GOLD_BUYIN");
	}

	/// <summary>
	/// A null sequence throws, and two elements with the same TN_TYPE make SortedDictionary.Add
	/// throw, so each desk type may appear only once.
	/// </summary>
	public static SortedDictionary<DeskType, ShootoutTournamentDeskType> ParseAll(IEnumerable<XElement> _Info)
	{
		if (_Info == null)
		{
			throw new Exception("Error in XML-response format: ShootoutTournament not found");
		}
		SortedDictionary<DeskType, ShootoutTournamentDeskType> sortedDictionary = new SortedDictionary<DeskType, ShootoutTournamentDeskType>();
		foreach (XElement item in _Info)
		{
			ShootoutTournamentDeskType shootoutTournamentDeskType = new ShootoutTournamentDeskType(item);
			sortedDictionary.Add(shootoutTournamentDeskType.Type, shootoutTournamentDeskType);
		}
		return sortedDictionary;
	}

	/// <summary>
	/// Place is zero-based, 0 to 4; an index outside that range or an award of zero or less gives
	/// an empty string.
	/// </summary>
	public string PlaceAwardText(int _Place)
	{
		if (_Place < 0 || _Place >= PlaceAward.Length)
		{
			return string.Empty;
		}
		if (PlaceAward[_Place] <= 0f)
		{
			return string.Empty;
		}
		return Utility.ToDisplayCurrencyString(PlaceAward[_Place], false, false, true, true, false);
	}
}
