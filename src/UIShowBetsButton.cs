/*
 * An eye button that shows one player's bets on the roulette table for a limited time. In NORMAL
 * state the small eye is visible; clicking it during betting switches to TIMER, showing the big
 * eye and a progress ring and pointing the roulette's VisibleChipStackPlace at the player's seat.
 * Update drains the ring over six seconds. It returns to NORMAL on timeout, on a big-eye click,
 * when the table starts moving, when there is no player, or when another seat becomes visible.
 */
using System;
using UnityEngine;

public class UIShowBetsButton : UINode
{
	
	#region ENUMERATOR
	
	public enum State
	{
		NORMAL = 0,
		TIMER = 1
	}
	
	#endregion


	#region CONST
	
	private const	float	TIMEOUT = 6.0f;
	
	#endregion




	#region PRIVATE_VARIABLES

	private UIButton			m_BigEyeButton;
	private UIButton			m_SmallEyeButton;

	private UISplineProgress	m_Progress;



	private	PlayerBase			m_Player;
	private State				m_CurrentState;


	private float	m_TimeoutStartTime;
	private float	m_TimeoutTime;

	private Roulette		m_Roulette;
	private Action<bool>	m_OnToggle;

	#endregion





	#region CREATION

	public static UIShowBetsButton Create(UINode _Holder, string _ID, Rect _Rect, Roulette _Roulette, PlayerBase _Player, Action<bool> _OnToggle = null)
	{
		UIShowBetsButton _newUIShowBetsButton = UITools.CreateObject<UIShowBetsButton>(_Holder, _ID);
		_newUIShowBetsButton.Create(_Rect, _Roulette, _Player, _OnToggle);

		return _newUIShowBetsButton;
	}

	#endregion








	#region PROPERTIES
	protected Color		DefaultColor {get{ return	Color.white; }}
	protected Color		PlayerColor {	
		get	{ 
			// A player who has left, or one that is not an IPlayerColor, falls back to white.
			if (m_Player != null && !m_Player.Leave)
			{
				IPlayerColor c = m_Player as IPlayerColor;

				return	c != null ? c.GetBetColor(DefaultColor) : DefaultColor;
			}
			return DefaultColor;
		} 
	}



	private	bool		IsTimeout { get	{ return	Time.time - m_TimeoutStartTime	> 	m_TimeoutTime; } }
	#endregion


	

	
	#region CREATION_AND_UPDATE
	
	private void Create(Rect _Rect, Roulette _Roulette, PlayerBase _Player, Action<bool> _OnToogle)
	{
		base.Create(_Rect);
		m_Player	= _Player;
		m_Roulette	= _Roulette;
		m_OnToggle	= _OnToogle;

		m_BigEyeButton = UIButton.Create(this, "big", new Rect(5.0f, 5.0f, 52.0f, 52.0f), string.Empty, UIRender.GetStyle("roulette_tournament_playerview_big_eye"),
										 OnBigClicked, UIButtonHoverModificator.DarkeningEffect);

		
		// Centres the full-size small eye over the big one: a 62-wide rect gives olddif 10 and x =
		// 5 - 5 = 0.
		float olddif = (_Rect.width - m_BigEyeButton.Rect.width);
		float x = (5.0f - olddif * 0.5f);
		m_SmallEyeButton = UIButton.Create(this, "small", new Rect(x, x, _Rect.width, _Rect.height), string.Empty, UIRender.GetStyle("roulette_tournament_playerview_small_eye"),
										 OnSmallClicked, UIButtonHoverModificator.DarkeningEffect);

		m_Progress = UISplineProgress.Create(this, "progress", new Rect(12.0f, 14.0f, 38.0f, 38.0f), 2.0f,
											 ResourceManager.Load<SplineSerialized>("CircleSplineSmall").GetSpline(), true, false);
		m_Progress.Progress = 0.0f;
		m_Progress.Color	= PlayerColor;
		


		m_CurrentState = State.NORMAL;
		UpdateState();

		// Touch padding uses the larger of 5 and x, so it is at least 5.
		float max = Mathf.Max(5.0f, x);
		TouchOffset = new RectOffs(-max, max, -max, max);
	}
	

	private void Update()
	{
		UpdateView();
	}

	#endregion


	#region UPDATE_VIEW
	
	private void UpdateState()
	{
		if (this.IsNotNULL(m_SmallEyeButton))
		{
			m_SmallEyeButton.gameObject.SetActive(m_CurrentState == State.NORMAL);
		}
		if (this.IsNotNULL(m_BigEyeButton))
		{
			m_BigEyeButton.gameObject.SetActive(m_CurrentState == State.TIMER);
		}
		
		if (this.IsNotNULL(m_Progress))
		{
			m_Progress.gameObject.SetActive(m_CurrentState == State.TIMER);
			m_Progress.Progress = 0.0f;
		}
	}


	/// <summary>
	/// Does nothing when already in the requested state, so callbacks fire only on real
	/// transitions; passing false skips updating the roulette's visible place.
	/// </summary>
	private void ChangeState(State _State, bool _InvokeToogle = true)
	{
		if (m_CurrentState != _State)
		{
			m_CurrentState = _State;
			UpdateState();

			// The countdown restarts on every entry into TIMER, after UpdateState has reset the
			// ring.
			if (m_CurrentState == State.TIMER)
			{
				m_TimeoutStartTime = Time.time;
				m_TimeoutTime = TIMEOUT;
			}

			if (m_OnToggle != null)
			{
				m_OnToggle(m_CurrentState == State.TIMER);
			}

			if (_InvokeToogle)
			{
				InvokeOnToggle(m_CurrentState == State.TIMER);
			}
		}
	}
	
	private void InvokeOnToggle(bool _Toggle)
	{
		if (_Toggle)
		{
			// Needs m_Roulette and m_Player set; UpdateView later compares this place with the
			// player's seat.
			m_Roulette.VisibleChipStackPlace.Set(m_Player.PlaceIndex);
		}
		else
		{
			m_Roulette.VisibleChipStackPlace.Reset();
		}
	}
	
	private	void	OnBigClicked()
	{
		ChangeState(State.NORMAL);
	}
	
	private void	OnSmallClicked()
	{
		if (this.IsNotNULL(m_Roulette) && m_Roulette.IsBetstate())
		{
            ChangeState(State.TIMER);
		}
	}







	protected void	UpdateView()
	{
		if (m_CurrentState == State.TIMER && this.IsNotNULL(m_Progress))
		{
			// The ring runs from 1 down to 0: 1.5 s into the 6 s timeout gives 1 - 1.5/6 = 0.75.
			m_Progress.Progress = 1.0f - (Time.time - m_TimeoutStartTime) / m_TimeoutTime;
			if(IsTimeout)
			{
				ChangeState(State.NORMAL);
			}
		}
		if(this.IsNotNULL(m_Roulette) && m_CurrentState != State.NORMAL)
		{
			// Leaves TIMER without calling InvokeOnToggle, so a place set for another seat is not
			// reset here.
			if (m_Player == null || m_Roulette.TableAnimator.IsStartedMove || m_Roulette.VisibleChipStackPlace.Place != m_Player.PlaceIndex)
			{
				ChangeState(State.NORMAL, false);
			}
		}
	}
	
	#endregion

    
}
