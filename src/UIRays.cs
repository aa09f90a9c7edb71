using UnityEngine;

/// <summary>
/// Light rays behind a prize: a square image centred in the rect, big enough to cover it, that
/// turns slowly when animated.
/// </summary>
public class UIRays : UINode
{
	private const float DEGREES_PER_SECOND = 20f;

	private UINode m_Pivot;
	private bool m_Animated;

	public static UIRays Create(UINode _Group, string _ID, Rect _Rect, bool _Animated = false)
	{
		UIRays rays = UITools.CreateObject<UIRays>(_Group, _ID);
		rays.Create(_Rect, _Animated);
		return rays;
	}

	private void Create(Rect _Rect, bool _Animated)
	{
		Create(_Rect);
		m_Animated = _Animated;
		IgnoreEvents = true;

		float size = Mathf.Sqrt(_Rect.width * _Rect.width + _Rect.height * _Rect.height);
		m_Pivot = UINode.Create(this, "pivot", new Rect(RectInLCS.center.x, RectInLCS.center.y, 0f, 0f));
		UIImage.Create(m_Pivot, "rays", new Rect(-size * 0.5f, -size * 0.5f, size, size), UIRender.GetStyle("rays"));
	}

	private void Update()
	{
		if (m_Animated && m_Pivot.IsNotNULL())
		{
			m_Pivot.transform.localEulerAngles = new Vector3(0f, 0f, m_Pivot.transform.localEulerAngles.z + DEGREES_PER_SECOND * Time.deltaTime);
		}
	}
}
