/*
 * Unity component exposing a width and height set in the inspector, read-only from code.
 */
using UnityEngine;

public class UIMeshGlyph : MonoBehaviour {
	public float Width {
		get {
			return this.m_Width;
		}
	}

	public float Height {
		get {
			return this.m_Height;
		}
	}
	[SerializeField]
	private float m_Width;
	[SerializeField]
	private float m_Height;
}
