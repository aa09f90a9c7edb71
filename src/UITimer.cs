using System;
using UnityEngine;

/// <summary>
/// Countdown drawn as digit cells, "HH:MM:SS" (or "MM:SS" when asked to drop empty hours). The time
/// comes from a provider read every frame; the cells are built again only when the shown value
/// changes. A negative span shows as zero.
/// </summary>
public class UITimer : UINode
{
	#region Fields
	private Func<TimeSpan> m_TimeProvider;
	private UISize m_DigitSize;
	private UIStyle m_DotsStyle;
	private UIStyle m_DigitsStyle;
	private bool m_Centered;
	private bool m_HideEmptyHours;
	private string m_Shown;
	private UINode m_Cells;
	#endregion

	#region Properties
	/// <summary>
	/// The text the cells show now, e.g. "01:05:09".
	/// </summary>
	public string Shown
	{
		get { return m_Shown; }
	}
	#endregion

	#region Static methods
	public static UITimer Create(UINode _Parent, string _ID, Rect _Rect, UISize _DigitSize, Func<TimeSpan> _TimeProvider, bool _Centered = false, UIStyle _DotsStyle = null, UIStyle _DigitsStyle = null, bool _HideEmptyHours = false)
	{
		var timer = CreateObject<UITimer>(_Parent, _ID);
		timer.Create(_Rect, _DigitSize, _TimeProvider, _Centered, _DotsStyle, _DigitsStyle, _HideEmptyHours);
		return timer;
	}

	/// <summary>
	/// Total hours (as many digits as they need, at least two), minutes and seconds.
	/// </summary>
	public static string Format(TimeSpan _Time, bool _HideEmptyHours)
	{
		if (_Time < TimeSpan.Zero)
		{
			_Time = TimeSpan.Zero;
		}

		int hours = (int)_Time.TotalHours;
		if (_HideEmptyHours && hours == 0)
		{
			return string.Format("{0:00}:{1:00}", _Time.Minutes, _Time.Seconds);
		}

		return string.Format("{0:00}:{1:00}:{2:00}", hours, _Time.Minutes, _Time.Seconds);
	}
	#endregion

	#region Public methods
	/// <summary>
	/// Reads the provider and redraws the cells if the shown text changed.
	/// </summary>
	public void Refresh()
	{
		TimeSpan time = m_TimeProvider != null ? m_TimeProvider() : TimeSpan.Zero;

		// The provider may remove the timer (a countdown that reached its end).
		if (this.IsNULL() || Destroying)
		{
			return;
		}

		string text = Format(time, m_HideEmptyHours);
		if (text == m_Shown)
		{
			return;
		}

		m_Shown = text;
		Rebuild();
	}
	#endregion

	#region Private methods
	private void Create(Rect _Rect, UISize _DigitSize, Func<TimeSpan> _TimeProvider, bool _Centered, UIStyle _DotsStyle, UIStyle _DigitsStyle, bool _HideEmptyHours)
	{
		base.Create(_Rect);

		m_DigitSize = _DigitSize;
		m_TimeProvider = _TimeProvider;
		m_Centered = _Centered;
		m_DotsStyle = _DotsStyle ?? UIRender.GetStyle("timer_dots");
		m_DigitsStyle = _DigitsStyle ?? UIRender.GetStyle("timer_digits");
		m_HideEmptyHours = _HideEmptyHours;

		Refresh();
	}

	private void Update()
	{
		Refresh();
	}

	private void Rebuild()
	{
		if (m_Cells.IsNotNULL())
		{
			m_Cells.Remove();
		}

		// A colon cell is half as wide as a digit cell.
		float dotsWidth = 0.5f * m_DigitSize.width;
		float width = 0f;
		foreach (char symbol in m_Shown)
		{
			width += symbol == ':' ? dotsWidth : m_DigitSize.width;
		}

		Rect area = RectInLCS;
		float x = m_Centered ? 0.5f * (area.width - width) : 0f;
		float y = Mathf.Max(0f, 0.5f * (area.height - m_DigitSize.height));

		m_Cells = UINode.Create(this, "cells", new Rect(x, y, width, m_DigitSize.height));

		float offset = 0f;
		for (int i = 0; i < m_Shown.Length; i++)
		{
			bool dots = m_Shown[i] == ':';
			float cellWidth = dots ? dotsWidth : m_DigitSize.width;
			UIText.Create(m_Cells, (dots ? "dots_" : "digit_") + i, new Rect(offset, 0f, cellWidth, m_DigitSize.height), m_Shown[i].ToString(), dots ? m_DotsStyle : m_DigitsStyle);
			offset += cellWidth;
		}
	}
	#endregion
}
