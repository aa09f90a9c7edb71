/*
 * Removes chips from a player's betting stacks, either at once or by scheduling an animated take.
 * Start resolves each request's count. If the player is absent or out of the game, it utilizes the
 * top chips of each stack directly and finishes. Otherwise it groups consecutive requests into
 * passes, starting a new pass whenever the next request would push the current one past twelve
 * chips, and queues one BaccaratHumanPlayerTakeBetAction that carries them out with the callbacks
 * forwarded. Either way it pops itself within Start.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class BaccaratHumanPlayerMultiTakeBetAction : GameActions.GameAction
{
	/// <summary>
	/// Chip limit per pass; a single request larger than this still gets a pass by itself.
	/// </summary>
	private const int MAX_CHIPS_IN_HAND = 12;

	private BaccaratDealerAnimator m_DealerAnimator;

	private Baccarat m_Baccarat;

	private PlayerBase m_Player;

	private List<BaccaratHumanPlayerTakeBetAction.RemoveChipsRequest> m_Requests;

	private Action m_OnStart;

	private Action<BccCellType, List<Chip>> m_OnTakeChips;

	private Action m_OnFinish;

	private Action m_OnTakeLast;

	public BaccaratHumanPlayerMultiTakeBetAction(PlayerBase _Player, List<BaccaratHumanPlayerTakeBetAction.RemoveChipsRequest> _Stacks, BaccaratDealerAnimator _DealerAnimator, Baccarat _Baccarat, Action _OnStart = null, Action<BccCellType, List<Chip>> _OnTakeChips = null, Action _OnFinish = null, Action _OnTakeLast = null)
	{
		m_OnStart = _OnStart;
		m_OnTakeChips = _OnTakeChips;
		m_OnFinish = _OnFinish;
		m_DealerAnimator = _DealerAnimator;
		m_Baccarat = _Baccarat;
		m_Player = _Player;
		m_Requests = _Stacks;
		m_OnTakeLast = _OnTakeLast;
	}

	public override void Start()
	{
		if (m_OnStart != null)
		{
			m_OnStart();
		}
		foreach (BaccaratHumanPlayerTakeBetAction.RemoveChipsRequest request in m_Requests)
		{
			if (request != null && request.Stack != null)
			{
				List<Chip> generalList = request.Stack.GetGeneralList();
				// A RemoveNum of -1 means the whole stack, so it is replaced with the stack's
				// current size.
				if (request.RemoveNum == -1)
				{
					request.RemoveNum = generalList.Count;
				}
			}
		}
		if (m_Player == null || !m_Player.InGame())
		{
			foreach (BaccaratHumanPlayerTakeBetAction.RemoveChipsRequest request in m_Requests)
			{
				if (request == null || request.Stack == null)
				{
					continue;
				}
				List<Chip> generalList = request.Stack.GetGeneralList();
				// The count is clamped to the stack size, and the chips taken are the last ones of
				// the general list.
				int removeCount = Mathf.Clamp(request.RemoveNum, 0, generalList.Count);
				if (removeCount > 0)
				{
					List<Chip> range = generalList.GetRange(generalList.Count - removeCount, removeCount);
					foreach (Chip chip in range)
					{
						if (ExtentionChip.Valid(chip))
						{
							chip.Utilize();
						}
					}
				}
			}
			if (m_OnFinish != null)
			{
				m_OnFinish();
			}
			Pop();
			return;
		}
		int passChipCount = 0;
		List<BaccaratHumanPlayerTakeBetAction.TakeBetActionPass> passes = new List<BaccaratHumanPlayerTakeBetAction.TakeBetActionPass>();
		BaccaratHumanPlayerTakeBetAction.TakeBetActionPass pass = new BaccaratHumanPlayerTakeBetAction.TakeBetActionPass(new List<BaccaratHumanPlayerTakeBetAction.RemoveChipsRequest>(), null);
		int requestIndex = 0;
		do
		{
			// Closes the current pass when the requests run out or the next request would exceed
			// the limit; for example, counts 5, 6 and 4 give passes [5, 6] and [4].
			if (requestIndex >= m_Requests.Count || passChipCount + m_Requests[requestIndex].RemoveNum > MAX_CHIPS_IN_HAND)
			{
				passes.Add(pass);
				pass = new BaccaratHumanPlayerTakeBetAction.TakeBetActionPass(new List<BaccaratHumanPlayerTakeBetAction.RemoveChipsRequest>(), null);
				passChipCount = 0;
			}
			if (requestIndex < m_Requests.Count)
			{
				passChipCount += m_Requests[requestIndex].RemoveNum;
				pass.TakeRequests.Add(m_Requests[requestIndex]);
				requestIndex++;
			}
		}
		while (requestIndex < m_Requests.Count || pass.TakeRequests.Count > 0);
		if (passes.Count > 0)
		{
			// Callbacks are wrapped, so m_OnFinish and m_OnTakeLast are read only when the take
			// action invokes them.
			BaccaratHumanPlayerTakeBetAction baccaratHumanPlayerTakeBetAction = new BaccaratHumanPlayerTakeBetAction(m_Player, m_Baccarat.DealerAnimator.GetPlayerHands(m_Player.PlaceIndex), passes, m_Baccarat.GetPlayerTray(m_Player.PlaceIndex), m_DealerAnimator, m_Baccarat, null, m_OnTakeChips, delegate
			{
				if (m_OnFinish != null)
				{
					m_OnFinish();
				}
			}, delegate
			{
				if (m_OnTakeLast != null)
				{
					m_OnTakeLast();
				}
			});
			Pool.Add(baccaratHumanPlayerTakeBetAction);
		}
		else if (m_OnFinish != null)
		{
			m_OnFinish();
		}
		// This action only schedules; the queued take action does the animation.
		Pop();
	}

	public override void Stop()
	{
	}

	public override void Update()
	{
	}

	/// <summary>
	/// All work happens in Start, so there is nothing to undo.
	/// </summary>
	public override void Abort()
	{
		Stop();
	}
}
