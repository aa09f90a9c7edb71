/*
 * Shows a tutorial speech balloon with a tip text, Back and Next buttons, an optional pointer
 * arrow and a pulsing glow over the Next button. Instantiate creates the node and calls Create,
 * which places the balloon at a fixed spot in its parent. The spot depends on AppConfig.IS_HD. The
 * child rects are computed by properties derived from the balloon's own rect, and UpdateSizes
 * reapplies the same properties whenever the balloon is resized. The glow node always follows the
 * Next button's visibility, and Update animates its alpha every frame while it is active.
 */
using UnityEngine;

public class GUIPokerTutorialBalloon : UINode 
{
    private const float BALLOON_WIDTH = 385.0f;
    private const float BALLOON_HEIGHT = 275.0f;
    private const float NAV_BUTTON_WIDTH = 110.0f;
    private const float NAV_BUTTON_HEIGHT = 35.0f;
    private const float NAV_BUTTON_OFFSET = 16.0f;
    private const float ARROW_OFFSET = -30.0f;

    private const float BALLOON_WIDTH_HD = 385.0f;
    private const float BALLOON_HEIGHT_HD = 275.0f;
    private const float NAV_BUTTON_WIDTH_HD = 110.0f;
    private const float NAV_BUTTON_HEIGHT_HD = 35.0f;
    private const float ARROW_OFFSET_HD = 20.0f;

    private const float NEXT_BUTTON_GLOW_SPEED = 1.0f; 

    /// <summary>
    /// Both modes use the same sizes for width, height and nav buttons; only the arrow offset
    /// differs between HD and SD.
    /// </summary>
    private float ArrowOffset { get { return AppConfig.IS_HD ? ARROW_OFFSET_HD : ARROW_OFFSET; } }

    private float BalloonWidth { get { return AppConfig.IS_HD ? BALLOON_WIDTH_HD : BALLOON_WIDTH; } }
    private float BalloonHeight { get { return AppConfig.IS_HD ? BALLOON_HEIGHT_HD : BALLOON_HEIGHT; } }

    private float NavButtonWidth { get { return AppConfig.IS_HD ? NAV_BUTTON_WIDTH_HD : NAV_BUTTON_WIDTH; } }
    private float NavButtonHeight { get { return AppConfig.IS_HD ? NAV_BUTTON_HEIGHT_HD : NAV_BUTTON_HEIGHT; } }

    private UIStyle ArrowStyle { get { return UIRender.GetStyle("tutorial_balloon_arrow"); } }

    private Rect ArrowRectBottom
    {
        get
        {
            // The x position is offset right of centre by a quarter of the width left over after
            // two nav buttons with their spacing. At 385 wide: 192.5 + (385 - 300) * 0.25 =
            // 213.75. The y position of 275 - 17 = 258 puts the arrow at the bottom edge.
            Rect result = new Rect(
                    RectInLCS.width / 2 + (RectInLCS.width - (NavButtonWidth + NAV_BUTTON_OFFSET * 2.5f) * 2) * 0.25f,
                    RectInLCS.height - 17.0f,
                    ArrowStyle.SpriteSize.width, ArrowStyle.SpriteSize.height
            );

            return result;
        }
    }

    private Rect ArrowRectRight
    {
        get
        {
            // Places the arrow 12 units inside the right edge, at half height: (373, 137.5) for a
            // 385 by 275 balloon.
            float arrowOffsetRight = -12f;
            Rect result = new Rect(
                    RectInLCS.width + arrowOffsetRight,
                    0.5f * RectInLCS.height,
                    ArrowStyle.SpriteSize.width, ArrowStyle.SpriteSize.height
            );

            return result;
        }
    }


    private Rect TextRect 
    {
        get 
        {
            // The text area starts at (20, 20) in both modes, because it uses ARROW_OFFSET_HD. At
            // the default size it is 385 - 40 = 345 wide and 275 - 80 = 195 high.
            float width = BackgroundRect.width - NAV_BUTTON_OFFSET * 2.5f;
            float height = BackgroundRect.height - NAV_BUTTON_OFFSET * 5;
            float xMin = ARROW_OFFSET_HD;
            float yMin = ARROW_OFFSET_HD;
            return new Rect(xMin, yMin, width, height);
        }
    }

