/*
 * Builds a prompt to connect a social account. A title naming the inviter's label and a message
 * are stacked top-down using a running y offset, followed by a social login button. The button
 * logs its click and then calls _Action when it is set.
 */
using System;
using UnityEngine;

public class UIGetSocialFriendsNode : UIObjectsListItem
{
    public static UIGetSocialFriendsNode Create(UINode _Group, string _ID, Rect _Rect, Action _Action)
    {
        UIGetSocialFriendsNode _Node = UITools.CreateObject<UIGetSocialFriendsNode>(_Group, _ID);
        _Node.Create(_Rect, _Action);
        return _Node;
    }

    public void Create(Rect _Rect, Action _Action)
    {
        base.Create(_Rect);
        float _YOffset = 0f;
        float _Height = 48f;
        IFriendsInviter inviter = SocialManager.Instance as IFriendsInviter;
        // The text column is a third of the standard page width minus 10, centered within _Rect.
        float _CenterX = (MenuUtils.STANDART_PAGES_VIEW.width - 10f) / 3f;
        float _X = (_Rect.width - _CenterX) / 2f;
        UIText.Create(this, "connect_label", new Rect(_X, _YOffset, _CenterX, _Height), Language.Format("CONNECT_SOCIAL", new object[]
        {
            inviter.InviteFriendsLabel.ToUpper()
        }), UIRender.GetStyle("social_friends_title_label"), false, default(int?));
        // The title is 48 tall and the message 26 (48 - 22). The button therefore starts at y 84,
        // which is 48 + 26 + 10.
        _YOffset += _Height;
        _Height -= 22f;
        UIText.Create(this, "message_label", new Rect(_X, _YOffset, _CenterX, _Height), Language.Get("PLAY_AND_INVITE_FRIENDS"), UIRender.GetStyle("social_friends_title_message"), false, default(int?));
        _YOffset += _Height + 10f;
        float _ButtonWigth = 595f;
        // The button is 595 wide and 120 tall, centered horizontally in _Rect.
        this.m_Button = UIUtils.CreateSocialLoginButton(this, new Rect((_Rect.width - _ButtonWigth) / 2f, _YOffset, _ButtonWigth, 120f), delegate
        {
            this.LogButtonClick();
            if (_Action != null)
            {
                _Action();
            }
        });
    }

    private void LogButtonClick()
    {
        // The click is logged under the button node's Name.
        StatisticManager.LogUIButtonClick(this.m_Button.Name, null);
    }

    private UINode m_Button;
}
