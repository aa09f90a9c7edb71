using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

/// <summary>
/// Registration snapshot of one category of a multi-table tournament (MTT_GETACTIVEINFO): the room
/// the player would join, how full it is, its prize pool and the payout table it pays by.
/// </summary>
public class MTTRegistrationCategoryInfo
{
	public int  CategoryID;
	public int  Room;
	public int  RegisteredCount;
	public int  Capacity;
	public long PrizePool;
	public int  PayoutTableID;

	public MTTRegistrationCategoryInfo(XElement _Node)
	{
		CategoryID      = _Node.GetIntAttr("CATEGORY_ID");
		Room            = _Node.GetIntAttr("ROOM");
		RegisteredCount = _Node.GetIntAttr("REGISTERED");
		Capacity        = _Node.GetIntAttr("CAPACITY");
		PrizePool       = _Node.GetLongAttr("PRIZE_POOL", 0L);
		PayoutTableID   = _Node.GetIntAttr("PAYOUT_TABLE_ID");
	}

	public static MTTRegistrationCategoryInfo[] ParseAll(IEnumerable<XElement> _Nodes)
	{
		return _Nodes == null ? new MTTRegistrationCategoryInfo[0] : _Nodes.Select(_Node => new MTTRegistrationCategoryInfo(_Node)).ToArray();
	}
}
