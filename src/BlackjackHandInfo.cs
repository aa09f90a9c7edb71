/*
 * Holds one blackjack hand read from an XML HAND element: bet, payouts, insurance, cards, soft
 * value, allowed decisions as flags, and state. ParseAll turns a set of elements into an array
 * ordered by hand number. Clone, the static Clone and CopyFrom produce copies whose card arrays
 * are built separately from the source's. The two Get...Str methods format the hand for display.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

public class BlackjackHandInfo : ICloneable
{
	public BlackjackHandState HandState = BlackjackHandState.PLAYING;
	public int Number;
	public double Amount;
	public double Payout;
	public double Insurance;
	public double InsurancePayout;
	public CardInfo[] Cards;
	public BlackjackPlayerAction Actions;
	public int Value;

	#region ICloneable implementation

	public BlackjackHandInfo() { }
	public BlackjackHandInfo( XElement _Hand )
	{
		Number = _Hand.GetIntAttr( "NUMBER" );
		Amount = _Hand.GetDoubleAttr( "BET" );
		// Missing insurance attributes read as 0.
		Insurance = _Hand.GetDoubleAttr( "INSURANCE", 0 );
		InsurancePayout = _Hand.GetDoubleAttr( "INSURANCE_PAYOUT", 0 );
		// A hand with no BET_PAYOUT attribute reads -1 rather than 0, so an absent payout differs
		// from a zero one.
		Payout = _Hand.GetDoubleAttr( "BET_PAYOUT", -1 );
		Cards = CardInfo.ParseAll( _Hand.SelectElements( "CARDS/CARD" ) );
		// Only the soft value is kept; the VALUE_SOFT attribute is the sole source of Value.
		Value = _Hand.GetIntAttr( "VALUE_SOFT" );

		XElement decs = _Hand.SelectSingleElement( "DECISIONS" );

		// Without a DECISIONS element, Actions keeps its default of 0.
		if( decs != null )
		{
			// Each true attribute ORs in its own flag, e.g. STAND and HIT both true give Stand |
			// Hit.
			if( decs.GetBoolAttr( "BET" ) ) { Actions |= BlackjackPlayerAction.Bet; }
			if( decs.GetBoolAttr( "SURRENDER" ) ) { Actions |= BlackjackPlayerAction.Surrender; }
			if( decs.GetBoolAttr( "STAND" ) ) { Actions |= BlackjackPlayerAction.Stand; }
			if( decs.GetBoolAttr( "HIT" ) ) { Actions |= BlackjackPlayerAction.Hit; }
			if( decs.GetBoolAttr( "DOUBLE" ) ) { Actions |= BlackjackPlayerAction.Double; }
			if( decs.GetBoolAttr( "SPLIT" ) ) { Actions |= BlackjackPlayerAction.Split; }
			if( decs.GetBoolAttr( "INSURE" ) ) { Actions |= BlackjackPlayerAction.Insurance; }
		}

		HandState = Network.NetUtils.ParseHandState( _Hand );
	}

	public object Clone()
	{
		// MemberwiseClone copies every field, then Cards is replaced with CardInfo.Clone's result
		// instead of sharing the source's array.
		BlackjackHandInfo clone = ( BlackjackHandInfo )MemberwiseClone();
		clone.Cards = CardInfo.Clone( Cards );

		return clone;
	}

	#endregion

	/// <summary>
	/// A null array gives null back, not an empty array.
	/// </summary>
	public static BlackjackHandInfo[] Clone( BlackjackHandInfo[] _Hands )
	{
		BlackjackHandInfo[] clone = null;

		if( _Hands != null )
		{
			clone = new BlackjackHandInfo[_Hands.Length];
			for( int i = 0; i < _Hands.Length; i++ )
			{
				clone[i] = ( BlackjackHandInfo )_Hands[i].Clone();
			}
		}

		return clone;
	}

	/// <summary>
	/// A null array gives an empty id array.
	/// </summary>
	public static int[] GetIds( BlackjackHandInfo[] _Hands )
	{
		List<int> ids = new List<int>();
		if( _Hands != null )
		{
			ids.AddRange( _Hands.Select( _Info => _Info.Number ) );
		}

		return ids.ToArray();
	}

	public void CopyFrom( BlackjackHandInfo _Src )
	{
		// Each card is cloned one by one. A null Cards on the source throws here, before any field
		// is assigned.
		List<CardInfo> cardInfos = _Src.Cards.Select( _Card => ( CardInfo )_Card.Clone() ).ToList();
		Cards = cardInfos.ToArray();
		Number = _Src.Number;
		Amount = _Src.Amount;
		Payout = _Src.Payout;
		Insurance = _Src.Insurance;
		InsurancePayout = _Src.InsurancePayout;
		Actions = _Src.Actions;
		HandState = _Src.HandState;
	}

	/// <summary>
	/// Извленение локализованного значения в зависимости от состояния руки.
	/// </summary>
	public string GetLocalizedValueStr()
	{
		// The three special states show a localized banner. Any other state shows the numeric
		// value, e.g. Value 17 gives "17".
		switch( HandState )
		{
			case BlackjackHandState.BJ: // Blackjack
				return Language.Get( "BLACKJACK_BANNER_BJ", false );
			case BlackjackHandState.SEVENS: // 777
				return Language.Get( "BLACKJACK_BANNER_777", false );
			case BlackjackHandState.BJ_ROYAL: // Blackjack Royal
				return Language.Get( "BLACKJACK_BANNER_BJ_ROYAL", false );
			default:
				return Value.ToString();
		}
	}

	public string GetLocalizedCardsStr()
	{
		// Null Cards gives an empty string. Otherwise the localized card names are joined with
		// single spaces.
		return Cards == null ? string.Empty : string.Join( " ", Cards.Select( _Card => _Card.GetPokerCardLocalizedName() ).ToArray() );
	}

	/// <summary>
	/// Null input returns null. Otherwise hands come back sorted by Number ascending, e.g. numbers
	/// 2, 0, 1 give 0, 1, 2.
	/// </summary>
	public static BlackjackHandInfo[] ParseAll( IEnumerable< XElement > _Hands )
	{
		if( _Hands == null )
		{
			return null;
		}

		List<BlackjackHandInfo> hands = new List<BlackjackHandInfo>();
		foreach( XElement hand in _Hands )
		{
			hands.Add( new BlackjackHandInfo( hand ) );
		}

		return hands.OrderBy( x => x.Number ).ToArray();
	}
}
