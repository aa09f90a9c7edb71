/*
 * Builds a horizontally scrolling row of tournament entry buttons and keeps it in step with the
 * tournament schedules. Create takes a snapshot of the current and upcoming weekly, MTT, party and
 * boost entries from TournamentManager. It always adds the sit-and-go and shootout buttons, adds
 * each other button only when its schedule has an entry, and then sizes the scroll area to fit the
 * row. Each frame Update polls the snapshot; when an entry ends or starts, the row is rebuilt from
 * scratch, or the reopen callback runs instead. Showreel scrolls to the far end and springs back
 * toward a chosen button.
 */
using System;
using System.Collections;
using UnityEngine;

public class UITournamentsList : UINode {
	/// <summary>
	/// Names a button kind for Showreel; GetChildByType maps each value to its button class.
	/// </summary>
	public enum ButtonType{
		SHOOTOUT,SITNGO,BOOST,PARTY,MTT,WEEKLY
	}
	/// <summary>
	/// Stored so RecreateButtons can call Create again with the same arguments.
	/// </summary>
	private UINode m_Parent;
	private Action m_Close;
	private Action m_Reopen;
	/// <summary>
	/// Snapshot of the schedules taken in Create; a non-null field means a button shows it, and the
	/// Update checks clear a field once that entry's state changes.
	/// </summary>
	private WeeklyTournamentInfo m_CurrentTournament;
	private WeeklyTournamentInfo m_NextTournament;
	private PartyInfo m_CurrentParty;
	private PartyInfo m_UpcomingParty;
	private BoostTournamentInfo m_CurrentBoost;
	private BoostTournamentInfo m_UpcomingBoost;
	private MTTTournamentInfo m_CurrentMTT;
	private MTTTournamentInfo m_UpcomingMTT;
	private UIDraggable m_Scroll;
	
	public static UITournamentsList Create(UINode _Group, string _ID, Rect _Rect, Action _Close, Action _Reopen) {
		var _node = UITools.CreateObject<UITournamentsList>(_Group, _ID);
		_node.Create(_Group, _Rect, _Close,_Reopen);
		return _node;
	}
	
	private void Create(UINode _Parent, Rect _Rect, Action _Close, Action _Reopen) {
		Create(_Rect);
		m_Close = _Close;
		m_Reopen = _Reopen;

		m_Parent = _Parent;
		// The multiview layout uses tighter spacing but larger buttons (300x420 rather than
		// 280x400).
		bool hasMultiView = UICamera.width > 960f && Account.instance.EnableMultiview;
		float _Spacing = hasMultiView ? 15 : 20;
		float _ButtonW = hasMultiView ? 300 : 280;
		float _ButtonH = hasMultiView ? 420 : 400;
		// Running horizontal position; each button advances it by 20 plus the button width,
		// whatever _Spacing is.
		float _Width = _Spacing;
		
		m_Scroll = UIDraggable.Create(this, "scroll", RectInLCS, Vector2.right, UIDraggable.DraggableBehavior.None);

		m_CurrentTournament = TournamentManager.Instance.WeeklySchedule.Current;
		m_NextTournament = TournamentManager.Instance.WeeklySchedule.Upcoming;
			
		m_CurrentParty = TournamentManager.Instance.PartySchedule.Current;
		m_UpcomingParty = TournamentManager.Instance.PartySchedule.Upcoming;

		m_CurrentBoost = TournamentManager.Instance.BoostSchedule.Current;
		m_UpcomingBoost = TournamentManager.Instance.BoostSchedule.Upcoming;

		m_CurrentMTT = TournamentManager.Instance.MTTSchedule.Current;
		m_UpcomingMTT = TournamentManager.Instance.MTTSchedule.Upcoming;
		
		if (m_CurrentTournament != null || m_NextTournament != null) {
			CreateWeeklyTournamentButton(new Rect(_Width, 20f, _ButtonW, _ButtonH));
			_Width += 20f + _ButtonW;
		}
		
		CreateSngButton(new Rect(_Width, 20f, _ButtonW, _ButtonH));
		_Width += 20f + _ButtonW;
		
		// The shootout slot is not added here; each optional button after it first steps past the
		// previous button, so _Width stays at the left edge of the last button placed.
		CreateShootoutButton(new Rect(_Width, 20f, _ButtonW, _ButtonH));
		
		
		if(m_CurrentMTT != null || m_UpcomingMTT != null) {
			_Width += 20f + _ButtonW;
			CreateMTTButton(new Rect(_Width, 20f, _ButtonW, _ButtonH));
		}
		
		if (m_CurrentParty != null || m_UpcomingParty != null) {
			_Width += 20f + _ButtonW;
			CreatePartyButton(new Rect(_Width, 20f, _ButtonW, _ButtonH));
		}
		
		if (m_CurrentBoost != null || m_UpcomingBoost != null) {
			_Width += 20f + _ButtonW;
			CreateBoostButton(new Rect(_Width, 20f, _ButtonW, _ButtonH));
		}
		
		// Closes the row with the last button's width plus the right margin. With no optional
		// schedules and no multiview: 20, then 320 after sit-and-go, then 320 + 280 + 20 = 620.
		_Width += _ButtonW + _Spacing;

		var _VisibleWidth = UICamera.width - (hasMultiView ? 0 : 80);
		
		var _ContentWidth = Mathf.Min(_Width, _VisibleWidth);
		var _ContentHeight = _ButtonH + 40f;
		
		// When the row fits inside the visible width, dragging is locked.
		var _Lock = _Width < _VisibleWidth ? true : false;
		
		m_Scroll.RectInLCS = RectInLCS = new Rect(0f, 0f, _ContentWidth, _ContentHeight);
		
		m_Scroll.Lock = _Lock;
		// The movable content spans the whole row width, while the outer rect is capped at the
		// visible width, so an unlocked row reaches its hidden part by dragging.
		m_Scroll.Movable.RectInLCS = new Rect(_Lock ? (_ContentWidth - _Width) / 2f : 0f, 0f, _Width, _ContentHeight);
	}

