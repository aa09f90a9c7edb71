/*
 * Exposes an item container GameObject assigned in the inspector, read-only.
 */
using UnityEngine;

public class SlotsGenieLampsItemFX : MonoBehaviour
{
    [SerializeField] private GameObject m_ItemContainer;
    
    public GameObject ItemContainer { get { return m_ItemContainer; }}
}
