/*
 * Lays out one chat message in one of two ways. A message with a separate nick shows the nick and
 * a colon, then the first text line beside them, with any overflow joined into a second label
 * below. Otherwise the whole text goes into one label in the default style, with an observer's
 * nick already folded into the text. Create prepares the strings and line height, then forces a
 * first Rebuild. Later Rebuild calls skip work when the width is unchanged, or when a one-line
 * message still fits.
 */
using UnityEngine;

public class UIChatText : UIChatNode
{
    private UIText m_Text1Label;
    private UIText m_Text2Label;
    private UIText m_NickLabel;
    private UIText m_Colon;

    private float m_TextLineHeight;
    /// <summary>
    /// Full width of a one-line message, or positive infinity when it wraps. Rebuild uses it to
    /// widen without redoing the layout.
    /// </summary>
    private float m_LastLineWidth;

    private UIString m_Nick;
    private UIString m_Text;

    public static UIChatText Create(UINode _Group, string _ID, Rect _Rect, UIChat.IEntity _Entity)
    {
        UIChatText result = UITools.CreateObject<UIChatText>(_Group, _ID);
        result.Create(_Rect, _Entity);
        return result;
    }

    protected virtual UIStyle DefaultStyle
    {
        get { return AppConfig.IS_HD ? UIRender.GetStyle("game_chat_text_label_hd") : UIRender.GetStyle("game_chat_text_label"); }
    }

    protected virtual UIStyle NickStyle
    {
        get { return AppConfig.IS_HD ? UIRender.GetStyle("game_dialog_chat_player_nick_hd") : UIRender.GetStyle("game_dialog_chat_player_nick"); }
    }

    protected virtual UIStyle TextStyle
    {
        get { return AppConfig.IS_HD ? UIRender.GetStyle("game_dialog_chat_player_text_hd") : UIRender.GetStyle("game_dialog_chat_player_text"); }
    }

    /// <summary>
    /// Without _Force, an equal width returns at once. A width at least as large as the single line
    /// only stretches the rect. Any other case redoes the split and height.
    /// </summary>
    public override Rect Rebuild(float _Width, bool _Force = false)
    {
        if (!_Force)
        {
            if (this.RectInLCS.width == _Width)
            {
                return this.Rect;
            }
            if (this.m_LastLineWidth != float.PositiveInfinity && _Width >= this.m_LastLineWidth)
            {
                this.RectInLCS = new Rect(this.RectInLCS.x, this.RectInLCS.y, _Width, this.RectInLCS.height);
                return this.Rect;
            }
        }

        if (this.m_Text == null)
        {
            return this.Rect;
        }

        // The labels are created on the first pass and reused afterward. Later passes only
        // reposition them and set their text, or hide them.
        if (this.m_Nick != null)
        {
            if (this.m_NickLabel.IsNULL())
            {
                this.NickStyle.RequestSymbols(this.m_Nick);
                this.m_NickLabel = UIText.Create(this, "nick", new Rect(this.RectInLCS.x + this.TextStyle.Padding.left, this.RectInLCS.y, this.NickStyle.CalcWidth(this.m_Nick), this.m_TextLineHeight), string.Empty, this.NickStyle, false);
                this.m_NickLabel.RenderedText = this.m_Nick;

                this.m_Colon = UIText.Create(this, "colon", new Rect(this.RectInLCS.x + this.TextStyle.Padding.left + this.m_NickLabel.RectInLCS.width, this.RectInLCS.y, this.NickStyle.CalcWidth(": "), this.m_TextLineHeight), ": ", this.NickStyle, false);
            }

            UIString line1, line2;
            float height;
            this.BuildTextLines(_Width, out line1, out line2, out height);
            float nickOffset = this.m_NickLabel.RectInLCS.width + this.m_Colon.RectInLCS.width;
            // The message counts as one line when the height equals one line height. For example,
            // a 60 nick and a 14 colon with a 100 line give 174, so any later width of 174 or more
            // skips the split.
            this.m_LastLineWidth = Mathf.Approximately(height, this.m_TextLineHeight) ? nickOffset + this.TextStyle.CalcScreenWidth(line1) : float.PositiveInfinity;

            // Вывод полученных строк

            if (line1 != null)
            {
                if (this.m_Text1Label.IsNULL())
                {
                    this.m_Text1Label = UIText.Create(this, "text", this.RectInLCS, string.Empty, this.TextStyle, false);
                }
                else
                {
                    this.m_Text1Label.gameObject.SetActive(true);
                }
                // The first line starts after the nick and colon and gets the remaining width.
                this.m_Text1Label.Rect = new Rect(this.RectInLCS.x + nickOffset, this.RectInLCS.y, _Width - nickOffset, this.m_TextLineHeight);
                this.m_Text1Label.RenderedText = line1;
            }
            else if (this.m_Text1Label.IsNotNULL())
            {
                this.m_Text1Label.gameObject.SetActive(false);
            }

            if (line2 != null)
            {
                if (this.m_Text2Label.IsNULL())
                {
                    this.m_Text2Label = UIText.Create(this, "text2", this.RectInLCS, string.Empty, this.TextStyle, false);
                }
                else
                {
                    this.m_Text2Label.gameObject.SetActive(true);
                }
                // The second label sits one line below and spans the full width. Its height covers
                // every wrapped line after the first.
                this.m_Text2Label.Rect = new Rect(this.RectInLCS.x, this.RectInLCS.y + this.m_TextLineHeight, _Width, height - this.m_TextLineHeight);
                this.m_Text2Label.RenderedText = line2;
            }
            else if (this.m_Text2Label.IsNotNULL())
            {
                this.m_Text2Label.gameObject.SetActive(false);
            }

            this.RectInLCS = new Rect(this.RectInLCS.x, this.RectInLCS.y, _Width, height);
        }
        else
        {
            this.DefaultStyle.RequestSymbols(this.m_Text);

            // Wrapping width excludes the style's horizontal padding. The height of the result
            // sets the node's height.
            Vector2 size = this.DefaultStyle.CalcScreenSize(this.m_Text, _Width - DefaultStyle.Padding.horizontal);

            this.RectInLCS = new Rect(this.RectInLCS.x, this.RectInLCS.y, _Width, size.y);

            this.m_LastLineWidth = Mathf.Approximately(size.y, this.m_TextLineHeight) ? size.x : float.PositiveInfinity;

            if (this.m_Text1Label.IsNULL())
            {
                this.m_Text1Label = UIText.Create(this, "text", this.RectInLCS, string.Empty, DefaultStyle, false);
            }
            this.m_Text1Label.Rect = this.RectInLCS;
            this.m_Text1Label.RenderedText = this.m_Text;
        }

        return this.Rect;
    }

