/*
 * Feeds a tournament rating list with the tournament's places in array order, one row per player,
 * and tells the inherited list which row is the player's own and where it stands. m_Finished only
 * switches the third header between prize and chips, and the row shows the place's Amount either
 * way.
 */
using System.Collections;
using System.Linq;
using UnityEngine;

/// <summary>
/// The players of a multi-table tournament by place: place, nick, chips (the prize once the
/// tournament is over) and desk. The player's own row is pinned when it is far down the list.
/// </summary>
public class UIMTTTournamentRatingListPlaces : UIMTTTournamentRatingList
{
	/// <summary>
	/// HeaderTexts reads this field, and Create sets it before the base Create call.
	/// </summary>
	private bool m_Finished;

	public static UIMTTTournamentRatingListPlaces Create(UINode _Group, string _ID, Rect _Rect, MTTRatingInfo _Tournament, bool _Finished)
	{
		UIMTTTournamentRatingListPlaces list = UITools.CreateObject<UIMTTTournamentRatingListPlaces>(_Group, _ID);
		list.m_Finished = _Finished;
		list.Create(_Rect, _Tournament);
		return list;
	}

	protected override float[] HeaderPositions
	{
		get
		{
			float width = RectInLCS.width;
			// At width 500 the column edges are 0, 60, 300, 425 and 500, which makes the nick the
			// widest column.
			return new[] { 0f, width * 0.12f, width * 0.6f, width * 0.85f, width };
		}
	}

	protected override string[] HeaderTexts
	{
		get
		{
			return new[]
			{
				Language.Get("MTT_RATING_PLACE"),
				Language.Get("MTT_RATING_PLAYER"),
				Language.Get(m_Finished ? "MTT_RATING_PRIZE" : "MTT_RATING_CHIPS"),
				Language.Get("MTT_RATING_DESK")
			};
		}
	}

	private MTTRatingInfo.PlaceInfo MyPlace
	{
		// This is the first place whose player ID is the account's, or null when there is no
		// tournament or no such place.
		get { return m_Tournament == null ? null : m_Tournament.Places.FirstOrDefault(_Place => _Place.PlayerID == Account.instance.ID); }
	}

	protected override void FindItems(string _Query, int _QueryID, bool _Reset, UIObjectsList.ResponseDelegate _Response)
	{
		if (_Response != null)
		{
			// All places are given at once whatever the query, and when there is no tournament the
			// list is empty.
			_Response(new ArrayList(m_Tournament != null ? m_Tournament.Places : new MTTRatingInfo.PlaceInfo[0]), _QueryID, _Reset);
		}
	}

	protected override UIObjectsListItem CreateItem(UINode _Group, string _ObjectStyle, object _Item, int _Index)
	{
		MTTRatingInfo.PlaceInfo place = _Item as MTTRatingInfo.PlaceInfo;
		return place == null ? null : CreateRow(_Group, "place_" + _Index, place);
	}

	protected override UINode CreateMyViewItem()
	{
		return CreateRow(this, "my_place", MyPlace);
	}

	protected override float ComputeMyViewPosition()
	{
		return HEADER_HEIGHT + System.Array.IndexOf(m_Tournament.Places, MyPlace) * ITEM_HEIGHT;
	}

	protected override bool HasMyView()
	{
		return MyPlace != null;
	}

	private UIMTTTournamentRatingRow CreateRow(UINode _Group, string _ID, MTTRatingInfo.PlaceInfo _Place)
	{
		// Unlike the desk list, a row is marked as the player's own by player ID.
		return UIMTTTournamentRatingRow.Create(_Group, _ID, new Rect(0f, 0f, RectInLCS.width, ITEM_HEIGHT), HeaderPositions, new[]
		{
			_Place.Place.ToString(),
			_Place.Nick,
			Utility.ToDisplayCurrencyString(_Place.Amount, true, false, true, true, false),
			_Place.Desk.ToString()
		}, _Place.PlayerID == Account.instance.ID);
	}
}
