/*
 * Waits, checking at Start and on every Update, until the dealer animator reports no pending cell
 * or player actions, then pops itself; Stop runs the finish callback.
 */
using UnityEngine;
using System;

public class BaccaratDealerWaitCellAndPlayerActionsDone : GameActions.GameAction
{
	private Action m_OnFinish;
	private BaccaratDealerAnimator m_DealerAnimator;
	
	public BaccaratDealerWaitCellAndPlayerActionsDone(BaccaratDealerAnimator _DealerAnimator, Action _OnFinish)
	{
		m_OnFinish = _OnFinish;
		m_DealerAnimator = _DealerAnimator;
	}
	
	public override void Start()
	{
		CheckActionsDone();
	}
	
	public override void Update()
	{
		CheckActionsDone();
	}
	
	public override void Stop()
	{
		if (m_OnFinish != null)
		{
			m_OnFinish();
		}
	}
	
	public override void Abort() {}
	
	private void CheckActionsDone()
	{
		if (!m_DealerAnimator.HasCellOrPlayerActions())
		{
			Pop();
		}
	}
}
