/*
 * Waits until a supplied condition, given the instant flag, returns true, checking after the start
 * callback and on every Update. A null condition, or one that throws (the exception is logged),
 * also pops the action.
 */
using System;
using UnityEngine;

public class BaccaratDealerWaitForCondition : GameActions.GameAction
{
	public delegate bool ExitCondition(bool _Instant);
	private Baccarat m_Bcc;
	private ExitCondition m_ExitCondition;
	private Action m_OnStart;
	private bool m_Instant;
	
	public BaccaratDealerWaitForCondition(Baccarat _Bcc, ExitCondition _ExitCondition, Action _OnStart = null, bool _Instant = false)
	{
		m_Bcc = _Bcc;
		m_ExitCondition = _ExitCondition;
		m_OnStart = _OnStart;
		m_Instant = _Instant;
	}
	
	public override void Start()
	{
		if (m_OnStart != null)
		{
			m_OnStart();
		}
		
		CheckExitCondition();
	}
	
	public override void Stop() {  }
	
	public override void Update()
	{
		CheckExitCondition();
	}
	
	public override void Abort()
	{
		m_Bcc.Dealer.Reset();
	}
	
	private void CheckExitCondition()
	{
		try
		{
			if (m_ExitCondition == null || m_ExitCondition(m_Instant))
			{
				Pop();
			}
		}
		catch (Exception _Ex)
		{
			Print.LogError(_Ex);
			Pop ();
		}
	}
}
