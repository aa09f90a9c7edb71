using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

using GameActions;

/// <summary>
/// Moves the player's chip stacks off the table into the avatar's hand and into the tray. Input is
/// passes of stacks of chips; each pass is taken in turn, each stack's chips join those in hand.
/// </summary>
public class BlackjackHumanPlayerTakeBetAction : GameAction
{
	#region Fields

	const float SPEED_UP = 1.75f;

	const float FADE_IN_TIME = 0.37714288f;
	const float FADE_OUT_TIME = 0.37714288f;

	private List<Chip> m_Chips;
	private List<List<Chip>> m_ChipStacks;
	private List<List<List<Chip>>> m_AllChips;

	private PlayerBase m_Player;

	private IChipTray m_Tray;

	private Dictionary<Chip, float> m_Heights;

	private int m_SoundCounter;

	private bool m_Aborted; // Анимация была запущена, но прервана

	private BlackjackDealerAnimator m_DealerAnimator;

	// Костыль для запоминания родителя взятых стопок на стол во время анимации и восстановления родителя после очистки анимации
	// оригинальные стопки взяты у дилера и после очистки они становятся потомками либо аватара через PlayerHands
	// либо стола через GameAction

	private Transform m_PrevParent;

	// Колбэки

	private Action m_OnStart;
	private Action m_OnTakeChips;
	private Action m_OnFinish;

	private PlayerHands m_PlayerHands; // Раздача аватара

	private HandTakeBetAction m_HandAction; // Анимация взятия ставки в раздачу

	private bool m_Stopped;

	#endregion

	#region GameAction overrides

	public BlackjackHumanPlayerTakeBetAction( PlayerBase _Player, PlayerHands _PlayerHands, List<List<List<Chip>>> _Chips2,
											  IChipTray _Tray, BlackjackDealerAnimator _DealerAnimator,
											  Action _OnStart, Action _OnTakeChips, Action _OnFinish )
	{
		m_OnStart = _OnStart;
		m_OnTakeChips = _OnTakeChips;
		m_OnFinish = _OnFinish;

		m_DealerAnimator = _DealerAnimator;

		m_PlayerHands = _PlayerHands;
		m_Player = _Player;
		m_Tray = _Tray;

		m_AllChips = _Chips2;
	}

	public override void Start()
	{
		#region DATA PREPARING

		// Сортируем и мержим стопки

		foreach( var iChipStacks in m_AllChips )
		{
			// Copies every non-empty stack and clears the source list, so the chips are owned only
			// by this action from here on; null and empty stacks are dropped.
			var reversed = new List<List<Chip>>();
			foreach( var iStack in iChipStacks )
			{
				if( iStack != null && iStack.Count > 0 )
				{
					reversed.Add( new List<Chip>( iStack ) );
					iStack.Clear();
				}
			}

			iChipStacks.Clear();
			iChipStacks.AddRange( reversed );

			if( iChipStacks.Count != 0 )
			{
				// Sorting needs at least one stack because the comparer reads _A[0]; every stack
				// left here has a chip.
				iChipStacks.Sort( StacksOrderComparsion );
			}
		}

		// Сносим пустые стопки

		foreach( var iChipStacks in m_AllChips.ToList() )
		{
			if( iChipStacks.Count == 0 )
			{
				// Iterates a copy (ToList) so removing empty passes does not break the
				// enumeration.
				m_AllChips.Remove( iChipStacks );
			}
		}

		// Если идти не к чему - валимся сразу

		if( m_AllChips.Count == 0 )
		{
			// Even with nothing to take, m_OnStart still runs so callers that rely on it (such as
			// removing chips from a list) stay consistent.
			if( m_OnStart != null )
			{
				m_OnStart();
			}
			Pop();
			return;
		}

		#endregion

		// Формируем данные позиций панели

		IEnumerable< IEnumerable< HandTakeBetAction.StackPositionInfo > > positions = m_AllChips.Select( _Pass =>
																	_Pass.Select( _Stack =>
																	new HandTakeBetAction.StackPositionInfo(
																				_Stack[_Stack.Count - 1].transform.position,
																				_Stack[0].transform.position, false ) ) );
		///////

		// Создаём стандартное действие из Hand avatar

		m_HandAction = m_PlayerHands.GetTakeBetAction( positions, m_Tray.GetNextPos );
		// The hand animation polls these counts each frame; they read the live lists, so later
		// reassignment in the callbacks is seen.
		m_HandAction.SetChipsCountInHandFunction( () => m_Chips == null ? 0 : m_Chips.Count );
		m_HandAction.SetChipsCountOnTableFunction( () => m_ChipStacks != null && m_ChipStacks.Count > 0 ? m_ChipStacks[0].Count : 0 );

		m_HandAction.FadeInTime = FADE_IN_TIME;
		m_HandAction.FadeOutTime = FADE_OUT_TIME;

		///////

		m_HandAction.RetakingMoveFinished += OnRetakingMoveFinished;
		m_HandAction.ChipsStaged += OnChipsStaged;
		m_HandAction.ChipsTaked += OnChipsTaked;
		m_HandAction.Ended += OnActionEnded;

		m_HandAction.Start();

		if( m_OnStart != null )
		{
			m_OnStart();
		}
	}