    protected override void Create(Rect _Rect, UIChat.IEntity _Entity)
    {
        base.Create(_Rect, _Entity);

        ChatText chatText = _Entity as ChatText;

        // An observer's nick is merged into the text as "nick: text", so that text takes the
        // single-label branch in Rebuild. A player's nick stays separate and takes the nick
        // branch.
        if (chatText.Observer)
        {
            if (string.IsNullOrEmpty(chatText.Nick))
            {
                this.m_Text = new UIString(chatText.Text).CombineSymbols();
            }
            else
            {
                this.m_Text = new UIString(Utility.StringFormat("{0}: {1}", chatText.Nick, chatText.Text)).CombineSymbols();
            }
        }
        else
        {
            this.m_Text =  new UIString(chatText.Text).CombineSymbols();

            if (!string.IsNullOrEmpty(chatText.Nick))
            {
                this.m_Nick = new UIString(chatText.Nick, 12).CombineSymbols();
            }
        }

        // This must be set before the forced Rebuild below, which uses the line height for every
        // label and for the one-line test.
        this.m_TextLineHeight = this.TextStyle.CalcLineHeight();

        this.Rebuild(_Rect.width, true);
    }

    private void BuildTextLines(float _Width, out UIString _Line1, out UIString _Line2, out float _Height)
    {
        _Line1 = null;
        _Line2 = null;
        _Height = 0;

        UIString[] splitUIStrings = this.TextStyle.SplitText(this.m_Text, _Width - this.TextStyle.Padding.horizontal - this.m_NickLabel.RectInLCS.width - this.m_Colon.RectInLCS.width);

        if (splitUIStrings.Length >= 1)
        {
            _Line1 = splitUIStrings[0];
            _Height += this.m_TextLineHeight;
        }

        if (splitUIStrings.Length >= 2)
        {
            UIString line2 = new UIString((int?)null, true);
            for (int lineIndex = 1; lineIndex < splitUIStrings.Length; lineIndex++)
            {
                line2.AppendRange(splitUIStrings[lineIndex]);
                _Height += this.m_TextLineHeight;
            }
            _Line2 = line2;
        }
    }
}
