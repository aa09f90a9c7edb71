using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

/// <summary>
/// Snapshot of a hold'em desk as the server sends it on OBSERVE and at a new hand: the DESK child
/// of the given node, with PLACES seats, INGAME while a hand runs, POT, TIME (seconds a turn
/// lasts), AUTOREBUY (absent when the desk offers none), PLAYERS/PLAYER (RESERVED="1" ones only
/// hold a place), CARDS/CARD (the board) and PRIVATE/CARD (the account's pocket cards).
/// </summary>
public class PokerTableState
{
	public PokerTableState(XElement _Node, ulong _DeskId)
	{
		if (_Node == null)
			throw new Exception("Error in XML-response format: desk state not found");

		XElement desk = _Node.Element("DESK");
		if (desk == null)
			throw new Exception("Error in XML-response format: Node DESK not found");

		DeskId = _DeskId;

		int places = desk.GetIntAttr("PLACES", 0);
		SeatPlaces = Enumerable.Range(0, places).ToArray();
		GameInProgress = desk.GetBoolAttr("INGAME", false);
		TableMoney = desk.GetDoubleAttr("POT", 0d);
		Time = desk.GetFloatAttr("TIME", 0f);
		Dealer = desk.GetIntAttr("DEALER", -1);
		AutoRebuyEnabled = desk.Attribute("AUTOREBUY") != null ? desk.GetBoolAttr("AUTOREBUY") : (bool?)null;

		IEnumerable<XElement> players = desk.SelectElements("PLAYERS/PLAYER");
		Players = players.Where(_Player => _Player.GetIntAttr("RESERVED", 0) != 1)
			.Select(_Player => new PokerPlayerInfo(_Player)).ToList();
		ReservedPlaces = ReservedPlace.Parse(players);

		Cards = CardInfo.ParseAll(desk.SelectElements("CARDS/CARD"));
		XElement privateCards = desk.Element("PRIVATE");
		PrivateCards = privateCards != null ? CardInfo.ParseAll(privateCards.Elements("CARD")) : null;
	}

	public ulong DeskId { get; private set; }

	/// <summary>
	/// The server place numbers of the desk's seats.
	/// </summary>
	public int[] SeatPlaces { get; private set; }

	public List<PokerPlayerInfo> Players { get; private set; }

	public ReservedPlace[] ReservedPlaces { get; private set; }

	public bool GameInProgress { get; private set; }

	/// <summary>
	/// Chips in the pots.
	/// </summary>
	public double TableMoney { get; set; }

	/// <summary>
	/// Seconds a player has for a move.
	/// </summary>
	public float Time { get; private set; }

	public int Dealer { get; private set; }

	public bool? AutoRebuyEnabled { get; private set; }

	/// <summary>
	/// The open board cards.
	/// </summary>
	public CardInfo[] Cards { get; private set; }

	/// <summary>
	/// The account's pocket cards; null when the account holds none.
	/// </summary>
	public CardInfo[] PrivateCards { get; private set; }

}
