/*
 * Draws one weekly leaderboard row: place, avatar with nick and location, points, and rank.
 * _BlocksWidth gives the column widths; a column is drawn only when the array is long enough, and
 * each column starts at the sum of the widths before it.
 */
using UnityEngine;

public class UIWeeklyTournamentPlace : UINode
{
	public static UIWeeklyTournamentPlace Create(UINode _Group, string _ID, Rect _Rect, WeeklyTournamentPlace _Place, WeeklyTournamentRank _Rank, float[] _BlocksWidth, bool _FirstPlaceLayout = false) {
		var _node = UITools.CreateObject<UIWeeklyTournamentPlace>(_Group, _ID);
		_node.Create(_Rect, _Place, _Rank, _BlocksWidth, _FirstPlaceLayout);
		return _node;
	}
	
	void Create(Rect _Rect, WeeklyTournamentPlace _Place, WeeklyTournamentRank _Rank, float[] _BlocksWidth, bool _FirstPlaceLayout) {
		Create(_Rect);
		
		// A null place or an empty width array leaves an empty node.
		if (_Place == null)
			return;
		
		if (_BlocksWidth == null || _BlocksWidth.Length == 0)
			return;
		
		// The place number shows only when positive; the account's own row uses a highlight style.
		if (_Place.PlaceNumber > 0 && _BlocksWidth.Length > 0) {
			var _PlaceStyle = _Place.Player.IsAccount ? UIRender.GetStyle("tournaments_rating_background_me") : UIRender.GetStyle("tournaments_rating_background_player");
			var _Place1 = UIText.Create(this, "place", new Rect(0f, 0f, _BlocksWidth[0], RectInLCS.height), Utility.ToDisplayCurrencyString(_Place.PlaceNumber), _PlaceStyle);
		}
		
		if (_BlocksWidth.Length > 1) {
			// The avatar is a square of row height placed after column 0; nick (top half) and
			// location (bottom half) fill the rest of column 1. With widths [60,240] and height
			// 50, the avatar is at x 60 and the nick at x 110, 190 wide.
			var _AvatarNode = UIPlayerAvatar.Create(this, "avatar", new Rect(_BlocksWidth[0], 0f, RectInLCS.height, RectInLCS.height), _Place.Player, false);
			var _IconFrameStyle = UIRender.GetStyle("avatar_white_frame");
			UIResizableNode.Create(_AvatarNode, "ResizableNode", _AvatarNode.RectInLCS, delegate(UINode _parentNode) {
				UIFrame.Create(_parentNode, "icon_boder", _IconFrameStyle.AddPaddingToRect(_AvatarNode.RectInLCS, UIStyleStateType.Normal), _IconFrameStyle);
			});
			
			var _NickStyle = _FirstPlaceLayout ? UIRender.GetStyle("tournaments_rating_player_nick_1st") : UIRender.GetStyle("tournaments_rating_player_nick");
			var _PlayerNick = UIText.Create(this, "nick", new Rect(_AvatarNode.Rect.xMax, 0f, _BlocksWidth[1] - _AvatarNode.Rect.width, RectInLCS.height / 2f), _Place.Player.Nick, _NickStyle);
			
			var _LocationStyle = _FirstPlaceLayout ? UIRender.GetStyle("tournaments_rating_player_location_1st") : UIRender.GetStyle("tournaments_rating_player_location");
			var _PlayerLocation = UIText.Create(this, "location", new Rect(_AvatarNode.Rect.xMax, RectInLCS.height / 2f, _BlocksWidth[1] - _AvatarNode.Rect.width, RectInLCS.height / 2f), _Place.Player.Location, _LocationStyle);
		}
		
		if (_BlocksWidth.Length > 2) {
			var _PointsStyle = _Place.Player.IsAccount ? UIRender.GetStyle("tournaments_rating_points_label_me") : UIRender.GetStyle("tournaments_rating_points_label");
			var _Points = UILabel.Create(this, "points", new Rect(_BlocksWidth[0] + _BlocksWidth[1], 0f, _BlocksWidth[2], RectInLCS.height), Utility.ToDisplayCurrencyString(_Place.Player.WeeklyTnPoints), _PointsStyle);
		}
		
		// Rank needs a rank object, a fourth column and positive points.
		if (_Rank != null && _BlocksWidth.Length > 3 && _Place.Player.WeeklyTnPoints > 0) {
			var _Rank1 = UIText.Create(this, "rank", new Rect(_BlocksWidth[0] + _BlocksWidth[1] + _BlocksWidth[2], 0f, _BlocksWidth[3], RectInLCS.height), Language.Format("TOURNAMENTS_WEEKLY_RANK_NUMBER_TEXT", Utility.ToRoman(_Rank.Number)).ToUpperInvariant(), UIRender.GetStyle("tournaments_rating_player_rank"));
		}
	}
}
