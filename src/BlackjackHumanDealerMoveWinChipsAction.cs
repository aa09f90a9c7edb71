/*
 * Moves a player's won chips. Start moves the chips from the caller's buffer into its own list,
 * runs the start callback, subscribes to the dealer's after-IK event and pops when there are no
 * chips. Update fires the collect-win callback once, then after the start delay starts the
 * dealer's win move. That move's start callback stacks the chips on the dealer's chip point. While
 * the chips are held, the after-IK handler keeps that point flat. The finish callback stacks the
 * chips at the final position. Stop hands the chips back to the buffer if the player is still in
 * the game and otherwise returns them through Utilize.
 */
using System.Collections.Generic;
using UnityEngine;

public class BlackjackHumanDealerMoveWinChipsAction : GameActions.GameAction {

  private BlackjackDealer m_Dealer;

  private bool m_Insurance;

  private PlayerBase m_Player;
  private int m_HandId;
  private List< Chip > m_ChipsBuffer;

  private System.Action m_OnStart;
  private System.Action m_OnFinish;

  float m_StartTime;
  private bool m_StartedDealerAction;
  private float m_StartDelay;
  private List< Chip > m_AnimatedChips = new List< Chip >();
  private bool m_CheckTransition;

  private int m_StackIndex;

  private Transform m_PrevParent;
  private Dictionary< Chip, Quaternion > m_RotationMap = new Dictionary< Chip, Quaternion >();

  private Transform m_FinalPos;

  private System.Action m_OnCollectWin;

  private bool m_Took;
  /// <summary>
  /// The yaw of the dealer's chip point captured on the first held frame and reused afterwards, so
  /// the chips do not spin with the hand.
  /// </summary>
  private Vector3? m_TakeRotation;

  public BlackjackHumanDealerMoveWinChipsAction( BlackjackDealer _Dealer,
  PlayerBase _Player,
  int _HandId,
  List< Chip > _WonChips,
  int _StackIndex,
  Transform _FinalPos,
  IBjDj _BjDj,
  bool _Insurance,
  System.Action _OnCollectWin,
  System.Action _OnStart,
  System.Action _OnFinish,
  float _StartDelay = 0.0f) {
    m_OnCollectWin = _OnCollectWin;
    m_FinalPos = _FinalPos;
    m_StackIndex = _StackIndex;
    m_ChipsBuffer = _WonChips;
    m_Player = _Player;
    m_Dealer = _Dealer;
    m_OnStart = _OnStart;
    m_HandId = _HandId;
    m_OnFinish = _OnFinish;
    m_StartDelay = _StartDelay;
    m_Insurance = _Insurance;
  }

  public override void Start() {
    m_AnimatedChips.AddRange( m_ChipsBuffer );
    // The caller's buffer stays empty while the chips animate and is refilled in Stop.
    m_ChipsBuffer.Clear();
 
    if( m_OnStart != null ) {
      m_OnStart();
    }

    m_StartTime = Time.time;
    m_Dealer.OnAfterIkUpdate += OnAfterIKUpdate;

    if( m_AnimatedChips.Count == 0 ) {
        Pop();
    }
  }

  public override void Stop() {
    m_Dealer.OnAfterIkUpdate -= OnAfterIKUpdate;

    if( !m_Player.InGame() ) {
      DestroyAnimatedChips();
    } else {
      m_ChipsBuffer.AddRange( m_AnimatedChips );
    }

    if( m_OnFinish != null ) {
      m_OnFinish();
    }
  }

  public override void Update() {
    InternalUpdate( false );
  }

  public override void Abort() {
    m_Dealer.OnAfterIkUpdate -= OnAfterIKUpdate;
    if( m_StartedDealerAction ) {
      m_Dealer.Reset();
    }
    DestroyAnimatedChips();
  }

  private void OnAfterIKUpdate() {
    if( m_Took ) {
      if( m_TakeRotation == null ) {
        m_TakeRotation = m_Dealer.ChipsPos.transform.eulerAngles;
      }
      m_Dealer.ChipsPos.transform.eulerAngles = new Vector3( 270.0f, m_TakeRotation.Value.y  ,0.0f );
      // Pins the chip point to a fixed world height while the chips are held.
      m_Dealer.ChipsPos.transform.position = new Vector3( m_Dealer.ChipsPos.transform.position.x, 2.781f, m_Dealer.ChipsPos.transform.position.z );

      // Rotations are refreshed every held frame; OnMoveFinished restores the last recorded ones.
      foreach( var _Chip in m_AnimatedChips ) {
        if( _Chip != null && !_Chip.InStore ) {
          m_RotationMap[ _Chip ] = _Chip.transform.rotation;
        }
      }
    }
  }

  private void DestroyAnimatedChips() {
    foreach( var _Chip in m_AnimatedChips ) {
      if( _Chip != null && !_Chip.InStore ) {
        _Chip.Utilize();
      }
    }
  }
  private void InternalUpdate( bool _Stop ) {
    // Fires once, on the first Update more than 0.4 s after Start, and is then cleared.
    if( Time.time - m_StartTime > 0.4f && m_OnCollectWin != null ) {
      m_OnCollectWin();
      m_OnCollectWin = null;
    }

    if( !m_StartedDealerAction && Time.time - m_StartTime >= m_StartDelay && !_Stop ) {
      m_StartedDealerAction = true;
      var _BjPlayerInfo = m_Player.Info as BlackjackPlayerInfo;
      // The hand descriptor is built from the player's current hands each time the move starts.
      var _HandDesc = new BlackjackDealerAnimator.HandDescriptor( m_Player.PlaceIndex, m_HandId, BlackjackHandInfo.GetIds( _BjPlayerInfo.Hands ) );
      m_Dealer.MoveChipsWin( _HandDesc, m_Player.PlaceIndex, m_AnimatedChips, m_StackIndex, m_Insurance, () => { Pop(); }, OnMoveStart, OnMoveFinished );
    }
  }

  private void OnMoveStart() {
    m_Took = true;
    int _Index = 0;
    foreach( var _Chip in m_AnimatedChips ) {
      if( _Chip != null && !_Chip.InStore ) {
        m_PrevParent = _Chip.transform.parent;
        // The chips form a column 0.03 units apart; the third chip, at index 2, sits 0.06 above
        // the chip point.
        _Chip.transform.position = m_Dealer.ChipsPos.position + 0.03f * _Index * Vector3.up;;
        _Chip.transform.parent = m_Dealer.ChipsPos;
        m_RotationMap.Add( _Chip, _Chip.transform.rotation );

        _Index = _Index + 1;
      }
    }
  }

  private void OnMoveFinished() {
    m_Took = false;
    int _Index = 0;
    foreach( var _Chip in m_AnimatedChips ) {
      if( _Chip != null && !_Chip.InStore ) {
        // All chips go back to m_PrevParent, which holds the parent of the last live chip.
        _Chip.transform.parent = m_PrevParent;
        _Chip.transform.position = m_FinalPos.position + 0.03f * _Index * Vector3.up;
        if( m_RotationMap.ContainsKey( _Chip ) ) {
          _Chip.transform.rotation = m_RotationMap[ _Chip ];
        }

        _Index = _Index + 1;
      }
    }
  }
}
