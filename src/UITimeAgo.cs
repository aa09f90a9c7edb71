using System;
using UnityEngine;

/// <summary>
/// A label showing how long ago its date was, by day ("Today", "Yesterday", "3 days ago", ...); it
/// follows a change of its date and the turn of the day.
/// </summary>
public class UITimeAgo : UIText
{
	#region Fields
	private DateTime m_Date;
	#endregion

	#region Properties
	public DateTime Date
	{
		get { return m_Date; }
		set
		{
			m_Date = value;
			Refresh();
		}
	}
	#endregion

	#region Static methods
	public static UITimeAgo Create(UINode _Parent, string _ID, Rect _Rect, DateTime _Date, UIStyle _Style)
	{
		UITimeAgo timeAgo = UITools.CreateObject<UITimeAgo>(_Parent, _ID);
		timeAgo.m_Date = _Date;
		timeAgo.Create(_Rect, _Date.ToLastActionString(), UIStyleStateType.Normal, _Style, false);
		return timeAgo;
	}
	#endregion

	#region Private methods
	private void Refresh()
	{
		string text = m_Date.ToLastActionString();
		if (Text != text)
		{
			Text = text;
		}
	}

	private void Update()
	{
		Refresh();
	}
	#endregion
}
