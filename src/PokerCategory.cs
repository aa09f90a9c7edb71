/*
 * Holds one poker lobby category: its blinds, seat count, buy-in, minimum balance and pro flag. It
 * is built from plain values or from an XML node and sorts by small blind.
 */
using System;
using System.Xml.Linq;

public class PokerCategory : Category
{
	public long SmallBlind;
	public long BigBlind;
	
	public int Places;

	public bool IsPro;
		
	//----------------------------------------------------------------------
	
	public PokerCategory(string _ID, long _SmallBlind, long _BigBlind, int _Places, Buyin _Buyin, long _MinBalance, bool _IsPro)
	{
		ID = _ID;
		SmallBlind = _SmallBlind;
		BigBlind = _BigBlind;
		Places = _Places;
		Buyin = _Buyin;
		MinBalance = _MinBalance;
		IsPro = _IsPro;
	}
	
	public PokerCategory(XElement _Category)
	{
		if (_Category == null)
		{
			throw new Exception("Error in XML-response format: Node not found");
		}

		// The fallback ID argument is evaluated on every call, so the shared IDs counter goes up
		// even when the node has its own ID.
		ID = _Category.GetStrAttr("ID", (IDs++).ToString());
		SmallBlind = _Category.GetLongAttr("MINBET");
		BigBlind = _Category.GetLongAttr("MAXBET");
		Places = _Category.GetIntAttr("PLACES", 0);
		Buyin = new Buyin(_Category);
		// A missing BALANCE_MIN gives long.MaxValue, and categories read from XML are never pro.
		MinBalance = _Category.GetLongAttr("BALANCE_MIN", long.MaxValue);
		IsPro = false;
	}
	
	//----------------------------------------------------------------------

	public PokerCategory(string _ID) : base(_ID)
	{
	}

	private static int IDs = 0;
	
	//----------------------------------------------------------------------
	
	public override long SortValue
	{
		get { return SmallBlind; }
	}
	
	//----------------------------------------------------------------------
	
	public override string BetsString()
	{
		// Pro categories show a localized label in place of the blinds.
		return IsPro
			? Language.Get("LOBBY_POKER_TABLE_PRO_CATEGORY").ToUpperInvariant()
			: Utility.TwoBetsString(SmallBlind, BigBlind);
	}
}
