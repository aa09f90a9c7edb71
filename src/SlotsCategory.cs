/*
 * Slots table category whose bet levels are parsed from BETS/BET and sorted by amount. MinBet and
 * MaxBet come from the two ends of that sorted list, and categories sort by MinBet.
 */
using System;
using System.Xml.Linq;
using System.Collections.Generic;
using System.Linq;

public class SlotsCategory : Category
{
	public readonly SlotsBetInfo[] Bets;
	public readonly long MinBet;
	public readonly long MaxBet;

	public SlotsCategory(string _CategoryID) : base(_CategoryID)
	{
		// The ID-only constructor creates five zero-valued bets and leaves MinBet and MaxBet at 0.
		Bets = new SlotsBetInfo[5];
		for (int _Index = 0; _Index < 5; _Index++)
		{
			Bets[_Index] = new SlotsBetInfo();
		}
	}

	public SlotsCategory(XElement _Category)
	{
		if (_Category == null)
		{
			throw new Exception("Error in XML-response format: Node not found");
		}
		ID = _Category.GetStrAttr("ID", string.Empty);
		Buyin = ParseBuyin(_Category.SelectSingleElement("BUYIN"));
		// A missing BALANCE_MIN defaults to long.MaxValue.
		MinBalance = _Category.GetLongAttr("BALANCE_MIN", long.MaxValue);
		
		Bets = ParseAllBets(_Category.SelectElements("BETS/BET"));
		// With no bets both limits are 0; amounts 50, 10 and 20 give 10 and 50.
		MinBet = Bets.Length > 0 ? Bets[0].Amount : 0L;
		MaxBet = Bets.Length > 0 ? Bets[Bets.Length - 1].Amount : 0L;
	}

	public override long SortValue { get { return MinBet; } }

	public override string BetsString()
	{
		return Utility.TwoBetsString(MinBet, MaxBet);
	}

	private static SlotsBetInfo[] ParseAllBets(IEnumerable<XElement> _Bets)
	{
		List<SlotsBetInfo> _Infos = new List<SlotsBetInfo>();
		if (_Bets != null)
		{
			foreach (XElement _Bet in _Bets)
			{
				// Null elements are skipped because SlotsBetInfo throws on null.
				if (_Bet != null)
				{
					_Infos.Add(new SlotsBetInfo(_Bet));
				}
			}
		}
		return _Infos.OrderBy(_Bet => _Bet.Amount).ToArray();
	}
}
