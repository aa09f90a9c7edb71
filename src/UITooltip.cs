/*
 * Shows a timed tooltip made of a title and caller-built content on a two-part background, split
 * either across the width (BOTTOM) or the height (RIGHT). Create builds the background, content
 * and hit-area children, lets the content delegate fill a 250-wide area, and resizes the node from
 * the returned rect through Content2Rect. It then splits the background and shifts everything for
 * off-screen overflow. DoAwake starts a LIFE_TIME countdown that Update turns into alpha and
 * removal; Disappear and a tap shorten it.
 */
using UnityEngine;

/// <summary>
/// Tooltip class.
/// </summary>
public class UITooltip : UINode {

    public enum TooltipType {
        RIGHT,
        BOTTOM
    }

    /// <summary>
    /// Builds content inside the given area and returns the rect it used, which sets the tooltip
    /// size.
    /// </summary>
    public delegate Rect CreateContentMethod(UINode _Group, Rect _Rect);

    private const float LIFE_TIME = 10f;
    private const float ARROW_SCALE = 1.5f;

    private TooltipType m_Type;
    /// <summary>
    /// Expiry time; set in DoAwake and afterwards only moved earlier.
    /// </summary>
    private float m_MsgTime = 0;

    public static UITooltip Create(UINode _Group, string _ID, Vector2 _PointCoordinates, string _Title, TooltipType _Type, UITooltip.CreateContentMethod _Content) {
        UITooltip node = UITools.CreateObject<UITooltip>(_Group, _ID);
        node.Create(_PointCoordinates, _Title, _Type, _Content);
        return node;
    }

    public static CreateContentMethod Text(string _ContentText)
    {
        return delegate(UINode _TooltipNode, Rect _TooltipRect)
        {
            UIStyle style = MessageStyle;
            // Measures with the tooltip width as a limit and caps the width to it, so the returned
            // rect starts at the origin and is at most that wide.
            Vector2 size = style.CalcSize(_ContentText, _TooltipRect.width, true);
            Rect rt = new Rect(0f, 0f, Mathf.Min(size.x, _TooltipRect.width), size.y);

            UIText.Create(_TooltipNode, "text", rt, _ContentText, style);

            return rt;
        };
    }

    public static CreateContentMethod TextAndImage(string _ContentText, UIStyle _ContentImage)
    {
        return delegate (UINode _TooltipNode, Rect _TooltipRect)
        {
            UIStyle style = MessageStyle;
            Vector2 size = style.CalcSize(_ContentText, _TooltipRect.width, true);

            // Width is the wider of the text and the image, capped to the area; height stacks the
            // text, a 5 gap and the image, which spans the full width below the text.
            size.x = Mathf.Min(Mathf.Max(size.x, _ContentImage.SpriteSize.width), _TooltipRect.width);
            size.y += _ContentImage.SpriteSize.height + 5;

            Rect textRect = new Rect(0, 0, size.x, size.y - 5 - _ContentImage.SpriteSize.height);
            UIText.Create(_TooltipNode, "text", textRect, _ContentText, style);

            Rect imageRect = new Rect(0, size.y - _ContentImage.SpriteSize.height, size.x, _ContentImage.SpriteSize.height);
            UIImage.Create(_TooltipNode, "image", imageRect, _ContentImage);

            Rect bgRect = new Rect(0, 0, size.x, size.y);
            return bgRect;
        };
    }

    private static UIStyle MessageStyle
    {
        get { return AppConfig.IS_HD ? UIRender.GetStyle("tooltip_message_hd") : UIRender.GetStyle("tooltip_message"); }
    }

    private float ShowTimeLeft {
        get {
            // Remaining seconds clamped to 0..1: it stays 1 until the last second, then ramps down
            // as Update's alpha. Example: 0.4 s left gives alpha 0.4.
            return Mathf.Clamp01(m_MsgTime - Time.time);
        }
    }

    private Vector2 OutOfScreenOffset {
        get {
            // left
            float outOfScreenOffsetX = transform.localPosition.x;
            // Distance past the left edge (negative local x) or past the top (local y plus height
            // above UICamera.height), else zero. Example: local x −12 gives 12.
            outOfScreenOffsetX = outOfScreenOffsetX < 0 ? Mathf.Abs(outOfScreenOffsetX) : 0;
            // top
            float outOfScreenOffsetY = UICamera.height - (transform.localPosition.y + RectInLCS.height);
            outOfScreenOffsetY = outOfScreenOffsetY < 0 ? Mathf.Abs(outOfScreenOffsetY) : 0;

            return new Vector2(outOfScreenOffsetX, outOfScreenOffsetY);
        }
    }

