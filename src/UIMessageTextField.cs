/*
 * Builds a chat input bar that resizes to its text inside a maximum area. It holds a text field, a
 * send button drawn by a separate label, and on the left either an attach-picture button or a
 * speech-input button. Create stores the settings, sizes the node and builds the fixed children.
 * Every text change runs UpdateTextField, which refits the node's Rect through
 * FitRectAndBuildStyle and then re-lays out each existing child from the rect properties. The
 * per-frame Update refreshes speech feedback and the send label, then calls CheckExtraButtons to
 * add or remove the side widgets. Sending goes through SendMessageButtonAction for the button or
 * SendMessage for the keyboard's confirm, and both end in SendMessageHandler.
 */
using UnityEngine;
using System;

public class UIMessageTextField : UINode
{
    /// <summary>
    /// Limits the layout: its width and height cap the bar's size, and its yMax is where the bar's
    /// bottom edge is kept.
    /// </summary>
    private Rect m_MaxArea;
    private Action<string> m_SendText;
    private Action<string> m_SendImage;
    private UINode m_Background = null;
    private UITextField m_TextField = null;
    private UIButton m_SendButton = null;
    private UILabel m_SendButtonImg = null;
    private UILabel m_SpeechState = null;
    private UIImage m_SpeechIcon = null;
    private UIMessageProgress m_SpeechProgress = null;
    private UIButton m_SpeechButton = null;
    private Recognizer m_Recognizer = null;

    private UIButton m_AddPictureButton = null;
    private UISupportAttach m_AttachNode = null;
    /// <summary>
    /// Full path of the picked image; SendMessageButtonAction passes it to m_SendImage while an
    /// attachment node exists.
    /// </summary>
    private string m_AttachFilename;

    private bool m_Dark = false;
    private bool m_AddAttachButton = false;
    private bool m_CanLoadFromAlbum = false;
    private bool m_ContinueEditingAfterSend = false;
    private int m_SendButtonWidth = 0;
    private string m_SendButtonStyleName = string.Empty;

    private static PhotoPicker.CancelDelegate s_CancelHandler;

    public UIMessageTextField() {
    }

    public static UIMessageTextField Create(UINode _Group, string _ID, Rect _Rect, string _Text, int _SendButtonWidth, string _SendButtonStyleName, Action<string> _SendText, bool _Dark = false, Action<string> _SendImage = null, bool _ContinueEditingAfterSend = false) {
        var node = UITools.CreateObject<UIMessageTextField>(_Group, _ID);
        node.Create(_Rect, _Text, _SendButtonWidth, _SendButtonStyleName, _SendText, _Dark, _SendImage, _ContinueEditingAfterSend);
        return node;
    }

    public UITextField TextField {
        get {
            return m_TextField;
        }
    }

    public bool IsEditing {
        get {
            return !m_TextField.IsNULL() && m_TextField.IsEditing;
        }
    }