	/// <summary>
	/// A check that fires calls Create, which reads the schedules again, so the checks later in the
	/// same frame see the fresh snapshot.
	/// </summary>
	void Update() {
		CheckIfCurrentTournamentFinished();
		CheckIfNextTournamentStarted();
		
		CheckIfCurrentPartyFinished();
		CheckIfCurrentPartyStarted();
		
		CheckIfCurrentBoostFinished();
		CheckIfCurrentBoostStarted();
		
		CheckIfCurrentMTTFinished();
		CheckIfCurrentMTTStarted();
	}
	
	/// <summary>
	/// Does nothing when the row is locked, because nothing can scroll; stopping coroutines means
	/// only one showreel runs at a time.
	/// </summary>
	public void Showreel(ButtonType? _RecenterTo)
	{
		if (m_Scroll.IsNULL() || m_Scroll.Lock)
			return;

		StopAllCoroutines();

		StartCoroutine(ShowreelRoutine(0.5f, 10f, _RecenterTo));
	}

	/// <summary>
	/// Returns the first child of the movable content whose class matches; returns null for a null
	/// type or when that button was never created.
	/// </summary>
	private UINode GetChildByType(ButtonType? _To)
	{
		if(_To == null)
			return null;
			
		foreach(var _Node in m_Scroll.Movable.GetChilds())
		{
			if(_To == ButtonType.BOOST && _Node is UITournamentButtonBoost)
				return _Node;
			
			if(_To == ButtonType.MTT && _Node is UITournamentButtonMTT)
				return _Node;

			if(_To == ButtonType.PARTY && _Node is UITournamentButtonParty)
				return _Node;

			if(_To == ButtonType.SHOOTOUT && _Node is UITournamentButtonShootout)
				return _Node;

			if(_To == ButtonType.SITNGO && _Node is UITournamentButtonSitNGo)
				return _Node;
			
			if(_To == ButtonType.WEEKLY && _Node is UITournamentButtonWeekly)
				return _Node;
		}
		return null;
	}
	
	private IEnumerator ShowreelRoutine(float _Delay, float _Strength, ButtonType? _RecenterTo)
	{
		m_Scroll.MoveToEnd(true);

		yield return new WaitForSeconds(_Delay);

		// Gives up if the user touched the scroll during the delay, so it does not fight a drag.
		if (m_Scroll.Pressed)
			yield break;

		// Raises the spring force to at least 1 for this move and restores it right after MoveBy.
		var backup = m_Scroll.RecenterSpringForce;
		m_Scroll.RecenterSpringForce = Mathf.Max(1f, _Strength);
		
		UINode _Child = GetChildByType(_RecenterTo);
		
		Vector2 _Offset;
		
		if(_Child.IsNotNULL()) {
			
			_Offset = m_Scroll.OffsetToTarget(_Child, true);
			// Keeps the move between zero and the distance that brings the row offset back to
			// zero, so it never overshoots the start.
			_Offset.x = Mathf.Clamp(_Offset.x, 0f, -m_Scroll.Movable.Offset.x);
		}
		else {
			// With no target, the whole offset is undone, returning to the start of the row.
			_Offset = -m_Scroll.Movable.Offset;
		}
		
		m_Scroll.MoveBy(_Offset, false);
		
        m_Scroll.RecenterSpringForce = backup;
	}

