/*
 * Lays out the HD poker table screen for each screen mode. The layout covers the chat panel, the
 * menu buttons, four control buttons and the misc and toggle groups. Create registers, for each
 * ButtonType, a function from mode to rect that returns null where that element has no place in
 * the mode. The current mode is read from and written to settings as an int, with a fallback of
 * LeftChat. ChangedMode routes every move into or out of OpenChat through DownChat. OnAnimationEnd
 * uses those steps to raise ChatOpened and ChatClosed once per open and close.
 */
using System;
using UnityEngine;

/// <summary>
/// Settings store these values as ints, so the order of the members decides which mode a saved
/// value means.
/// </summary>
public enum TCPokerScreenMode
{
	LeftChat,
	RightChat,
	CenterChat,
	/// <summary>
	/// The collapsed step that moves in and out of OpenChat go through; ChangedMode refuses it as a
	/// direct target.
	/// </summary>
	DownChat,
	OpenChat,
	CenterChatReflect,
	SplitButtons
}

public class GUITCPokerScreenAnimatorHD : GUIScreenAnimator<TCPokerScreenMode, GUITCPokerScreenAnimatorHD.ButtonType>
{
    /// <summary>
    /// The animator is sized to the whole camera viewport, and every rect below is measured in that
    /// space.
    /// </summary>
    public static GUITCPokerScreenAnimatorHD Instantiate(UINode _Group)
    {
        var animator = UITools.CreateObject<GUITCPokerScreenAnimatorHD>(_Group, "ScreenAnimator");
        animator.Create(UICamera.viewPort);
        
        return animator;
    }

	/// <summary>
	/// ChatOpened fires when an OpenChat animation ends. ChatClosed fires when the DownChat step
	/// that follows it ends.
	/// </summary>
	public event Action	ChatOpened;
	public event Action ChatClosed;

	/// <summary>
	/// True from the end of an OpenChat animation until the next DownChat ends, so a DownChat on
	/// the way into chat does not report a close.
	/// </summary>
	private bool chatOpenReported;

	// Fixed sizes
	const float		PANEL_SIDE_OFFSET = 5f;
	const float		PANEL_BOTTOM_OFFSET = 0f;

	// --------------------------------------------------------------------------------------
	// Modifiable Variables

	// BUTTONS
	Rect			ControlButtonRect { get { return new Rect(0f, 0f, 167f, 57f); } }
	/// <summary>
	/// 4 × 167 + 3 × (-7) = 647, the width of four buttons in one row.
	/// </summary>
	float			ControlButtonsWidth { get { return ControlButtonRect.width * 4f + ControlButtonsOffsetH *  3f; } }
	/// <summary>
	/// 2 × 167 - 7 = 327, the width of a two-button group such as the misc or toggle buttons.
	/// </summary>
	float			ControlButtonsHalfWidth { get { return ControlButtonRect.width * 2f + ControlButtonsOffsetH *  1f; } }
	/// <summary>
	/// The negative gap makes neighbouring buttons overlap by 7 units.
	/// </summary>
	float			ControlButtonsOffsetH { get { return -7f; } }
	/// <summary>
	/// Likewise, the two button rows overlap by 2 units.
	/// </summary>
	float			ControlButtonsOffsetV { get { return -2f; } }

	// CHAT
	static float	ChatSideOffset { get { return 8f; } }
	/// <summary>
	/// RectOffset.Add moves y by -top and grows height by top + bottom, so this shifts the chat
	/// down 2 units and makes it 8 shorter.
	/// </summary>
	static RectOffset	ChatRectOffset { get { return new RectOffset(0, 0, -2, -6); } }

	// --------------------------------------------------------------------------------------
	// Defined variables

	private float	PanelY { get { return UICamera.viewPort.height - ControlButtonRect.height*2f - ControlButtonsOffsetV; } }

