/*
 * Drives a disabled camera on the same object, which renders shadow casters through a replacement
 * shader. After Init, a global pre-render hook watches for the objects camera. Before that camera
 * draws, the hook sets two shader values from this object's height and the shadow camera's clip
 * range, then asks ShadowSystem to render the shadow camera. Registration with ShadowSystem
 * follows the component's lifetime.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class ShadowReceiver : MonoBehaviour {
	#region Inspector Variables

	[SerializeField] Shader m_CameraShader = null;
	[SerializeField] float  m_ShadowBias = 0.0075f;

	#endregion // Inspector Variables

	#region Variables

	Camera m_ShadowsCamera;
	Camera m_ObjectsCamera;

	#endregion // Variables

	#region Properties

	public Camera Target { get { return m_ShadowsCamera; } }

	#endregion // Properties

	#region MonoBehaviour

	void Awake() {
		ShadowSystem.RegisterReceiver(this);
	}

	void OnDestroy() {
		ShadowSystem.UnregisterReceiver(this);
		// The pre-render hook is static, so it is removed here to stop calls into a destroyed
		// component.
		Camera.onPreRender -= OnObjectCameraPreRender;
	}

	#endregion // MonoBehaviour

	#region Operations

	void OnObjectCameraPreRender(Camera _Camera) {
		if (_Camera != m_ObjectsCamera)
			return;

		if (m_ShadowsCamera == null || m_ObjectsCamera == null || !m_ObjectsCamera.enabled || ShadowSystem.IsDisabled)
			return;

		// Value A is this object's height less the bias and the near plane; value B is one over
		// the clip range, for example 0.1 for near 1 and far 11.
		Shader.SetGlobalFloat("_ShadowValueA", transform.position.y - m_ShadowBias - m_ShadowsCamera.nearClipPlane);
		Shader.SetGlobalFloat("_ShadowValueB", 1f / (m_ShadowsCamera.farClipPlane - m_ShadowsCamera.nearClipPlane));

		ShadowSystem.Activate(this);
	}

	public void Init(Camera _ObjectsCamera) {
		m_ObjectsCamera = _ObjectsCamera;

		// Each call adds another pre-render handler, so Init should run once per component.
		Camera.onPreRender += OnObjectCameraPreRender;
		m_ShadowsCamera = GetComponent<Camera>();
		m_ShadowsCamera.aspect = 1;
		m_ShadowsCamera.SetReplacementShader(m_CameraShader, "Shadow");
		m_ShadowsCamera.enabled = false;
		// The shadow camera sees only this object's own layer and stays disabled, so it draws only
		// when ShadowSystem renders it.
		m_ShadowsCamera.cullingMask = (1 << gameObject.layer);
	}

	#endregion // Operations
}
