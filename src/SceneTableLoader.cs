/*
 * Loads a table scene additively into a multiview slot, after fetching its asset bundle if one
 * exists. PreloadTable downloads the bundle with progress and cancel hooks on the splash.
 * LoadTable starts LoadAsync, which frees a slot, loads and merges the scene, attaches its
 * SceneTable, runs its Init and switches to it. Subclasses name the bundle and scene files.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public abstract class SceneTableLoader : TableLoader<TableInfo> {
	#region Static Variables

	/// <summary>
	/// Raised only while the scene itself is loading, and lowered after the merge or when loading
	/// stops.
	/// </summary>
	public static Boolean IsLoading { get; private set; }

	#endregion // Static Variables

	#region TableLoader overrides

	public override void PlayShootout(DeskType _Round, Action _Success) {}

	// Use this for async operation
	protected override void LoadTable(TableInfo _State, TableInfo _TableInfo, Boolean _Spectate, Boolean _IsPlayNow = false, Action _Success = null, Action _Return = null, IUISplash _Splash = null) {
		// Returns at once: the session is built from the state and the load runs as a coroutine,
		// calling _Success when finished.
		StartCoroutine(LoadAsync(new Session(_State, _Spectate, _Return, _IsPlayNow, _State.AutoRebuyEnabled), _Success));
	}

	protected override void PreloadTable(IUISplash _Splash, Action _Success, Action<BundleManager.ErrorCode> _Failed, Action _Cancel) {
		// With no bundle known under BundleFileName, preloading counts as done and _Success runs
		// at once.
		if (BundleManager.HasBundle(BundleFileName))
			StartCoroutine(PreloadAsync(_Splash, _Success, _Failed, _Cancel));
		else
			if (_Success != null)
				_Success();
	}

	public override void StopLoading() {
		base.StopLoading();
		IsLoading = false;
	}

	protected override Boolean CanSit(TableInfo _State) {
		// A seat is free when Places exceeds seated players plus reservations, with null arrays
		// counted as zero. Otherwise the local account may still sit if it already holds a seat or
		// reservation. Example: 6 places, 4 players and 2 reservations leave no free seat.
		var count = (_State.Players != null ? _State.Players.Length : 0) + (_State.ReservedPlaces != null ? _State.ReservedPlaces.Length : 0);
		if (_State.Places > count)
			return true;
		return _State.HasPlayer(Account.instance.ID) || _State.HasPlayerReserve(Account.instance.ID);
	}
	#endregion // TableLoader overrides

	#region Operations

	protected abstract string BundleFileName { get; }
	protected abstract string SceneFileName  { get; }

	IEnumerator PreloadAsync(IUISplash _Splash, Action _Success, Action<BundleManager.ErrorCode> _Failed, Action _Cancel) {
		// This flag is set by the splash's cancel action and read by the query lambda passed to
		// LoadBundle.
		var cancelDownloading = false;
		Action canelProcess = () => cancelDownloading = true;
		yield return StartCoroutine(BundleManager.LoadBundle(BundleFileName, (_Bundle, _Name) => {
			if (_Splash != null) {
				_Splash.Progress = 0;
				_Splash.OnCancel = null;
			}

			if (_Success != null)
				_Success();
		}, _Error => {
			// A user cancel or a RESTRICT_DOWNLOAD error goes to _Cancel; any other error goes to
			// _Failed.
			if (cancelDownloading || _Error == BundleManager.ErrorCode.RESTRICT_DOWNLOAD) {
				if (_Cancel != null)
					_Cancel();
			}
			else
				if (_Failed != null)
					_Failed(_Error);
		}, _Progress => {
			if (_Splash != null) {
				_Splash.Progress = _Progress;
				// The cancel action is offered only once some progress has been reported.
				if (_Progress > 0)
					_Splash.OnCancel = canelProcess;
			}
		}, () => cancelDownloading, TableManager.AllowDownload));
	}

	IEnumerator LoadAsync(Session _Session, Action _Success = null) {
		Print.Log("Start loading table scene");
		var slot = GetFreeSlot(_Session.IsTemporal, MultiviewManager.Instance.CurrentSlot);
		// Without multiview, the top-left slot is always used.
		if (!Account.instance.EnableMultiview)
			slot = MultiviewSlot.TOP_LEFT;
		// The slot's current view is detached and resources are freed before the new scene loads.
		MultiviewManager.Instance.DetachViewFromSlot(slot);
		yield return StartCoroutine(FreeResources());
		RefreshLobby();

		IsLoading = true;
		var asyncLoad = SceneManager.LoadSceneAsync(SceneFileName, LoadSceneMode.Additive);
		// Polls once per frame until the additive load completes.
		while (!asyncLoad.isDone)
			yield return new WaitForEndOfFrame();
		var scene = SceneManager.GetSceneByName(SceneFileName);
		// Takes the first root object that carries a SceneTable; merging then moves the scene's
		// objects into the active scene and removes the loaded scene.
		var sceneTable = scene.GetRootGameObjects().FirstOrDefault(_Obj => _Obj.GetComponent<SceneTable>().IsNotNULL()).GetComponent<SceneTable>();
		SceneManager.MergeScenes(scene, SceneManager.GetActiveScene());

		IsLoading = false;

		sceneTable.name = MenuUtils.CreateViewName(slot, sceneTable.GetType());
		MultiviewManager.Instance.AttachViewToSlot(slot, sceneTable);
		// The view is attached before Init runs and is shown only after Init finishes.
		yield return StartCoroutine(sceneTable.Init(GameID, _Session));
		MultiviewManager.Instance.SwitchToView(slot, true);
		UIDialogGiftsShop.Instantiate(null, null, null, null, true);

		StatisticManager.LogTableJoined(_Session.Spectate);

		if (_Success != null)
			_Success();
	}
	#endregion // Operations
}