    private void Update() {
        float timeLeft = ShowTimeLeft;
        if (timeLeft == 0) {
            // At zero the node is removed; the alpha is still written this frame.
            Remove();
        }
        Color = new Color(1, 1, 1, timeLeft);
    }


    public void Disappear() {
        float disappearTime = 1.0f;
        // Only shortens the countdown: with under a second left, the fade already running is kept.
        if (ShowTimeLeft >= disappearTime) {
            m_MsgTime = Time.time + disappearTime;
        }
    }

    protected override void DoAwake() {
        base.DoAwake();
        m_MsgTime = Time.time + LIFE_TIME;
    }

    public void Create(Vector2 _Coord, string _Title, TooltipType _Type, CreateContentMethod _Content) {

        m_Type = _Type;

        // Sizes the node to the viewport first so the children and the content area have a rect
        // before the real size is known.
        base.Create(UICamera.viewPort);

        UINode n_Background = UINode.Create(this, "background", RectInLCS);
        UINode n_Content = UINode.Create(this, "content", RectInLCS);
        // A tap sets expiry to at most one second ahead, because ShowTimeLeft is at most 1.
        // Example: 8 s left becomes 1 s.
        UINode n_HitArea = UIButton.Create(this, "button", RectInLCS, string.Empty, UIStyle.none, () => m_MsgTime = Mathf.Min(m_MsgTime, Time.time + ShowTimeLeft));

        // Content is built at width 250 and the current height; its returned rect, padded and
        // placed by Content2Rect, becomes the node's rect.
        Create(Content2Rect(_Content(n_Content, new Rect(0, 0, 250, RectInLCS.height)), _Coord, _Type));

        UIStyle firstStyle = FirstPartStyle;
        UIStyle secondStyle = SecondPartStyle;

        n_Background.Rect = RectInLCS;
        n_Content.Rect = Padding.Remove(RectInLCS);
        // Content and background are shifted by +x and −y of the off-screen offset.
        n_Content.Rect = new Rect(n_Content.Rect.x + OutOfScreenOffset.x, n_Content.Rect.y - OutOfScreenOffset.y, n_Content.Rect.width, n_Content.Rect.height);

        n_HitArea.Rect = RectInLCS;

        Rect rtBackground = new Rect(RectInLCS.x + OutOfScreenOffset.x, RectInLCS.y - OutOfScreenOffset.y, RectInLCS.width, RectInLCS.height);

        if (_Type == TooltipType.BOTTOM)
        {
            // The right part gets half the width times the scale factor, plus the x shift, minus
            // 7. Example: a 40-wide second sprite gives a factor of 50/30 ≈ 1.67, so a 200-wide
            // tooltip with no shift gets right ≈ 159.7 and left ≈ 40.3.
            Vector2 partsScale = CalculatePartsRelativeSize(30, 10f, secondStyle.SpriteSize.width);

            float right = rtBackground.width * 0.5f * partsScale.x + OutOfScreenOffset.x - 7;
            float left = rtBackground.width - right;
            
            Rect rtPart1 = new Rect(rtBackground.x, rtBackground.y, left, rtBackground.height);
            Rect rtPart2 = new Rect(rtBackground.x + left, rtBackground.y, right, rtBackground.height);

            UIImage.Create(n_Background, "tooltip_left", rtPart1, firstStyle);
            UIImage.Create(n_Background, "tooltip_right", rtPart2, secondStyle);
        }
        else if (_Type == TooltipType.RIGHT)
        {
            // Splits the height the same way, using 41 and 9 against the second sprite's height,
            // plus 6 for the top part.
            Vector2 partsScale = CalculatePartsRelativeSize(41, 9, secondStyle.SpriteSize.height);

            float top = rtBackground.height * 0.5f * partsScale.x + 6;
            float bottom = rtBackground.height - top;

            Rect rtPart1 = new Rect(rtBackground.x, rtBackground.y, rtBackground.width, top);
            Rect rtPart2 = new Rect(rtBackground.x, rtBackground.y + top, rtBackground.width, bottom);
            
            UIImage.Create(n_Background, "tooltip_top", rtPart1, firstStyle);
            UIImage.Create(n_Background, "tooltip_bottom", rtPart2, secondStyle);
        }

        Rect textRect = rtBackground;
        if (_Type == TooltipType.RIGHT)
        {
            textRect.x -= 15;
        }

        UIText.Create(n_Background, "title", textRect, _Title, AppConfig.IS_HD ? UIRender.GetStyle("tooltip_title_hd") : UIRender.GetStyle("tooltip_title"));
    }

