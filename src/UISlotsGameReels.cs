/*
 * Drives a set of slot reels through a spin. StartSpin first completes each reel's effects and
 * waits until every reel is held or stopped, then starts all reels. A StopSpin overload then stops
 * the spinning, unheld reels and reports each finished column and the overall end through
 * callbacks. Reels come either from a prefab chosen by slots type or are built directly from sizes
 * and reel data. Private helpers read the unheld reels: the largest process count sets how far
 * each reel still has to go, and the smallest fill and accelerate counts feed a manual stop.
 */
using System;
using System.Collections;
using System.Linq;
using UnityEngine;

public class UISlotsGameReels : UISlotsReels
{
	public UISlotsGameReels()
	{
	}

	public static UISlotsGameReels Instantiate(UINode _Group, SlotsType _SlotsType, ReelData[] _ReelDatas = null)
	{
		// The prefab path follows the lower-cased SlotsType name, so each slots type needs its own
		// reels prefab.
		string resourceID = string.Format("Reels/{0}_reels", _SlotsType.ToString().ToLowerInvariant());
		UISlotsGameReels prefab = ResourceManager.Load<UISlotsGameReels>(resourceID, true);
		// Returns null when no prefab loads for this slots type, so callers must check the result.
		if (prefab.IsNULL())
			return null;

		// Initialize is called on the clone, not on the loaded prefab asset.
		UISlotsGameReels instance = UnityEngine.Object.Instantiate(prefab);
		instance.Initialize(_Group, _ReelDatas);
		return instance;
	}

	public static UISlotsGameReels Create(UINode _Group, string _ID, Rect _Rect, SlotsType _SlotsType, float _SpinDelay, int _SpinOffset, int[] _ReelsSize, ReelData[] _ReelsData, VerticalAlignment _ReelsAlignment = VerticalAlignment.Center, ReelsScaleMode _ReelsScaleMode = ReelsScaleMode.FILL, bool _ReelsGrouped = false, string[] _ReelsFXGuids = null)
	{
		UISlotsGameReels instance = UITools.CreateObject<UISlotsGameReels>(_Group, _ID);
		instance.Create(_Rect, _SlotsType, _SpinDelay, _SpinOffset, _ReelsSize, _ReelsData, _ReelsAlignment, _ReelsScaleMode, _ReelsGrouped, _ReelsFXGuids);
		return instance;
	}

	public override bool IsReady
	{
		get
		{
			// Ready means every reel is either held or stopped. An empty reel list also counts as
			// ready, because All returns true for it.
			return Reels.All(_Reel => _Reel.IsHolded || !_Reel.IsSpinning);
		}
	}

	public void Setup(SlotsReelInfo[] _ReelInfos, SlotsJackpotStarsInfo _JackpotStarsInfo)
	{
		if (_ReelInfos == null)
			return;

		// Only as many reels as both sides have get set up. Extra infos or extra reels are left as
		// they are.
		int length = Mathf.Min(Length, _ReelInfos.Length);
		for (int i = 0; i < length; i++)
			Reels[i].Setup(_ReelInfos[i], _JackpotStarsInfo);
	}

	public void StartSpin(Action _OnSpinStarted)
	{
		// Effects are completed first, and reels start only once IsReady holds, which may be
		// several frames later.
		CompleteFX(() => {
			foreach (UISlotsReel item in Reels)
			{
				if (item.IsNotNULL())
					item.StartSpin();
			}

			if (_OnSpinStarted != null)
				_OnSpinStarted();
		});
	}

	public void StopSpin(int _FillCount, int _ItemsPerReelCount, bool _Accelerated, Action<int> _ReelStop, Action _Finished)
	{
		// The counter starts at the reels already stopped or held, so _Finished fires once the
		// remaining spinning reels report in.
		int finishedReelCount = Reels.Count(_Reel => _Reel.IsNotNULL() && (!_Reel.IsSpinning || _Reel.IsHolded));
		Action<int> callback = _Column => {
			++finishedReelCount;

			if (_ReelStop != null)
				_ReelStop(_Column);

			// Held reels are counted here, and a held reel is never stopped through the callback,
			// so held reels are counted up front with the stopped ones.
			if (finishedReelCount < Reels.Count(_Reel => _Reel.IsNotNULL()))
				return;

			if (_Finished != null)
				_Finished();
		};

		// Each spinning reel is passed its gap to the largest unheld process count. For example,
		// counts 5 and 8 give the reels 3 and 0.
		int processCount = GetMaxProcessCount();
		for (int i = 0; i < Length; ++i)
		{
			UISlotsReel reel = Reels[i]; 
			if (reel.IsNULL())
				continue;

			// A random index into this reel's own ReelData is drawn for every reel, whether it is
			// spinning or not.
			int reelDataIndex = UnityEngine.Random.Range(0, reel.ReelData.Length);
			if (reel.IsSpinning && !reel.IsHolded)
				reel.StopSpin(processCount - reel.ProcessCount, _FillCount + _ItemsPerReelCount * i, (i >= 2 && _Accelerated) ? 10 : 0, reelDataIndex, callback);
			else
				reel.Setup(reelDataIndex, -1, 0);
		}
	}

