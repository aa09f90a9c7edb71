/*
 * Implements a value selector that cycles through a list of type keys, using arrow buttons or a
 * horizontal swipe over the label. m_Texts runs parallel to m_Types, and the shown text may be
 * passed through an optional delegate. After every change, DoAction reports the selected type and
 * refreshes the label. TouchUp events are requested only between a TouchDown on the label and its
 * release.
 */
using System;
using System.Linq;

using UnityEngine;

public class UISwipe : UINode
{
	private Action<string> m_Action;
	private Func<string, string> m_LabelDelegate;
	private string[] m_Texts;
	private string[] m_Types;

	private bool m_Pressed = false;
	private UIText m_Label;
	private int		m_Index;
	private Vector2	m_TouchPos = Vector2.zero;
	
	/// <summary>
	/// For example, a label 300 wide needs a drag of at least 90.
	/// </summary>
	private const float MIN_MOVEMENT_TO_SWIPE = 0.3f; //% of Label width
	
	public static UISwipe Create(UINode _Parent, Rect _Rect, string _Type, string[] _Types, string[] _Texts, Func<string, string> _LabelDelegate, Action<string> _Action)
	{
		UISwipe node = UITools.CreateObject<UISwipe>(_Parent, "Swipe");
		node.Create(_Rect, _Type, _Types, _Texts, _LabelDelegate, _Action);
		return node;
	}
	
	private int Index
	{
		get
		{
			return m_Index;
		}
		set
		{
			// Values wrap around: going below 0 jumps to the last entry, and going past the end
			// returns to 0.
			if(value < 0)
			{
				m_Index = m_Types.Length - 1;
			}
			else if(value >= m_Types.Length)
			{
				m_Index = 0;
			}
			else
			{
				m_Index = value;
			}
		}
	}
	
	public bool Pressed
	{
		get { return m_Pressed; }
		private set
		{
			if(m_Pressed == value)
			{
				return;
			}
			m_Pressed = value;
			// This makes the event system re-read SupportEvents, so TouchUp delivery starts or
			// stops with the press.
			InvalidateSupportEvents();
		}
	}
	
	public void Create(Rect _Rect, string _Type, string[] _Types, string[] _Texts, Func<string, string> _LabelDelegate, Action<string> _Action)
	{
		base.Create(_Rect);
		m_Action = _Action;
		m_LabelDelegate = _LabelDelegate;
		m_Texts = _Texts;
		m_Types = _Types;

		m_Index = Array.IndexOf(_Types, _Type);
		
		// If _Type is not in _Types, no children are built, m_Label stays null, and OnProcessEvent
		// then ignores touches.
		if(m_Index < 0 || m_Index >= _Types.Length)
			return;
		
		UIImage.Create(this, "shadow", new Rect(0f, 0f, Rect.width, Rect.height), UIRender.GetStyle("settings_selector_shadow"));
		UIImage.Create(this, "background", Rect.MinMaxRect(91f, 11f, Rect.width - 91f, Rect.height - 11f), UIRender.GetStyle("settings_selector_background"));
		UIImage.Create(this, "gradient", Rect.MinMaxRect(91f + 2f, 11f + 2f, Rect.width - 91f - 2f, Rect.height - 11f - 2f), UIRender.GetStyle("settings_selector_gradient"));
		
		m_Label = UIText.Create(this, "label", new Rect(92f, 12f, Rect.width - 184f, 40f), 
			m_LabelDelegate == null ? m_Texts[m_Index] : m_LabelDelegate(m_Texts[m_Index]), UIRender.GetStyle("settings_selector_label"));
		
		Rect		buttonMinRect	= new Rect(15f, 12f, 5f, 12f);
		// Both arrow buttons are 69 wide and 40 high; the next button starts at width minus 84.
		Rect		prevButtonRect	= new Rect(buttonMinRect.x, buttonMinRect.y, 89f - buttonMinRect.x - buttonMinRect.width, 64f - buttonMinRect.y - buttonMinRect.height);
		Rect		nextButtonRect	= new Rect(Rect.width - 89f + buttonMinRect.width, buttonMinRect.y, 89f - buttonMinRect.x - buttonMinRect.width, 64f - buttonMinRect.y - buttonMinRect.height);
		UIStyle		prevStyle		= UIRender.GetStyle("settings_selector_button");
		// The next button uses a copy of the style, mirrored horizontally, so the shared prev
		// style is not changed.
		UIStyle		nextStyle		= new UIStyle(prevStyle);
		
		nextStyle.StateNormal.ReflectType	= UIReflectType.Horizontal;
		nextStyle.StateHover.ReflectType	= UIReflectType.Horizontal;
		
		UIButton.Create(this, "button_prev",	prevButtonRect,	string.Empty, prevStyle, () => {Index--; DoAction();}, UIButtonHoverModificator.DarkeningEffect);
		UIButton.Create(this, "button_next",	nextButtonRect,	string.Empty, nextStyle, () => {Index++; DoAction();}, UIButtonHoverModificator.DarkeningEffect);
	}
	
	protected override void DoDisable()
	{
		base.DoDisable();
		// This drops any press in progress, so a later TouchUp cannot trigger a swipe.
		Pressed = false;
	}
	
	public override UIEventType SupportEvents
	{
		get
		{
			UIEventType result = base.SupportEvents | UIEventType.TouchDown;
			if(Pressed)
			{
				result |= UIEventType.TouchUp;
			}
			return result;
		}
	}
	
	public override void OnProcessEvent(UIEvent _Event)
	{
		if(m_Label.IsNotNULL())
		{
			switch(_Event.Type)
			{
			case UIEventType.TouchDown:
				Vector2 localPos = _Event.GetLocalPosition(m_Label.transform);
				// A swipe starts only on a touch inside the label.
				if(m_Label.RectInLCS.Contains(localPos))
				{
					Pressed = true;
					m_TouchPos = localPos;
				}
				break;
			case UIEventType.TouchUp:
				if(Pressed)
				{
					Pressed = false;
					if(m_Label.IsNotNULL())
					{
						Vector2 vector = m_TouchPos - _Event.GetLocalPosition(m_Label.transform);
						// The threshold uses the total distance, including vertical movement; only
						// the x sign picks the direction.
						if(vector.magnitude >= m_Label.Rect.width * MIN_MOVEMENT_TO_SWIPE)
						{
							// The vector is start minus end, so a negative x means the finger
							// moved right, which selects the previous entry.
							if(vector.x < 0f)
							{
								Index--;
							}
							else
							{
								Index++;
							}
							DoAction();
						}
					}
				}
				break;
			}
		}
		
		base.OnProcessEvent(_Event);
	}
	
	private void DoAction()
	{
		if(m_Action != null)
		{
			// The action receives the type key, not the display text.
			m_Action(m_Types[m_Index]);
		}
		m_Label.Text = m_LabelDelegate == null ? m_Texts[m_Index] : m_LabelDelegate(m_Texts[m_Index]);
	}
}
