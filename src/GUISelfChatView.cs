/*
 * Shows the local player's chat bubble at a fixed top-left position, (5, 50), using the top-styled
 * backgrounds and text. For each message, the text is shortened to at most five rows within 250
 * units of width. The bubble rect is then recomputed, a sound is played and the base class builds
 * the message. Each frame, Update copies WindowRect into Rect.
 */
using System.Linq;
using UnityEngine;

public class GUISelfChatView : GUIChatView
{
    public static GUISelfChatView Instantiate(Roulette _Roulette, ulong _Player)
    {
        GUISelfChatView Result = UITools.CreateObject<GUISelfChatView>(_Roulette, "SelfChatView");
        Result.Create(_Roulette, _Player);

        return Result;
    }

    protected override UIStyle RightStyle { get { return UIRender.GetStyle("game_chat_message_right_top_bg"); } }

    protected override UIStyle LeftStyle { get { return UIRender.GetStyle("game_chat_message_left_top_bg"); } }

    private static Vector2 POSITION     = new Vector2(5, 50);
    private static float   MAX_WIDTH    = 250;
    private static int     ROW_COUNT    = 5;

    public void Create(Roulette _Roulette, ulong _Player)
    {
        base.Create(_Roulette);
        ArrowOffset = 20;
    }

    protected override void Update()
    {
        base.Update();

        // because text position is dynamic
        Rect = WindowRect;
    }

    protected override void BuildMessage()
    {
        // Shortened with the same text style that GetTextStyle returns, so the measured size
        // matches what is drawn.
        m_Message = m_ChatText.Text.ShortenString(ROW_COUNT, MAX_WIDTH, GetTextStyle(m_ChatText.Text));
        UpdateRect();

        SoundManager.instance.PlaySfx2D("MsgOut");

        base.BuildMessage();
    }

    protected override UIStyle GetTextStyle(string _Text)
    {
        return UIRender.GetStyle("game_chat_player_text_top");
    }

    private void UpdateRect()
    {
        Vector2 Size = CalcBaloonSize(m_Message, MAX_WIDTH);
        // The bubble is at least 60 units wide, even for a very short message.
        Size.x = Mathf.Max(60, Size.x);
        WindowRect = new Rect(POSITION.x, POSITION.y, Size.x, Size.y);
    }
}
