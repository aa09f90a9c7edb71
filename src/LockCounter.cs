/// <summary>
/// Counts nested lock requests. Locked holds while true calls outnumber false calls; going below
/// zero is only logged, never clamped.
/// </summary>
public class LockCounter
{
    int m_LocksCount = 0;

    public bool Locked
    {
        get
        {
            return m_LocksCount > 0;
        }
    }

    public void SetLock(bool _Lock)
    {
        m_LocksCount += _Lock ? 1 : -1;
        if (m_LocksCount < 0)
        {
            Print.LogError("[LockCounter] Incorrect locks count = " + m_LocksCount);
        }
    }

    public void Reset()
    {
        m_LocksCount = 0;
    }
}
