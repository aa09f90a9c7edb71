/*
 * Unity component that reads a table's layout from named child transforms. Init must run before
 * the properties are read, as they stay null until then. It builds one PlayerPlaceConfig per child
 * of PlayerPlacesConfig, in child order, and finds the dealer's card hand setup and tray. Each
 * PlayerPlaceConfig gathers a seat's avatar anchor, card hand setup, ante highlight renderer and a
 * world position for each bet type's balloon.
 */
using UnityEngine;
using System.Collections.Generic;

public class SBPokerTableSetup : MonoBehaviour
{
	public SBPokerTableSetup(){}

	public PlayerPlaceConfig[] PlayerPlaces
	{ get; private set; }

	public PlayerCardHandSetup DealerCardHandSetup
	{ get; private set; }

	public TrayPositions DealerTrayPositions
	{ get; private set; }

	/// <summary>
	/// Init this instance.
	/// </summary>
	public void Init()
	{
		// A missing PlayerPlacesConfig child makes Find return null, and this line throws. Entry i
		// of PlayerPlaces is the i-th child.
		int placeCount = transform.Find( "PlayerPlacesConfig" ).childCount;
		PlayerPlaces = new PlayerPlaceConfig[placeCount];
		for( int i=0; i<placeCount; ++i )
			PlayerPlaces[ i ] = new PlayerPlaceConfig( transform.Find( "PlayerPlacesConfig" ).GetChild( i ) );
		DealerCardHandSetup = transform.Find( "DealerCardHandSetup" ).GetComponent<PlayerCardHandSetup>();
		DealerTrayPositions = transform.Find( "DealersTray" ).GetComponent<TrayPositions>();
	}

	public class PlayerPlaceConfig
	{
		public PlayerPlaceConfig( Transform _Group )
		{
			AvatarPlace = _Group.Find( "AvatarPlace" );
			// GetComponentInChildren also searches the group itself and returns the first match
			// found.
			CardHandSetup = _Group.GetComponentInChildren<PlayerCardHandSetup>();
			AnteHighlight = _Group.Find( "AnteHighlight" ).GetComponent<MeshRenderer>();
			var bbPoint = _Group.Find( "BetBaloonPoints" );
			// The positions are Vector3 values copied once at construction, so later moves of
			// these transforms are not reflected here.
			BetBaloonPoints = new Dictionary<SBPokerBetType, Vector3>
			{
				{ SBPokerBetType.ANT, bbPoint.Find( "Ante" ).position },
				{ SBPokerBetType.FIRST, bbPoint.Find( "Ante1" ).position },
				{ SBPokerBetType.SECOND, bbPoint.Find( "Ante2" ).position },
				{ SBPokerBetType.LUCKY6, bbPoint.Find( "LuckySix" ).position },
				{ SBPokerBetType.LUCKY3, bbPoint.Find( "LuckyThree" ).position },
			};
		}

		public Transform AvatarPlace
		{ get; private set; }

		public PlayerCardHandSetup CardHandSetup
		{ get; private set; }

		public Dictionary<SBPokerBetType, Vector3> BetBaloonPoints
		{ get; private set; }

		public MeshRenderer AnteHighlight
		{ get; private set; }
	}
}