	public override void Update() { }

	// Stop маскируется под нормальное завершение, что бы не нарушить работу Pool:

	public override void Stop()
	{
		m_Stopped = true;

		if (m_HandAction != null)
		{
			m_HandAction.Stop();

			m_HandAction.RetakingMoveFinished -= OnRetakingMoveFinished;
			m_HandAction.ChipsStaged -= OnChipsStaged;
			m_HandAction.ChipsTaked -= OnChipsTaked;
			m_HandAction.Ended -= OnActionEnded;
		}

		if (m_OnFinish != null)
		{
			m_OnFinish();
		}
	}

	public override void Abort()
	{
		// Setting this first makes IsCorrupted true, so a late OnChipsStaged no longer adds chips
		// to the tray.
		m_Aborted = true;

		// Убираем подписку на события

		if( m_HandAction != null )
		{
			m_HandAction.RetakingMoveFinished -= OnRetakingMoveFinished;
			m_HandAction.ChipsStaged -= OnChipsStaged;
			m_HandAction.ChipsTaked -= OnChipsTaked;
			m_HandAction.Ended -= OnActionEnded;

			m_HandAction.Stop();
		}

		// Анимация прервана - собираем всё с большого стола

		if( m_Chips != null )
		{
			if( m_ChipStacks != null )
			{
				foreach( var iStack in m_ChipStacks )
				{
					// Chips still on the table are merged into the hand list so one loop utilizes
					// both.
					m_Chips.AddRange( iStack );
				}
			}

			foreach( var iChip in m_Chips )
			{
				if( iChip.Valid() )
				{
					iChip.Utilize();
				}
			}
		}

		// Передачи, которые ещё не были взяты, тоже убираем со стола

		if( m_AllChips != null )
		{
			foreach( var iPass in m_AllChips )
			{
				foreach( var iStack in iPass )
				{
					foreach( var iChip in iStack )
					{
						if( iChip.Valid() )
						{
							iChip.Utilize();
						}
					}
				}
			}
		}

		if( m_OnFinish != null )
		{
			m_OnFinish();
		}
	}

	#endregion

	#region Utilities

	/// <summary>
	/// Returns a horizontal unit vector from the XZ angle of _Avatar relative to _Center; y is
	/// ignored. Acos gives 0..180 degrees, and a negative x (psi &lt; 0) maps it to 180..360.
	/// </summary>
	static Vector3 GetAvatarNormal( Vector3 _Avatar, Vector3 _Center )
	{
		_Avatar.y = 0f;
		_Center.y = 0f;

		Vector3 dir = ( _Avatar - _Center ).normalized;

		float phi = Mathf.Acos( dir.z ) * Mathf.Rad2Deg;
		float psi = Mathf.Asin( dir.x ) * Mathf.Rad2Deg;

		if( psi < 0 ) { phi = 360 - phi; }

		return Rotate( Vector3.right, -phi );
	}

	/// <summary>
	/// Orders stacks by the x of their first chip's offset from the dealer origin, projected on
	/// that vector. Never returns 0, so equal positions get no stable order.
	/// </summary>
	private int StacksOrderComparsion( List<Chip> _A, List<Chip> _B )
	{
		Vector3 avatarNormal = GetAvatarNormal( Vector3.zero, m_DealerAnimator.TopOrigin() );

		Vector3 a = Vector3.Project( _A[0].transform.position - m_DealerAnimator.TopOrigin(), avatarNormal );
		Vector3 b = Vector3.Project( _B[0].transform.position - m_DealerAnimator.TopOrigin(), avatarNormal );

		return a.x < b.x ? -1 : 1;
	}

