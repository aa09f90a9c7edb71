/*
 * Feeds a tournament rating list with the tournament's desks, one row per desk, and tells the
 * inherited list which row is the player's own desk and where it stands. The desk is found through
 * the player's place, so a player without a place has no pinned desk.
 */
using System.Collections;
using System.Linq;
using UnityEngine;

/// <summary>
/// The desks of a multi-table tournament: desk number, players, and the smallest and largest
/// stack. The desk the player sits at is pinned when it is far down the list.
/// </summary>
public class UIMTTTournamentRatingListDesks : UIMTTTournamentRatingList
{
	public static UIMTTTournamentRatingListDesks Create(UINode _Group, string _ID, Rect _Rect, MTTRatingInfo _Tournament)
	{
		UIMTTTournamentRatingListDesks list = UITools.CreateObject<UIMTTTournamentRatingListDesks>(_Group, _ID);
		list.Create(_Rect, _Tournament);
		return list;
	}

	protected override float[] HeaderPositions
	{
		get
		{
			float width = RectInLCS.width;
			// These are five edges for four columns, so at width 500 they are 0, 100, 225, 360 and
			// 500.
			return new[] { 0f, width * 0.2f, width * 0.45f, width * 0.72f, width };
		}
	}

	protected override string[] HeaderTexts
	{
		get
		{
			return new[]
			{
				Language.Get("MTT_RATING_DESK"),
				Language.Get("MTT_RATING_PLAYERS"),
				Language.Get("MTT_RATING_MIN_CHIPS"),
				Language.Get("MTT_RATING_MAX_CHIPS")
			};
		}
	}

	private MTTRatingInfo.DeskInfo MyDesk
	{
		get
		{
			// The result is null when there is no tournament, the account has no place, or no desk
			// has the place's desk ID.
			MTTRatingInfo.PlaceInfo me = m_Tournament == null ? null : m_Tournament.Places.FirstOrDefault(_Place => _Place.PlayerID == Account.instance.ID);
			return me == null ? null : m_Tournament.Desks.FirstOrDefault(_Desk => _Desk.ID == me.Desk);
		}
	}

	protected override void FindItems(string _Query, int _QueryID, bool _Reset, UIObjectsList.ResponseDelegate _Response)
	{
		if (_Response != null)
		{
			// The query is ignored: all desks are handed over at once, or an empty list when there
			// is no tournament.
			_Response(new ArrayList(m_Tournament != null ? m_Tournament.Desks : new MTTRatingInfo.DeskInfo[0]), _QueryID, _Reset);
		}
	}

	protected override UIObjectsListItem CreateItem(UINode _Group, string _ObjectStyle, object _Item, int _Index)
	{
		MTTRatingInfo.DeskInfo desk = _Item as MTTRatingInfo.DeskInfo;
		return desk == null ? null : CreateRow(_Group, "desk_" + _Index, desk);
	}

	protected override UINode CreateMyViewItem()
	{
		return CreateRow(this, "my_desk", MyDesk);
	}

	protected override float ComputeMyViewPosition()
	{
		// Rows lie one under another below the header, so the third desk (index 2) starts at
		// HEADER_HEIGHT + 2 * ITEM_HEIGHT.
		return HEADER_HEIGHT + System.Array.IndexOf(m_Tournament.Desks, MyDesk) * ITEM_HEIGHT;
	}

	protected override bool HasMyView()
	{
		return MyDesk != null;
	}

	private UIMTTTournamentRatingRow CreateRow(UINode _Group, string _ID, MTTRatingInfo.DeskInfo _Desk)
	{
		// The highlight compares the desk by reference with MyDesk, which is looked up again for
		// every row.
		return UIMTTTournamentRatingRow.Create(_Group, _ID, new Rect(0f, 0f, RectInLCS.width, ITEM_HEIGHT), HeaderPositions, new[]
		{
			_Desk.ID.ToString(),
			_Desk.Players.ToString(),
			Utility.ToDisplayCurrencyString(_Desk.MinAmount, true, false, true, true, false),
			Utility.ToDisplayCurrencyString(_Desk.MaxAmount, true, false, true, true, false)
		}, _Desk == MyDesk);
	}
}
