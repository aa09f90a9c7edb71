/*
 * Drives one player's chips by queuing chip moves between the player's tray, hands and bet cells
 * as actions on the attached GameActionsPool. Awake finds the tray, hands, bet control and pool.
 * Init must follow Awake, since it passes the exchanger, providers and bets manager on to those
 * parts. Placing and cancelling bets goes through the hands when hands are usable, and otherwise
 * through direct chip-move animations. Every queued move gets a checker that makes it instant when
 * asked, or when this player isn't the one being shown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GameActions;
using UnityEngine;

namespace ChipsSystem
{
	/// <summary>
	/// Awake reads the pool with GetComponent, so the pool has to sit on the same object, and
	/// RequireComponent makes Unity add one.
	/// </summary>
	[RequireComponent(typeof(GameActionsPool))]
	public class PlayerAvatar : MonoBehaviour
	{
		/// <summary>
		/// Per-player pivots used for moves that involve several stacks, while shared timings and
		/// easing come from the ChipsAnimParams passed to Init.
		/// </summary>
		[SerializeField]
		private ChipsAnimPlayerParams m_PlayerAnimParams;

		[SerializeField]
		private bool m_UseHandsForBet = true;

		private ChipsAnimParams m_AnimParams;

		private PlayerHands m_Hands;

		private PlayerTray m_Tray;

		private GameActionsPool m_ActionsPool;

		private BetControl m_BetControl;

		private bool m_BetsState;

		private GameSoundStore m_SoundStore;

		private BetsManager m_BetsManager;

		public int ChipColor => m_Tray.ChipColor;

		public long TrayMoney { get; set; }

		public PlayerHands Hands => m_Hands;

		public PlayerTray Tray => m_Tray;

		public bool HasActions => !m_ActionsPool.IsEmpty;

		/// <summary>
		/// Hands are used only when enabled in the inspector and found in Awake. An active bet
		/// control takes over from them, while a missing bet control leaves them in use.
		/// </summary>
		private bool UseHands
		{
			get
			{
				if (m_UseHandsForBet && m_Hands != null)
				{
					if (!(m_BetControl != null))
					{
						return true;
					}
					return !m_BetControl.IsActive;
				}
				return false;
			}
		}

		/// <summary>
		/// m_Tray is used without a null check, so a PlayerTray must be among the active children.
		/// The bet control and hands are optional.
		/// </summary>
		public void Init(ChipsFactory _ChipsFactory, TrayMaster _Master, TouchScreen _Screen, GUICamera _Camera, IChipExchanger _Exchanger, IChipInfoProvider _ChipInfoProvider, BetsManager _BetsManager, GameSoundStore _SoundStore, ChipsAnimParams _AnimParams)
		{
			m_BetsManager = _BetsManager;
			m_SoundStore = _SoundStore;
			m_AnimParams = _AnimParams;
			m_Tray.Init(this, _ChipsFactory, _Master, _Exchanger, _ChipInfoProvider);
			if (m_BetControl != null)
			{
				m_BetControl.Init(_BetsManager, _Screen, _Camera, _ChipInfoProvider, this);
			}
			if (m_Hands != null)
			{
				m_Hands.Init(_SoundStore);
			}
		}

		public void RefreshTray()
		{
			m_Tray.Refresh();
		}

		/// <summary>
		/// The manager attach or detach follows the control's IsActive after SetActive, not _Bets
		/// itself.
		/// </summary>
		public void SetBetsState(bool _Bets)
		{
			m_BetsState = _Bets;
			if (!(m_BetControl == null))
			{
				m_BetControl.SetActive(m_BetsState);
				if (m_BetControl.IsActive)
				{
					m_BetsManager.AttachBetControl(m_BetControl);
				}
				else
				{
					m_BetsManager.DeattachBetControl(m_BetControl);
				}
			}
		}

		/// <summary>
		/// Resets the manager's control only while this player's bet control is active.
		/// </summary>
		public void ResetBetsState()
		{
			if (!(m_BetControl == null) && m_BetControl.IsActive)
			{
				m_BetsManager.ResetControl();
			}
		}

		public void Wait(float _Time)
		{
			m_ActionsPool.Add(new DelayAction(_Time));
		}

		public void AddAction(GameAction _Action)
		{
			m_ActionsPool.Add(_Action);
		}

		/// <summary>
		/// A null callback adds nothing to the pool.
		/// </summary>
		public void WaitForActionsEnds(Action _Action)
		{
			if (_Action != null)
			{
				AddAction(new CallbackAction(_Action));
			}
		}

		public void Clear()
		{
			SetBetsState(_Bets: false);
			TrayMoney = 0L;
			m_Tray.Clear();
			StopActions();
			ClearBets();
			m_BetsManager.ClearByOwner(this);
		}

		public void ClearBets()
		{
			m_BetsManager.ClearByOwner(this);
		}

		public void StopActions()
		{
			m_ActionsPool.Reset();
		}

		public void SetBetControlChip(ChipType _Type)
		{
			if (m_BetControl != null)
			{
				m_BetControl.Selected = _Type;
			}
		}

		/// <summary>
		/// A ChipColor above 0 is lowered by one before the switch, so 2 to 5 pick cases 1 to 4.
		/// Values of 0 or 1, negatives and anything above 5 all fall to the default.
		/// </summary>
		public Color GetBetColor()
		{
			switch ((ChipColor > 0) ? (ChipColor - 1) : ChipColor)
			{
			case 1:
				return new Color(0f, 0.7019608f, 0f);
			case 2:
				return new Color(0f, 0.63529414f, 1f);
			case 3:
				return new Color(1f, 0.5647059f, 0f);
			case 4:
				return new Color(0.8f, 0f, 1f);
			default:
				return new Color(0.9490196f, 0.06666667f, 0.21960784f);
			}
		}

		/// <summary>
		/// The hands path moves one stack entry. Otherwise chips move straight from the tray to the
		/// cell's stack with duration and easing from m_AnimParams and the chip-on-chips sound.
		/// </summary>
		public void CreateBetFromTray(BetInfo _Bet, bool _Instant)
		{
			if (_Bet != null)
			{
				if (UseHands)
				{
					ChipsTrayToStackHandAction action = new ChipsTrayToStackHandAction(this, m_Hands, m_Tray, new List<StackActionInfo>
					{
						new StackActionInfo(_Bet.Cell.ChipStack, _Bet.Amount)
					}, GetInstantChecker(_Instant));
					AddAction(action);
				}
				else
				{
					ChipsMoveExtendableAction action = new ChipsMoveExtendableAction(this, _Bet.Amount, m_Tray, _Bet.Cell.ChipStack, GetInstantChecker(_Instant), m_AnimParams.CreateBetFromTrayChipMoveDuration, EaseFunction.FromType(m_AnimParams.CreateBetFromTrayFunction), OnPlayChipToStackSound);
					AddAction(action);
				}
			}
		}

		/// <summary>
		/// Moves several bets in one action, using the player's pivot and the stack and chip
		/// delays. A null or empty list queues nothing.
		/// </summary>
		public void CreateBetsFromTray(List<BetInfo> _Bets, bool _Instant)
		{
			if (_Bets != null && _Bets.Count > 0)
			{
				ChipsTrayToStacksMoveAction action = new ChipsTrayToStacksMoveAction(this, _Bets, m_Tray, GetInstantChecker(_Instant), m_PlayerAnimParams.CreateBetsFromTrayReferencePivot, m_AnimParams.CreateBetsFromTrayStackDelay, m_AnimParams.CreateBetsFromTrayChipDelay, m_AnimParams.CreateBetsFromTrayChipMoveDuration, EaseFunction.FromType(m_AnimParams.CreateBetsFromTrayFunction), OnPlayChipToStackSound);
				AddAction(action);
			}
		}

		/// <summary>
		/// Has no hands path. Start and finish callbacks go to the stack-to-stack move itself.
		/// </summary>
		public void CreateBetFromStack(BetInfo _Bet, ChipStack _Source, bool _Instant, Action _OnStart = null, Action _OnFinish = null)
		{
			if (_Bet != null && !(_Source == null))
			{
				ChipsStackToStackMoveAction action = new ChipsStackToStackMoveAction(this, _Bet.Amount, _Source, _Bet.Cell.ChipStack, GetInstantChecker(_Instant), _OnStart, _OnFinish);
				AddAction(action);
			}
		}

		/// <summary>
		/// Mirrors CreateBetFromTray in the opposite direction and uses the tray sound.
		/// </summary>
		public void CancelBetToTray(BetInfo _Bet, bool _Instant)
		{
			if (_Bet != null)
			{
				if (UseHands)
				{
					ChipsStackToTrayHandAction action = new ChipsStackToTrayHandAction(this, m_Hands, m_Tray, new List<StackActionInfo>
					{
						new StackActionInfo(_Bet.Cell.ChipStack, _Bet.Amount)
					}, GetInstantChecker(_Instant));
					AddAction(action);
				}
				else
				{
					ChipsMoveExtendableAction action = new ChipsMoveExtendableAction(this, _Bet.Amount, _Bet.Cell.ChipStack, m_Tray, GetInstantChecker(_Instant), m_AnimParams.CancelBetFromTrayChipMoveDuration, EaseFunction.FromType(m_AnimParams.CancelBetFromTrayFunction), OnPlayChipToTraySound);
					AddAction(action);
				}
			}
		}

		public void CancelBetsToTray(List<BetInfo> _Bets, bool _Instant)
		{
			if (_Bets != null && _Bets.Count > 0)
			{
				ChipsStacksToTrayMoveAction action = new ChipsStacksToTrayMoveAction(this, _Bets, m_Tray, GetInstantChecker(_Instant), m_PlayerAnimParams.CancelBetsToTrayReferencePivot, m_AnimParams.CancelBetsToTrayStackDelay, m_AnimParams.CancelBetsToTrayChipDelay, m_AnimParams.CancelBetsToTrayChipMoveDuration, EaseFunction.FromType(m_AnimParams.CancelBetsToTrayFunction), OnPlayChipToTraySound);
				AddAction(action);
			}
		}

		/// <summary>
		/// _DisableHands forces moves per stack even when hands are usable. In that path _OnStart
		/// and _OnFinish are queued as callbacks before and after one ChipsMoveAction per stack.
		/// </summary>
		public void MoveStacksToTray(List<StackActionInfo> _Stacks, bool _Instant, bool _DisableHands = false, Action _OnStart = null, Action _OnFinish = null)
		{
			if (_Stacks != null && _Stacks.Count > 0)
			{
				if (UseHands && !_DisableHands)
				{
					ChipsStackToTrayHandAction action = new ChipsStackToTrayHandAction(this, Hands, m_Tray, new List<StackActionInfo>(_Stacks), GetInstantChecker(_Instant), _OnStart, _OnFinish);
					AddAction(action);
					return;
				}
				AddAction(new CallbackAction(_OnStart));
				foreach (StackActionInfo _Stack in _Stacks)
				{
					ChipsMoveAction action = new ChipsMoveAction(this, _Stack.Amount, _Stack.ChipStack, m_Tray, GetInstantChecker(_Instant), null, null, OnPlayChipToTraySound);
					AddAction(action);
				}
				AddAction(new CallbackAction(_OnFinish));
			}
		}

		/// <summary>
		/// Makes each cell hold exactly the wanted amount of this player's chips. If a cell holds
		/// 70 and 50 is wanted, 20 goes back to the tray. If it holds 30 and 50 is wanted, 20 more
		/// is placed. Cells that already match are left alone, and returns are queued before new
		/// bets.
		/// </summary>
		public void ValidateCells(Dictionary<Cell, long> _AmountByCell, bool _Instant)
		{
			if (_AmountByCell == null || _AmountByCell.Count <= 0)
			{
				return;
			}
			List<BetInfo> newBets = new List<BetInfo>();
			List<BetInfo> returnedBets = new List<BetInfo>();
			foreach (KeyValuePair<Cell, long> item in _AmountByCell)
			{
				Cell _Cell = item.Key;
				long excessAmount = _Cell.ChipStack.GetTotalCostByOwner(this) - item.Value;
				if (excessAmount > 0)
				{
					returnedBets.Add(new BetInfo(_Cell, excessAmount));
				}
				else if (excessAmount < 0)
				{
					newBets.Add(new BetInfo(_Cell, -excessAmount));
				}
			}
			if (returnedBets.Count > 0)
			{
				if (UseHands)
				{
					ChipsStackToTrayHandAction action = new ChipsStackToTrayHandAction(this, m_Hands, m_Tray, returnedBets.Select((BetInfo _BetInfo) => new StackActionInfo(_BetInfo.Cell.ChipStack, _BetInfo.Amount)).ToList(), GetInstantChecker(_Instant));
					AddAction(action);
				}
				else
				{
					CancelBetsToTray(returnedBets, _Instant);
				}
			}
			if (newBets.Count <= 0)
			{
				return;
			}
			if (UseHands)
			{
				ChipsTrayToStackHandAction action = new ChipsTrayToStackHandAction(this, m_Hands, m_Tray, newBets.Select((BetInfo _BetInfo) => new StackActionInfo(_BetInfo.Cell.ChipStack, _BetInfo.Amount)).ToList(), GetInstantChecker(_Instant));
				AddAction(action);
			}
			else
			{
				CreateBetsFromTray(newBets, _Instant);
			}
		}

		/// <summary>
		/// Sound is skipped when no sound store was given. Moves to the table pass the
		/// chips-on-table count, and moves to the tray pass the chips-in-hand count.
		/// </summary>
		private void OnPlayChipToStackSound(Vector3 _Position, ChipsCountInfo _ChipsCountInfo)
		{
			if (m_SoundStore != null)
			{
				m_SoundStore.PutChipOnChipsSound(_ChipsCountInfo.ChipsOnTable, _Position);
			}
		}

		private void OnPlayChipToTraySound(Vector3 _Position, ChipsCountInfo _ChipsCountInfo)
		{
			if (m_SoundStore != null)
			{
				m_SoundStore.PutChipsInTraySound(_ChipsCountInfo.ChipsInHandCount, _Position);
			}
		}

		/// <summary>
		/// The condition is checked each time the delegate is called, not when the move is queued.
		/// So a change of shown player or of ShowAllPlayers also affects moves already queued.
		/// </summary>
		private Func<bool> GetInstantChecker(bool _Instant)
		{
			return () => _Instant || (!m_BetsManager.ShowAllPlayers && m_BetsManager.PlayerShown != this);
		}

		/// <summary>
		/// Hands and bet control are also searched on inactive children, but the tray only on
		/// active ones.
		/// </summary>
		private void Awake()
		{
			m_Tray = GetComponentInChildren<PlayerTray>();
			m_Hands = GetComponentInChildren<PlayerHands>(true);
			m_BetControl = GetComponentInChildren<BetControl>(true);
			m_ActionsPool = GetComponent<GameActionsPool>();
		}
	}
}
