/*
 * Computes where each control-bar element (chat, menu, action buttons, raise control, toggles,
 * misc buttons) sits for every blackjack screen mode, and keeps the chosen mode in the blackjack
 * settings. Create fills the base class's ButtonRect table with one function per element that maps
 * a mode to an optional rect, where null means the element has no place in that mode. Many entries
 * are chained: a button's rect is built from its neighbour's, so its null propagates down the
 * chain. SetScreenMode routes every change into or out of OpenChat through DownChat, and
 * OnAnimationEnd uses m_ChatOpenReported to pair ChatOpened with ChatClosed.
 */
using System;
using UnityEngine;

public class GUIBlackjackControlBarAnimatorHD : GUIScreenAnimator<BlackjackScreenMode, GUIBlackjackControlBarAnimatorHD.ButtonType> {
    public enum ButtonType {
        MenuButtons,
        ControlButton1,
        ControlButton2,
        ControlButton3,
        ControlButton4,
        RaiseControl,
        LeftMiscButtons,
        RightMiscButtons,
        AutoSplitToggle,
        AutoInsuranceToggle,
        AutoBetToggle,
        CameraAnimationToggle,
        DeferedActionsButtons,
        Chat,
    }

    private const float MISC_BTNS_OFFSET_HORIZONTAL = 0;

    private const float CHAT_LEFT_OFFSET = 5;

    private const float LEFT_CONTROL_BUTTON_OFFSET = 0;
    private const float RIGHT_CONTROL_BUTTON_OFFSET = 0;
    private const float CONTROL_BUTTONS_CHAT_OFFSET = 1;
    private const float CONTROL_BTN_OFFSET_HORIZONTAL = -8;
    private const float CONTROL_BTN_OFFSET_Y = 2;
    private const float TOGGLE_BUTTONS_OFFSET_HORIZONTAL = -7;

    private const float MISC_BUTTONS_CHAT_OFFSET_CENTER_CHAT = 2;
    private const float MISC_BUTTONS_CHAT_OFFSET_LEFT_CHAT = 3;
    private const float MISC_BUTTONS_CHAT_OFFSET_RIGHT_CHAT = 2;

    private const float CONTROL_BAR_BOTTOM_PADDING = 0;

    private const float ANIMATION_TIME = 0.3f;

    /// <summary>
    /// Truncated to whole pixels. For a 1280x720 viewport this gives 704, and every worked number
    /// below assumes that viewport.
    /// </summary>
    private static float ButtonsPanelWidth { get { return (int)(UICamera.viewPort.width * 0.55f); } }
    /// <summary>
    /// One third of a control button's width plus 6. Worked: (int)(182 / 3) + 6 = 66.
    /// </summary>
    private static float MiscButtonWidth { get { return (int)(ControlButtonRect.width / 3) + 6; } }
    private static float MiscButtonsHeight { get { return UICamera.viewPort.height - ControlBarOffsetY; } }

    /// <summary>
    /// Chat width is whatever the button panel and the two misc columns leave. Worked: x 5, y 616 +
    /// 6 = 622, width 1280 - (704 + 132 + 5) = 439, height 720 - 616 - 12 = 92.
    /// </summary>
    public static Rect ChatRect { get { return new Rect(5, ControlBarOffsetY + 6, UICamera.viewPort.width - (ButtonsPanelWidth + MiscButtonWidth * 2 + 5), UICamera.viewPort.height - ControlBarOffsetY - 12); } }
    public static Rect OpenChatRect { get { return new Rect(5, MenuBarHD.ViewHeight + 5, UICamera.viewPort.width - 10, UICamera.viewPort.height- MenuBarHD.ViewHeight - 11); } }
    /// <summary>
    /// The negative horizontal offset makes neighbouring buttons overlap by 8, so four buttons
    /// still fill the panel. Worked: (704 + 24) / 4 = 182, and 4 * 182 - 3 * 8 = 704.
    /// </summary>
    public static Rect ControlButtonRect { get { return new Rect(0, 0, (ButtonsPanelWidth - (CONTROL_BTN_OFFSET_HORIZONTAL * 3)) / 4, 56); } }
    /// <summary>
    /// The bar occupies the bottom 104 units of the viewport. Worked: 720 - 104 = 616.
    /// </summary>
    public static float ControlBarOffsetY { get { return UICamera.viewPort.height - 104; } }
    public static UISize RaiseControlSize { get { return new UISize(ControlButtonRect.width - 12, 312); } }