    /// <summary>
    /// HD light gives 10 top and 18 bottom, HD dark gives 2 and 2, and non-HD gives 16 and 24
    /// whatever m_Dark is.
    /// </summary>
    private int TopMargin {
        get {
            return AppConfig.IS_HD ? (m_Dark ? 2 : 10) : 16;
        }
    }
    private int BottomMargin {
        get {
            return AppConfig.IS_HD ? (m_Dark ? 2 : 18) : 24;
        }
    }
    private UIStyle SpeechStateStyle
    {
        get
        {
            return UIRender.GetStyle(m_Dark ? "messages_recstate_dark" : "messages_recstate");
        }
    }
    private int RightMargin {
        get {
            return m_Dark ? 5 : 42;
        }
    }
    private int LeftMargin {
        get {
            return m_Dark ? 5 : 19;
        }
    }
    /// <summary>
    /// Vertical space left for text and side controls, e.g. a non-HD bar 80 high leaves 80 - (16 +
    /// 24) = 40.
    /// </summary>
    private int TextHeight {
        get {
            return Mathf.FloorToInt(RectInLCS.height) - (TopMargin + BottomMargin);
        }
    }
    private float SendButtonOverHeight {
        get {
            return 15f;
        }
    }
    /// <summary>
    /// Hit zone for the invisible send button: the visible send rect widened 5 px to the left and
    /// extended by SendButtonOverHeight above and below. For example, with xMax 640, width 100 and
    /// light margin 42, the label starts at 498 and the zone at 493 with width 105.
    /// </summary>
    private Rect SendButtonRectZone {
        get {
            return new Rect(
                RectInLCS.xMax - m_SendButtonWidth - RightMargin - 5f,
                RectInLCS.y + TopMargin - SendButtonOverHeight,
                m_SendButtonWidth + 5,
                (float)(TextHeight + 1) + 2f * SendButtonOverHeight
            );
        }
    }
    private Rect SendButtonRect {
        get {
            return new Rect(
                RectInLCS.xMax - m_SendButtonWidth - RightMargin,
                RectInLCS.y + TopMargin,
                m_SendButtonWidth,
                (float)(TextHeight + 1)
            );
        }
    }
    public bool AttachButtonSupport {
        get {
            return m_AddAttachButton;
        }
        set {
            m_AddAttachButton = value;
            CheckExtraButtons();
        }
    }

    /// <summary>
    /// Attach is offered only if the caller allows it, the album picker is supported (checked in
    /// DoEnable) and an image callback exists.
    /// </summary>
    private bool AttachButtonEnable {
        get {
            return m_AddAttachButton && m_CanLoadFromAlbum && (m_SendImage != null);
        }
    }

    public Rect MaxArea {
        get {
            return m_MaxArea;
        }
        // Create assigns the field directly because the text field does not exist yet; later
        // assignments re-lay out at once using the current text.
        set {
            m_MaxArea = value;
            if(m_TextField.IsNotNULL()) {
                UpdateTextField(m_TextField.Text);
            }
        }
    }

    /// <summary>
    /// Text area is the node's local rect minus MsgAreaPadding, so it moves with the side icon and
    /// the send button width.
    /// </summary>
    private Rect TextFieldRect {
        get {
            return MsgAreaPadding.Remove(RectInLCS);
        }
    }

    /// <summary>
    /// Square at the left and top margins whose side is the sprite width, but no more than
    /// TextHeight, so the icon shrinks on a short bar.
    /// </summary>
    private Rect SpeechIconRect
    {
        get
        {
            return new Rect(RectInLCS.xMin + LeftMargin, RectInLCS.yMin + TopMargin,
                Mathf.Min(SpeechIconSize, TextHeight), Mathf.Min(SpeechIconSize, TextHeight));
        }
    }
    /// <summary>
    /// Resolves to "messages_mic" off HD, and to "messages_mic_hd" or "messages_mic_dark_hd" on HD;
    /// the dark variant exists only with HD.
    /// </summary>
    private UIStyle SpeechStyle
    {
        get
        {
            var styleName = "messages_mic";

            if(AppConfig.IS_HD && m_Dark)
                styleName += "_dark";

            if(AppConfig.IS_HD)
                styleName += "_hd";

            return UIRender.GetStyle(styleName);
        }
    }
    /// <summary>
    /// Unlike the text field and mic styles, the bubble takes the "_dark" suffix on non-HD too.
    /// </summary>
    private UIStyle BubbleStyle {
        get {
            string name = "messages_newmsg_bubble";
            if(m_Dark) {
                name += "_dark";
            }
            if(AppConfig.IS_HD) {
                name += "_hd";
            }
            return UIRender.GetStyle(name);
        }
    }
    private UIStyle TextFieldStyle {
        get {
            string name = "messages_newmsg_textfield";
            if(AppConfig.IS_HD && m_Dark) {
                name += "_dark";
            }
            if(AppConfig.IS_HD) {
                name += "_hd";
            }
            return UIRender.GetStyle(name);
        }
    }
    /// <summary>
    /// Suffixes are appended to the caller's base style name in the order dark, then HD, e.g. base
    /// + "_dark_hd".
    /// </summary>
    private UIStyle SendButtonBgStyle {
        get {
            string name = m_SendButtonStyleName;
            if(m_Dark) {
                name += "_dark";
            }
            if(AppConfig.IS_HD) {
                name += "_hd";
            }
            return UIRender.GetStyle(name);
        }
    }
    private int SpeechIconSize {
        get {
            return Mathf.RoundToInt(SpeechStyle.SpriteSize.width);
        }
    }