	public void StopSpin(int _FillCount, int _AccelerateCount, SlotsReelInfo[] _ReelInfos, SlotsJackpotStarsInfo _JackpotStarsInfo, Action<int> _ReelStop, Action _Finished)
	{
		// Unlike the other overload, this counter starts from stopped reels only, and the target
		// below leaves out held reels.
		int finishedReelCount = Reels.Count(_Reel => _Reel.IsNotNULL() && !_Reel.IsSpinning);
		Action<int> callback = _Column => {
			++finishedReelCount;

			if (_ReelStop != null)
				_ReelStop(_Column);

			if (finishedReelCount < Reels.Count(_Reel => _Reel.IsNotNULL() && !_Reel.IsHolded))
				return;

			if (_Finished != null)
				_Finished();
		};

		int processCount = GetMaxProcessCount();
		for (int i = 0; i < Length; ++i)
		{
			UISlotsReel reel = Reels[i]; 
			if (reel.IsNULL())
				continue;

			// A null or shorter info array gives null info for the remaining reels instead of an
			// index error.
			SlotsReelInfo reelInfo = (_ReelInfos != null && i < _ReelInfos.Length) ? _ReelInfos[i] : null;
			if (reel.IsSpinning && !reel.IsHolded)
				reel.StopSpin(processCount - reel.ProcessCount, _FillCount, _AccelerateCount, reelInfo, _JackpotStarsInfo, callback);
			else
				reel.Setup(reelInfo, _JackpotStarsInfo);
		}
	}

	public void ManualStopSpin()
	{
		// Every spinning reel gets the same minimum values taken over unheld reels. If no unheld
		// reel is accelerating, the accelerate count stays int.MaxValue.
		int fillCount = GetMinFillCount();
		int accelerateCount = GetMinAccelerateCount();
		foreach (UISlotsReel reel in Reels)
		{
			if (reel.IsNotNULL() && reel.IsSpinning && !reel.IsHolded)
				reel.ManualStopSpin(fillCount, accelerateCount);
		}
	}

	public void SetReelData(ReelData[] _ReelDatas)
	{
		if (_ReelDatas == null)
			return;

		// Reel data wraps around when fewer entries than reels are given, e.g. 2 entries for 5
		// reels assign entries 0, 1, 0, 1, 0.
		for (int i = 0; i < Length; ++i)
			Reels[i].ReelData = _ReelDatas[i % _ReelDatas.Length];
	}

	public UISlotsReel[] GetReels(Func<UISlotsReel, bool> _Predicate)
	{
		return Reels.Where(_Predicate).ToArray();
	}

	private void Create(Rect _Rect, SlotsType _SlotsType, float _SpinDelay, int _SpinOffset, int[] _ReelsSize, ReelData[] _ReelsData, VerticalAlignment _ReelsAlignment, ReelsScaleMode _ReelsScaleMode, bool _ReelsGrouped, string[] _ReelsFXGuids)
	{
		// The base layout is created before the reels, and reels are stacked only after all of
		// them exist.
		Create(_Rect, _SlotsType, _ReelsAlignment, _ReelsScaleMode);
		CreateReels(_SpinDelay, _SpinOffset, _ReelsSize, _ReelsData, false, _ReelsGrouped, _ReelsFXGuids);
		StackReels();
	}

	private int GetMaxProcessCount()
	{
		// Returns 0 when there are no reels or all of them are held.
		int processCount = 0;
		if (Length > 0)
		{
			foreach (UISlotsReel reel in Reels)
			{
				if (reel.IsNotNULL() && !reel.IsHolded)
					processCount = Mathf.Max(processCount, reel.ProcessCount);
			}
		}

		return processCount;
	}

	private int GetMinFillCount()
	{
		int fillCount = int.MaxValue;
		if (Length > 0)
		{
			foreach (UISlotsReel reel in Reels)
			{
				if (reel.IsNotNULL() && !reel.IsHolded)
					fillCount = Mathf.Min(fillCount, reel.FillCount);
			}
		}

		return fillCount;
	}

	private int GetMinAccelerateCount()
	{
		int accelerateCount = int.MaxValue;
		if (Length > 0)
		{
			foreach (UISlotsReel reel in Reels)
			{
				if (reel.IsNotNULL() && !reel.IsHolded && reel.IsAccelerate)
					accelerateCount = Mathf.Min(accelerateCount, reel.AccelerateCount);
			}
		}

		return accelerateCount;
	}

	private void CompleteFX(Action _Finished)
	{
		foreach (UISlotsReel item in Reels)
		{
			if (item.IsNotNULL())
				item.CompleteFX();
		}

		// A coroutine cannot start on an inactive object, so the callback runs immediately in that
		// case.
		if (gameObject.activeInHierarchy)
			StartCoroutine(CompleteFXRoutine(_Finished));
		else if (_Finished != null)
			_Finished();
	}

	private IEnumerator CompleteFXRoutine(Action _Action)
	{
		// If the reels are already ready, the action runs inside the StartCoroutine call itself.
		// Otherwise it runs on the first frame IsReady turns true.
		if (!IsReady)
			yield return new WaitWhile(() => !IsReady);

		if (_Action != null)
			_Action();
	}
}
