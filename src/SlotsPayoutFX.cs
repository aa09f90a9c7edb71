/*
 * Exposes a payout GameObject assigned in the inspector, read-only.
 */
using UnityEngine;

public class SlotsPayoutFX : MonoBehaviour
{
    [SerializeField] private GameObject m_PayoutNode;

    public GameObject PayoutNode { get { return m_PayoutNode; }}
}