	static Vector3 Rotate( Vector3 _Vector, float _Degree )
	{
		return new Vector3( _Vector.x * Mathf.Cos( _Degree * Mathf.Deg2Rad ) - _Vector.z * Mathf.Sin( _Degree * Mathf.Deg2Rad ),
							0,
							_Vector.x * Mathf.Sin( _Degree * Mathf.Deg2Rad ) + _Vector.z * Mathf.Cos( _Degree * Mathf.Deg2Rad ) );
	}

	private void DisableShadows( List<Chip> _Chips )
	{
		foreach( var iChip in _Chips )
		{
			if( iChip != null )
			{
				if( !iChip.InStore )
				{
					iChip.EnableShadow( false );
				}
			}
		}
	}

	/// <summary>
	/// True when chips must not be credited to the tray: aborted, player gone or out of the game.
	/// </summary>
	private bool IsCorrupted()
	{
		return m_Aborted || m_Player == null || !m_Player.InGame();
	}

	#endregion

	#region Callbacks

	// При перемещении фишек из анимации анимированнных фишек в раздачу,
	// Мы делаем фишки чайлдами раздачи, для удобства следующих операций
	// Но если с этой фишкой не будет работать анимация (например нет тайминга для стейджинга)
	// по окончанию анимации она укажет мертвого родителя - соотвествеено нужно вернуть родителя обратно

	private void OnRetakingMoveFinished()
	{
		if( m_Chips != null && m_Chips.Count > 0 )
		{
			// Возвращаем фишкам прежнего родителя

			foreach( var iChip in m_Chips )
			{
				iChip.transform.parent = m_PrevParent;
			}
		}
	}

	/// <summary>
	/// First call (hand empty) takes the next pass and moves its first stack into the hand; later
	/// calls prepend the next table stack to the hand.
	/// </summary>
	private void OnChipsTaked()
	{
		if( m_OnTakeChips != null )
		{
			m_OnTakeChips();
		}

		if( m_Chips == null || m_Chips.Count == 0 ) // Если бы фишек не было никогда
		{
			if( m_AllChips.Count > 0 )
			{
				m_ChipStacks = m_AllChips[0];
				m_AllChips.RemoveAt( 0 );

				if( m_ChipStacks.Count > 0 )
				{
					m_Chips = m_ChipStacks[0];
					m_ChipStacks.RemoveAt( 0 );
				}

				// m_Chips may still be null here if the pass had no stacks; passes are non-empty
				// after Start, so it is set.
				foreach( var iChip in m_Chips )
				{
					// Only the last chip's parent is kept; all chips in a pass are expected to
					// share it.
					m_PrevParent = iChip.transform.parent; // Костыль, объяснения в описании метода OnRetakingMoveFinished
					iChip.transform.parent = m_PlayerHands.ChipsRoot;
				}
			}
		}
		else // Если фишки просто кончились
		{
			if( m_ChipStacks != null && m_ChipStacks.Count > 0 )
			{
				m_Chips.InsertRange( 0, m_ChipStacks[0] );
				m_ChipStacks.RemoveAt( 0 );
			}

			// Тоже костыль

			foreach( var iChip in m_Chips )
			{
				iChip.transform.parent = m_PlayerHands.ChipsRoot;
			}
		}

		if( m_Chips != null )
		{
			DisableShadows( m_Chips );
		}
	}

	/// <summary>
	/// Each valid chip is credited to the player's tray by type, unless IsCorrupted, and is always
	/// utilized; the hand and table lists are then dropped.
	/// </summary>
	private void OnChipsStaged()
	{
		// Кладём новую фишку в сейф,

		foreach( var iChip in m_Chips )
		{
			if( iChip.Valid() )
			{
				if( !IsCorrupted() )
				{
					m_Tray.AddChipInTheEnd( m_Player, iChip.Type, false, false );
				}

				iChip.Utilize();
			}
		}

		m_Chips.Clear();
		m_ChipStacks = null;
	}

	private void OnActionEnded()
	{
		// Если действие уже остановлено через Stop - Pop не делаем
		if( !m_Stopped )
		{
			Pop();
		}
	}

	#endregion
}