    public string Text {
        get {
            if(m_TextField.IsNotNULL()) {
                return m_TextField.Text;
            }
            return string.Empty;
        }
        set {
            if(m_TextField.IsNotNULL()) {
                m_TextField.Text = value;
            }
        }
    }

    /// <summary>
    /// The left inset clears the side icon plus 5 px when speech or attach is active, and otherwise
    /// is just LeftMargin. The right inset clears the send button, e.g. light with width 100 gives
    /// 42 + 100 + 5 = 147.
    /// </summary>
    private RectOffset MsgAreaPadding {
        get {
            return new RectOffset(
                (Account.instance.EnableSpeechKit || AttachButtonEnable) ? Mathf.RoundToInt(SpeechIconRect.xMax) + 5 : LeftMargin,
                RightMargin + m_SendButtonWidth + (m_Dark ? 0 : 5),
                TopMargin,
                BottomMargin
            );
        }
    }

    /// <summary>
    /// Forwards subscriptions to the text field; when the field is absent nothing is stored, so
    /// handlers should be added after Create.
    /// </summary>
    public event Action<Rect> KeyboardRectChanged {
        add {
            if(m_TextField.IsNotNULL()) {
                m_TextField.KeyboardRectChanged += value;
            }
        }
        remove {
            if(m_TextField.IsNotNULL()) {
                m_TextField.KeyboardRectChanged -= value;
            }
        }
    }
    public event Action<string> ChangesReverted {
        add {
            if(m_TextField.IsNotNULL()) {
                m_TextField.EditingEndedChangesReverted += value;
            }
        }
        remove {
            if(m_TextField.IsNotNULL()) {
                m_TextField.EditingEndedChangesReverted -= value;
            }
        }
    }

    public void BeginEditing() {
        if(m_TextField.IsNotNULL()) {
            m_TextField.StartEditing();
        }
    }

    /// <summary>
    /// The text field stores the opposite flag, so true here sets DontCheckFocus to false.
    /// </summary>
    public void ChangeCheckFocus(bool _Check) {
        m_TextField.DontCheckFocus = !_Check;
    }

    /// <summary>
    /// Undoes AddScreenshotAttach: removes the attachment node and restores the alpha of the
    /// picture button and text field. It expects both the attachment node and the picture button to
    /// exist.
    /// </summary>
    public void DeleteScreenshotAttach() {
        m_AttachNode.Remove();
        m_AddPictureButton.SetAlpha(1f);
        m_TextField.SetAlpha(1f);
    }

    /// <summary>
    /// Album support is re-read on every enable and feeds AttachButtonEnable, which
    /// CheckExtraButtons applies on the next Update.
    /// </summary>
    protected override void DoEnable() {
        base.DoEnable();
        m_CanLoadFromAlbum = PhotoPicker.supportPromtType(PhotoPicker.PromptType.FromAlbum);
    }

