using UnityEngine;
using System;
using System.Collections;

// Slots view for unicorn kingdom slots.
public class UISlotsViewUnicornKingdom : UISlotsView
{
	//----------------------------------------------------------------------------------------------
	// public method
	//----------------------------------------------------------------------------------------------	
	public override UIStyle JackpotStarStyle
	{
		// return blue star for grand prize icon
		get { return UIRender.GetStyle("slots_unicorn_kingdom_jackpot_blue_star"); }
	}

	protected override string BackgroundPath
	{
		get { return "Backgrounds/unicorn_kingdom_background"; }
	}

	#region frame styles and properties
	protected override UIStyle FrameLeftStyle
	{
		get { return UIRender.GetStyle("slots_unicorn_kingdom_frame_left"); }
	}

	protected override UIStyle FrameRightStyle
	{
		get { return UIRender.GetStyle("slots_unicorn_kingdom_frame_right"); }
	}

	protected override UIStyle FrameTopStyle
	{
		get { return UIRender.GetStyle("slots_unicorn_kingdom_frame_top"); }
	}

	protected override UIStyle FrameBottomStyle
	{
		get { return UIRender.GetStyle("slots_unicorn_kingdom_frame_bottom"); }
	}

	protected override RectOffset FrameMargin
	{
		get { return new RectOffset(71, 76, 67, 60); }
	}

	protected override RectOffset FrameBorder
	{
		get { return new RectOffset(116, 132, 90, 76); }
	}
	#endregion

	#region lines count style
	protected override UIStyle LinesCountStyle
	{
		get { return UIRender.GetStyle("slots_unicorn_kingdom_lines_count"); }
	}
	#endregion

	/// <summary>
	/// Holding happens before the base round starts so the held reels are already marked.
	/// </summary>
	public override void StartSecondChance(SlotsSecondChanceRoundEventArgs _SecondChanceRoundArgs, System.Action _Finished)
	{
		// hold reels
		if (_SecondChanceRoundArgs != null)
		{
			StartHoldReels(_SecondChanceRoundArgs.HoldedReels);
		}

		// play sound
		if (SoundStore != null)
		{
			SoundStore.PlaySfx2D("slots_second_chance_start");
		}

		// start soon to give reels time for stopping
		StartCoroutine(Coroutines.Delay(() => base.StartSecondChance(_SecondChanceRoundArgs, _Finished), 0.5f));
	}

	/// <summary>
	/// With held reels, the round is finished by this view's own routines; extra free spins pick
	/// the success path, otherwise the fail path.
	/// </summary>
	public override void FinishSecondChance(SlotsSpinInfo _SpinInfo, System.Action _Finished)
	{
		// holded reels
		UISlotsReel[] reels = GetReels(_Reel => _Reel.IsHolded);
		if (reels.Length > 0)
		{
			// Both routines call _Finished themselves instead of the base method.
			StartCoroutine(_SpinInfo != null && _SpinInfo.ExtraFreeSpins > 0 ? FinishSecondChanceSuccessRoutine(reels, _Finished)
				: FinishSecondChanceFailedRoutine(reels, _Finished));
		}
		else
		{
			base.FinishSecondChance(_SpinInfo, _Finished);
		}
	}

	/// <summary>
	/// Free-spin symbols get a custom highlight; all other symbols use the base effect.
	/// </summary>
	public override void PlayItemFX(char _ItemSymbol, string _FXID, Action _OnStart = null, Action _Finished = null)
	{
		if (_ItemSymbol == '#')
		{
			// we ignore second chance, since frees start play when reels aren't stopped
			if (!SecondChanceActive)
			{
				// Outside second chance the highlight waits for the reels before starting.
				StartCoroutine(HighLightFreeSpinsRoutine(_OnStart, _Finished));
			}
			else
			{
				// second chance desn't contain free spins
				SecondChanceActive = false;

				// fire finished
				if (_Finished != null)
				{
					_Finished();
				}
			}
		}
		else
		{
			// other symbols use default fx
			base.PlayItemFX(_ItemSymbol, _FXID, _OnStart, _Finished);
		}
	}