	/// <summary>
	/// The chat fills whatever width the four-button row leaves, minus 18. With a viewport width of
	/// 1280 it is 1280 - 647 - 18 = 615 wide and 2 × 57 - 2 = 112 high. PanelY is viewport height
	/// minus 112, so the two rows fill the bottom 112 units.
	/// </summary>
	private Rect	ChatRect { get { return new Rect(0f, 0f, UICamera.viewPort.width - ControlButtonsWidth - 10f - ChatSideOffset, ControlButtonRect.height * 2f + ControlButtonsOffsetV); } }
	/// <summary>
	/// Full-screen chat sits below the menu bar and is inset 13 units on each side; at a width of
	/// 1280 it is 1254 wide starting at x 13. Its height runs to the bottom of the viewport less 5,
	/// before the chat offset trims it.
	/// </summary>
	private static Rect	OpenChatRect
	{
		get
		{
			return ChatRectOffset.Add(
					new Rect(
						PANEL_SIDE_OFFSET + ChatSideOffset,
						MenuBarHD.ViewHeight + PANEL_SIDE_OFFSET,
						UICamera.viewPort.width - PANEL_SIDE_OFFSET*2f - ChatSideOffset*2f,
						UICamera.viewPort.height - MenuBarHD.ViewHeight - PANEL_SIDE_OFFSET));
		}
	}

	// --------------------------------------------------------------------------------------

	protected override TCPokerScreenMode	SettingsScreenMode
	{
		get
		{
			// Without a settings instance, or with a stored int that names no mode, the layout
			// falls back to LeftChat.
			if (TCPokerSettings.Instance == null) return TCPokerScreenMode.LeftChat;

			int value = TCPokerSettings.Instance.TableScreenMode;
			return Enum.IsDefined(typeof(TCPokerScreenMode), value) ? (TCPokerScreenMode)value : TCPokerScreenMode.LeftChat;
		}
		set
		{
			TCPokerSettings.Instance.TableScreenMode = (int)value;
		}
	}

    public void ChangedMode(TCPokerScreenMode _ScreenMode, bool _SaveInPrefs = true, bool _Instant = false)
    {
        // DownChat is only an intermediate step, so asking for it directly is logged and ignored.
        if (_ScreenMode == TCPokerScreenMode.DownChat)
        {
            Print.LogError("TCPokerScreenMode.DownChat shouldn't be set manually.");
            return;
        }

        // Entering or leaving OpenChat first animates to DownChat without saving it. For example,
        // LeftChat to OpenChat runs DownChat and then OpenChat, and only OpenChat can be written
        // to settings.
        if(_ScreenMode == TCPokerScreenMode.OpenChat || ScreenMode == TCPokerScreenMode.OpenChat)
            ChangeScreenMode(TCPokerScreenMode.DownChat, false, _Instant);
        ChangeScreenMode(_ScreenMode, _SaveInPrefs, _Instant);
    }

	// --------------------------------------------------------------------------------------