    /// <summary>
    /// Runs every frame: mirrors recognizer state into the icon, progress, send label and status
    /// text, and dims controls by content.
    /// </summary>
    private void Update()
    {
        if(m_SpeechIcon.IsNotNULL()) {
            m_SpeechIcon.State = (m_Recognizer != null && m_Recognizer.Status == Recognizer.State.Recording ? UIStyleStateType.Active : UIStyleStateType.Normal);
        }

        if(m_SpeechProgress.IsNotNULL()) {
            if(m_Recognizer != null && m_Recognizer.Status == Recognizer.State.Recording) {
                m_SpeechProgress.gameObject.SetActive(true);
                // Treats RecTime as the moment recording ends, e.g. MaxTime 10 with 4 s remaining
                // gives 1 - 4/10 = 0.6.
                m_SpeechProgress.Progress = Mathf.Clamp01(1f - Mathf.Max(0f, m_Recognizer.RecTime - Time.time) / m_Recognizer.MaxTime);
            } else {
                m_SpeechProgress.gameObject.SetActive(false);
            }
        }

        if(m_SendButtonImg.IsNotNULL()) {
            // The send label reads Cancel while a recognizer exists, which matches
            // SendMessageButtonAction cancelling it.
            m_SendButtonImg.Text = (m_Recognizer != null ? Language.Get("GENERAL_CANCEL") : Language.Get("MESSAGES_SEND_MESSAGE_BUTTON"));
            // Full white when there is non-blank text, an attachment or an active recognizer;
            // otherwise shown at 30% alpha as inactive.
            if(Text.Trim() != string.Empty || m_AttachNode.IsNotNULL() || m_Recognizer != null) {
                m_SendButtonImg.Color = Color.white;
            } else {
                m_SendButtonImg.Color = new Color(1f, 1f, 1f, 0.3f);
            }
        }

        if(m_AddPictureButton.IsNotNULL()) {
            // Dims as soon as any text is present, even whitespace, matching the attach click
            // handler, which ignores taps when Text is non-empty.
            m_AddPictureButton.Color = Text != string.Empty ?
                new Color(1f, 1f, 1f, 0.3f) : Color.white;
        }
        if(m_SpeechState.IsNotNULL() && m_TextField.IsNotNULL()) {
            if(m_Recognizer == null) {
                m_SpeechState.gameObject.SetActive(false);
            } else {
                m_SpeechState.gameObject.SetActive(true);
                var str = string.Empty;
                if(m_Recognizer.Status == Recognizer.State.Procissing) {
                    str = Language.Get("MESSAGES_RECOGNIZE_PROCESSING");
                } else if(m_Recognizer.Status == Recognizer.State.Recording) {
                    // Remaining seconds are formatted as two digits, e.g. 7.4 s left shows
                    // "00:07"; statuses other than processing and recording show an empty string.
                    str = string.Format("00:{0:00} {1}", Mathf.Max(0f, m_Recognizer.RecTime - Time.time), Language.Get("MESSAGES_TALKING_PROCESSING"));
                }
                m_SpeechState.Text = str;
            }
        }
        // Runs every frame so changes to speech settings, album support or editing state show up
        // without an explicit call.
        CheckExtraButtons();
    }