    /// <summary>
    /// Factor = (|first − (after + second)| + first) / first, returned with its inverse; it is 1
    /// when both sides are equal and grows with their difference.
    /// </summary>
    private Vector2 CalculatePartsRelativeSize(float _FirstPartBeforeArrowOffset, float _FirstPartAfterArrowOffset, float _SecondPartSize)
    {
        float one = _FirstPartBeforeArrowOffset;
        float two = _FirstPartAfterArrowOffset + _SecondPartSize;
        float scaleRatio = Mathf.Abs(one - two) + one;
        float scaleOne = scaleRatio / one;
        return new Vector2(scaleOne, 1 / scaleOne);
    }

    private Rect Content2Rect(Rect _Content, Vector2 _Coord, TooltipType _Type) {
        // Pads the content and centers it on the point. BOTTOM then shifts it 21 in x and puts its
        // yMax on the point; RIGHT puts its xMax on the point and shifts it 18 in y. Example: a
        // padded 100×60 rect at (200,300) for BOTTOM spans x 171–271 and y 240–300.
        Rect rt = Padding.Add(_Content);

        rt.center = _Coord;

        if (_Type == TooltipType.BOTTOM)
        {
            rt.center = new Vector2(rt.center.x + ArrowSize.x, rt.center.y - rt.height * 0.5f);
        }
        else if (_Type == TooltipType.RIGHT)
        {
            rt.center = new Vector2(rt.center.x - rt.width * 0.5f, rt.center.y + ArrowSize.y);
        }

        return rt;
    }

    private Vector2 GetPivot(Rect _Rect, TooltipType _Type){
        if (_Type == TooltipType.BOTTOM) {
            return new Vector2(_Rect.xMin + ArrowOffset.x, _Rect.yMax + ArrowOffset.y);
        } else if (_Type == TooltipType.RIGHT) {
            return new Vector2(_Rect.xMax + ArrowOffset.x, _Rect.yMin + ArrowOffset.y);
        } else {
            return Vector2.zero;
        }
    }

    private Vector2 ArrowOffset {
        get {
            if (m_Type == TooltipType.BOTTOM) {
                return new Vector2(30, 0);
            } else if (m_Type == TooltipType.RIGHT) {
                return new Vector2(0, 41);
            } else {
                return Vector2.zero;
            }
        }
    }

    private Vector2 ArrowSize
    {
        get
        {
            return new Vector2(21, 18);
        }
    }

    private UIStyle FirstPartStyle
    {
        get
        {
            return UIRender.GetStyle(string.Format(BaseStyleName, "1"));
        }
    }

    private UIStyle SecondPartStyle
    {
        get
        {
            return UIRender.GetStyle(string.Format(BaseStyleName, "2"));
        }
    }

    private string BaseStyleName
    {
        get
        {
            if (m_Type == TooltipType.BOTTOM)
            {
                return "tooltip_bottom_{0}";
            }
            else if (m_Type == TooltipType.RIGHT)
            {
                return "tooltip_right_{0}";
            }
            else
            {
                return string.Empty;
            }
        }
    }

    private RectOffset Padding
    {
        get
        {
            // Takes the larger padding of the two parts on each side, so the content fits within
            // either part's padding.
            RectOffset padding1 = FirstPartStyle.Padding;
            RectOffset padding2 = SecondPartStyle.Padding;

            RectOffset padding = new RectOffset(
                Mathf.Max(padding1.left, padding2.left),
                Mathf.Max(padding1.right, padding2.right),
                Mathf.Max(padding1.top, padding2.top),
                Mathf.Max(padding1.bottom, padding2.bottom));

            return padding;
        }
    }

}
