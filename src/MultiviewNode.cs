using System;
using UnityEngine;

/// <summary>
/// A screen that MultiviewManager places in one of its slots (a table or a menu). The manager
/// links it into the slot's bucket, tells it when it is shown and hidden, puts it on the slot's
/// layer, and asks whether it may be left and how long it still needs attention.
/// </summary>
public abstract class MultiviewNode : UINode
{
	private MultiviewSlot m_Slot = MultiviewSlot.ALL;
	private bool m_Shown;

	/// <summary>
	/// The slot this view sits in (ALL while it sits in none).
	/// </summary>
	public MultiviewSlot Slot
	{
		get { return m_Slot; }
	}

	/// <summary>
	/// Links the view into the slot's bucket.
	/// </summary>
	public virtual void OnAttachView(MultiviewSlot _Slot, UINode _Group)
	{
		m_Slot = _Slot;

		if (_Group.IsNotNULL() && !Parent.IsEqual(_Group))
		{
			_Group.LinkChild(this);
		}
	}

	/// <summary>
	/// Unlinks the view from its bucket.
	/// </summary>
	public virtual void OnDetachView()
	{
		m_Slot = MultiviewSlot.ALL;

		if (Parent.IsNotNULL())
		{
			Parent.UnlinkChild(this);
		}
	}

	public virtual void OnShow()
	{
		if (m_Shown)
		{
			return;
		}

		m_Shown = true;
		OnEnableView();
	}

	public virtual void OnHide()
	{
		if (!m_Shown)
		{
			return;
		}

		m_Shown = false;
		OnDisableView();
	}

	/// <summary>
	/// Whether the player may be taken away from this view now.
	/// </summary>
	public virtual bool CanBeInterrupted()
	{
		return true;
	}

	/// <summary>
	/// Seconds this view still needs the player's attention; below zero when it needs none.
	/// </summary>
	public virtual float TimeToEndOfWarningPhase()
	{
		return -1f;
	}

	/// <summary>
	/// Seconds the view takes to fade when it comes on or leaves the screen; views that must switch
	/// at once return zero.
	/// </summary>
	protected virtual float FadeTime
	{
		get { return 0.3f; }
	}

	/// <summary>
	/// Moves the view and everything under it to a layer, so the slot's camera mask shows it.
	/// </summary>
	public virtual void SetLayer(int _Layer)
	{
		gameObject.SetLayer(_Layer, true);
	}

	/// <summary>
	/// Called when the view comes on screen.
	/// </summary>
	protected virtual void OnEnableView()
	{
	}

	/// <summary>
	/// Called when the view leaves the screen.
	/// </summary>
	protected virtual void OnDisableView()
	{
	}
}
