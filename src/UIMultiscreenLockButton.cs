/*
 * Builds a toggle sprite centred horizontally in this node and passes each of its state changes to
 * OnLockedChanged subscribers. ScreenLocked and Visible read and write that toggle's state, so
 * Create must run before either is used.
 */
using System;
using UnityEngine;

public class UIMultiScreenLockButton : UINode
{
	private UIToggle m_LockToggle;

	public bool Visible
	{
		// Unlike ScreenLocked, this has no null check, so it only works after Create has built the
		// toggle.
		get => m_LockToggle.gameObject.activeSelf;
		set => m_LockToggle.gameObject.SetActive(value: value);
	}

	public bool ScreenLocked
	{
		get
		{
			// Before Create this reads as unlocked, and writes are dropped.
			return m_LockToggle.IsNotNULL() && m_LockToggle.Toggled;
		}
		set
		{
			if (m_LockToggle.IsNotNULL())
			{
				m_LockToggle.Toggled = value;
			}
		}
	}

	public UIButton Toggle => m_LockToggle;

	public event Action<bool> OnLockedChanged;

	public static UIMultiScreenLockButton Create(UINode _Group, string _ID, Rect _Rect)
	{
		UIMultiScreenLockButton uIMultiScreenLockButton = UITools.CreateObject<UIMultiScreenLockButton>(_Group, _ID);
		uIMultiScreenLockButton.Create(_Rect);
		return uIMultiScreenLockButton;
	}

	public override void Create(Rect _Rect)
	{
		base.Create(_Rect);
		UIStyle style = UIRender.GetStyle("multiview_lock");
		// The toggle is centred horizontally on the node's centre, and its y sits a quarter sprite
		// height past the centre; e.g. a 40x40 sprite in a node centred at (100,100) gets
		// Rect(80,110,40,40).
		m_LockToggle = UIToggle.Create(this, "multiview_lock", new Rect(RectInLCS.center.x - style.SpriteSize.width * 0.5f, RectInLCS.center.y + 0.25f * style.SpriteSize.height, style.SpriteSize.width, style.SpriteSize.height), false, string.Empty, style, delegate(bool _State)
		{
			if (this.OnLockedChanged != null)
			{
				this.OnLockedChanged(_State);
			}
		}, UIButtonHoverModificator.AppearingEffect);
	}
}
