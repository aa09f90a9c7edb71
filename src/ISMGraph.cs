/*
 * Contracts for a state graph that raises events on a destination change and on each transition's
 * start and finish, looks up states and edges by name or by object, and advances in DoUpdate; also
 * small sample, spline, state and time-provider interfaces.
 */
using System;

public interface ISMGraph
{
	event Action<SMState> OnDestStateChanged;
	event Action<SMTransition> OnTransitionStart;
	event Action<SMTransition> OnTransitionFinish;

	SMState CurState { get; }
	SMState DestState { get; }
	SMTransition CurTransition { get; }

	//---------------------------------------------------------------------------
	void Init(string _State);
	void Init(SMState _State);
	void Goto(string _State);
	void Goto(SMState _State);
	void DoUpdate();
	SMState GetStateByName(string _Name);
	SMEdge GetEdgeByNames(string _SrcName, string _DstName);
	/// <summary>
	/// Matches GetEdgeByNames, but takes the state objects instead of their names.
	/// </summary>
	SMEdge GetEdgeByStates(SMState _Src, SMState _Dst);
}

public interface ISample
{
	void Sample(float _Time);
}

public interface ISpline3
{
	UnityEngine.Vector3 Get(float _Phase);
}

public interface IState
{
	bool IsInited { get; set; }
	float StartTime { get; }
	float StopTime { get; }

	void Start();
	void Stop();
	void Update(float _Time);
}

public interface ITimeProvider
{
	float DeltaTime { get; }
	float Time { get; }

	/// <summary>
	/// Coroutine-style waits, returned as IEnumerator, for a new frame or for a given duration.
	/// </summary>
	System.Collections.IEnumerator WaitForNewFrame();
	System.Collections.IEnumerator WaitForSeconds(float _Duration);
}
