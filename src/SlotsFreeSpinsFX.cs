/*
 * Exposes a free-spins GameObject assigned in the inspector, read-only.
 */
using UnityEngine;

public class SlotsFreeSpinsFX : MonoBehaviour
{
    [SerializeField] private GameObject m_FreeSpinsNode;

    public GameObject FreeSpinsNode { get { return m_FreeSpinsNode; }}
}
