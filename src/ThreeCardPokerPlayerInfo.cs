/*
 * Keeps a player's three-card poker state (seat, bets, hand, flags and decision), parsed from a
 * server player node or copied from another instance.
 */
using System.Xml.Linq;
using UnityEngine;

public class ThreeCardPokerPlayerInfo : PlayerInfo
{
	[System.Xml.Serialization.XmlType("ThreeCardPokerDecisionType")]
	public enum DecisionType
	{
		NONE,
		PLAY,
		FOLD,
	}

	public TCPokerHandInfo Hand;

	public TCPokerBetSet BetSet;


	public bool Active;
	public bool Confirmed;

	public DecisionType Decision;



	public ThreeCardPokerPlayerInfo()
		: base()
	{
	}

	public ThreeCardPokerPlayerInfo(XElement _Player)
		: base(_Player)
	{
		// D_PLACE is one-based and Place is zero-based, so a missing attribute yields -1.
		Place = _Player.GetIntAttr("D_PLACE", 0) - 1;

		BetSet = TCPokerBetSet.Parse(_Player.SelectSingleElement("BETS"));
		Hand = TCPokerHandInfo.Parse(_Player.SelectSingleElement("HAND"));

		Confirmed = _Player.GetBoolAttr("CONFIRMED");
		Active = _Player.GetBoolAttr("ACTIVE");

		XElement decisionNode = _Player.SelectSingleElement("DECISIONS/DECISION");
		// Without a DECISIONS/DECISION node, Decision keeps its default NONE.
		if (decisionNode != null)
			Decision = decisionNode.GetEnumAttr<DecisionType>("TYPE", DecisionType.NONE);
	}

	public override bool CopyFrom(PlayerInfo _From)
	{
		if (!base.CopyFrom(_From))
			return false;

		ThreeCardPokerPlayerInfo from = _From as ThreeCardPokerPlayerInfo;
		// If the source is another kind of player, only the base fields are copied and true is
		// still returned.
		if (from != null)
		{
			this.Place = from.Place;


			// New bet-set and hand objects are created for this instance instead of assigning the
			// source's references.
			this.BetSet = new TCPokerBetSet(from.BetSet.Bets);
			this.Hand = TCPokerHandInfo.Clone(from.Hand);

			this.Active = from.Active;
			this.Confirmed = from.Confirmed;
			this.Decision = from.Decision;
		}

		return true;
	}
}
