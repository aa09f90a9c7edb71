/*
 * Carries a baccarat table's new road statistics, and Invoke hands the object to EventSink's
 * baccarat stat handler.
 */
using System;
using Network;

/// <summary>
/// New road statistics of a table.
/// </summary>
public class BaccaratStatUpdatedEventArgs : GameEventArgs
{
    public BaccaratStatUpdatedEventArgs(UInt64 _TableID, BaccaratStatInfo _Stat)
        : base(_TableID)
    {
        Stat = _Stat;
    }

    public BaccaratStatInfo Stat { get; private set; }

    public override void Invoke()
    {
        EventSink.InvokeBaccaratStatUpdated(this);
    }
}
