/*
 * Exposes a title GameObject assigned in the inspector and inherits the multiview scaling from
 * SlotsItemFX.
 */
using UnityEngine;

public class SlotsGenieLampsTitleFX : SlotsItemFX
{
    [SerializeField] private GameObject m_TitleNode;

    public GameObject TitleNode { get { return m_TitleNode; }}
}
