/*
 * Holds a split-bet poker seat's state read from a PLAYER element. On top of the base PlayerInfo
 * fields, it reads the place, bets, hand, confirmed and active flags, and up to two decisions.
 * CopyFrom takes another instance's values, wrapping the source's Bets in a new SBPokerBetSet and
 * passing the hand through TCPokerHandInfo.Clone.
 */
using System.Xml.Linq;
using System.Linq;
using System.Collections.Generic;

public class SBPokerPlayerInfo : PlayerInfo
{
	public SBPokerPlayerInfo(){}

	public TCPokerHandInfo Hand;
	public SBPokerBetSet BetSet;
	public bool Active;
	public bool Confirmed;
	public DecisionType FirstDecision;
	public DecisionType SecondDecision;

	public SBPokerPlayerInfo( XElement _Player ) : base( _Player )
	{
		// D_PLACE counts from 1 and Place from 0: D_PLACE="3" gives 2, and a missing attribute
		// gives 0 - 1 = -1.
		Place = _Player.GetIntAttr( "D_PLACE", 0 ) - 1;

		// Parse Bets
		BetSet = SBPokerBetSet.Parse( _Player.SelectSingleElement( "BETS" ) );

		// Parse hand
		Hand = TCPokerHandInfo.Parse( _Player.SelectSingleElement( "HAND" ) );

		// Parse confirmed
		Confirmed = _Player.GetBoolAttr( "CONFIRMED", false );

		// Active
		Active = _Player.GetBoolAttr( "ACTIVE", false );

		// Decision
		var decisions = ParseDecisions( _Player.SelectElements( "DECISIONS/DECISION" ) );
		// Decisions keep document order; one DECISION fills only FirstDecision, and any beyond the
		// second are dropped.
		FirstDecision = decisions.Length > 0 ? decisions[ 0 ] : DecisionType.NO_DECISION;
		SecondDecision = decisions.Length > 1 ? decisions[ 1 ] : DecisionType.NO_DECISION;
	}

	/// <summary>
	/// Copies from.
	/// </summary>
	/// <param name="_From">From.</param>
	public override bool CopyFrom( PlayerInfo _From )
	{
		// If the base copy fails, nothing specific to this class is copied and false is returned.
		if( !base.CopyFrom( _From ) )
			return false;

		var pl = _From as SBPokerPlayerInfo;
		// A source of another PlayerInfo type copies only the base fields, yet the method still
		// returns true.
		if( pl != null )
		{
			Place = pl.Place;
			BetSet = new SBPokerBetSet( pl.BetSet.Bets );
			Hand = TCPokerHandInfo.Clone( pl.Hand );
			Active = pl.Active;
			Confirmed = pl.Confirmed;
			FirstDecision = pl.FirstDecision;
			SecondDecision = pl.SecondDecision;
		}

		return true;
	}

	private static DecisionType[] ParseDecisions( IEnumerable<XElement> _Nodes )
	{
		// A null sequence gives an empty array; GetEnumAttr is given NO_DECISION as its fallback
		// for each DECISION's TYPE.
		return _Nodes != null ? _Nodes.Select( _Item => _Item.GetEnumAttr( "TYPE", DecisionType.NO_DECISION ) ).ToArray() : new DecisionType[ 0 ];
	}

	public enum DecisionType
	{
		NO_DECISION,
		FOLD,
		PLAY
	}
}
