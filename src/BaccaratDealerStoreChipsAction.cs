/*
 * Animates the dealer collecting a player's chip stacks and dropping them into a dealer tray.
 * Start orders the stacks by cell priority and picks the tray matching the front stack's top chip.
 * It then sends the hand to the first stack. Each pickup pulls chips into m_ChipsInHand, and
 * GripNext either flies the hand to the next stack or calls Finish once nothing more fits.
 * OnChipsStaged adds the held chips to the tray and begins the next trip. Update drives the
 * per-frame phases, while Stop and Abort utilize every remaining chip and destroy the temporary
 * move root.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class BaccaratDealerStoreChipsAction : GameActions.GameAction
{
	/// <summary>
	/// Order in which cells are emptied: SortStack uses the left list when m_PlaceIndex is below 2
	/// and the right list otherwise. A cell type absent from the list gets IndexOf −1 and so sorts
	/// first.
	/// </summary>
	static readonly List<BccCellType> STORE_LEFT_CELLS_PRIORIETIES = new List<BccCellType>()
	{
		BccCellType.TIE, BccCellType.BANKPAIR, BccCellType.BANK, BccCellType.PLAYERPAIR, BccCellType.PLAYER
	};
	
	static readonly List<BccCellType> STORE_RIGHT_CELLS_PRIORIETIES = new List<BccCellType>()
	{
		BccCellType.TIE, BccCellType.BANK, BccCellType.BANKPAIR, BccCellType.PLAYER, BccCellType.PLAYERPAIR
	};
	
	/// <summary>
	/// TryGetNextStack refuses any stack that would push the hand past 8 chips. In GripNext that
	/// refusal ends the current trip through Finish.
	/// </summary>
	private const int MAX_CHIPS_IN_HAND = 8;
	
	private const float MOVE_CHIPS_TIME = 0.4f;
	private const float MOVE_HAND_DOWN_TIME = 0.3f;
	private const float MOVE_CHANGE_HAND_POSE_TIME = 0.4f;
	
	private const float MAX_CHIP_HOLD_WEIGHT = 0.5f;
	
	private Baccarat m_Bcc;
	private PlayerBase m_Player;
	private int m_PlaceIndex;
	private Action m_OnStart;
	private Action m_OnFinish;
	private List<TableChipStack> m_AllStacks;
	private List<StackDescription> m_Stacks;
	private StackDescription m_TargetStack;
	
	private bool m_PickupSoundPlayed;
	private BccCellType m_TargetCell;
	
	private List<Chip> m_ChipsInHand = new List<Chip>();
	
	private Transform m_ChipPrevParent;
	private GameObject m_MoveRoot;
	
	private bool m_Instant;
	private bool m_Aborted;
	private bool m_Stopped;
	private bool m_ChipsTaked;
	
	private Vector3 m_PrevModiferPosition;
	private Animation m_AnimationComponent;
	private Transform m_MoveModifer;
	private Transform m_PrevModifierParent;
	private bool m_PoseChanged;
	private AnimationState m_AnimationState;
	
	private Quaternion m_StartRotation;
	private Quaternion m_InitRotation;
	private Quaternion m_EndRotation;
	private Vector3 m_StartPos;
	private Vector3 m_EndPos;
	
	/// <summary>
	/// Start times of the three timed phases, where −1 means the phase is idle. MoveHand and
	/// MoveHandDown test for &gt; 0, and ChangeHandPose tests for &gt;= 0.
	/// </summary>
	private float m_MoveHandTime = -1;
	private float m_MoveHandDownTime = -1;
	private float m_ChangeHandPoseTime = -1;
	private Vector3 m_MoveHandDownStartPos = Vector3.zero;
	private Vector3 m_MoveHandDownEndPos = Vector3.zero;
	
	private int m_TrayIndex = 0;
	
	/// <summary>
	/// While true, InternalUpdate parents the held chips to hand bones each frame; while false, it
	/// returns them to m_ChipPrevParent. MoveHand clears it for the downward reach, and
	/// MoveHandDown sets it again on arrival.
	/// </summary>
	private bool m_BindChips = true;
	
	/// <summary>
	/// Time of the first FadeChips call, from which the fade runs for MOVE_CHIPS_TIME seconds.
	/// </summary>
	private float m_FadeStarted = -1;
	
	private FadeChipsAnim m_FadeChipsAnim;
	
	public BaccaratDealerStoreChipsAction(Baccarat _Bcc, PlayerBase _Player, List<TableChipStack> _Stacks, bool _Instant, 
				Action _OnStart, Action _OnFinish)
	{
		m_Bcc = _Bcc;
		m_Player = _Player;
		m_Instant = _Instant;
		m_AllStacks = _Stacks;
		m_OnStart = _OnStart;
		m_OnFinish = _OnFinish;
	}
	
	public override void Start()
	{
		if (m_OnStart != null)
		{
			m_OnStart();
		}
		
		// Must be set before SortStack, whose comparer reads m_PlaceIndex to choose the priority
		// list.
		m_PlaceIndex = m_Player.PlaceIndex;
		SortStack(m_AllStacks);
		m_Stacks = CreateStackDescriptions(m_AllStacks);
		
		// Instant mode, no valid stacks, an aborted action or a player no longer in game ends the
		// action at once. The chips are left for Stop, whose InternalUpdate(true) utilizes those
		// of the remaining stacks.
		if (m_Instant || m_Stacks.Count == 0 || IsCorrupted())
		{
			Pop();
			return;
		}
		
		m_MoveRoot = new GameObject("MOVE_CHIPS_ROOT");
		m_AnimationComponent = m_MoveRoot.AddComponent<Animation>();
		
		// The tray search starts at 0 for the left side and at traysCount / 2 otherwise. For
		// example, with 6 trays a left player searches trays 0–5 and a right player searches trays
		// 3–5.
		bool left = m_PlaceIndex >= Baccarat.ACCOUNT_PLACE_INDEX;
		
		int traysCount = m_Bcc.GetDealerTraysCount();
		int i = left ? 0 : traysCount / 2;
		
		m_TrayIndex = 0;
		
		// The tray is picked by the chip type of the front stack's top chip; if no tray matches,
		// m_TrayIndex ends equal to traysCount.
		List<Chip> firstChips = m_Stacks[0].Chips;
		
		// An empty front stack or an invalid top chip skips the search, so tray 0 is used.
		if (firstChips.Count > 0 && firstChips[firstChips.Count - 1].Valid())
		{
			Chip firstChip = firstChips[firstChips.Count - 1];
			
			m_TrayIndex = i;
			while (m_TrayIndex < traysCount)
			{
				if (m_Bcc.GetDealerTray(m_TrayIndex).ChipType == firstChip.Type)
				{
					break;
				}
				
				m_TrayIndex++;
			}
		}
		
		DealerTray tray = m_Bcc.GetDealerTray(m_TrayIndex);
		
		// Example: tray height 20 with 10 chips still queued gives 20 − (26 − 10) = 4, so 4 fake
		// chips fade out. A result of −3 makes FadeChipsAnim fade 3 chips in instead.
		// ReserveChipsCount is read here before TryGetNextStack removes the first stack.
		int renderHeight = tray.Height - (26 - ReserveChipsCount());
		
		m_FadeChipsAnim = new FadeChipsAnim(m_Bcc, m_Player, m_Bcc.ChipStore, tray, Mathf.Abs(renderHeight), renderHeight < 0);
		
		// With an empty hand this fails only when no valid stack remains or the front stack alone
		// holds more than MAX_CHIPS_IN_HAND chips.
		if (!TryGetNextStack(out m_TargetStack))
		{
			Pop();
			return;
		}
		
		m_TargetCell = m_TargetStack.CellType;
		
		// The first reach uses the dealer's own pickup animation, and OnChipsTaked runs when the
		// chips are grabbed.
		m_Bcc.Dealer.DealerStoreChips(firstChips.Count, 0, m_TargetStack.CellType, m_PlaceIndex, OnChipsTaked, false);
		m_Bcc.Dealer.SetChipsHoldWeight(0);
		
		m_AnimationState = AnimationState.NONE;
	}
	
	public override void Stop()
	{
		InternalUpdate(true);
		
		if (m_OnFinish != null)
		{
			m_OnFinish();
		}
	}
	
	public override void Update()
	{
		InternalUpdate(false);
	}
	
	public override void Abort()
	{
		m_Aborted = true;
		Stop();
	}
	
	/// <summary>
	/// Callback from DealerStoreChips. Chips taken later are inserted at index 0, so they occupy
	/// the lowest bone slots.
	/// </summary>
	private void OnChipsTaked()
	{
		if (m_TargetStack != null && m_TargetStack.IsValid())
		{
			TableChipStack taken = m_TargetStack.ClearStack();
			taken.SetVisibleTopLabel();
			taken.SetLabelTextFoStack(m_Bcc.ChipStore);
			
			m_ChipsInHand.InsertRange(0, taken.GetGeneralList());
		}
		
		// m_ChipsTaked is still false here, so this call only advances the fade; bone binding
		// begins on the next frame.
		InternalUpdate(false);
		
		m_ChipsTaked = true;
		m_Bcc.Dealer.Freeze();
		
		GripNext();
	}
	
	/// <summary>
	/// Callback from DealerDropChips. It restores the hand modifier and adds one tray chip per
	/// valid held chip, utilizing each held chip after its tray chip is added.
	/// </summary>
	private void OnChipsStaged()
	{
		DealerTray tray = m_Bcc.GetDealerTray(m_TrayIndex);
		
		RestoreModifier();
		m_MoveModifer = null;
		m_PrevModifierParent = null;
		
		foreach (Chip chip in m_ChipsInHand)
		{
			if (!chip.Valid())
			{
				continue;
			}
			
			tray.AddChipInTheEnd(m_Player, chip.Type, true, false);
			chip.Utilize();
		}
		
		m_ChipsInHand.Clear();
		
		// Either starts a fresh trip with an empty hand or ends the action; m_Stopped keeps Pop
		// from running twice.
		if (TryGetNextStack(out m_TargetStack))
		{
			m_ChipsTaked = false;
			m_TargetCell = m_TargetStack.CellType;
			
			RestoreModifier();
			
			m_Bcc.Dealer.DealerStoreChips(m_TargetStack.Chips.Count, m_ChipsInHand.Count, m_TargetStack.CellType, m_PlaceIndex, OnChipsTaked, false);
		}
		else
		{
			if (!m_Stopped)
			{
				Pop();
			}
			
			m_Stopped = true;
		}
	}
	
	private void SortStack(List<TableChipStack> _Stacks)
	{
		// Expects each stack's top chip to sit on a BaccaratCell. Equal priorities return 0, and
		// List.Sort is unstable, so such stacks keep no guaranteed order.
		_Stacks.Sort(delegate(TableChipStack r1, TableChipStack r2)
		{
			BaccaratCell c1 = r1.TopChip().Cell as BaccaratCell;
			BaccaratCell c2 = r2.TopChip().Cell as BaccaratCell;
			
			List<BccCellType> mySide = m_PlaceIndex < 2 ? STORE_LEFT_CELLS_PRIORIETIES : STORE_RIGHT_CELLS_PRIORIETIES;
			int i1 = mySide.IndexOf(c1.CellType);
			int i2 = mySide.IndexOf(c2.CellType);
			
			if (i1 == i2)
			{
				return 0;
			}
			
			return i1 > i2 ? 1 : -1;
		});
	}
	
	/// <summary>
	/// Keeps only stacks whose first chip exists and sits on a BaccaratCell.
	/// </summary>
	private List<StackDescription> CreateStackDescriptions(List<TableChipStack> _Stacks)
	{
		List<StackDescription> desc = new List<StackDescription>();
		
		foreach (TableChipStack stack in _Stacks)
		{
			if (stack == null)
			{
				continue;
			}
			
			StackDescription d = new StackDescription(stack);
			
			if (d.IsValid())
			{
				desc.Add(d);
			}
		}
		
		return desc;
	}
	
	private void DisableShadows(List<Chip> _Chips)
	{
		foreach (Chip chip in _Chips)
		{
			if (!chip.Valid())
			{
				continue;
			}
			chip.EnableShadow(false);
		}
	}
	
	/// <summary>
	/// Ends a trip: it unfreezes the dealer, plays the chair and cloth sounds, and drops the held
	/// chips at m_TrayIndex. OnChipsStaged continues from there.
	/// </summary>
	private void Finish()
	{
		m_Bcc.Dealer.Unfreeze();
		
		GameObject soundPoint = m_Bcc.TableSetup.DealersSoundPoint.gameObject;
		
		m_Bcc.SoundStore.CreakingChairBackward(soundPoint);
		m_Bcc.SoundStore.LongClothSound(soundPoint);

		m_Bcc.Dealer.DealerDropChips(m_ChipsInHand.Count, m_TrayIndex, OnChipsStaged, m_Instant);
	}
	
	/// <summary>
	/// Plans the flight to the next stack. The modifier of the current cell is captured and its
	/// pose saved only when none is held, which is once per trip because OnChipsStaged clears it.
	/// </summary>
	private void GripNext()
	{
		DisableShadows(m_ChipsInHand);
		
		if (TryGetNextStack(out m_TargetStack))
		{
			m_PoseChanged = false;
			m_Bcc.Dealer.ChipsCount.Update(m_ChipsInHand.Count, m_TargetStack.Chips.Count);
			
			if (m_MoveModifer == null)
			{
				BaccaratDealer.PlaceDescription myDesc = new BaccaratDealer.PlaceDescription(m_TargetCell, m_PlaceIndex);
				m_MoveModifer = m_Bcc.Dealer.GetModifier(myDesc);
				
				SaveModifier();
			}
			
			m_TargetCell = m_TargetStack.CellType;
			
			BaccaratDealer.PlaceDescription desc = new BaccaratDealer.PlaceDescription(m_TargetStack.CellType, m_PlaceIndex);
			Transform target = m_Bcc.Dealer.GetModifier(desc);
			
			m_StartRotation = m_MoveModifer.transform.rotation;
			m_EndRotation = target.transform.rotation;
			
			m_StartPos = m_MoveModifer.transform.position;
			// The end point is raised by one ChipWidth per chip in the target stack. With 3 chips
			// and a ChipWidth of 0.01, it is 0.03 higher.
			m_EndPos = target.transform.position + new Vector3(0, m_TargetStack.Chips.Count * m_Bcc.ChipWidth());
			
			AnimationClip clip = GetAnimationClip(m_StartPos, m_EndPos, GetMoveTime());
			
			m_AnimationComponent.clip = clip;
			// Under m_MoveRoot, a new object at the origin, the clip's local-position keys, taken
			// from world positions, land on those world points.
			m_AnimationComponent.clip.SampleAnimation(m_MoveModifer.gameObject, 0);
			m_MoveModifer.transform.parent = m_MoveRoot.transform;
			
			m_MoveHandTime = Time.time;
			
			m_AnimationState = AnimationState.MOVE_HAND;
		}
		else
		{
			Finish();
		}
	}
	
	/// <summary>
	/// The saved parent, position and rotation are put back by RestoreModifier in OnChipsStaged and
	/// during Stop.
	/// </summary>
	private void SaveModifier()
	{
		if (m_MoveModifer != null)
		{
			m_PrevModifierParent = m_MoveModifer.transform.parent;
			m_PrevModiferPosition = m_MoveModifer.transform.position;
			m_InitRotation = m_MoveModifer.transform.rotation;
		}
	}
	
	private void RestoreModifier()
	{
		if (m_MoveModifer != null)
		{
			m_MoveModifer.transform.parent = m_PrevModifierParent;
			m_MoveModifer.transform.position = m_PrevModiferPosition;
			m_MoveModifer.transform.rotation = m_InitRotation;
		}
	}
	
	/// <summary>
	/// m_Aborted is set by Abort, and this check is made only in Start.
	/// </summary>
	private bool IsCorrupted()
	{
		return m_Aborted || m_Player == null || !m_Player.InGame();
	}
	
	/// <summary>
	/// Discards invalid stacks at the front, then takes the front stack only if it fits the hand.
	/// Example: with 5 chips held and a 4-chip stack, 9 &gt; 8, so it returns false and the stack
	/// stays queued for the next trip.
	/// </summary>
	private bool TryGetNextStack(out StackDescription _Result)
	{
		_Result = null;
		
		if (m_ChipsInHand.Count >= MAX_CHIPS_IN_HAND)
		{
			return false;
		}
		
		StackDescription desc = null;
		
		while (m_Stacks.Count > 0 && desc == null)
		{
			if (!m_Stacks[0].IsValid())
			{
				m_Stacks.RemoveAt(0);
				continue;
			}
			
			desc = m_Stacks[0];
		}
		
		if (desc != null && desc.Chips.Count + m_ChipsInHand.Count <= MAX_CHIPS_IN_HAND)
		{
			_Result = desc;
			m_Stacks.Remove(_Result);
		}
		
		return _Result != null;
	}
	
	/// <summary>
	/// Sums the chips of every stack still queued in m_Stacks, returning 0 before m_Stacks is
	/// built.
	/// </summary>
	private int ReserveChipsCount()
	{
		if (m_Stacks == null)
		{
			return 0;
		}
		
		int count = 0;
		
		foreach (StackDescription desc in m_Stacks)
		{
			count += desc.Chips.Count;
		}
		
		return count;
	}
	
	/// <summary>
	/// Phase goes from 0 to 1 over 0.4 s from the first call, so 0.2 s in gives 0.5. The animation
	/// is dropped once it reports Finished.
	/// </summary>
	private void FadeChips()
	{
		if (m_FadeChipsAnim != null)
		{
			if (m_FadeStarted < 0)
			{
				m_FadeStarted = Time.time;
			}
			
			float phase = Mathf.Clamp01((Time.time - m_FadeStarted) / MOVE_CHIPS_TIME);
			m_FadeChipsAnim.Update(phase);
			
			if (m_FadeChipsAnim.Finished)
			{
				m_FadeChipsAnim = null;
			}
		}
	}
	
	/// <summary>
	/// Triangle blend over 0.4 s: the weight rises to 0.5 × 0.5 = 0.25 at phase 0.5 and falls back,
	/// so phase 0.8 gives (1 − 0.8) × 0.5 = 0.1. At the end it pins the weight to 0 and sets
	/// m_PoseChanged, which GripNext clears for the next flight.
	/// </summary>
	private void ChangeHandPose()
	{
		if (m_ChangeHandPoseTime >= 0)
		{
			float phase = Mathf.Clamp01((Time.time - m_ChangeHandPoseTime) / MOVE_CHANGE_HAND_POSE_TIME);
			float diff = phase;
			
			if (phase >= 0.5f)
			{
				diff = 1 - phase;
			}
			
			m_Bcc.Dealer.SetChipsHoldWeight(diff * MAX_CHIP_HOLD_WEIGHT);
			
			if (Mathf.Approximately(phase, 1))
			{
				m_ChangeHandPoseTime = -1;
				m_Bcc.Dealer.SetChipsHoldWeight(0);
				m_PoseChanged = true;
			}
		}
	}
	
	/// <summary>
	/// Lowers the hand by the target stack's height over 0.3 s, playing the pickup sound once. On
	/// arrival it rebinds the chips to the bones and calls GripNext, which picks the next stack or
	/// Finish.
	/// </summary>
	private void MoveHandDown()
	{
		if (m_MoveHandDownTime > 0)
		{
			float phase = Mathf.Clamp01((Time.time - m_MoveHandDownTime) / MOVE_HAND_DOWN_TIME);
			m_MoveModifer.transform.position = Vector3.Lerp(m_MoveHandDownStartPos, m_MoveHandDownEndPos, phase);
			
			if (!m_PickupSoundPlayed)
			{
				m_PickupSoundPlayed = true;
				m_Bcc.SoundStore.PickupChipsSound(m_Bcc.GetCell(m_TargetCell, m_Player.PlaceIndex).GetWinPosition());
			}
			
			if (Mathf.Approximately(1, phase))
			{
				m_Bcc.Dealer.ChipsCount.Update(m_ChipsInHand.Count, m_ChipsInHand.Count + m_TargetStack.Chips.Count);
				m_PickupSoundPlayed = false;
				
				m_MoveHandDownTime = -1;
				m_BindChips = true;
				
				GripNext();
			}
		}
	}
	
	/// <summary>
	/// Passes true for place index 2 and above.
	/// </summary>
	private Transform GetBones(int _Index)
	{
		return m_Bcc.Dealer.GetHandChipBone(_Index, m_PlaceIndex >= 2);
	}
	
	/// <summary>
	/// Flight time grows with distance at 0.4 s per unit, so a 1.5-unit flight takes 0.6 s.
	/// </summary>
	private float GetMoveTime()
	{
		float dist = Vector3.Distance(m_StartPos, m_EndPos);
		float time = MOVE_CHIPS_TIME * dist;
		
		return time;
	}
	
	/// <summary>
	/// Eases the phase through Utility.UnitBezier, samples the arc clip at that fraction of its
	/// length and lerps the rotation by the same t.
	/// </summary>
	private void MoveHand()
	{
		if (m_MoveHandTime > 0)
		{
			float phase = Mathf.Clamp01((Time.time - m_MoveHandTime) / GetMoveTime());
			
			float t = Utility.UnitBezier(0, 1, phase);
			
			float animTime = m_AnimationComponent.clip.length * t;
			m_AnimationComponent.clip.SampleAnimation(m_MoveModifer.gameObject, animTime);
			
			m_MoveModifer.transform.rotation = Quaternion.Lerp(m_StartRotation, m_EndRotation, t);
			
			// The pose blend starts once t reaches 0.3, the value of MOVE_HAND_DOWN_TIME, and runs
			// once per flight.
			if (t >= MOVE_HAND_DOWN_TIME && m_ChangeHandPoseTime < 0 && !m_PoseChanged)
			{
				m_ChangeHandPoseTime = Time.time;
			}
			
			// When t is approximately 1, it switches to MOVE_HAND_DOWN with an end point lowered
			// by the stack's height. It unbinds the held chips and moves the target stack's chips
			// to the front of m_ChipsInHand.
			if (Mathf.Approximately(1, t))
			{
				m_Bcc.SoundStore.ChipsInHandSound(m_Bcc.Dealer.ChipsCount.ChipsInHandCount, 
					m_Bcc.GetCell(m_TargetCell, m_Player.PlaceIndex).GetWinPosition());
				
				m_MoveHandTime = -1;
				m_AnimationState = AnimationState.MOVE_HAND_DOWN;
				m_MoveHandDownTime = Time.time;
				m_MoveHandDownStartPos = m_MoveModifer.transform.position;
				m_MoveHandDownEndPos = m_MoveModifer.transform.position + new Vector3(0, -m_TargetStack.Chips.Count * m_Bcc.ChipWidth(), 0);
				m_BindChips = false;
				
				if (m_TargetStack.IsValid())
				{
					TableChipStack stack = m_TargetStack.ClearStack();
					stack.SetVisibleTopLabel();
					stack.SetLabelTextFoStack(m_Bcc.ChipStore);
					
					m_ChipsInHand.InsertRange(0, stack.GetGeneralList());
				}
			}
		}
	}
	
	private void InternalUpdate(bool _Stop)
	{
		if (m_ChipsTaked)
		{
			// m_ChipPrevParent records the original parent of the first valid chip ever bound, and
			// every chip is later returned to it.
			if (m_BindChips)
			{
				for (int i = 0; i < m_ChipsInHand.Count; i++)
				{
					Chip c = m_ChipsInHand[i];
					if (!c.Valid())
					{
						continue;
					}
					
					if (m_ChipPrevParent == null)
					{
						m_ChipPrevParent = c.transform.parent;
					}
					
					c.transform.parent = GetBones(i);
				}
			}
			else
			{
				for (int i = 0; i < m_ChipsInHand.Count; i++)
				{
					Chip c = m_ChipsInHand[i];
					if (!c.Valid())
					{
						continue;
					}
					
					c.transform.parent = m_ChipPrevParent;
				}
			}
			
			switch (m_AnimationState)
			{
			case AnimationState.MOVE_HAND:
				MoveHand();
				break;
				
			case AnimationState.MOVE_HAND_DOWN:
				MoveHandDown();
				break;
			}
			
			ChangeHandPose();
		}
		
		FadeChips();
		
		// On stop, it completes the fade and gathers the chips of the queued and target stacks
		// into the hand list. It utilizes them all, restores the modifier and destroys m_MoveRoot.
		if (_Stop)
		{
			if (m_FadeChipsAnim != null)
			{
				m_FadeChipsAnim.Update(1);
			}
				
			foreach (StackDescription desc in m_Stacks)
			{
				m_ChipsInHand.AddRange(desc.Chips);
			}
			
			if (m_TargetStack != null && m_TargetStack.Chips.Count > 0)
			{
				m_ChipsInHand.AddRange(m_TargetStack.Chips);
			}
			
			foreach (Chip c in m_ChipsInHand)
			{
				if (!c.Valid())
				{
					continue;
				}
				
				c.transform.parent = m_ChipPrevParent;
				c.Utilize();
			}
			
			
			if (m_MoveModifer != null)
			{
				RestoreModifier();
			}
			
			GameObject.DestroyImmediate(m_MoveRoot);
		}
	}
	
	/// <summary>
	/// Chips, CellType and IsValid are recomputed from the live stack on each call, so a stack
	/// emptied elsewhere turns invalid.
	/// </summary>
	private class StackDescription
	{
		TableChipStack m_Stack;
		
		public StackDescription(TableChipStack _Stack)
		{
			m_Stack = _Stack;
		}
		
		public List<Chip> Chips
		{
			get
			{
				if (m_Stack == null)
				{
					return new List<Chip>();
				}
				
				return m_Stack.GetGeneralList();
			}
		}
		
		public BccCellType CellType
		{
			get
			{
				if (!IsValid())
				{
					return BccCellType.UNKNOWN;
				}
				
				return (Chips[0].Cell as BaccaratCell).CellType;
			}
		}
		
		public bool IsValid()
		{
			return Chips.Count > 0 && (Chips[0].Cell as BaccaratCell) != null;
		}
		
		/// <summary>
		/// Returns a clone bound to the original cell, then detaches and clears the table stack. An
		/// invalid stack yields a new empty stack.
		/// </summary>
		public TableChipStack ClearStack()
		{
			if (!IsValid())
			{
				return new TableChipStack();
			}
			
			BaccaratCell cell = Chips[0].Cell as BaccaratCell;
			
			cell.SyncChipStackAngles();
			
			TableChipStack result = (TableChipStack)m_Stack.Clone();
			m_Stack.SetCell(null);
			result.SetCell(cell);
			
			m_Stack.Clear();
			
			result.SetInvisible(false);
			
			return result;
		}
	}
	
	private enum AnimationState
	{
		NONE,
		MOVE_HAND_DOWN,
		MOVE_HAND
	}
	
	/// <summary>
	/// On the first Update it builds m_Count chips at the tray's predicted positions, and only the
	/// last keeps its label. When fading out, it first lowers the tray height by m_Count. Alpha
	/// follows the phase; at phase 1 the chips are utilized and, when appearing, the tray height
	/// grows by m_Count.
	/// </summary>
	private class FadeChipsAnim
	{
		bool m_Appear;
		DealerTray m_DealerTray;
		int m_Count;
		Baccarat m_Bcc;
		ChipStore m_ChipStore;
		PlayerBase m_Player;
		List<Chip> m_FadingChips;
		
		public FadeChipsAnim(Baccarat _Bcc, PlayerBase _Player, ChipStore _ChipStore, DealerTray _DealerTray, int _Count, bool _Appear)
		{
			m_Bcc = _Bcc;
			m_DealerTray = _DealerTray;
			m_Count = _Count;
			m_ChipStore = _ChipStore;
			m_Appear = _Appear;
			m_Player = _Player;
		}
		
		public bool Finished
		{
			get;
			private set;
		}
		
		public void Update(float _Phase)
		{
			if (m_FadingChips == null)
			{
				if (!m_Appear)
				{
					m_DealerTray.SetHeight(m_DealerTray.Height - m_Count);
				}
				
				m_FadingChips = new List<Chip>();
				
				for (int i = 0; i < m_Count; i++)
				{
					Chip chip = m_ChipStore.CreateChip(m_Player, m_DealerTray.ChipType, false);
					chip.Invisible = false;
					
					m_DealerTray.IncrementPredictedHeight();
					
					chip.transform.position = m_DealerTray.GetPredictedNextPos() -
											m_Bcc.ChipWidth() * Vector3.forward * 0.5f;
					
					chip.transform.rotation = m_DealerTray.GetPredictedNextRot();
					
					if (i < m_Count - 1)
					{
						chip.LabelDisabled = true;
					}
					
					m_ChipStore.SetFakeMaterial(chip);
					
					chip.GetComponent<Renderer>().material.renderQueue = 3002;
					
					chip.GetComponent<Renderer>().material.SetFloat(
						"_Alpha", m_Appear ? 0 : 1);
					
					m_FadingChips.Add(chip);
				}
			}
			
			for (int i = 0; i < m_FadingChips.Count; i++)
			{
				Chip chip = m_FadingChips[i];
				
				if (chip == null)
				{
					continue;
				}
				
				chip.GetComponent<Renderer>().material.SetFloat("_Alpha", m_Appear ? _Phase : 1 - _Phase);
				
				Renderer r = chip.LabelRenderer;
				if (!chip.LabelDisabled && r != null)
				{
					Color c = r.material.color;
					c.a = (m_Appear ? _Phase : 1 - _Phase);
					
					r.material.color = c;
				}
			}
			
			if (Mathf.Approximately(_Phase, 1))
			{
				for (int i = 0; i < m_FadingChips.Count; i++)
				{
					Chip chip = m_FadingChips[i];
					if (chip.Valid())
					{
						chip.Utilize();
					}
				}
				
				Finished = true;
				
				if (m_Appear)
				{
					m_DealerTray.SetHeight(m_DealerTray.Height + m_Count);
				}
			}
		}
	}
	
	/// <summary>
	/// Builds a legacy clip with straight x and z curves and a y curve whose positive start tangent
	/// h makes the path rise first.
	/// </summary>
	public static AnimationClip GetAnimationClip(Vector3 _StartPoint, Vector3 _EndPoint, float _AnimationTime)
	{
		// Voobrazhaemyj nachalnyj vektor skorosti byl 10
		
		AnimationClip result = new AnimationClip();
		result.legacy = true;
		
		Keyframe X0 = new Keyframe(0, _StartPoint.x, 0, 0);
		Keyframe X1 = new Keyframe(_AnimationTime, _EndPoint.x, 0, 0);
		
		Keyframe Z0 = new Keyframe(0, _StartPoint.z, 0, 0);
		Keyframe Z1 = new Keyframe(_AnimationTime, _EndPoint.z, 0, 0);
		
		float distance = Vector3.Distance(_StartPoint, _EndPoint);
		
		// h = min(5 × distance, 2.7), so a 0.4-unit move gets 2.0, and moves of 0.54 units or more
		// are capped at 2.7.
		float h = Mathf.Min(10 * distance * 0.5f, 2.7f);
		
		Keyframe Y0 = new Keyframe(0, _StartPoint.y, 0, h); 
		Keyframe Y1 = new Keyframe(_AnimationTime, _EndPoint.y, 0, 0);
		
		AnimationCurve curveX = new AnimationCurve(X0, X1);
		AnimationCurve curveZ = new AnimationCurve(Z0, Z1);
		AnimationCurve curveY = new AnimationCurve(Y0, Y1);
		
		result.SetCurve(string.Empty, typeof(Transform), "m_LocalPosition.x", curveX);
		result.SetCurve(string.Empty, typeof(Transform), "m_LocalPosition.y", curveY);
		result.SetCurve(string.Empty, typeof(Transform), "m_LocalPosition.z", curveZ);
		
		return result;
	}
}
