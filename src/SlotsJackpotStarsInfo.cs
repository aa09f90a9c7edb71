/*
 * Stars landed at a reel offset, either given directly or read from the OFFSET, REEL and VALUE
 * attributes, with missing ones read as 0.
 */
using System.Xml.Linq;

public class SlotsJackpotStarsInfo
{
	public readonly int Offset;
	public readonly int Reel;
	public readonly long Stars;

	public SlotsJackpotStarsInfo(int _Offset, int _Reel, long _Stars)
	{
		Offset = _Offset;
		Reel = _Reel;
		Stars = _Stars;
	}

	public SlotsJackpotStarsInfo(XElement _Node)
	{
		Offset = _Node.GetIntAttr("OFFSET", 0);
		Reel = _Node.GetIntAttr("REEL", 0);
		Stars = _Node.GetLongAttr("VALUE", 0);
	}
}
