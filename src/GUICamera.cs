/*
 * Drives a game camera that renders into one slot of a multiview UI. Init binds the slot node.
 * From then on LateUpdate rebuilds the viewport only when the slot rect, the field of view or the
 * UI camera shift differs from the cached values, and UICamera.OnUpdateRect forces a rebuild with
 * the cached rect. UpdateRect clips the slot to the screen and offsets the projection, so the
 * visible part shows the matching section of the view. A child AudioListener is registered with
 * SoundManager and is active only while this slot is current.
 */
using System;
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class GUICamera : MonoBehaviour
{
	private Camera m_Camera;
	private MultiviewNode m_SlotNode;

	private Rect m_SlotRect;
	private float m_FOV;
	private Vector2 m_UICameraShift;

	private AudioListener m_Listener;

	public virtual bool IsStartedMove { get { return false; } }

	public event Action<Enum> StartChangeView;
	public event Action<Enum> FinishChangeView;
	
	public Camera Camera
	{
		get
		{
			if (m_Camera == null)
			{
				m_Camera = GetComponent<Camera>();
			}
			return m_Camera;
		}
	}
	protected MultiviewNode SlotNode { get { return m_SlotNode; } }

	#region MonoBehaviour

	private void Awake()
	{
		m_Camera = GetComponent<Camera>();

		// This runs before Init, while the cached slot rect is still all zero. The clipped width
		// then comes out as zero, so the camera stays disabled until Init supplies a real rect.
		OnUpdateRect();

		UICamera.OnUpdateRect += OnUpdateRect;
		
		m_Listener = GetComponentInChildren<AudioListener>();
		if (m_Listener != null)
		{
			SoundManager.instance.RegisterListener(m_Listener);
		}
	}

	private void OnDestroy()
	{
		UICamera.OnUpdateRect -= OnUpdateRect;
		// Removing a handler that was never added does nothing, so this also works when Init had
		// no slot node and never subscribed.
		UICamera.ShiftChanged -= CheckRectUpdate;

		if (SoundManager.instance != null && m_Listener != null)
		{
			SoundManager.instance.UnregisterListener(m_Listener);
		}
	}

	protected virtual void LateUpdate()
	{
		if (ExtensionUINode.IsNULL(m_SlotNode)) return;

		CheckRectUpdate();
		if (m_Listener != null)
		{
			// Only the listener of the currently selected slot is active.
			SoundManager.instance.SetListenerActive(m_Listener, MultiviewManager.Instance.CurrentSlot == m_SlotNode.Slot);
		}
	}

	#endregion
	#region Methods
	
	public virtual void Init(MultiviewNode _SlotNode)
	{
		m_SlotNode = _SlotNode;

		if (ExtensionUINode.IsNotNULL(m_SlotNode))
		{
			UpdateRect(TransformRect(m_SlotNode.RectInWCS));
			UICamera.ShiftChanged += CheckRectUpdate;

			Camera.depth = m_SlotNode.Slot == MultiviewSlot.BOTTOM_LEFT ? -98f : -96f;
		}

		if (m_Camera != null)
			m_Camera.cullingMask = 1 << gameObject.layer;
	}

	public Vector3 WorldToUIPoint(Vector3 _Point)
	{
		Matrix4x4 oldproj = Camera.projectionMatrix;
		Rect oldRect = Camera.rect;

		// The projection and viewport are switched to the UI camera's full rect so the screen
		// point is in the UI camera's pixels. Both are then restored.
		Camera.ResetProjectionMatrix();
		Camera.rect = UICamera.Camera.rect;
		Vector3 tempPoint = Camera.WorldToScreenPoint(_Point);
		Camera.rect = oldRect;
		Camera.projectionMatrix = oldproj;

		Vector3 result = UICamera.Camera.ScreenToWorldPoint(tempPoint) - (Vector3)UICamera.shift;

		return result;
	}

	public CollisionManager.HitInfo[] RaycastAll(Vector2 _ScreenPos, int _LayerMask = -1)
	{
		// _ScreenPos is a UI-space position. The UI camera turns it into pixels before this camera
		// builds a ray through them.
		Vector2 reprojectMousePos = UICamera.Camera.WorldToScreenPoint(_ScreenPos);
		
		CollisionManager.HitInfo[] hits = CollisionManager.RaycastAll(
				m_Camera.ScreenPointToRay(reprojectMousePos),
				_LayerMask,
				Layers.GetFlags(gameObject.layer)
		);
		
		return hits;
	}

	public Vector3 ScreenPointToPointOnPlane(Vector2 _ScreenPos, Plane _Plane)
	{
		Vector2 reprojectMousePos = UICamera.Camera.WorldToScreenPoint(_ScreenPos);
		
		Ray ray = m_Camera.ScreenPointToRay(reprojectMousePos);
		float distance = 0f;
		return _Plane.Raycast(ray, out distance) ? ray.GetPoint(distance) : Vector3.zero;
	}
	
	protected virtual void OnStartChangeView(Enum _Obj)
	{
		if (StartChangeView != null) StartChangeView(_Obj);
	}

	protected virtual void OnFinishChangeView(Enum _Obj)
	{
		if (FinishChangeView != null) FinishChangeView(_Obj);
	}
	
	private void CheckRectUpdate()
	{
		// The caller must have a slot node. LateUpdate checks for one, and ShiftChanged is only
		// subscribed when Init had one.
		Rect rect = TransformRect(m_SlotNode.RectInWCS);

		if (m_SlotRect != rect || m_FOV != Camera.fieldOfView || m_UICameraShift != UICamera.shift)
		{
			UpdateRect(rect);
		}
	}
	
	protected T GetTable<T>() where T : MultiviewNode
	{
		return m_SlotNode as T;
	}

	private void OnUpdateRect()
	{
		Print.Log("Rebuild game camera rect");

		if (m_Camera != null)
		{
			UpdateRect(m_SlotRect);
		}
	}
	
	private void UpdateRect(Rect _Rect)
	{
		m_SlotRect = _Rect;
		m_FOV = Camera.fieldOfView;
		m_UICameraShift = UICamera.shift;
		
		// Resetting first keeps the mask from compounding on the matrix left by the previous call.
		Camera.ResetProjectionMatrix();
		Rect cameraRect = UICamera.Camera.rect;
		// Example: a ScreenRect of 1000×500 with no shift and a slot spanning x −200..300 and y
		// 0..500 gives relRect x −0.2..0.3 and y 0..1.
		Rect relRect = Rect.MinMaxRect
		(
			(_Rect.xMin - m_UICameraShift.x) / UICamera.ScreenRect.width,
			(_Rect.yMin - m_UICameraShift.y) / UICamera.ScreenRect.height,
			(_Rect.xMax - m_UICameraShift.x) / UICamera.ScreenRect.width,
			(_Rect.yMax - m_UICameraShift.y) / UICamera.ScreenRect.height
		);
		
		Camera.orthographicSize = UICamera.Camera.orthographicSize * relRect.height;
		
		float lenX = Mathf.Min(relRect.xMax, 1f) - Mathf.Max(relRect.xMin, 0f);
		float lenY = Mathf.Min(relRect.yMax, 1f) - Mathf.Max(relRect.yMin, 0f);
		
		// A slot that lies wholly off screen has no visible width or height, so the camera is
		// switched off instead of being given an empty viewport.
		if (lenX <= float.Epsilon || lenY <= float.Epsilon)
		{
			Camera.enabled = false;
			return;
		}
		else
		{
			Camera.enabled = true;
		}
		
		// In the example lenX is 0.3 and lenY is 1. That makes scaleX 1 and the x offset −1 ×
		// (0.5/0.3 − 1) ≈ −0.67, which shifts the image so the clipped viewport 0..0.3 shows the
		// on-screen part of the slot.
		float scaleX = relRect.height / lenY;
		Vector3 scale = new Vector3(scaleX, scaleX, 1f);
		
		Matrix4x4 mask = Matrix4x4.TRS
		(
			new Vector3
			(
				Mathf.Sign(relRect.x) * (relRect.width / lenX - 1f),
				Mathf.Sign(relRect.y) * (1 - scaleX)
			),

			Quaternion.identity,
			scale
		);

		relRect = Rect.MinMaxRect(Mathf.Max(relRect.xMin, 0f), Mathf.Max(relRect.yMin, 0f), Mathf.Min(relRect.xMax, 1f), Mathf.Min(relRect.yMax, 1f));
		// Flips y within 0..1, then places the result inside the UI camera's own viewport rect.
		relRect.y = 1f - relRect.yMax;
		Camera.rect = new Rect
		(
			cameraRect.x + relRect.x * cameraRect.width,
			cameraRect.y + relRect.y * cameraRect.height,
			relRect.width * cameraRect.width,
			relRect.height * cameraRect.height
		);

		Camera.projectionMatrix = mask * Camera.projectionMatrix;
	}

	protected void SetListenerTo(float _Z)
	{
		Vector3 position = m_Listener.transform.localPosition;
		position.z = _Z;
		m_Listener.transform.localPosition = position;
	}

	private Rect TransformRect(Rect _Rect)
	{
		// The UI camera's screen-rect offsets are scaled by the slot's size relative to UICamera
		// width and height, then applied to the rect. The result is shifted to be relative to
		// ScreenRect's origin.
		float xScale = _Rect.width / UICamera.width;
		float yScale = _Rect.height / UICamera.height;

		_Rect = new RectOffs
		(
			UICamera.ScreenRectOffset.left * xScale,
			UICamera.ScreenRectOffset.right * xScale,
			UICamera.ScreenRectOffset.top * yScale,
			UICamera.ScreenRectOffset.bottom * yScale
		).Add(_Rect);

		_Rect = new Rect(_Rect.x - UICamera.ScreenRect.x, _Rect.y - UICamera.ScreenRect.y, _Rect.width, _Rect.height);
		return _Rect;
	}

	#endregion
}