    private Rect BackButtonRect
    {
        get
        {
            float width = NavButtonWidth;
            float height = NavButtonHeight;

            // Back sits 12 units from the left and 19 units above the bottom: (12, 275 - 35 - 19 =
            // 221).
            float xMin = BackgroundRect.xMin + 12;
            float yMin = BackgroundRect.yMax - height - 19.0f;

            return new Rect(xMin, yMin, width, height);
        }
    }

    private Rect NextButtonRect
    {
        get
        {
            float width = NavButtonWidth;
            float height = NavButtonHeight;

            // Next mirrors Back on the right: x = 385 - 110 - 12 = 263.
            float xMin = BackgroundRect.xMax - width - 12f;
            float yMin = BackgroundRect.yMax - height - 19.0f;

            return new Rect(xMin, yMin, width, height);
        }
    }

    private Rect BackgroundRect
    {
        get
        {
            return RectInLCS;
        }
    }

    private Rect ButtonGlowRect
    {
        get
        {
            // The glow has exactly the Next button's rect.
            float width = NavButtonWidth;
            float height = NavButtonHeight;

            float xMin = NextButtonRect.x;
            float yMin = NextButtonRect.y;

            return new Rect(xMin, yMin, width, height);
        }
    }

    /// <summary>
    /// Chosen from m_RightArrow, so the flag must be set before the arrow is created or resized.
    /// </summary>
    private Rect ArrowRect { get { return m_RightArrow ? ArrowRectRight : ArrowRectBottom; } }

    private UIButton m_ButtonNext;
    private UIButton m_ButtonBack;
    private UIText m_BalloonText;
    private UIImage m_Background;
    private UIImage m_Arrow;
    private UIImage m_ButtonGlow;

    private bool m_RightArrow;
    private float m_ButtonGlowPhase;

    public UIButton NextButton { get { return m_ButtonNext; } }

    #region Factory
    public static GUIPokerTutorialBalloon Instantiate(UINode _Parent, System.Action _BackButtonHandler, System.Action _NextButtonHandler, bool _NoButtonsStyle = false, bool _RightArrow = false)
    {
        GUIPokerTutorialBalloon balloon = UITools.CreateObject<GUIPokerTutorialBalloon>(_Parent, "GUIPokerTutorialBalloon");
        balloon.Create(_Parent, _BackButtonHandler, _NextButtonHandler, _NoButtonsStyle, _RightArrow);
        return balloon;
    }

    public void Create(UINode _Parent, System.Action _BackButtonHandler, System.Action _NextButtonHandler, bool _NoButtonsStyle, bool _RightArrow)
    {
        UIStyle balloonBgnd = UIRender.GetStyle("tutorial_multiview_balloon");
        UIStyle balloonButtonGlow = UIRender.GetStyle("tutorial_dialog_button_glow");

        Rect panelRect;

        if (AppConfig.IS_HD)
        {
            // HD places the balloon 10 units right of the parent's x, with its bottom 350 units
            // above the parent's bottom. SD places it 50 units from the top, ending 5 units past
            // the parent's right edge.
            panelRect = new Rect((_Parent.RectInLCS.x + 10), _Parent.RectInLCS.height - 350 - BalloonHeight, BalloonWidth, BalloonHeight);
        }
        else
        {
            panelRect = new Rect(_Parent.RectInLCS.width - (BalloonWidth - 5f), 50.0f, BalloonWidth, BalloonHeight);
        }

        Create(panelRect);

        // create balloon background
        m_Background = UIImage.Create(this, "TutorialBalloonBackground", BackgroundRect, balloonBgnd);
        // Set after the background is created but before the arrow, which reads it through
        // ArrowRect.
        m_RightArrow = _RightArrow;

        // This flag only decides whether the arrow is created. The Back and Next buttons are
        // created in either case.
        if (false == _NoButtonsStyle)
        {
            m_Arrow = UIImage.Create(this, "TutorialBalloonArrow", ArrowRect, ArrowStyle);
        }

        m_ButtonBack = UIButton.Create(this, "ButtonBack", BackButtonRect, Language.Get("POKER_TUTORIAL_BUTTON_BACK"), UIRender.GetStyle("tutorial_balloon_nav_button"), _BackButtonHandler, UIButtonHoverModificator.GlowEffect);
        m_ButtonNext = UIButton.Create(this, "ButtonNext", NextButtonRect, Language.Get("POKER_TUTORIAL_BUTTON_NEXT"), UIRender.GetStyle("tutorial_balloon_nav_button"), _NextButtonHandler, UIButtonHoverModificator.GlowEffect);

        m_ButtonGlow = UIImage.Create(this, "ButtonGlow", ButtonGlowRect, balloonButtonGlow);
        // The glow ignores events so clicks fall through to the Next button underneath.
        m_ButtonGlow.IgnoreEvents = true;

        // Created with empty text. SetTipText fills it in later and relies on Create having run.
        m_BalloonText = UIText.Create(this, "TipText", TextRect, string.Empty, UIRender.GetStyle("tutorial_balloon_text"));
    }
    #endregion

