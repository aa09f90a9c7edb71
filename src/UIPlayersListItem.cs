/*
 * A selectable list row for one player: the base item with its background plus a lite profile
 * child 10 narrower than the row. Showing only the nick lets the profile fill the full height; any
 * other flag mix insets it by 1 at top and bottom.
 */
using UnityEngine;

public class UIPlayersListItem : UIObjectsListItemSelective
{
    public static UIPlayersListItem Create(UINode _Group, string _ID, Rect _Rect, PlayerInfo _Player, string _Background, PlayerInfo.PropertyFlag _PropertyFlag = PlayerInfo.PropertyFlag.Nick | PlayerInfo.PropertyFlag.Amount | PlayerInfo.PropertyFlag.Status)
    {
        UIPlayersListItem node = UITools.CreateObject<UIPlayersListItem>(_Group, _ID);
        node.Create(_Rect, _Player, _Background, _PropertyFlag);
        return node;
    }

    private void Create(Rect _Rect, PlayerInfo _Player, string _Background, PlayerInfo.PropertyFlag _PropertyFlag)
    {
        Create(_Rect, _Background);

        UIPlayerProfileLite.Create(this, "profile", (_PropertyFlag == PlayerInfo.PropertyFlag.Nick ? new Rect(RectInLCS.x, RectInLCS.y, RectInLCS.width - 10f, RectInLCS.height) : new Rect(RectInLCS.x, RectInLCS.y + 1f, RectInLCS.width - 10f, RectInLCS.height - 2f)), _Player, _PropertyFlag);
    }
}
