/*
 * Builds the invite-friends dialog in fixed coordinates. It holds a title, a framed info block
 * with lead text, icon, message and tips, a framed counter showing progress over the maximum under
 * a star, and a centered row of invite buttons. Each button calls InviteManager with the invite's
 * redeem value for its channel. The layout is created once in Create and nothing updates it
 * afterwards.
 */
using System;
using UnityEngine;

public class UIInvite : UINode
{
    public static string ID
    {
        get
        {
            return "UIContentInvite";
        }
    }

    public static UIInvite Create(UINode _Group, string _ID, Rect _Rect, InviteInfo _Info)
    {
        UIInvite uIInvite = UITools.CreateObject<UIInvite>(_Group, _ID);
        uIInvite.Create(_Rect, _Info);
        return uIInvite;
    }

    public void Create(Rect _Rect, InviteInfo _Info)
    {
        base.Create(_Rect);
        UIText.Create(this, "title", new Rect(0f, 0f, base.RectInLCS.width, 63f), Language.Format("FRIENDS_INVITE_DIALOG_TITLE", new object[]{_Info.Descr}), UIRender.GetStyle("friends_invite_dialog_title"), false, null);
        Rect infoRect = new Rect(0f, 79f, base.RectInLCS.width, 309f);
        UIUtils.CreateInnerFrame(this, infoRect, null, false, null, null);
        // A missing or empty icon style gives zero size, so the icon column is only 60 wide and
        // the message text starts 60 units in.
        UISize iconSize = (_Info.IconStyle != null && (object)_Info.IconStyle != (object)UIStyle.none) ? _Info.IconStyle.SpriteSize : UISize.Zero;
        UIText.Create(this, "data0", new Rect(infoRect.x, infoRect.y + 14f, infoRect.width, 48f), Language.Get("FRIENDS_INVITE_DIALOG_PRE_TEXT", false, null), UIRender.GetStyle("friends_invite_dialog_info"), false, null);
        UIImage.Create(this, "data1", new Rect(infoRect.x, infoRect.y + 62f, iconSize.width + 60f, 162f), _Info.IconStyle, false);
        UIText.Create(this, "data2", new Rect(infoRect.x + iconSize.width + 60f, infoRect.y + 62f, infoRect.width - (iconSize.width + 60f), 162f), _Info.Text, UIRender.GetStyle("friends_invite_dialog_text"), false, null);
        UIText.Create(this, "data3", new Rect(infoRect.x, infoRect.y + 229f, infoRect.width, 80f), Language.Get("FRIENDS_INVITE_DIALOG_POST_TEXT", false, null), UIRender.GetStyle("friends_invite_dialog_tips"), false, null);
        Rect counterRect = new Rect(base.RectInLCS.x, base.RectInLCS.y + 398f, 189f, 130f);
        UIUtils.CreateInnerFrame(this, counterRect, null, false, null, null);
        this.DrawCounters("counter", counterRect, _Info);
        UIText.Create(this, "counter_title", new Rect(counterRect.x, counterRect.yMax, counterRect.width, 33f), Language.Get("FRIENDS_INVITE_DIALOG_INVITE_FRIENDS", false, null), UIRender.GetStyle("friends_invite_dialog_counter_title"), false, null);
        // Each available channel takes a 165-wide slot; with all three the row is 495 wide, and it
        // is centered in the button area by halving the leftover width.
        float rowWidth = (InviteManager.IsSMSAvailable ? 165f : 0f) + (InviteManager.IsEmailAvailable ? 165f : 0f) + (InviteManager.IsSocialAbailable ? 165f : 0f);
        float buttonAreaHeight = 185f;
        // The button area starts 221 units in and stops 56 short of the right edge. For example, a
        // 900-wide dialog at x 0 gives a 623-wide area, and with three slots the first slot starts
        // at 221 + 64 = 285.
        Rect buttonArea = new Rect(base.RectInLCS.x + 221f, base.RectInLCS.y + 368f, _Rect.width - 221f - 56f, buttonAreaHeight);
        float buttonX = buttonArea.x + (buttonArea.width - rowWidth) * 0.5f;
        if (InviteManager.IsSMSAvailable)
        {
            // The button is inset 21 units within its 165-wide slot; the vertical term is zero
            // because the area is exactly 185 high, which leaves the button 19 below the area top.
            Rect smsRect = new Rect(buttonX + 21f, buttonArea.y + (buttonArea.height - 185f) * 0.5f + 19f, 123f, 122f);
            UIButton.Create(this, "button_sms", smsRect, true, true, true, "SMS", delegate(UINode _GroupNode)
            {
                UIImage.Create(_GroupNode, "icon_sms", _GroupNode.RectInLCS, UIRender.GetStyle("friends_invite_dialog_button_sms_icon"), false);
            }, UIRender.GetStyle("friends_invite_dialog_button_sms"), delegate
            {
                InviteManager.InviteBySMS(_Info.Redeem);
            }, UIButtonHoverModificator.AppearingEffect, null);
            // Moves to the next slot so that later buttons follow this one.
            buttonX += 165f;
        }
        if (InviteManager.IsEmailAvailable)
        {
            Rect emailRect = new Rect(buttonX + 21f, buttonArea.y + (buttonArea.height - 185f) * 0.5f + 19f, 123f, 122f);
            UIButton.Create(this, "button_email", emailRect, true, true, true, "E-mail", delegate(UINode _GroupNode)
            {
                UIImage.Create(_GroupNode, "icon_email", _GroupNode.RectInLCS, UIRender.GetStyle("friends_invite_dialog_button_email_icon"), false);
            }, UIRender.GetStyle("friends_invite_dialog_button_email"), delegate
            {
                InviteManager.InviteByEMail(_Info.Redeem);
            }, UIButtonHoverModificator.AppearingEffect, null);
            buttonX += 165f;
        }
        // The social button appears whenever the social manager can invite friends; its label,
        // icon and style come from that manager.
        IFriendsInviter friendsInviter = SocialManager.Instance as IFriendsInviter;
        if (friendsInviter != null && this.IsNotNULL())
        {
            Rect socialRect = new Rect(buttonX + 21f, buttonArea.y + (buttonArea.height - 185f) * 0.5f + 19f, 123f, 122f);
            UIButton.Create(this, "button_social", socialRect, true, true, true, friendsInviter.InviteFriendsLabel, delegate(UINode _GroupNode)
            {
                UIImage.Create(_GroupNode, "icon_social", _GroupNode.RectInLCS, friendsInviter.InviteFriendsIcon, false);
            }, friendsInviter.InviteFriendsStyle, delegate
            {
                InviteManager.InviteBySocial(_Info.Redeem);
            }, UIButtonHoverModificator.AppearingEffect, null);
        }
    }

    /// <summary>
    /// Stacks the star above the progress text and centers the pair vertically in the rect; for
    /// example, a 40-high star and 30-high text in the 130-high counter leave 30 units above the
    /// star.
    /// </summary>
    private void DrawCounters(string _ID, Rect _Rect, InviteInfo _Info)
    {
        string text = string.Format("{0}/{1}", _Info.Progress, _Info.Max);
        UIStyle starStyle = UIRender.GetStyle("friends_invite_dialog_star");
        UIStyle counterStyle = UIRender.GetStyle("friends_invite_dialog_counter");
        float textHeight = counterStyle.CalcHeight(text, _Rect.width, true);
        float totalHeight = starStyle.SpriteSize.height + textHeight;
        Rect starRect = new Rect(_Rect.x, _Rect.y + (_Rect.height - totalHeight) * 0.5f, _Rect.width, starStyle.SpriteSize.height);
        UIImage.Create(this, _ID + ".image", starRect, starStyle, false);
        UIText.Create(this, _ID + ".text", new Rect(_Rect.x, starRect.yMax, _Rect.width, textHeight), text, counterStyle, false, null);
    }
}
