/*
 * Extends the shared player record with blackjack hands and a confirmation flag read from XML, and
 * copies them from another blackjack record.
 */
using System.Linq;
using System.Xml.Linq;

public class BlackjackPlayerInfo : PlayerInfo
{
	public BlackjackHandInfo[] Hands;
	public bool Confirmed;

	#region Constructors

	public BlackjackPlayerInfo() { }

	public BlackjackPlayerInfo( XElement _Player ) : base( _Player )
	{
		// D_PLACE is 1-based and is stored 0-based, e.g. 3 becomes 2.
		Place = _Player.GetIntAttr( "D_PLACE" ) - 1;

		Hands = BlackjackHandInfo.ParseAll( _Player.SelectElements( "HANDS/HAND" ) );

		Confirmed	= _Player.GetBoolAttr( "CONFIRMED" );
	}
	#endregion

	public override bool CopyFrom( PlayerInfo _From )
	{
		if( !base.CopyFrom( _From ) )
		{
			return false;
		}

		// A source that is not a blackjack record copies only the base fields and still returns
		// true.
		BlackjackPlayerInfo from = _From as BlackjackPlayerInfo;
		if( from != null )
		{
			Place	= from.Place;
			Confirmed = from.Confirmed;
			// Null source hands leave the current Hands as they are.
			if( from.Hands != null )
			{
				Hands = BlackjackHandInfo.Clone( from.Hands );
			}
		}
		return true;
	}
}
