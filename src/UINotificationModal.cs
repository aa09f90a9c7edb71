using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// A notification shown on its own at the top of the screen by NotificationManager: it slides
/// down, stays for its lifetime, then slides up (or is squashed at once when another one waits)
/// and is removed. OnLifeTimeEnd is raised when it goes.
/// </summary>
public class UINotificationModal : UINotification
{
	#region Constants
	public const float SLIDE_TIME = 0.25f;
	public const float TOP_MARGIN = 10f;
	#endregion

	#region Fields
	private float m_LifeTime;
	private bool m_Ended;
	#endregion

	#region Events
	public event Action<UINode> OnLifeTimeEnd;
	#endregion

	#region Properties
	public float LifeTime
	{
		get { return m_LifeTime; }
	}
	#endregion

	#region Static methods
	/// <summary>
	/// Builds the notification hidden, above the group's top edge; the modificators fill it.
	/// </summary>
	public static UINotificationModal Create(UINode _Group, UISize _MinSize, UISize _MaxSize, NotificationStyle _Style, float _LifeTime, params Action<UINotification>[] _Modificators)
	{
		var notification = CreateObject<UINotificationModal>(_Group, "notification");
		notification.Create(_MinSize, _MaxSize, _Style, _LifeTime, _Modificators);
		return notification;
	}
	#endregion

	#region Public methods
	/// <summary>
	/// Shows the notification: it slides down into place and the routine ends after its lifetime.
	/// </summary>
	public IEnumerator Notify()
	{
		gameObject.SetActive(true);
		Center();

		yield return Slide(HiddenY, TOP_MARGIN);

		float time = 0f;
		while (time < m_LifeTime && this.IsNotNULL())
		{
			yield return null;
			time += Time.deltaTime;
		}
	}

	/// <summary>
	/// Closes at once, for a notification that another one replaces.
	/// </summary>
	public void SquashDownClose()
	{
		End();
	}

	/// <summary>
	/// Slides back up above the screen, then closes.
	/// </summary>
	public IEnumerator SlideUpClose()
	{
		yield return Slide(Rect.y, HiddenY);
		End();
	}
	#endregion

	#region Private methods
	private void Create(UISize _MinSize, UISize _MaxSize, NotificationStyle _Style, float _LifeTime, Action<UINotification>[] _Modificators)
	{
		Create(new Rect(0f, 0f, _MinSize.width, _MinSize.height), _MinSize, _MaxSize, _Style);

		m_LifeTime = _LifeTime;
		Modify(_Modificators);

		Rect rect = Rect;
		rect.y = HiddenY;
		Rect = rect;
		Center();

		gameObject.SetActive(false);
	}

	private float HiddenY
	{
		get { return -Rect.height; }
	}

	private void Center()
	{
		if (Parent.IsNULL())
		{
			return;
		}

		Rect rect = Rect;
		rect.x = 0.5f * (Parent.RectInLCS.width - rect.width);
		Rect = rect;
	}

	private IEnumerator Slide(float _From, float _To)
	{
		float time = 0f;
		while (time < SLIDE_TIME && this.IsNotNULL())
		{
			SetY(Mathf.Lerp(_From, _To, time / SLIDE_TIME));
			yield return null;
			time += Time.deltaTime;
		}

		if (this.IsNotNULL())
		{
			SetY(_To);
		}
	}

	private void SetY(float _Y)
	{
		Rect rect = Rect;
		rect.y = _Y;
		Rect = rect;
	}

	private void End()
	{
		if (m_Ended)
		{
			return;
		}

		m_Ended = true;
		if (OnLifeTimeEnd != null)
		{
			OnLifeTimeEnd(this);
		}
		Remove();
	}
	#endregion
}
