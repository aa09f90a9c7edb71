using System.Collections.Generic;
using UnityEngine;

using System;

using GameActions;


/// <summary>
/// Animates the account player's view moving to seat m_AccountPlace, shifting in-game neighbours
/// between the old and new seats by one. Start finds the account's current seat among five, pops at
/// once when no move is needed, records from/to pairs, writes the new PlaceIndex values and clears
/// the old cells and trays immediately, then pins each view at its old screen spot. Update feeds
/// Move a 0–1 phase over MOVE_TIME and pops at 1. Stop and Abort both snap to the end, but only
/// Stop raises the finish callback.
/// </summary>
public class GUIPlayersRepositionAction : GameAction
{
    #region Variables: Private hideinInspector

    /// <summary>
    /// Total animation length in seconds, since the phase is measured with Time.time.
    /// </summary>
    private const float MOVE_TIME = 1.2f;

    /// <summary>
    /// Stays -1 when no in-game account player is found, which makes Start skip the move.
    /// </summary>
    private int m_FromPlace = -1;
    private System.Action m_OnStart;
    private System.Action m_OnFinish;
    private System.Action m_OnStartMoving;

    private List<PlayerViewDesc> m_PlayerViews = new List<PlayerViewDesc>();
    private Baccarat m_Bcc;
    private int m_AccountPlace;
    private bool m_Instant;
    private float m_StartTime;
    /// <summary>
    /// Set when Start found nothing to move, so InstantAnimation returns without touching views.
    /// </summary>
    private bool m_RebaseIsNeedless;
    /// <summary>
    /// Guards m_OnStartMoving so it fires once, when the account's second leg begins.
    /// </summary>
    private bool m_MovingStarted;

    #endregion

    #region Constructors: Public

    public GUIPlayersRepositionAction(Baccarat _Baccarat, int _AccountPlace, System.Action _OnStart = null, System.Action _OnFinish = null, System.Action _OnStartMoving = null, bool _Instant = false)
    {
        this.m_OnStart = _OnStart;
        this.m_OnFinish = _OnFinish;
        this.m_OnStartMoving = _OnStartMoving;
        this.m_AccountPlace = _AccountPlace;
        this.m_Bcc = _Baccarat;
        this.m_Instant = _Instant;
    }

    #endregion

    #region Properties: Private readonly
    private Vector2 CenterPlace
    {
        get
        {
            var p = this.m_Bcc.GUIPlayersAnim.GetPlayerScreenPlace(this.m_AccountPlace);
            // A point 288 units below the target seat on y: a seat at (500, 600) gives (500, 312).
            return new Vector2(p.x, p.y - 288.0f);
        }
    }
    #endregion
    #region Methods: Public override

    public override void Start()
    {
        if (this.m_OnStart != null) this.m_OnStart();


        this.m_StartTime = Time.time;

        // This flag becomes false when some in-game player already sits at the target seat, and
        // only then are neighbours shifted.
        var AccountPlayerInGame = true;
        for (var i = 0; i < 5; i++)
        {
            var view = this.m_Bcc.GUIPlayersAnim.GetPlayerView(i);
            if (view.IsNotNULL() && view.Player.InGame())
            {
                if (view.Player.Info.IsAccount) this.m_FromPlace = view.Player.PlaceIndex;
                if (view.Player.PlaceIndex == this.m_AccountPlace) AccountPlayerInGame = false;
            }
        }


        if (this.m_FromPlace == this.m_AccountPlace || this.m_FromPlace == -1)
        {
            this.m_RebaseIsNeedless = true;
            Pop();
            return;
        }
        for (var i = 0; i < 5; i++)
        {
            // Only seats in the inclusive range between the old and target seats are considered.
            if (i < Math.Min(this.m_FromPlace, this.m_AccountPlace) || i > Math.Max(this.m_FromPlace, this.m_AccountPlace)) continue;

            var view = this.m_Bcc.GUIPlayersAnim.GetPlayerView(i) as GUIPlayerViewDefault;
            if(view.IsNotNULL() && view.Player.InGame())
            {
                // The account's view goes to the target, and others step one seat toward the
                // vacated one: moving from 4 to 1 with seat 1 occupied maps 1→2, 2→3, 3→4 and 4→1.
                if (view.Player.PlaceIndex == this.m_FromPlace)
                    this.m_PlayerViews.Add(new PlayerViewDesc(view, view.Player.PlaceIndex, this.m_AccountPlace));
                else if(!AccountPlayerInGame)
                    this.m_PlayerViews.Add(new PlayerViewDesc(view, view.Player.PlaceIndex, (this.m_FromPlace > this.m_AccountPlace)? view.Player.PlaceIndex + 1 : view.Player.PlaceIndex - 1));
            }
        }
        var views = new List<PlayerViewDesc>(this.m_PlayerViews);
        foreach(var view in views)
        {
            // PlaceIndex is final before any animation, and each old seat's cells and tray are
            // cleared.
            view.PlayerView.Player.PlaceIndex = view.ToPlace;

            var cells = this.m_Bcc.GUITabloControl.GetCells(view.FromPlace);
            foreach (var cell in cells) cell.Clear();

            this.m_Bcc.GetPlayerTray(view.FromPlace).Clear();
        }

        // Each view is placed at its old screen position so the movement starts there despite the
        // new PlaceIndex.
        foreach(var view in this.m_PlayerViews)
        {
            Vector2 pos = this.m_Bcc.GUIPlayersAnim.GetPlayerScreenPlace(view.FromPlace);
            this.m_Bcc.GUIPlayersAnim.SetupPlayerPosition(view.PlayerView.Player, pos);
        }

        if (this.m_Instant) this.Pop();
    }

