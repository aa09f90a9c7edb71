/*
 * Builds one DealerTray per renderer. Each tray has the shared maximum height and its index as
 * TrayNum, and its slots come from the shared local layout moved into that renderer's world space.
 */
using System.Collections.Generic;
using UnityEngine;

using Object = UnityEngine.Object;

public class DealerTrayCollection : List<DealerTray>
{
	public DealerTrayCollection(TrayPositions _Tray, int _MaxHeight)
	{
        for (int i = 0; i < _Tray.Renderers.Length; i++)
	    {
            DealerTray tray = new DealerTray(_MaxHeight, _Tray.Renderers[i])
		    {
		        TrayPos = new List<Vector3>(),
		        TrayRot = new List<Quaternion>(),
                TrayNum = i
		    };

		    Transform t = _Tray.Renderers[i].transform;

		    foreach (var p in _Tray.Trays.Chips) 
		    {
		        // TransformPoint turns each local slot position into this renderer's world space.
		        tray.TrayPos.Add(t.TransformPoint(p.Position));
		        // Slot rotations use the renderer's world rotation, as the slot positions do.
		        tray.TrayRot.Add(t.rotation * p.Rotation);
		    }

		    Add(tray);
	    }
	}
}
