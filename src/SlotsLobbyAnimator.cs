/*
 * Drives the lobby zoom between zoomed out (phase 0) and zoomed in on one slots table (phase 1).
 * ZoomIn and ZoomOut either jump there at once or start a coroutine that lerps Phase over a fixed
 * duration. Every change of Phase slides the unselected tables sideways, away from the selected
 * one, darkens them and raises OnPhaseChanged. In HD builds, or when already at the target, the
 * zoom is skipped and only the callback runs.
 */
using System;
using System.Collections;
using UnityEngine;

public class SlotsLobbyAnimator : MonoBehaviour
{
    public event Action         OnAnimationStarted;
	public event Action         OnAnimationFinished;
	public event Action<float>  OnPhaseChanged;
	public event Action         OnTablesLoaded;	
	
	/// <summary>
	/// Durations of the animated zooms, in seconds.
	/// </summary>
	private const float ZOOM_IN_DURATION  = 0.95f;
	private const float ZOOM_OUT_DURATION = 0.65f;

    private float           m_Phase;
    
	public SlotsLobbyState           State      { get; private set; }
	public SlotsType                 SlotsType  { get; private set; }
    public UIBaseTableView           TableView  { get; private set; }
    public UITableList               TableList  { get; set; }
    
    public float                     Phase
    {
    	get { return m_Phase; }
        // Clamps to 0..1 and ignores approximately equal values, so an unchanged phase causes no
        // layout pass and no event.
        private set
        {
            var phase = Mathf.Clamp01(value);
            
            if (Mathf.Approximately(phase, m_Phase))
                return;
            
            m_Phase = phase;
            
            ProccessLobbyPhase(m_Phase);
            
            if (OnPhaseChanged != null)
                OnPhaseChanged(m_Phase);
        }
    }

	public void ZoomIn(SlotsType _SlotsType, bool _Instant = false, UIBaseTableView _TableView = null, Action _Finished = null)
	{
		// Cancels any zoom in progress, so its callback never runs and the new zoom starts from
		// the current phase.
		StopAllCoroutines();

		// Returns early without the started or finished events; only the callback is invoked.
		if (AppConfig.IS_HD || State == SlotsLobbyState.ZOOMED_IN)
		{
		    if (_Finished != null)
		        _Finished();

			return;
		}
		
		SlotsType = _SlotsType;

		// An inactive object cannot run coroutines, so it always takes the instant path.
		if (_Instant || !gameObject.activeInHierarchy)
		{
			SetState(1, SlotsLobbyState.ZOOMED_IN);
			
		    if (_Finished != null)
		        _Finished();
		}
		else
		{
		    State     = SlotsLobbyState.ZOOMING_IN;
		    // A table given by the caller is kept, so FindTableView uses it instead of searching
		    // by SlotsType.
		    TableView = _TableView;
		    
			StartCoroutine(AnimationRoutine(1, ZOOM_IN_DURATION, SlotsLobbyState.ZOOMED_IN, _Finished));
		}
    }
    
	public void ZoomOut(bool _Instant = false, Action _Finished = null)
	{
		StopAllCoroutines();
		
		if (AppConfig.IS_HD || State == SlotsLobbyState.ZOOMED_OUT)
		{
		    if (_Finished != null)
		        _Finished();

			return;
		}

		if (_Instant || !gameObject.activeInHierarchy)
		{
			SetState(0, SlotsLobbyState.ZOOMED_OUT);

		    if (_Finished != null)
		        _Finished();
        }
		else
		{
		    State     = SlotsLobbyState.ZOOMING_OUT;
		    // Clearing TableView makes the next phase update search again for the table that
		    // matches SlotsType.
		    TableView = null;
		    
            StartCoroutine(AnimationRoutine(0, ZOOM_OUT_DURATION, SlotsLobbyState.ZOOMED_OUT, _Finished));
        }
    }
	
	/// <summary>
	/// One-shot: the listeners are removed after they fire.
	/// </summary>
	public void InvokeTablesLoaded()
	{
		if (OnTablesLoaded != null)
			OnTablesLoaded();
		OnTablesLoaded = null;
	}

