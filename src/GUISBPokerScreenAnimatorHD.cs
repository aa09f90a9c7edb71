/*
 * Lays out a poker table's bottom panel for each screen mode: four control buttons, two half-width
 * button strips, the chat box and the menu buttons. Each of these gets its rect from a per-mode
 * delegate registered in Create. Instantiate builds the object on the UI camera viewport and calls
 * Create, so the delegates exist before any mode change. ChangedMode sends every move into or out
 * of OpenChat through DownChat. OnAnimationEnd turns the ends of those animations into ChatOpened
 * and ChatClosed events, pairing them through chatOpenReported.
 */
using System;
using UnityEngine;

public class GUISBPokerScreenAnimatorHD : GUIScreenAnimator<SBPokerScreenMode, GUISBPokerScreenAnimatorHD.ButtonType>
{
	/// <summary>
	/// Keys of the ButtonRect table filled in Create; each member gets one delegate that maps a
	/// screen mode to its rect, or to null for modes it does not handle.
	/// </summary>
	public enum ButtonType
	{
		MenuButtons,
		ControlButton1,
		ControlButton2,
		ControlButton3,
		ControlButton4,
		MiscButtons,
		ToggleButtons,
		Chat
	}

	private const float PANEL_SIDE_OFFSET = 5f;

	private const float PANEL_BOTTOM_OFFSET = 0f;

	public event Action ChatOpened;

	public event Action ChatClosed;

	/// <summary>
	/// Set when an OpenChat animation ends and cleared when the next DownChat animation ends, so
	/// ChatClosed only follows a ChatOpened; the DownChat step taken on the way into OpenChat
	/// raises nothing.
	/// </summary>
	private bool chatOpenReported;

	private static Rect OpenChatRect
	{
		get
		{
			// Fills the viewport below the menu bar with 13 px side margins (5 plus
			// ChatSideOffset); ChatRectOffset then moves the top down 2 and trims 8 from the
			// height.
			return ChatRectOffset.Add(new Rect(5f + GUISBPokerScreenAnimatorHD.ChatSideOffset, MenuBarHD.ViewHeight + 5f, UICamera.viewPort.width - 10f - GUISBPokerScreenAnimatorHD.ChatSideOffset * 2f, UICamera.viewPort.height - MenuBarHD.ViewHeight - 5f));
		}
	}

	private Rect ControlButtonRect
	{
		get
		{
			// Size of one control button; with ControlButtonsOffsetH at -7, neighbouring buttons
			// overlap, so each one starts 167 - 7 = 160 px after the previous.
			return new Rect(0f, 0f, 167f, 57f);
		}
	}

	private float ControlButtonsWidth
	{
		get
		{
			// Four buttons with three overlaps: 4 × 167 - 3 × 7 = 647 px, the span the button
			// panel takes out of the viewport width.
			return ControlButtonRect.width * 4f + ControlButtonsOffsetH * 3f;
		}
	}

	private float ControlButtonsHalfWidth
	{
		get
		{
			// Two buttons with one overlap: 334 - 7 = 327 px, the width of the MiscButtons and
			// ToggleButtons strips that share the second row.
			return ControlButtonRect.width * 2f + ControlButtonsOffsetH * 1f;
		}
	}

	private float ControlButtonsOffsetH
	{
		get
		{
			return -7f;
		}
	}

	private float ControlButtonsOffsetV
	{
		get
		{
			return -2f;
		}
	}

	private float PanelY
	{
		get
		{
			// Top of the two-row panel: two button heights less the -2 row overlap, so a 768 px
			// viewport gives 768 - 114 + 2 = 656, and the second row at PanelY + 55 ends exactly
			// on the bottom edge.
			return UICamera.viewPort.height - 2f * ControlButtonRect.height - ControlButtonsOffsetV;
		}
	}

	private static float ChatSideOffset
	{
		get
		{
			return 8f;
		}
	}

