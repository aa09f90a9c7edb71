/*
 * Declares the core UI enums: event direction, source and type, hover masks, order and parameters,
 * keyboard kinds, draw priorities, scale, shader and style states, suffixes and alignment.
 * UIEventType, UIHoverMask and UISuffix are bit flags meant to be combined with OR, while the rest
 * hold one choice each.
 */
using System;

public enum UIEventDirection
{
    None,
    Up,
    Down,
    Left,
    Right
}
public enum UIEventSource
{
    Mouse,
    Keyboard,
    Touch,
    Gamepad
}
[Flags]
public enum UIEventType
{
    /// <summary>
    /// Used and its alias None are 0, the empty flag set.
    /// </summary>
    Used        = 0,

    TouchDown   = 1 << 0,
    TouchUp     = 1 << 1,
    TouchMove   = 1 << 2,
    Input       = 1 << 3,
    TwoFingerTap= 1 << 4,
    TwoFingerSwipe = 1 << 5,
    Scroll      = 1 << 6,
    Check       = 1 << 7,
    InputHold   = 1 << 8,
    Axis        = 1 << 9,

    None        = Used,
    Down        = TouchDown,
    Up          = TouchUp,
    Move        = TouchMove,
    Scrolled    = Scroll,

    /// <summary>
    /// The ten low bits make 1023; clearing Check (128) leaves 895, every event type except Check.
    /// </summary>
    All         = ((1 << 10) - 1) & ~Check,
    /// <summary>
    /// The twelve low bits make 4095, so Invalid also holds Check and bits 10 and 11, which no type
    /// uses.
    /// </summary>
    Invalid     = (1 << 12) - 1
}
[Flags]
public enum UIHoverMask
{
    None  = 0,
    Color = 1 << 0,
    Alpha = 1 << 1,
    Size  = 1 << 2,
    /// <summary>
    /// All is 7, the three hover bits together.
    /// </summary>
    All   = Color | Alpha | Size,
}
public enum UIHoverOrder
{
    BELOW_LABEL,
    BETWEEN_CONTENT,
    ABOVE_LABEL,
}
public enum UIHoverParameter
{
    ZERO,
    ONE,
    PHASE,
    ONE_MINUS_PHASE,
    PHASE_DOUBLE,
    ONE_MINUS_PHASE_DOUBLE,
    HALF_PHASE,
    ONE_MINUS_HALF_PHASE,
    QUARTER_PHASE,
    ONE_MINUS_QUARTER_PHASE,
    TEN_PERCENT_PHASE,
    ONE_MINUS_TEN_PERCENT_PHASE
}
public enum UIKeyboardType
{
    Email,
    Password,
    Message,
    Text
}
public enum UIOptimizeStrategy
{
    None,
    Follow,
    Parallel,
}
public enum UIPriority
{
    /// <summary>
    /// Values rise down the list, from 0 here to int.MaxValue at Infinity.
    /// </summary>
    Normal                  =         0,
    Chat                    =       700,
    MultiviewLockButton     =       750,
    Replay                  =       800,
    MenuPanel               =       850,
    MenuBar                 =       900,
    Notifications           =       950,
    Dialog                  =      1000,
    Popup                   =      1500,
    MultiviewTutorial       =      5000,
    Processing              =     10000,
    LoadingSplash           =     15000,
    Splash                  =     20000,
    Screenshot              =     30000,
    BatteryWarning          =     40000,
    ServerConsole           =     50000,
    Infinity                =  int.MaxValue
}
public enum UIReflectType
{
    None,
    Horizontal,
    Vertical
}
public enum UIScaleFactor
{
    isHX,
    is1X,
    is2X
}
public enum UIScaleMode
{
    StretchToFill,
    ScaleToFit,
    PixelPerfect,
    RepeatedTile,
    MirroredTile,
    ScaleToFill,
    ScaleToFillCrop,
}
public enum UIShaderType
{
    
    Blend,
    Opaque,
    Font,
    Transparent,
}
public enum UIStyleStateType
{
    Normal,
    Hover,
    Active,
    Focused,
    Idle = Normal,
    Selected,
    Disabled,
    Highlighted,
    On,
    Pressed,
    Inactive,
    Over,
    Hovering,
    Disable,
    BlockRage,
}
[Flags]
public enum UISuffix : byte
{
    None    = 0,
    HD      = 1 << 0,
    Retina  = 1 << 1,
    VIP     = 1 << 2,
    Vip2    = 1 << 3,
    Scale   = 1 << 4,
    Pro     = 1 << 5,
}
public enum UITextEffect
{
    None,
    Shadow
}
public enum VerticalAlignment
{
    Up,
    Center,
    Down
}
public enum ViewModeRoulette
{
    NONE,
    PERSPECTIVE,
    SPECTATE,
    SPIN,
    ORTHOGONAL,
    START,
}
public enum WebImageScale
{
    NONE,
    HALF,
    NORMAL,
    DOUBLE,
}
public enum WebPlatform
{
    NONE,
    FACEBOOK,
    SITE
}
