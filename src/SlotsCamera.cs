/*
 * Orthographic camera for one slot that copies the UI camera's clip and HDR settings and renders
 * only that slot's layer. Each frame it moves to the screen centre of the slot node's rectangle.
 */
using UnityEngine;

public class SlotsCamera : GUICamera
{
	private Vector2 m_Position;

	protected override void LateUpdate()
	{
		base.LateUpdate();

		// Without a slot node the camera stays where it is.
		if (SlotNode.IsNULL())
		{
			return;
		}
		
		Vector2 _Position = UICamera.ScreenRectOffset.Add(SlotNode.RectInLCS).TransformRect(SlotNode.transform).center;
		// The camera moves only when the centre changes, keeping the UI camera's z and a fixed
		// rotation.
		if (_Position == m_Position)
		{
			return;
		}
		
		float Z = UICamera.Camera.transform.position.z;
		m_Position = _Position;
		transform.position = new Vector3(m_Position.x, m_Position.y, Z);
		transform.rotation = Quaternion.Euler(0, 180, 180);
	}

	public override void Init(MultiviewNode _SlotNode)
	{
		base.Init(_SlotNode);
		SetupCamera();
	}

	public void Remove(float _Delay = -1f)
	{
		// A positive delay defers destruction; zero or the default -1 destroys the object
		// immediately.
		if (_Delay > float.Epsilon)
		{
			Destroy(gameObject, _Delay);
		}
		else
		{
			DestroyImmediate(gameObject);
		}
	}

	private void SetupCamera()
	{
		Vector2 _Scale = SlotNode.IsNotNULL() ? SlotNode.transform.lossyScale : Vector3.one;
		Camera.ResetProjectionMatrix();

		Camera.tag = "ScreenCamera";
		Camera.orthographic = true;
		Camera.cameraType = CameraType.Game;
		Camera.clearFlags = CameraClearFlags.Depth;
		Camera.allowHDR = UICamera.Camera.allowHDR;
		// The size is scaled by the smaller of the node's x and y lossy scale, so a scale of (0.5,
		// 0.8) halves it.
		Camera.orthographicSize = UICamera.Camera.orthographicSize * Mathf.Min(_Scale.x, _Scale.y);
		Camera.nearClipPlane = UICamera.Camera.nearClipPlane;
		Camera.farClipPlane = UICamera.Camera.farClipPlane;

		if (SlotNode.IsNotNULL())
		{
			int _Layer = Layers.GetGameLayerBySlot(SlotNode.Slot);
			SlotNode.gameObject.SetLayer(_Layer, true);
			// The node is moved to a layer chosen by its slot, and the culling mask holds only
			// that layer.
			Camera.cullingMask = 1 << _Layer;
		}
	}
}
