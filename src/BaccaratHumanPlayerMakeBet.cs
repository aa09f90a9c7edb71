/*
 * Animates a human player's hand carrying chips from the player's tray to one or more baccarat
 * betting cells and placing them there. Start lifts every requested chip out of the tray into one
 * row under a temporary root transform, and builds a hand action whose path visits each request's
 * cell. LateUpdate starts that action once enough time has passed since the dealer animator's last
 * bet animation. As the hand moves, OnHandMoved drags the root and row along, and each ChipsStaged
 * event hands the current request's chips to its cell and advances to the next request. Stop and
 * Abort detach the handlers and destroy the root.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class BaccaratHumanPlayerMakeBet : GameActions.GameAction
{
	public class BetRequest
	{
		public BaccaratCell Cell;
		public long Amount;
		public List<ChipType> ChipTypes;

		public BetRequest(BaccaratCell _Cell, long _Amount, List<ChipType> _ChipTypes)
		{
			Cell = _Cell;
			Amount = _Amount;
			ChipTypes = _ChipTypes;
		}
	}

	/// <summary>
	/// Minimum gap after the dealer animator's last bet animation start before this hand may begin;
	/// Start replaces it with a random value between 0.4 and 0.6 seconds.
	/// </summary>
	private float m_BetDelay = 0.5f;

	private const float SPEED_UP = 1.25f;

	private const float FADE_IN_TIME = 0.528f;

	private const float FADE_OUT_TIME = 0.4f;

	private Baccarat m_Baccarat;

	private IChipInfoData m_ChipInfo;

	private ChipStoreBaccarat m_Store;

	private List<Chip> m_AnimationChips;

	private Transform m_ChipsRoot;

	/// <summary>
	/// Parent a chip had right after the store created it, overwritten for each chip in
	/// CreateChipsInTray; every chip gets it back when it leaves the hand row.
	/// </summary>
	private Transform m_PrevParent;

	private IChipTray m_ChipTray;

	private IChipFrom m_ChipSource;

	private PlayerBaccarat m_Player;

	private Quaternion m_StartRot;

	private Quaternion m_TargetRot;

	private Vector3 m_TopOffset;

	private Vector3 m_StartLocalChipsOffset;

	private Vector3 m_TargetLocalChipsOffset;

	private Action m_OnStart;

	private Action m_OnStageChips;

	private Action m_OnFinish;

	private bool m_AnimationBegan;

	private List<BetRequest> m_BetRequests;

	private BetRequest m_CurrRequest;

	private PlayerHands m_PlayerHands;

	private HandMakeBetAction m_HandAction;

	private bool m_Stopped;

	public BaccaratHumanPlayerMakeBet(PlayerBaccarat _Player, PlayerHands _PlayerHands, Baccarat _Baccarat, IChipInfoData _ChipInfo, ChipStoreBaccarat _ChipStore, List<BetRequest> _BetRequests, IChipTray _ChipTray, IChipFrom _ChipSource, Action _OnStart = null, Action _OnStageChips = null, Action _OnFinish = null)
	{
		m_OnStageChips = _OnStageChips;
		m_PlayerHands = _PlayerHands;
		m_Player = _Player;
		m_Baccarat = _Baccarat;
		m_OnStart = _OnStart;
		m_OnFinish = _OnFinish;
		m_Store = _ChipStore;
		m_ChipInfo = _ChipInfo;
		m_ChipTray = _ChipTray;
		m_ChipSource = _ChipSource;
		m_BetRequests = _BetRequests;
		m_AnimationChips = new List<Chip>();
	}

	public override void Start()
	{
		m_BetDelay = UnityEngine.Random.Range(0.4f, 0.6f);
		m_ChipsRoot = CreateChipsInTray();
		m_StartRot = m_ChipsRoot.rotation;
		// Right-handed players tilt the row +270 degrees about the right axis and left-handed
		// players -270; OnHandMoved lerps from the tray rotation to this one.
		m_TargetRot = Quaternion.AngleAxis(0f, Vector3.up) * Quaternion.AngleAxis(m_PlayerHands.LeftHanded ? (-270) : ((!m_PlayerHands.LeftHanded) ? 270 : 0), Vector3.right);
		// CreateChipsInTray fills the list in reverse for left hands, so the first request's lead
		// chip is at index 0 for right hands and at the end for left hands; its offset anchors the
		// row, or zero if there are no chips.
		int index = (!m_PlayerHands.LeftHanded) ? 0 : (m_AnimationChips.Count - 1);
		m_StartLocalChipsOffset = ((m_AnimationChips.Count <= 0) ? Vector3.zero : m_AnimationChips[index].transform.localPosition);
		m_TargetLocalChipsOffset = m_StartLocalChipsOffset;
		// Peak height of the hand's arc is 20 chip widths, scaled by the lift in MoveHandFunction.
		m_TopOffset = m_Baccarat.ChipWidth() * 20f * Vector3.up;
		m_HandAction = m_PlayerHands.GetMakeBetAction(m_ChipsRoot.position, m_BetRequests.Select(GetTargetHandPosition), MoveHandFunction);
		m_HandAction.SetChipsCountInHandFunction(() => m_AnimationChips.Count);
		m_HandAction.SetChipsCountOnTableFunction(() => (m_CurrRequest != null) ? m_CurrRequest.ChipTypes.Count : 0);
		m_HandAction.FadeInTime = FADE_IN_TIME;
		m_HandAction.FadeOutTime = FADE_OUT_TIME;
		m_HandAction.HandMoved += OnHandMoved;
		m_HandAction.ChipsStaged += OnChipsStaged;
		m_HandAction.Ended += OnHandActionEnded;
		// Needs at least one request. It runs after CreateChipsInTray and GetMakeBetAction have
		// used the full list, and afterwards the list holds only requests still waiting to be
		// staged.
		m_CurrRequest = m_BetRequests[0];
		m_BetRequests.RemoveAt(0);
		if (m_OnStart != null)
		{
			m_OnStart();
		}
	}

	public override void Update()
	{
	}

	public override void LateUpdate()
	{
		if (m_AnimationBegan || m_HandAction == null)
		{
			return;
		}
		BaccaratDealerAnimator dealerAnimator = m_Baccarat.DealerAnimator;
		// The start time is shared through the dealer animator, so each hand waits m_BetDelay
		// after the previous bet animation began, whichever player started it; m_AnimationBegan
		// makes this run once.
		if (Time.time - dealerAnimator.LastBetAnimationStartTime < m_BetDelay)
		{
			return;
		}
		m_HandAction.Start();
		dealerAnimator.LastBetAnimationStartTime = Time.time;
		m_AnimationBegan = true;
	}

	public override void Stop()
	{
		// Set first so that OnHandActionEnded does not Pop if Ended fires while the hand action
		// stops.
		m_Stopped = true;
		if (m_HandAction != null)
		{
			m_HandAction.Stop();
			m_HandAction.HandMoved -= OnHandMoved;
			m_HandAction.ChipsStaged -= OnChipsStaged;
			m_HandAction.Ended -= OnHandActionEnded;
		}
		if (m_ChipsRoot != null)
		{
			// Destroying the root also destroys any chips still parented under it.
			UnityEngine.Object.DestroyImmediate(m_ChipsRoot.gameObject);
		}
		if (m_OnFinish != null)
		{
			m_OnFinish();
		}
	}

	public override void Abort()
	{
		if (m_HandAction != null)
		{
			// Handlers are removed before Stop so no callback runs during an abort; unlike Stop,
			// m_OnFinish is not invoked.
			m_HandAction.HandMoved -= OnHandMoved;
			m_HandAction.ChipsStaged -= OnChipsStaged;
			m_HandAction.Ended -= OnHandActionEnded;
			m_HandAction.Stop();
		}
		foreach (Chip animationChip in m_AnimationChips)
		{
			if (ExtentionChip.Valid(animationChip))
			{
				animationChip.Utilize();
			}
		}
		if (m_ChipsRoot != null)
		{
			UnityEngine.Object.DestroyImmediate(m_ChipsRoot.gameObject);
		}
	}

	private Transform CreateChipsInTray()
	{
		Transform chipsRoot = new GameObject().transform;
		int chipCount = 0;
		// First adds every requested chip to the end of the tray and counts them in chipCount.
		foreach (BetRequest betRequest in m_BetRequests)
		{
			foreach (ChipType chipType in betRequest.ChipTypes)
			{
				m_ChipTray.AddChipInTheEnd(m_Player, chipType, true, false);
				chipCount++;
			}
		}
		// Walks requests and their chips forward for right hands and backward for left hands, so
		// for left hands the list ends with the first request's chips.
		int firstRequest = (!m_PlayerHands.LeftHanded) ? 0 : (m_BetRequests.Count - 1);
		int step = (!m_PlayerHands.LeftHanded) ? 1 : (-1);
		int chipIndex = 0;
		for (int i = firstRequest; i >= 0 && i < m_BetRequests.Count; i += step)
		{
			BetRequest request = m_BetRequests[i];
			int firstChip = (!m_PlayerHands.LeftHanded) ? 0 : (request.ChipTypes.Count - 1);
			for (int j = firstChip; j >= 0 && j < request.ChipTypes.Count; j += step)
			{
				ChipType requestChipType = request.ChipTypes[j];
				Chip chip = m_Store.CreateChip(m_Player, requestChipType);
				m_AnimationChips.Add(chip);
				chip.LabelDisabled = true;
				m_ChipTray.RemoveChip(m_Player, requestChipType, true);
				// Each chip starts at the tray position after its removal, with the chip source's
				// input rotation.
				Matrix4x4 m = Matrix4x4.TRS(m_ChipTray.GetNextPos(), m_ChipSource.GetInputRot(), Vector3.one);
				// The root takes the pose of the last chip visited, and every chip's local
				// position is relative to it.
				if (chipIndex == chipCount - 1)
				{
					chipsRoot.FromMatrix4x4(m);
				}
				chip.transform.FromMatrix4x4(m);
				m_PrevParent = chip.transform.parent;
				chip.transform.parent = chipsRoot;
				if (m_PlayerHands.LeftHanded)
				{
					// Left hands lay chips behind the root: with 3 chips, chipIndex 0, 1 and 2 go
					// to -2, -1 and 0 chip widths along forward.
					chip.transform.localPosition = -Vector3.forward * (chipCount - chipIndex - 1) * m_Baccarat.ChipWidth();
					// Spin about z is the target cell's yaw plus the stack angle for the chip's
					// place in its request, mirrored for left hands.
					chip.transform.localEulerAngles = new Vector3(0f, 0f, request.Cell.GetInputRot().eulerAngles.y + ChipCreatorManager.ChipStack.GetChipAngle(request.ChipTypes.Count - 1 - j, request.ChipTypes.Count));
				}
				else
				{
					chip.transform.localPosition = Vector3.forward * chipIndex * m_Baccarat.ChipWidth();
					chip.transform.localEulerAngles = new Vector3(0f, 0f, request.Cell.GetInputRot().eulerAngles.y + ChipCreatorManager.ChipStack.GetChipAngle(j, request.ChipTypes.Count));
				}
				// Only the two ends of the row show labels.
				chip.LabelDisabled = !(chipIndex == 0 || chipIndex == chipCount - 1);
				chip.UpdateLabelPos();
				chipIndex++;
			}
		}
		return chipsRoot;
	}

	private void PushChipsInBuffer()
	{
		if (m_CurrRequest == null)
		{
			Print.LogError("Curr add chips request is null!");
			return;
		}
		// The current request's chips are the first N of the list for right hands and the last N
		// for left hands; reversing the latter restores request order.
		int firstIndex = (m_PlayerHands.LeftHanded ? (m_AnimationChips.Count - m_CurrRequest.ChipTypes.Count) : 0);
		List<Chip> requestChips = m_AnimationChips.GetRange(firstIndex, m_CurrRequest.ChipTypes.Count);
		if (m_PlayerHands.LeftHanded)
		{
			requestChips.Reverse();
		}
		m_AnimationChips.RemoveRange(firstIndex, m_CurrRequest.ChipTypes.Count);
		foreach (Chip item in requestChips)
		{
			item.transform.parent = m_PrevParent;
		}
		long chipsAmount = ChipMath.GetChipsAmount(m_ChipInfo, requestChips);
		// Any gap between the requested amount and the chips' total goes onto the last chip's
		// Cost, so the cell receives exactly Amount; for example, Amount 150 with chips summing to
		// 100 gives the last chip +50.
		long costGap = m_CurrRequest.Amount - chipsAmount;
		if (costGap != 0L && requestChips.Count > 0)
		{
			Chip chip = requestChips[requestChips.Count - 1];
			if (ExtentionChip.Valid(chip))
			{
				chip.Cost += costGap;
			}
		}
		foreach (Chip requestChip in requestChips)
		{
			m_CurrRequest.Cell.AddChip(m_Player.PlaceIndex, requestChip);
		}
		HandleAddedChip(requestChips);
	}

	private void HandleAddedChip(List<Chip> _Chips)
	{
		for (int i = 0; i < _Chips.Count; i++)
		{
			Chip chip = _Chips[i];
			if (ExtentionChip.Valid(chip))
			{
				// chip.Cell is read as a BaccaratCell, so this runs only after the chips were
				// added to their cell; each chip's angle depends on its index in this batch.
				chip.transform.localRotation = (chip.Cell as BaccaratCell).GetInputRot() * Quaternion.Euler(0f, 0f, ChipCreatorManager.ChipStack.GetChipAngle(i, _Chips.Count));
				chip.EnableShadow(_Enable: false);
				chip.LabelDisabled = true;
				chip.UpdateLabelPos();
			}
		}
	}

	private Vector3 MoveHandFunction(Vector3 _Start, Vector3 _Target, float _Phase)
	{
		// The lift is 0 at phase 0 and 1 and peaks at 1 at phase 0.5; at phase 0.25 it is 0.5, so
		// the hand sits 10 chip widths above the straight path.
		float lift = 1f - Mathf.Abs((_Phase - 0.5f) * 2f);
		return Vector3.Lerp(_Start, _Target, _Phase) + m_TopOffset * lift;
	}

	private Vector3 GetTargetHandPosition(BetRequest _BetRequest)
	{
		// Aims at the top of the chips already in the cell: with 3 chips there, the point is 3
		// chip widths above the bet position.
		return _BetRequest.Cell.GetBetPosition() + Vector3.up * _BetRequest.Cell.Chips.GetGeneralList().Count * m_Baccarat.ChipWidth();
	}

	private void OnHandMoved(Vector3 _Position, float _Phase)
	{
		m_ChipsRoot.position = _Position;
		m_ChipsRoot.rotation = Quaternion.Lerp(m_StartRot, m_TargetRot, _Phase);
		Vector3 chipsOffset = Vector3.Lerp(m_StartLocalChipsOffset, m_TargetLocalChipsOffset, _Phase);
		for (int i = 0; i < m_AnimationChips.Count; i++)
		{
			if (m_PlayerHands.LeftHanded)
			{
				// Left hands shift the row back by its own length so it extends behind the anchor
				// offset; the row packs up again as chips leave the list.
				m_AnimationChips[i].transform.localPosition = chipsOffset + Vector3.forward * i * m_Baccarat.ChipWidth() - Vector3.forward * m_AnimationChips.Count * m_Baccarat.ChipWidth();
			}
			else
			{
				m_AnimationChips[i].transform.localPosition = chipsOffset + Vector3.forward * i * m_Baccarat.ChipWidth();
			}
			if (!m_AnimationChips[i].LabelDisabled)
			{
				m_AnimationChips[i].UpdateLabelPos();
			}
		}
	}

	private void OnChipsStaged()
	{
		if (m_CurrRequest != null)
		{
			PushChipsInBuffer();
			if (m_OnStageChips != null)
			{
				m_OnStageChips();
			}
		}
		m_CurrRequest = null;
		// When no request remains, m_CurrRequest stays null and the on-table count reported to the
		// hand action becomes 0.
		if (m_BetRequests.Count > 0)
		{
			m_CurrRequest = m_BetRequests[0];
			m_BetRequests.RemoveAt(0);
			// The root has already reached m_TargetRot, so the next leg starts from there and from
			// the new lead chip's position.
			m_StartRot = m_TargetRot;
			if (m_AnimationChips.Count > 0)
			{
				m_StartLocalChipsOffset = m_AnimationChips[(!m_PlayerHands.LeftHanded) ? 0 : (m_AnimationChips.Count - 1)].transform.localPosition;
			}
		}
	}

	private void OnHandActionEnded()
	{
		// Pops only on a natural end, because Stop has already finished the action.
		if (!m_Stopped)
		{
			Pop();
		}
	}
}
