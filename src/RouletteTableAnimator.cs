using System;
using UnityEngine;

/// <summary>
/// Moves the roulette camera between its views (perspective, spectate, spin, orthogonal): a
/// switch blends the camera from the current view point to the new one over the view's time,
/// and the table's widgets follow the blend through SampleAnimation and AnimationPhase.
/// </summary>
public class RouletteTableAnimator : MonoBehaviour
{
	[Serializable]
	public class ViewPoint
	{
		public ViewModeRoulette Mode;
		public Transform Point;
		public float Duration = 1f;
	}

	#region Inspector Variables

	[SerializeField] ViewPoint[] m_ViewPoints = null;

	#endregion

	#region Variables

	private Roulette m_Roulette;
	private ViewModeRoulette m_Mode = ViewModeRoulette.NONE;
	private ViewModeRoulette? m_From;
	private ViewModeRoulette? m_To;
	private float m_Duration;
	private float m_Time;

	#endregion

	#region Properties

	/// <summary>
	/// The view the camera is in, or is moving to.
	/// </summary>
	public ViewModeRoulette Mode { get { return m_To ?? m_Mode; } }

	/// <summary>
	/// Both ends of the running move; with no move both name the current view.
	/// </summary>
	public ViewModeRoulette? ViewModeFrom { get { return m_From ?? m_Mode; } }
	public ViewModeRoulette? ViewModeTo { get { return m_To ?? m_Mode; } }

	public bool IsStartedMove { get { return m_To != null; } }

	/// <summary>
	/// 0 at the start of a move, 1 at its end and while the camera stands.
	/// </summary>
	public float AnimationPhase { get { return m_To == null || m_Duration <= 0f ? 1f : Mathf.Clamp01(m_Time / m_Duration); } }

	#endregion

	#region Events

	public event Action<Enum> StartChangeView;
	public event Action<Enum> FinishChangeView;
	public event Action SampleAnimation;

	#endregion

	#region Operations

	public void Init(Roulette _Roulette)
	{
		m_Roulette = _Roulette;
		m_Mode = ViewModeRoulette.NONE;
		m_From = null;
		m_To = null;
	}

	/// <summary>
	/// A switch to the view the camera is in (or moving to) is ignored; a switch during a move
	/// starts from where the camera is.
	/// </summary>
	public void SwitchToView(ViewModeRoulette _Mode)
	{
		if (_Mode == Mode)
			return;

		ViewPoint target = GetViewPoint(_Mode);
		m_From = m_To ?? m_Mode;
		m_To = _Mode;
		m_Time = 0f;
		m_Duration = target != null ? target.Duration : 0f;
		if (StartChangeView != null)
			StartChangeView(m_From.Value);
		Sample();
	}

	#endregion

	#region Implementation

	private void Update()
	{
		if (m_To == null)
			return;
		m_Time += Time.deltaTime;
		Sample();
	}

	private void Sample()
	{
		float phase = AnimationPhase;
		Transform camera = CameraTransform;
		ViewPoint from = GetViewPoint(m_From ?? m_Mode);
		ViewPoint to = GetViewPoint(m_To ?? m_Mode);
		if (camera != null && to != null && to.Point != null)
		{
			Transform start = from != null && from.Point != null ? from.Point : to.Point;
			camera.position = Vector3.Lerp(start.position, to.Point.position, phase);
			camera.rotation = Quaternion.Slerp(start.rotation, to.Point.rotation, phase);
		}
		if (SampleAnimation != null)
			SampleAnimation();

		if (m_To != null && phase >= 1f)
		{
			m_Mode = m_To.Value;
			m_From = null;
			m_To = null;
			if (FinishChangeView != null)
				FinishChangeView(m_Mode);
		}
	}

	private Transform CameraTransform
	{
		get
		{
			if (m_Roulette == null || m_Roulette.GUICamera == null || m_Roulette.GUICamera.Camera == null)
				return null;
			return m_Roulette.GUICamera.Camera.transform;
		}
	}

	private ViewPoint GetViewPoint(ViewModeRoulette _Mode)
	{
		if (m_ViewPoints == null)
			return null;
		foreach (ViewPoint point in m_ViewPoints)
			if (point.Mode == _Mode)
				return point;
		return null;
	}

	#endregion
}