    #region Public methods
    public void SetBackButtonVisibility(bool _Visible)
    {
        if (m_ButtonBack.IsNotNULL())
        {
            m_ButtonBack.gameObject.SetActive(_Visible);
        }
    }

    public void SetNextButtonVisibility(bool _Visible)
    {
        if (m_ButtonNext.IsNotNULL())
        {
            m_ButtonNext.gameObject.SetActive(_Visible);
        }

        if (m_ButtonGlow.IsNotNULL())
        {
            m_ButtonGlow.gameObject.SetActive(_Visible);
        }
    }

    public void SetBackButtonState(bool _Enable)
    {
        if (m_ButtonBack.IsNotNULL())
        {
            m_ButtonBack.SetState(_Enable);
        }
    }

    public void SetNextButtonState(bool _Enable)
    {
        if (m_ButtonNext.IsNotNULL())
        {
            m_ButtonNext.SetState(_Enable);
        }

        // Disabling Next also hides its glow, so the pulse only appears while Next can be pressed.
        if (m_ButtonGlow.IsNotNULL())
        {
            m_ButtonGlow.gameObject.SetActive(_Enable);
        }
    }

    public void SetTipText(string _NewText)
    {
        m_BalloonText.Text = _NewText;
    }

    public void SetNextButtonCustomText(string _Text)
    {
        if (m_ButtonNext.IsNotNULL())
        {
            m_ButtonNext.Text = _Text;
        }
    }
    #endregion

    #region Monobehavior functions
    private void Update()
    {
        if (m_ButtonGlow.IsNotNULL() &&
            m_ButtonGlow.gameObject.activeSelf)
        {
            // Phase advances at NEXT_BUTTON_GLOW_SPEED cycles per second and wraps into 0..1. It
            // only advances while the glow is active, so it pauses while hidden.
            m_ButtonGlowPhase += Time.deltaTime * NEXT_BUTTON_GLOW_SPEED;
            m_ButtonGlowPhase = Mathf.Repeat(m_ButtonGlowPhase, 1f);

            // This forms a triangle wave. Alpha rises from 0 to 1 over the first half of the cycle
            // and falls back over the second; a phase of 0.25 or 0.75 gives 0.5.
            float alpha = m_ButtonGlowPhase <= 0.5f ? m_ButtonGlowPhase : 1 - m_ButtonGlowPhase;
            m_ButtonGlow.SetAlpha(Mathf.Clamp01(alpha / (0.5f)));
        }
    }
    #endregion

    #region Overrides
    protected override void UpdateSizes(Rect _Prev, Rect _New)
    {
        // Each child's rect is recomputed from the same properties Create used. The null checks
        // let this run before the children exist.
        base.UpdateSizes(_Prev, _New);
        if (m_Background.IsNotNULL())
        {
            m_Background.Rect = BackgroundRect;
        }

        if (m_Arrow.IsNotNULL())
        {
            m_Arrow.Rect = ArrowRect;
        }

        if (m_ButtonBack.IsNotNULL())
        {
            m_ButtonBack.Rect = BackButtonRect;
        }

        if (m_ButtonNext.IsNotNULL())
        {
            m_ButtonNext.Rect = NextButtonRect;
        }

        if (m_BalloonText.IsNotNULL())
        {
            m_BalloonText.Rect = TextRect;
        }

        if (m_ButtonGlow.IsNotNULL())
        {
            m_ButtonGlow.Rect = ButtonGlowRect;
        }
    }
    #endregion
}
