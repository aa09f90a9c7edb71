/*
 * A vertical linked list that places an empty spacer node above a UIGetSocialFriendsNode, which
 * pushes the connect prompt down by 170 on HD or 130 otherwise.
 */
using System;
using UnityEngine;

public class UIGetSocialFriendsView : UILinkedList
{
    public static UIGetSocialFriendsView Create(UINode _Group, string _ID, Rect _Rect, Action _Action)
    {
        UIGetSocialFriendsView _Node = UITools.CreateObject<UIGetSocialFriendsView>(_Group, _ID);
        _Node.Create(_Rect, _Action);
        return _Node;
    }

    public void Create(Rect _Rect, Action _Action)
    {
        this.Create(_Rect, UILinkedList.Direction.Vertical);
        UINode.Create(this, "null", new Rect(0f, 0f, 0f, AppConfig.IS_HD ? 170 : 130), false);
        // The content spans the list's width and receives _Action unchanged.
        UIGetSocialFriendsNode.Create(this, "content", new Rect(0f, 0f, base.RectInLCS.width, 200f), _Action);
    }
}
