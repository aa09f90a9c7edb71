/*
 * Shows the current time in the culture's short pattern. It refreshes every 30 seconds of real
 * time, when enabled, and on the first frame after the app resumes.
 */
using System;
using UnityEngine;
public class UITimeIndicator : UINode
{
	private const float UPDATE_RATE = 30f;

	private UIText m_Indicator;

	private int m_Hours;

	private int m_Minutes;

	private float m_UpdateTime;

	private string IndicatorText
	{
		get
		{
			return DateTime.Now.ToString(CultureManager.ShortTimePattern);
		}
	}

	public static UITimeIndicator Create(UINode _Group, string _ID, Rect _Rect, UIStyle _Style)
	{
		UITimeIndicator uITimeIndicator = UITools.CreateObject<UITimeIndicator>(_Group, _ID);
		uITimeIndicator.Create(_Rect, _Style);
		return uITimeIndicator;
	}

	protected override void DoEnable()
	{
		base.DoEnable();
		if (m_Indicator.IsNotNULL())
			m_Indicator.Text = IndicatorText;
	}

	private void OnApplicationPause(bool _Pause)
	{
		if (!_Pause)
			m_UpdateTime = 0f;
	}

	private void Update()
	{
		// Real time keeps the refresh going even when game time is scaled.
		if (Time.realtimeSinceStartup > m_UpdateTime)
		{
			m_Indicator.Text = IndicatorText;
			m_UpdateTime = Time.realtimeSinceStartup + 30f;
		}
	}

	private void Create(Rect _Rect, UIStyle _Style)
	{
		Create(_Rect);
		m_Indicator = UIText.Create(this, "indicator", RectInLCS, IndicatorText, _Style);
	}
}