	public override void Create(Rect _Rect)
	{
		base.Create(_Rect);

		// The chat's rect for each mode. In LeftChat it starts at x 13, and in RightChat it ends
		// 13 units from the right edge.
		ButtonRect[ButtonType.Chat] = (_ScreenMode) =>
			{
				switch (_ScreenMode)
				{
					case TCPokerScreenMode.LeftChat:		return ChatRectOffset.Add(new Rect(PANEL_SIDE_OFFSET + ChatSideOffset, PanelY, ChatRect.width, ChatRect.height));
					case TCPokerScreenMode.RightChat:		return ChatRectOffset.Add(new Rect(UICamera.viewPort.width - PANEL_SIDE_OFFSET - ChatRect.width - ChatSideOffset, PanelY, ChatRect.width, ChatRect.height));
					case TCPokerScreenMode.OpenChat:		return OpenChatRect;
					// The collapsed chat keeps the open chat's full width but drops to the bottom
					// panel's height and row.
					case TCPokerScreenMode.DownChat:		return ChatRectOffset.Add(new Rect(OpenChatRect.x, PanelY, OpenChatRect.width, ChatRect.height));
					case TCPokerScreenMode.CenterChat:											
					case TCPokerScreenMode.CenterChatReflect:
					// All three centred modes put the chat after a two-button group: x = 5 + 334 -
					// 7 + (-7 + 8) / 2 = 332.5.
					case TCPokerScreenMode.SplitButtons:	return ChatRectOffset.Add(new Rect(PANEL_SIDE_OFFSET + (ControlButtonRect.width * 2) + ControlButtonsOffsetH + (ControlButtonsOffsetH + ChatSideOffset) /2, PanelY, ChatRect.width, ChatRect.height));
					default:								return null;
				}
			};

		// Menu buttons are hidden while chat is open or collapsing. Otherwise they are 140 wide, 3
		// units in from the right edge and 6 below the menu bar.
		ButtonRect[ButtonType.MenuButtons] = (_ScreenMode) =>
			{
				switch (_ScreenMode)
				{
					case TCPokerScreenMode.DownChat:
					case TCPokerScreenMode.OpenChat:
																return null;
					default:									return new Rect(RectInLCS.width - 140f - 3f, MenuBarHD.ViewHeight + 6f, 140f, RectInLCS.height);
				}
			};

		// In RightChat and the split and centred modes, button 1 starts at the left edge. In
		// LeftChat it starts after the chat. In CenterChatReflect it starts at width - 332,
		// mirroring the centred layout on the right.
		ButtonRect[ButtonType.ControlButton1] = (_ScreenMode) =>
			{
				switch (_ScreenMode)
				{
					case TCPokerScreenMode.RightChat:			return new Rect(PANEL_SIDE_OFFSET, PanelY, ControlButtonRect.width, ControlButtonRect.height);
					case TCPokerScreenMode.LeftChat:			return new Rect(ChatRect.width + ChatSideOffset + PANEL_SIDE_OFFSET, PanelY, ControlButtonRect.width, ControlButtonRect.height);
					case TCPokerScreenMode.SplitButtons:		return new Rect(PANEL_SIDE_OFFSET, PanelY, ControlButtonRect.width, ControlButtonRect.height);
					case TCPokerScreenMode.CenterChat:			return new Rect(PANEL_SIDE_OFFSET, PanelY, ControlButtonRect.width, ControlButtonRect.height);
					case TCPokerScreenMode.CenterChatReflect:	return new Rect(UICamera.viewPort.width - PANEL_SIDE_OFFSET - 2f*ControlButtonRect.width - ControlButtonsOffsetH, PanelY, ControlButtonRect.width, ControlButtonRect.height);
					default:									return null;
				}
			};

		ButtonRect[ButtonType.ControlButton2] = (_ScreenMode) =>
			{
				switch (_ScreenMode)
				{
					case TCPokerScreenMode.RightChat:			return new Rect(PANEL_SIDE_OFFSET + (ControlButtonRect.width * 1) + 1 * ControlButtonsOffsetH, PanelY, ControlButtonRect.width, ControlButtonRect.height);
					case TCPokerScreenMode.LeftChat:			return new Rect(ChatRect.width + ChatSideOffset + PANEL_SIDE_OFFSET + (ControlButtonRect.width * 1) + 1 * ControlButtonsOffsetH, PanelY, ControlButtonRect.width, ControlButtonRect.height);
					case TCPokerScreenMode.SplitButtons:		return new Rect(PANEL_SIDE_OFFSET + (ControlButtonRect.width * 1) + 1 * ControlButtonsOffsetH, PanelY, ControlButtonRect.width, ControlButtonRect.height);
					case TCPokerScreenMode.CenterChat:			return new Rect(PANEL_SIDE_OFFSET + (ControlButtonRect.width * 1) + 1 * ControlButtonsOffsetH, PanelY, ControlButtonRect.width, ControlButtonRect.height);
					case TCPokerScreenMode.CenterChatReflect:	return new Rect(UICamera.viewPort.width - PANEL_SIDE_OFFSET - 1f*ControlButtonRect.width, PanelY, ControlButtonRect.width, ControlButtonRect.height);
					default:									return null;
				}
			};

		// In the two centred modes, buttons 3 and 4 move to the second row at PanelY + 57 - 2. In
		// SplitButtons they move to the right edge of the top row.
		ButtonRect[ButtonType.ControlButton3] = (_ScreenMode) =>
			{
				switch (_ScreenMode)
				{
					case TCPokerScreenMode.RightChat:			return new Rect(PANEL_SIDE_OFFSET + (ControlButtonRect.width * 2) + 2 * ControlButtonsOffsetH, PanelY, ControlButtonRect.width, ControlButtonRect.height);
					case TCPokerScreenMode.LeftChat:			return new Rect(ChatRect.width + ChatSideOffset + PANEL_SIDE_OFFSET + (ControlButtonRect.width * 2) + 2 * ControlButtonsOffsetH, PanelY, ControlButtonRect.width, ControlButtonRect.height);
					case TCPokerScreenMode.SplitButtons:		return new Rect(UICamera.viewPort.width - PANEL_SIDE_OFFSET - 2f*ControlButtonRect.width - ControlButtonsOffsetH, PanelY, ControlButtonRect.width, ControlButtonRect.height);
					case TCPokerScreenMode.CenterChat:			return new Rect(PANEL_SIDE_OFFSET + 0 * ControlButtonRect.width + 0 * ControlButtonsOffsetH, PanelY + ControlButtonRect.height + ControlButtonsOffsetV, ControlButtonRect.width, ControlButtonRect.height);
					case TCPokerScreenMode.CenterChatReflect:	return new Rect(UICamera.viewPort.width - PANEL_SIDE_OFFSET - 2f*ControlButtonRect.width - ControlButtonsOffsetH, PanelY + ControlButtonRect.height + ControlButtonsOffsetV, ControlButtonRect.width, ControlButtonRect.height);
					default:									return null;
				}
			};

		ButtonRect[ButtonType.ControlButton4] = (_ScreenMode) =>
			{
				switch (_ScreenMode)
				{
					case TCPokerScreenMode.RightChat:			return new Rect(PANEL_SIDE_OFFSET + (ControlButtonRect.width * 3) + 3 * ControlButtonsOffsetH, PanelY, ControlButtonRect.width, ControlButtonRect.height);
					case TCPokerScreenMode.LeftChat:			return new Rect(ChatRect.width + ChatSideOffset + PANEL_SIDE_OFFSET + (ControlButtonRect.width * 3) + 3 * ControlButtonsOffsetH, PanelY, ControlButtonRect.width, ControlButtonRect.height);
					case TCPokerScreenMode.SplitButtons:		return new Rect(UICamera.viewPort.width - PANEL_SIDE_OFFSET - 1f*ControlButtonRect.width, PanelY, ControlButtonRect.width, ControlButtonRect.height);
					case TCPokerScreenMode.CenterChat:			return new Rect(PANEL_SIDE_OFFSET + (ControlButtonRect.width * 1) + 1 * ControlButtonsOffsetH, PanelY + ControlButtonRect.height + ControlButtonsOffsetV, ControlButtonRect.width, ControlButtonRect.height);
					case TCPokerScreenMode.CenterChatReflect:	return new Rect(UICamera.viewPort.width - PANEL_SIDE_OFFSET - 1f*ControlButtonRect.width, PanelY + ControlButtonRect.height + ControlButtonsOffsetV, ControlButtonRect.width, ControlButtonRect.height);
					default:									return null;
				}
			};

		// In the chat-side and split modes, the misc group lies on the second row under buttons 3
		// and 4. In RightChat, for example, its x of 5 - 7 + 334 - 7 = 325 matches button 3. In
		// CenterChat it takes the top-right slot, and CenterChatReflect mirrors it to the top
		// left.
		ButtonRect[ButtonType.MiscButtons] = (_ScreenMode) =>
			{
				switch (_ScreenMode)
				{
					case TCPokerScreenMode.RightChat:			return new Rect(PANEL_SIDE_OFFSET + ControlButtonsOffsetH + ControlButtonRect.width * 2f + ControlButtonsOffsetH, PanelY + ControlButtonRect.height + ControlButtonsOffsetV, ControlButtonsHalfWidth, ControlButtonRect.height);
					case TCPokerScreenMode.LeftChat:			return new Rect(ChatRect.width + ChatSideOffset + PANEL_SIDE_OFFSET + ControlButtonsOffsetH + ControlButtonRect.width * 2f + ControlButtonsOffsetH, PanelY + ControlButtonRect.height + ControlButtonsOffsetV, ControlButtonsHalfWidth, ControlButtonRect.height);
					case TCPokerScreenMode.SplitButtons:		return new Rect(UICamera.viewPort.width - PANEL_SIDE_OFFSET - 2f*ControlButtonRect.width - ControlButtonsOffsetH, PanelY + ControlButtonRect.height + ControlButtonsOffsetV, ControlButtonsHalfWidth, ControlButtonRect.height);
					case TCPokerScreenMode.CenterChat:			return new Rect(UICamera.viewPort.width - PANEL_SIDE_OFFSET - 2f*ControlButtonRect.width - ControlButtonsOffsetH, PanelY, ControlButtonsHalfWidth, ControlButtonRect.height);
					case TCPokerScreenMode.CenterChatReflect:	return new Rect(PANEL_SIDE_OFFSET + 0 * ControlButtonRect.width + 0 * ControlButtonsOffsetH, PanelY, ControlButtonsHalfWidth, ControlButtonRect.height);
					default:									return null;
				}
			};

		// The toggle group lies on the second row under buttons 1 and 2 in most modes. In the
		// centred modes it fills the second-row slot on the side opposite buttons 3 and 4.
		ButtonRect[ButtonType.ToggleButtons] = (_ScreenMode) =>
			{
				switch (_ScreenMode)
				{
					case TCPokerScreenMode.RightChat:			return new Rect(PANEL_SIDE_OFFSET, PanelY + ControlButtonRect.height + ControlButtonsOffsetV, ControlButtonsHalfWidth, ControlButtonRect.height);
					case TCPokerScreenMode.LeftChat:			return new Rect(ChatRect.width + ChatSideOffset + PANEL_SIDE_OFFSET, PanelY + ControlButtonRect.height + ControlButtonsOffsetV, ControlButtonsHalfWidth, ControlButtonRect.height);
					case TCPokerScreenMode.SplitButtons:		return new Rect(PANEL_SIDE_OFFSET, PanelY + ControlButtonRect.height + ControlButtonsOffsetV, ControlButtonsHalfWidth, ControlButtonRect.height);
					case TCPokerScreenMode.CenterChat:			return new Rect(UICamera.viewPort.width - PANEL_SIDE_OFFSET - 2f*ControlButtonRect.width - ControlButtonsOffsetH, PanelY + ControlButtonRect.height + ControlButtonsOffsetV, ControlButtonsHalfWidth, ControlButtonRect.height);
					case TCPokerScreenMode.CenterChatReflect:	return new Rect(PANEL_SIDE_OFFSET + 0 * ControlButtonRect.width + 0 * ControlButtonsOffsetH, PanelY + ControlButtonRect.height + ControlButtonsOffsetV, ControlButtonsHalfWidth, ControlButtonRect.height);
					default:									return null;
				}
			};
	}

	protected override void OnAnimationEnd(TCPokerScreenMode _ScreenMode)
	{
		base.OnAnimationEnd(_ScreenMode);
		// Setting the flag before raising the event means the next finished DownChat will report
		// the close.
		if (_ScreenMode == TCPokerScreenMode.OpenChat)
		{
			chatOpenReported = true;
			if (ChatOpened != null)
				ChatOpened();
		}

		// DownChat also comes before OpenChat; closing is reported only after an opening was.
		if (_ScreenMode == TCPokerScreenMode.DownChat && chatOpenReported)
		{
			chatOpenReported = false;
			if (ChatClosed != null)
				ChatClosed();
		}
	}

	// --------------------------------------------------------------------------------------

	public enum ButtonType
	{
		MenuButtons,
		ControlButton1,
		ControlButton2,
		ControlButton3,
		ControlButton4,
		MiscButtons,
		ToggleButtons,
		/// <summary>
		/// Only these keys get a rect function in Create.
		/// </summary>
		Chat
	}
}
