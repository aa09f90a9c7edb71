/*
 * Holds inspector-assigned sets of audio clips for ball sounds: strikes, loops on wood, plastic
 * and out, and launch. Each set is an array, so callers can pick among variants.
 */
using UnityEngine;

public class BallSoundStore : MonoBehaviour
{
    [SerializeField]
    public AudioClip[] m_BallStrike1;
    [SerializeField]
    public AudioClip[] m_BallStrike2;
    [SerializeField]
    public AudioClip[] m_BallStrike3;
    [SerializeField]
    public AudioClip[] m_BallStrikeOut;
    [SerializeField]
    public AudioClip[] m_BallStrikeDot;
    [SerializeField]
    public AudioClip[] m_BallLoopWood;
    [SerializeField]
    public AudioClip[] m_BallLoopPlastic;
    [SerializeField]
    public AudioClip[] m_BallLoopOut;
    [SerializeField]
    public AudioClip[] m_BallLaunch;

    /// <summary>
    /// Every clip reference is dropped on destroy, so anything still holding this component sees
    /// null arrays.
    /// </summary>
    private void OnDestroy()
    {
        m_BallStrike1 = null;
        m_BallStrike2 = null;
        m_BallStrike3 = null;
        m_BallStrikeOut = null;
        m_BallStrikeDot = null;
        m_BallLoopWood = null;
        m_BallLoopPlastic = null;
        m_BallLoopOut = null;
        m_BallLaunch = null;
    }
}
