/*
 * Shows the outcome of a baccarat hand as a queue of banners, one for each event that newly turns
 * on: player pair, banker pair, winner. UpdateState compares incoming flags with the last
 * StatusState and queues an AnimationInfo only for transitions. Update feeds the queue one entry
 * at a time into AnimateBanner, which waits for the previous banner to go, shows the new one with
 * cell and score highlights for one second, then fades the highlights. ResetState stops all of
 * this, empties the queue and sets the state back to UNKNOWN.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class GUIGameResultBaccarat : UINode
{
	private class StatusState
	{
		public StatusState(BccCellType _Winner, bool _BankerPair, bool _PlayerPair)
		{
			Winner = _Winner;
			BankerPair = _BankerPair;
			PlayerPair = _PlayerPair;
		}

		public BccCellType	Winner		{ get; private set; }
		public bool			BankerPair	{ get; private set; }
		public bool			PlayerPair	{ get; private set; }
	}

	private class AnimationInfo
	{
		public AnimationInfo(BccCellType _CellType, bool _UnhighlightScore)
		{
			CellType = _CellType;
			UnhighlightScore = _UnhighlightScore;
		}

		public BccCellType	CellType			{ get; private set; }
		public bool			UnhighlightScore	{ get; private set; }
	}

	private Baccarat					m_Bcc				= null;
	private GUIDecisionStatus			m_WinBanner			= null;
	private StatusState					m_State				= null;
	private bool						m_Animating			= false;
	private List<AnimationInfo>			m_AnimationPool		= new List<AnimationInfo>();

	public static GUIGameResultBaccarat Instantiate(Baccarat _Baccarat, UINode _Group)
	{
		GUIGameResultBaccarat self = UITools.CreateObject<GUIGameResultBaccarat>(_Group, "hand_info");
		self.Create(_Baccarat.RectInLCS, _Baccarat);

		return self;
	}

	public bool Animating
	{
		// Stays true while a banner plays or entries are still queued.
		get { return m_Animating || m_AnimationPool.Count > 0; }
	}

	#region Update status

	public void ResetState(bool _Instant)
	{
		// Stops a running AnimateBanner so it cannot re-apply highlights after the reset.
		StopAllCoroutines();

		m_AnimationPool.Clear();
		m_Animating = false;

		m_Bcc.GUITabloControl.UnhighlightWinCells(_Instant, 0.2f);
		HideBanner(_Instant);
		m_State = new StatusState(BccCellType.UNKNOWN, false, false);
	}

	public void UpdateState(BccCellType _Winner, bool _BankerPair, bool _PlayerPair)
	{
		// Only false-to-true changes are queued, in the order player pair, banker pair, then
		// winner; a repeated call with the same flags queues nothing.
		if (!m_State.PlayerPair && _PlayerPair)
		{
			AddBannerAnimation(new AnimationInfo(BccCellType.PLAYERPAIR, true));
		}
		
		if (!m_State.BankerPair && _BankerPair)
		{
			AddBannerAnimation(new AnimationInfo(BccCellType.BANKPAIR, true));
		}
		
		// The winner is queued once per hand, when it first leaves UNKNOWN; its score highlight is
		// not cleared afterwards.
		if (m_State.Winner == BccCellType.UNKNOWN && _Winner != BccCellType.UNKNOWN)
		{
			AddBannerAnimation(new AnimationInfo(_Winner, false));
		}

		m_State = new StatusState(_Winner, _BankerPair, _PlayerPair);
	}

	#endregion

	#region Animation

	private void Update()
	{
		// First-in first-out: starts the oldest entry only when nothing is animating.
		if (!m_Animating && m_AnimationPool.Count > 0)
		{
			AnimationInfo animation = m_AnimationPool[0];
			m_AnimationPool.RemoveAt(0);

			StopAllCoroutines();
			StartCoroutine(AnimateBanner(animation));
		}
	}

	private IEnumerator AnimateBanner(AnimationInfo _AnimationInfo)
	{
		m_Animating = true;

		HideBanner(false);

		// Waits until the previous banner no longer passes IsNotNULL after Disappear; the first
		// banner skips this wait.
		while (m_WinBanner.IsNotNULL())
		{
			yield return null;
		}

		ShowBanner(_AnimationInfo.CellType);

		yield return new WaitForSeconds(1f);

		// Clearing the flag lets Update start the next entry. Nothing here hides the banner, so it
		// stays until the next banner or a reset.
		m_Animating = false;
		m_Bcc.GUITabloControl.UnhighlightWinCells(false, 0.7f);

		if (_AnimationInfo.UnhighlightScore)
		{
			m_Bcc.HandScores.Highlight(false, false, 0.7f);
		}
	}

	#endregion

	private void Create(Rect _Rect, Baccarat _Baccarat) 
	{ 
		base.Create(_Rect);
		
		m_Bcc		= _Baccarat;
		m_State		= new StatusState(BccCellType.UNKNOWN, false, false);
	}

	private void HideBanner(bool _Instant)
	{
		if (m_WinBanner.IsNotNULL())
		{
			if (_Instant)
			{
				m_WinBanner.Remove(-1f);
			}
			else
			{
				m_WinBanner.Disappear();
			}
		}
	}

	private void AddBannerAnimation(AnimationInfo _AnimationInfo)
	{
		m_AnimationPool.Add(_AnimationInfo);
	}

	private void ShowBanner(BccCellType _CellType)
	{
		HideBanner(false);

		m_WinBanner = GUIDecisionStatus.Instantiate(this,"win_banner", RectInLCS,_CellType,m_Bcc,true);

 		m_Bcc.HilightCells(	new List<BccCellType>{_CellType});
		// The player score lights for PLAYER or TIE and the banker score for BANK or TIE; the pair
		// types light neither.
		m_Bcc.HandScores.Highlight(_CellType == BccCellType.PLAYER || _CellType == BccCellType.TIE, _CellType == BccCellType.BANK || _CellType == BccCellType.TIE, 0.2f);
 	}
}
