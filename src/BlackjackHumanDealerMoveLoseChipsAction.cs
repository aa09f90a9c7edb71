/*
 * Moves a losing stake's chips from a player's place to the dealer's tray. Start takes private
 * copies of one or two chip lists and empties the caller's lists. It reserves tray space, adds a
 * put-chips action to Pool and subscribes to the dealer's after-IK event. Once the start delay
 * passes, the dealer's lose-chips move begins. When a second list exists, the move's start
 * callback freezes the dealer and lifts its hand so the first pile is restacked on top of the
 * second pile. The after-IK handler then links the chips, runs the restack and keeps the chips on
 * the table plane. The dealer's finish callback pops.
 */
using System.Collections.Generic;
using UnityEngine;

public class BlackjackHumanDealerMoveLoseChipsAction : GameActions.GameAction {
  /// <summary>
  /// Total restack duration in seconds.
  /// </summary>
  private const float RESTACK_TIME = 0.5f;
  /// <summary>
  /// The horizontal part of the restack finishes in 0.6 of the total, that is 0.3 s.
  /// </summary>
  private const float RESTACK_XY_PHASE_MODIFIER = 0.6f;

  private Blackjack m_Blackjack;

  private BlackjackDealer m_Dealer;
  private PlayerBase m_Player;
  private BlackjackDealerAnimator.HandDescriptor m_HandDesc;
  private List< Chip > m_LoseChips;
  private List< Chip > m_LoseChips2;

  private System.Action m_OnStart;
  private System.Action m_OnFinish;

  private AnimationClip m_AnimationClip;
  private int m_StackPlaceIndex;
  private float m_StartDelay;

  private float m_StartTime;
  private bool m_DealerActionStarted;
  private bool m_Insurance;

  private int m_StackIndex;
  /// <summary>
  /// A value of -1 means no restack is running. It holds Time.time while one runs, and
  /// FixTablePLaneY also reads it to pick its mode.
  /// </summary>
  private float m_StartRestackTime = -1.0f;

  private Transform m_PrevParent;
  /// <summary>
  /// Rotations recorded when the chips are gripped; only chips in this map are laid out and turned
  /// flat.
  /// </summary>
  private Dictionary< Chip, Quaternion > m_RotationMap = new Dictionary< Chip, Quaternion >();

  private Transform m_Modifier;
  private Vector3 m_RestackOffset;
  private Vector3 m_RestackStartPos;
  private Vector3 m_RestackEndPos;
  private Quaternion m_RestackStartRot;
  private Quaternion m_RestackEndRot;
  /// <summary>
  /// One-shot request: the next FixTablePLaneY lays the chips out again as a fresh column.
  /// </summary>
  private bool m_OrderChipsRequest;

  private bool m_NeedToLink;
  /// <summary>
  /// True while the hand rises. It turns false once the bottom chip clears the second pile, after
  /// which the chips are kept from sinking into it.
  /// </summary>
  private bool m_GoingUp;

  public BlackjackHumanDealerMoveLoseChipsAction( BlackjackDealer _Dealer,
      Blackjack _Blackjack,
      PlayerBase _Player,
      BlackjackDealerAnimator.HandDescriptor _HandDesc,
      List< Chip > _LoseChips,
      List< Chip > _LoseChips2,
      int _StackIndex,
      IBjDj _BjDj,
      bool _Insurance,
      System.Action _OnStart,
      System.Action _OnFinish,
      float _StartDelay = 0.0f,
      float _StopDelay = 0.0f ) {
    m_Blackjack = _Blackjack;
    m_LoseChips = _LoseChips;
    m_LoseChips2 = _LoseChips2;
    m_Player = _Player;
    m_Dealer = _Dealer;
    m_OnStart = _OnStart;
    m_HandDesc = _HandDesc;
    m_OnFinish = _OnFinish;
    m_StackIndex = _StackIndex;
    m_StartDelay = _StartDelay;
    m_Insurance = _Insurance;
  }

