/*
 * Shows one friend row with an avatar on the left, and a nickname above an invite-status area to
 * its right. Create measures both texts to split the row height between them and builds the status
 * area. Update then polls the friends provider every frame and rebuilds the status area only when
 * the friend's invited state changes.
 */
using System;
using Object = UnityEngine.Object;
using UnityEngine;

public class UISocialFriendItem : UIObjectsListItemSelective
{
    SocialFriend m_Friend;
    FriendListProviderSocialManager m_FriendsProvider;

    /// <summary>
    /// The invited state last drawn, compared against the provider to detect changes.
    /// </summary>
    bool m_Invited = false;
    UINode m_InviteLabel;

    public UISocialFriendItem() { }

    public static UISocialFriendItem Create(UINode _Group, string _ID, Rect _Rect, SocialFriend _Friend, FriendListProviderSocialManager _FriendsProvider, string _Background)
    {
        UISocialFriendItem node = UITools.CreateObject<UISocialFriendItem>(_Group, _ID);
        node.Create(_Rect, _Friend, _FriendsProvider, _Background);
        return node;
    }

    void Update()
    {
        // Skips polling until Create has stored the friend and the provider.
        if (m_Friend == null || m_FriendsProvider == null)
        {
            return;
        }

        UpdateInviteLabel();
    }

    void Create(Rect _Rect, SocialFriend _Friend, FriendListProviderSocialManager _FriendsProvider, string _Background)
    {
        base.Create(_Rect, _Background);

        float padding = 10f;
        // The avatar is a square of side row height - 2 at the left. The text column starts at x =
        // row height.
        UIWebImage.Create(this, "avatar", new Rect(0f, 1f, RectInLCS.height - 2f, RectInLCS.height - 2f), AtlasManager.instance.PrefetchGenericImage(_Friend.PictureUrl, int.MaxValue, true),
                        UIRender.GetStyle("default_avatar"), false, UIScaleMode.ScaleToFit, UIReflectType.None, UIWebImage.FadeAnimationType.FADE_IN);

        UIStyle nickStyle = UIRender.GetStyle("social_profile_name" + (AppConfig.IS_HD ? "_hd" : string.Empty));
        float nickWidth = RectInLCS.width - RectInLCS.height - padding;
        float nickHeight = nickStyle.CalcScreenSize(_Friend.ShortName, nickWidth).y;

        UIStyle inviteLabelStyle = UIRender.GetStyle("social_friends_invited_label" + (AppConfig.IS_HD ? "_hd" : string.Empty));
        float inviteLabelHeight = inviteLabelStyle.CalcScreenSize(Language.Get("FRIENDS_DIALOG_GAME_INVITE_STATUS"), nickWidth).y;

        // Caps the nickname at two thirds of the row and gives the rest to the status label. A 90
        // px row gives a 60 px nickname and a 30 px label.
        if (nickHeight > 2f * RectInLCS.height / 3f)
        {
            nickHeight = 2f * RectInLCS.height / 3f;
            inviteLabelHeight = RectInLCS.height - nickHeight;
        }

        // Centres both text lines vertically. A 90 px row with heights 40 and 20 gives an offset
        // of 15. In the capped case the heights fill the row, so the offset is 0.
        float labelsOffset = (RectInLCS.height - (nickHeight + inviteLabelHeight)) / 2f;

        UIText.Create(this, "nick", new Rect(RectInLCS.height, labelsOffset, nickWidth, nickHeight), _Friend.ShortName, nickStyle);
        m_InviteLabel = UINode.Create(this, "invite_label", new Rect(RectInLCS.height, labelsOffset + nickHeight, nickWidth, inviteLabelHeight));

        // Stored after the labels are built. UpdateInviteLabel below needs both.
        m_FriendsProvider = _FriendsProvider;
        m_Friend = _Friend;

        // Forced because m_Invited starts false, and a friend who is not invited would otherwise
        // leave the status area empty.
        UpdateInviteLabel(true);
    }

    void UpdateInviteLabel(bool _Force = false)
    {
        if (m_InviteLabel.IsNULL())
        {
            return;
        }

        if (m_FriendsProvider == null)
        {
            return;
        }

        // Nothing changes unless the state differs from the last one drawn or the call is forced.
        if (m_FriendsProvider.FriendIsInvited(m_Friend)== m_Invited && !_Force)
        {
            return;
        }

        m_Invited = m_FriendsProvider.FriendIsInvited(m_Friend);

        // Clears the old status children before building the new ones.
        m_InviteLabel.RemoveAllNodes();

        // Reserves 40 px on the right. The sign is drawn in the left 20 px of that space, lifted 5
        // px in HD.
        float inviteSignWidth = 40;

        if (m_FriendsProvider.FriendIsInvited(m_Friend))
        {
            UIStyle inviteLabelStyle = UIRender.GetStyle("social_friends_invited_label" + (AppConfig.IS_HD ? "_hd" : string.Empty));
            UIText.Create(m_InviteLabel, "invite", new Rect(0f, 0f, m_InviteLabel.RectInLCS.width - inviteSignWidth, m_InviteLabel.RectInLCS.height), Language.Get("FRIENDS_DIALOG_GAME_INVITE_STATUS"), inviteLabelStyle);
            UIImage.Create(m_InviteLabel, "sign", new Rect(m_InviteLabel.RectInLCS.width - inviteSignWidth, (AppConfig.IS_HD) ? -5 : 0, inviteSignWidth/2f, m_InviteLabel.RectInLCS.height), UIRender.GetStyle("friends_invite_sign"));
        }
        else
        {
            UIStyle inviteLabelStyle = UIRender.GetStyle("social_friends_invite_label" + (AppConfig.IS_HD ? "_hd" : string.Empty));
            UIText.Create(m_InviteLabel, "invite", new Rect(0f, 0f, m_InviteLabel.RectInLCS.width - inviteSignWidth, m_InviteLabel.RectInLCS.height), Language.Get("FRIENDS_DIALOG_GAME_INVITE_STATUS"), inviteLabelStyle);
        }
    }
}
