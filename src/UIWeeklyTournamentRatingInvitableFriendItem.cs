/*
 * Shows one in-game friend who is not in the rating: an avatar in a white frame, the nickname and
 * an invite button. Pressing the button sends a weekly tournament invite for that player and
 * replaces the button with a label saying the invitation was sent.
 */
using System;
using UnityEngine;

public class UIWeeklyTournamentRatingInvitableFriendItem : UIObjectsListItem
{
	public static UIWeeklyTournamentRatingInvitableFriendItem Create(UINode _Group, string _ID, Rect _Rect, PlayerInfo _Player)
	{
		var temp = UITools.CreateObject<UIWeeklyTournamentRatingInvitableFriendItem>(_Group, _ID);
		temp.Create(_Rect, _Player);
		return temp;
	}

	private void Create(Rect _Rect, PlayerInfo _Player)
	{
		base.Create(_Rect);

		UIImage.Create(this, "background", RectInLCS, UIRender.GetStyle("tournaments_rating_background_invitable"));

		var avatarNode = UIPlayerAvatar.Create(this, "avatar", new Rect(20f, 6f, RectInLCS.height - 15f, RectInLCS.height - 15f), _Player, false);
		UIStyle frameStyle = UIRender.GetStyle("avatar_white_frame");
		UIResizableNode.Create(avatarNode, "ResizableNode", avatarNode.RectInLCS, (_Node) => 
			{
				UIFrame.Create(_Node, "icon_boder", frameStyle.AddPaddingToRect(avatarNode.RectInLCS, UIStyleStateType.Normal), frameStyle);
			});

		UIText.Create(this, "nick", new Rect(avatarNode.Rect.xMax, 0f, RectInLCS.width - avatarNode.Rect.width - 250f, RectInLCS.height), _Player.Nick, UIRender.GetStyle("tournaments_rating_player_nick"));

		// Declared before either is created so the button's click lambda can capture inviteLabel,
		// which is only assigned afterwards.
		UINode inviteButton = null;
		UINode inviteLabel = null;

		inviteButton = UIButton.Create(this, "invite_button", new Rect(RectInLCS.width - 222f, (RectInLCS.height - 40f)/2f, 210f, 40f), Language.Get("TOURNAMENT_INVITE_BUTTON").ToUpperInvariant(), UIRender.GetStyle("tournaments_rating_transparent_button"), () => 
		{
			// Send errors are only logged; the button is swapped for the label straight away,
			// whatever the server replies.
			Core.GameClient.instance.Send(new Network.Packets.InviteBuddyWeeklyTn(_Player.ID, null, (_Error)=>Print.LogError(_Error)));
			inviteButton.gameObject.SetActive(false);
			inviteLabel.gameObject.SetActive(true);
		});

		inviteLabel = UILabel.Create(this, "invited_label", new Rect(RectInLCS.width - 207f, (RectInLCS.height - 20f)/2f, 200f, 20f), Language.Get("TOURNAMENT_INVITATION_SENT").ToUpperInvariant(), UIRender.GetStyle("tournaments_rating_invited_label"));
		// Stays hidden until an invite has been sent.
		inviteLabel.gameObject.SetActive(false);
	}
}
