/*
 * Chat line holding a single button. Its size comes from the label text, and it ignores later
 * rebuild widths.
 */
using UnityEngine;

public class UIChatButton : UIChatNode
{
    public static UIChatButton Create(UINode _Group, string _ID, Rect _Rect, UIChat.IEntity _Entity)
    {
        UIChatButton result = UITools.CreateObject<UIChatButton>(_Group, _ID);
        result.Create(_Rect, _Entity);
        return result;
    }

    private UIStyle ButtonStyle
    {
        get { return AppConfig.IS_HD ? UIRender.GetStyle("game_chat_button_hd") : UIRender.GetStyle("game_chat_button"); }
    }

    private float Margin
    {
        get { return 10.0f; }
    }

    /// <summary>
    /// The width is ignored, so a button never wraps or stretches; the size it got in Create stays
    /// fixed.
    /// </summary>
    public override Rect Rebuild(float _Width, bool _Force = false)
    {
        return this.Rect;
    }

    protected override void Create(Rect _Rect, UIChat.IEntity _Entity)
    {
        base.Create(_Rect, _Entity);

        // This expects the entity to be a ChatAction, whose Label is localized and whose Action
        // becomes the click handler.
        ChatAction chatAction = _Entity as ChatAction;

        string buttonText = Language.Get(chatAction.Label);

        Vector2 size = this.ButtonStyle.CalcScreenSize(buttonText);

        this.RectInLCS = new Rect(this.RectInLCS.x, this.RectInLCS.y, size.x, size.y);

        // The button is shifted 10 to the right inside a node that is exactly as wide as the text.
        UIButton.Create(this, "button", new Rect(this.RectInLCS.x + this.Margin, this.RectInLCS.y, size.x, size.y), buttonText, this.ButtonStyle, chatAction.Action);
    }
}
