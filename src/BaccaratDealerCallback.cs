/*
 * Runs the supplied action, if there is one, when started and pops itself straight away, so it
 * finishes within its own Start call.
 */
using Core;
using GameActions;
using System;

public class BaccaratDealerCallback : GameAction
{
    private Action m_OnStart;

    public BaccaratDealerCallback(Action _OnStart)
    {
        m_OnStart = _OnStart;
    }

    public override void Start()
    {
        if (m_OnStart != null)
        {
            m_OnStart();
        }

        Pop();
    }

    public override void Stop()
    {
    }

    public override void Update()
    {
    }

    public override void Abort()
    {
    }
}
