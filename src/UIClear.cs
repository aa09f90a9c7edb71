/*
 * Exposes the clear flags of the last UIClear to awake. Reads return Nothing and writes are
 * ignored until one exists.
 */
using UnityEngine;

public class UIClear : MonoBehaviour {
	private static UIClear instance;

	private Camera m_Camera;

	private void Awake()
	{
		instance = this;
		m_Camera = this.GetComponent<Camera>();
	}

	public static CameraClearFlags ClearFlags
	{
		get
		{
			return instance != null ? instance.m_Camera.clearFlags : CameraClearFlags.Nothing;
		}

		set
		{
			if(instance != null)
			{
				instance.m_Camera.clearFlags = value;
			}
		}
	}
}