	void CreateWeeklyTournamentButton(Rect _Rect) {
		// Shows the running weekly tournament, or the upcoming one when none is running; the
		// party, boost and MTT builders follow the same rule.
		var _Node = UITournamentButtonWeekly.Create(m_Scroll.Movable, "sitngo", _Rect, m_Close, m_CurrentTournament ?? m_NextTournament);
	}

	void CreateSngButton(Rect _Rect) {
		var _Node = UITournamentButtonSitNGo.Create(m_Scroll.Movable, "sitngo", _Rect, m_Close);
	}
	
	void CreateShootoutButton(Rect _Rect) {
		var _Node = UITournamentButtonShootout.Create(m_Scroll.Movable, "shootout", _Rect, m_Close);
	}

	void CreatePartyButton(Rect _Rect) {
		var _Node = UITournamentButtonParty.Create(m_Scroll.Movable, "party", _Rect, m_Close, m_CurrentParty ?? m_UpcomingParty);
	}

	void CreateBoostButton(Rect _Rect) {
		var _Node = UITournamentButtonBoost.Create(m_Scroll.Movable, "party", _Rect, m_Close, m_CurrentBoost ?? m_UpcomingBoost);
	}
	
	void CreateMTTButton(Rect _Rect) {
		var _Node = UITournamentButtonMTT.Create(m_Scroll.Movable, "party", _Rect, m_Close, m_CurrentMTT ?? m_UpcomingMTT);
	}

	/// <summary>
	/// Clears every child and reruns Create with the node's current Rect; that builds a new scroll,
	/// takes a new snapshot and recomputes the size.
	/// </summary>
	void RecreateButtons() {
		if (this.IsNULL())
			return;
		
		// Recreate buttons
		RemoveAllNodes();
		
		Create(m_Parent, Rect, m_Close, m_Reopen);
	}

	/// <summary>
	/// A current entry that stopped being active is cleared; when no successor is queued and a
	/// reopen callback exists, that callback replaces the rebuild.
	/// </summary>
	void CheckIfCurrentTournamentFinished() {
		if (m_CurrentTournament == null)
			return;
		if (m_CurrentTournament.IsActive)
			return;

		m_CurrentTournament = null;
		
		if(m_NextTournament == null && m_Reopen != null) {
			m_Reopen();
		}
		else
		{
			RecreateButtons();	
		}
	}
	
	/// <summary>
	/// An upcoming entry that became active is cleared and the row is rebuilt, so Create reads it
	/// again from the schedule.
	/// </summary>
	void CheckIfNextTournamentStarted() {
		if (m_NextTournament == null)
			return;
		if (!m_NextTournament.IsActive)
			return;

		m_NextTournament = null;
		
		RecreateButtons();
	}
	
	/// <summary>
	/// Same finish handling as the weekly check, applied to parties.
	/// </summary>
	void CheckIfCurrentPartyFinished() {
		if (m_CurrentParty == null)
			return;
		if (m_CurrentParty.IsActive)
			return;

		m_CurrentParty = null;
		
		if(m_UpcomingParty == null && m_Reopen != null) {
			m_Reopen();
		}
		else
		{
			RecreateButtons();	
		}
	}
	
	void CheckIfCurrentPartyStarted() {
		if (m_UpcomingParty == null)
			return;
		if (!m_UpcomingParty.IsActive)
			return;

		m_UpcomingParty = null;

		RecreateButtons();
	}
	
	// BOOST
	
	void CheckIfCurrentBoostFinished() {
		// Same finish handling, applied to boost tournaments.
		if (m_CurrentBoost == null)
			return;
		if (m_CurrentBoost.IsActive)
			return;

		m_CurrentBoost = null;
		
		if(m_UpcomingBoost == null && m_Reopen != null) {
			m_Reopen();
		}
		else
		{
			RecreateButtons();	
		}
	}
	
	void CheckIfCurrentBoostStarted() {
		if (m_UpcomingBoost == null)
			return;
		if (!m_UpcomingBoost.IsActive)
			return;

		m_UpcomingBoost = null;

		RecreateButtons();
	}
	
	// MTT
	
	
	void CheckIfCurrentMTTFinished() {
		// Same finish handling, applied to MTTs.
		if (m_CurrentMTT == null)
			return;
		if (m_CurrentMTT.IsActive)
			return;

		m_CurrentMTT = null;
		
		if(m_UpcomingMTT == null && m_Reopen != null) {
			m_Reopen();
		}
		else
		{
			RecreateButtons();	
		}
	}
	
	void CheckIfCurrentMTTStarted() {
		if (m_UpcomingMTT == null)
			return;
		if (!m_UpcomingMTT.IsActive)
			return;

		m_UpcomingMTT = null;

		RecreateButtons();
	}
}
