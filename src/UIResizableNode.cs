using System;
using UnityEngine;

/// <summary>
/// A node whose content is built by a callback for its current size, and built again whenever
/// its size or the screen changes.
/// </summary>
public class UIResizableNode : UINode
{
	private Action<UINode> m_Build;

	public static UIResizableNode Create(UINode _Group, string _ID, Rect _Rect, Action<UINode> _Build)
	{
		UIResizableNode node = UITools.CreateObject<UIResizableNode>(_Group, _ID);
		node.Create(_Rect, _Build);
		return node;
	}

	private void Create(Rect _Rect, Action<UINode> _Build)
	{
		Create(_Rect);
		m_Build = _Build;
		UIRender.OnUpdateScreen += UpdateScreen;
		UpdateScreen();
	}

	/// <summary>
	/// Drops the content and builds it again.
	/// </summary>
	public void UpdateScreen()
	{
		if (this.IsNULL() || m_Build == null)
		{
			return;
		}

		RemoveAllNodes();
		m_Build(this);
	}

	protected override void UpdateSizes(Rect _Prev, Rect _New)
	{
		base.UpdateSizes(_Prev, _New);

		if (_Prev.size != _New.size)
		{
			UpdateScreen();
		}
	}

	protected override void DoDestroy()
	{
		UIRender.OnUpdateScreen -= UpdateScreen;
		base.DoDestroy();
	}
}
