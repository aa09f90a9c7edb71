/*
 * Draws a strip for the signed-in account over a half-transparent background: avatar, nick and
 * weekly points on the left, weekly rank as a Roman numeral and place on the right.
 */
using UnityEngine;

public class UIWeeklyTournamentPersonalInfo : UINode
{
	public static UIWeeklyTournamentPersonalInfo Create(UINode _Group, string _ID, Rect _Rect, ulong _WeeklyPoints, int _WeeklyRank, int _WeeklyPlace) {
		var _node = UITools.CreateObject<UIWeeklyTournamentPersonalInfo>(_Group, _ID);
		_node.Create(_Rect, _WeeklyPoints, _WeeklyRank, _WeeklyPlace);
		return _node;
	}
	
	void Create(Rect _Rect, ulong _WeeklyPoints, int _WeeklyRank, int _WeeklyPlace) {
		Create(_Rect);
		
		// Each text column holds two rows of half the height; the second row starts 2 units up.
		var _Height = RectInLCS.height / 2f;
		var _Background = UIImage.Create(this, "background", RectInLCS, UIRender.GetStyle("blank_image"));
		_Background.SetAlpha(0.5f);
		
		var _AvatarSize = 55f;
		// The 55-unit avatar is centred vertically; at height 75 the border is 10 and the nick
		// column starts at 75.
		var _AvatarBorder = (RectInLCS.height - _AvatarSize) / 2f;
		var _Avatar = UIPlayerAvatar.Create(this, "avatar", new Rect(_AvatarBorder, _AvatarBorder, _AvatarSize, _AvatarSize), Account.instance.Info, false);
		
		var _IconFrameStyle = UIRender.GetStyle("avatar_white_frame");
		UIResizableNode.Create(this, "ResizableNode", _Avatar.Rect, delegate(UINode _parentNode) {
			UIFrame.Create(_parentNode, "icon_boder", _IconFrameStyle.AddPaddingToRect(_parentNode.RectInLCS, UIStyleStateType.Normal), _IconFrameStyle);
		});
		
		var _NickX = _AvatarBorder * 2f + _AvatarSize;
		
		var _Nick = UIText.Create(this, "nick", new Rect(_NickX, 0f, 120f, _Height), Account.instance.Info.Nick, UIRender.GetStyle("notification_weeklytn_left_block_text"));
		var _Points = UILabel.Create(this, "points", new Rect(_NickX, _Height - 2f, 120f, _Height), _WeeklyPoints.ToString(), UIRender.GetStyle("notification_weeklytn_left_block_points"));
		
		// The right column is 180 wide and ends 10 from the right edge.
		var _PlaceX = RectInLCS.xMax - 180f - 10f;
		
		var _Rank = UIText.Create(this, "rank", new Rect(_PlaceX, 0f, 180f, _Height), Language.Format("TOURNAMENTS_WEEKLY_RANK_NUMBER_TEXT", Utility.ToRoman(_WeeklyRank)).ToUpperInvariant(), UIRender.GetStyle("notification_weeklytn_right_block_text"));
		var _Place = UIText.Create(this, "place", new Rect(_PlaceX, _Height - 2f, 180f, _Height), Language.Format("TOURNAMENTS_PLACE", _WeeklyPlace).ToUpperInvariant(), UIRender.GetStyle("notification_weeklytn_right_block_text"));
	}
}
