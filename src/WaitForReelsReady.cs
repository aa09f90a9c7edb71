/*
 * Coroutine yield instruction that suspends until the given reels report IsReady.
 */
using UnityEngine;

public class WaitForReelsReady : CustomYieldInstruction
{
    private readonly UISlotsReels m_Reels;

    public WaitForReelsReady(UISlotsReels _Reels)
    {
        m_Reels = _Reels;
    }

    public override bool keepWaiting
    {
        // Waiting also ends when IsNotNULL fails on the reels, so a missing reels object never
        // blocks.
        get { return m_Reels.IsNotNULL() && !m_Reels.IsReady; }
    }
}
