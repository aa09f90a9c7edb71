/*
 * Reinitializes the shared UI camera with explicit size and offsets, using the default depth clear
 * flag.
 */
using UnityEngine;

public class UICameraSplash : UICamera {
    public static void Resize(int _Width, int _Height, bool _IsHd, RectOffs _Offsets) {
        UICamera.instance.Init(_IsHd, _Width, _Height, _Offsets);
    }
    
}
