/*
 * Base for UI materials. It holds a fixed-size attribute array, a reference count, and clip, fade,
 * color and moving-effect settings. Subclasses supply the Unity Material and choose the shader.
 * Apply runs each attribute's Prepare, then its Apply, at most once per UICamera.renderCallCount
 * value. ReloadShader swaps the shader and resets the moving-effect values.
 */
using System;
using UnityEngine;

public abstract class UIMaterial {
	public int References {
		get {
			return this.m_References;
		}
		set {
			this.m_References = value;
		}
	}

	public bool UseTexClip {
		get {
			return this.m_UseTexClip;
		}
		set {
			this.m_UseTexClip = value;
		}
	}

	public abstract Material Material {
		get;
	}

	public float MovingPhase {
		get {
			return this.m_MovingPhase;
		}
		set {
			this.m_MovingPhase = value;
		}
	}

	public float MovingScale {
		get {
			return this.m_MovingScale;
		}
		set {
			this.m_MovingScale = value;
		}
	}

	public Vector3 MovingPoint {
		get {
			return this.m_MovingPoint;
		}
		set {
			this.m_MovingPoint = value;
		}
	}

	public int ClipAreaID {
		get {
			return this.m_ClipAreaID;
		}
		set {
			this.m_ClipAreaID = value;
		}
	}
	
	public UIMaterial(UIAttribute[] _Attributes) {
		// Starts from the default attributes and copies the first UIAttribute.Quantity entries of
		// a given array over them; a null array keeps the defaults.
		this.m_Attributes = UIAttribute.CreateDefault();
		if (_Attributes != null) {
			Array.Copy(_Attributes, this.m_Attributes, UIAttribute.Quantity);
		}
	}

	public UIAttribute[] Attributes {
		get {
			return this.m_Attributes;
		}
	}

	public virtual bool IsSame(UIMaterial _Material) {
		// Matches only when both runtime types are equal and EqualAttributes finds every slot
		// equal.
		return _Material.GetType().Equals(this.GetType()) && _Material.EqualAttributes(this.Attributes);
	}

	public void Apply () {
		// Remembering the last counter value makes repeated calls in the same render pass do
		// nothing.
		if (this.m_RenderCallCount == UICamera.renderCallCount) return;
		this.m_RenderCallCount = UICamera.renderCallCount;

		// Every Prepare finishes before any Apply starts, so an attribute's Apply can rely on all
		// slots having been prepared.
		foreach (UIAttribute attribute in this.Attributes) {
			if (attribute != null) attribute.Prepare(this);
		}
		foreach (UIAttribute attribute in this.Attributes) {
			if (attribute != null) attribute.Apply(this);
		}
	}

	public System.Nullable<Color> Color {
		get {
			return this.m_Color;
		}
		set {
			this.m_Color = value;
		}
	}

	public bool ForceBlendMode {
		get {
			// Blending is forced when the color attribute's result alpha is not approximately 1;
			// an alpha of 0.5 gives true. A missing color attribute gives false.
			UIAttributeColor colorAttribute = Attributes[UIAttributeColor.ID] as UIAttributeColor;
			if (colorAttribute != null) {
				if (!Mathf.Approximately(colorAttribute.GetResultColor().a, 1f)) {
					return true;
				}
			}
			return false;
		}
	}

	public System.Nullable<Color> Fading {
		get {
			return this.m_Fading;
		}
		set {
			this.m_Fading = value;
		}
	}

	public bool CanFallback {
		get {
			return m_CanFallback;
		}
		protected set {
			m_CanFallback = value;
		}
	}
	
	public bool Downgraded { get; set; }

	public bool EqualAttributes (UIAttribute[] _Attributes) {
		// Indexes _Attributes with this material's slot indices, so the array passed in must be at
		// least as long.
		for (int i = 0; i < this.Attributes.Length; i++) {
			if (this.Attributes[i] != _Attributes[i]) return false;
		}
		return true;
	}

	public void ReloadShader (bool _ForceBlendMode) {
		if (Material != null) {
			Material.shader = LoadShader(_ForceBlendMode);
		}
		m_MovingPhase = 0f;
		m_MovingScale = 1f;
		m_MovingPoint = Vector3.zero;
	}
	
	protected abstract Shader LoadShader(bool _ForceBlendMode);

	private int m_References = 1;
	private UIAttribute[] m_Attributes;
	private bool m_UseTexClip;

	private float m_MovingPhase;
	private float m_MovingScale = 1f;
	private Vector3 m_MovingPoint;

	private Nullable<Color> m_Fading;
	private Nullable<Color> m_Color;

	private int m_ClipAreaID = 0xFF;
	private int m_RenderCallCount = -1;
	private bool m_CanFallback;
}
