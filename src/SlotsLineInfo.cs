/*
 * Builds a win line from XML, keeping the OFFSETS string as ID and parsing it into Offsets. It
 * also reads the length, multiplier, payout and matched symbol.
 */
using System.Xml.Linq;
using System.Collections.Generic;
using System.Linq;

public class SlotsLineInfo
{
	public readonly string ID;
	public readonly int[] Offsets;
	public readonly int Length;
	public readonly int Multiplier;
	public readonly long Payout;
	public readonly SlotsItemInfo SlotsItemInfo;

	public SlotsLineInfo(XElement _Node)
	{
		ID = _Node.GetStrAttr("OFFSETS", string.Empty);
		Length = _Node.GetIntAttr("LENGTH", 0);
		Multiplier = _Node.GetIntAttr("MULTIPLIER", 0);
		Payout = _Node.GetLongAttr("PAYOUT", 0);
		// An empty SYMBOL leaves the item's symbol and type at their defaults.
		SlotsItemInfo = new SlotsItemInfo(_Node.GetStrAttr("SYMBOL"));

		Offsets = SlotsUtils.ParseOffsets(ID);
	}
	
	public static SlotsLineInfo[] ParseAll(IEnumerable<XElement> _Nodes)
	{
		return _Nodes.Select(_Node => new SlotsLineInfo(_Node)).ToArray();
	}
}