	private Rect ChatRect
	{
		get
		{
			// Chat takes the width left beside the button panel after margins, e.g. 1024 - 647 -
			// 10 - 8 = 359 px on a 1024 px viewport; its height of 112 spans both button rows.
			return new Rect(0f, 0f, UICamera.viewPort.width - ControlButtonsWidth - 10f - GUISBPokerScreenAnimatorHD.ChatSideOffset, ControlButtonRect.height * 2f + ControlButtonsOffsetV);
		}
	}

	private static RectOffset ChatRectOffset
	{
		get
		{
			// Negative top and bottom shrink any rect it is added to: y moves down 2 and height
			// drops by 8, while x and width stay as they are.
			return new RectOffset(0, 0, -2, -6);
		}
	}

	protected override SBPokerScreenMode SettingsScreenMode
	{
		get
		{
			// Falls back to LeftChat when settings are missing or the stored int matches no
			// SBPokerScreenMode, so a bad saved value never becomes an undefined mode.
			if (SBPokerSettings.Instance == null)
			{
				return SBPokerScreenMode.LeftChat;
			}
			int tableScreenMode = SBPokerSettings.Instance.TableScreenMode;
			if (Enum.IsDefined(typeof(SBPokerScreenMode), tableScreenMode))
			{
				return (SBPokerScreenMode)tableScreenMode;
			}
			return SBPokerScreenMode.LeftChat;
		}
		set
		{
			SBPokerSettings.Instance.TableScreenMode = (int)value;
		}
	}

	public static GUISBPokerScreenAnimatorHD Instantiate(UINode _Group)
	{
		GUISBPokerScreenAnimatorHD screenAnimator = UITools.CreateObject<GUISBPokerScreenAnimatorHD>(_Group, "ScreenAnimator");
		screenAnimator.Create(UICamera.viewPort);
		return screenAnimator;
	}

	public void ChangedMode(SBPokerScreenMode _ScreenMode, bool _SaveInPrefs = true, bool _Instant = false)
	{
		// DownChat is only an intermediate step, so a request for it is refused with an error log
		// and the mode stays as it was.
		if (_ScreenMode == SBPokerScreenMode.DownChat)
		{
			Print.LogError("SBPokerScreenMode.DownChat shouldn't be set manually.");
		}
		else
		{
			// Entering or leaving OpenChat first goes to DownChat, which is never saved to prefs,
			// so the chat moves between its panel place and full screen by way of a full-width
			// strip at panel height; the requested mode then follows with the caller's flags.
			if (_ScreenMode == SBPokerScreenMode.OpenChat || ScreenMode == SBPokerScreenMode.OpenChat)
			{
				ChangeScreenMode(SBPokerScreenMode.DownChat, false, _Instant);
			}
			ChangeScreenMode(_ScreenMode, _SaveInPrefs, _Instant);
		}
	}

