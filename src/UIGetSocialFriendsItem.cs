/*
 * Adds an invite-friends entry to a selectable list row when the social manager implements
 * IFriendsInviter: a square avatar tile with a centered icon, and a label to its right.
 */
using UnityEngine;

public class UIGetSocialFriendsItem : UIObjectsListItemSelective
{
    public static UIGetSocialFriendsItem Create(UINode _Group, string _ID, Rect _Rect, string _Background)
    {
        UIGetSocialFriendsItem _Node = UITools.CreateObject<UIGetSocialFriendsItem>(_Group, _ID);
        _Node.Create(_Rect, _Background);
        return _Node;
    }

    protected override void Create(Rect _Rect, string _Background)
    {
        base.Create(_Rect, _Background);
        IFriendsInviter inviter = SocialManager.Instance as IFriendsInviter;
        // If the social manager does not implement IFriendsInviter, the row keeps only its base
        // content.
        if (inviter != null && this.IsNotNULL())
        {
            // The avatar is a square of the row height minus 2, placed 1 unit down.
            UIImage _Image = UIImage.Create(this, "avatar_social", new Rect(0f, 1f, base.RectInLCS.height - 2f, base.RectInLCS.height - 2f), inviter.InviteFriendsStyle, false);
            UIStyle _Icon = new UIStyle(inviter.InviteFriendsIcon);
            _Icon.StateNormal.ScaleMode = UIScaleMode.ScaleToFit;
            // The icon fills the middle half of the avatar. A 60-unit tile gives a 30x30 icon at
            // (15, 15).
            UIImage.Create(_Image, "icon_social", new Rect(_Image.RectInLCS.width / 4f, _Image.RectInLCS.height / 4f, _Image.RectInLCS.width / 2f, _Image.RectInLCS.height / 2f), _Icon, false);
            // The label starts right after the square avatar and leaves 30 units free at the row's
            // right end.
            Rect _LabelSize = new Rect(base.RectInLCS.height, 1f, base.RectInLCS.width - 30f - base.RectInLCS.height, base.RectInLCS.height - 2f);
            UIText.Create(this, "label", _LabelSize, inviter.InviteFriendsLabel, UIRender.GetStyle("lite_profile_name" + ((!AppConfig.IS_HD) ? string.Empty : "_hd")), false, default(int?));
        }
    }
}
