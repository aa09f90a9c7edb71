/*
 * Holds one lock flag and raises OnLockChanged only when SetLock actually changes its value.
 */
using System;

public class LockObject
{
    public event Action OnLockChanged;
	public bool Locked{ get; private set; }

    public LockObject()
    {
        Locked = false;
    }

	public void SetLock(bool _Lock)
	{
        if (_Lock == Locked) return;
		Locked = _Lock;
        if (OnLockChanged != null)
            OnLockChanged();
	}
}