    /// <summary>
    /// The order matters: margins, paddings and styles read m_Dark, the send width and the style
    /// name, so they are set before any sizing. The text field must exist before CheckExtraButtons,
    /// which reads its rect and text.
    /// </summary>
    private void Create(Rect _Rect, string _Text, int _SendButtonWidth, string _SendButtonStyleName, Action<string> _SendText, bool _Dark, Action<string> _SendImage, bool _ContinueEditingAfterSend) {
        base.Create(_Rect);
        BecomeFocusController();

        // Extends the touch area vertically by SendButtonOverHeight, the same amount the send hit
        // zone overhangs the bar.
        TouchOffset = new RectOffs(0f, 0f, -SendButtonOverHeight, SendButtonOverHeight);

        m_Dark = _Dark;
        m_ContinueEditingAfterSend = _ContinueEditingAfterSend;

        m_SendButtonWidth = _SendButtonWidth;
        m_SendButtonStyleName = _SendButtonStyleName;

        // Attach support defaults to on only when an image callback was supplied.
        m_AddAttachButton = (_SendImage != null);
        m_SendImage = _SendImage;

        // The initial rect becomes the maximum area, and FitRectAndBuildStyle then shrinks the
        // node inside it.
        m_MaxArea = RectInLCS;
        m_SendText = _SendText;

        // Sizes the node to the initial text first so the background and text field are created
        // with fitted rects, and keeps the fitted style for the field.
        var textStyle = FitRectAndBuildStyle(_Text);

        m_Background = UIImage.Create(this, "background", RectInLCS, BubbleStyle, false);

        m_TextField = UITextField.Create(
            this, "message_field", TextFieldRect, _Text,
            string.Empty, textStyle,
            250, true, UIKeyboardType.Message
        );
        m_TextField.EnableAttribute(UIAttributeClipping.ID, true);
        m_TextField.TextChanged += UpdateTextField;
        // Confirming on the keyboard sends through SendMessage, the non-button path.
        m_TextField.EditingEndedChangesConfirmed += (string _Message) => {
            SendMessage();
        };
        // Transparent button over the enlarged zone receives taps, while the label below draws the
        // visible send control.
        m_SendButton = UIButton.Create(
            this, "send_button", SendButtonRectZone, Language.Get("MESSAGES_SEND_MESSAGE_BUTTON"),
            UIStyle.none, SendMessageButtonAction
        );
        m_SendButtonImg = UILabel.Create(this, "send_button", SendButtonRect, Language.Get("MESSAGES_SEND_MESSAGE_BUTTON"), SendButtonBgStyle, false);
        // Lets taps pass through the label to the send button under the same area.
        m_SendButtonImg.IgnoreEvents = true;

        CheckExtraButtons();
    }

    /// <summary>
    /// Empty or null paths, as from a failed pick, are ignored. Otherwise the text field and
    /// picture button are hidden and an attachment node showing the file name without extension
    /// takes the text area. Its delete callback restores them.
    /// </summary>
    private void AddScreenshotAttach(string _Path) {
        if(!string.IsNullOrEmpty(_Path)) {
            m_AddPictureButton.SetAlpha(0f);
            m_TextField.SetAlpha(0f);

            m_AttachNode = UISupportAttach.Create(this, "attached_screenshot", TextFieldRect, System.IO.Path.GetFileNameWithoutExtension(_Path), (string _Name) => {
                DeleteScreenshotAttach();
            });
            m_AttachFilename = _Path;
        }
    }

