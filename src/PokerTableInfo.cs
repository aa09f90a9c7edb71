using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

/// <summary>
/// A hold'em or omaha desk as the lobby lists it.
/// </summary>
public class PokerTableInfo : TableInfo
{
	/// <summary>
	/// Small and big blind.
	/// </summary>
	public long MinBet;
	public long MaxBet;

	public PokerSpeedType Speed;

	/// <summary>
	/// Average pot of the last hands.
	/// </summary>
	public double AveragePot;

	/// <summary>
	/// Share of each pot the house takes, 0.05 for 5%.
	/// </summary>
	public double Rake;

	public PokerPartyType PartyType;

	public PokerTableInfo()
	{
	}

	public PokerTableInfo(XElement _Table, GameID _GameID) : base(_GameID, _Table)
	{
		Places = _Table.GetIntAttr("PLACES", 0);
		MinBet = _Table.GetLongAttr("MINBET", 0L);
		MaxBet = _Table.GetLongAttr("MAXBET", MinBet * 2);
		Speed = (PokerSpeedType)_Table.GetIntAttr("SPEED", 0);
		AveragePot = _Table.GetDoubleAttr("AVGPOT", 0d);
		Rake = _Table.GetDoubleAttr("RAKE", 0d);
		Private = _Table.GetBoolAttr("PRIVATE", false);
		IsVip = _Table.GetBoolAttr("VIP", false);
		IsPro = _Table.GetBoolAttr("PRO", false);
		IsFinalDesk = _Table.GetBoolAttr("FINAL", false);
		PartyType = (PokerPartyType)_Table.GetIntAttr("PARTYTYPE", 0);
		IsParty = PartyType != PokerPartyType.None;
		YourBuyIn = _Table.GetDoubleAttr("YOUR_BUYIN", 0d);
		Buyin = new Buyin(_Table);
		ReservedPlaces = ReservedPlace.Parse(_Table.SelectElements("PLAYERS/PLAYER")) ?? new ReservedPlace[0];
	}

	public override string BlindsToString()
	{
		return Utility.TwoBetsString(MinBet, MaxBet);
	}

	public string SpeedToString()
	{
		return Language.Get(Speed == PokerSpeedType.FAST ? "LOBBY_POKER_TABLE_FAST" : "LOBBY_POKER_TABLE_NORMAL");
	}

	/// <summary>
	/// The layout seats (0 to 8, seat 4 at the bottom) a desk of _Places players uses, in layout
	/// order round the table. They are the first _Places of the fill order: 3 places use seats 1,
	/// 4 and 7; 5 places seats 0, 4, 8, 2 and 6; any other count the first of all nine.
	/// </summary>
	public static List<int> GetSeatIndices(int _Places)
	{
		List<int> fillOrder;
		switch (_Places)
		{
			case 3:
				fillOrder = new List<int> { 1, 4, 7 };
				break;
			case 5:
				fillOrder = new List<int> { 0, 4, 8, 2, 6 };
				break;
			default:
				fillOrder = new List<int> { 0, 4, 8, 2, 6, 1, 7, 3, 5 };
				break;
		}
		return fillOrder.Take(_Places).OrderBy(_Seat => _Seat).ToList();
	}
}