    public override void Update()
    {
        // After 0.6 s the phase is 0.5, and from 1.2 s on the clamp holds it at exactly 1.
        var phase = Mathf.Clamp01((Time.time - this.m_StartTime) / MOVE_TIME);

        this.Move(phase);

        if (Mathf.Approximately(1.0f, phase))
            this.Pop();
    }

    public override void Stop()
    {
        // Snapping here makes a stopped or aborted action leave every view in its final seat.
        this.InstantAnimation();
        if (this.m_OnFinish != null) this.m_OnFinish();
    }

    public override void Abort()
    {
        this.InstantAnimation();
    }

    #endregion

    #region Methods: Private

    private void InstantAnimation()
    {
        if (this.m_RebaseIsNeedless) return;
        // Move(1.0f) puts views at their end points; then tray, bets and orientation are
        // refreshed, with seats 0–2 facing LEFT and higher ones RIGHT.
        this.Move(1.0f);
        foreach (var field in this.m_PlayerViews)
        {
            if (field.PlayerView.IsNULL() || !field.PlayerView.Player.InGame()) continue;
            this.m_Bcc.GetPlayerTray(field.PlayerView.Player.PlaceIndex).Refresh(field.PlayerView.Player, true);
            this.m_Bcc.DealerAnimator.UpdateAllBets((field.PlayerView.Player as PlayerBaccarat), _Instant: true);
            field.PlayerView.UpdateOrientation((field.PlayerView.Player.PlaceIndex <= 2) ? PlayerViewOrientation.LEFT : PlayerViewOrientation.RIGHT);
        }

        foreach(var field in this.m_PlayerViews)
        {
            this.m_Bcc.GUIPlayersAnim.SetupPlayerPosition(field.PlayerView.Player, null);
        }
    }

    private void Move(float _Phase)
    {
        for (var i = 0; i < this.m_PlayerViews.Count; i++)
        {
            var field = this.m_PlayerViews[i];
            var view = field.PlayerView;
            if (view.IsNULL() || !view.Player.InGame()) continue;
            // Splits the timeline at 40%: at phase 0.2 the account is halfway to CenterPlace, and
            // at 0.7 it is halfway through its second leg.
            var phaseCent = 0.4f;

            if(view.Player.Info.IsAccount)
            {
                if (_Phase < phaseCent)
                {
                    var cPhase = _Phase / phaseCent;
                    var p1 = this.CenterPlace;
                    // The first leg starts from m_FromPlace, the account's old seat, rather than
                    // from the descriptor's FromPlace.
                    var p0 = this.m_Bcc.GUIPlayersAnim.GetPlayerScreenPlace(this.m_FromPlace);
                    var pos = Utility.EaseOutQuadFunc(p0, p1, cPhase);
                    this.m_Bcc.GUIPlayersAnim.SetupPlayerPosition(view.Player, pos);
                }
                else
                {
                    if (!this.m_MovingStarted)
                    {
                        this.m_MovingStarted = true;
                        if (this.m_OnStartMoving != null) this.m_OnStartMoving();
                    }
                    var cPhase = (_Phase - phaseCent) / (1.0f - phaseCent);
                    var p0 = this.m_Bcc.GUIPlayersAnim.GetPlayerScreenPlace(this.m_AccountPlace);
                    var p1 = this.CenterPlace;
                    // The second leg eases from CenterPlace to the target seat.
                    var pos = Utility.EaseInOutQuad(p1, p0, cPhase);
                    this.m_Bcc.GUIPlayersAnim.SetupPlayerPosition(view.Player, pos);
                }
            }
            else
            {
                // Other players stay still for the first 40% and only then ease from their old
                // seat to their new one.
                if (_Phase > phaseCent)
                {
                    var cPhase = (_Phase - phaseCent) / (1.0f - phaseCent);
                    var p1 = this.m_Bcc.GUIPlayersAnim.GetPlayerScreenPlace(field.ToPlace);
                    var p0 = this.m_Bcc.GUIPlayersAnim.GetPlayerScreenPlace(field.FromPlace);
                    var pos = Utility.EaseInOutQuad(p0, p1, cPhase);
                    this.m_Bcc.GUIPlayersAnim.SetupPlayerPosition(view.Player, pos);
                }
            }
        }
    }

    #endregion

    /// <summary>
    /// Pairs a player view with its old and new seat indices, fixed at construction.
    /// </summary>
    private class PlayerViewDesc
    {
        #region Properties

        public GUIPlayerViewDefault PlayerView { get; private set; }
        public int FromPlace { get; private set; }
        public int ToPlace { get; private set; }

        #endregion

        #region Constructor

        public PlayerViewDesc(GUIPlayerViewDefault _PlayerView, int _FromPlace, int _ToPlace)
        {
            this.PlayerView = _PlayerView;
            this.FromPlace = _FromPlace;
            this.ToPlace = _ToPlace;
        }

        #endregion
    }
}