    /// <summary>
    /// Keeps the side widgets in line with the current settings: it creates missing ones, removes
    /// unneeded ones, and re-lays out only when something changed.
    /// </summary>
    private void CheckExtraButtons() {
        var attachButtonEnable = AttachButtonEnable;
        // Attach and speech are mutually exclusive, and attach wins when both are possible.
        var speechButtonEnable = !attachButtonEnable && Account.instance.EnableSpeechKit;
        var check = false;

        if(attachButtonEnable && m_AddPictureButton.IsNULL()) {
            // A tap does nothing while text is typed and replaces any existing attachment. A
            // processing overlay stays up until the picker calls back, whether with a path or a
            // cancel.
            m_AddPictureButton = UIButton.Create(this, "addscreenshot_button", SpeechIconRect,string.Empty, UIRender.GetStyle("messages_attach_button"), () => {
                if(!string.IsNullOrEmpty(Text)) {
                    return;
                }
                if(m_AttachNode.IsNotNULL()) {
                    DeleteScreenshotAttach();
                }
                UIProcessing.Instantiate();
                PhotoPicker.promptPhoto(PhotoPicker.PromptType.FromAlbum, "screenshot", (int)UICamera.width, (int)UICamera.height, false,
                    (string _Path) => {
                        UIProcessing.DestroyInstance();
                        AddScreenshotAttach(_Path);
                    },
                    (string a) => {
                        UIProcessing.DestroyInstance();
                    }
                );
            });
            check = true;
        } else if(!attachButtonEnable) {
            if(m_AttachNode.IsNotNULL()) {
                DeleteScreenshotAttach();
                check = true;
            }
            if(m_AddPictureButton.IsNotNULL()) {
                m_AddPictureButton.Remove();
                check = true;
            }
        }


        if(speechButtonEnable) {
            if(m_SpeechIcon.IsNULL()) {
                m_SpeechIcon = UIImage.Create(
                    this, "speech_icon",
                    SpeechIconRect,
                    UIStyleStateType.Normal, SpeechStyle, false
                );
                check = true;
            }

            if(m_SpeechProgress.IsNULL()) {
                m_SpeechProgress = UIMessageProgress.Create(
                    this, "speech_progress",
                        SpeechIconRect,
                    UIStyleStateType.Normal, false, UIRender.GetStyle("messages_progress")
                );
                m_SpeechProgress.gameObject.SetActive(false);
                m_SpeechProgress.Color = Utility.CreateColor(21, 120, 251);
                check = true;
            }

            if(m_SpeechState.IsNULL()) {
                // The status label uses the text field's rect so recording feedback appears where
                // the text would be.
                m_SpeechState = UILabel.Create(this, "speech_state", m_TextField.Rect, string.Empty, SpeechStateStyle, false);
                m_SpeechState.gameObject.SetActive(false);
                check = true;
            }

            if(m_SpeechButton.IsNULL()) {
                // The first tap starts recognition and appends each non-empty result to Text. A
                // tap while recording stops it, and in other statuses taps are ignored.
                m_SpeechButton = UIButton.Create(this, "speech_button", SpeechIconRect, string.Empty, UIStyle.none, () => {
                    if(m_Recognizer == null) {
                        m_Recognizer = SpeechManager.instance.Begin((str) => {
                            if(!string.IsNullOrEmpty(str)) {
                                Text += str;
                            }
                        });
                    } else if(m_Recognizer.Status == Recognizer.State.Recording) {
                        m_Recognizer.Stop();
                    }
                });
                check = true;
            }

            // While the keyboard is editing, speech input is blocked and its icon is shown at 30%
            // alpha.
            m_SpeechButton.IgnoreEvents = IsEditing;
            m_SpeechIcon.Color = IsEditing ? new Color(1f, 1f, 1f, 0.3f) : Color.white;
        } else {
            if(m_SpeechIcon.IsNotNULL()) {
                m_SpeechIcon.Remove();
                check = true;
            }
            if(m_SpeechState.IsNotNULL()) {
                m_SpeechState.Remove();
                if(m_TextField.IsNotNULL()) {
                    // Re-activates the text field when the speech label is removed.
                    m_TextField.gameObject.SetActive(true);
                }
                check = true;
            }
            if(m_SpeechButton.IsNotNULL()) {
                m_SpeechButton.Remove();
                check = true;
            }
            if(m_Recognizer != null) {
                m_Recognizer.Remove();
                check = true;
            }
        }

        // Re-lays out once, so new or removed side widgets change the text field's left padding.
        if(check) {
            UpdateTextField(m_TextField.Text);
        }
    }

    /// <summary>
    /// Removes any running recognizer so recording does not outlive the view.
    /// </summary>
    protected override void DoDestroy() {
        base.DoDestroy();
        if(m_Recognizer != null) {
            m_Recognizer.Remove();
        }
        m_Recognizer = null;
    }

