/*
 * Inspector-set data for one chip tray: its capacity, its chip set and its renderers.
 */
#region

using UnityEngine;

#endregion

public class TrayPositions : MonoBehaviour {
    [SerializeField]
    public int TrayCapacity;

    [SerializeField]
    public ChipsSystem.TrayChips Trays;

    [SerializeField]
    public MeshRenderer[] Renderers;
}
