/*
 * Lays out the bottom control panel of a baccarat table for each screen mode. Create fills the
 * ButtonRect table it inherits from GUIScreenAnimator with one function per ButtonType, mapping a
 * BaccaratScreenMode to that group's rectangle, or to null when no case matches. Positions derive
 * from a 167x57 button cell. Cells overlap by 7 units horizontally and 2 vertically, in two rows
 * whose bottom meets the viewport bottom. ChangedMode sends every move into or out of OpenChat
 * through DownChat. OnAnimationEnd turns the ends of those steps into ChatOpened and ChatClosed,
 * sharing the m_ChatOpenReported flag.
 */
using UnityEngine;

/// <summary>
/// The first type argument selects the layout, and the nested ButtonType keys the per-group
/// rectangle functions assigned in Create.
/// </summary>
public class GUIBaccaratScreenAnimatorHD :
      GUIScreenAnimator<BaccaratScreenMode, GUIBaccaratScreenAnimatorHD.ButtonType>
{
   #region Constants

   /// <summary>
   /// PANEL_SIDE_OFFSET is the gap kept to the left and right viewport edges; in LeftChat, for
   /// example, the fourth button's right edge lands at viewport width minus 5.
   /// </summary>
   private const float
      PANEL_SIDE_OFFSET   =  5.0f,
      PANEL_BOTTOM_OFFSET =  0.0f;

   /// <summary>
   /// Each value is a group of controls placed as a unit with its own rectangle function in Create;
   /// MiscButtons and ToggleButtons are two cells wide, the ControlButtons one.
   /// </summary>
   public enum ButtonType
   {
      MenuButtons, ControlButton1, ControlButton2, ControlButton3, ControlButton4,
      MiscButtons, ToggleButtons, Chat
   };

   #endregion

   #region Events

   public event System.Action ChatOpened;
   public event System.Action ChatClosed;

   /// <summary>
   /// True from the end of an OpenChat animation until the next DownChat animation ends, so the
   /// DownChat step on the way into OpenChat raises no ChatClosed.
   /// </summary>
   private bool m_ChatOpenReported;

   #endregion

   #region Properties

   // open chat rectangle in landscape coordinate system
   private static Rect OpenChatRect
   {
      // Spans from the menu bar plus margin down to the viewport bottom, inset by 5 + 8 on each
      // side (width = viewport width - 26); ChatRectOffset then moves y down 2 and trims 8 from
      // the height.
      get { return ChatRectOffset.Add(
      new Rect(PANEL_SIDE_OFFSET + ChatSideOffset, MenuBarHD.ViewHeight + PANEL_SIDE_OFFSET,
              UICamera.viewPort.width  - 2 * PANEL_SIDE_OFFSET - ChatSideOffset * 2,
              UICamera.viewPort.height - PANEL_SIDE_OFFSET     - MenuBarHD.ViewHeight)); }
   }

   private Rect ControlButtonRect
   {
      // Only width and height of this rectangle are read anywhere in this class.
      get { return new Rect(0, 0, 167, 57); }
   }

   // width of all button controls (from left to right)
   private float ControlButtonsWidth
   {
      // Four cells with three overlaps: 4 * 167 - 3 * 7 = 647.
      get { return 4 * ControlButtonRect.width + ControlButtonsOffsetH * 3; }
   }

   // width of half of control buttons (left or right half)
   private float ControlButtonsHalfWidth
   {
      // Two cells with one overlap: 2 * 167 - 7 = 327, the width given to MiscButtons and
      // ToggleButtons.
      get { return 2 * ControlButtonRect.width + ControlButtonsOffsetH * 1; }
   }

   // horizontal absolute offset between 2 neighbor buttons
   private float ControlButtonsOffsetH
   {
      // Negative, so neighbouring buttons overlap; each next button starts 167 - 7 = 160 units
      // after the previous one.
      get { return -7; }
   }

   // vertical absolute offset between 2 neighbor buttons
   private float ControlButtonsOffsetV
   {
      // Negative, so the second row starts 57 - 2 = 55 units below the first.
      get { return -2; }
   }

   // top panel absolute Y
   private float PanelY
   {
      // Works out to viewport height - 112, so the second row (y = PanelY + 55, height 57) ends
      // exactly at the viewport bottom.
      get { return UICamera.viewPort.height - 2 * ControlButtonRect.height -
         ControlButtonsOffsetV; }
   }

   /// <summary>
   /// Extra inset applied to the chat on its screen-edge side, on top of PANEL_SIDE_OFFSET.
   /// </summary>
   private static float ChatSideOffset { get { return 8; } }

   // chat rect when it's closed
   private Rect ChatRect
   {
      // The chat takes whatever the four buttons and margins leave: viewport width - 647 - 10 - 8
      // = width - 665. Its height of 112 spans both button rows.
      get { return new Rect(0, 0, UICamera.viewPort.width - ControlButtonsWidth -
         PANEL_SIDE_OFFSET * 2 - ChatSideOffset, ControlButtonRect.height * 2 +
         ControlButtonsOffsetV); }
   }

   public bool IsChatMode
   {
      // True only in the two wide chat forms, which ChangedMode reaches through DownChat.
      get { return ScreenMode == BaccaratScreenMode.DownChat ||
            ScreenMode == BaccaratScreenMode.OpenChat; }
   }

   private static RectOffset ChatRectOffset
   {
      // Fields are left, right, top, bottom; with Unity's RectOffset.Add this shifts y down by 2
      // and shrinks height by 8 while leaving x and width unchanged.
      get { return new RectOffset(0, 0, -2, -6); }
   }

   #endregion

   #region Costructor

   public static GUIBaccaratScreenAnimatorHD Instantiate(UINode _Group)
   {
      // Create runs immediately with the whole viewport, so every rectangle function is registered
      // before the animator is returned.
      GUIBaccaratScreenAnimatorHD animator = UITools.CreateObject<GUIBaccaratScreenAnimatorHD>
         (_Group, "ScreenAnimator");
      animator.Create(UICamera.viewPort);
      return animator;
   }

   #endregion

   #region Overrides

   protected override BaccaratScreenMode SettingsScreenMode
   {
      get
      {
         // Without a settings object the getter falls back to LeftChat; the setter has no such
         // check.
         if (BaccaratSettings.Instance == null)
            return  BaccaratScreenMode.LeftChat;

         int mode = BaccaratSettings.Instance.TableScreenMode;
         // Any stored int that names no BaccaratScreenMode value falls back to LeftChat instead of
         // being cast to an undefined enum value.
         if (System.Enum.IsDefined(typeof(BaccaratScreenMode), mode))
            return (BaccaratScreenMode) mode;
         else
            return BaccaratScreenMode.LeftChat;
      }
      set { BaccaratSettings.Instance.TableScreenMode = (int) value; }
   }

   #endregion

   #region Public Methods

   public void ChangedMode(BaccaratScreenMode _ScreenMode, bool _SaveInPrefs = true,
                           bool _Instant = false)
   {
      // DownChat is an intermediate step that this method inserts itself, so callers may not
      // request it directly.
      if (_ScreenMode == BaccaratScreenMode.DownChat)
      {
         Print.LogError("BaccaratScreenMode.DownChat shouldn't be set manually.");
         return;
      }

      // Entering or leaving OpenChat first passes through DownChat, which is never saved. LeftChat
      // to OpenChat runs DownChat then OpenChat; OpenChat to RightChat runs DownChat then
      // RightChat.
      if (_ScreenMode == BaccaratScreenMode.OpenChat ||
          ScreenMode  == BaccaratScreenMode.OpenChat)
         ChangeScreenMode(BaccaratScreenMode.DownChat, false, _Instant);

      // Only this final target is written to settings, and only when _SaveInPrefs is true.
      ChangeScreenMode(_ScreenMode, _SaveInPrefs, _Instant);
   }

   #endregion

   #region Protected Methods

   public override void Create(Rect _Rect)
   {
      // this must be called first (to initialize "RectInLCS"),
      // before initializing rectangles of controls
      base.Create(_Rect);

      #region Set Controls Rectangles

      // Every chat case goes through ChatRectOffset; modes without a case return null.
      ButtonRect[ButtonType.Chat] = _ScreenMode =>
      {
         switch (_ScreenMode)
         {
            // x = 5 + 8 = 13, so the chat's right edge is at width - 652, exactly where
            // ControlButton1 starts in LeftChat.
            case BaccaratScreenMode.LeftChat:
               return ChatRectOffset.Add(new Rect(
                  PANEL_SIDE_OFFSET + ChatSideOffset, PanelY, ChatRect.width, ChatRect.height));
            
            case BaccaratScreenMode.RightChat:
               // Mirrors LeftChat: x = width - 5 - (width - 665) - 8 = 652, which is where
               // ControlButton4's right edge falls in RightChat (5 + 3 * 160 + 167).
               return ChatRectOffset.Add(new Rect(UICamera.viewPort.width -
                  PANEL_SIDE_OFFSET - ChatRect.width - ChatSideOffset, PanelY, ChatRect.width, ChatRect.height));

            case BaccaratScreenMode.OpenChat:
               return OpenChatRect;

            case BaccaratScreenMode.DownChat:
               // Keeps the open chat's x and width but uses the closed height at PanelY, so moving
               // to or from OpenChat changes only y and height.
               return ChatRectOffset.Add(new Rect(OpenChatRect.x, PanelY, OpenChatRect.width,
                  ChatRect.height));

            case BaccaratScreenMode.CenterChat:
            case BaccaratScreenMode.CenterChatReflect:
            case BaccaratScreenMode.SplitButtons:
               // Places the chat between the left and right button pairs: x = 5 + 334 - 7 + (-7 +
               // 8) / 2 = 332.5, ending at width - 332.5, just before the right pair starts at
               // width - 332.
               return ChatRectOffset.Add(new Rect(PANEL_SIDE_OFFSET +
                  2 * ControlButtonRect.width + ControlButtonsOffsetH + (ControlButtonsOffsetH + ChatSideOffset)/2, PanelY,
                  ChatRect.width, ChatRect.height));
         }

         return null;
      };

      // Hidden (null) while the chat is wide. Otherwise it is a 140-wide column 3 units in from
      // RectInLCS's right edge and one unit under the menu bar plus margin, as tall as RectInLCS.
      ButtonRect[ButtonType.MenuButtons] = _ScreenMode =>
      {
         switch (_ScreenMode)
         {
            case BaccaratScreenMode.DownChat:
            case BaccaratScreenMode.OpenChat:
               return null;
         }

         return new Rect(RectInLCS.width - 140 - 3,
            MenuBarHD.ViewHeight + PANEL_SIDE_OFFSET + 1, 140, RectInLCS.height);
      };

      // The top-row x steps by 160 per button. LeftChat starts after the chat at width - 652;
      // RightChat, SplitButtons and CenterChat start at the left margin.
      ButtonRect[ButtonType.ControlButton1] = _ScreenMode =>
      {
         switch (_ScreenMode)
         {
            case BaccaratScreenMode.LeftChat:
               return new Rect(ChatRect.width + ChatSideOffset + PANEL_SIDE_OFFSET,
                  PanelY, ControlButtonRect.width, ControlButtonRect.height);

            case BaccaratScreenMode.RightChat:
               return new Rect(PANEL_SIDE_OFFSET, PanelY,
                  ControlButtonRect.width, ControlButtonRect.height);

            case BaccaratScreenMode.SplitButtons:
               return new Rect(PANEL_SIDE_OFFSET, PanelY,
                  ControlButtonRect.width, ControlButtonRect.height);

            case BaccaratScreenMode.CenterChat:
               return new Rect(PANEL_SIDE_OFFSET, PanelY,
                  ControlButtonRect.width, ControlButtonRect.height);

            case BaccaratScreenMode.CenterChatReflect:
               // CenterChatReflect puts buttons 1 and 2 on the right of the top row: width - 5 -
               // 334 + 7 = width - 332, and width - 172 for button 2.
               return new Rect(UICamera.viewPort.width - 5 -
                  2 * ControlButtonRect.width - ControlButtonsOffsetH, PanelY,
                  ControlButtonRect.width, ControlButtonRect.height);
         }

         return null;
      };

      ButtonRect[ButtonType.ControlButton2] = _ScreenMode =>
      {
         switch (_ScreenMode)
         {
            case BaccaratScreenMode.LeftChat:
               return new Rect(ChatRect.width + ChatSideOffset + PANEL_SIDE_OFFSET +
                  1 * ControlButtonRect.width + 1 * ControlButtonsOffsetH, PanelY,
                  ControlButtonRect.width, ControlButtonRect.height);

            case BaccaratScreenMode.RightChat:
               return new Rect(PANEL_SIDE_OFFSET +
                  1 * ControlButtonRect.width + 1 * ControlButtonsOffsetH, PanelY,
                  ControlButtonRect.width, ControlButtonRect.height);

            case BaccaratScreenMode.SplitButtons:
               return new Rect(PANEL_SIDE_OFFSET +
                  1 * ControlButtonRect.width + 1 * ControlButtonsOffsetH, PanelY,
                  ControlButtonRect.width, ControlButtonRect.height);

            case BaccaratScreenMode.CenterChat:
               return new Rect(PANEL_SIDE_OFFSET +
                  1 * ControlButtonRect.width + 1 * ControlButtonsOffsetH, PanelY,
                  ControlButtonRect.width, ControlButtonRect.height);
                  
            case BaccaratScreenMode.CenterChatReflect:
               return new Rect(UICamera.viewPort.width - 5 - 1 * ControlButtonRect.width, PanelY,
                  ControlButtonRect.width, ControlButtonRect.height);
         }

         return null;
      };

      ButtonRect[ButtonType.ControlButton3] = _ScreenMode =>
      {
         switch (_ScreenMode)
         {
            // Button 3 stays third in the top row for LeftChat and RightChat. It moves to the
            // right pair in SplitButtons, and to the second row under button 1 in the centered
            // modes.
            case BaccaratScreenMode.LeftChat:
               return new Rect(ChatRect.width + ChatSideOffset + PANEL_SIDE_OFFSET +
                  2 * ControlButtonRect.width + 2 * ControlButtonsOffsetH, PanelY,
                  ControlButtonRect.width, ControlButtonRect.height);

            case BaccaratScreenMode.RightChat:
               return new Rect(PANEL_SIDE_OFFSET +
                  2 * ControlButtonRect.width + 2 * ControlButtonsOffsetH, PanelY,
                  ControlButtonRect.width, ControlButtonRect.height);

            case BaccaratScreenMode.SplitButtons:
               return new Rect(UICamera.viewPort.width - PANEL_SIDE_OFFSET -
                  2 * ControlButtonRect.width - ControlButtonsOffsetH, PanelY,
                  ControlButtonRect.width, ControlButtonRect.height);

            case BaccaratScreenMode.CenterChat:
               return new Rect(PANEL_SIDE_OFFSET +
                  0 * ControlButtonRect.width + 0 * ControlButtonsOffsetH,
                  PanelY + ControlButtonRect.height +
                  ControlButtonsOffsetV, ControlButtonRect.width, ControlButtonRect.height);
                  
            case BaccaratScreenMode.CenterChatReflect:
               return new Rect(UICamera.viewPort.width - 5 - 2 * ControlButtonRect.width - ControlButtonsOffsetH,
                  PanelY + ControlButtonRect.height +
                  ControlButtonsOffsetV, ControlButtonRect.width, ControlButtonRect.height);
         }

         return null;
      };

      ButtonRect[ButtonType.ControlButton4] = _ScreenMode =>
      {
         switch (_ScreenMode)
         {
            case BaccaratScreenMode.LeftChat:
               // In LeftChat the right edge is width - 652 + 480 + 167 = width - 5, the side
               // margin.
               return new Rect(ChatRect.width + ChatSideOffset + PANEL_SIDE_OFFSET +
                  ControlButtonRect.width * 3 + ControlButtonsOffsetH * 3, PanelY,
                  ControlButtonRect.width, ControlButtonRect.height);

            case BaccaratScreenMode.RightChat:
               return new Rect(PANEL_SIDE_OFFSET +
                  ControlButtonRect.width * 3 + ControlButtonsOffsetH * 3, PanelY,
                  ControlButtonRect.width, ControlButtonRect.height);

            case BaccaratScreenMode.SplitButtons:
               return new Rect(UICamera.viewPort.width - PANEL_SIDE_OFFSET -
                  1 * ControlButtonRect.width, PanelY,
                  ControlButtonRect.width, ControlButtonRect.height);

            case BaccaratScreenMode.CenterChat:
               return new Rect(PANEL_SIDE_OFFSET + 1 * ControlButtonRect.width +
                  1 * ControlButtonsOffsetH, PanelY + ControlButtonRect.height +
                  ControlButtonsOffsetV, ControlButtonRect.width, ControlButtonRect.height);

            case BaccaratScreenMode.CenterChatReflect:
               return new Rect(UICamera.viewPort.width - 5 - 1 * ControlButtonRect.width, 
                  PanelY + ControlButtonRect.height +
                  ControlButtonsOffsetV, ControlButtonRect.width, ControlButtonRect.height);
         }

         return null;
      };

      ButtonRect[ButtonType.MiscButtons] = _ScreenMode =>
      {
         switch (_ScreenMode)
         {
            case BaccaratScreenMode.LeftChat:
               // In LeftChat, RightChat and SplitButtons this two-cell group sits on the second
               // row under buttons 3 and 4. In the centered modes it takes the top row on the side
               // opposite the control buttons.
               return new Rect(ChatRect.width + ChatSideOffset + PANEL_SIDE_OFFSET +
                  2 * ControlButtonRect.width + 2 * ControlButtonsOffsetH,
                  PanelY + ControlButtonRect.height + ControlButtonsOffsetV,
                  ControlButtonsHalfWidth, ControlButtonRect.height);

            case BaccaratScreenMode.RightChat:
               return new Rect(PANEL_SIDE_OFFSET +
                  2 * ControlButtonRect.width + 2 * ControlButtonsOffsetH,
                  PanelY + ControlButtonRect.height + ControlButtonsOffsetV,
                  ControlButtonsHalfWidth, ControlButtonRect.height);

            case BaccaratScreenMode.SplitButtons:
               return new Rect(UICamera.viewPort.width - PANEL_SIDE_OFFSET -
                  2 * ControlButtonRect.width - ControlButtonsOffsetH,
                  PanelY + ControlButtonRect.height + ControlButtonsOffsetV,
                  ControlButtonsHalfWidth, ControlButtonRect.height);

            case BaccaratScreenMode.CenterChat:
               return new Rect(UICamera.viewPort.width - 5 -
                  2 * ControlButtonRect.width - ControlButtonsOffsetH,
                  PanelY, 
                  ControlButtonsHalfWidth, ControlButtonRect.height);
                  
            case BaccaratScreenMode.CenterChatReflect:
               return new Rect(PANEL_SIDE_OFFSET + 0 * ControlButtonRect.width +
                  0 * ControlButtonsOffsetH, PanelY, 
                  ControlButtonsHalfWidth, ControlButtonRect.height);
         }

         return null;
      };

      ButtonRect[ButtonType.ToggleButtons] = _ScreenMode =>
      {
         switch (_ScreenMode)
         {
            case BaccaratScreenMode.LeftChat:
               // Sits on the second row under buttons 1 and 2, except in the centered modes. There
               // it shares the side opposite the control buttons, below MiscButtons.
               return new Rect(ChatRect.width + ChatSideOffset + PANEL_SIDE_OFFSET,
                  PanelY + ControlButtonRect.height + ControlButtonsOffsetV,
                  ControlButtonsHalfWidth, ControlButtonRect.height);

            case BaccaratScreenMode.RightChat:
               return new Rect(PANEL_SIDE_OFFSET,
                  PanelY + ControlButtonRect.height + ControlButtonsOffsetV,
                  ControlButtonsHalfWidth, ControlButtonRect.height);

            case BaccaratScreenMode.SplitButtons:
               return new Rect(PANEL_SIDE_OFFSET,
                  PanelY + ControlButtonRect.height + ControlButtonsOffsetV,
                  ControlButtonsHalfWidth, ControlButtonRect.height);

            case BaccaratScreenMode.CenterChat:
               return new Rect(UICamera.viewPort.width - 5 - 2 * ControlButtonRect.width - ControlButtonsOffsetH,
                  PanelY + ControlButtonRect.height + ControlButtonsOffsetV,
                  ControlButtonsHalfWidth, ControlButtonRect.height);
                  
            case BaccaratScreenMode.CenterChatReflect:
               return new Rect(PANEL_SIDE_OFFSET + 0 * ControlButtonRect.width +
                  0 * ControlButtonsOffsetH, PanelY + ControlButtonRect.height + ControlButtonsOffsetV,
                  ControlButtonsHalfWidth, ControlButtonRect.height);
         }

         return null;
      };

      #endregion
   }

   #endregion

   #region Private Methods

   /// <summary>
   /// ChatOpened fires only when the animation into OpenChat has finished. ChatClosed fires when a
   /// DownChat animation finishes after an opening, which is the step ChangedMode runs when leaving
   /// OpenChat (the DownChat step before OpenChat reports nothing).
   /// </summary>
   protected override void OnAnimationEnd(BaccaratScreenMode _ScreenMode)
   {
      base.OnAnimationEnd(_ScreenMode);

      if (_ScreenMode == BaccaratScreenMode.OpenChat)
      {
         m_ChatOpenReported = true;
         if (ChatOpened != null)
            ChatOpened();
      }

      // The flag makes ChatOpened and ChatClosed alternate: once cleared here, a later DownChat
      // without a fresh OpenChat raises nothing.
      if (_ScreenMode == BaccaratScreenMode.DownChat && m_ChatOpenReported)
      {
         m_ChatOpenReported = false;
         if (ChatClosed != null)
            ChatClosed();
      }
   }

   #endregion
}