    public event Action ChatOpened;
    public event Action ChatClosed;

    /// <summary>
    /// Set once OpenChat has finished animating. It ensures ChatClosed fires only after a matching
    /// ChatOpened.
    /// </summary>
    private bool m_ChatOpenReported;

    public static GUIBlackjackControlBarAnimatorHD Instantiate(UINode _Group) {
        GUIBlackjackControlBarAnimatorHD _animator = UITools.CreateObject<GUIBlackjackControlBarAnimatorHD>(_Group, "ControlBarAnimator");
        _animator.Create(UICamera.viewPort);
        return _animator;
    }

    /// <summary>
    /// True in the two modes where the chat spans the full viewport width.
    /// </summary>
    public bool IgnoreFreeChatNotification { get { return ScreenMode == BlackjackScreenMode.DownChat || ScreenMode == BlackjackScreenMode.OpenChat; } }

    protected override BlackjackScreenMode SettingsScreenMode {
        get {
            var _value = BlackjackSettings.Instance.TableScreenMode;
            // A stored integer outside the enum falls back to LeftChat instead of being cast to an
            // undefined mode.
            if (Enum.IsDefined(typeof(BlackjackScreenMode), _value))
                return (BlackjackScreenMode) _value;
            else
                return BlackjackScreenMode.LeftChat;
        }
        set { BlackjackSettings.Instance.TableScreenMode = (int) value; }
    }

    /// <summary>
    /// Entering or leaving OpenChat first goes through DownChat without saving it to prefs. This
    /// way only the final mode is persisted, and OnAnimationEnd can tell a real close apart.
    /// </summary>
    public void SetScreenMode(BlackjackScreenMode _Value, bool _SaveInPrefs = true, bool _Instant = false) {
        if (_Value == BlackjackScreenMode.OpenChat || ScreenMode == BlackjackScreenMode.OpenChat )
            ChangeScreenMode(BlackjackScreenMode.DownChat, false, _Instant);

        ChangeScreenMode(_Value, _SaveInPrefs, _Instant);
    }

