/*
 * Base for rounds built from RoundEventArgs that hold event handlers in a queue until
 * InvokeDelayedEvents runs them in arrival order, after which new handlers run at once. Timeout
 * and Countdown read whichever args UpdateEventArgs set last.
 */
using Network;
using System;
using System.Collections.Generic;
using Network;

public abstract class PVEPokerRound : Round
{
    /// <summary>
    /// Starts true so handlers that arrive early are queued; no code here sets it back to true.
    /// </summary>
    private bool m_DelayEvents = true;
    private readonly Queue<Action> m_DelayedEvents = new Queue<Action>();

    protected PVEPokerRound(RoundEventArgs _Args) : base(_Args.DealID)
    {
        this.UpdateEventArgs(_Args);
    }

    public float Timeout => this.EventArgs.Timeout;
    public float Countdown => this.EventArgs.Countdown;

    public virtual bool Completed => true;
    public virtual bool MustStart => false;

    protected RoundEventArgs EventArgs { get; private set; }

    protected void UpdateEventArgs(RoundEventArgs _Args)
    {
        this.EventArgs = _Args;
    }

    protected void ProcessEvent(Action _EventHandler)
    {
        if (this.m_DelayEvents)
            this.m_DelayedEvents.Enqueue(_EventHandler);
        else
            _EventHandler();
    }

    protected void InvokeDelayedEvents()
    {
        // Cleared before the drain loop, so a handler that calls ProcessEvent runs that nested
        // handler immediately instead of queueing it.
        this.m_DelayEvents = false;
        while (this.m_DelayedEvents.Count > 0)
        {
            Action action = this.m_DelayedEvents.Dequeue();
            action();
        }
    }
}
