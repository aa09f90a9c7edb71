/*
 * Adds an assignable GameObject reference, AnimBobPoint, to the base card-mesh behaviour.
 */
using UnityEngine;
using System;

[Serializable]
public class AnimShoose : AnimCardsDeskDescription
{
    [SerializeField]
    GameObject m_AnimBobPoint;

    public GameObject AnimBobPoint
    {
        get { return m_AnimBobPoint; }
        set { m_AnimBobPoint = value; }
    }
}
