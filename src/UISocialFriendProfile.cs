/*
 * Builds a friend profile panel: a spacer, a framed avatar, the full name, and an invite area with
 * a random hint. The invite area shows either an "invited" label with a sign or an invite button.
 * Update polls each frame and redraws the name or the invite area only when the friend's name or
 * invited state changes. The invite button sends the invitation through the social friends
 * provider and shows a processing overlay until the promise resolves. On success it logs the
 * invitation and caches the friend; on failure it shows an error dialog.
 */
using System.Collections.Generic;
using Object = UnityEngine.Object;
using UnityEngine;

public class UISocialFriendProfile : UILinkedList
{
    #region Consts
    /// <summary>
    /// Static, so it is shared by every profile instance. It holds the hint number chosen last by
    /// any of them, and GetHintText uses it to avoid repeating that number.
    /// </summary>
    static int m_LastHintNumber = 0;

    /// <summary>
    /// The name last written to m_NameGroup.
    /// </summary>
    string m_Name;
    UIText m_NameGroup;
    /// <summary>
    /// The invited state last drawn in the invite area.
    /// </summary>
    bool m_IsInvited;
    UINode m_InviteGroup;
    #endregion

    public static UISocialFriendProfile Create(UINode _Group, string _ID, Rect _Rect, SocialFriend _Profile)
    {
        UISocialFriendProfile node = UITools.CreateObject<UISocialFriendProfile>(_Group, _ID);
        node.Create(_Rect, _Profile);
        return node;
    }

    public SocialFriend Friend{get; private set;}

    #region UINode
    void Update()
    {
        if (Friend == null)
        {
            return;
        }

        UpdateName();
        UpdateInvite();
    }
    #endregion

    void Create(Rect _Rect, SocialFriend _Friend)
    {
        Create(_Rect, Direction.Vertical);

        // Must be set before CreateDescrNode, which reads Friend.PictureUrl.
        Friend = _Friend;

        CreateDescrNode();

        // Forced so the first pass draws even when the friend's state matches the field defaults,
        // such as a null FullName against a null m_Name.
        UpdateName(true);
        UpdateInvite(true);
    }

    void CreateDescrNode()
    {
        CreateEmptyNode(AppConfig.IS_HD ? 55 : 15);

        UINode node = UINode.Create(this, "info", new Rect(0f, 0f, RectInLCS.width, 400f), false);
        {
            // Vertical layout inside the 400 px info node: the avatar at 40 (118 px tall), the
            // name at 168, and the invite area at 213.
            float y = 40;
            {
                const float AVATARSIZE = 118f;
                UINode img = UINode.Create(node, "avatar_node", new Rect((RectInLCS.width - AVATARSIZE) / 2f, y, AVATARSIZE, AVATARSIZE), false);
                {
                    UIWebImage.Create(img, "avatar", new Rect(0f, 1f, AVATARSIZE, AVATARSIZE), AtlasManager.instance.PrefetchGenericImage(Friend.PictureUrl, int.MaxValue, true),
                        UIRender.GetStyle("default_avatar"), false, UIScaleMode.ScaleToFit, UIReflectType.None, UIWebImage.FadeAnimationType.FADE_IN);

                    UIStyle frameStyle = UIRender.GetStyle("avatar_white_frame");
                    // The white frame rect is the avatar rect with the style's padding added.
                    UIResizableNode.Create(img, "ResizableNode", img.RectInLCS, (_Node) =>
                    {
                        UIFrame.Create(_Node, "avatar_frame", frameStyle.AddPaddingToRect(img.RectInLCS), frameStyle);
                    });
                }
            }
            y += 128;
            m_NameGroup = UIText.Create(node, "name", new Rect(0f, y, node.RectInLCS.width, 40f), string.Empty, UIRender.GetStyle("social_friends_title_label"));

            y += 45;
            m_InviteGroup = UINode.Create(node, "invite", new Rect(0f, y, node.RectInLCS.width, 120f), false);
        }
    }

    void UpdateName(bool _Force = false)
    {
        if (m_NameGroup.IsNULL())
        {
            return;
        }

        if (Friend.FullName == m_Name && !_Force)
        {
            return;
        }

        m_Name = Friend.FullName;

        m_NameGroup.Text = m_Name;
    }

