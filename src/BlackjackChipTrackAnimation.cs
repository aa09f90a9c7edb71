/*
 * Moves a list of chips along the horizontal path of an animation clip. Start creates an empty
 * anchor under the given root, gives it a legacy Animation holding the clip, poses it at frame
 * zero, runs the start callback and pops at once when instant. Each Update samples the clip at an
 * eased time onto the anchor and copies the anchor's x and z to every chip. It pops once the clip
 * length plus both delays has elapsed. Stop snaps to the final pose, destroys the anchor and runs
 * the finish callback, and Abort does the same.
 */
using System.Collections.Generic;
using UnityEngine;

public class BlackjackChipTrackAnimation : GameActions.GameAction {
	private AnimationClip m_Clip;
	private List<Chip> m_Chips;

	private float m_StartTime;
	private Transform m_Root;
	private GameObject m_Anchor;

	private float m_StartDelay;
	private float m_StopDelay;

	private IBjDj m_BjDj;
	private bool m_SoundPlay;

	private bool m_Instant;

	private System.Action m_OnStart;
	private System.Action m_OnFinish;

	public BlackjackChipTrackAnimation(AnimationClip _Clip,
      List<Chip> _Chips,
	  Transform _AnimationRoot,
	  IBjDj _BjDj,
		System.Action _OnStart,
		System.Action _OnFinish,
		bool _Instant,
		float _StartDelay = 0.0f,
		float _StopDelay = 0.0f) {

		m_Instant = _Instant;

		m_OnStart = _OnStart;
		m_OnFinish = _OnFinish;
		m_BjDj = _BjDj;

		m_Clip = _Clip;
		m_Chips = _Chips;
		m_Root = _AnimationRoot;

		m_StartDelay = _StartDelay;
		m_StopDelay = _StopDelay;
	}

	public override void Start() {
		m_StartTime = Time.time;
		m_Anchor = new GameObject();
		m_Anchor.transform.parent = m_Root;

		var _Animation = m_Anchor.AddComponent< Animation >();
		_Animation.AddClip( m_Clip, m_Clip.name );
		_Animation.clip = m_Clip;
		_Animation.wrapMode = WrapMode.Once;

		// Posing the anchor at time zero makes it start from the clip's first pose before any
		// Update runs.
		m_Clip.SampleAnimation( m_Anchor, 0.0f );

		if( m_OnStart != null ) {
			m_OnStart();
		}

		if( m_Instant ) {
			Pop();
		}
	}

	public override void Update() {
		InternalUpdate( false );
		if( Finished() ) {
			Pop();
		}
	}

	/// <summary>
	/// Maps t in [0, d] onto [0, 1], speeding up quadratically over the first half and slowing over
	/// the second; d is the clip length. With d = 2, t = 0.5 gives 0.125 and t = 1 gives 0.5.
	/// </summary>
	private float EaseInOutQuad( float t, float d ) {
      t /= d/2;
      float c = 1f;
      if( t < 1 ) {
        return c/2*t*t;
      }
      t--;
      return -c /2 * ((t)*(t-2) - 1);
    }

	private void InternalUpdate( bool _Stop ) {
		// Time after the start delay is clamped to [0, clip length] before easing, so chips hold
		// the first pose during the delay. Example: a 1 s clip, a 0.5 s delay and 0.75 s elapsed
		// give 0.25, which eases to 0.125.
		float _T = EaseInOutQuad( Mathf.Min( Mathf.Max( 0.0f, Time.time - m_StartDelay - m_StartTime ), m_Clip.length ), m_Clip.length );
		_T = Mathf.Clamp01( _T );
		// Stopping forces the final pose whatever the elapsed time.
		if( _Stop ) {
			_T = 1.0f;
		}

		if( Time.time - m_StartTime >= m_StartDelay && !m_SoundPlay ) {
			if( m_BjDj != null ) {
			  	if( m_Chips != null && m_Chips.Count > 0 && m_Chips[ 0 ] != null ) {
					m_SoundPlay = true;
				}
			}
		}

		float _Head = m_Clip.length * _T;
		m_Clip.SampleAnimation( m_Anchor, _Head );
 
        // Only x and z follow the anchor; each chip keeps its own height so stacked chips stay
        // stacked.
        foreach( var _Chip in m_Chips ) {
			_Chip.transform.position = new Vector3( m_Anchor.transform.position.x, _Chip.transform.position.y,  m_Anchor.transform.position.z );
		}
	}

	public override void Stop() {
		InternalUpdate( true );
		Object.DestroyImmediate( m_Anchor );

		if( m_OnFinish != null ) {
			m_OnFinish();
		}
	}

	public override void Abort() {
		Stop();
	}

	/// <summary>
	/// The stop delay keeps the final pose held before finishing; a 1 s clip with 0.5 s and 0.25 s
	/// delays finishes 1.75 s after Start.
	/// </summary>
	public bool Finished() {
		return Time.time - m_StartTime >= m_Clip.length + m_StartDelay + m_StopDelay;
	}

}
