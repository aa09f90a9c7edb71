/*
 * Shows a speech-balloon popup holding a row of text buttons, with a tail pointing at a given
 * point. DoAwake registers the node as a popup render group and DoDestroy unregisters it. A
 * TouchDown outside the balloon removes it, and other events pass to base so the buttons can
 * handle them. Create sizes the balloon from the captions, keeps it inside the screen, and lays
 * out the buttons left to right with dividers between them. Each button runs its action and then
 * removes the balloon.
 */
using System.Collections.Generic;
using UnityEngine;

public class UIPopupBaloon : UINode
{
    const float PADDING_HORIZONTAL = 20f;
    const float BUTTON_PADDING = 20f;
    const float BACKGROUND_HORIZONTAL_PADDING = 4f;
    const float BUTTON_HEIGHT = 50f;
    const float DIVIDER_PADDING = 10f;

    #region Members

    private Rect m_Rect;

    private List<UIButton> m_Buttons = new List<UIButton>();

    #endregion

    #region C-tor

    /// <summary>
    /// The balloon has no parent node; it is drawn through the render group that DoAwake registers.
    /// </summary>
    public static UIPopupBaloon Instantiate(Vector2 _Point, List<PopupButton> _Buttons)
    {
        UIPopupBaloon _Baloon = UITools.CreateObject<UIPopupBaloon>(null, "baloon");
        _Baloon.Create(_Point, _Buttons);
        return _Baloon;
    }
    
    #endregion
    
    #region Properties
    
    public override UIEventType SupportEvents
    {
        get { return base.SupportEvents | UIEventType.TouchDown; }
    }
    
    #endregion
    
    #region Implementation
    
    protected override void DoAwake()
    {
        base.DoAwake();
        
        UIRender.RegisterGroup(this, UICamera.viewPort, UIPriority.Popup);
    }
    
    protected override void DoDestroy()
    {
        base.DoDestroy();
        
        UIRender.UnregisterGroup(this);
    }
    
    public override void OnProcessEvent(UIEvent _Event)
    {
        Vector2 _LocalCoords = _Event.GetLocalPosition(transform);

        // m_Rect and the touch are both in this node's local space. Any press outside the balloon
        // body, including on the tail, closes the popup.
        if (_Event.Type == UIEventType.TouchDown && !m_Rect.Contains(_LocalCoords))
        {
            Remove();
        }
        else
        {
            base.OnProcessEvent(_Event);
        }
    }
    
    void Create(Vector2 _Point, List<PopupButton> _Buttons)
    {
        UIStyle _ButtonStyle = UIRender.GetStyle("message_baloon_text");
        
        // Width = 20 + the sum of (20 + caption width); two captions 60 and 80 wide give 20 + 80 +
        // 100 = 200.
        float _ButtonsWidth = PADDING_HORIZONTAL;
        foreach (var button in _Buttons)
        {
            _ButtonsWidth += BUTTON_PADDING + _ButtonStyle.CalcWidth(button.Caption);
        }
        
        UIStyle _DividerStyle = AppConfig.IS_HD ? UIRender.GetStyle("message_baloon_divider_hd") : UIRender.GetStyle("message_baloon_divider");
        UIStyle _TailStyle = AppConfig.IS_HD ? UIRender.GetStyle("message_baloon_arrow_hd") : UIRender.GetStyle("message_baloon_arrow");
        UIStyle _BackgroundStyle = AppConfig.IS_HD ? UIRender.GetStyle("message_baloon_background_hd") : UIRender.GetStyle("message_baloon_background");
        
        // Clamps the balloon to a 4-unit screen margin. With a camera width of 1024, a width of
        // 200 and a point x of 950: 950 + 100 > 1020, so x = 820. A point x below 104 pins the
        // balloon at 4; otherwise it is centred on the point.
        if (_Point.x + _ButtonsWidth / 2f > UICamera.width - BACKGROUND_HORIZONTAL_PADDING)
        {
            // y = point.y − 50 − tail height, so the balloon's bottom plus the tail below it ends
            // exactly at the point.
            m_Rect = new Rect(UICamera.width - BACKGROUND_HORIZONTAL_PADDING - _ButtonsWidth, _Point.y - BUTTON_HEIGHT - _TailStyle.SpriteSize.height, _ButtonsWidth, BUTTON_HEIGHT);
        }
        else if (_Point.x - _ButtonsWidth / 2f < BACKGROUND_HORIZONTAL_PADDING)
        {
            m_Rect = new Rect(BACKGROUND_HORIZONTAL_PADDING, _Point.y - BUTTON_HEIGHT - _TailStyle.SpriteSize.height, _ButtonsWidth, BUTTON_HEIGHT);
        }
        else
        {
            m_Rect = new Rect(_Point.x - _ButtonsWidth / 2f, _Point.y - BUTTON_HEIGHT - _TailStyle.SpriteSize.height, _ButtonsWidth, BUTTON_HEIGHT);
        }

		UIImage.Create(this, "baloon", m_Rect, _BackgroundStyle);
		// The tail stays centred on the point's x even when the balloon has been shifted by the
		// clamping.
		UIImage.Create(this, "arrow", new Rect(_Point.x - _TailStyle.SpriteSize.width / 2f, m_Rect.yMax, _TailStyle.SpriteSize.width, _TailStyle.SpriteSize.height), _TailStyle);

        // Starts as a zero-width rect at the balloon's left edge, so the first button begins 20
        // units in.
        var _ButtonRect = new Rect(m_Rect.x, m_Rect.y, 0, m_Rect.height);
        for (int _I = 0; _I < _Buttons.Count; _I++)
        {
            if (_I > 0)
			{
                // Each divider is centred 10 units past the previous button's right edge, the
                // middle of the 20-unit gap, and is centred vertically.
                UIImage.Create(this, "divider", new Rect(_ButtonRect.xMax + DIVIDER_PADDING - _DividerStyle.SpriteSize.width / 2f, m_Rect.yMin + (m_Rect.height - _DividerStyle.SpriteSize.height) / 2f, _DividerStyle.SpriteSize.width, _DividerStyle.SpriteSize.height), _DividerStyle);
			}

            // The action is copied to a local each iteration because the for-loop index is shared
            // across iterations, and the lambda would otherwise read a later value.
            var _ButtonCopy = _Buttons[_I].Action;
            
            _ButtonRect = new Rect(_ButtonRect.xMax + BUTTON_PADDING, m_Rect.y, _ButtonStyle.CalcWidth(_Buttons[_I].Caption), m_Rect.height);
            m_Buttons.Add(UIButton.Create(this, "copy", _ButtonRect, _Buttons[_I].Caption, _ButtonStyle, () => {
                // A button with no action still closes the balloon.
                if (_ButtonCopy != null)
                    _ButtonCopy();
                    
                Remove();
            }));
		}
    }
    
    #endregion
}