    public override void Create(Rect _Rect) {
        base.Create(_Rect);

        ButtonRect[ButtonType.Chat] = _ScreenMode =>  {
            switch (_ScreenMode) {
                case BlackjackScreenMode.LeftChat:
                    return ChatRect;
                case BlackjackScreenMode.RightChat:
                    // Takes the chat size from ChatRect but moves it right of the button panel.
                    // Worked: x 705, xMax 1144.
                    return new Rect(ButtonsPanelWidth + 1, ChatRect.y, ChatRect.width, ChatRect.height);
                case BlackjackScreenMode.OpenChat:
                    return OpenChatRect;
                case BlackjackScreenMode.DownChat:
                    return new Rect(OpenChatRect.x, ChatRect.y, OpenChatRect.width, ChatRect.height);
                case BlackjackScreenMode.CenterChat:
                case BlackjackScreenMode.CenterChatReflect:
                    // Centred horizontally. Worked: (1280 - 439) * 0.5 = 420.5.
                    return new Rect((UICamera.viewPort.width- ChatRect.width)*0.5f, ChatRect.y, ChatRect.width, ChatRect.height);
                default:
                    return null;
            }
        };

        ButtonRect[ButtonType.MenuButtons] = _ScreenMode =>  {
            switch (_ScreenMode) {
                case BlackjackScreenMode.DownChat:
                case BlackjackScreenMode.OpenChat:
                    return null;
                default:
                    // A 140-wide column 3 units from the right edge, starting 6 below the menu
                    // bar.
                    return new Rect(RectInLCS.width - 140 - 3, MenuBarHD.ViewHeight + 6, 140, RectInLCS.height);
            }
        };
        
        ButtonRect[ButtonType.ControlButton1] = _ScreenMode =>  {
            switch (_ScreenMode) {
                case BlackjackScreenMode.LeftChat:
                    // Worked, LeftChat: the chain runs button1 x 576, button2 750, button3 924,
                    // button4 1098, and ends exactly at 1280.
                    return new Rect(UICamera.viewPort.width - ButtonsPanelWidth, ControlBarOffsetY + CONTROL_BTN_OFFSET_Y, ControlButtonRect.width, ControlButtonRect.height);
                case BlackjackScreenMode.RightChat:
                    return new Rect(0, ControlBarOffsetY + CONTROL_BTN_OFFSET_Y, ControlButtonRect.width, ControlButtonRect.height);
                case BlackjackScreenMode.CenterChat:
                case BlackjackScreenMode.CenterChatReflect:
                    // In the centre modes button1 takes button2's x on a lower row (720 - 56 + 3 =
                    // 667). Button3 follows button2 and button4 follows button1, which gives a
                    // two-by-two block.
                    Rect _btn2Rect = ButtonRect[ButtonType.ControlButton2](_ScreenMode).Value;
                    return new Rect(_btn2Rect.x, UICamera.viewPort.height - ControlButtonRect.height + 3, ControlButtonRect.width, ControlButtonRect.height);
                default:
                    return null;
            }
        };

        ButtonRect[ButtonType.ControlButton2] = _ScreenMode =>  {
            switch (_ScreenMode) {
                case BlackjackScreenMode.RightChat:
                case BlackjackScreenMode.LeftChat:
                    if (!ButtonRect[ButtonType.ControlButton1](_ScreenMode).HasValue) return null;
                    Rect _btn1Rect = ButtonRect[ButtonType.ControlButton1](_ScreenMode).Value;
                    return new Rect(_btn1Rect.xMax + CONTROL_BTN_OFFSET_HORIZONTAL, _btn1Rect.y, ControlButtonRect.width, ControlButtonRect.height);
                case BlackjackScreenMode.CenterChat:
                    return new Rect(0, ControlBarOffsetY + CONTROL_BTN_OFFSET_Y, ControlButtonRect.width, ControlButtonRect.height);
                case BlackjackScreenMode.CenterChatReflect:
                    return new Rect(UICamera.viewPort.width - (ButtonsPanelWidth * 0.5f) - CONTROL_BTN_OFFSET_Y, ControlBarOffsetY + CONTROL_BTN_OFFSET_Y, ControlButtonRect.width, ControlButtonRect.height);
                default:
                    return null;
            }
        };

        ButtonRect[ButtonType.ControlButton3] = _ScreenMode =>  {
            if (!ButtonRect[ButtonType.ControlButton2](_ScreenMode).HasValue) return null;
            Rect _btn2Rect = ButtonRect[ButtonType.ControlButton2](_ScreenMode).Value;
            return new Rect(_btn2Rect.xMax + CONTROL_BTN_OFFSET_HORIZONTAL, _btn2Rect.y, ControlButtonRect.width, ControlButtonRect.height);
        };

        ButtonRect[ButtonType.ControlButton4] = _ScreenMode =>  {
            // In the side modes button4 continues the single row after button3; in the centre
            // modes it sits beside button1 on the lower row.
            var _TargetbBtnType = (_ScreenMode == BlackjackScreenMode.RightChat || _ScreenMode == BlackjackScreenMode.LeftChat) ? ButtonType.ControlButton3 : ButtonType.ControlButton1;
            if (!ButtonRect[_TargetbBtnType](_ScreenMode).HasValue) return null;
            Rect _btnRect2 = ButtonRect[_TargetbBtnType](_ScreenMode).Value;
            return new Rect(_btnRect2.xMax + CONTROL_BTN_OFFSET_HORIZONTAL, _btnRect2.y, ControlButtonRect.width, ControlButtonRect.height);
        };

        ButtonRect[ButtonType.RaiseControl] = _ScreenMode =>  {
            if (!ButtonRect[ButtonType.ControlButton3](_ScreenMode).HasValue) return null;
            Rect _btnRect = ButtonRect[ButtonType.ControlButton3](_ScreenMode).Value;
            // Centres a panel of RaiseControlSize (170 x 312 here) above button3. Worked,
            // LeftChat: x = 924 + 0.5 * (182 - 170) = 930, y = 618 - 312 = 306.
            var _controlRect = new Rect(_btnRect.x + 0.5f * (_btnRect.width - RaiseControlSize.width), _btnRect.y - RaiseControlSize.height, RaiseControlSize.width, RaiseControlSize.height);
            // Returns the union of the button and the panel, grown upward by the all-in extension.
            // Worked: x 924, width 182, y 306 - ext, height 674 - 306 + ext.
            float _width = Mathf.Max(_controlRect.xMax, _btnRect.xMax) - Mathf.Min(_controlRect.x, _btnRect.x);
            float _height = Mathf.Max(_controlRect.yMax, _btnRect.yMax) - Mathf.Min(_controlRect.y, _btnRect.y) + UIRaiseBet.AllinButtonExtension;
            Vector2 _pos = new Vector2(Mathf.Min(_controlRect.x, _btnRect.x), Mathf.Min(_controlRect.y, _btnRect.y) - UIRaiseBet.AllinButtonExtension);
            return new Rect(_pos.x, _pos.y, _width, _height);
        };

        ButtonRect[ButtonType.DeferedActionsButtons] = _ScreenMode =>  {
            switch (_ScreenMode) {
                case BlackjackScreenMode.LeftChat:
                    return new Rect(UICamera.viewPort.width - ButtonsPanelWidth, UICamera.viewPort.height - ControlButtonRect.height, ButtonsPanelWidth, ControlButtonRect.height);
                case BlackjackScreenMode.RightChat:
                    return new Rect(0, UICamera.viewPort.height - ControlButtonRect.height, ButtonsPanelWidth, ControlButtonRect.height);
                case BlackjackScreenMode.CenterChat:
                    // Covers the right half of the panel plus CHAT_LEFT_OFFSET, over the full bar
                    // height. Worked: x 1280 - 352 - 5 = 923, width 357, height 104.
                    return new Rect(UICamera.viewPort.width - ButtonsPanelWidth * 0.5f - CHAT_LEFT_OFFSET, ControlBarOffsetY, ButtonsPanelWidth * 0.5f + CHAT_LEFT_OFFSET, UICamera.viewPort.height- ControlBarOffsetY);                
                case BlackjackScreenMode.CenterChatReflect:
                    return new Rect(0, ControlBarOffsetY, ButtonsPanelWidth * 0.5f + CHAT_LEFT_OFFSET, UICamera.viewPort.height- ControlBarOffsetY);                
                default:
                    return null;
            }
        };

        ButtonRect[ButtonType.AutoSplitToggle] = _ScreenMode =>  {
            switch (_ScreenMode) {
                case BlackjackScreenMode.OpenChat:
                case BlackjackScreenMode.DownChat:
                    return null;
                default:
                    // Placed at the origin; AutoInsuranceToggle, AutoBetToggle and
                    // CameraAnimationToggle chain off this rect, so its null hides them all.
                    return new Rect(0, 0, ControlButtonRect.width, ControlButtonRect.height);
            }
        };

        ButtonRect[ButtonType.AutoInsuranceToggle] = _ScreenMode =>  {
            if (!ButtonRect[ButtonType.AutoSplitToggle](_ScreenMode).HasValue) return null;

            Rect _autoToggleRect = ButtonRect[ButtonType.AutoSplitToggle](_ScreenMode).Value;
            return new Rect(_autoToggleRect.xMax + TOGGLE_BUTTONS_OFFSET_HORIZONTAL, _autoToggleRect.y, ControlButtonRect.width, ControlButtonRect.height);
        };

        ButtonRect[ButtonType.AutoBetToggle] = _ScreenMode =>  {
            if (!ButtonRect[ButtonType.AutoSplitToggle](_ScreenMode).HasValue) return null;

            switch (_ScreenMode) {
                case BlackjackScreenMode.CenterChat:
                case BlackjackScreenMode.CenterChatReflect:
                    // In the centre modes the toggle goes at the bottom of the deferred-actions
                    // area's height. Worked: 104 - 56 = 48.
                    Rect _defActionsRect = ButtonRect[ButtonType.DeferedActionsButtons](_ScreenMode).Value;
                    return new Rect(0, _defActionsRect.height - ControlButtonRect.height, ControlButtonRect.width, ControlButtonRect.height);
                case BlackjackScreenMode.RightChat:
                case BlackjackScreenMode.LeftChat:
                    Rect _prevToggleRect = ButtonRect[ButtonType.AutoInsuranceToggle](_ScreenMode).Value;
                    return new Rect(_prevToggleRect.xMax + TOGGLE_BUTTONS_OFFSET_HORIZONTAL, _prevToggleRect.y, ControlButtonRect.width, ControlButtonRect.height);
                default:
                    return null;
            }
        };

        ButtonRect[ButtonType.CameraAnimationToggle] = _ScreenMode =>  {
            if (!ButtonRect[ButtonType.AutoBetToggle](_ScreenMode).HasValue) return null;
            Rect _autoBetRect = ButtonRect[ButtonType.AutoBetToggle](_ScreenMode).Value;
            return new Rect(_autoBetRect.xMax + TOGGLE_BUTTONS_OFFSET_HORIZONTAL, _autoBetRect.y, ControlButtonRect.width, ControlButtonRect.height);
        };

        ButtonRect[ButtonType.LeftMiscButtons] = _ScreenMode =>  {
            switch (_ScreenMode) {
                case BlackjackScreenMode.RightChat:
                case BlackjackScreenMode.LeftChat:
                    if (!ButtonRect[ButtonType.Chat](_ScreenMode).HasValue) return null;
                    // The gap after the chat differs by side. Worked, LeftChat: 444 + 3 = 447, and
                    // the right column starts at 447 + 66 = 513.
                    float _chatOffset = _ScreenMode == BlackjackScreenMode.LeftChat ? MISC_BUTTONS_CHAT_OFFSET_LEFT_CHAT : MISC_BUTTONS_CHAT_OFFSET_RIGHT_CHAT;
                    return new Rect(ButtonRect[ButtonType.Chat](_ScreenMode).Value.xMax + _chatOffset, ControlBarOffsetY, MiscButtonWidth, MiscButtonsHeight);
                case BlackjackScreenMode.CenterChatReflect:
                case BlackjackScreenMode.CenterChat:
                    if (!ButtonRect[ButtonType.Chat](_ScreenMode).HasValue) return null;
                    // The centre modes put one column on each side of the chat. Worked: the left
                    // column is at 420.5 - 66 - 2 = 352.5 and the right column at 859.5 + 2 =
                    // 861.5.
                    return new Rect(ButtonRect[ButtonType.Chat](_ScreenMode).Value.x - MiscButtonWidth - MISC_BUTTONS_CHAT_OFFSET_CENTER_CHAT, ControlBarOffsetY, MiscButtonWidth, MiscButtonsHeight);
                default:
                    return null;
            }
        };

        ButtonRect[ButtonType.RightMiscButtons] = _ScreenMode =>  {
            switch (_ScreenMode) {
                case BlackjackScreenMode.RightChat:
                case BlackjackScreenMode.LeftChat:
                    if (!ButtonRect[ButtonType.LeftMiscButtons](_ScreenMode).HasValue) return null;
                    var _leftRect = ButtonRect[ButtonType.LeftMiscButtons](_ScreenMode).Value;
                    return new Rect(_leftRect.xMax, _leftRect.y, MiscButtonWidth, MiscButtonsHeight);
                case BlackjackScreenMode.CenterChatReflect:
                case BlackjackScreenMode.CenterChat:
                    if (!ButtonRect[ButtonType.Chat](_ScreenMode).HasValue) return null;
                    return new Rect(ButtonRect[ButtonType.Chat](_ScreenMode).Value.xMax + MISC_BUTTONS_CHAT_OFFSET_CENTER_CHAT, ControlBarOffsetY, MiscButtonWidth, MiscButtonsHeight);
                default:
                    return null;
            }
        };
    }

    /// <summary>
    /// Open and close events fire only after the animation has finished, so listeners see the final
    /// layout. The DownChat step before OpenChat reports no closing.
    /// </summary>
    protected override void OnAnimationEnd(BlackjackScreenMode _ScreenMode) {
        base.OnAnimationEnd(_ScreenMode);

        if (_ScreenMode == BlackjackScreenMode.OpenChat) {
            m_ChatOpenReported = true;
            if (ChatOpened != null) {
                ChatOpened();
            }
        }

        if (_ScreenMode == BlackjackScreenMode.DownChat && m_ChatOpenReported) {
            m_ChatOpenReported = false;
            if (ChatClosed != null) {
                ChatClosed();
            }
        }
    }
}
