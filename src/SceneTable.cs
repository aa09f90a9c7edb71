/*
 * Base for table views that live in a loaded scene and own a root of 3D objects. Init stores the
 * session and initializes the table. If materials are listed, it unpacks them, clears the list and
 * then unloads unused assets. Attaching to a view slot moves the 3D objects onto that slot's
 * layer, and destruction removes them at once.
 */
using UnityEngine;

using System;
using System.Collections;
using System.Collections.Generic;

public abstract class SceneTable : Table {
	#region Inspector Variables

	[SerializeField] Transform m_3DObjectsRoot = null;
	[SerializeField] Material[] m_AllMaterials = null;

	#endregion // Inspector Variables

	#region Properties

	/// <summary>
	/// Set only in OnAttachView, so it stays 0 until a view is attached.
	/// </summary>
	public int       ObjectsLayer { get; private set; }
	public Transform ModelsRoot   { get { return m_3DObjectsRoot; } }
	public bool      Closing      { get; private set; }
	#endregion // Properties

	#region Operations

	public virtual IEnumerator Init(GameID _GameID, Session _Info) {
		Session = _Info;
		Initialize(_GameID);
		if (m_AllMaterials != null && m_AllMaterials.Length > 0) {
			GC.Collect();
			foreach (var mat in m_AllMaterials) {
				ResourceManager.UnpackObject(mat, true);
			}
			Print.Log(String.Format("[{0}] Updating {1} materials", GetType(), m_AllMaterials.Length));
			m_AllMaterials = null;
			yield return Resources.UnloadUnusedAssets();
			GC.Collect();
			GC.WaitForPendingFinalizers();
		}
	}

	protected override void DoDestroy() {
		base.DoDestroy();
		// Becomes true once destruction begins and is never reset.
		Closing = true;
		if (m_3DObjectsRoot != null)
			DestroyImmediate(m_3DObjectsRoot.gameObject);
		m_3DObjectsRoot = null;
	}

	public override void OnAttachView(MultiviewSlot _Slot, UINode _Group) {
		base.OnAttachView(_Slot, _Group);
		ObjectsLayer = Layers.GetGameLayerBySlot(_Slot);
		ModelsRoot.gameObject.SetLayer(ObjectsLayer, true);
	}
	#endregion // Operations
}
