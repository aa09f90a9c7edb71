/*
 * Builds a pop-up saying a friend has come online. It has a background, a masked avatar on the
 * left, the friend's nick with a status line beside it, and a transparent button over the whole
 * area that runs the given action. HD builds use their own styles and different text row heights.
 */
using System;
using UnityEngine;

public class UIFriendOnlineNotification : UINode
{
	/// <summary>
	/// Set after the first click, so the action runs at most once.
	/// </summary>
	bool m_Clicked;

	public static UIFriendOnlineNotification Create(UINode _Parent, string _ID, Rect _Rect, PlayerInfo _Player, Action _Action)
	{
		var view = CreateObject<UIFriendOnlineNotification>(_Parent, _ID);
		view.Create(_Rect, _Player, _Action);
		return view;
	}

	private void Create(Rect _Rect, PlayerInfo _Player, Action _Action)
	{
		base.Create(_Rect);

		UIImage.Create(this, "background", this.RectInLCS, AppConfig.IS_HD ? UIRender.GetStyle("friend_online_notification_back_hd") : UIRender.GetStyle("friend_online_notification_back"), false);

		// The avatar is a square as tall as the node, inset by 2 on each side.
		var avatarNode = UIPlayerAvatarMasked.Create(this, "avatar", new RectOffset(2, 2, 2, 2).Remove(new Rect(0, 0, this.RectInLCS.height, this.RectInLCS.height)),
		                                       _Player, "Masks/friend_online_mask", Color.clear, Color.white, Color.clear, Color.clear, Color.clear, Vector2.zero, 0.0f);
		var nameTitle = UIText.Create(this, "Nick", new Rect(avatarNode.Rect.xMax, 0, RectInLCS.width - avatarNode.Rect.xMax, AppConfig.IS_HD ? 24 : 32),
		                              _Player.Nick, AppConfig.IS_HD ? UIRender.GetStyle("friend_online_name_text_hd") : UIRender.GetStyle("friend_online_name_text"));
		UIText.Create(this, "text", new Rect(avatarNode.Rect.xMax, nameTitle.Rect.yMax, RectInLCS.width - avatarNode.Rect.xMax, AppConfig.IS_HD ? 15 : 20),
		              Language.Get("NOTIFICATION_PLAYER_ONLINE"), AppConfig.IS_HD ? UIRender.GetStyle("friend_online_secondary_text_hd") : UIRender.GetStyle("friend_online_secondary_text"));
		UIButton.Create(this, "button", RectInLCS, string.Empty, UIStyle.none, () => {
			// A null action is allowed; the click is still recorded.
			if (!m_Clicked && _Action != null)
				_Action();

			m_Clicked = true;
		});

	}
}
