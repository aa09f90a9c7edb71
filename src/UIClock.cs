using System;
using UnityEngine;

/// <summary>
/// Time left shown two ways: while the choice function says the end is near, a digit countdown
/// (UITimer); before that, the whole days left as a text ("DAYS_LEFT" by default). The choice is made
/// again every frame, so a clock switches to the countdown when the time comes.
/// </summary>
public class UIClock : UINode
{
	#region Constants
	/// <summary>
	/// The countdown within the last three days.
	/// </summary>
	public static readonly Func<TimeSpan, bool> THREE_DAYS_TIMER = _Time => _Time.TotalDays < 3.0;

	/// <summary>
	/// The countdown within the last day, when the caller gives no choice.
	/// </summary>
	public static readonly Func<TimeSpan, bool> ONE_DAY_TIMER = _Time => _Time.TotalDays < 1.0;
	#endregion

	#region Fields
	private Func<TimeSpan> m_TimeProvider;
	private Func<TimeSpan, bool> m_ShowTimer;
	private UISize m_DigitSize;
	private UIStyle m_DaysStyle;
	private string m_DaysKey;
	private UIStyle m_DotsStyle;
	private UIStyle m_DigitsStyle;
	private UITimer m_Timer;
	private UIText m_Days;
	private int m_DaysShown = -1;
	#endregion

	#region Properties
	/// <summary>
	/// True while the digit countdown is shown.
	/// </summary>
	public bool IsTimerShown
	{
		get { return m_Timer.IsNotNULL(); }
	}

	public UIText DaysText
	{
		get { return m_Days; }
	}
	#endregion

	#region Static methods
	public static UIClock Create(UINode _Parent, string _ID, Rect _Rect, UISize _DigitSize, Func<TimeSpan> _TimeProvider, UIStyle _DaysStyle, string _DaysKey = null, UIStyle _DotsStyle = null, UIStyle _DigitsStyle = null, Func<TimeSpan, bool> _ShowTimer = null)
	{
		var clock = CreateObject<UIClock>(_Parent, _ID);
		clock.Create(_Rect, _DigitSize, _TimeProvider, _DaysStyle, _DaysKey, _DotsStyle, _DigitsStyle, _ShowTimer);
		return clock;
	}
	#endregion

	#region Private methods
	private void Create(Rect _Rect, UISize _DigitSize, Func<TimeSpan> _TimeProvider, UIStyle _DaysStyle, string _DaysKey, UIStyle _DotsStyle, UIStyle _DigitsStyle, Func<TimeSpan, bool> _ShowTimer)
	{
		base.Create(_Rect);

		m_DigitSize = _DigitSize;
		m_TimeProvider = _TimeProvider;
		m_DaysStyle = _DaysStyle ?? UIRender.GetStyle("collection_days_expired_label");
		m_DaysKey = string.IsNullOrEmpty(_DaysKey) ? "DAYS_LEFT" : _DaysKey;
		m_DotsStyle = _DotsStyle;
		m_DigitsStyle = _DigitsStyle;
		m_ShowTimer = _ShowTimer ?? ONE_DAY_TIMER;

		Refresh();
	}

	private void Update()
	{
		Refresh();
	}

	private void Refresh()
	{
		TimeSpan time = m_TimeProvider != null ? m_TimeProvider() : TimeSpan.Zero;
		if (m_ShowTimer(time))
		{
			if (m_Days.IsNotNULL())
			{
				m_Days.Remove();
				m_Days = null;
				m_DaysShown = -1;
			}

			if (m_Timer.IsNULL())
			{
				m_Timer = UITimer.Create(this, "timer", RectInLCS, m_DigitSize, m_TimeProvider, true, m_DotsStyle, m_DigitsStyle);
			}

			return;
		}

		if (m_Timer.IsNotNULL())
		{
			m_Timer.Remove();
			m_Timer = null;
		}

		int days = Math.Max(0, (int)time.TotalDays);
		if (days == m_DaysShown)
		{
			return;
		}

		m_DaysShown = days;
		string text = Language.Format(m_DaysKey, days).ToUpperInvariant();
		if (m_Days.IsNULL())
		{
			m_Days = UIText.Create(this, "days", RectInLCS, text, m_DaysStyle);
		}
		else
		{
			m_Days.Text = text;
		}
	}
	#endregion
}
