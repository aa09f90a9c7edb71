/*
 * Starts the jackpot win sound through the given sound store when initialised, keeps the returned
 * source, and stops it when the object is destroyed. It also exposes the payout and winners nodes.
 */
using UnityEngine;

public class SlotsJackpotFX : MonoBehaviour
{
    private AudioSource m_AudioSource;
    
    [SerializeField] private GameObject m_PayoutNode;
    [SerializeField] private GameObject m_WinnersNode;
    
    public GameObject PayoutNode    { get { return m_PayoutNode; }}
    public GameObject WinnersNode   { get { return m_WinnersNode; }}

    public void Initialize(SlotsSoundStore _SoundStore)
    {
        // With a null store no sound plays, and there is nothing to stop later.
        if (_SoundStore != null)
        	m_AudioSource = _SoundStore.PlaySfx2D("slots_jackpot_win");
    }
    
    void OnDestroy()
    {
        if (m_AudioSource != null)
        	m_AudioSource.Stop();
    }
}