  public override void Start() {
    // Stop and Abort unsubscribe this handler.
    m_Dealer.OnAfterIkUpdate += OnAfterIKUpdate;

    // From here on the caller's lists stay empty while this action works on its own copies.
    if( m_LoseChips != null ) {
      var _LoseChips = new List< Chip >( m_LoseChips );
      m_LoseChips.Clear();
      m_LoseChips = _LoseChips;
    }

    if( m_LoseChips2 != null ) {
      var _LoseChips2 = new List< Chip >( m_LoseChips2 );
      m_LoseChips2.Clear();
      m_LoseChips2 = _LoseChips2;
    }

    // When both lists are empty, only the start callback runs: there is no tray reservation, no
    // dealer move and no finish callback.
    if( m_LoseChips.Count == 0 && ( m_LoseChips2 == null || ( m_LoseChips2 != null && m_LoseChips2.Count == 0 ) ) ) {
      if( m_OnStart != null ) {
        m_OnStart();
      }
      Pop();
      return;
    }

    // Peak height added at the middle of the restack arc.
    m_RestackOffset = 0.3f * Vector3.up;
    m_StartTime = Time.time;

    int _ReservChipsCount = m_LoseChips.Count;
    if( m_LoseChips2 != null ) {
      _ReservChipsCount += m_LoseChips2.Count;
    }

    // Reserves room for the chips of both lists on the third tray from the end, so at least three
    // trays must exist.
    m_Blackjack.TableSetup.DealerTrays[ m_Blackjack.TableSetup.DealerTrays.Count - 3 ].ReservePlace4Chips( _ReservChipsCount, 4 );
    // The put-chips action reads m_LoseChips through a lambda, so it sees the list after the
    // second pile has been merged in. This action's finish callback runs when that action
    // finishes, not in Stop.
    var _StackAction = new BlackjackHumanDealerPutChipsAction( m_Player,
    () => { return m_LoseChips; },
    m_Blackjack.TableSetup.DealerTrays,
    m_Dealer.DropChipsPrefab,
    m_Blackjack,
    null,
    () => {
      if( m_OnFinish != null ) {
        m_OnFinish();
      }
    } );

    Pool.Add( _StackAction );

    if( m_OnStart != null ) {
      m_OnStart();
    }

    // Checking at once lets a zero start delay begin the dealer move inside Start.
    InternalUpdate( false );
  }

  /// <summary>
  /// Merges any unmerged second pile under the first, unfreezes the dealer and returns its hand to
  /// the pose it had before the restack.
  /// </summary>
  public override void Stop() {
    if( m_LoseChips != null && m_LoseChips2 != null ) {
      m_LoseChips.InsertRange( 0, m_LoseChips2 );
    }
    m_Dealer.OnAfterIkUpdate -= OnAfterIKUpdate;
    m_Dealer.Unfreeze();

    if( m_Modifier != null ) {
      m_Modifier.position = m_RestackStartPos;
      m_Modifier.rotation = m_RestackStartRot;
    }
  }

  public override void Update() {
    InternalUpdate( false );
  }

  /// <summary>
  /// The dealer is reset only if its move was started. Chips not already in store are returned
  /// through Utilize.
  /// </summary>
  public override void Abort() {
    m_Dealer.OnAfterIkUpdate -= OnAfterIKUpdate;
    if( m_DealerActionStarted ) {
      m_Dealer.Reset();
    }

    if( m_Modifier != null ) {
      m_Modifier.position = m_RestackStartPos;
      m_Modifier.rotation = m_RestackStartRot;
    }

    foreach( var _Chip in m_LoseChips ) {
      if( _Chip != null && !_Chip.InStore ) {
        _Chip.Utilize();
      }
    }
    if( m_LoseChips2 != null ) {
      foreach( var _Chip in m_LoseChips2 ) {
        if( _Chip != null && !_Chip.InStore ) {
          _Chip.Utilize();
        }
      }
    }
  }

  private void InternalUpdate( bool _Stop ) {
    // Starts the dealer move once; the dealer's callbacks OnMoveStart and OnMoveFinished drive the
    // rest.
    if( !m_DealerActionStarted && !_Stop && Time.time - m_StartTime >= m_StartDelay ) {
      m_DealerActionStarted = true;
      m_Dealer.MoveChipsLose( m_HandDesc, m_Player.PlaceIndex, m_LoseChips, m_StackIndex, m_Insurance, null, OnMoveStart, OnMoveFinished );
    }
  }