	public override void Create(Rect _Rect)
	{
		base.Create(_Rect);
		// Every delegate recomputes its rect from the current viewport on each call instead of
		// storing numbers, so a resized viewport is picked up at the next layout.
		ButtonRect[ButtonType.Chat] = delegate(SBPokerScreenMode _ScreenMode)
		{
			switch (_ScreenMode)
			{
			case SBPokerScreenMode.LeftChat:
				// Chat sits left at x = 13, and the buttons then begin at ChatRect.width + 13,
				// i.e. viewport width - 652, ending 5 px from the right edge.
				return ChatRectOffset.Add(new Rect(5f + GUISBPokerScreenAnimatorHD.ChatSideOffset, PanelY, ChatRect.width, ChatRect.height));
			case SBPokerScreenMode.RightChat:
				// Mirror of LeftChat: the chat starts at width - 13 - ChatRect.width = 652,
				// exactly where the 647 px button panel that starts at 5 ends.
				return ChatRectOffset.Add(new Rect(UICamera.viewPort.width - 5f - ChatRect.width - GUISBPokerScreenAnimatorHD.ChatSideOffset, PanelY, ChatRect.width, ChatRect.height));
			case SBPokerScreenMode.OpenChat:
				return OpenChatRect;
			case SBPokerScreenMode.DownChat:
				// Same left edge and width as the open chat but at panel height, forming the strip
				// that OpenChat transitions pass through.
				return ChatRectOffset.Add(new Rect(OpenChatRect.x, PanelY, OpenChatRect.width, ChatRect.height));
			case SBPokerScreenMode.SplitButtons:
			case SBPokerScreenMode.CenterChat:
			case SBPokerScreenMode.CenterChatReflect:
				// Centres the chat between the button halves: 5 + 334 - 7 + (-7 + 8) / 2 = 332.5,
				// and with width viewport - 665 it ends 332.5 px from the right edge.
				return ChatRectOffset.Add(new Rect(5f + 2f * ControlButtonRect.width + ControlButtonsOffsetH + (ControlButtonsOffsetH + GUISBPokerScreenAnimatorHD.ChatSideOffset) / 2f, PanelY, ChatRect.width, ChatRect.height));
			default:
				return null;
			}
		};
		ButtonRect[ButtonType.MenuButtons] = delegate(SBPokerScreenMode _ScreenMode)
		{
			// Menu buttons get no rect in OpenChat and DownChat, the two modes where the chat
			// spans the screen width.
			if (_ScreenMode == SBPokerScreenMode.DownChat || _ScreenMode == SBPokerScreenMode.OpenChat)
			{
				return null;
			}
			// A 140 px column 3 px from the right edge, starting 6 px below the menu bar.
			return new Rect(RectInLCS.width - 140f - 3f, MenuBarHD.ViewHeight + 6f, 140f, RectInLCS.height);
		};
		ButtonRect[ButtonType.ControlButton1] = delegate(SBPokerScreenMode _ScreenMode)
		{
			// In RightChat, LeftChat and SplitButtons the buttons step 160 px apart. CenterChat
			// stacks buttons 3 and 4 under 1 and 2 on the left, and CenterChatReflect does the
			// same on the right. OpenChat and DownChat fall to default and get null.
			switch (_ScreenMode)
			{
			case SBPokerScreenMode.RightChat:
				return new Rect(5f, PanelY, ControlButtonRect.width, ControlButtonRect.height);
			case SBPokerScreenMode.LeftChat:
				return new Rect(ChatRect.width + GUISBPokerScreenAnimatorHD.ChatSideOffset + 5f, PanelY, ControlButtonRect.width, ControlButtonRect.height);
			case SBPokerScreenMode.SplitButtons:
				return new Rect(5f, PanelY, ControlButtonRect.width, ControlButtonRect.height);
			case SBPokerScreenMode.CenterChat:
				return new Rect(5f, PanelY, ControlButtonRect.width, ControlButtonRect.height);
			case SBPokerScreenMode.CenterChatReflect:
				// Right-hand pair start: width - 5 - 334 + 7 = width - 332, so button 2 at width -
				// 172 ends 5 px from the edge.
				return new Rect(UICamera.viewPort.width - 5f - 2f * ControlButtonRect.width - ControlButtonsOffsetH, PanelY, ControlButtonRect.width, ControlButtonRect.height);
			default:
				return null;
			}
		};
		ButtonRect[ButtonType.ControlButton2] = delegate(SBPokerScreenMode _ScreenMode)
		{
			switch (_ScreenMode)
			{
			case SBPokerScreenMode.RightChat:
				return new Rect(5f + 1f * ControlButtonRect.width + 1f * ControlButtonsOffsetH, PanelY, ControlButtonRect.width, ControlButtonRect.height);
			case SBPokerScreenMode.LeftChat:
				return new Rect(ChatRect.width + GUISBPokerScreenAnimatorHD.ChatSideOffset + 5f + 1f * ControlButtonRect.width + 1f * ControlButtonsOffsetH, PanelY, ControlButtonRect.width, ControlButtonRect.height);
			case SBPokerScreenMode.SplitButtons:
				return new Rect(5f + 1f * ControlButtonRect.width + 1f * ControlButtonsOffsetH, PanelY, ControlButtonRect.width, ControlButtonRect.height);
			case SBPokerScreenMode.CenterChat:
				return new Rect(5f + 1f * ControlButtonRect.width + 1f * ControlButtonsOffsetH, PanelY, ControlButtonRect.width, ControlButtonRect.height);
			case SBPokerScreenMode.CenterChatReflect:
				return new Rect(UICamera.viewPort.width - 5f - 1f * ControlButtonRect.width, PanelY, ControlButtonRect.width, ControlButtonRect.height);
			default:
				return null;
			}
		};
		ButtonRect[ButtonType.ControlButton3] = delegate(SBPokerScreenMode _ScreenMode)
		{
			switch (_ScreenMode)
			{
			case SBPokerScreenMode.RightChat:
				return new Rect(5f + 2f * ControlButtonRect.width + 2f * ControlButtonsOffsetH, PanelY, ControlButtonRect.width, ControlButtonRect.height);
			case SBPokerScreenMode.LeftChat:
				return new Rect(ChatRect.width + GUISBPokerScreenAnimatorHD.ChatSideOffset + 5f + 2f * ControlButtonRect.width + 2f * ControlButtonsOffsetH, PanelY, ControlButtonRect.width, ControlButtonRect.height);
			case SBPokerScreenMode.SplitButtons:
				// SplitButtons moves buttons 3 and 4 to the right-hand pair while 1 and 2 stay
				// left, leaving the middle for the chat.
				return new Rect(UICamera.viewPort.width - 5f - 2f * ControlButtonRect.width - ControlButtonsOffsetH, PanelY, ControlButtonRect.width, ControlButtonRect.height);
			case SBPokerScreenMode.CenterChat:
				// Second row at PanelY + 57 - 2, keeping the same -2 overlap between rows.
				return new Rect(5f + 0f * ControlButtonRect.width + 0f * ControlButtonsOffsetH, PanelY + ControlButtonRect.height + ControlButtonsOffsetV, ControlButtonRect.width, ControlButtonRect.height);
			case SBPokerScreenMode.CenterChatReflect:
				return new Rect(UICamera.viewPort.width - 5f - 2f * ControlButtonRect.width - ControlButtonsOffsetH, PanelY + ControlButtonRect.height + ControlButtonsOffsetV, ControlButtonRect.width, ControlButtonRect.height);
			default:
				return null;
			}
		};
		ButtonRect[ButtonType.ControlButton4] = delegate(SBPokerScreenMode _ScreenMode)
		{
			switch (_ScreenMode)
			{
			case SBPokerScreenMode.RightChat:
				return new Rect(5f + 3f * ControlButtonRect.width + 3f * ControlButtonsOffsetH, PanelY, ControlButtonRect.width, ControlButtonRect.height);
			case SBPokerScreenMode.LeftChat:
				return new Rect(ChatRect.width + GUISBPokerScreenAnimatorHD.ChatSideOffset + 5f + 3f * ControlButtonRect.width + 3f * ControlButtonsOffsetH, PanelY, ControlButtonRect.width, ControlButtonRect.height);
			case SBPokerScreenMode.SplitButtons:
				return new Rect(UICamera.viewPort.width - 5f - 1f * ControlButtonRect.width, PanelY, ControlButtonRect.width, ControlButtonRect.height);
			case SBPokerScreenMode.CenterChat:
				return new Rect(5f + 1f * ControlButtonRect.width + 1f * ControlButtonsOffsetH, PanelY + ControlButtonRect.height + ControlButtonsOffsetV, ControlButtonRect.width, ControlButtonRect.height);
			case SBPokerScreenMode.CenterChatReflect:
				return new Rect(UICamera.viewPort.width - 5f - 1f * ControlButtonRect.width, PanelY + ControlButtonRect.height + ControlButtonsOffsetV, ControlButtonRect.width, ControlButtonRect.height);
			default:
				return null;
			}
		};
		ButtonRect[ButtonType.MiscButtons] = delegate(SBPokerScreenMode _ScreenMode)
		{
			// In the side and split modes this strip sits in the second row at the third-button
			// position, 320 px in, overlapping ToggleButtons by 7 px. In CenterChat it takes the
			// right side's first row, and in CenterChatReflect the left side's, opposite the
			// control buttons.
			switch (_ScreenMode)
			{
			case SBPokerScreenMode.RightChat:
				return new Rect(5f + 2f * ControlButtonRect.width + 2f * ControlButtonsOffsetH, PanelY + ControlButtonRect.height + ControlButtonsOffsetV, ControlButtonsHalfWidth, ControlButtonRect.height);
			case SBPokerScreenMode.LeftChat:
				return new Rect(ChatRect.width + GUISBPokerScreenAnimatorHD.ChatSideOffset + 5f + 2f * ControlButtonRect.width + 2f * ControlButtonsOffsetH, PanelY + ControlButtonRect.height + ControlButtonsOffsetV, ControlButtonsHalfWidth, ControlButtonRect.height);
			case SBPokerScreenMode.SplitButtons:
				return new Rect(UICamera.viewPort.width - 5f - 2f * ControlButtonRect.width - ControlButtonsOffsetH, PanelY + ControlButtonRect.height + ControlButtonsOffsetV, ControlButtonsHalfWidth, ControlButtonRect.height);
			case SBPokerScreenMode.CenterChat:
				return new Rect(UICamera.viewPort.width - 5f - 2f * ControlButtonRect.width - ControlButtonsOffsetH, PanelY, ControlButtonsHalfWidth, ControlButtonRect.height);
			case SBPokerScreenMode.CenterChatReflect:
				return new Rect(5f + 0f * ControlButtonRect.width + 0f * ControlButtonsOffsetH, PanelY, ControlButtonsHalfWidth, ControlButtonRect.height);
			default:
				return null;
			}
		};
		ButtonRect[ButtonType.ToggleButtons] = delegate(SBPokerScreenMode _ScreenMode)
		{
			// The toggle strip starts the second row at the panel's left edge; in the centred
			// modes it fills the second row on the side opposite the control buttons.
			switch (_ScreenMode)
			{
			case SBPokerScreenMode.RightChat:
				return new Rect(5f, PanelY + ControlButtonRect.height + ControlButtonsOffsetV, ControlButtonsHalfWidth, ControlButtonRect.height);
			case SBPokerScreenMode.LeftChat:
				return new Rect(ChatRect.width + GUISBPokerScreenAnimatorHD.ChatSideOffset + 5f, PanelY + ControlButtonRect.height + ControlButtonsOffsetV, ControlButtonsHalfWidth, ControlButtonRect.height);
			case SBPokerScreenMode.SplitButtons:
				return new Rect(5f, PanelY + ControlButtonRect.height + ControlButtonsOffsetV, ControlButtonsHalfWidth, ControlButtonRect.height);
			case SBPokerScreenMode.CenterChat:
				return new Rect(UICamera.viewPort.width - 5f - 2f * ControlButtonRect.width - ControlButtonsOffsetH, PanelY + ControlButtonRect.height + ControlButtonsOffsetV, ControlButtonsHalfWidth, ControlButtonRect.height);
			case SBPokerScreenMode.CenterChatReflect:
				return new Rect(5f + 0f * ControlButtonRect.width + 0f * ControlButtonsOffsetH, PanelY + ControlButtonRect.height + ControlButtonsOffsetV, ControlButtonsHalfWidth, ControlButtonRect.height);
			default:
				return null;
			}
		};
	}

	protected override void OnAnimationEnd(SBPokerScreenMode _ScreenMode)
	{
		base.OnAnimationEnd(_ScreenMode);
		// ChatOpened fires once the OpenChat animation has finished, not when it begins.
		if (_ScreenMode == SBPokerScreenMode.OpenChat)
		{
			chatOpenReported = true;
			if (this.ChatOpened != null)
			{
				this.ChatOpened();
			}
		}
		// Only a DownChat that follows a reported OpenChat counts as closing, and the flag is
		// cleared first so a later DownChat end raises nothing.
		if (_ScreenMode == SBPokerScreenMode.DownChat && chatOpenReported)
		{
			chatOpenReported = false;
			if (this.ChatClosed != null)
			{
				this.ChatClosed();
			}
		}
	}
}
