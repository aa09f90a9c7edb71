/*
 * Shows a chat message as a balloon attached to one player's seat. Styles, arrow position and text
 * style all come from the table's BaloonStyle for that player, which gives horizontal alignment
 * and whether the arrow points up or down. BuildMessage shortens the text, measures the balloon
 * and sets ArrowOffset and WindowRect before the base class builds it. Update then places the view
 * over the player's rect each frame, or moves it off screen when the table returns no rect.
 */
using UnityEngine;

public class GUIPlayerChatView : GUIChatView
{
    /// <summary>
    /// Position used to hide the balloon when the player has no rect on the table.
    /// </summary>
    private static Vector2 OFFSCREEN_OFFSET = new Vector2(-1000, -1000);
    /// <summary>
    /// Maximum number of text rows before the message is shortened.
    /// </summary>
    private static int ROW_COUNT = 3;   

    public enum BaloonAlign
    {
        CENTER,
        LEFT,
        RIGHT
    }

    public enum PlayerChatViewOrientation
    {
        ArrowOnTop,
        ArrowOnBottom
    }

    public class BaloonStyle
    {
        public BaloonStyle(BaloonAlign _Align, PlayerChatViewOrientation _Valign)
        {
            Align = _Align;
            Valign = _Valign;
        }

        public BaloonAlign Align { get; private set; }
        public PlayerChatViewOrientation Valign { get; private set; }
    }

    private PlayerBase m_Player;
    private float m_MaxWidth;

    public static GUIPlayerChatView Instantiate(UINode _Group, Table _Table, PlayerBase _Player)
    {
        GUIPlayerChatView view = UITools.CreateObject<GUIPlayerChatView>(_Group, "PlayerChatView");
        view.Create(_Table, _Player);
        return view;
    }

    protected override UIStyle RightStyle
    {
        get
        {
            BaloonStyle style = GetStyle();

            if (style.Valign == PlayerChatViewOrientation.ArrowOnTop)
            {
                return UIRender.GetStyle("game_chat_message_right_top_bg");
            }

            return UIRender.GetStyle("game_chat_message_right_bot_bg");
        }
    }

    protected override UIStyle LeftStyle
    {
        get
        {
            BaloonStyle style = GetStyle();

            if (style.Valign == PlayerChatViewOrientation.ArrowOnTop)
            {
                return UIRender.GetStyle("game_chat_message_left_top_bg");
            }

            return UIRender.GetStyle("game_chat_message_left_bot_bg");
        }
    }

    protected override UIStyle DividerStyle
    {
        get
        {
            BaloonStyle style = GetStyle();

            return style.Valign == PlayerChatViewOrientation.ArrowOnTop ? UIRender.GetStyle("game_chat_divider_top") : UIRender.GetStyle("game_chat_divider_bot");
        }
    }

    protected override UIStyle ReplyButtonStyle
    {
        get
        {
            BaloonStyle style = GetStyle();
            // Builds names such as "game_chat_reply_button_top_left"; CENTER falls into the
            // "_right" branch.
            string syle = style.Valign == PlayerChatViewOrientation.ArrowOnTop ? "game_chat_reply_button_top" : "game_chat_reply_button_bot";
            if (style.Align == BaloonAlign.LEFT)
            {
                syle += "_left";
            }
            else
            {
                syle += "_right";
            }
            return UIRender.GetStyle(syle);
        }
    }

    protected override bool LeftReplyButton
    {
        get
        {
            BaloonStyle style = GetStyle();
            return style.Align == BaloonAlign.LEFT;
        }
    }

    public void Create(Table _Table, PlayerBase _Player)
    {
        base.Create(_Table);
        m_Player = _Player;
    }

    protected override void Update()
    {
        base.Update();
        if (m_Table.IsNotNULL() && Active)
        {
            Rect rect;
            rect = new Rect();


            if (m_Table.IsNotNULL() && m_Table.GetRectForPlayer(m_Player, ref rect))
            {
                float k = transform.lossyScale.x;
                Vector3 about = transform.position;
                // Centers an m_MaxWidth-wide box over the player rect, then shifts it by
                // WindowRect.x in world units. Example: k 1, rect.x 100, width 100, max width 300
                // gives 0 + WindowRect.x.
                about.x = rect.x - (m_MaxWidth * k - rect.width) * 0.5f + WindowRect.x * k;
                about.y = rect.y + (15f + WindowRect.y) * transform.lossyScale.y;
                transform.position = about;
            }
            else
                Offset = OFFSCREEN_OFFSET;
        }
    }