  private void OnMoveStart() {
    GripChips();

    // With a single pile there is no restack: only the move sound plays, for the first chip.
    if( m_LoseChips2 == null || m_LoseChips2.Count == 0 ) {
      if( m_LoseChips != null && m_LoseChips.Count > 0 && m_LoseChips[ 0 ] != null ) {
        m_Blackjack.MoveChipsToDealerSound( m_LoseChips[ 0 ].gameObject, m_Insurance );
      }

      return;
    }

    m_GoingUp = true;
    m_Dealer.Freeze();

    m_StartRestackTime = Time.time;

    m_Modifier = m_Dealer.Modifier();
    m_RestackStartPos = m_Modifier.position;
    // The restack's end pose is the modifier pose the dealer reports for this hand descriptor.
    m_RestackEndPos = m_Dealer.GetModifierForCurrentState( new BlackjackDealer.CardHandModifierDescriptor( m_HandDesc, 1 ) ).position;

    m_RestackStartRot = m_Modifier.rotation;
    m_RestackEndRot = m_Dealer.GetModifierForCurrentState( new BlackjackDealer.CardHandModifierDescriptor( m_HandDesc, 1 ) ).rotation;
  }

  private void GripChips() {
    m_NeedToLink = true;
    m_OrderChipsRequest = true;
  }

  private void OnMoveFinished() {
    Pop();
  }

  /// <summary>
  /// The order matters: chips are linked to the hand first, then the hand is moved, then chip
  /// heights are corrected against the moved hand.
  /// </summary>
  private void OnAfterIKUpdate() {
    CheckLinkToNode();
    RestackRoutine();
    FixTablePLaneY();
  }

  /// <summary>
  /// On the first after-IK call after a grip, it records each live chip's rotation, reparents the
  /// chip to the dealer's chip point and turns off its shadow. m_PrevParent ends up holding the
  /// last chip's parent, and all chips are later restored to it.
  /// </summary>
  private void CheckLinkToNode() {
    if( m_NeedToLink ) {
      m_NeedToLink = false;
      foreach( var _Chip in m_LoseChips ) {
        if( _Chip != null && !_Chip.InStore ) {
            m_RotationMap[ _Chip ] = _Chip.transform.rotation;
        }
      }

      int _Index = 0;
      foreach( var _Chip in m_LoseChips ) {
        if( _Chip != null && !_Chip.InStore ) {
          m_PrevParent = _Chip.transform.parent;
          _Chip.transform.parent = m_Dealer.ChipsPos;
        _Chip.EnableShadow( false );

          _Index = _Index + 1;
        }
      }
    }
  }

  /// <summary>
  /// When no layout is requested and no restack runs, any dip below the table lifts the whole pile.
  /// Example: a plane at 2.78 and a first chip at 2.76 give -0.02, so every chip rises by 0.02.
  /// </summary>
  private void FixTablePLaneY() {
    if( !m_OrderChipsRequest && m_StartRestackTime < 0.0f ) {
      if( m_LoseChips.Count > 0 ) {
        float _TableY = m_LoseChips[ 0 ].transform.position.y - m_Blackjack.TableSetup.PlaneY;
        if( _TableY < 0.0f ) {
          foreach( var _Map in m_LoseChips ) {
            _Map.transform.position = _Map.transform.position - _TableY * Vector3.up;
          }
        }
      }
      return;
    }

    // The column base is the first chip's x and z at table height, or the dealer's chip point when
    // the list is empty.
    var _StartPos = m_LoseChips.Count == 0 ? m_Dealer.ChipsPos.position : m_LoseChips[ 0 ].transform.position;
    var _TablePlaneY = m_Blackjack.TableSetup.PlaneY;
    var _StartPosOffsetY = new Vector3( _StartPos.x, _TablePlaneY, _StartPos.z );
    for( int i = 0; i < m_LoseChips.Count; ++i ) {
      var _Chip = m_LoseChips[ i ];
      if( _Chip == null || _Chip.InStore ) {
        continue;
      }
      if( !m_RotationMap.ContainsKey( _Chip ) ) {
        continue;
      }

      if( m_OrderChipsRequest ) {
        // Chip i sits i chip widths above the plane; with a width of 0.003, chip 2 sits 0.006 up.
        _Chip.transform.position = _StartPosOffsetY + i * Vector3.up * m_Blackjack.ChipWidth();
      }
      // Each chip is laid flat with a pitch of 270 and keeps the yaw recorded at grip time.
      _Chip.transform.eulerAngles = new Vector3( 270.0f, m_RotationMap[ _Chip ].eulerAngles.y, 0.0f );
    }
    m_OrderChipsRequest = false;
  }

