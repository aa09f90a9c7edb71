/*
 * Holds one bet level read from a BET element's AMOUNT and STARS attributes, each defaulting to 0;
 * a null element throws.
 */
using System;
using System.Xml.Linq;

public class SlotsBetInfo
{
	public long Amount;
	public long Stars;

	public SlotsBetInfo()
	{
	}

	public SlotsBetInfo(XElement _Bet)
	{
		if (_Bet == null)
		{
			throw new Exception("Error in XML-response format: Node BET not found");
		}
		Amount = _Bet.GetLongAttr("AMOUNT", 0L);
		Stars = _Bet.GetLongAttr("STARS", 0L);
	}
}
