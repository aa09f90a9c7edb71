/*
 * Runs the dealer's yellow-card deal as one game action. If the hand has no yellow card, it asks
 * the animator to fetch one, then lets the dealer deal it. The dealer's callbacks update the shoe
 * display, and the last one pops the action.
 */
using UnityEngine;
using System;

public class BaccaratDealYellowCardAction : GameActions.GameAction
{
	private Baccarat m_Bcc;
	
	private Action m_OnStart;
	private Action m_OnFinish;
	
	private bool m_Instant;
	private bool m_Finished;
	private BaccaratDealerCardHand m_CardHand;

	public BaccaratDealYellowCardAction(Baccarat _Bcc, BaccaratDealerCardHand _CardHand,
		Action _OnStart = null, Action _OnFinish = null, bool _Instant = false)
	{
		m_Bcc = _Bcc;
		m_OnStart = _OnStart;
		m_OnFinish = _OnFinish;
		m_Instant = _Instant;
		m_CardHand = _CardHand;
	}
	
	public override void Start()
	{
		CardInfo yellowInfo = CardInfo.YellowCard();
		
		if (m_CardHand.YellowCard == null)
		{
			m_Bcc.DealerAnimator.FetchCard(yellowInfo, 0, BaccaratCardPlaceInfo.CardOwner.YELLOW);
		}
		
		m_Bcc.Dealer.DealYellowCard(m_CardHand.YellowCard, m_Instant, 
			() =>
		{
			m_Bcc.TableSetup.BaccaratGameShoose.SetYellowCard();
		
			if (m_OnStart != null)
			{
				m_OnStart();
			}
		}, 
			() =>
		{
			m_Bcc.TableSetup.BaccaratGameShoose.SetBackSpriteCard();
			m_Bcc.TableSetup.BaccaratGameShoose.ResetYellowCardNumber();
			
		}, () => { Pop(); });
	}
	
	public override void Stop()
	{
		// m_Finished makes m_OnFinish run at most once, even when Abort calls Stop after an
		// earlier Stop.
		if (!m_Finished && m_OnFinish != null)
		{
			m_OnFinish();
		}
		
		m_Finished = true;
	}
	
	public override void Update() {}
	
	public override void Abort()
	{
		Stop();
		m_Bcc.Dealer.Reset();
	}
}
