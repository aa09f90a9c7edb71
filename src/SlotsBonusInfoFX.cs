/*
 * Holds a left anchor transform and a right anchor transform set in the inspector, each paired
 * with a float offset, and exposes them read-only. It inherits the multiview depth scaling from
 * SlotsItemFX.
 */
using UnityEngine;

public class SlotsBonusInfoFX : SlotsItemFX
{
    [SerializeField] private Transform m_LeftRoot;
    [SerializeField] private float     m_LeftRootOffset;

    [SerializeField] private Transform m_RightRoot;
    [SerializeField] private float     m_RightRootOffset;

    public Transform LeftRoot       { get { return m_LeftRoot;       }}
    public float     LeftRootOffset { get { return m_LeftRootOffset; }}
    
    public Transform RightRoot       { get { return m_RightRoot;       }}
    public float     RightRootOffset { get { return m_RightRootOffset; }}
}
