/*
 * Per-reel spin state read from XML: the FALL offset plus hold, acceleration and expanding-wild
 * flags, which are 0 or false when absent. ParseAll keeps the order of the nodes.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
 
public class SlotsReelInfo
{
	public readonly int Offset;
	public readonly bool Holded;
	public readonly bool Accelerated;
	public readonly bool ExpandingWild;
	
	public SlotsReelInfo(XElement _Node)
	{
		Offset = _Node.GetIntAttr("FALL", 0);
		Holded = _Node.GetBoolAttr("HOLD", false);
		Accelerated = _Node.GetBoolAttr("ACCELERATED", false);
		ExpandingWild = _Node.GetBoolAttr("EXPANDING_WILD", false);
	}

	public static SlotsReelInfo[] ParseAll(IEnumerable<XElement> _Nodes)
	{
		return _Nodes.Select(_Node => new SlotsReelInfo(_Node)).ToArray();
	}
}
