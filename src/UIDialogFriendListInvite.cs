/*
 * Invites social friends who don't have the app. It fetches them through the provider's promise,
 * shows a selection dialog on success, and sends the chosen friends the invite with the redeem
 * string. A processing indicator covers each network step, and the fail and cancel paths log an
 * error. The dialog's close action is shared by the frame and by the selection callback, which
 * closes the list before the invite is sent.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Promises;

#pragma warning disable 108

public class UIDialogFriendListInvite
{
    private static Action OnInviteClicked;
    private static Action OnCloseClicked;
    private static Action<string> OnShowTab;
    private static Action OnRemoveDialog;

    public static string ID { get { return "UIDialogFriendListInvite"; } }

    public static void Instantiate(string _Redeem, FriendListProviderSocialManager _FriendProvider)
    {
        // With no provider nothing is shown, not even the processing indicator.
        if (_FriendProvider == null)
            return;

        UIProcessing.Instantiate();
        Deferred<List<SocialFriend>> getFriendsPromise = _FriendProvider.GetFriendsWithoutApp();
        getFriendsPromise.OnResolved(() =>
        {
            // The indicator is removed here in the OnResolved handler, not in the fail, cancel or
            // success handlers.
            UIProcessing.DestroyInstance();
        });

        getFriendsPromise.OnFail(s =>
        {
            // A cancelled login shows no dialog but is still logged. Any other failure shows the
            // given message, or the formatted social-network error when that message is null.
            if (s != "USER_CANCELLED_LOGIN")
                UIDialogText.Instantiate(UIDialogModal.DEFAULT_ID, Language.Get("ERROR"), s ?? Language.Format("ERROR_GET_SOCIAL_FRIENDS", SocialManager.Instance.SocialName), true, UIDialog.BehaviourType.HideIfHidden, false);
            StatisticManager.LogErrorMessage("ERROR_GET_SOCIAL_FRIENDS");
        });

        getFriendsPromise.OnCancel(() =>
        {
            // A cancel always shows the formatted social-network error.
            UIDialogText.Instantiate(UIDialogModal.DEFAULT_ID, Language.Get("ERROR"), Language.Format("ERROR_GET_SOCIAL_FRIENDS", SocialManager.Instance.SocialName), true, UIDialog.BehaviourType.HideIfHidden, false);
            StatisticManager.LogErrorMessage("ERROR_GET_SOCIAL_FRIENDS");
        });

        getFriendsPromise.OnSuccess(
            _FriendList =>
            {
                UIDialogModal dialog = null;
                Action close = () =>   
                {
                    if (dialog.IsNotNULL())
                        dialog.Remove();
                };

                dialog = UIDialogModal.Instantiate(ID, new UISize(840, 600),
                    _DialogRect => UIWindowFrame.Create(null, "window_invite", _DialogRect,
                        (_Frame, _FrameRect) =>
                        {
                            // The provider's InviteLimit goes to the list screen along with the
                            // fetched friends.
                            UIFriendListInvite inviteScreen = UIFriendListInvite.Create(_Frame, "frame_invite", _FrameRect, _FriendList, _SelectedFriends =>
                                {
                                    Print.Log("UIDialogFriendListInvite fiends selected " + _SelectedFriends.Count);
                                    // The list dialog is removed first, and then a fresh indicator
                                    // covers the invite request.
                                    close();
                                    
                                    UIProcessing.Instantiate();
                                    Promise p = _FriendProvider.InviteFriends(_Redeem, _SelectedFriends);
                                    p.OnResolved(UIProcessing.DestroyInstance);
                                    // An invite failure shows the login error dialog and logs that
                                    // key.
                                    p.OnFail(() =>
                                    {
                                        UIDialogText.Instantiate(UIDialogModal.DEFAULT_ID, Language.Get("ERROR"), Language.Get("ERROR_CANT_LOGIN_TO_FACEBOOK"), true, UIDialog.BehaviourType.HideIfHidden, false);
                                        StatisticManager.LogErrorMessage("ERROR_CANT_LOGIN_TO_FACEBOOK");
                                    });
                                }, _FriendProvider.InviteLimit);
                            return inviteScreen.Rect;
                        }, close));
            });
    }
}
