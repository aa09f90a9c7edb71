/*
 * Animates a player's hand that lifts chip stacks off the table and either carries them to the
 * tray or swaps them for newly created bet chips, over one or more passes. Start turns each pass's
 * remove requests into sorted chip lists, drops passes with nothing to take, builds the hand's
 * target positions and hooks the hand action's events. Each ChipsTaked event moves the next stack
 * of the current pass into m_Chips. Each ChipsStaged event either places chips for one bet request
 * or returns everything held to the tray and closes the pass. Stop and Abort unhook the events and
 * call the finish callback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GameActions;
using UnityEngine;


public class BaccaratHumanPlayerTakeBetAction : GameAction
{
	private const float SPEED_UP      = 1.75f;
	private const float FADE_IN_TIME  = 0.37714288f;
	private const float FADE_OUT_TIME = 0.37714288f;

	/// <summary>
	/// One hand round. Start fills Stacks from TakeRequests, and the handlers consume one stack per
	/// take event and one bet request per staging event.
	/// </summary>
	public class TakeBetActionPass
	{
		public List<RemoveChipsRequest>                TakeRequests { get; private set; }
		public List<List<Chip>>                        Stacks       { get; set;     }
		public List<BaccaratHumanPlayerMakeBet.BetRequest> BetRequests  { get; private set; }


		public TakeBetActionPass(List<RemoveChipsRequest> _TakeRequests, List<BaccaratHumanPlayerMakeBet.BetRequest> _BetRequests = null)
		{
			TakeRequests = _TakeRequests;
			BetRequests  = _BetRequests;
		}
	}

	/// <summary>
	/// RemoveNum of -1 means the whole stack. Start replaces it with the stack's real count and
	/// clamps any other value to the stack size.
	/// </summary>
	public class RemoveChipsRequest
	{
		public TableChipStack Stack;
		public int            RemoveNum;

		public RemoveChipsRequest(TableChipStack _Stack, int _RemoveNum = -1)
		{
			Stack     = _Stack;
			RemoveNum = _RemoveNum;
		}
	}

	private List<TakeBetActionPass> m_Passes;
	private TakeBetActionPass m_CurrentPass;
	private PlayerBase m_Player;
	private IChipTray  m_Tray;
	private Dictionary<Chip, Quaternion> m_SourceRotations;
	private Dictionary<Chip, float>      m_Heights;
	/// <summary>
	/// Chips currently in the hand, with the most recently taken stack at the front. Emptied when a
	/// pass ends without a bet request.
	/// </summary>
	private List<Chip>                 m_Chips = new List<Chip>();

	private Baccarat               m_Baccarat;
	private bool                   m_Aborted;
	private bool                   m_Stopped;
	private BaccaratDealerAnimator m_DealerAnimator;

	/// <summary>
	/// Parent of the first chip of the last taken stack, restored when the retaking move finishes.
	/// </summary>
	private Transform m_PrevParent;
	private Action              m_OnStart;
	private Action<BccCellType, List<Chip>> m_OnTakeChips;
	private Action              m_OnFinish;
	private Action              m_OnTakeLast;
	/// <summary>
	/// Guards OnTakeLast so it fires at most once for the whole action, across all passes.
	/// </summary>
	private bool                m_TakeLastInvoked;

	private PlayerHands           m_PlayerHands;
	private HandTakeBetAction     m_HandAction;

	public BaccaratHumanPlayerTakeBetAction(PlayerBase _Player, PlayerHands _PlayerHands, List<TakeBetActionPass> _Requests, IChipTray _Tray, BaccaratDealerAnimator _DealerAnimator
		, Baccarat _Baccarat, Action _OnStart = null, Action<BccCellType, List<Chip>> _OnTakeChips = null, Action _OnFinish = null, Action _OnTakeLast = null)
	{
		m_OnStart         = _OnStart;
		m_OnTakeChips     = _OnTakeChips;
		m_OnFinish        = _OnFinish;
		m_DealerAnimator  = _DealerAnimator;
		m_PlayerHands     = _PlayerHands;
		m_Baccarat        = _Baccarat;
		m_Player          = _Player;
		m_Tray            = _Tray;
		m_Passes          = _Requests;
		m_OnTakeLast      = _OnTakeLast;
	}

	public override void Start()
	{
		foreach (TakeBetActionPass pass in m_Passes)
		{
			var stack = new List<List<Chip>>();
			foreach (RemoveChipsRequest request in pass.TakeRequests)
			{
				if (request != null && request.Stack != null && request.Stack.GetGeneralList().Count > 0)
				{
					List<Chip> chipList = request.Stack.GetGeneralList();
					if (chipList.Count > 0)
					{
						if (request.RemoveNum == -1)
						{
							request.RemoveNum = chipList.Count;
						}
						// Example: with 5 chips and RemoveNum 2, GetRange(3, 2) takes indices 3
						// and 4, the top two given that index 0 is treated as the bottom below.
						// RemoveNum 9 clamps to 5 and takes the whole stack.
						int removeFromListCount = Mathf.Clamp(request.RemoveNum, 0, chipList.Count);
						List<Chip>  removeFromList      = chipList.GetRange(chipList.Count - removeFromListCount, removeFromListCount);
						if (removeFromList.Count > 0)
						{
							stack.Add(removeFromList);
						}
					}
				}
			}

			if (stack.Count > 0)
			{
				// Orders the stacks along an axis around the dealer, so the hand visits them in a
				// consistent left-to-right sequence.
				stack.Sort(StacksOrderComparsion);
				pass.Stacks = stack;
			}
		}

		// Iterates over a copy so that removing passes does not invalidate the enumeration.
		foreach (TakeBetActionPass pass in m_Passes.ToList())
		{
			if (pass.Stacks == null || pass.Stacks.Count == 0)
			{
				m_Passes.Remove(pass);
			}
		}

		// With nothing to take, OnStart still fires and the action pops at once. OnFinish is not
		// called on this path.
		if (m_Passes.Count == 0)
		{
			if (m_OnStart != null)
			{
				m_OnStart();
			}
			Pop();
			return;
		}

		// Each stack becomes a point one chip width above its top chip plus its bottom chip's
		// position, flagged false. Each bet request becomes a point just above the chips already
		// in its cell, flagged true. The sequences are lazy, so they are evaluated when the hand
		// action enumerates them.
		IEnumerable<IEnumerable<HandTakeBetAction.StackPositionInfo>> totalPositions = m_Passes.Select(_Pass => {
			IEnumerable<HandTakeBetAction.StackPositionInfo>  fromTableStacks     = _Pass.Stacks.Select(_Stack => new HandTakeBetAction.StackPositionInfo(_Stack[_Stack.Count - 1].transform.position + m_Baccarat.ChipWidth() * Vector3.up, _Stack[0].transform.position, false)).ToList();
			IEnumerable<HandTakeBetAction.StackPositionInfo> fromPlayerBetRequests = Enumerable.Empty<HandTakeBetAction.StackPositionInfo>();

			if (_Pass.BetRequests != null)
			{
				fromPlayerBetRequests = _Pass.BetRequests.Select(_Reuest => {
					Vector3 stackPosition = _Reuest.Cell.GetBetPosition() + _Reuest.Cell.Chips.GetGeneralList().Count * m_Baccarat.ChipWidth() * Vector3.up;
					return new HandTakeBetAction.StackPositionInfo(stackPosition, stackPosition, true);
				});
			}

			return fromTableStacks.Union(fromPlayerBetRequests);
		});

		// The hand drops chips 0.19 units above the tray's next free position.
		m_HandAction = m_PlayerHands.GetTakeBetAction(totalPositions, () => m_Tray.GetNextPos() + Vector3.up * 0.19f);
		m_HandAction.SetChipsCountInHandFunction(() => m_Chips.Count);
		// Reports the size of the next stack in the current pass, otherwise the chip count of its
		// next bet request, otherwise 0.
		m_HandAction.SetChipsCountOnTableFunction(() => {
			if (m_CurrentPass == null)
			{
				return 0;
			}
			if (m_CurrentPass.Stacks != null && m_CurrentPass.Stacks.Count > 0)
			{
				return m_CurrentPass.Stacks[0].Count;
			}

			if (m_CurrentPass.BetRequests != null && m_CurrentPass.BetRequests.Count > 0)
			{
				return m_CurrentPass.BetRequests[0].ChipTypes.Count;
			}

			return 0;
		});
		m_HandAction.FadeInTime  = FADE_IN_TIME;
		m_HandAction.FadeOutTime = FADE_OUT_TIME;

		// The handlers are subscribed before Start, so any event raised during Start still reaches
		// them.
		m_HandAction.RetakingMoveFinished += OnRetakingMoveFinished;
		m_HandAction.ChipsStaged          += OnChipsStaged;
		m_HandAction.ChipsTaked           += OnChipsTaked;
		m_HandAction.Ended                += OnActionEnded;

		m_HandAction.Start();

		if (m_OnStart != null)
		{
			m_OnStart();
		}

	}

	public override void Update()
	{
	}

	public override void Stop()
	{
		// Set first, so that if Ended fires while the hand action stops, OnActionEnded skips Pop.
		m_Stopped = true;
		if (m_HandAction != null)
		{
			m_HandAction.Stop();
			m_HandAction.RetakingMoveFinished -= OnRetakingMoveFinished;
			m_HandAction.ChipsStaged          -= OnChipsStaged;
			m_HandAction.ChipsTaked           -= OnChipsTaked;
			m_HandAction.Ended                -= OnActionEnded;
		}
		if (m_OnFinish != null)
		{
			m_OnFinish();
		}
	}

	/// <summary>
	/// Unhooks the handlers before stopping the hand, so none of them runs during the stop. It then
	/// utilizes the chips in the hand plus the current pass's untaken stacks. Passes that never
	/// started are left alone.
	/// </summary>
	public override void Abort()
	{
		m_Aborted = true;
		if (m_HandAction != null)
		{
			m_HandAction.RetakingMoveFinished -= OnRetakingMoveFinished;
			m_HandAction.ChipsStaged          -= OnChipsStaged;
			m_HandAction.ChipsTaked           -= OnChipsTaked;
			m_HandAction.Ended                -= OnActionEnded;
			m_HandAction.Stop();
		}

		if (m_Chips != null)
		{
			if (m_CurrentPass != null)
			{
				foreach (List<Chip> stack in m_CurrentPass.Stacks)
				{
					m_Chips.AddRange(stack);
				}
			}
			foreach (Chip chip in m_Chips)
			{
				if (chip.Valid())
				{
					chip.Utilize();
				}
			}
		}
		if (m_OnFinish != null)
		{
			m_OnFinish();
		}
	}

	/// <summary>
	/// Detaches each valid chip from its cell, walking from the top down, and returns them in their
	/// original order. Invalid chips are dropped from the result. The top and bottom chips get a
	/// label with the text for the whole list.
	/// </summary>
	private List<Chip> RemoveFromStack(List<Chip> _Chips)
	{
		if (_Chips == null || _Chips.Count < 1)
		{
			return new List<Chip>();
		}

		if (_Chips[0].Valid() && _Chips[0].Cell != null)
		{
			(_Chips[0].Cell as BaccaratCell).SyncChipStackAngles();
		}
		
		List<Chip> resChips = new List<Chip>();
		for (var i = _Chips.Count - 1; i >= 0; i--)
		{
			Chip chip = _Chips[i];
			if (chip.Valid())
			{
				chip.Invisible = false;
				if (i == _Chips.Count - 1 || i == 0)
				{
					chip.LabelDisabled = false;
					chip.SetText(m_Baccarat.ChipStore.GetTextForStackLabel(_Chips));
					chip.UpdateLabelPos();
				}

				if (chip.Cell != null)
				{
					chip.Cell.RemoveChip(chip);
				}
				// Inserting at index 0 while walking backwards restores the original bottom-to-top
				// order.
				resChips.Insert(0, chip);
			}
		}
		return resChips;
	}

	private void AddToRoot(List<Chip> _Chips)
	{
		foreach (Chip chip in _Chips)
		{
			chip.transform.parent = m_PlayerHands.ChipsRoot;
		}
	}

	private void InvokeOnTakeChips(BccCellType _Type, List<Chip> _Chips)
	{
		List<Chip> chips = _Chips == null ? new List<Chip>() : _Chips.ToList();
		if (m_OnTakeChips != null && chips.Count > 0)
		{
			m_OnTakeChips(_Type, chips);
		}
	}

	/// <summary>
	/// Returns a horizontal unit vector perpendicular to the direction from center to avatar.
	/// Example: a direction of (0,0,1) gives angleZ 0 and the result (1,0,0). A direction of
	/// (1,0,0) gives angleZ 90 and the result (0,0,-1). A negative x maps angleZ onto 180..360, so
	/// the full circle is covered.
	/// </summary>
	static private Vector3 GetAvatarNormal(Vector3 _Avatar, Vector3 _Center)
	{
		_Avatar.y    = 0;
		_Center.y    = 0;
		Vector3 toAvatar = (_Avatar - _Center).normalized;
		float  angleZ   = Mathf.Acos(toAvatar.z) * Mathf.Rad2Deg;    //   0 .. 180 degrees
		float  angleX   = Mathf.Asin(toAvatar.x) * Mathf.Rad2Deg;    // -90 .. 90
		if (angleX < 0)
		{
			angleZ = 360f - angleZ;
		}
		return Rotate(Vector3.right, -angleZ);
	}

	/// <summary>
	/// Measures both stacks' bottom chips against the axis perpendicular to the line from the
	/// dealer's top origin to the world origin. They are then ordered by the x component of that
	/// projection.
	/// </summary>
	private int StacksOrderComparsion(List<Chip> _A, List<Chip> _B)
	{
		Vector3 normal = GetAvatarNormal(Vector3.zero, m_DealerAnimator.TopOrigin());
		Vector3 aDist  = Vector3.Project(_A[0].transform.position - m_DealerAnimator.TopOrigin(), normal);
		Vector3 bDist  = Vector3.Project(_B[0].transform.position - m_DealerAnimator.TopOrigin(), normal);
		return aDist.x < bDist.x ? -1 : 1;
	}

	/// <summary>
	/// Rotates a vector within the XZ plane and discards y: x' = x·cos − z·sin and z' = x·sin +
	/// z·cos.
	/// </summary>
	static private Vector3 Rotate(Vector3 _Vector, float _Degree)
	{
		return new Vector3(_Vector.x * Mathf.Cos(_Degree * Mathf.Deg2Rad) - _Vector.z * Mathf.Sin(_Degree * Mathf.Deg2Rad), 0,
			_Vector.x * Mathf.Sin(_Degree * Mathf.Deg2Rad) + _Vector.z * Mathf.Cos(_Degree * Mathf.Deg2Rad));
	}

	private void InvokeTakeLast()
	{
		if (m_TakeLastInvoked)
		{
			return;
		}

		if (m_OnTakeLast != null)
		{
			m_OnTakeLast();
		}
		m_TakeLastInvoked = true;
	}

	/// <summary>
	/// Returns the type of the first chip's cell, or UNKNOWN if no chip has a cell. It is called
	/// before RemoveFromStack detaches the chips.
	/// </summary>
	private BccCellType TryGetType(List<Chip> _Chips)
	{
		BccCellType resultType = BccCellType.UNKNOWN;
		for (var i = 0; i < _Chips.Count; i++)
		{
			if (_Chips[i].Cell != null)
			{
				resultType = (_Chips[i].Cell as BaccaratCell).CellType;
				break;
			}
		}
		return resultType;
	}

	private void DisableShadows(List<Chip> _Chips)
	{
		foreach (Chip chip in _Chips)
		{
			if (chip.Valid())
			{
				chip.EnableShadow(false);
			}
		}
	}

	/// <summary>
	/// When true, chips sent back are only utilized and are not re-added to the tray.
	/// </summary>
	private bool IsCorrupted()
	{
		return m_Aborted || m_Player == null || !m_Player.InGame();
	}

	private void OnRetakingMoveFinished()
	{
		if (m_Chips.Count == 0)
		{
			return;
		}
		foreach (Chip chip in m_Chips)
		{
			chip.transform.parent = m_PrevParent;
		}
	}

	/// <summary>
	/// The first take of a pass makes the next queued pass current. Each event then takes one
	/// stack. Example: a pass with stacks A and B takes A on the first event, and on the second
	/// takes B and fires OnTakeLast.
	/// </summary>
	private void OnChipsTaked()
	{
		if (m_Passes.Count > 0 && m_CurrentPass == null)
		{
			m_CurrentPass = m_Passes[0];
			m_Passes.RemoveAt(0);	
		}

		if (m_CurrentPass == null)
		{
			return;
		}

		if (m_CurrentPass.Stacks.Count > 0)
		{
			List<Chip> chipStack = m_CurrentPass.Stacks[0];
			m_CurrentPass.Stacks.RemoveAt(0);
			BccCellType bccCellType = TryGetType(chipStack);
			List<Chip> removedChips = RemoveFromStack(chipStack);
			if (removedChips.Count > 0)
			{
				m_PrevParent = removedChips[0].transform.parent;
				// The new stack goes to the front, and every held chip is re-parented to the
				// hands' chip root with shadows off.
				m_Chips.InsertRange(0, removedChips);
			}
			AddToRoot(m_Chips);
			DisableShadows(m_Chips);
			InvokeOnTakeChips(bccCellType, removedChips);

			if (m_CurrentPass.Stacks.Count == 0)
			{
				InvokeTakeLast();	
			}
		}
	}

	/// <summary>
	/// When a bet request is pending, this creates chips of the requested types and discards the
	/// same number from the front of the hand. It corrects the amount and places the new chips in
	/// the request's cell. Otherwise it re-creates each held chip in the tray, utilizes the
	/// originals and clears the current pass, so the next take starts a new pass.
	/// </summary>
	private void OnChipsStaged()
	{
		if (m_CurrentPass != null && m_CurrentPass.BetRequests != null && m_CurrentPass.BetRequests.Count > 0)
		{
			BaccaratHumanPlayerMakeBet.BetRequest betRequest = m_CurrentPass.BetRequests[0];
			m_CurrentPass.BetRequests.RemoveAt(0);
			var                   chips         = new List<Chip>();
			foreach (ChipType type in betRequest.ChipTypes)
			{
				Chip chip = m_Baccarat.ChipStore.CreateChip(m_Player, type, false);
				chips.Add(chip);
			}

			if (m_Chips.Count > 0)
			{
				for (var i = 0; i < betRequest.ChipTypes.Count; i++)
				{
					Chip chip = m_Chips[0];
					m_Chips.RemoveAt(0);
					if (chip.Valid())
					{
						chip.Utilize();
					}
				}
			}

			long chipsSum = ChipMath.GetChipsAmount(m_Baccarat, chips);
			long delta    = betRequest.Amount - chipsSum;
			// Example: an Amount of 150 with created chips summing to 140 gives a delta of 10.
			// Adding it to the last chip makes the placed total 150.
			if (delta != 0 && chips.Count > 0)
			{
				chips[chips.Count - 1].Cost += delta;
			}

			foreach (Chip chip in chips)
			{
				betRequest.Cell.AddChip(m_Player.PlaceIndex, chip);
			}
		}
		else
		{
			foreach (Chip chip in m_Chips)
			{
				if (chip != null && !chip.InStore)
				{
					if (!IsCorrupted())
					{
						m_Tray.AddChipInTheEnd(m_Player, chip.Type, false, false);
					}
					chip.Utilize();
				}
			}
	 		m_Chips.Clear();
			m_CurrentPass = null;
		}
	}

	private void OnActionEnded()
	{
		// Pop only on a natural end. An external Stop already owns teardown.
		if (!m_Stopped)
		{
			Pop();
		}
	}

}
