using System;
using UnityEngine;

/// <summary>
/// A value between a minimum and a maximum picked by dragging a thumb along a track, horizontal
/// (minimum on the left) or vertical (minimum at the bottom). Dragging calls the change callback on
/// every move and OnChangeCompleted on release; setting Value from code calls neither.
/// </summary>
public class UISlider : UINode
{
	#region Fields
	/// <summary>
	/// Called with the value when a drag ends.
	/// </summary>
	public Action<double> OnChangeCompleted;

	private double m_Min;
	private double m_Max;
	private double m_Value;
	private SliderLayout m_Layout;
	private Action<double> m_OnChange;
	private UIImage m_Track;
	private UIImage m_Control;
	private bool m_Enabled = true;
	private bool m_Pressed;
	#endregion

	#region Properties
	/// <summary>
	/// The thumb.
	/// </summary>
	public UIImage Control
	{
		get { return m_Control; }
	}

	/// <summary>
	/// True while the thumb is held; a scripted walkthrough sets it to drive the thumb itself.
	/// </summary>
	public bool Pressed
	{
		get { return m_Pressed; }
		set
		{
			m_Pressed = value;
			InvalidateSupportEvents();
		}
	}

	/// <summary>
	/// The value, clamped to the range; setting it moves the thumb and calls no callback.
	/// </summary>
	public double Value
	{
		get { return m_Value; }
		set
		{
			m_Value = Clamp(value);
			PlaceControl();
		}
	}

	public override UIEventType SupportEvents
	{
		get
		{
			UIEventType result = base.SupportEvents;
			if (m_Enabled)
			{
				result |= UIEventType.TouchDown;
				if (m_Pressed)
				{
					result |= UIEventType.TouchUp | UIEventType.TouchMove;
				}
			}
			return result;
		}
	}
	#endregion

	#region Static methods
	public static UISlider Create(UINode _Parent, string _ID, Rect _Rect, double _Value, double _Min, double _Max, UIStyle _SliderStyle, UIStyle _ThumbStyle, Action<double> _OnChange, SliderLayout _Layout = SliderLayout.Horizontal)
	{
		var slider = CreateObject<UISlider>(_Parent, _ID);
		slider.Create(_Rect, _Value, _Min, _Max, _SliderStyle, _ThumbStyle, _OnChange, _Layout);
		return slider;
	}
	#endregion

	#region Public methods
	/// <summary>
	/// Sets the value and moves the thumb, dropping a drag in progress so the finger does not move it
	/// away again.
	/// </summary>
	public void SetValueForced(double _Value)
	{
		if (m_Pressed)
		{
			Pressed = false;
		}
		Value = _Value;
	}

	/// <summary>
	/// Enables or disables dragging; a disabled slider drops a drag in progress and dims its thumb.
	/// </summary>
	public void SetState(bool _Enabled)
	{
		m_Enabled = _Enabled;
		if (!_Enabled)
		{
			m_Pressed = false;
		}
		m_Control.Alpha = _Enabled ? 1f : 0.5f;
		InvalidateSupportEvents();
	}

	/// <summary>
	/// Hands the slider a drag that began elsewhere: the following moves drag the thumb until the
	/// touch is released.
	/// </summary>
	public void UseControl()
	{
		if (!m_Enabled)
		{
			return;
		}

		m_Pressed = true;
		InvalidateSupportEvents();
	}

	/// <summary>
	/// Gives the slider a new rect and puts the thumb back at the value.
	/// </summary>
	public void ResizeControl(Rect _Rect)
	{
		Rect = _Rect;
		m_Track.Rect = new Rect(0f, 0f, _Rect.width, _Rect.height);
		PlaceControl();
	}

	/// <summary>
	/// The thumb's centre for a value, in the parent's coordinates.
	/// </summary>
	public Vector2 CenterForValue(double _Value)
	{
		return Rect.position + LocalCenter(Clamp(_Value));
	}

	public override void OnProcessEvent(UIEvent _Event)
	{
		base.OnProcessEvent(_Event);

		if (!m_Enabled || _Event.Type == UIEventType.Used)
		{
			return;
		}

		switch (_Event.ClearType)
		{
			case UIEventType.TouchDown:
				m_Pressed = true;
				InvalidateSupportEvents();
				Drag(_Event);
				break;
			case UIEventType.TouchMove:
				if (m_Pressed)
				{
					Drag(_Event);
				}
				break;
			case UIEventType.TouchUp:
				if (m_Pressed)
				{
					m_Pressed = false;
					InvalidateSupportEvents();
					UseEvent(_Event);
					if (OnChangeCompleted != null)
					{
						OnChangeCompleted(m_Value);
					}
				}
				break;
		}
	}
	#endregion

	#region Private methods
	private void Create(Rect _Rect, double _Value, double _Min, double _Max, UIStyle _SliderStyle, UIStyle _ThumbStyle, Action<double> _OnChange, SliderLayout _Layout)
	{
		base.Create(_Rect);

		m_Min = Math.Min(_Min, _Max);
		m_Max = Math.Max(_Min, _Max);
		m_Layout = _Layout;
		m_OnChange = _OnChange;

		m_Track = UIImage.Create(this, "track", new Rect(0f, 0f, _Rect.width, _Rect.height), _SliderStyle);
		m_Control = UIImage.Create(this, "thumb", new Rect(0f, 0f, ThumbSize, ThumbSize), _ThumbStyle);
		// The images are only drawn: touches on them belong to the slider.
		m_Track.IgnoreEvents = true;
		m_Control.IgnoreEvents = true;

		Value = _Value;
	}

	private float ThumbSize
	{
		get { return m_Layout == SliderLayout.Horizontal ? RectInLCS.height : RectInLCS.width; }
	}

	private double Clamp(double _Value)
	{
		return Math.Max(m_Min, Math.Min(m_Max, _Value));
	}

	private float Fraction(double _Value)
	{
		return m_Max > m_Min ? (float)((_Value - m_Min) / (m_Max - m_Min)) : 0f;
	}

	private Vector2 LocalCenter(double _Value)
	{
		Rect area = RectInLCS;
		float fraction = Fraction(_Value);
		if (m_Layout == SliderLayout.Horizontal)
		{
			return new Vector2(area.x + fraction * area.width, area.center.y);
		}
		return new Vector2(area.center.x, area.y + (1f - fraction) * area.height);
	}

	private void PlaceControl()
	{
		if (m_Control.IsNULL())
		{
			return;
		}

		float size = ThumbSize;
		Vector2 center = LocalCenter(m_Value);
		m_Control.Rect = new Rect(center.x - 0.5f * size, center.y - 0.5f * size, size, size);
	}

	private void Drag(UIEvent _Event)
	{
		Vector2 position = _Event.GetLocalPosition(transform);
		Rect area = RectInLCS;

		float fraction = m_Layout == SliderLayout.Horizontal
			? (area.width > 0f ? (position.x - area.x) / area.width : 0f)
			: (area.height > 0f ? 1f - (position.y - area.y) / area.height : 0f);

		double value = Clamp(m_Min + Mathf.Clamp01(fraction) * (m_Max - m_Min));
		UseEvent(_Event);

		if (value == m_Value)
		{
			return;
		}

		Value = value;
		if (m_OnChange != null)
		{
			m_OnChange(m_Value);
		}
	}
	#endregion
}
