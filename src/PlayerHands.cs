/*
 * Drives a table avatar's animated hands for chip and card gestures. PlayerHands is the
 * MonoBehaviour shell: Awake builds a PlayerHandsCore, and Update, LateUpdate and the
 * animation-event methods forward to it. HandAction subclasses, made by the Get…Action factories
 * over that shared core, bracket a gesture with Start and Stop, which reset the core and toggle
 * its game object. The core owns the Animator, a cloned hands material faded through its alpha, a
 * regrip layer weight tweened by coroutines, and a queue of hand moves applied one at a time in
 * LateUpdate.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using UnityEngine;
using Component = UnityEngine.Component;
using Rect = UnityEngine.Rect;

/// <summary>
/// Base for one hand gesture over a shared core. Start and Stop do nothing when repeated, because
/// m_Started guards them. Subclasses supply the event wiring (Subscribe/Unsubscribe) and the
/// gesture itself (StartImpl/StopImpl).
/// </summary>
public abstract class HandAction
{
	private readonly PlayerHands.PlayerHandsCore m_Hands;

	private bool m_Started;

	/// <summary>
	/// These two functions feed ChipsCountInfo. They are never null, because the setters substitute
	/// a default that returns 0.
	/// </summary>
	private Func<int> m_GetChipsCountInHand;

	private Func<int> m_GetChipsCountOnTable;

	protected PlayerHands.PlayerHandsCore Hands
	{
		get
		{
			return m_Hands;
		}
	}

	public event Action Started;

	public event Action Ended;

	protected HandAction(PlayerHands.PlayerHandsCore _Hands)
	{
		m_Hands = _Hands;

		SetChipsCountInHandFunction(DefaultGetChipsCountFunction);
		SetChipsCountOnTableFunction(DefaultGetChipsCountFunction);
	}

	public void Start()
	{
		if (m_Started)
		{
			return;
		}

		m_Started = true;

		// The object is activated and reset before Subscribe, so handlers attach to a core whose
		// earlier queued moves, pending events and fades are gone.
		Hands.SetActive(true);
		Hands.Reset();

		Subscribe();

		if (Started != null)
		{
			Started();
		}

		// Started fires before StartImpl, so listeners hear of the start before the first
		// animation or move is issued.
		StartImpl();
	}

	public void Stop()
	{
		if (!m_Started)
		{
			return;
		}

		m_Started = false;

		// Teardown runs roughly in the reverse order of Start. Handlers are detached before
		// StopImpl and the reset. The chip functions go back to the zero default, so the next
		// action does not inherit them.
		Unsubscribe();

		StopImpl();

		SetChipsCountInHandFunction(DefaultGetChipsCountFunction);
		SetChipsCountOnTableFunction(DefaultGetChipsCountFunction);

		Hands.Reset();
		Hands.SetActive(false);

		if (Ended != null)
		{
			// Ended fires last, after the object has been deactivated.
			Ended();
		}
	}

	public void SetChipsCountInHandFunction([CanBeNull] Func<int> _Function)
	{
		// Passing null restores the default, which reports 0 chips.
		m_GetChipsCountInHand = _Function ?? DefaultGetChipsCountFunction;
	}

	public void SetChipsCountOnTableFunction([CanBeNull] Func<int> _Function)
	{
		m_GetChipsCountOnTable = _Function ?? DefaultGetChipsCountFunction;
	}

	protected void FadeShow()
	{
		// Without FadeInTime, the core's default fade of DEFAULT_FADING_TIME (0.25 s) applies;
		// FadeHide works the same way.
		if (FadeInTime.HasValue)
		{
			Hands.FadeShow(FadeInTime.Value);
		}
		else
		{
			Hands.FadeShow();
		}
	}

	protected void FadeHide()
	{
		if (FadeOutTime.HasValue)
		{
			Hands.FadeHide(FadeOutTime.Value);
		}
		else
		{
			Hands.FadeHide();
		}
	}

	[CanBeNull]
	public float? FadeInTime
	{
		get; 
		set;
	}

	[CanBeNull]
	public float? FadeOutTime
	{
		get;
		set;
	}

	protected void UpdateChipsCount()
	{
		// Both counts are read fresh on each call. Play3DSound later uses these stored counts when
		// it builds track names.
		Hands.ChipsCountInfo.Update(m_GetChipsCountInHand(), m_GetChipsCountOnTable());
	}

	protected abstract void Subscribe();
	protected abstract void StartImpl();
	protected abstract void Unsubscribe();
	protected abstract void StopImpl();

	private static int DefaultGetChipsCountFunction()
	{
		return 0;
	}
}

public class PlayerHands : MonoBehaviour
{
	/// <summary>
	/// These public methods have no callers in the shown code. Unity reaches such methods by name,
	/// for example from animation events, and each one only forwards to the core.
	/// </summary>
	[UsedImplicitly]
	public void Play3DSound(string _Track)
	{
		m_PlayerHandsCore.Play3DSound(_Track);
	}

	[UsedImplicitly]
	public void Play2DSound(string _Track)
	{
		m_PlayerHandsCore.Play2DSound(_Track);
	}

	[UsedImplicitly]
	public void OnAnimationAfterTransition()
	{
		m_PlayerHandsCore.OnAnimationAfterTransition();
	}

	[UsedImplicitly]
	public void OnAnimationTakeChips()
	{
		m_PlayerHandsCore.OnAnimationTakeChips();
	}

	[UsedImplicitly]
	public void OnAnimationStageChips()
	{
		m_PlayerHandsCore.OnAnimationStageChips();
	}

	[UsedImplicitly]
	public void OnAnimationTakeCard(int _Index)
	{
		m_PlayerHandsCore.OnAnimationTakeCard(_Index);
	}

	[UsedImplicitly]
	public void OnAnimationPlaceCard(int _Index)
	{
		m_PlayerHandsCore.OnAnimationPlaceCard(_Index);
	}

	[UsedImplicitly]
	public void OnAnimationFinished()
	{
		m_PlayerHandsCore.OnAnimationFinished();
	}

	public const int HAND_LIMIT = 10;

	private const float DEFAULT_FADING_TIME = 0.25f;

	private const float DEFAULT_REGRIP_TIME = 0.15f;

	/// <summary>
	/// Created in Awake, so every member that forwards to it requires Awake to have run first.
	/// </summary>
	private PlayerHandsCore m_PlayerHandsCore;

	[SerializeField]
	private bool m_LeftHanded;

	[SerializeField]
	private List<SkinnedMeshRenderer> m_SkinnedMeshCards;

	public Transform ChipsRoot
	{
		get
		{
			return m_PlayerHandsCore.ChipsRoot;
		}
	}

	public bool LeftHanded
	{
		get
		{
			return m_LeftHanded;
		}
	}

	private void Update()
	{
		m_PlayerHandsCore.Update();
	}

	void LateUpdate()
	{
		m_PlayerHandsCore.LateUpdate();
	}

	private void Awake()
	{
		// The core reads LeftHanded, the Animator and the child roots once here. Changing
		// m_LeftHanded after Awake therefore does not switch the core's hand.
		m_PlayerHandsCore = new PlayerHandsCore(this, m_SkinnedMeshCards);
	}

	public void Init(GameSoundStore _SoundStore)
	{
		m_PlayerHandsCore.Init(_SoundStore);
	}

	public HandMakeBetAction GetMakeBetAction(Vector3 _StartPosition, IEnumerable<Vector3> _TargetPositions, Func<Vector3, Vector3, float, Vector3> _MoveFunction)
	{
		return new HandMakeBetAction(m_PlayerHandsCore, _StartPosition, _TargetPositions, _MoveFunction);
	}

	public HandTakeBetAction GetTakeBetAction(IEnumerable<IEnumerable<HandTakeBetAction.StackPositionInfo>> _BetPositions, Func<Vector3> _GetTargetPosition)
	{
		return new HandTakeBetAction(m_PlayerHandsCore, _BetPositions, _GetTargetPosition);
	}

	public HandTurnCardsAction GetHandTurnCardsAction(int _CardCount, Vector3 _RightClosedCardPosition, Vector3 _LeftOpenedCardPosition)
	{
		return new HandTurnCardsAction(m_PlayerHandsCore, _CardCount, _RightClosedCardPosition, _LeftOpenedCardPosition);
	}

	public void Reset()
	{
		m_PlayerHandsCore.Reset();
	}

	/// <summary>
	/// Snapshot of one move step: which root moved, where it ended up, and whether the move is
	/// complete.
	/// </summary>
	private struct MoveResult
	{
		private readonly Transform m_Root;

		private readonly Vector3 m_Position;

		private readonly bool m_MoveEnded;

		public Transform Root
		{
			get
			{
				return m_Root;
			}
		}

		public Vector3 Position
		{
			get
			{
				return m_Position;
			}
		}

		public bool MoveEnded
		{
			get
			{
				return m_MoveEnded;
			}
		}

		public MoveResult(Transform _Root, Vector3 _Position, bool _MoveEnded)
		{
			m_Root = _Root;
			m_Position = _Position;
			m_MoveEnded = _MoveEnded;
		}
	}

	/// <summary>
	/// One queued tween of a root transform towards a fixed target over a fixed duration.
	/// </summary>
	private class MoveDescription
	{
		private readonly Transform m_Root;

		private Vector3 m_StartPosition;

		private readonly Vector3 m_TargetPosition;

		private readonly float m_MoveDuration;

		/// <summary>
		/// Stays negative until the first Move call; that marks the move as not yet begun.
		/// </summary>
		private float m_MoveStartTime = -1f;

		private readonly Func<Vector3, Vector3, float, Vector3> m_MoveFunction;

		private readonly Action<Vector3, float> m_OnMoved;

		public MoveDescription(Transform _Root, Vector3 _TargetPosition, float _MoveDuration, Func<Vector3, Vector3, float, Vector3> _MoveFunction = null, Action<Vector3, float> _OnMoved = null)
		{
			m_Root = _Root;
			m_TargetPosition = _TargetPosition;
			m_MoveDuration = _MoveDuration;
			// Without a move function, the hand travels in a straight line through Vector3.Lerp.
			m_MoveFunction = (_MoveFunction == null) ? Vector3.Lerp : _MoveFunction;
			m_OnMoved = _OnMoved;
		}

		public MoveResult Move()
		{
			// A zero or negative duration completes in a single step at the target.
			if (m_MoveDuration <= 0f)
			{
				return InstantMove();
			}

			// The start position and time are captured on the first Move, not at construction. A
			// queued move therefore starts from wherever the previous move left the hand.
			if (m_MoveStartTime < 0f)
			{
				m_StartPosition = m_Root.position;
				m_MoveStartTime = Time.time;
			}

			// Progress is clamped to 0..1. With a 0.5 s duration, 0.25 s after the first step
			// gives t = 0.5; from 0.5 s on, t stays 1 and the move reports ended.
			var t = Mathf.Clamp01((Time.time - m_MoveStartTime) / m_MoveDuration);
			m_Root.position = m_MoveFunction(m_StartPosition, m_TargetPosition, t);

			if (m_OnMoved != null)
			{
				m_OnMoved(m_Root.position, t);
			}

			var moveEnded = Mathf.Approximately(t, 1f);
			return new MoveResult(m_Root, m_Root.position, moveEnded);
		}

		public MoveResult InstantMove()
		{
			// Jumps straight to the target and reports progress 1 to the callback, so a listener
			// sees the final state even when the tween is skipped.
			m_Root.position = m_TargetPosition;
			if (m_OnMoved != null)
			{
				m_OnMoved(m_Root.position, 1f);
			}

			return new MoveResult(m_Root, m_Root.position, true);
		}
	}

	public class PlayerHandsCore
	{
		/// <summary>
		/// Callbacks raised by animation events; they run and are cleared on the next Update rather
		/// than during the Animator's event dispatch.
		/// </summary>
		private readonly List<Action> m_UpdateActions = new List<Action>();

		private readonly PlayerHands m_PlayerHands;

		private readonly Animator m_Animator;

		private readonly List<SkinnedMeshRenderer> m_SkinnedMeshCards;

		/// <summary>
		/// The running regrip tween, or null when none runs. It is stored so that a new regrip can
		/// stop the old one.
		/// </summary>
		private IEnumerator m_RegripCoroutine;

		/// <summary>
		/// Cached weight of the regrip layer: layer 1 when right-handed, layer 2 when left-handed.
		/// </summary>
		private float m_CurrentRegrip;

		private IEnumerator m_FadingCoroutine;

		private readonly Material m_HandsMaterial;

		/// <summary>
		/// Working copy of the material's _DiffuseColor. Only its alpha changes, and the whole
		/// colour is written back.
		/// </summary>
		private Color m_DiffuseColor;

		private readonly ChipsCountInfo m_ChipsCountInfo = new ChipsCountInfo();

		private readonly Queue<MoveDescription> m_MoveQueue = new Queue<MoveDescription>();

		private MoveDescription m_CurrentMove;

		/// <summary>
		/// The last result of the current or just-finished move, re-applied at the start of every
		/// LateUpdate until Reset clears it.
		/// </summary>
		private MoveResult? m_MoveResult;

		public bool LeftHanded
		{
			get;
			private set;
		}

		public Transform Root
		{
			get
			{
				return LeftHanded ? RootLeft : RootRight;
			}
		}

		public Transform RootLeft
		{
			get;
			private set;
		}

		public Transform RootRight
		{
			get;
			private set;
		}

		public Transform ChipsRoot
		{
			get
			{
				// The first child of the active root serves as the chips anchor.
				return Root.GetChild(0);
			}
		}

		public GameSoundStore SoundStore
		{
			get;
			private set;
		}

		public bool IsRegripActive
		{
			get
			{
				return m_RegripCoroutine != null;
			}
		}

		public ChipsCountInfo ChipsCountInfo
		{
			get
			{
				return m_ChipsCountInfo;
			}
		}

		public bool TakeAfterTake
		{
			get
			{
				return m_Animator.GetBool("TakeAfterTake");
			}
			set
			{
				m_Animator.SetBool("TakeAfterTake", value);
			}
		}

		public event Action OnTakeChips;
		public event Action OnStageChips;
		public event Action OnAfterTransition;
		public event Action OnFinished;
		public event Action<int> OnTakeCard;
		public event Action<int> OnPlaceCard;

		public PlayerHandsCore(PlayerHands _PlayerHands, List<SkinnedMeshRenderer> _SkinnedMeshCards)
		{
			m_PlayerHands = _PlayerHands;

			LeftHanded = _PlayerHands.LeftHanded;
			m_Animator = _PlayerHands.GetComponent<Animator>();

			RootLeft = _PlayerHands.transform.Find("RootAnim_L");
			RootRight = _PlayerHands.transform.Find("RootAnim_R");

			#region Hands shader hack
			var handAnchorLeft = _PlayerHands.transform.Find("AvatarHand_L");
			var playerRendererLeft = handAnchorLeft.GetComponent<SkinnedMeshRenderer>();

			var handAnchorRight = _PlayerHands.transform.Find("AvatarHand_R");
			var playerRendererRight = handAnchorRight.GetComponent<SkinnedMeshRenderer>();

			m_HandsMaterial = playerRendererLeft.material; // Cloned Material, which used only for current player
			// With the right renderer sharing the left's instance, a single SetColor fades both
			// hands together.
			playerRendererRight.sharedMaterial = m_HandsMaterial; // Set to right hands cloned Material
			m_DiffuseColor = m_HandsMaterial.GetColor("_DiffuseColor");
			#endregion

			// Seeded from the Animator, so SetRegrip's equality shortcut compares against the real
			// layer weight.
			m_CurrentRegrip = GetRegrip();

			m_SkinnedMeshCards = _SkinnedMeshCards;
			
			// The hands start inactive; HandAction.Start activates them.
			SetActive(false);
		}

		public void Update()
		{
			// ToList copies the list first, so a callback that queues another event does not
			// change the collection being enumerated; the list is emptied afterwards.
			m_UpdateActions.Where(_Action => _Action != null).ToList().ForEach(_Action => _Action());
			m_UpdateActions.Clear();
		}

		/// <summary>
		/// LateUpdate runs after Unity's animation step, so positions written here override the
		/// pose the Animator produced this frame.
		/// </summary>
		public void LateUpdate()
		{
			// 1. Set position
			if (m_MoveResult.HasValue)
			{
				// Re-applying last frame's result keeps the hand at its tweened spot after the
				// Animator has moved it again.
				if (RootLeft == m_MoveResult.Value.Root)
				{
					RootLeft.position = m_MoveResult.Value.Position;
				}
				else
				if (RootRight == m_MoveResult.Value.Root)
				{
					RootRight.position = m_MoveResult.Value.Position;
				}
			}

			// 2. Try take next move
			if (m_CurrentMove == null && m_MoveQueue.Count > 0)
			{
				// A move is taken only once the previous one has ended, so queued moves run
				// strictly in order.
				m_CurrentMove = m_MoveQueue.Dequeue();
			}

			// 3. Move
			if (m_CurrentMove != null)
			{
				m_MoveResult = m_CurrentMove.Move();
				if (m_MoveResult.Value.MoveEnded)
				{
					// Its final result stays in m_MoveResult, so the hand keeps being held at the
					// target on later frames.
					m_CurrentMove = null;
				}
			}
		}

		public void Init(GameSoundStore _SoundStore)
		{
			SoundStore = _SoundStore;
		}

		public void Reset()
		{
			m_UpdateActions.Clear();

			TakeAfterTake = false;

			m_Animator.speed = 1;
			m_Animator.StopPlayback();

			// Zero-time FadeHide and CloseHand set alpha and regrip at once, and they stop any
			// fade or regrip coroutine still running.
			FadeHide(0);
			CloseHand(0);

			// Clearing m_MoveResult also ends the per-frame holding of the last move position.
			m_MoveQueue.Clear();
			m_CurrentMove = null;
			m_MoveResult = null;

			ChipsCountInfo.Reset();

			// All hand card meshes are hidden, so no card from an earlier gesture stays visible.
			foreach (var card in m_SkinnedMeshCards)
			{
				card.enabled = false;
			}
		}

		public void SetActive(bool _Value)
		{
			m_PlayerHands.gameObject.SetActive(_Value);
		}

		#region Animation

		public void PauseAnimation()
		{
			m_Animator.speed = 0;
		}

		public void ResumeAnimation()
		{
			m_Animator.speed = 1;
		}

		public void PlayMakeBet()
		{
			// The clip name gets an L or R suffix, for example PlayerMakeBetR for a right-handed
			// avatar. Playback restarts from normalized time 0 on layer 0.
			m_Animator.Play("PlayerMakeBet" + (LeftHanded ? "L" : "R"), 0, 0f);
		}

		public void PlayTakeBet()
		{
			m_Animator.Play("PlayerTakeChips" + (LeftHanded ? "L" : "R"), 0, 0f);
		}

		public void PlayTurnCards()
		{
			m_Animator.Play("TurnCards", 0, 0f);
		}

		#endregion

		#region Regrip

		public void OpenHand(float _MaxWidth, float _Time = DEFAULT_REGRIP_TIME)
		{
			Regrip(_MaxWidth, _Time);
		}

		/// <summary>
		/// A single coroutine opens to _MaxWidth and then closes to 0, so the close never starts
		/// before the open finishes.
		/// </summary>
		public void OpenAndCloseHand(float _MaxWidth, float _OpenTime = DEFAULT_REGRIP_TIME, float _CloseTime = DEFAULT_REGRIP_TIME)
		{
			StopRegripCoroutine();

			m_PlayerHands.StartCoroutine(m_RegripCoroutine = RegripCoroutine(_MaxWidth, _OpenTime, _CloseTime));
		}

		public void CloseHand(float _Time = DEFAULT_REGRIP_TIME)
		{
			Regrip(0, _Time);
		}

		void Regrip(float _Width, float _Time)
		{
			StopRegripCoroutine();

			// A zero time applies the weight at once; otherwise a coroutine tweens it from the
			// current weight.
			if (_Time <= 0)
			{
				SetRegrip(_Width);
			}
			else
			{
				m_PlayerHands.StartCoroutine(m_RegripCoroutine = RegripCoroutine(_Width, _Time));
			}
		}

		void SetRegrip(float _Weight)
		{
			// The equality skip avoids a redundant Animator call. The coroutine loops need
			// m_CurrentRegrip to reach the target exactly.
			if (_Weight.Equals(m_CurrentRegrip))
			{
				return;
			}

			m_CurrentRegrip = _Weight;
			m_Animator.SetLayerWeight(LeftHanded ? 2 : 1, m_CurrentRegrip);
		}

		float GetRegrip()
		{
			if (LeftHanded)
			{
				return m_Animator.GetLayerWeight(2);
			}

			return m_Animator.GetLayerWeight(1);
		}

		void StopRegripCoroutine()
		{
			if (m_RegripCoroutine != null)
			{
				m_PlayerHands.StopCoroutine(m_RegripCoroutine);
			}

			m_RegripCoroutine = null;
		}

		/// <summary>
		/// Loops once per frame until the weight equals the target exactly. GetValue returns the
		/// target once the weight is within Approximately or t passes 1, so the loop ends. From 0
		/// to 1 with a 0.15 s time, the weight is 0.5 after 0.075 s.
		/// </summary>
		IEnumerator RegripCoroutine(float _Weight, float _Time)
		{
			float startRegrip = m_CurrentRegrip;
			float startTime = Time.time;
			// The target is clamped because GetValue clamps its output; an unclamped target of 2
			// could never be met.
			float targetRegrip = Mathf.Clamp01(_Weight);

			while (!targetRegrip.Equals(m_CurrentRegrip))
			{
				var weight = GetValue(m_CurrentRegrip, startRegrip, targetRegrip, startTime, _Time);
				SetRegrip(weight);
				yield return null;
			}

			// Cleared on natural completion, so IsRegripActive turns false.
			m_RegripCoroutine = null;
		}

		IEnumerator RegripCoroutine(float _Weight, float _OpenTime, float _CloseTime)
		{
			// Open
			{
				float startRegrip = m_CurrentRegrip;
				float startTime = Time.time;
				float targetRegrip = Mathf.Clamp01(_Weight);

				while (!targetRegrip.Equals(m_CurrentRegrip))
				{
					var weight = GetValue(m_CurrentRegrip, startRegrip, targetRegrip, startTime, _OpenTime);
					SetRegrip(weight);
					yield return null;
				}
			}

			// Close
			{
				float startRegrip = m_CurrentRegrip;
				float startTime = Time.time;
				float targetRegrip = 0;

				while (!targetRegrip.Equals(m_CurrentRegrip))
				{
					var weight = GetValue(m_CurrentRegrip, startRegrip, targetRegrip, startTime, _CloseTime);
					SetRegrip(weight);
					yield return null;
				}
			}

			m_RegripCoroutine = null;
		}

		#endregion

		#region Fading

		public void FadeShow(float _Time = DEFAULT_FADING_TIME)
		{
			Fade(1, _Time);
		}

		public void FadeHide(float _Time = DEFAULT_FADING_TIME)
		{
			Fade(0, _Time);
		}

		void Fade(float _Alpha, float _Time = DEFAULT_FADING_TIME)
		{
			StopFadingCoroutine();

			// A zero time sets the alpha at once; otherwise a coroutine fades it from the current
			// alpha.
			if (_Time <= 0)
			{
				SetAlpha(_Alpha);
			}
			else
			{
				m_PlayerHands.StartCoroutine(m_FadingCoroutine = FadingCoroutine(_Alpha, _Time));
			}
		}

		void StopFadingCoroutine()
		{
			if (m_FadingCoroutine != null)
			{
				m_PlayerHands.StopCoroutine(m_FadingCoroutine);
			}

			m_FadingCoroutine = null;
		}

		IEnumerator FadingCoroutine(float _Alpha, float _Time)
		{
			float startTime = Time.time;
			float startAlpha = m_DiffuseColor.a;
			float targetAlpha = Mathf.Clamp01(_Alpha);

			// Same exact-equality loop as the regrip coroutines. Here the alpha comes from
			// m_DiffuseColor, which SetAlpha updates.
			while (!m_DiffuseColor.a.Equals(targetAlpha))
			{
				var alpha = GetValue(m_DiffuseColor.a, startAlpha, targetAlpha, startTime, _Time);
				SetAlpha(Mathf.Clamp01(alpha));
				yield return null;
			}

			m_FadingCoroutine = null;
		}

		void SetAlpha(float _Value)
		{
			if (m_DiffuseColor.a.Equals(_Value))
			{
				return;
			}

			m_DiffuseColor.a = _Value;
			// Writing to the shared cloned material changes both hands and leaves other players'
			// material untouched.
			m_HandsMaterial.SetColor("_DiffuseColor", m_DiffuseColor);
		}
		#endregion

		#region Movement

		public void MoveHandTo(Vector3 _Position, float _Duration, Func<Vector3, Vector3, float, Vector3> _MoveFunction = null, Action<Vector3, float> _OnMoved = null)
		{
			// Root follows the handedness fixed at construction; MoveLeftHandTo and
			// MoveRightHandTo address one specific hand.
			m_MoveQueue.Enqueue(new MoveDescription(Root, _Position, _Duration, _MoveFunction, _OnMoved));
		}

		public void MoveLeftHandTo(Vector3 _Position, float _Duration, Func<Vector3, Vector3, float, Vector3> _MoveFunction = null, Action<Vector3, float> _OnMoved = null)
		{
			m_MoveQueue.Enqueue(new MoveDescription(RootLeft, _Position, _Duration, _MoveFunction, _OnMoved));
		}

		public void MoveRightHandTo(Vector3 _Position, float _Duration, Func<Vector3, Vector3, float, Vector3> _MoveFunction = null, Action<Vector3, float> _OnMoved = null)
		{
			m_MoveQueue.Enqueue(new MoveDescription(RootRight, _Position, _Duration, _MoveFunction, _OnMoved));
		}

		/// <summary>
		/// Snaps only the current move to its target; moves still queued run on later frames.
		/// </summary>
		public void InstantFinishMove()
		{
			if (m_CurrentMove != null)
			{
				m_MoveResult = m_CurrentMove.InstantMove();
			}

			m_CurrentMove = null;
		}

		#endregion

		#region Cards 

		public void LinkCard([CanBeNull] Card _Card, int _Index)
		{
			// Indices past the end of the card list are ignored, as are empty slots.
			if (m_SkinnedMeshCards.Count <= _Index)
			{
				return;
			}

			var mesh = m_SkinnedMeshCards[_Index];

			if (mesh == null)
			{
				return;
			}

			// The hand's skinned card takes the card's materials and the standalone card object is
			// hidden; null just hides the hand card.
			if (_Card != null)
			{
				mesh.enabled = true;

				_Card.Static = false;
				_Card.CopyMaterials(mesh);
				_Card.gameObject.SetActive(false);
			}
			else
			{
				mesh.enabled = false;
			}
		}

		#endregion

		#region Sounds

		public void Play3DSound(string _Track)
		{
			if (SoundStore == null)
			{
				return;
			}

			// _Track is passed as the format with the counts of chips in hand and on the table as
			// arguments.
			var track = Utility.StringFormat(_Track, ChipsCountInfo.ChipsInHandCount, ChipsCountInfo.ChipsOnTable);
			SoundStore.PlaySfx3D(Root.gameObject, track);
		}

		public void Play2DSound(string _Track)
		{
			if (SoundStore == null)
			{
				return;
			}

			SoundStore.PlaySfx2D(_Track);
		}

		#endregion

		#region Events

		/// <summary>
		/// Each handler defers its event to the next Update through m_UpdateActions. A listener
		/// subscribed by then receives it, and Reset drops any event still pending.
		/// </summary>
		public void OnAnimationAfterTransition()
		{
			m_UpdateActions.Add(() =>
			{
				if (OnAfterTransition != null)
				{
					OnAfterTransition();
				}
			});
		}

		public void OnAnimationTakeChips()
		{
			m_UpdateActions.Add(() =>
			{
				if (OnTakeChips != null)
				{
					OnTakeChips();
				}
			});
		}

		public void OnAnimationStageChips()
		{
			m_UpdateActions.Add(() =>
			{
				if (OnStageChips != null)
				{
					OnStageChips();
				}
			});
		}

		public void OnAnimationTakeCard(int _Index)
		{
			m_UpdateActions.Add(() =>
			{
				if (OnTakeCard != null)
				{
					OnTakeCard(_Index);
				}
			});
		}

		public void OnAnimationPlaceCard(int _Index)
		{
			m_UpdateActions.Add(() =>
			{
				if (OnPlaceCard != null)
				{
					OnPlaceCard(_Index);
				}
			});
		}

		public void OnAnimationFinished()
		{
			m_UpdateActions.Add(() =>
			{
				if (OnFinished != null)
				{
					OnFinished();
				}
			});
		}
		#endregion

		/// <summary>
		/// Returns the target when the current value is already close to it or the duration is not
		/// positive. Otherwise it lerps from start by elapsed time over duration and clamps to
		/// 0..1. Example: start 1, target 0, duration 0.25 s and 0.1 s elapsed gives 0.6.
		/// </summary>
		float GetValue(float _CurrentValue, float _StartValue, float _TargetValue, float _StartTime, float _Duration)
		{
			if (Mathf.Approximately(_TargetValue, _CurrentValue) || _Duration <= 0)
			{
				return _TargetValue;
			}

			float t = (Time.time - _StartTime) / _Duration;

			float value = Mathf.Lerp(_StartValue, _TargetValue, t);

			return Mathf.Clamp01(value);
		}
	}
}
