/*
 * Lays out the HD poker screen's controls for each screen mode and animates the switch between
 * modes. DoAwake fills ButtonRect with, for each ButtonType, a per-mode lambda that computes a
 * rectangle from the panel's current RectInLCS, KeyboardHeight and the table's ControlBar, so
 * positions are recomputed on every query. Create stores the table's Board and Overlay and
 * subscribes to its ScreenModeChanged event, which DoDestroy removes. The handler records each
 * registered button's rect and the board and overlay transforms, switches CurrentMode and starts a
 * timer. Update then drives AnimationProgress each frame, interpolating rects, alpha and board
 * scale and offset, until AnimationEnd hides buttons that have no place in the new mode.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GUIPokerScreenAnimatorHD : UINode
{
    /// <summary>
    /// Layout constants in the panel's local coordinate space. The two bottom button rows are
    /// measured back from RectInLCS.yMax, so larger y lies nearer the bottom edge.
    /// </summary>
    public const float BORDER_PADDING_X = 17f;
    public const float BORDER_PADDING_Y = 18f;
    public const float MARGIN_STANDARD = 8f;
    public const float MARGIN_BIG = 8f;
    public const float BUTTON_HEIGHT = 38f;
    public const float BUTTON_WIDTH = 110f;
    public const float BUTTON_MINI_WIDTH = 38f;
    public const float TOP_OFFSET_SMALL = 482f;
    public const float TOP_OFFSET_BIG = 278f;
    public const float COMBINATION_PANEL_SIZE_X = 278f;
    public const float COMBINATION_PANEL_SIZE_Y = 520;
    public const float COMBINATION_PANEL_MARGIN = 15f;
    public const float COLLECTION_BUTTON_WIDTH = 60f;
    public const float COLLECTION_BUTTON_HEIGHT = 60f;
    public const float COLLECTION_BUTTON_PADDING = 12f;
    /// <summary>
    /// Transition length in seconds. AnimationPhase divides elapsed Time.time by this value.
    /// </summary>
    public const float ANIMATION_TIME = 0.3f;

    /// <summary>
    /// Factory: creates the node under the poker object, then sizes it to the whole camera
    /// viewport. The layout lambdas built in DoAwake read Table only when they are invoked, so
    /// Table may be assigned after they are built.
    /// </summary>
    public static GUIPokerScreenAnimatorHD Create(PokerBase _Poker)
    {
        GUIPokerScreenAnimatorHD panel = UITools.CreateObject<GUIPokerScreenAnimatorHD>(_Poker, "PanelAnimator");
        panel.Create(UICamera.viewPort, _Poker);

        return panel;
    }

    /// <summary>
    /// Null while idle. Otherwise it holds the Time.time at which the current transition began.
    /// Update does nothing while this is null.
    /// </summary>
    private float? m_AnimationStart = null;
    
    /// <summary>
    /// Board scale, board offset and overlay scale captured when a transition starts. They are the
    /// starting points that AnimationProgress interpolates from.
    /// </summary>
    private Vector3 m_PrevBoardScale;
    private Vector2 m_PrevBoardOffset;
    private Vector3 m_PrevOverlayScale;

    /// <summary>
    /// Half the panel width. For a 1024-wide panel this is 512. It sets the table's width in the
    /// chat modes and the chat widths that depend on it.
    /// </summary>
    public float MiniTableWidth => 0.5f * RectInLCS.width;
    /// <summary>
    /// True only in the three chat modes, where the chat panel itself is on screen.
    /// </summary>
    public bool IgnoreFreeChatNotification => CurrentMode == PokerBase.ScreenModeType.DownChat
                                           || CurrentMode == PokerBase.ScreenModeType.LeftChat
                                           || CurrentMode == PokerBase.ScreenModeType.RightChat;

    /// <summary>
    /// Board scale used in the four non-chat modes, and the upper limit on board scale in the chat
    /// modes.
    /// </summary>
    private float TableScaleNormalMode => 0.8f;

    private PokerBase Table { get; set; }

    private PokerBase.ScreenModeType CurrentMode { get; set; }

    /// <summary>
    /// Set by AnimationStart and cleared by AnimationEnd. The mode-change handler reads it to
    /// decide whether a repeated event with an unchanged mode may restart a transition.
    /// </summary>
    bool m_Animating = false;
    
    /// <summary>
    /// Keys both ButtonRect and Buttons. Every value has a layout entry in DoAwake, so the outer
    /// ButtonRect lookup in ButtonCurrentModeRect always finds one.
    /// </summary>
    public enum ButtonType
    {
        Block,
        Combination,
        Screenshot,
        Layout,
        Check,
        Fold,
        CheckFold,
        Call,
        Raise,
        CallAny,
        MainMenu,
        Chat,
        CombinationPanel,
        Collections
    }

    /// <summary>
    /// Transition progress, clamped to 0..1, and 1 when idle. Example: start at 10.0 s and
    /// Time.time 10.15 gives 0.15 / 0.3 = 0.5; any time from 10.3 s onward gives 1.
    /// </summary>
    private float AnimationPhase => m_AnimationStart != null
        ? Mathf.Clamp01((Time.time - m_AnimationStart.Value) / ANIMATION_TIME)
        : 1f;

    /// <summary>
    /// Top of the upper bottom row: yMax − (18 + 8 + 2·38) = yMax − 102. For yMax 768 this is 666,
    /// so the row spans 666..704, leaving an 8-unit gap above row 2 at 712.
    /// </summary>
    private float BottomRow1OffsetY => RectInLCS.yMax - (BORDER_PADDING_Y + MARGIN_BIG + 2 * BUTTON_HEIGHT);
    /// <summary>
    /// Top edge of the keyboard area. With KeyboardHeight 0 this equals yMax, so the chat-mode
    /// buttons sit just above the panel bottom.
    /// </summary>
    private float KeyboardYOffset => RectInLCS.yMax - KeyboardHeight;
    /// <summary>
    /// Top of the lower bottom row: yMax − 56, which is 712 for yMax 768. This leaves an 18-unit
    /// gap to the bottom edge.
    /// </summary>
    private float BottomRow2OffsetY => RectInLCS.yMax - (BORDER_PADDING_Y + BUTTON_HEIGHT);
    
    private float SideWidth => 51f;
    /// <summary>
    /// 228 = 2·110 + 8, so a wide button spans two standard buttons and the margin between them.
    /// </summary>
    private float WideButtonWidth => 228f;
    /// <summary>
    /// Chat width in the side chat modes. 127 equals BORDER_PADDING_X + BUTTON_WIDTH. For width
    /// 1024: 1024 − 127 − 512 = 385.
    /// </summary>
    private float ChatSideWidth => RectInLCS.width - (127f + MiniTableWidth);
    /// <summary>
    /// Chat width in DownChat. For width 1024: 1024 − (17 + 512) = 495.
    /// </summary>
    private float ChatDownWidth => RectInLCS.width - (BORDER_PADDING_X + MiniTableWidth);

    /// <summary>
    /// Left edge of a row of four standard buttons (4·110 + 3·8 = 464 wide), centred in the span
    /// from ChatDownWidth to the panel width. For width 1024: 495 + 529/2 − 232 = 527.5.
    /// </summary>
    private float DownChatButtonsXOffset => ChatDownWidth + (RectInLCS.width - ChatDownWidth)/2 - (4*BUTTON_WIDTH + 3*MARGIN_BIG)/2;
    
    /// <summary>
    /// Chat height: the panel height minus the menu bar, a fixed 36 and the keyboard. It shrinks as
    /// KeyboardHeight grows.
    /// </summary>
    private float ChatHeight => RectInLCS.height - (MenuBarHD.ViewHeight + 36f + KeyboardHeight);

    private float MenuOffset => MenuBarHD.ViewHeight + 25f;
    private float CollectionButtonOffsetY => MenuBarHD.ViewHeight + COLLECTION_BUTTON_PADDING;
    /// <summary>
    /// X of a collection button placed 12 units from the right edge.
    /// </summary>
    private float CollectionButtonOffsetRight => RectInLCS.xMax - COLLECTION_BUTTON_PADDING - COLLECTION_BUTTON_WIDTH;
    
    /// <summary>
    /// Left edge of a standard-width button in the right column: xMax − 127.
    /// </summary>
    private float RightColumnOffset => RectInLCS.xMax - BORDER_PADDING_X - BUTTON_WIDTH;
    /// <summary>
    /// Top of the combination panel, 15 above row 1. For yMax 768: 666 − 15 − 520 = 131.
    /// </summary>
    private float CombinationPanelY => BottomRow1OffsetY - COMBINATION_PANEL_MARGIN - COMBINATION_PANEL_SIZE_Y;
    
    /// <summary>
    /// Read only by the layout getters. Changing it moves the chat-mode rects the next time a
    /// lambda runs, and it is not animated by itself.
    /// </summary>
    public float KeyboardHeight { private get; set; }

    /// <summary>
    /// Per button type, a map from ScreenModeType (boxed to Enum) to a rect builder. A missing mode
    /// key means the control has no place in that mode and is faded out and deactivated. Boxed
    /// enums compare by value, so the CurrentMode lookups match.
    /// </summary>
    public Dictionary<ButtonType, Dictionary<Enum, Func<Rect>>> ButtonRect { get; private set; }
    /// <summary>
    /// The nodes that are moved and faded. Only entries present here are animated; nothing in this
    /// class adds to it.
    /// </summary>
    public Dictionary<ButtonType, UINode> Buttons { get; private set; }
    /// <summary>
    /// Rect of each registered button just before the last transition, or null where the previous
    /// mode had no layout for it. AnimationStart and AnimationProgress index it by every key in
    /// Buttons.
    /// </summary>
    public Dictionary<ButtonType, Rect?> SourceRects { get; private set; }

    UINode Board { get; set; }
    UINode Overlay { get; set; }

    /// <summary>
    /// CurrentMode starts equal to the table's mode, so a first event with an unchanged mode takes
    /// the handler's second branch.
    /// </summary>
    public new void Create(Rect _Rect, PokerBase _Poker)
    {
        base.Create(_Rect);
        Table = _Poker;
        Board = _Poker.Board;
        Overlay = _Poker.Overlay;
        
        // Paired with the removal in DoDestroy, so the table stops calling into this panel once it
        // is destroyed.
        Table.ScreenModeChanged += Poker_ScreenModeChanged;

        CurrentMode = Table.ScreenMode;
    }

    /// <summary>
    /// Target rect for _Type in CurrentMode, computed fresh by invoking the stored lambda. Returns
    /// null when that mode has no layout for the type.
    /// </summary>
    public Rect? ButtonCurrentModeRect(ButtonType _Type)
    {
        if (ButtonRect[_Type].ContainsKey(CurrentMode))
            return ButtonRect[_Type][CurrentMode]();

        return null;
    }
    
    /// <summary>
    /// The node's actual rect, not the target. It returns null when the current mode has no layout
    /// for the type or no node is registered. The handler calls it before changing CurrentMode, so
    /// it captures positions under the old mode.
    /// </summary>
    public Rect? ButtonCurrentRect(ButtonType _Type)
    {
        if (ButtonRect[_Type].ContainsKey(CurrentMode) && Buttons.ContainsKey(_Type))
            return Buttons[_Type].Rect;

        return null;
    }

    /// <summary>
    /// Removes the handler added in Create.
    /// </summary>
    protected override void DoDestroy()
    {
        base.DoDestroy();

        Table.ScreenModeChanged -= Poker_ScreenModeChanged;
    }

    /// <summary>
    /// Builds every layout entry. The lambdas capture the computed properties rather than values,
    /// so each call reflects the current panel size, keyboard height and control bar.
    /// </summary>
    protected override void DoAwake()
    {
        base.DoAwake();
        
        Buttons = new Dictionary<ButtonType, UINode>();
        ButtonRect = new Dictionary<ButtonType, Dictionary<Enum, Func<Rect>>>();
        // Block: DownCenter puts a mini button at the left of row 1. In DownRight it sits left of
        // Layout: xMax − 17 − 76 − 8 = xMax − 101, ending at xMax − 63, which is 8 before Layout
        // at xMax − 55. The side modes place it at y 482.
        ButtonRect[ButtonType.Block] = new Dictionary<Enum, Func<Rect>>
        {
            { PokerBase.ScreenModeType.DownCenter, () => new Rect(BORDER_PADDING_X,
                                                                   BottomRow1OffsetY,
                                                                   BUTTON_MINI_WIDTH,
                                                                   BUTTON_HEIGHT) },
            { PokerBase.ScreenModeType.DownRight, () => new Rect(RectInLCS.xMax - BORDER_PADDING_X - 2*BUTTON_MINI_WIDTH - MARGIN_BIG,
                                                                  BottomRow1OffsetY,
                                                                  BUTTON_MINI_WIDTH,
                                                                  BUTTON_HEIGHT) },
            { PokerBase.ScreenModeType.Right, () => new Rect(RightColumnOffset,
                                                              TOP_OFFSET_SMALL,
                                                              SideWidth,
                                                              BUTTON_HEIGHT) },
            { PokerBase.ScreenModeType.Left, () => new Rect(BORDER_PADDING_X,
                                                             TOP_OFFSET_SMALL,
                                                             SideWidth,
                                                             BUTTON_HEIGHT) }
        };
        
        // Collections sits top-left below the menu bar, except in Left mode, where it moves to the
        // top right. It has no chat-mode entries, so it fades out in those modes.
        ButtonRect[ButtonType.Collections] = new Dictionary<Enum, Func<Rect>>
        {
            { PokerBase.ScreenModeType.DownCenter, () => new Rect(COLLECTION_BUTTON_PADDING,
                CollectionButtonOffsetY,
                COLLECTION_BUTTON_WIDTH,
                COLLECTION_BUTTON_HEIGHT) },
            { PokerBase.ScreenModeType.DownRight, () => new Rect(COLLECTION_BUTTON_PADDING,
                CollectionButtonOffsetY,
                COLLECTION_BUTTON_WIDTH,
                COLLECTION_BUTTON_HEIGHT) },
            { PokerBase.ScreenModeType.Right, () => new Rect(COLLECTION_BUTTON_PADDING,
                CollectionButtonOffsetY,
                COLLECTION_BUTTON_WIDTH,
                COLLECTION_BUTTON_HEIGHT) },
            { PokerBase.ScreenModeType.Left, () => new Rect(CollectionButtonOffsetRight,
                CollectionButtonOffsetY,
                COLLECTION_BUTTON_WIDTH,
                COLLECTION_BUTTON_HEIGHT) }
        };
        
        // Combination goes directly under Block: row 2 in the down modes, and y 528 = 482 + 38 + 8
        // in the side modes.
        ButtonRect[ButtonType.Combination] = new Dictionary<Enum, Func<Rect>>
        {
            
            { PokerBase.ScreenModeType.DownCenter, () => new Rect(BORDER_PADDING_X,
                                                                   BottomRow2OffsetY,
                                                                   BUTTON_MINI_WIDTH,
                                                                   BUTTON_HEIGHT) },
            { PokerBase.ScreenModeType.DownRight, () => new Rect(RectInLCS.xMax - BORDER_PADDING_X - 2*BUTTON_MINI_WIDTH - MARGIN_BIG,
                                                                   BottomRow2OffsetY,
                                                                   BUTTON_MINI_WIDTH,
                                                                   BUTTON_HEIGHT) },
            { PokerBase.ScreenModeType.Right, () => new Rect(RightColumnOffset,
                                                              528f,
                                                              SideWidth,
                                                              BUTTON_HEIGHT) },
            { PokerBase.ScreenModeType.Left, () => new Rect(BORDER_PADDING_X,
                                                             528f,
                                                             SideWidth,
                                                             BUTTON_HEIGHT) }
        };
        // The 278×520 combination panel sits above row 1. It is left-aligned in DownCenter and
        // Right, and right-aligned in DownRight and Left.
        ButtonRect[ButtonType.CombinationPanel] = new Dictionary<Enum, Func<Rect>>
        {
            { PokerBase.ScreenModeType.DownCenter, () => new Rect(BORDER_PADDING_X,
                                                                   CombinationPanelY,
                                                                   COMBINATION_PANEL_SIZE_X,
                                                                   COMBINATION_PANEL_SIZE_Y) },
            { PokerBase.ScreenModeType.DownRight, () => new Rect(RectInLCS.xMax - BORDER_PADDING_X - COMBINATION_PANEL_SIZE_X,
                                                                  CombinationPanelY,
                                                                  COMBINATION_PANEL_SIZE_X,
                                                                  COMBINATION_PANEL_SIZE_Y) },
            { PokerBase.ScreenModeType.Right, () => new Rect(BORDER_PADDING_X,
                                                              CombinationPanelY,
                                                              COMBINATION_PANEL_SIZE_X,
                                                              COMBINATION_PANEL_SIZE_Y) },
            { PokerBase.ScreenModeType.Left, () => new Rect(RectInLCS.xMax - BORDER_PADDING_X - COMBINATION_PANEL_SIZE_X,
                                                             CombinationPanelY,
                                                             COMBINATION_PANEL_SIZE_X,
                                                             COMBINATION_PANEL_SIZE_Y) }
        };
        
        
        // Layout: a mini button at the far right of row 1 in the down modes. In the side modes it
        // pairs with Block on y 482. In Right, Block ends at xMax − 76 and Layout starts at xMax −
        // 68; in Left, Block ends at 68 and Layout starts at 127 − 51 = 76, an 8-unit gap in both.
        ButtonRect[ButtonType.Layout] = new Dictionary<Enum, Func<Rect>>
        {
            { PokerBase.ScreenModeType.DownCenter,  () => new Rect(RectInLCS.xMax - BORDER_PADDING_X - BUTTON_MINI_WIDTH,
                                                                    BottomRow1OffsetY,
                                                                    BUTTON_MINI_WIDTH,
                                                                    BUTTON_HEIGHT) },
            { PokerBase.ScreenModeType.DownRight, () => new Rect(RectInLCS.xMax - BORDER_PADDING_X - BUTTON_MINI_WIDTH,
                                                                  BottomRow1OffsetY,
                                                                  BUTTON_MINI_WIDTH,
                                                                  BUTTON_HEIGHT) },
            { PokerBase.ScreenModeType.Right, () => new Rect(RectInLCS.xMax - BORDER_PADDING_X - SideWidth,
                                                              TOP_OFFSET_SMALL,
                                                              SideWidth,
                                                              BUTTON_HEIGHT) },
            { PokerBase.ScreenModeType.Left, () => new Rect(127f - SideWidth,
                                                             TOP_OFFSET_SMALL,
                                                             SideWidth,
                                                             BUTTON_HEIGHT) },
        };
        
        // Screenshot uses Layout's columns one step lower: row 2 in the down modes, y 528 in the
        // side modes.
        ButtonRect[ButtonType.Screenshot] = new Dictionary<Enum, Func<Rect>>
        {
            { PokerBase.ScreenModeType.DownCenter,  () => new Rect(RectInLCS.xMax - BORDER_PADDING_X - BUTTON_MINI_WIDTH,
                                                                    BottomRow2OffsetY,
                                                                    BUTTON_MINI_WIDTH,
                                                                    BUTTON_HEIGHT) },
            { PokerBase.ScreenModeType.DownRight, () => new Rect(RectInLCS.xMax - BORDER_PADDING_X - BUTTON_MINI_WIDTH,
                                                                  BottomRow2OffsetY,
                                                                  BUTTON_MINI_WIDTH,
                                                                  BUTTON_HEIGHT) },
            { PokerBase.ScreenModeType.Right, () => new Rect(RectInLCS.xMax - BORDER_PADDING_X - SideWidth,
                                                              528f,
                                                              SideWidth,
                                                              BUTTON_HEIGHT) },
            { PokerBase.ScreenModeType.Left, () => new Rect(127f - SideWidth,
                                                             528f,
                                                             SideWidth,
                                                             BUTTON_HEIGHT) },
        };
        
        // Fold. DownCenter x 63 = 17 + 38 + 8, just right of Block. DownRight x = xMax − 101 − 8 −
        // 456 − 8 = xMax − 573. In LeftChat and RightChat, Fold, Check, Call and Raise stack 46
        // apart, ending 17 above the keyboard (Fold at KeyboardYOffset − 193). In DownChat all
        // four share one row at KeyboardYOffset − 55.
        ButtonRect[ButtonType.Fold] = new Dictionary<Enum, Func<Rect>>
        {
            { PokerBase.ScreenModeType.DownCenter, () => new Rect(63f,
                                                                   BottomRow1OffsetY,
                                                                   BUTTON_WIDTH,
                                                                   BUTTON_HEIGHT) },
            { PokerBase.ScreenModeType.DownRight, () => new Rect(RectInLCS.xMax - (BORDER_PADDING_X + 2*BUTTON_MINI_WIDTH + MARGIN_BIG) - MARGIN_BIG - 2*WideButtonWidth - MARGIN_BIG,
                BottomRow1OffsetY,
                BUTTON_WIDTH,
                BUTTON_HEIGHT) },
            { PokerBase.ScreenModeType.Right, () => new Rect(RightColumnOffset,
                                                              TOP_OFFSET_BIG,
                                                              BUTTON_WIDTH,
                                                              BUTTON_HEIGHT) },
            { PokerBase.ScreenModeType.Left, () => new Rect(BORDER_PADDING_X,
                                                             TOP_OFFSET_BIG,
                                                             BUTTON_WIDTH,
                                                             BUTTON_HEIGHT) },
            { PokerBase.ScreenModeType.LeftChat, () => new Rect(BORDER_PADDING_X,
                                                                KeyboardYOffset - BORDER_PADDING_X - 4 * BUTTON_HEIGHT - 3 * MARGIN_BIG,
                                                                BUTTON_WIDTH,
                                                                BUTTON_HEIGHT) },
            { PokerBase.ScreenModeType.RightChat, () => new Rect(RightColumnOffset,
                                                                 KeyboardYOffset - BORDER_PADDING_X - 4 * BUTTON_HEIGHT - 3 * MARGIN_BIG,
                                                                 BUTTON_WIDTH,
                                                                 BUTTON_HEIGHT) },
            { PokerBase.ScreenModeType.DownChat, () => new Rect(DownChatButtonsXOffset,
                                                                KeyboardYOffset - BORDER_PADDING_X - BUTTON_HEIGHT,
                                                                BUTTON_WIDTH,
                                                                BUTTON_HEIGHT ) }
        };
        // Check is one button step (110 + 8) right of Fold: 181 in DownCenter, y 324 = 278 + 46 in
        // the side modes, and KeyboardYOffset − 147 in the side chat modes.
        ButtonRect[ButtonType.Check] = new Dictionary<Enum, Func<Rect>>
        {
            { PokerBase.ScreenModeType.DownCenter, () => new Rect(181f,
                                                                   BottomRow1OffsetY,
                                                                   BUTTON_WIDTH,
                                                                   BUTTON_HEIGHT) },
            { PokerBase.ScreenModeType.DownRight, () => new Rect(RectInLCS.xMax - (BORDER_PADDING_X + 2*BUTTON_MINI_WIDTH + MARGIN_BIG) - MARGIN_BIG - 2*WideButtonWidth - MARGIN_BIG + BUTTON_WIDTH + 8f,
                BottomRow1OffsetY,
                BUTTON_WIDTH,
                BUTTON_HEIGHT) },
            { PokerBase.ScreenModeType.Right, () => new Rect(RightColumnOffset,
                                                              324f,
                                                              BUTTON_WIDTH,
                                                              BUTTON_HEIGHT) },
            { PokerBase.ScreenModeType.Left, () => new Rect(BORDER_PADDING_X,
                                                             324f,
                                                             BUTTON_WIDTH,
                                                             BUTTON_HEIGHT) },
            { PokerBase.ScreenModeType.LeftChat, () => new Rect(BORDER_PADDING_X,
                                                                KeyboardYOffset - BORDER_PADDING_X - 3 * BUTTON_HEIGHT - 2 * MARGIN_BIG,
                                                                BUTTON_WIDTH,
                                                                BUTTON_HEIGHT) },
            { PokerBase.ScreenModeType.RightChat, () => new Rect(RightColumnOffset,
                                                                 KeyboardYOffset - BORDER_PADDING_X - 3 * BUTTON_HEIGHT - 2 * MARGIN_BIG,
                                                                 BUTTON_WIDTH,
                                                                 BUTTON_HEIGHT) },
            { PokerBase.ScreenModeType.DownChat, () => new Rect(DownChatButtonsXOffset + BUTTON_WIDTH + 8f,
                KeyboardYOffset - BORDER_PADDING_X - BUTTON_HEIGHT,
                BUTTON_WIDTH,
                BUTTON_HEIGHT ) }
        };
        // CheckFold exists only in the two down modes. It spans Fold and Check on row 2, and
        // everywhere else it fades out.
        ButtonRect[ButtonType.CheckFold] = new Dictionary<Enum, Func<Rect>>
        {
            { PokerBase.ScreenModeType.DownCenter, () => new Rect(63f,
                                                                   BottomRow2OffsetY,
                                                                   WideButtonWidth,
                                                                   BUTTON_HEIGHT) },
            { PokerBase.ScreenModeType.DownRight , () => new Rect(RectInLCS.xMax - (BORDER_PADDING_X + 2*BUTTON_MINI_WIDTH + MARGIN_BIG) - MARGIN_BIG - 2*WideButtonWidth - MARGIN_BIG,
                BottomRow2OffsetY,
                WideButtonWidth,
                BUTTON_HEIGHT) }
        };
        
        // Call. DownCenter x = xMax − 17 − 38 − 8 − 228 = xMax − 291, the left half of the right
        // wide slot. Side-mode y is 370 = 324 + 46. In DownChat it is the third of four, at offset
        // 2·118.
        ButtonRect[ButtonType.Call] = new Dictionary<Enum, Func<Rect>>
        {
            { PokerBase.ScreenModeType.DownCenter, () => new Rect(RectInLCS.xMax - BORDER_PADDING_X - BUTTON_MINI_WIDTH - MARGIN_BIG - WideButtonWidth,
                                                   BottomRow1OffsetY,
                                                                   BUTTON_WIDTH,
                                                                   BUTTON_HEIGHT) },
            { PokerBase.ScreenModeType.DownRight, () => new Rect(RectInLCS.xMax - BORDER_PADDING_X - 2*BUTTON_MINI_WIDTH - MARGIN_BIG - MARGIN_BIG - WideButtonWidth,
BottomRow1OffsetY,
                                                                  BUTTON_WIDTH,
                                                                  BUTTON_HEIGHT) },
            { PokerBase.ScreenModeType.Right, () => new Rect(RightColumnOffset,
                                                              370f,
                                                              BUTTON_WIDTH,
                                                              BUTTON_HEIGHT) },
            { PokerBase.ScreenModeType.Left, () => new Rect(BORDER_PADDING_X,
                                                             370f,
                                                             BUTTON_WIDTH,
                                                             BUTTON_HEIGHT) },
            { PokerBase.ScreenModeType.LeftChat, () => new Rect(BORDER_PADDING_X,
                                                                KeyboardYOffset - BORDER_PADDING_X - 2 * BUTTON_HEIGHT - 8f,
                                                                BUTTON_WIDTH,
                                                                BUTTON_HEIGHT) },
            { PokerBase.ScreenModeType.RightChat, () => new Rect(RightColumnOffset,
                                                                 KeyboardYOffset - BORDER_PADDING_X - 2 * BUTTON_HEIGHT - 8f,
                                                                 BUTTON_WIDTH,
                                                                 BUTTON_HEIGHT) },
            { PokerBase.ScreenModeType.DownChat, () => new Rect(DownChatButtonsXOffset + 2 * BUTTON_WIDTH + 2 * 8f,
                                                                KeyboardYOffset - BORDER_PADDING_X - BUTTON_HEIGHT,
                                                                BUTTON_WIDTH,
                                                                BUTTON_HEIGHT ) }
        };
        // Raise occupies Call's neighbouring slot (DownCenter x = xMax − 173, side y 416), shifted
        // by the control bar's raise offset and sized by its raise size. Without a control bar it
        // falls back to a zero offset and 110×38.
        ButtonRect[ButtonType.Raise] = new Dictionary<Enum, Func<Rect>>
        {
            { PokerBase.ScreenModeType.DownCenter, () =>
                                                    {
                                                        // Evaluated on every call, so the raise control's
                                                        // offset and size changes show up in the animation
                                                        // and layout immediately.
                                                        var offset = ExtensionUINode.IsNULL(Table.ControlBar) ? Vector2.zero : Table.ControlBar.RaiseRootOffset;
                                                        UISize size = ExtensionUINode.IsNULL(Table.ControlBar) ? new UISize(BUTTON_WIDTH, BUTTON_HEIGHT) : Table.ControlBar.RaiseRectSize;
                                                        return new Rect(RectInLCS.xMax - BORDER_PADDING_X - BUTTON_MINI_WIDTH - MARGIN_BIG - BUTTON_WIDTH + offset.x,
                                                                        BottomRow1OffsetY + offset.y,
                                                                        size.width,
                                                                        size.height);
                                                    }
            },
            { PokerBase.ScreenModeType.DownRight, () =>
                                                    {
                                                        var offset = ExtensionUINode.IsNULL(Table.ControlBar) ? Vector2.zero : Table.ControlBar.RaiseRootOffset;
                                                        UISize size = ExtensionUINode.IsNULL(Table.ControlBar) ? new UISize(BUTTON_WIDTH, BUTTON_HEIGHT) : Table.ControlBar.RaiseRectSize;
                                                        return new Rect(RectInLCS.xMax - BORDER_PADDING_X - 2*BUTTON_MINI_WIDTH - MARGIN_BIG - MARGIN_BIG - BUTTON_WIDTH + offset.x,
                                                                        BottomRow1OffsetY + offset.y,
                                                                        size.width,
                                                                        size.height);
                                                    }
            },
            { PokerBase.ScreenModeType.Right, () =>
                                                    {
                                                        var offset = ExtensionUINode.IsNULL(Table.ControlBar) ? Vector2.zero : Table.ControlBar.RaiseRootOffset;
                                                        UISize size = ExtensionUINode.IsNULL(Table.ControlBar) ? new UISize(BUTTON_WIDTH, BUTTON_HEIGHT) : Table.ControlBar.RaiseRectSize;
                                                        return new Rect(RightColumnOffset + offset.x,
                                                                        416f + offset.y,
                                                                        size.width,
                                                                        size.height);
                                                    }
            },
            { PokerBase.ScreenModeType.Left, () =>
                                                    {
                                                        var offset = ExtensionUINode.IsNULL(Table.ControlBar) ? Vector2.zero : Table.ControlBar.RaiseRootOffset;
                                                        UISize size = ExtensionUINode.IsNULL(Table.ControlBar) ? new UISize(BUTTON_WIDTH, BUTTON_HEIGHT) : Table.ControlBar.RaiseRectSize;
                                                        return new Rect(BORDER_PADDING_X + offset.x,
                                                                        416f + offset.y,
                                                                        size.width,
                                                                        size.height);
                                                    }
            },
            { PokerBase.ScreenModeType.LeftChat, () =>
                                                    {
                                                                var offset = ExtensionUINode.IsNULL(Table.ControlBar) ? Vector2.zero : Table.ControlBar.RaiseRootOffset;
                                                                UISize size = ExtensionUINode.IsNULL(Table.ControlBar) ? new UISize(BUTTON_WIDTH, BUTTON_HEIGHT) : Table.ControlBar.RaiseRectSize;
                                                                return new Rect(BORDER_PADDING_X + offset.x,
                                                                    KeyboardYOffset - BORDER_PADDING_X - BUTTON_HEIGHT + offset.y,
                                                                    size.width,
                                                                    size.height);
                                                    }
            },
            { PokerBase.ScreenModeType.RightChat, () =>
                                                    {
                                                                var offset = ExtensionUINode.IsNULL(Table.ControlBar) ? Vector2.zero : Table.ControlBar.RaiseRootOffset;
                                                                UISize size = ExtensionUINode.IsNULL(Table.ControlBar) ? new UISize(BUTTON_WIDTH, BUTTON_HEIGHT) : Table.ControlBar.RaiseRectSize;
                                                                return new Rect(RightColumnOffset + offset.x,
                                                                    KeyboardYOffset - BORDER_PADDING_X - BUTTON_HEIGHT + offset.y,
                                                                    size.width,
                                                                    size.height);
                                                    }
            },
            { PokerBase.ScreenModeType.DownChat, () =>
                                                    {
                                                                var offset = ExtensionUINode.IsNULL(Table.ControlBar) ? Vector2.zero : Table.ControlBar.RaiseRootOffset;
                                                                UISize size = ExtensionUINode.IsNULL(Table.ControlBar) ? new UISize(BUTTON_WIDTH, BUTTON_HEIGHT) : Table.ControlBar.RaiseRectSize;
                                                                return new Rect(DownChatButtonsXOffset + 3 * BUTTON_WIDTH + 3 * 8f + offset.x,
                                                                    KeyboardYOffset - BORDER_PADDING_X - BUTTON_HEIGHT + offset.y,
                                                                    size.width,
                                                                    size.height);
                                                    }
            }
        };
        // CallAny spans Call and Raise on row 2, and exists only in the two down modes.
        ButtonRect[ButtonType.CallAny] = new Dictionary<Enum, Func<Rect>>
        {
            { PokerBase.ScreenModeType.DownCenter, () => new Rect(RectInLCS.xMax - BORDER_PADDING_X - BUTTON_MINI_WIDTH - MARGIN_BIG - WideButtonWidth,
                                                                   BottomRow2OffsetY,
                                                                   WideButtonWidth,
                                                                   BUTTON_HEIGHT) },
            { PokerBase.ScreenModeType.DownRight , () => new Rect(RectInLCS.xMax - (BORDER_PADDING_X + 2 * BUTTON_MINI_WIDTH + MARGIN_BIG + MARGIN_BIG + WideButtonWidth),
BottomRow2OffsetY,
                                                                   WideButtonWidth,
                                                                   BUTTON_HEIGHT) }
        };
        // In the non-chat modes the chat strip covers both bottom rows, 1 unit beyond them at top
        // and bottom. In DownCenter it fills the gap between the left and right button groups, so
        // for width 1024 it spans 299..725. The chat modes give it a large panel below the menu
        // bar, beside the table.
        ButtonRect[ButtonType.Chat] = new Dictionary<Enum, Func<Rect>>
        {
            { PokerBase.ScreenModeType.DownCenter, () => Rect.MinMaxRect(BORDER_PADDING_X + BUTTON_MINI_WIDTH + 2*MARGIN_BIG + WideButtonWidth,
                                                                                 BottomRow1OffsetY - 1,
                                                                                 RectInLCS.xMax - (BORDER_PADDING_X + BUTTON_MINI_WIDTH + 2*MARGIN_BIG + WideButtonWidth),
                                                                                 RectInLCS.yMax - BORDER_PADDING_Y + 1)
            },
            { PokerBase.ScreenModeType.DownRight, () => Rect.MinMaxRect(BORDER_PADDING_X,
                                                                                 BottomRow1OffsetY - 1,
                RectInLCS.xMax - (BORDER_PADDING_X + 4 * MARGIN_BIG + 2 * BUTTON_MINI_WIDTH + 2 * WideButtonWidth),
                                                                                 RectInLCS.yMax - BORDER_PADDING_Y + 1)
            },
            { PokerBase.ScreenModeType.Right, () => Rect.MinMaxRect(BORDER_PADDING_X,
                                                                                 BottomRow1OffsetY - 1,
                                                                                 RectInLCS.xMax - BORDER_PADDING_X,
                                                                                 RectInLCS.yMax - BORDER_PADDING_Y + 1)
            },
            { PokerBase.ScreenModeType.Left, () => Rect.MinMaxRect(BORDER_PADDING_X,
                                                                                 BottomRow1OffsetY - 1,
                                                                                 RectInLCS.xMax - BORDER_PADDING_X,
                                                                                 RectInLCS.yMax - BORDER_PADDING_Y + 1)
            },
            { PokerBase.ScreenModeType.LeftChat, () => new Rect(RectInLCS.xMax - ChatSideWidth,
                                                                MenuBarHD.ViewHeight + BORDER_PADDING_Y,
                                                                ChatSideWidth,
                                                                ChatHeight) },
            { PokerBase.ScreenModeType.RightChat, () => new Rect(BORDER_PADDING_X,
                                                                 MenuBarHD.ViewHeight + BORDER_PADDING_Y,
                                                                 ChatSideWidth,
                                                                 ChatHeight) },
            { PokerBase.ScreenModeType.DownChat, () => new Rect(BORDER_PADDING_X,
                                                                MenuBarHD.ViewHeight + BORDER_PADDING_Y,
                                                                ChatDownWidth,
                                                                ChatHeight) }
        };
        // Main menu block below the menu bar, 184 tall (4·38 + 4·8). It is in the right column
        // except in Left mode, and absent in the chat modes.
        ButtonRect[ButtonType.MainMenu] = new Dictionary<Enum, Func<Rect>>
        {
            { PokerBase.ScreenModeType.DownCenter, () => new Rect(RightColumnOffset,
                                                                   MenuOffset,
                                                                   BUTTON_WIDTH,
                                                                   4*BUTTON_HEIGHT + 4*MARGIN_BIG) },
            { PokerBase.ScreenModeType.DownRight, () => new Rect(RightColumnOffset,
                                                                  MenuOffset,
                                                                  BUTTON_WIDTH,
                                                                  4*BUTTON_HEIGHT + 4*MARGIN_BIG) },
            { PokerBase.ScreenModeType.Right, () => new Rect(RightColumnOffset,
                                                              MenuOffset,
                                                              BUTTON_WIDTH,
                                                              4*BUTTON_HEIGHT + 4*MARGIN_BIG) },
            { PokerBase.ScreenModeType.Left, () => new Rect(BORDER_PADDING_X,
                                                             MenuOffset,
                                                             BUTTON_WIDTH,
                                                             4*BUTTON_HEIGHT + 4*MARGIN_BIG) }
        };
    }

    /// <summary>
    /// Progress runs before the end check, so the last frame applies phase 1 exactly before
    /// AnimationEnd deactivates hidden buttons and restores input.
    /// </summary>
    private void Update()
    {
        if (m_AnimationStart == null) return;

        AnimationProgress();
        
        if (AnimationPhase >= 1)
        {
            m_AnimationStart = null;

            AnimationEnd();
        }
    }
    
    /// <summary>
    /// Both branches capture the starting state identically. The first runs on a real mode change,
    /// even mid-transition, starting from the current interpolated rects and transforms. The second
    /// restarts toward freshly computed rects when the mode is unchanged and nothing is animating.
    /// With the mode unchanged and a transition running, the event is ignored, but the running
    /// transition keeps recomputing its targets each frame.
    /// </summary>
    void Poker_ScreenModeChanged()
    {
        if (CurrentMode != Table.ScreenMode)
        {
            // A fresh map, so entries for the previous transition never leak into this one.
            SourceRects = new Dictionary<ButtonType, Rect?>();
            
            foreach (KeyValuePair<ButtonType, UINode> kv in Buttons)
            {
                // This must run while CurrentMode is still the old mode, because ButtonCurrentRect
                // returns null for any type that mode does not lay out. A button mid-fade-out
                // therefore records null here.
                SourceRects[kv.Key] = ButtonCurrentRect(kv.Key);
            }

            // save prev
            m_PrevBoardScale = Board.transform.localScale;
            m_PrevBoardOffset = Board.Offset;
            m_PrevOverlayScale = Overlay.transform.localScale;
            
            // The timer is set before the mode switch. Update picks it up on the next frame.
            m_AnimationStart = Time.time;
            
            // The switch comes after the snapshot and before AnimationStart, which needs the new
            // mode's target rects.
            CurrentMode = Table.ScreenMode;
            
            AnimationStart();
        } else if (!m_Animating)
        {
            // если не анимит
            
            SourceRects = new Dictionary<ButtonType, Rect?>();
            
            // Here the mode before and after is the same, so each source rect is the button's
            // present rect, and the transition glides it to the recomputed target, for example
            // after KeyboardHeight changed.
            foreach (KeyValuePair<ButtonType, UINode> kv in Buttons)
            {
                SourceRects[kv.Key] = ButtonCurrentRect(kv.Key);
            }

            // save prev
            m_PrevBoardScale = Board.transform.localScale;
            m_PrevBoardOffset = Board.Offset;
            m_PrevOverlayScale = Overlay.transform.localScale;
            
            m_AnimationStart = Time.time;
            
            CurrentMode = Table.ScreenMode;
            
            AnimationStart();
        }
    }

    /// <summary>
    /// Prepares each registered button. Buttons with no rect in either mode are left untouched. The
    /// chat's focus check is switched off for the duration.
    /// </summary>
    void AnimationStart()
    {
        m_Animating = true;
        
        foreach (KeyValuePair<ButtonType, UINode> kv in Buttons)
        {
            ButtonType type = kv.Key;
            UINode btn = kv.Value;
            
            // Activates buttons that were visible before or will be visible after. Ones leaving
            // must stay active so they can fade.
            if (SourceRects[type] != null || ButtonCurrentModeRect(type) != null)
            {
                btn.gameObject.SetActive(true);
            }
            else
            {
                continue;
            }
            
            // A button that is appearing is placed directly at its target with alpha 0, so it
            // fades in without moving.
            if (SourceRects[type] == null)
            {
                btn.Color = new Color(1, 1, 1, 0);

                btn.Rect = ButtonCurrentModeRect(type).Value;
            }

            // Input is blocked during the transition and restored for every registered button in
            // AnimationEnd.
            btn.IgnoreEvents = true;
        }

        // The chat entry is treated specially only when its node is a UIChat.
        UINode chat = null;
        if (Buttons.TryGetValue(ButtonType.Chat, out chat) && chat is UIChat)
        {
            (chat as UIChat).ChangeCheckFocus(false);
        }
    }

    /// <summary>
    /// Applies AnimationPhase to each registered button and to the board and overlay. A button
    /// visible in both modes has its rect interpolated and its colour left alone. An appearing one
    /// fades in, and a leaving one fades out where it stands. Example: source x 63, target x 17,
    /// phase 0.5 gives x 40.
    /// </summary>
    void AnimationProgress()
    {
        foreach (KeyValuePair<ButtonType, UINode> kv in Buttons)
        {
            ButtonType type = kv.Key;
            UINode btn = kv.Value;

            // The target lambda runs each frame, so targets follow panel or keyboard changes made
            // during the transition.
            if (ButtonCurrentModeRect(type) != null)
            {
                // animates to Visible state
                Rect currentMode = ButtonCurrentModeRect(type).Value;

                if (SourceRects[type] != null) // this button was visible before changeMode
                {
                    Rect source = SourceRects[type].Value;
                    btn.Rect = new Rect(Mathf.Lerp(source.x, currentMode.x, AnimationPhase),
                                        Mathf.Lerp(source.y, currentMode.y, AnimationPhase),
                                        Mathf.Lerp(source.width, currentMode.width, AnimationPhase),
                                        Mathf.Lerp(source.height, currentMode.height, AnimationPhase));
                }
                else // this button was't visible before change mode
                {
                    btn.Color = new Color(1, 1, 1, AnimationPhase);
                }
            }
            else
            {
                // animates to Hidden state
                btn.Color = new Color(1, 1, 1, 1 - AnimationPhase);
            }
        }

        // The target scale is recomputed every frame, so it follows layout changes mid-transition.
        Board.transform.localScale = Vector3.Lerp(m_PrevBoardScale, CurrentBoardScale(), AnimationPhase);
        // Moves the board from its captured offset toward the centre of the new mode's board rect.
        // CurrentBoardOffset is evaluated twice, once per axis.
        Board.Offset = new Vector2(Mathf.Lerp(m_PrevBoardOffset.x, CurrentBoardOffset().x, AnimationPhase),
                                   Mathf.Lerp(m_PrevBoardOffset.y, CurrentBoardOffset().y, AnimationPhase));
        
        Overlay.transform.localScale = Vector3.Lerp(m_PrevOverlayScale, CurrentOverlayScale(), AnimationPhase);
        // The overlay copies the board's offset rather than keeping its own, which keeps the two
        // aligned.
        Overlay.Offset = Board.Offset;
    }

    /// <summary>
    /// Deactivates buttons that have no place in the new mode and re-enables input on all of them.
    /// Appearing buttons end at alpha 1 from the final progress frame. For a UIChat, it restores
    /// the focus check and rebuilds messages once the final rect is in place, rather than on every
    /// frame.
    /// </summary>
    void AnimationEnd()
    {
        m_Animating = false;
        
        foreach (KeyValuePair<ButtonType, UINode> kv in Buttons)
        {
            ButtonType type = kv.Key;
            UINode btn = kv.Value;
            
            if (ButtonCurrentModeRect(type) == null)
            {
                // hide
                btn.gameObject.SetActive(false);
            }

            btn.IgnoreEvents = false;
        }

        UINode chat = null;
        if (Buttons.TryGetValue(ButtonType.Chat, out chat) && chat is UIChat)
        {
            (chat as UIChat).ChangeCheckFocus(true);
            (chat as UIChat).RebuildAllMessages();
        }
    }

    /// <summary>
    /// 0.8 in the normal modes. In the chat modes it is the smaller of 0.8 and
    /// GetCurrentModeTableScale, so the table only shrinks below its normal size. An unrecognised
    /// mode logs an error and uses 1.
    /// </summary>
    private Vector3 CurrentBoardScale()
    {
        switch (CurrentMode)
        {
            case PokerBase.ScreenModeType.Left:
            case PokerBase.ScreenModeType.Right:
            case PokerBase.ScreenModeType.DownCenter:
            case PokerBase.ScreenModeType.DownRight:
                return new Vector3(TableScaleNormalMode, TableScaleNormalMode, 1);
                
            case PokerBase.ScreenModeType.LeftChat:
            case PokerBase.ScreenModeType.RightChat:
            case PokerBase.ScreenModeType.DownChat:
                return new Vector3(Mathf.Min(TableScaleNormalMode, GetCurrentModeTableScale()),
                                   Mathf.Min(TableScaleNormalMode, GetCurrentModeTableScale()),
                                   1);
            default:
                Print.LogError("Unknown ScreenModeType: " + CurrentMode);
                return new Vector3(1, 1, 1);
        }
    }
    
    /// <summary>
    /// Centre of the target board rect. In the normal modes that is the panel centre: (512, 384)
    /// for a 1024×768 panel at the origin.
    /// </summary>
    private Vector2 CurrentBoardOffset()
    {
        Rect rect = CurrentBoardRect();
        return new Vector2(rect.center.x, rect.center.y);
    }
    
    /// <summary>
    /// 1 in the normal modes. In the chat modes it is MiniTableWidth / width, which is 0.5 for any
    /// non-zero width because MiniTableWidth is half the width.
    /// </summary>
    private Vector3 CurrentOverlayScale()
    {
        switch (CurrentMode)
        {
            case PokerBase.ScreenModeType.Left:
            case PokerBase.ScreenModeType.Right:
            case PokerBase.ScreenModeType.DownCenter:
            case PokerBase.ScreenModeType.DownRight:
                return new Vector3(1, 1, 1);
                
            case PokerBase.ScreenModeType.LeftChat:
            case PokerBase.ScreenModeType.RightChat:
            case PokerBase.ScreenModeType.DownChat:
                return new Vector3(Mathf.Min(1f, MiniTableWidth / RectInLCS.width), 
                                   Mathf.Min(1f, MiniTableWidth / RectInLCS.width),
                                   1);
            default:
                Print.LogError("Unknown ScreenModeType: " + CurrentMode);
                return new Vector3(1, 1, 1);
        }
    }

    /// <summary>
    /// Fits the table into its chat-mode rect. scaleX is the width ratio, 0.5. scaleY is the rect
    /// height over the height below the menu bar. Both guard against zero divisors by using 1.
    /// Example, with a menu height of 68 and H = 768: LeftChat with no keyboard gives 700/700 = 1,
    /// so the result is 0.5; a 350 keyboard gives 350/700 = 0.5.
    /// </summary>
    private float GetCurrentModeTableScale()
    {
        float scaleY = Mathf.Approximately(0, RectInLCS.height - MenuBarHD.ViewHeight) ? 1f : CurrentBoardRect().height / (RectInLCS.height - MenuBarHD.ViewHeight);
        float scaleX = Mathf.Approximately(0, RectInLCS.width) ? 1f : MiniTableWidth / RectInLCS.width;

        return Mathf.Min(scaleX, scaleY);
    }

    /// <summary>
    /// Where the table sits in each mode. The normal modes use the whole panel. LeftChat starts at
    /// x 110. RightChat ends 127 before the right edge, leaving room for the button column.
    /// DownChat hugs the right edge and is 38 shorter, leaving room for the button row above the
    /// keyboard. An unrecognised mode logs an error and returns an empty rect.
    /// </summary>
    private Rect CurrentBoardRect()
    {
        switch (CurrentMode)
        {
            case PokerBase.ScreenModeType.Left:
            case PokerBase.ScreenModeType.Right:
            case PokerBase.ScreenModeType.DownCenter:
            case PokerBase.ScreenModeType.DownRight:
                return RectInLCS;
                
            case PokerBase.ScreenModeType.LeftChat:
                return new Rect(BUTTON_WIDTH,
                                MenuBarHD.ViewHeight + BORDER_PADDING_Y,
                                MiniTableWidth,
                                KeyboardYOffset - MenuBarHD.ViewHeight);
        
            case PokerBase.ScreenModeType.RightChat:
                return new Rect(RectInLCS.xMax - (MiniTableWidth + BUTTON_WIDTH + BORDER_PADDING_X),
                                MenuBarHD.ViewHeight + BORDER_PADDING_Y,
                                MiniTableWidth,
                                KeyboardYOffset - MenuBarHD.ViewHeight);
            
            case PokerBase.ScreenModeType.DownChat:
                return new Rect(RectInLCS.xMax - MiniTableWidth,
                                MenuBarHD.ViewHeight,
                                MiniTableWidth,
                                KeyboardYOffset - MenuBarHD.ViewHeight - BUTTON_HEIGHT);
            
            default:
                Print.LogError("Unknown ScreenModeType: " + CurrentMode);
                return new Rect(0f, 0f, 0f, 0f);
        }
    }
}