    protected override void BuildMessage()
    {
        // The fixed width also drives Update's centering, which uses m_MaxWidth.
        m_MaxWidth = 300;

        BaloonStyle style = GetStyle();

        // Leaves room for the reply button on each of the three rows.
        m_Message = Utility.ShortenString(m_ChatText.Text, ROW_COUNT, m_MaxWidth - ReplyWidth, GetTextStyle(m_ChatText.Text));

        Vector2 msgSize = CalcBaloonSize(m_Message, m_MaxWidth);

        ArrowOffset = GetArrowOffset(style, msgSize);
        WindowRect = GetMessageRect(style, msgSize);

        SoundManager.instance.PlaySfx2D("MsgIn", -1);
        base.BuildMessage();
    }
    protected override UIStyle GetTextStyle(string _Text)
    {
        BaloonStyle style = GetStyle();

        UIStyle textStyle = style.Valign == PlayerChatViewOrientation.ArrowOnTop ? UIRender.GetStyle("game_chat_player_text_top") : UIRender.GetStyle("game_chat_player_text_bot");
        // Wraps the shared style in a new UIStyle instance, so the caller does not receive the
        // object UIRender holds.
        return new UIStyle(textStyle);
    }

    private float GetArrowOffset(BaloonStyle _Style, Vector2 _MsgSize)
    {
        float off = -12;
        // Example with width 200 and a right sprite width of s: CENTER gives 88, RIGHT gives -12,
        // and LEFT gives 200 - s.
        float coof = Mathf.Round(_MsgSize.x*0.5f) + off;

        float rArrowOff = RightStyle.GetSpriteSize().width + off;

        switch (_Style.Align)
        {
            case BaloonAlign.CENTER:
                return coof;
            case BaloonAlign.LEFT:
                return coof + 0.5f * _MsgSize.x - rArrowOff;
            case BaloonAlign.RIGHT:
                return coof - 0.5f * _MsgSize.x;
            default:
                return 0;
        }
    }

    private Rect GetMessageRect(BaloonStyle _Style, Vector2 _MsgSize)
    {
        float modifier = 1;

        // On event-based tables the seat view's scale shrinks the alignment shift. A zero scale is
        // ignored so the modifier stays 1.
        if (m_Table is PokerEventBased)
        {
            UINode playerView = (m_Table as PokerEventBased).PlayersAnimator.GetPlayerView(m_Player.Info.ID);

            if (playerView.IsNotNULL())
                if (!Mathf.Approximately(playerView.transform.lossyScale.x, 0))
                    modifier = playerView.transform.lossyScale.x;
        }

        float xOff = 0;

        float arrowOff = -12;
        float coof = Mathf.Round((m_MaxWidth - _MsgSize.x) * 0.5f);
        float rArrowOff = (_Style.Valign == PlayerChatViewOrientation.ArrowOnBottom) ? RightStyle.GetSpriteSize().width : LeftStyle.GetSpriteSize().width;

        switch (_Style.Align)
        {
            case BaloonAlign.CENTER:
                xOff = coof;
                break;
            case BaloonAlign.LEFT:
                // Example with width 200 and modifier 1: coof is 50, so LEFT gives 50 - 40 + 12 =
                // 22, and RIGHT gives 90 minus the arrow sprite width.
                xOff = coof - 0.5f * (_MsgSize.x - modifier * 120) - arrowOff;
                break;
            case BaloonAlign.RIGHT:
                xOff = coof + 0.5f * (_MsgSize.x - modifier * 120) - rArrowOff;
                break;

        }

        if (_Style.Valign == PlayerChatViewOrientation.ArrowOnTop)
        {
            float yOff = Mathf.Approximately(modifier, 1) ? 5 : 0;

            return new Rect(xOff, yOff, _MsgSize.x, _MsgSize.y);
        }

        // With the arrow at the bottom, the balloon is offset by its full height plus a margin of
        // 7 or 8.
        float yOff2 = Mathf.Approximately(modifier, 1) ? 7 : 8;

        return new Rect(xOff, -_MsgSize.y - yOff2, _MsgSize.x, _MsgSize.y);
    }

    private BaloonStyle GetStyle()
    {
        // This default keeps the style properties usable before Create has supplied a table and
        // player.
        if (m_Table.IsNULL() || m_Player == null)
        {
            return new BaloonStyle(BaloonAlign.CENTER, PlayerChatViewOrientation.ArrowOnTop);
        }

        return m_Table.GetBaloonStyle(m_Player);
    }


}
