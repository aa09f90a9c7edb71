/*
 * Adds perspective rendering to a UI node. At Awake it collects PerspectiveRenderer components
 * from its own object, or from its children when it has none, and loads their materials from the
 * node's attributes. It reloads those materials whenever an attribute is attached.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

public class UIPerspectiveNode : UINode 
{
    private List<PerspectiveRenderer> m_Renderers;

    protected override void DoAwake() 
    {
        base.DoAwake();

        UpdateRenderers();
        UpdateMaterials();
    }

    public override void AttachAttribute(Int32 _TypeID, UIAttribute _Attribute)
    {
        base.AttachAttribute(_TypeID, _Attribute);

        // Runs after the base push so the renderers read the updated attribute array.
        UpdateMaterials();
    }

    protected Boolean Intersect(UINode _Group)
    {
		if (_Group.IsNULL())
		{
			return false;
		}

		Rect screen = UICamera.ScreenRect;
		Rect group  = _Group.RectInWCS;
		Rect self   = RectInWCS;

		// True only when the group is on screen and this node overlaps the group in world space.
		return Utility.Intersect(group, screen) && Utility.Intersect(self, group);
    }

    protected void InitializeRenderers(UINode _Target) 
	{
		if (_Target.IsNotNULL() && m_Renderers != null) 
		{
			foreach (PerspectiveRenderer renderer in m_Renderers)
			{
				if (renderer != null) 
				{
					renderer.PerspectiveAnchor = _Target.transform;
					// Anchors each renderer to the target's transform at the center of its local
					// rect.
					renderer.PerspectiveOffset = _Target.RectInLCS.center;
				}
			}
		}
	}

	protected void SetColor(Color _Color)
	{
		if (m_Renderers != null)
		{
			foreach (PerspectiveRenderer renderer in m_Renderers)
			{
				if (renderer != null)
				{
					renderer.SetColor(_Color);
				}
			}
		}
	}

	private void UpdateRenderers()
	{
		if (m_Renderers == null)
		{
			m_Renderers = new List<PerspectiveRenderer>();
        }

        // AddRange appends to any existing entries; the children are searched only when the object
        // itself has no renderer.
        m_Renderers.AddRange( GetComponents<PerspectiveRenderer>() );
        
        if (m_Renderers.Count == 0)
        {
            m_Renderers.AddRange( GetComponentsInChildren<PerspectiveRenderer>() );
        }
	}

	private void UpdateMaterials()
    {
        if (m_Renderers == null)
        {
            return;
        }

		foreach (PerspectiveRenderer renderer in m_Renderers)
        {
            if (renderer != null) 
            {
                renderer.LoadMaterials( GetAttributes() );
            }
        }
    }
}
