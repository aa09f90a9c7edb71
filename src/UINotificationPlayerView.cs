/*
 * Lays out a player card with a 90-unit avatar at the left, centred vertically. When _ShowInfo is
 * true it also adds a three-line block with nick, balance and level. That block sits in a separate
 * content node, which is then moved to centre the block vertically. The avatar is a child of the
 * card itself, so centring the content node does not move it.
 */
using UnityEngine;

public class UINotificationPlayerView : UINode
{
    private const int ICON_SIZE = 90;

    public UINotificationPlayerView() { }

    public static UINotificationPlayerView Create(UINode _Group, string _ID, Rect _Rect, PlayerInfo _Player, bool _ShowInfo,
        UIStyle _TitleStyle, UIStyle _TextStyle)
    {
        var view = UITools.CreateObject<UINotificationPlayerView>(_Group, _ID);
        view.Create(_Rect, _Player, _ShowInfo, _TitleStyle, _TextStyle);
        return view;
    }

    public void Create(Rect _Rect, PlayerInfo _Player, bool _ShowInfo, UIStyle _TitleStyle, UIStyle _TextStyle)
    {
        base.Create(_Rect);

        var content = UINode.Create(this, "content", new Rect(0, 0, Rect.width, Rect.height));

        const float SPACING = 15f;

        var textStyle = _TitleStyle;
        var textStyleSmall = _TextStyle;

        var iconPos = SPACING;
        // For a 120-high card the avatar goes to y = (120 - 90) / 2 = 15.
        var iconCenteredY = (Rect.height - ICON_SIZE) * 0.5f;
        UIPlayerAvatar2.Create(this, "avatar", new Rect(iconPos, iconCenteredY, ICON_SIZE, ICON_SIZE), Color.white, _Player);

        if (_ShowInfo)
        {
            var textPos = 0f;
            // Text starts after the left spacing, the avatar and a further gap: 90 + 15 + 10 =
            // 115.
            var textX = ICON_SIZE + SPACING + 10;

            UIText.Create(content, "palyer_name", new Rect(textX, textPos, _Rect.width - textX, textStyle.CalcLineHeight()), _Player.Nick, textStyle);
            textPos += textStyle.CalcLineHeight() + textStyle.Padding.bottom;

            UIText.Create(content, "player_balance", new Rect(textX, textPos, _Rect.width - textX, textStyleSmall.CalcLineHeight()), _Player.Amount.ToDisplayCurrencyString(), textStyleSmall);
            textPos += textStyleSmall.CalcLineHeight() + textStyle.Padding.bottom;

            UIText.Create(content, "palyer_level", new Rect(textX, textPos, _Rect.width - textX, textStyleSmall.CalcLineHeight()), Language.Format("NOTIFICATION_MESSAGE_INVITE_PLAYER_LEVEL", _Player.Level), textStyleSmall);
            textPos += textStyleSmall.CalcLineHeight();

            // textPos now holds the height of the whole block. With a 30-high title, 4 units of
            // bottom padding and 24-high small lines it is 30 + 4 + 24 + 4 + 24 = 86, so in a
            // 120-high content node the block moves down by 17.
            content.Rect = new Rect(content.Rect.x, (content.Rect.height - textPos) * 0.5f, content.Rect.width, content.Rect.height);
        }
    }
}
