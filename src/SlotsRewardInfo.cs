/*
 * Reward amounts for payout, remaining reveals and extra reveals. They are either given directly
 * with defaults of 0 or read from the PAYOUT, REVEALS_LEFT and EXTRA_REVEALS attributes, and
 * ParseAll maps each node in order.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

public class SlotsRewardInfo
{
	public readonly long Payout;
	public readonly int Reveals;
	public readonly int ExtraReveals;

	public SlotsRewardInfo(long _Payout = 0, int _Reveals = 0, int _ExtraReveals = 0)
	{
		Payout = _Payout;
		Reveals = _Reveals;
		ExtraReveals = _ExtraReveals;
	}

	public SlotsRewardInfo(XElement _Node)
	{
		Payout = _Node.GetLongAttr("PAYOUT", 0);
		Reveals = _Node.GetIntAttr("REVEALS_LEFT", 0);
		ExtraReveals = _Node.GetIntAttr("EXTRA_REVEALS", 0);
	}

	public static SlotsRewardInfo[] ParseAll(IEnumerable<XElement> _Nodes)
	{
		return _Nodes.Select(_Node => new SlotsRewardInfo(_Node)).ToArray();
	}
}
