/*
 * Positions, slides and fades one seat at a roulette table, and reports where the player and
 * button markers should sit for the current build and view mode. Requested positions go into a
 * queue, and Update takes the next one only after the chair has settled in z and any fade has
 * ended. Showing or hiding the chair changes a z offset, so the chair slides while its alpha
 * fades. Fading and moving share one start time and start position. Awake and Update both read the
 * Roulette that Init supplies.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GUIChair : MonoBehaviour
{
	private const float FADE_TIME = 0.3f;
	private const float MOVE_TIME = 0.3f;
	/// <summary>
	/// Duration of the linear move queued when the view mode changes.
	/// </summary>
	private const float OFFSET_POS_TIME = 1.3f;
	/// <summary>
	/// For this many seconds after Start, start times are moved back by FADE_TIME + MOVE_TIME, so
	/// fades and moves jump straight to their end state.
	/// </summary>
	private const float SKIP_TIME = 2.0f;
	
	private Transform	m_PlayerPlaceCache = null;
	private Transform	m_PlayerSpectatePlace = null;
	private Transform	m_PlayerPerspectivePlace = null;
	private Transform	m_PlayerTopPlace = null;

	private Transform	m_ButtonsSpectatePlace = null;
	private Transform	m_ButtonsPerspectivePlace = null;
	private Transform	m_ButtonsTopPlace = null;

	private Transform	m_PayPlaceCache = null;
	private Transform	m_Shadow = null;

	private float 		m_StartMoveTime = 0;
	private float 		m_StartFadeTime = 0;
	/// <summary>
	/// World z of playerplace, captured in Awake; MoveChairPhase puts it back after every step, so
	/// the player marker keeps its depth while the chair slides.
	/// </summary>
	private float 		m_PlayerPlaceOriginalZ = 0;
	private bool		m_PosInited = false;
	private float		m_StartTime = 0;

	/// <summary>
	/// Sign of HideOffset: a hidden chair sits 3 units along +z, or along -z when this is false.
	/// </summary>
	[SerializeField]
	private	bool		m_HideInPositiveZDirection = true;

	private Vector3		m_StartPos = new Vector3();
	/// <summary>
	/// Destination without the hide offset; the position actually reached is m_Target plus Offset.
	/// </summary>
	private Vector3		m_Target = Vector3.zero;

	private Roulette	m_Roulette = null;

	private bool		m_AlwaysSHowPlayer = false;
    
	/// <summary>
	/// View-mode shift already applied to the targets; Update compares it with VieModeOffset to
	/// notice a mode change.
	/// </summary>
	private float		m_CurrViewModeOffset = 0;
	private bool		m_HardHidden = false;
	private Mesh 		m_SharedMesh = null;
	private MoveDesc	m_CurrMoveDesc = null;
	private Queue<MoveDesc>	m_MoveMap = new Queue<MoveDesc>();

	private Renderer	m_ChairRenderer = null;
	private Renderer	m_ShadowRenderer = null;

	public Transform	PayPlace
	{
		get
		{
			return m_PayPlaceCache;
		}
	}

	public Transform	PlayerPlace
	{
		get
		{
			// SD builds always use the perspective place; HD prefers the spectate place, then the
			// top place in orthogonal mode.
			if (!AppConfig.IS_HD)
			{
				return m_PlayerPerspectivePlace;
			}

			if (m_Roulette.Session.Spectate)
			{
				return m_PlayerSpectatePlace;
			}

			if (m_Roulette.TableAnimator.Mode.Equals(ViewModeRoulette.ORTHOGONAL))
			{
				return m_PlayerTopPlace;
			}

			return m_PlayerPerspectivePlace;
		}
	}

	public Transform	ButtonsPlace
	{
		get
		{
			if (!AppConfig.IS_HD)
			{
				return m_ButtonsPerspectivePlace;
			}

			if (m_Roulette.Session.Spectate)
			{
				return m_ButtonsSpectatePlace;
			}

			if (m_Roulette.TableAnimator.Mode.Equals(ViewModeRoulette.ORTHOGONAL))
			{
				return m_ButtonsTopPlace;
			}

			return m_ButtonsPerspectivePlace;
		}
	}

	public bool		IsFading
	{
		get;
		private set;
	}

	public bool		IsVisible
	{
		get;
		private set;
	}

    public int		Index
    {
        get;
        set;
    }

	public Vector3	PositionWithoutHide
	{
		get
		{
			// AppearOffset is 0, so this equals m_Target while visible; while hidden with +z
			// hiding, a target z of 5 gives 2.
			return m_Target - new Vector3(0, 0, Offset);
		}
	}

	public bool		IsMoving
	{
		get
		{
			// Only z is compared, with a 0.2 tolerance, so a pending x or y change does not count
			// as moving.
			return Mathf.Abs((m_Target + new Vector3(0, 0, Offset)).z - transform.position.z) >= 0.2f;
		}
	}
	
	private float	Offset
	{
		get
		{
			return IsVisible ? AppearOffset : HideOffset;
		}
	}
	
	private float	HideOffset
	{
		get
		{
			return m_HideInPositiveZDirection ? 3.0f : -3.0f;
		}
	}
	
	private float 	VieModeOffset
	{
		get
		{
			// For SD compability
			if (!AppConfig.IS_HD)
			{
				return 0;
			}

			return m_Roulette.TableAnimator.Mode.Equals(ViewModeRoulette.ORTHOGONAL) ? -0.808954f : 0;
		}
	}

	private float	AppearOffset
	{
		get
		{
			return 0;
		}
	}

	private Vector3	HardHideOffset
	{
		get
		{
			return 100f * Vector3.up;
		}
	}

	void 	Awake()
	{
		m_ChairRenderer = GetComponent<Renderer>();
		m_PayPlaceCache = transform.Find("payplace");
		m_PlayerPlaceCache = transform.Find("playerplace");
		
		if (m_PayPlaceCache == null)
		{
			Print.LogError("PayPlace is null!");
		}
		
		if (m_PlayerPlaceCache == null)
		{
			Print.LogError("PlayerPlace is null!");
		}
		
		if (m_PlayerPlaceCache == null || m_PlayerPlaceCache.gameObject == null)
		{
			Print.LogError("PlayerPlace is null!!!!");
		}
		
		// Tournament tables look up differently named children under playerplace.
		m_PlayerSpectatePlace = m_PlayerPlaceCache.Find(m_Roulette.IsTournament ? "playerplacesitngospectate" : "playerplacespectate");
		m_PlayerPerspectivePlace = m_PlayerPlaceCache.Find(m_Roulette.IsTournament ? "playerplacesitngoperspective" : "playerplaceperspective");
		m_PlayerTopPlace = m_PlayerPlaceCache.Find("playerplacetop");
		
		m_ButtonsSpectatePlace = m_PlayerPlaceCache.Find("buttonsplacespectate");
		m_ButtonsPerspectivePlace = m_PlayerPlaceCache.Find("buttonsplaceperspective");
		m_ButtonsTopPlace = m_PlayerPlaceCache.Find("buttonsplacetop");
		
		m_Shadow = transform.Find("shadow");
		if (m_Shadow != null)
		{
			m_ShadowRenderer = m_Shadow.GetComponent<Renderer>();
		}
		
		// Target and start both begin at the current position, so nothing moves on the first
		// frames.
		m_Target = transform.position;
		m_PlayerPlaceOriginalZ = m_PlayerPlaceCache.position.z;
		
		IsFading = false;
		IsVisible = true;
		
		m_StartPos = transform.position;
		
		// Detached so it stays put while the chair moves; FadeChair repositions it while the chair
		// is hidden.
		m_PayPlaceCache.transform.parent = null;
		m_PayPlaceCache.gameObject.SetActive(false);
	
		// Kept so HardHide can put the mesh back.
		m_SharedMesh = GetComponent<MeshFilter>().sharedMesh;
	}
	
	void OnDisable()
	{
		// Runs only while the chair's own active flag is still set. The pay place was detached in
		// Awake and would otherwise outlive the chair.
		if (gameObject.activeSelf && m_PayPlaceCache != null)
		{
			DestroyImmediate(m_PayPlaceCache.gameObject);
		}
	}
	
	void	Start()
	{
		m_StartTime = Time.time;
	}
	
	void	Update()
	{
		if (m_Roulette.Session == null)
		{
			return;
		}
		
		// On a mode change, queued moves finish at once and a single linear move shifts the last
		// target by the difference. For example, going from perspective to orthogonal moves z by
		// -0.808954, and going back reverses it.
		if (m_CurrViewModeOffset != VieModeOffset)
		{
			InstantMoveFinish();
			MoveTo(new MoveDesc(GetFinalPosTarget() + new Vector3(0, 0, VieModeOffset - m_CurrViewModeOffset), OFFSET_POS_TIME, true));
			m_CurrViewModeOffset = VieModeOffset;
		}

		// Fading runs first because CheckMoveMap waits on IsFading.
		FadeChair();

		CheckMoveMap();
		MoveChair();
	}

	public void		Init(Roulette _Roulette)
	{
		m_Roulette = _Roulette;
	}
	
	public void		HardHide(bool _Hide)
	{
		// Repeated calls with the same value do nothing.
		if (m_HardHidden == _Hide)
		{
			return;
		}
		
		m_HardHidden = _Hide;
		
		MeshFilter mesh = GetComponent<MeshFilter>();
		
		if (_Hide)
		{
			// Only the mesh is removed; renderer flags and fading are left as they are.
			mesh.mesh = null;
		}
		else
		{
			mesh.mesh = m_SharedMesh;
		}
	}

	public void		MoveToAndKeepHiding(Vector3 _Pos)
	{
		// Only x and y change; z keeps the current target's z, which includes the view-mode shift.
		MoveTo(new Vector3(_Pos.x, _Pos.y, m_Target.z));
	}

	public void		MoveTo(Vector3 _Pos)
	{
		MoveTo(new MoveDesc(_Pos, MOVE_TIME, false));
	}

	public void		Appear()
	{
		// Timers restart only on a real state change. Restarting the move timer makes MoveChair
		// slide from the hidden offset back to the target.
		if (!IsVisible)
		{
			m_StartFadeTime = Time.time;
			m_StartMoveTime = Time.time;
			m_StartPos = transform.position;
			IsFading = true;
		}

		// Back-dating makes both phases evaluate to 1 on the next frame.
		if (Time.time - m_StartTime < SKIP_TIME)
		{
			m_StartFadeTime = Time.time - FADE_TIME - MOVE_TIME;
			m_StartMoveTime = m_StartFadeTime;
		}

		IsVisible = true;
	}
	
	public void		Disappear()
	{
		if (IsVisible)
		{
			m_StartFadeTime = Time.time;
			m_StartMoveTime = Time.time;
			m_StartPos = transform.position;
			IsFading = true;
		}
		
		if (Time.time - m_StartTime < SKIP_TIME)
		{
			m_StartFadeTime = Time.time - FADE_TIME - MOVE_TIME;
			m_StartMoveTime = m_StartFadeTime;
		}

		IsVisible = false;
	}
	
	public bool		ShowPlayer()
	{
		// True when forced, or once the chair is fully gone: hidden, renderer off and fade
		// finished.
		return m_AlwaysSHowPlayer || (!IsVisible && !m_ChairRenderer.enabled && !IsFading);
	}

    private void	MoveTo(MoveDesc _Desc)
	{
		m_MoveMap.Enqueue(_Desc);
	}
	
	private void	CheckMoveMap()
	{
		// Waiting for both the slide and the fade keeps queued moves from cutting them short.
		if (!IsMoving && !IsFading && m_MoveMap.Count > 0)
		{
			InitNextMovePoint();
		}
	}
	
	private void	InitNextMovePoint()
	{
		// A new start position and start time are taken, so the next move interpolates from
		// wherever the chair is now.
		m_CurrMoveDesc = m_MoveMap.Dequeue();
		Vector3 moveTo = m_CurrMoveDesc.Pos;
		
		m_StartMoveTime = Time.time;
		m_StartPos = transform.position;
		m_Target = moveTo;

		if (Time.time - m_StartTime < SKIP_TIME)
		{
			m_StartMoveTime = Time.time - FADE_TIME - MOVE_TIME;
		}

		if (!m_PosInited || Time.time - m_StartTime < SKIP_TIME)
		{
			m_PosInited = true;
		}
	}
	
	private void	MoveChair()
	{
		Vector3 position = GetTargetWithHideOffset();
		
		if (transform.position == position)
		{
			return;
		}
		
		// Clamped to 0..1; for example, 0.15 s into a 0.3 s move gives 0.5.
		float phase = Mathf.Max(0.0f, Mathf.Min(1.0f, (Time.time - m_StartMoveTime) / GetCurrMoveDesc().Time));
		
		MoveChairPhase(phase, position);
	}
	
	private void 	InstantMoveFinish()
	{
		// Each queued step is applied at phase 1, leaving the chair at the last queued target.
		while (m_MoveMap.Count > 0)
		{
			InitNextMovePoint();
			MoveChairPhase(1, GetTargetWithHideOffset());
		}
	}
	
	private MoveDesc	GetCurrMoveDesc()
	{
		if (m_CurrMoveDesc == null)
		{
			// Default used before any queued move has started.
			m_CurrMoveDesc = new MoveDesc(m_Target, MOVE_TIME, false);
		}
		
		return m_CurrMoveDesc;
	}
	
	private Vector3 GetTargetWithHideOffset()
	{
		return m_Target + new Vector3(0, 0, Offset);
	}
	
	private void 	MoveChairPhase(float _Phase, Vector3 _Target)
	{
		if (!GetCurrMoveDesc().Linear)
		{
			// Square root eases out: a phase of 0.25 becomes 0.5, so half the distance is covered
			// in a quarter of the time.
			_Phase = Mathf.Sqrt(_Phase);
		}
		
		transform.position = Vector3.Lerp(m_StartPos, _Target, _Phase);
		
		// Snapping within 0.01 lets the equality check in MoveChair stop further updates.
		if ((transform.position - _Target).magnitude < 0.01f)
		{
			transform.position = _Target;
		}

		if (m_PlayerPlaceCache != null)
		{
			m_PlayerPlaceCache.position = new Vector3(m_PlayerPlaceCache.position.x, m_PlayerPlaceCache.position.y, m_PlayerPlaceOriginalZ);
		}
	}
	
	private void 	FadeChair()
	{
		// When hiding, the phase is inverted so alpha runs from 1 to 0; the alpha always equals
		// the phase.
		float phase = Mathf.Max(0.0f, Mathf.Min(1.0f, (Time.time - m_StartFadeTime) / FADE_TIME));

		if (!IsVisible)
		{
			phase = 1.0f - phase;
		}
		
		// At either end the renderers take the visibility flag, but the fade counts as finished
		// only when the phase matches that flag.
		if (phase == 0 || phase == 1)
		{
			m_ChairRenderer.enabled = IsVisible;

			if (m_ShadowRenderer != null)
			{
				m_ShadowRenderer.enabled = IsVisible;
			}

			if ((phase == 0 && !IsVisible) || (phase == 1 && IsVisible))
			{
				IsFading = false;
			}
			
			if (!IsVisible)
			{
                // While hidden, the pay place is parked at the opponent payout spot for this
                // seat's Index.
                m_PayPlaceCache.transform.position = m_Roulette.ChipAnimator.GetOpponentsPayoutPlace(Index);
			}
		}
		else
		{
			// The renderer is turned back on so a fade-in can be seen from alpha 0.
			if (!m_ChairRenderer.enabled)
			{
				m_ChairRenderer.enabled = true;
			}

			m_ChairRenderer.material.color = new Color(m_ChairRenderer.material.color.r,
			                                           m_ChairRenderer.material.color.g,  
			                                           m_ChairRenderer.material.color.b,
			                                           phase);

			if (m_Shadow != null)
			{
				if (!m_ShadowRenderer.enabled)
				{
					m_ShadowRenderer.enabled = true;
				}

				m_ShadowRenderer.material.color = new Color(m_ShadowRenderer.material.color.r,
				                                            m_ShadowRenderer.material.color.g,  
				                                            m_ShadowRenderer.material.color.b,
				                                            phase);
			}

			IsFading = true;
		}
	}

	private Vector3	GetFinalPosTarget()
	{
		if (m_MoveMap == null || m_MoveMap.Count == 0)
		{
			return m_Target;
		}

		// Last queued position, or m_Target when the queue is empty.
		return m_MoveMap.ToArray()[m_MoveMap.Count - 1].Pos;
	}

	/// <summary>
	/// One queued move: its target, its duration and whether to skip the square-root easing.
	/// </summary>
	private class MoveDesc
	{
		public Vector3	Pos;
		public float	Time;
		public bool		Linear;

		public MoveDesc(Vector3 _Pos, float _Time, bool _Linear)
		{
			Pos = _Pos;
			Time = _Time;
			Linear = _Linear;
		}
	}
}
