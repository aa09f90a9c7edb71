/*
 * Base for a one-line profile text shown in a bubble. For the player's own account with editing
 * allowed, it builds a text field and an edit button and routes the field's events to virtual
 * hooks. Otherwise it builds a read-only label that Update refreshes every frame from Text. The
 * bubble's width follows the text width plus the edit icon. It animates out to the full width
 * while editing and back when editing ends. Subclasses supply the text, placeholder, length limit
 * and style, and LabelText and LabelAlpha work on whichever control exists.
 */
using System.Collections;
using UnityEngine;

public abstract class UIPlayerTextField : UINode
{
    private const float TOGGLE_DURATION = 0.15f;
    private const float EDIT_ICON_SIZE = 26f;

    public PlayerInfo Player
    {
        get { return m_Player; }
        set
        {
            if (m_Player != value) {
                m_Player = value;

                if (m_Player != null) {
                    UpdateLabel();
                }
            }
        }
    }
    /// <summary>
    /// Editing needs a player, that player being the account itself, and the flag passed to Create.
    /// </summary>
    protected bool CanEdit { get { return m_Player != null && m_Player.IsAccount && m_CanEdit; } }

    protected Rect BackgroundRect { get { return new Rect(0f, 0f, FieldWidth, RectInLCS.height); } }
    protected Rect TextFieldRect { get { return new Rect(0f, 0f, TextWidth, RectInLCS.height); } }
    /// <summary>
    /// A 26-square icon, vertically centred, overlapping the last 5 units of the text area.
    /// </summary>
    protected Rect EditButtonRect { get { return new Rect(TextWidth - 5f, (RectInLCS.height - EDIT_ICON_SIZE) * 0.5f, EditWidth, EDIT_ICON_SIZE); } }

    protected string LabelText
    {
        get
        {
            if (CanEdit) {
                return m_TextField.IsNotNULL() ? m_TextField.Text : string.Empty;
            } else {
                return m_Text.IsNotNULL() ? m_Text.Text : string.Empty;
            }
        }
        set
        {
            // The editable path does not call TextChanged here; the read-only path calls the hook
            // itself after setting the text.
            if (CanEdit) {
                if (m_TextField.IsNotNULL()) {
                    m_TextField.Text = value;
                }
            } else {
                if (m_Text.IsNotNULL()) {
                    m_Text.Text = value;

                    TextChanged(value);
                }
            }
        }
    }
    protected float LabelAlpha
    {
        get
        {
            if (CanEdit) {
                // Reads as 0 when the control does not exist.
                return m_TextField.IsNotNULL() ? m_TextField.TextColor.a : 0f;
            } else {
                return m_Text.IsNotNULL() ? m_Text.Alpha : 0f;
            }
        }
        set
        {
            if (CanEdit) {
                if (m_TextField.IsNotNULL()) {
                    Color color = m_TextField.TextColor;
                    color.a = value;
                    m_TextField.TextColor = color;
                }
            } else {
                if (m_Text.IsNotNULL()) {
                    m_Text.Alpha = value;
                }
            }
        }
    }

    protected abstract string Text { get; }
    protected abstract string Placeholder { get; }
    protected abstract int MaxLength { get; }

    protected abstract UIStyle TextStyle { get; }

    float FieldWidth { get { return TextWidth + EditWidth; } }
    float TextWidth
    {
        get
        {
            // An empty editable field is measured by its placeholder, so the bubble fits the hint.
            string text = (CanEdit && string.IsNullOrEmpty(Text)) ? Placeholder : Text;
            // Text width plus 5, capped so the icon still fits: in a 300-wide editable field the
            // cap is 300 - 26 - 5 = 269, and text measuring 100 gives 105.
            return Mathf.Min(TextStyle.CalcScreenWidth(text) + 5f, RectInLCS.width - EditWidth - 5f);
        }
    }
    float EditWidth { get { return CanEdit ? EDIT_ICON_SIZE : 0f; } }

    PlayerInfo m_Player;
    bool m_CanEdit;

    UINode m_Background;
    UITextField m_TextField;
    UIText m_Text;
    UIButton m_EditButton;

    void Update()
    {
        // Only the read-only label is polled, so typing in an editable field is never overwritten.
        if (Player != null && !CanEdit) {
            UpdateLabel();
        }
    }

