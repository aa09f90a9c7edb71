/*
 * Builds one rating-list row for a social-network friend who can be invited: a framed avatar, the
 * friend's full name and an invite button. Pressing the button sends an invitation through the
 * social manager while a processing overlay is shown. On success the row logs the invite, caches
 * the friend as invited and swaps the button for an invitation-sent label; on failure it shows an
 * error dialog and logs the error.
 */
using System.Collections.Generic;
using Promises;
using UnityEngine;

public class UIWeeklyTournamentRatingSocialFriendItem : UIObjectsListItem
{
    public static UIWeeklyTournamentRatingSocialFriendItem Create(UINode _Group, string _ID, Rect _Rect, SocialFriend _Friend)
    {
        UIWeeklyTournamentRatingSocialFriendItem ratingListItem = UITools.CreateObject<UIWeeklyTournamentRatingSocialFriendItem>(_Group, _ID);
        ratingListItem.Create(_Rect, _Friend);

        return ratingListItem;
    }

    private void Create(Rect _Rect, SocialFriend _Friend)
    {
        Create(_Rect);

        UIImage.Create(this, "background", RectInLCS, UIRender.GetStyle("tournaments_rating_background_invitable"));

        // The avatar is a square whose side is the row height minus 15, placed 20 in from the left
        // and 6 down, with its image prefetched from the friend's picture URL.
        UINode avatarNode = UIWebImage.Create(
            _Group: this,
            _ID: "avatar",
            _Rect: new Rect(20, 6, RectInLCS.height - 15, RectInLCS.height - 15),
            _Prefetch: AtlasManager.instance.PrefetchGenericImage(_Friend.PictureUrl), 
            _ScaleMode: UIScaleMode.ScaleToFit
        );

        UIStyle frameStyle = UIRender.GetStyle("avatar_white_frame");
        // The frame is drawn inside the resizable node's callback, padded by the frame style
        // around the avatar's rect.
        UIResizableNode.Create(
            avatarNode,
            "ResizableNode",
            avatarNode.RectInLCS,
            (_Node) => {
                UIFrame.Create(_Node, "icon_boder",
                    frameStyle.AddPaddingToRect(avatarNode.RectInLCS), frameStyle);
            }
        );

        // The name starts at the avatar's right edge and leaves 250 free at the right for the
        // invite controls.
        UIText.Create(
            _Group: this,
            _ID: "nick",
            _Rect: new Rect(avatarNode.Rect.xMax, 0, RectInLCS.width - avatarNode.Rect.width - 250, RectInLCS.height),
            _Text: _Friend.FullName,
            _Style: UIRender.GetStyle("tournaments_rating_player_nick"));

        // Both are declared before either is created so the click and success lambdas can capture
        // them; inviteLabel is assigned further down, still inside this Create.
        UINode inviteButton = null;
        UINode inviteLabel = null;
        inviteButton = UIButton.Create(
            _Group: this,
            _ID: "invite_button",
            _Rect: new Rect(RectInLCS.width - 222, (RectInLCS.height - 40) / 2, 210, 40),
            _Text: Language.Get("TOURNAMENT_INVITE_BUTTON_SOCIAL").ToUpperInvariant(),
            _Style: UIRender.GetStyle("tournaments_rating_transparent_button_green"),
            _Action:
           () =>
           {
               FriendListProviderSocialManager friendsProvider = SocialManager.Instance as FriendListProviderSocialManager;
               // Invitations need a social manager that is a FriendListProviderSocialManager; with
               // any other manager the click does nothing.
               if (friendsProvider == null)
               {
                   return;
               }

               SocialFriend friend = _Friend;
               UIProcessing.Instantiate();
               Promise promise = friendsProvider.InviteFriends(string.Empty, new List<SocialFriend>() { _Friend });

               promise.OnSuccess(() => {
                   // The row may have been destroyed while the request was pending, and in that
                   // case its nodes are left untouched.
                   if (ExtensionUINode.IsNULL(this))
                   {
                       return;
                   }
                       
                   StatisticManager.LogInviteSocialFriend(SocialManager.Instance.SocialName, friend);
                   friendsProvider.AddInvitedFriendToCache(friend);
                   inviteButton.gameObject.SetActive(false);
                   inviteLabel.gameObject.SetActive(true);
               });

               // Removes the processing overlay that was shown before the request was sent.
               promise.OnResolved(() => {
                   UIProcessing.DestroyInstance();
               });

               promise.OnFail(() => 
               {
                   UIDialogText.Instantiate(UIDialogModal.DEFAULT_ID, Language.Get("ERROR"), Language.Get("ERROR_CANT_LOGIN_TO_FACEBOOK"), true);
                   StatisticManager.LogErrorMessage("ERROR_CANT_LOGIN_TO_FACEBOOK");
               });
           }
        );

        inviteLabel = UILabel.Create(
            _Group: this,
            _ID: "invited_label",
            _Rect: new Rect(RectInLCS.width - 207, (RectInLCS.height - 20) / 2, 200, 20),
            _Text: Language.Get("TOURNAMENT_INVITATION_SENT").ToUpperInvariant(),
            _Style: UIRender.GetStyle("tournaments_rating_invited_label"));

        // Stays hidden until an invitation succeeds.
        inviteLabel.gameObject.SetActive(false);
    }
}