    /// <summary>
    /// Called on each text change and after layout-affecting changes. It refits the node height
    /// without rebuilding the style, then pushes fresh rects to every child that exists.
    /// </summary>
    private void UpdateTextField(string _Text) {
        FitRectAndBuildStyle(_Text, false);

        if(m_Background.IsNotNULL()) {
            m_Background.Rect = RectInLCS;
        }
        if(m_TextField.IsNotNULL()) {
            m_TextField.Rect = TextFieldRect;
        }
        if(m_AttachNode.IsNotNULL()) {
            m_AttachNode.Rect = TextFieldRect;
        }
        if(m_SpeechState.IsNotNULL()) {
            m_SpeechState.Rect = TextFieldRect;
        }
        if(m_SendButton.IsNotNULL()) {
            m_SendButton.Rect = SendButtonRectZone;
        }
        if(m_SendButtonImg.IsNotNULL()) {
            m_SendButtonImg.Rect = SendButtonRect;
        }
        if(m_SpeechIcon.IsNotNULL()) {
            m_SpeechIcon.Rect = SpeechIconRect;
        }
        if(m_SpeechProgress.IsNotNULL()) {
            m_SpeechProgress.Rect = SpeechIconRect;
        }
        if(m_SpeechButton.IsNotNULL()) {
            m_SpeechButton.Rect = SpeechIconRect;
        }
        if(m_AddPictureButton.IsNotNULL()) {
            m_AddPictureButton.Rect = SpeechIconRect;
        }
    }

    /// <summary>
    /// Computes the usable text width from MaxArea minus both paddings, measures the text and sets
    /// the node's Rect. It returns the style to use, which is a fitted style when _BuildStyle is
    /// true and TextFieldStyle as is otherwise.
    /// </summary>
    private UIStyle FitRectAndBuildStyle(string _Text, bool _BuildStyle = true) {
        var wr = m_MaxArea.width;
        var hr = m_MaxArea.height;
        var textPadding = TextFieldStyle.Padding;
        var textWidth = wr - MsgAreaPadding.horizontal - textPadding.horizontal;
        var textMaxConstainer = textWidth;
        var textMinHeight = MsgAreaPadding.vertical + textPadding.vertical;
        var maxTextHeight = hr - textMinHeight;
        var textStyle = _BuildStyle ? TextFieldStyle.GetFitStyle(_Text, textMaxConstainer, maxTextHeight) : TextFieldStyle;
        var lineHeight = textStyle.CalcSize("X", textMaxConstainer, true).y;
        var textContentSize = textStyle.CalcSize(_Text, textMaxConstainer, true);

        var textHeight = Mathf.Clamp(textContentSize.y, lineHeight, maxTextHeight);
        var allHeight = textHeight + textMinHeight;

        // The bottom edge stays at MaxArea.yMax and yMin moves as the height changes, e.g. yMax
        // 700 and total 140 give y 560.
        Rect = new Rect(m_MaxArea.xMin, m_MaxArea.yMax - allHeight, m_MaxArea.width, allHeight);
        return textStyle;
    }

    /// <summary>
    /// Priority order: an attachment sends its path, an active recognizer is cancelled and cleared,
    /// and otherwise only non-blank text is sent.
    /// </summary>
    private void SendMessageButtonAction() {
        if (m_AttachNode.IsNotNULL()) {
            m_SendImage(m_AttachFilename);
        } else if (m_Recognizer != null) {
            m_Recognizer.Remove();
            m_Recognizer = null;
        } else if (!string.IsNullOrEmpty(Text) && !string.IsNullOrEmpty(Text.Trim())) {
            SendMessageHandler(true);
        }
    }

    private void SendMessage() {
        SendMessageHandler(false);
    }

    /// <summary>
    /// The button path stops editing unless the caller asked to keep editing. The keyboard path
    /// restarts editing in that case, since confirming has already ended it.
    /// </summary>
    private void SendMessageHandler(bool _SendButton) {
        if(_SendButton && !m_ContinueEditingAfterSend) {
            m_TextField.StopEditing(false);
        }
        if(m_SendText != null && !string.IsNullOrEmpty(Text) && !string.IsNullOrEmpty(Text.Trim())) {
            m_SendText(Text);
        }
        // Cleared on every call, even when blank text was not sent.
        Text = string.Empty;
        if(!_SendButton && m_ContinueEditingAfterSend) {
            m_TextField.StartEditing();
        }
    }
}
