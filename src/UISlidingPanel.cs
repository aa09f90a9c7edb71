using System;
using UnityEngine;

/// <summary>
/// A panel that slides out sideways: closed, only its stick-out share shows at its rect's right
/// edge; open, the whole panel shows. While it slides the update callback gets the phase (0
/// closed, 1 open) with true; once it is fully open it gets 1 with false. The state callback hears
/// true when it has opened and false when it starts to close.
/// </summary>
public class UISlidingPanel : UINode
{
	private const float SLIDE_TIME = 0.3f;

	private UINode m_Content;
	private float m_StickOut;
	private Action<bool> m_OnStateChanged;
	private Action<float, bool, UINode> m_OnUpdate;
	private float m_Phase;
	private bool m_Opening;
	private bool m_Opened;

	public static UISlidingPanel Create(UINode _Group, string _ID, Rect _Rect, float _StickOut, Action<UINode> _Build, Action<bool> _OnStateChanged, Action<float, bool, UINode> _OnUpdate)
	{
		UISlidingPanel panel = UITools.CreateObject<UISlidingPanel>(_Group, _ID);
		panel.Create(_Rect, _StickOut, _Build, _OnStateChanged, _OnUpdate);
		return panel;
	}

	private void Create(Rect _Rect, float _StickOut, Action<UINode> _Build, Action<bool> _OnStateChanged, Action<float, bool, UINode> _OnUpdate)
	{
		Create(_Rect);
		m_StickOut = Mathf.Clamp01(_StickOut);
		m_OnStateChanged = _OnStateChanged;
		m_OnUpdate = _OnUpdate;

		m_Content = UINode.Create(this, "content", RectInLCS);
		if (_Build != null)
		{
			_Build(m_Content);
		}
		Place();
	}

	public bool Opened()
	{
		return m_Opened;
	}

	public void Open()
	{
		m_Opening = true;
	}

	public void Close()
	{
		if (!m_Opening && !m_Opened && m_Phase <= 0f)
		{
			return;
		}

		m_Opening = false;
		if (m_Opened)
		{
			m_Opened = false;
			if (m_OnStateChanged != null)
			{
				m_OnStateChanged(false);
			}
		}
	}

	private void Update()
	{
		float target = m_Opening ? 1f : 0f;
		if (Mathf.Approximately(m_Phase, target))
		{
			return;
		}

		m_Phase = Mathf.MoveTowards(m_Phase, target, Time.deltaTime / SLIDE_TIME);
		Place();

		if (m_OnUpdate != null)
		{
			m_OnUpdate(m_Phase, true, m_Content);
		}

		if (m_Opening && Mathf.Approximately(m_Phase, 1f))
		{
			m_Opened = true;
			if (m_OnStateChanged != null)
			{
				m_OnStateChanged(true);
			}
			if (m_OnUpdate != null)
			{
				m_OnUpdate(1f, false, m_Content);
			}
		}
	}

	/// <summary>
	/// Closed, the content sits left by all but its stick-out share.
	/// </summary>
	private void Place()
	{
		if (m_Content.IsNotNULL())
		{
			m_Content.Offset = new Vector2(-(1f - m_StickOut) * RectInLCS.width * (1f - m_Phase), 0f);
		}
	}
}