    protected void Create(Rect _Rect, PlayerInfo _Player, bool _CanEdit)
    {
        Create(_Rect);

        // Both fields are set before any child is built, since CanEdit and the width properties
        // the children use depend on them.
        m_Player = _Player;
        m_CanEdit = _CanEdit;

        m_Background = CreateBackground();

        if (CanEdit) {
            m_TextField = CreateTextField();
            m_TextField.TextChanged += TextChanged;
            m_TextField.EditingStarted += EditingStarted;
            m_TextField.EditingEndedChangesReverted += EditingReverted;
            m_TextField.EditingEndedChangesConfirmed += EditingConfirmed;

            // The edit button starts editing on the text field.
            m_EditButton = CreateEditButton(() => m_TextField.StartEditing());
        } else {
            m_Text = CreateText();
        }
    }

    protected virtual UINode CreateBackground()
    {
        UINode background = null;
        background = UIImage.Create(this, "background", BackgroundRect, UIRender.GetStyle("profile_status_bubble"));
        background.Alpha = 0.5f;
        return background;
    }

    private UITextField CreateTextField()
    {
        return UITextField.Create(this, "player_field", TextFieldRect, Text, Placeholder, TextStyle, MaxLength, true, UIKeyboardType.Text);
    }

    private UIText CreateText()
    {
        // The read-only label spans the whole node rather than the measured text width.
        return UIText.Create(this, "player_field", RectInLCS, Text, TextStyle, false, MaxLength);
    }

    private UIButton CreateEditButton(System.Action _Action)
    {
        UIButton node = UIButton.Create(this, "edit_button", EditButtonRect, string.Empty, UIRender.GetStyle("profile_edit_style"), _Action, UIButtonHoverModificator.DarkenColor);
        node.Alpha = 0.75f;
        return node;
    }
    
    private void UpdateLabel()
    {
        // The bubble is resized only when the shown text actually differs from Text.
        if (LabelText != Text) {
            LabelText = Text;

            if (m_Background.IsNotNULL()) {
                m_Background.Rect = new Rect(m_Background.Rect.x, m_Background.Rect.y, FieldWidth, m_Background.Rect.height);
            }
        }
    }

    protected virtual void TextChanged(string _Text) { }

    protected virtual void EditingStarted()
    {
        Toggle();
    }

    protected virtual void EditingReverted(string _Text)
    {
        Toggle(false);
    }

    protected virtual void EditingConfirmed(string _Text)
    {
        Toggle(false);
    }

    /// <summary>
    /// True means editing starts: the field widens to the full node and the edit button hides.
    /// False shrinks the field back to the text width, moves the button to the new text end and
    /// shows it again. The activeSelf check flips the button only when its state does not match
    /// already.
    /// </summary>
    void Toggle(bool _Value = true)
    {
        if (m_TextField.IsNotNULL()) {
            m_TextField.Rect = new Rect(m_TextField.Rect.x, m_TextField.Rect.y, _Value ? RectInLCS.width : TextWidth, m_TextField.Rect.height);
        }

        if (m_EditButton.IsNotNULL() && m_EditButton.gameObject.activeSelf == _Value) {
            if (!_Value) {
                m_EditButton.Rect = EditButtonRect;
            }
            m_EditButton.gameObject.SetActive(!_Value);
        }
        
        if (m_Background.IsNotNULL()) {
            // Stops any running width animation so two animations never fight over the bubble.
            StopAllCoroutines();
            StartCoroutine(ToggleRoutine(_Value));
        }
    }

    /// <summary>
    /// Time runs from 0 to 1 over 0.15 seconds: at 60 fps each step is about 0.11, so about 9
    /// frames. The final assignment snaps to the exact target. The start width is read when the
    /// routine begins, so an interrupted animation continues from the current width.
    /// </summary>
    IEnumerator ToggleRoutine(bool _Value)
    {
        float source = m_Background.Rect.width;
        float target = _Value ? RectInLCS.width : FieldWidth;

        float time = 0f;
        while (time < 1f) {
            m_Background.Rect = new Rect(m_Background.Rect.x, m_Background.Rect.y, Mathf.Lerp(source, target, time), m_Background.Rect.height);

            time += Time.deltaTime / TOGGLE_DURATION;

            yield return null;
        }

        m_Background.Rect = new Rect(m_Background.Rect.x, m_Background.Rect.y, target, m_Background.Rect.height);
    }
}
