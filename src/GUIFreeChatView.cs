/*
 * Shows a bot chat balloon above the table's chat button, using bot styles with the reply button
 * on the left. BuildMessage shortens the text and sizes the balloon, and Update then places the
 * balloon each frame, keeping it inside the table and moving the arrow to match.
 */
using UnityEngine;

public class GUIFreeChatView : GUIChatView
{
    private const float MAX_WIDTH = 250.0f;
    private const int ROW_COUNT = 5;

    public static GUIFreeChatView Instantiate(Table _Table) {		
		GUIFreeChatView Window = UITools.CreateObject<GUIFreeChatView>(_Table, "FreeChatView");
        Window.Create(_Table);
		return Window;
	}

    protected override UIStyle RightStyle
    {
        get { return UIRender.GetStyle("game_chat_message_right_bot_bg"); }
    }

    protected override UIStyle LeftStyle
    {
        get { return UIRender.GetStyle("game_chat_message_left_bot_bg"); }
    }

    protected override UIStyle DividerStyle
    {
        get { return UIRender.GetStyle("game_chat_divider_bot"); }
    }

    protected override UIStyle ReplyButtonStyle
    {
        get { return UIRender.GetStyle("game_chat_reply_button_bot_left"); }
    }

    protected override bool LeftReplyButton
    {
        get { return true; }
    }

    protected override void Create(Table _Table) {
        base.Create(_Table);
        ArrowOffset = 20;
    }
    
    protected override void Update() {
        base.Update();

        if (m_Table.IsNotNULL() && Active) {
            Rect buttonRect = m_Table.ChatButtonRect;
            // Centers the balloon horizontally on the chat button, with its bottom at the button's
            // top edge.
            Vector2 position = new Vector2(buttonRect.x + (buttonRect.width - WindowRectInWCS.width)*0.5f, buttonRect.y - WindowRectInWCS.height);

            // The safe area is the table rect inset on each side by 5 times the table's world
            // width divided by the viewport width.
            float border = ROW_COUNT*m_Table.RectInWCS.width/UICamera.viewPort.width;
            Rect safeArea = new Rect(m_Table.RectInWCS.position + Vector2.one*border, m_Table.RectInWCS.size - (Vector2.one*border)*2);
            Vector2 conShift = UITools.ConstrainRect(new Rect(position, WindowRectInWCS.size), safeArea);
            if (conShift.magnitude > 0.001f) {
                position += conShift;
                // After a shift, the arrow offset is recomputed as half the balloon width plus 12,
                // minus the x shift converted from world to local units, so the arrow stays over
                // the button.
                ArrowOffset = Mathf.Round(WindowRect.width*0.5f)+12-conShift.x*WindowRect.width/WindowRectInWCS.width;
            }            

            RectInWCS = new Rect(position, RectInWCS.size);
        }
    }

    protected override void BuildMessage() {
        string message = m_ChatText.Nick + " : " + m_ChatText.Text;
        m_Message = Utility.ShortenString(message, ROW_COUNT, MAX_WIDTH, GetTextStyle(message));
        Vector2 winSize = CalcBaloonSize(m_Message, MAX_WIDTH);
        // The window is centered within the 250-unit maximum width, so a 200-unit balloon gets x
        // 25 and an arrow offset of 112.
        ArrowOffset = Mathf.Round(winSize.x*0.5f)+12;

        WindowRect = new Rect(Mathf.Round((MAX_WIDTH-winSize.x)*0.5f), 0, winSize.x, winSize.y);

        SoundManager.instance.PlaySfx2D("MsgIn");

        base.BuildMessage();
    }

    protected override UIStyle GetTextStyle(string _Text) {
        return UIRender.GetStyle("game_chat_player_text_bot");    
    }
}