    void UpdateInvite(bool _Force = false)
    {
        // Without a provider of this type, the invite area is left as it is.
        FriendListProviderSocialManager friendsProvider = SocialManager.Instance as FriendListProviderSocialManager;

        if (m_InviteGroup.IsNULL() || friendsProvider == null)
        {
            return;
        }

        if (friendsProvider.FriendIsInvited(Friend) == m_IsInvited && !_Force)
        {
            return;
        }

        m_IsInvited = friendsProvider.FriendIsInvited(Friend);

        m_InviteGroup.RemoveAllNodes();

        // A new random hint is picked only when the area is rebuilt, not on every frame.
        UIText.Create(m_InviteGroup, "name", new Rect(0f, 0f, m_InviteGroup.RectInLCS.width, 70), GetHintText(), UIRender.GetStyle("social_friends_hint_label"));

        float inviteButtonHeight = AppConfig.IS_HD ? 45 : 50;
        if (m_IsInvited == true)
        {
            UIStyle labelInviteStyle = UIRender.GetStyle("social_friend_profile_invited");
            string strInviteText = Language.Get("FRIENDS_DIALOG_GAME_INVITE_STATUS");
            // Centres the label by its measured width and puts a 20 px sign 40 px to its left.
            // With a group width of 300 and a label width of 100, the label starts at 100 and the
            // sign at 60.
            float labelInviteWidth = labelInviteStyle.CalcScreenWidth(strInviteText);
            float labelPosX = (m_InviteGroup.RectInLCS.width - labelInviteWidth)/2f;
            UIText.Create(m_InviteGroup, "invite", new Rect(labelPosX, 83, labelInviteWidth, inviteButtonHeight), strInviteText, labelInviteStyle);
            UIImage.Create(m_InviteGroup, "sign", new Rect(labelPosX - 40, 83, 20, inviteButtonHeight), UIRender.GetStyle("friends_invite_sign"));
        }
        else
        {
            string inviteButtonBgStyle = (AppConfig.IS_HD) ? "dialog_button_neutral_social_hd" : "dialog_button_neutral_social";

            // The button fills the middle third of the area, 2 px narrower and shorter than the
            // slot. Its ID includes the provider's lowercased invite label.
            UIButton.Create(m_InviteGroup, string.Format("invite_{0}_friend_button", friendsProvider.InviteFriendsLabel.ToLowerInvariant()), new Rect(m_InviteGroup.RectInLCS.width / 3, 83, m_InviteGroup.RectInLCS.width / 3 - 2, inviteButtonHeight - 2), 
                true, // _Align
                true, // _Progressable
                false, // _Pixelate,
                Language.Get("FRIENDS_DIALOG_GAME_INVITE_STATUS"), 
                UIRender.GetStyle(inviteButtonBgStyle),
                () =>
                {
                    LogButtonClick();
                    UIProcessing.Instantiate();
                    // Invites only this friend, passing the app download link.
                    Promises.Promise promise = friendsProvider.InviteFriends(AppConfig.DOWNLOAD_APP_LINK, new List<SocialFriend> { Friend });
                    promise.OnSuccess(() => LogInvitation());
                    promise.OnSuccess(() => friendsProvider.AddInvitedFriendToCache(Friend));
                    // The processing overlay shown above is removed when the promise resolves.
                    promise.OnResolved(UIProcessing.DestroyInstance);
                    promise.OnFail(() =>
                    {
                        UIDialogText.Instantiate(UIDialogModal.DEFAULT_ID, Language.Get("ERROR"), Language.Get("ERROR_CANT_LOGIN_TO_FACEBOOK"), true, UIDialog.BehaviourType.HideIfHidden);

                        StatisticManager.LogErrorMessage("ERROR_CANT_LOGIN_TO_FACEBOOK");
                    });
                },
                UIButtonHoverModificator.AppearingEffect,
                null);
        }
    }

    int GetTotalHintsNumForGame(GameID _GameID)
    {
        // Slots and blackjack have 5 hints; every other game has 1.
        return _GameID == GameID.SLOTS || _GameID == GameID.BLACKJACK ? 5 : 1;
    }

    string GetHintText()
    {
        if (m_IsInvited)
        {
            return Language.Get("FRIEND_ALREADY_INVITED");
        }

        // Picks a random game from GAMES_ID. Unity's integer Random.Range excludes its upper
        // bound, so the index is 0 to Count - 1 and the hint number below is 1 to glbHintsNum.
        int gameIdPos = Random.Range(0, AppConfig.GAMES_ID.Count);
        GameID gameId = AppConfig.GAMES_ID[gameIdPos];
        int glbHintsNum = GetTotalHintsNumForGame(gameId);

        int hintNum = Random.Range(1, glbHintsNum + 1);
        // Avoids the previous number by stepping past it and wrapping. With 5 hints, a last value
        // of 5 and a roll of 5, the number becomes 6 and then wraps to 1. With only 1 hint, 1
        // becomes 2 and then wraps back to 1, so it repeats.
        if(hintNum == m_LastHintNumber)
        {
          hintNum ++;
        }

        if(hintNum > glbHintsNum)
        {
            hintNum = 1;
        }

        m_LastHintNumber = hintNum;

        // The localisation key combines the game's name and the hint number.
        return Language.Get(string.Format("INVITE_AND_PLAY_{0}_{1}", Account.instance.GetNameByGameID(gameId), hintNum));
    }

    void LogInvitation()
    {
        StatisticManager.LogInviteSocialFriend(SocialManager.Instance.SocialName, Friend);
    }

    void LogButtonClick()
    {
        StatisticManager.LogSocialInviteButton(SocialManager.Instance.SocialName, Friend);
    }

    void CreateEmptyNode(float _Height)
    {
        // A spacer of the given height with zero width.
        UINode.Create(this, "null", new Rect(0f, 0f, 0f, _Height), false);
    }
}
