/*
 * Keeps the root UI groups of one layout and renders them through its own camera into a render
 * texture. Groups are ordered by priority, then by the order they were registered or raised.
 * Registering, unregistering or raising a group resorts the list and clears the optimized flag.
 * The next Render then calls Optimize, which walks groups in sorted order with one running vertex
 * counter. ProcessEvent hands each event to the groups from the last in that order to the first.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UILayout 	{
	public const int DEFAULT_LAYOUT = 0;

	public UILayout(int _LayoutID, Camera _Camera, RenderTexture _Target) {
		m_Camera = _Camera;
		m_LayoutID = _LayoutID;
		m_Target = _Target;
	}

	/// <summary>
	/// A fresh id from the shared counter places the group after every other group of the same
	/// priority once the list is resorted.
	/// </summary>
	public void MoveGroupToTop (UINode _Node) {
		foreach (UIGroup group in m_Groups) {
			if (group == null) continue;
			if (group.Group.Equals(_Node)) {
				group.UpdateGroupID();
				break;
			}
		}
		this.ResortNodes();
	}

	public void RegisterGroup(UINode _Group, Rect _Rect, UIPriority _Priority) {
		// Only nodes with no parent that are not yet in any layout are accepted; other nodes are
		// logged and ignored.
		if (ExtensionUINode.IsNotNULL(_Group.Parent)) {
			Print.LogError("Cant register " + _Group.Name + " group with parent UINode");
			return;
		}
		if (_Group.Layout != null) {
			Print.LogError("Cant register already registered group");
			return;
		}
		_Group.Layout = this;
		MonoBehaviour behaviour = _Group;
		if (behaviour != null) {
			// Layout id 0 puts the group's objects on the UI layer; any other id uses the UILayout
			// layer.
			ExtensionGameObject.SetLayer(behaviour.gameObject, (m_LayoutID == DEFAULT_LAYOUT ? Layers.UI : Layers.UILayout), true);
		}
		m_Groups.Add(new UIGroup(_Group, _Priority));
		// Create runs after the group is listed but before the resort.
		_Group.Create(_Rect);
		this.ResortNodes();
	}

	public void UnregisterGroup (UINode _Group) {
		// Removes every entry for this node. The node's layout is cleared and the list resorted
		// only if at least one entry was removed.
		if (m_Groups.RemoveAll((UIGroup obj) => { return ExtensionUINode.IsEqual(obj.Group, _Group); }) > 0) {
			_Group.Layout = null;
			this.ResortNodes();
		}
	}

	public void ResetOptimizations () {
		m_Optimized = false;
	}

	public void Optimize () {
		// The work runs once, then is skipped until ResortNodes or ResetOptimizations clears the
		// flag.
		if (m_Optimized) {
			return;
		}
		m_Optimized = true;

		int vertexID = 0;
		foreach (UIGroup group in m_Groups) {
			group.Group.Optimize(ref vertexID);
		}
	}

	private class UIGroup {

		/// <summary>
		/// Static, so the counter is shared by all UILayout instances and ids keep growing across
		/// them.
		/// </summary>
		private static long GlobalGroupID = 0;

		public UINode Group;
		public UIPriority Priority;
		public long GroupID;

		public UIGroup (UINode _Group, UIPriority _Priority) {
			Group = _Group;
			Priority = _Priority;
			GroupID = GlobalGroupID++;
		}

		public void UpdateGroupID () {
			GroupID = GlobalGroupID++;
		}
	}

	public void ResortNodes () {
		m_Groups.Sort((UIGroup x, UIGroup y) => {
			// Lower priority sorts first, and equal priorities fall back to the lower GroupID; ids
			// 3 and 7 with the same priority order as 3, then 7.
			if (x.Priority > y.Priority) return 1;
			else if (x.Priority < y.Priority) return -1;
			else {
				if (x.GroupID > y.GroupID) return 1;
				else if (x.GroupID < y.GroupID) return -1;
				else return 0;
			}
		});
		m_Optimized = false;
	}

	public void ProcessEvent(UIEvent _Event) {
		// Iterates a snapshot, so a group may register or unregister groups during dispatch
		// without disturbing the loop.
		List<UIGroup> list = new List<UIGroup>(m_Groups);
		for (int i = list.Count - 1; i >= 0; i--) {
			list[i].Group.ProcessEvent(_Event);
		}
	}

	public void SetVisibility (bool _Visible) {
		if (m_Camera == null) return;
		if (_Visible) {
			foreach (UIGroup group in m_Groups) {
				// Showing adds farClipPlane to each group's z and hiding subtracts it. Calls
				// therefore need to alternate, since two hides in a row move the groups twice as
				// far.
				group.Group.transform.position = group.Group.transform.position + new Vector3(0f, 0f, m_Camera.farClipPlane);
			}
		}
		else {
			foreach (UIGroup group in m_Groups) {
				group.Group.transform.position = group.Group.transform.position - new Vector3(0f, 0f, m_Camera.farClipPlane);
			}
		}
	}

	public void Render() {
		if (m_Camera == null) return;
		
		this.Optimize();

		// Centres the camera on the texture. A 1024 by 768 target gives position (512, 384, 10000)
		// and orthographicSize 384, which is half the height.
		m_Camera.transform.position = new Vector3(Mathf.Round(m_Target.width * 0.5f), Mathf.Round(m_Target.height * 0.5f), 10000f);
		m_Camera.orthographicSize = Mathf.Round(m_Target.height * 0.5f);
		m_Camera.targetTexture = m_Target;
		if (!m_Target.IsCreated()) m_Target.Create();
		RenderTexture.active = m_Target;
		
		// The camera is enabled only around this manual Render call.
		m_Camera.enabled = true;
		m_Camera.Render();
		m_Camera.enabled = false;

		RenderTexture.active = null;
		m_Camera.targetTexture = null;
	}

	private Camera m_Camera;
	private int m_LayoutID;
	private RenderTexture m_Target;

	private bool m_Optimized;
	private List<UIGroup> m_Groups = new List<UIGroup>();
}
