/*
 * Builds one rating-list row for a friend who is playing in the weekly tournament, showing their
 * place under a place number the caller supplies.
 */
using UnityEngine;

public class UIWeeklyTournamentRatingPlayingFriendItem : UIObjectsListItem
{
    public static UIWeeklyTournamentRatingPlayingFriendItem Create(UINode _Group, string _ID, Rect _Rect, WeeklyTournamentPlace _Place, WeeklyTournamentRank _Rank, int _PlaceOverride)
    {
        UIWeeklyTournamentRatingPlayingFriendItem ratingListItem = UITools.CreateObject<UIWeeklyTournamentRatingPlayingFriendItem>(_Group, _ID);
        ratingListItem.Create(_Rect, _Place, _Rank, _PlaceOverride);

        return ratingListItem;
    }

    private void Create(Rect _Rect, WeeklyTournamentPlace _Place, WeeklyTournamentRank _Rank, int _PlaceOverride)
    {
        Create(_Rect);

        // The current account's own row gets a different background style from other friends'
        // rows.
        UIStyle backgroundStyle = _Place.Player.IsAccount ? UIRender.GetStyle("tournaments_rating_background_me") : UIRender.GetStyle("tournaments_rating_background_friend");
        UIImage.Create(this, "background", RectInLCS, backgroundStyle);

        // The place widget is inset 6 from the top and is 15 shorter than the row. A new place
        // copies only the player and takes _PlaceOverride as its number. The four block widths
        // always add up to the row width: a width of 900 gives 110, 355, 220 and 215.
        UIWeeklyTournamentPlace.Create(
            _Group: this,
            _ID: "place_content", 
            _Rect: new Rect(0, 6, RectInLCS.width, RectInLCS.height - 15),
            _Place: new WeeklyTournamentPlace() { PlaceNumber = _PlaceOverride, Player = _Place.Player },
            _Rank: _Rank,
            _BlocksWidth: new float[] { 
                110, 
                RectInLCS.width - 545, 
                220, 
                215});
    }
}