  private void RestackRoutine() {
    if( m_StartRestackTime > 0.0f ) {
      // Vertical progress runs over 0.5 s and horizontal progress over 0.3 s. At 0.15 s, _T is 0.3
      // and the horizontal value is 0.5 before easing.
      float _T = Mathf.Clamp01( ( Time.time - m_StartRestackTime ) / RESTACK_TIME );
      float _TXY = Mathf.Clamp01( ( Time.time - m_StartRestackTime ) / ( RESTACK_TIME * RESTACK_XY_PHASE_MODIFIER ) );

      _TXY = Utility.EaseInQuadFunc( 0, 1, _TXY );

      // A triangle that rises from 0 to 1 at _T = 0.5 and falls back to 0; at _T = 0.3 it is 0.6,
      // adding 0.18 of height.
      var _Height = ( 1.0f - Mathf.Abs( ( _T - 0.5f ) * 2.0f ) );
      var _PositionY = Vector3.Lerp( m_RestackStartPos, m_RestackEndPos, _T ) + m_RestackOffset * _Height;
      var _PositionXY = Vector3.Lerp( m_RestackStartPos, m_RestackEndPos, _TXY ) + m_RestackOffset * _Height;

      // Height follows the slower linear curve and x and z follow the faster eased one, so the
      // hand arrives over the pile before it comes down.
      m_Modifier.position = new Vector3( _PositionXY.x, _PositionY.y, _PositionXY.z );
      m_Modifier.rotation = Quaternion.Lerp( m_RestackStartRot, m_RestackEndRot, _TXY );

      // The second list is known to be non-empty here, because a restack starts only when it has
      // chips.
      var _Chip2 = m_LoseChips2[ m_LoseChips2.Count - 1 ];
      // The target height for the bottom chip is one chip width above the top chip of the second
      // pile.
      float _NormalizedZOffset = _Chip2.transform.position.y + m_Blackjack.ChipWidth();

      if( m_LoseChips.Count > 0 && m_LoseChips[ 0 ].transform.position.y >= _NormalizedZOffset && m_GoingUp ) {
        m_GoingUp = false;
      }

      // While descending, chip i is held at the target plus i widths so the pile rests on the
      // second pile instead of passing through it.
      if( m_LoseChips.Count > 0 && m_LoseChips[ 0 ].transform.position.y < _NormalizedZOffset && !m_GoingUp ) {
        for( int i = 0; i < m_LoseChips.Count; ++i ) {
          var _Chip = m_LoseChips[ i ];
          _Chip.transform.position = new Vector3( _Chip.transform.position.x, _NormalizedZOffset + ( Vector3.up * m_Blackjack.ChipWidth() * i ).y, _Chip.transform.position.z );
        }
      }

      // Clamp01 lets _T reach exactly 1, so these final steps run on the last frame of the
      // restack.
      var _NotTooMuchBigger = Mathf.Approximately( 1.0f, _T );
      if( _NotTooMuchBigger ) {
        foreach( var _Chip in m_LoseChips ) {
          if( _Chip != null && !_Chip.InStore ) {
            _Chip.transform.parent = m_PrevParent;
          }
        }
      }

      if( Mathf.Approximately( 1.0f, _T ) ) {
        m_StartRestackTime = -1.0f;
        // The second pile goes to the front of the list, so it becomes the bottom of the merged
        // column. The new grip then relinks and relays every chip on the next after-IK update.
        m_LoseChips.InsertRange( 0, m_LoseChips2 );
        m_LoseChips2.Clear();

        GripChips();

        if( m_LoseChips != null && m_LoseChips.Count > 0 && m_LoseChips[ 0 ] != null ) {
          m_Blackjack.ChipsRestakeSound( m_LoseChips[ 0 ].gameObject );
          m_Blackjack.MoveChipsToDealerSound( m_LoseChips[ 0 ].gameObject, m_Insurance );
        }

        m_Dealer.Unfreeze();
      }
    }
  }
}
