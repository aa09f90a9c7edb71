/*
 * Holds one input event: type flags, pointer position and motion, character and key, direction,
 * scroll and modifier data. Helpers map the position and delta into a given transform's local
 * space. The copy constructor copies each of these fields from another event.
 */
using System;
using UnityEngine;

public class UIEvent {
	public UIEventType Type {
		get {
			return m_Type;
		}
		set {
			m_Type = value;
		}
	}

	/// <summary>
	/// Masks off the Check flag bit, so an event of type X with Check set reports plain X here.
	/// </summary>
	public UIEventType ClearType {
		get {
			return this.Type & ~UIEventType.Check;
		}
	}

	public bool IsCheck {
		get {
			return (this.Type & UIEventType.Check) != 0;
		}
	}

	public static bool IsDebug {
		get {
			return false;
		}
	}

	public UnityEngine.Vector2 GetLocalPosition (Transform _Transform) {
		// Position is treated as a world-space point: InverseTransformPoint undoes the transform's
		// position, rotation and scale, and the local z is dropped.
		Vector3 local = _Transform.InverseTransformPoint((Vector3)this.Position);
		return new UnityEngine.Vector2(local.x, local.y);
	}

	public UnityEngine.Vector2 GetLocalDelta (Transform _Transform) {
		// InverseTransformVector undoes rotation and scale but not position, which suits a
		// movement delta rather than a location.
		Vector3 local = _Transform.InverseTransformVector((Vector3)this.Delta);
		return new UnityEngine.Vector2(local.x, local.y);
	}

	public void Log () {
	}

	public void Log (UINode _Node, Rect _Rect, Vector2 _Touch) {
	}

	public UIEvent() {
	}

	/// <summary>
	/// SourceType and m_Original are not copied, so the new event keeps their defaults.
	/// </summary>
	public UIEvent(UIEvent _Event) {
		this.Type = _Event.Type;
		this.Position = _Event.Position;
		this.Delta = _Event.Delta;
		this.Char = _Event.Char;
		this.KeyCode = _Event.KeyCode;
		this.Direction = _Event.Direction;
		this.ScrollDelta = _Event.ScrollDelta;
		this.RightClick = _Event.RightClick;
		this.Modifiers = _Event.Modifiers;
	}
	private UIEventType m_Type;
	private UIEventType m_Original;
	public Vector2 Position;
	public Vector2 Delta;
	public char Char;
	public KeyCode KeyCode;
	public UIEventDirection Direction;
	public float ScrollDelta;
	public bool RightClick;
	public EventModifiers Modifiers;
	public UIEventSource SourceType;
}