	//----------------------------------------------------------------------------------------------
	// protected/private method
	//----------------------------------------------------------------------------------------------
	protected override void ReelStopped(int _Column)
	{
		// Free-spin highlight on a stopped reel only applies while some reel is held, meaning a
		// second chance round.
		base.ReelStopped(_Column);

		// highlight free spinw only for second chance mode
		UISlotsReel[] reels = GetReels(_Reel => _Reel.IsHolded);
		if (reels == null || reels.Length == 0)
		{
			return;
		}

		UISlotsReel reel = GetReel(_Column);
		// Reels without a free-spin symbol are left unhighlighted.
		if (reel.IsNULL() || reel.GetItems('#').Length == 0)
		{
			return;
		}

		reel.HighlightFreeSpinItem(true);
	}

	// animate holded reels success effect (got extra free spins)
	private IEnumerator FinishSecondChanceSuccessRoutine(UISlotsReel[] _HoldedReels, Action _Finished)
	{
		// there is no need in success hold
		if (_HoldedReels == null || _HoldedReels.Length == 0)
		{
			// With no held reels the routine ends without calling _Finished.
			yield break;
		}

		// notify main routine that we are under second chance mechanics
		SecondChanceActive = true;

		// play sound
		if (SoundStore != null)
		{
			SoundStore.PlaySfx2D("slots_second_chance_success");
		}

		// The 1.5 seconds let the success sound and reel stop play before the highlight is
		// cleared.
		yield return new WaitForSeconds(1.5f);

		// stop free spins highlight
		StopHighlighFreeSpins();

		// show success
		foreach (var reel in _HoldedReels)
		{
			reel.SetSecondChanceSuccess(true);
		}
		// Held state is released only after each reel has been marked with its result.
		StopHoldReels();

		// delay while holding animation has started
		yield return new WaitForSeconds(1.5f);

		// signal we are finished
		if (_Finished != null)
		{
			_Finished();
		}
	}

	// animate holded reels fail effect (no extra free spins)
	private IEnumerator FinishSecondChanceFailedRoutine(UISlotsReel[] _HoldedReels, Action _Finished)
	{
		// there is no need in failed hold
		if (_HoldedReels == null || _HoldedReels.Length == 0)
		{
			// With no held reels the routine ends without calling _Finished.
			yield break;
		}

		// play sound
		if (SoundStore != null)
		{
			SoundStore.PlaySfx2D("slots_second_chance_fail");
		}

		// do not highlight free spins, because player should just watch this process,
		// in other case it may look like player lost something
		foreach (var reel in _HoldedReels)
		{
			reel.SetSecondChanceSuccess(false);
		}
		// The 2 second wait before _Finished lets the release animation start.
		StopHoldReels();

		// delay while holding animation has started
		yield return new WaitForSeconds(2.0f);

		// signal we are finished
		if (_Finished != null)
		{
			_Finished();
		}
	}

	// start free spins highlighting (on not holded reels)
	private IEnumerator HighLightFreeSpinsRoutine(Action _Started, Action _Finished)
	{
		// Held reels are excluded because ReelStopped already highlights them during second
		// chance.
		UISlotsReel[] reels = GetReels(_Reel => !_Reel.IsHolded && _Reel.GetItems('#').Length > 0);

		// there is nothing to highlight
		if (reels == null || reels.Length == 0)
		{
			// Ends without calling either callback when no reel shows the symbol.
			yield break;
		}

		// wait while reels stopped
		yield return new WaitForReelsReady(Reels);

		// notify started
		if (_Started != null)
		{
			_Started();
		}

		// highlight all item fx simultaniously
		foreach (var reel in reels)
		{
			reel.HighlightFreeSpinItem(true);
		}

		// wait while animations play
		yield return new WaitForSeconds(2.5f);

		// stop free spins highlight
		foreach (var reel in reels)
		{
			reel.HighlightFreeSpinItem(false);
		}

		// wait while animations are stopping
		yield return new WaitForSeconds(0.5f);

		// notify finished
		if (_Finished != null)
		{
			_Finished();
		}
	}
}
