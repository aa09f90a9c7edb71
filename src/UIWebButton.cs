/*
 * A web image that turns its image nodes into buttons running a given action, with an optional
 * hover modificator, and stays a plain web image without one.
 */
using UnityEngine;
using System;

public class UIWebButton : UIWebImage
{
    private Action m_Action;
    private UIButtonHoverModificator m_HoverModificator;

    public static UIWebButton Create(UINode _Group, string _ID, Rect _Rect, UIStyle _IconStyle, UIStyle _BackgroundStyle, bool _Loader = false, Action _Action = null, UIButtonHoverModificator _HoverModificator = null)
    {
        UIWebButton _object = UITools.CreateObject<UIWebButton>(_Group, _ID);
        _object.Create(_Rect, _IconStyle, _BackgroundStyle, _Loader, _Action, _HoverModificator);
        return _object;
    }
    
	public static UIWebButton Create(UINode _Group, string _ID, Rect _Rect, UIStyle _IconStyle, bool _Background = true, bool _Loader = false, Action _Action = null, UIButtonHoverModificator _HoverModificator = null)
	{
		UIWebButton _object = UITools.CreateObject<UIWebButton>(_Group, _ID);
		// The bool overload picks the standard web background style or none, and uses no fade and
		// ScaleToFit.
		_object.Create(_Rect, _IconStyle, _Background ? UIRender.GetStyle("background_web") : UIStyle.none, _Loader, _Action, _HoverModificator);
		return _object;
	}

    private void Create(Rect _Rect, UIStyle _IconStyle, UIStyle _BackgroundStyle, bool _Loader, Action _Action, UIButtonHoverModificator _HoverModificator)
    {
        // The action and hover modificator must be stored before base.Create, because base.Create
        // calls CreateImage for the background and the real image; if they were set later, both
        // would be plain images.
        m_Action = _Action;
        m_HoverModificator = _HoverModificator;

        base.Create(_Rect, _IconStyle, _BackgroundStyle, _Loader, UIScaleMode.ScaleToFit, UIReflectType.None, UIWebImage.FadeAnimationType.NONE);
    }

    protected override IImage CreateImage(UINode _Group, string _ID, Rect _Rect, UIStyle _Style, bool _AlwaysOnScreen)
    {
        // Both the background and the real image are created here, so with an action both become
        // buttons with empty text.
        return (m_Action != null) ? UIButton.Create(_Group, _ID, _Rect, string.Empty, _Style, m_Action, m_HoverModificator) : base.CreateImage(_Group, _ID, _Rect, _Style, _AlwaysOnScreen);
    }
}