	/// <summary>
	/// Phase is set before State, so ProccessLobbyPhase still sees the previous State and TableView
	/// during that update.
	/// </summary>
	private void SetState(float _Phase, SlotsLobbyState _State)
	{
		if (OnAnimationStarted != null)
			OnAnimationStarted();
		Phase     = _Phase;
		State     = _State;
		TableView = null;
		if (OnAnimationFinished != null)
			OnAnimationFinished();
	}

    private IEnumerator AnimationRoutine(float _Target, float _Duration, SlotsLobbyState _FinalState, Action _Finished)
    {
        if (OnAnimationStarted != null)
            OnAnimationStarted();

        // Starting from the current phase keeps an interrupted zoom smooth: a zoom-out stopped at
        // 0.4 is followed by a zoom-in that lerps from 0.4 to 1 over 0.95 s.
        var source = m_Phase;
        var target = Mathf.Clamp01(_Target);
        var time   = 0.0f;
        
        while (time < _Duration)
        {
            yield return null;
            
            time  += Time.deltaTime;
            
            Phase = Mathf.Lerp(source, target, time / _Duration);
        }
        
        // Snaps to the exact target after the loop, then runs the caller's callback before
        // OnAnimationFinished.
        Phase     = target;
        State     = _FinalState;
		TableView = null;
			
        if (_Finished != null)
            _Finished();
        
        if (OnAnimationFinished != null)
            OnAnimationFinished();
    }
    
    /// <summary>
    /// Keeps an existing TableView. Otherwise it takes the first UISlotsTableView whose SlotsType
    /// matches, resetting its pivot to the centre of its local rect and its colour to white; if
    /// none matches, TableView stays null.
    /// </summary>
    private void FindTableView()
    {
        var result = TableView;
        
        if (result.IsNotNULL())
            return;
            
        foreach (var t in TableList.GetTables())
        {
            var table = t as UISlotsTableView;
            
            if (table.IsNotNULL() && table.SlotsType == SlotsType)
            {
                result = table;
                result.PivotOffset  = result.RectInLCS.center;
                result.TableColor   = UnityEngine.Color.white;
                break;
            }
        }
    
        TableView = result;
    }
    
    /// <summary>
    /// Without a TableList nothing happens. pivotT and colorT are the phase remapped over the
    /// ranges 0–0.8 and 0–0.6.
    /// </summary>
    private void ProccessLobbyPhase(float _Phase)
    {
        if (TableList.IsNULL())
            return;

        FindTableView();
        
        var selected  = TableView;
        
        var pivotT = _Phase.Remap01(0.0f, 0.8f, true);
        var colorT = _Phase.Remap01(0.0f, 0.6f, true);
        
        foreach (var table in TableList.GetTables())
        {
            if (table.IsNULL() || table.IsEqual(selected))
                continue;
                
            // Tables left of the selected one move left and the rest move right. With no selected
            // table, the side comes from the table's current pivot compared with its centre.
            var isLess = selected.IsNotNULL() ? table.RectInWCS.center.x < selected.RectInWCS.center.x : table.PivotOffset.x < table.RectInLCS.center.x;
            // Moves each table one screen width at the lobby's x scale: with a 1024 screen, scale
            // 1 and a table centred at local x 300 moving left, the pivot ends at -724.
            var width  = UICamera.ScreenRect.width * transform.lossyScale.x;

            var fromX  = table.RectInLCS.center.x;
            var toX    = fromX + width * (isLess ? -1 : 1);
            
            var pivot  = table.PivotOffset;
            
            pivot.x    = Mathf.Lerp(fromX, toX, pivotT);
                
            table.PivotOffset = pivot;

            // Each table fades from white toward a 0.35 grey.
            table.TableColor = Color.Lerp(UnityEngine.Color.white, new UnityEngine.Color(0.35f, 0.35f, 0.35f), colorT);
        }
    }
}
