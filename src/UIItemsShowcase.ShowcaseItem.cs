/*
 * Holds the container, active view and normal view of one showcase tile, and shows the active or
 * the normal view to match the Active flag; subclasses build the views in CreateView.
 */
using System;
using UnityEngine;

public abstract class ShowcaseItem
{
	private bool m_Active = false;

	protected UINode m_Container = null;
	protected UINode m_ActiveView = null;
	protected UINode m_NormalView = null;

	public bool Active
	{
		get { return m_Active; }
		// Each assignment reapplies visibility immediately.
		set { m_Active = value; UpdateViewState(); }
	}

	public UINode ActiveView
	{
		get { return m_ActiveView; }
	}

	public UINode NormalView
	{
		get { return m_NormalView; }
	}

	public UINode ContainerView
	{
		get { return m_Container; }
	}

	public void Set(UINode _Container, UINode _ActiveView, UINode _NormalView)
	{
		m_Container = _Container;
		m_ActiveView = _ActiveView;
		m_NormalView = _NormalView;

		// Reapplies the current Active state to the newly supplied views.
		UpdateViewState();
	}

	protected virtual void UpdateViewState()
	{
		// A missing view is skipped, so a tile may have only one of them.
		if (m_ActiveView.IsNotNULL())
			m_ActiveView.gameObject.SetActive(Active);

		if (m_NormalView.IsNotNULL())
			m_NormalView.gameObject.SetActive(!Active);
	}

	public abstract void CreateView(UINode _Node, string _ID, Rect _Rect, Action _OnSelect);
}
