/*
 * Base class for a roulette table's control bar. A static factory builds the HD or SD subclass and
 * then calls Create, which stores the Roulette that every button handler uses. Most handlers do
 * nothing in tutorial mode, and the bet actions then forward to the current control round when one
 * exists. Unity's Update runs the subclass DoUpdate and then the screenshot button pulse on each
 * frame. The spin button animation runs as a single coroutine, tracked through a stored handle.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public abstract class GUIControlBar : UINode
{
	/// <summary>
	/// Disable ignores screenshot clicks, Enable lets a click open the stored screenshot or ask for
	/// one, and Request makes ShouldMakeScreenshot true and the button pulse.
	/// </summary>
	public enum ScreenshotState
	{
		Disable,
		Enable,
		Request
	}

	protected bool m_EnableSpeech;

	protected UISpeechRec m_SpeechRec;

	/// <summary>
	/// Starts as Disable, the enum's zero value, until a subclass changes it.
	/// </summary>
	protected GUIControlBar.ScreenshotState m_ScreenshotState;

	protected UINode m_ScreenshotImage;

	protected UINode m_ScreenshotLight;

	protected UINode m_ScreenshotButton;

	protected Roulette m_Roulette;

	/// <summary>
	/// Backing value for the virtual chip getter and setter, which subclasses may override.
	/// </summary>
	protected ChipType m_SelectedChipType = ChipType.Blue;

	protected UINode m_SpinButtonBall;

	protected UINode m_SpinLeftArrow;

	protected UINode m_SpinRightArrow;

	protected UINode m_SpinButtonBack;

	protected UINode m_SpinButtonBallGlow;

	protected UINode m_SpinLeftArrowCenter;

	protected UINode m_SpinRightArrowCenter;

	/// <summary>
	/// Non-null exactly while the spin animation runs, so a second start is refused and a stop can
	/// find the coroutine.
	/// </summary>
	private Coroutine m_SpinButtonAnimationCoroutine;

	public abstract Rect ChatButtonRect
	{
		get;
	}

	public abstract Rect CancelButtonRect
	{
		get;
	}

	public abstract Rect RepeatButtonRect
	{
		get;
	}

	public abstract Rect ClearButtonRect
	{
		get;
	}

	public abstract Rect SpinButtonRect
	{
		get;
	}

	public abstract Rect ScreenshotButtonRect
	{
		get;
	}

	public abstract Rect HideOppChipsRect
	{
		get;
	}

	/// <summary>
	/// Horizontal and vertical radii of the ellipse the spin ball follows.
	/// </summary>
	protected abstract Vector2 SpinBallTrajectory
	{
		get;
	}

	public static GUIControlBar Instantiate(Roulette _Roulette)
	{
		GUIControlBar gUIControlBar;
		if (AppConfig.IS_HD)
		{
			gUIControlBar = UITools.CreateObject<GUIControlBarHD>(_Roulette, "ControlBar");
		}
		else
		{
			gUIControlBar = UITools.CreateObject<GUIControlBarSD>(_Roulette, "ControlBar");
		}
		// Create must follow CreateObject so that m_Roulette is set before any handler runs; the
		// node takes the Roulette's RectInLCS as its rect.
		gUIControlBar.Create(_Roulette);
		return gUIControlBar;
	}

	public PlayerRoulette Player
	{
		get;
		set;
	}

	public Texture2D Screenshot
	{
		get;
		set;
	}

	public bool ShouldMakeScreenshot
	{
		get
		{
			return this.m_ScreenshotState == GUIControlBar.ScreenshotState.Request;
		}
	}

	/// <summary>
	/// Goes through the virtual methods so that a subclass override also applies to this property.
	/// </summary>
	public ChipType SelectedChipType
	{
		get
		{
			return this.GetSelectedChipType();
		}
		set
		{
			this.SetSelectedChipType(value);
		}
	}

	protected GUIControlBar()
	{
	}

	protected override void DoDestroy()
	{
		base.DoDestroy();
		// Removes any open speech recognizer so that it does not outlive the bar.
		if (ExtensionUINode.IsNotNULL(this.m_SpeechRec))
		{
			this.m_SpeechRec.Remove(-1f);
		}
	}

	private void Update()
	{
		this.DoUpdate();
		// DoUpdate runs first, so the pulse sees any state change the subclass made in this frame.
		this.AnimateScreenshotButton();
	}

	public virtual void Init()
	{
	}

	public abstract void EnableScreenshots(bool _On);

	/// <summary>
	/// Hiding limits the visible chip stacks to the manual player's place, and showing resets that
	/// limit.
	/// </summary>
	public virtual void ShowOpponentsChips(bool _Enable)
	{
		if (!_Enable)
		{
			this.m_Roulette.VisibleChipStackPlace.Set(this.m_Roulette.ManualPlayer.PlaceIndex);
		}
		else
		{
			this.m_Roulette.VisibleChipStackPlace.Reset();
		}
	}

	/// <summary>
	/// Skips the tutorial-mode guard that ChipClickedButtonCallback applies.
	/// </summary>
	public void SwitchChip(ChipType _Type)
	{
		this.ChipClickedInternal(_Type);
	}

	public virtual UINode GetGiftView()
	{
		return null;
	}

	public virtual Vector2 GetBetsInfoButtonOffset()
	{
		return Vector2.zero;
	}

	public abstract Rect GetChooseChipRect(ChipType _ChipType);

	public virtual void AnimateChip(ChipType _Type, float _Phase)
	{
	}

	public virtual void EnableGift()
	{
	}

	public virtual void EnableHelp()
	{
	}

	public virtual void DisableHelpAndGift()
	{
	}

	public virtual ChipType GetSelectedChipType()
	{
		return this.m_SelectedChipType;
	}

	public virtual void SetSelectedChipType(ChipType _Value)
	{
		this.m_SelectedChipType = _Value;
	}

	/// <summary>
	/// Returns at once while an animation runs, so repeated calls never stack coroutines.
	/// </summary>
	public void AnimateSpinButton()
	{
		if (this.m_SpinButtonAnimationCoroutine != null)
		{
			return;
		}
		this.m_SpinButtonAnimationCoroutine = base.StartCoroutine(this.SpinAnimationCoroutine());
	}

	/// <summary>
	/// Plays two passes, each a 0.8 s left-arrow half and a 0.8 s right-arrow half, for about 3.2 s
	/// in all; the ball makes a full elliptical loop in each half and is visible only for phase 0.2
	/// to 0.8.
	/// </summary>
	private IEnumerator SpinAnimationCoroutine()
	{
		this.m_SpinButtonBack.gameObject.SetActive(true);
		this.m_SpinButtonBall.gameObject.SetActive(true);
		this.m_SpinLeftArrow.gameObject.SetActive(true);
		this.m_SpinRightArrow.gameObject.SetActive(true);
		// Only the left arrow animates in the first half, so the right arrow starts transparent.
		this.m_SpinRightArrow.Alpha = 0f;
		for (int i = 0; i < 2; i++)
		{
			{
				float t = 0f;
				while (t < 0.8f)
				{
					float phase = t / 0.8f;
					// The path starts at the top of the ellipse: phase 0 gives angle π/2, position
					// (0, y), and phase 0.5 gives 3π/2, position (0, -y).
					float angle = 1.57079637f + 6.28318548f * phase;
					this.m_SpinButtonBall.transform.localPosition = new Vector3(this.SpinBallTrajectory.x * Mathf.Cos(angle), this.SpinBallTrajectory.y * Mathf.Sin(angle), this.m_SpinButtonBall.transform.localPosition.z);
					this.m_SpinButtonBall.Alpha = ((phase >= 0.2f && phase <= 0.8f) ? 1f : 0f);
					this.m_SpinButtonBallGlow.transform.localScale = new Vector3(2f * Utility.Remap01(phase, 0.5f, 0.7f, true), 2f * Utility.Remap01(phase, 0.5f, 0.7f, true), 1f);
					// Full alpha up to phase 0.6, then a linear fade: phase 0.7 gives (0.2 - 0.1)
					// / 0.2 = 0.5, and phase 0.8 and later clamp to 0.
					this.m_SpinButtonBallGlow.Alpha = Mathf.Clamp01((phase <= 0.6f) ? 1f : ((0.2f - (phase - 0.6f)) / 0.2f));
					this.m_SpinLeftArrow.transform.localEulerAngles = new Vector3(0f, 0f, Mathf.Lerp(-90f, 0f, phase));
					this.m_SpinLeftArrowCenter.transform.localEulerAngles = new Vector3(0f, 0f, Mathf.Lerp(0f, 15f, phase));
					// Fades in over phase 0 to 0.4 and out after 0.6; for example phase 0.2 gives
					// 0.5, phase 0.8 gives 1 - 0.5 = 0.5, and phase 1 gives 0.
					this.m_SpinLeftArrow.Alpha = ((phase >= 0.4f) ? 1f : (phase / 0.4f)) - ((phase <= 0.6f) ? 0f : ((phase - 0.6f) / 0.4f));
					// The backing rises from 0 to 1 here and falls back in the second half, so it
					// fades in and then out.
					this.m_SpinButtonBack.Alpha = Mathf.Sin(1.57079637f * phase);
					yield return null;
					// Time advances after the yield, so the first frame draws phase 0; the loop
					// ends before phase reaches 1, so the arrow's alpha is forced to 0 afterwards.
					t += Time.deltaTime;
				}
				this.m_SpinLeftArrow.Alpha = 0f;
				t = 0f;
				while (t < 0.8f)
				{
					float phase2 = t / 0.8f;
					float angle2 = 1.57079637f + 6.28318548f * phase2;
					this.m_SpinButtonBall.transform.localPosition = new Vector3(this.SpinBallTrajectory.x * Mathf.Cos(angle2), this.SpinBallTrajectory.y * Mathf.Sin(angle2), this.m_SpinButtonBall.transform.localPosition.z);
					this.m_SpinButtonBall.Alpha = ((phase2 >= 0.2f && phase2 <= 0.8f) ? 1f : 0f);
					this.m_SpinButtonBallGlow.transform.localScale = new Vector3(2f * Utility.Remap01(phase2, 0.3f, 0.7f, true), 2f * Utility.Remap01(phase2, 0.3f, 0.7f, true), 1f);
					this.m_SpinButtonBallGlow.Alpha = Mathf.Clamp01((phase2 <= 0.6f) ? 1f : ((0.2f - (phase2 - 0.6f)) / 0.2f));
					// Turns the right arrow from 90 to 180 degrees over this half, while the left
					// arrow turns from -90 to 0 in the first half.
					this.m_SpinRightArrow.transform.localEulerAngles = new Vector3(0f, 0f, Mathf.Lerp(90f, 180f, phase2));
					this.m_SpinRightArrowCenter.transform.localEulerAngles = new Vector3(0f, 0f, Mathf.Lerp(0f, 15f, phase2));
					this.m_SpinRightArrow.Alpha = ((phase2 >= 0.4f) ? 1f : (phase2 / 0.4f)) - ((phase2 <= 0.6f) ? 0f : ((phase2 - 0.6f) / 0.4f));
					this.m_SpinButtonBack.Alpha = Mathf.Sin(1.57079637f * (1f - phase2));
					yield return null;
					t += Time.deltaTime;
				}
				this.m_SpinRightArrow.Alpha = 0f;
			}
		}
		this.m_SpinButtonBack.gameObject.SetActive(false);
		this.m_SpinButtonBall.gameObject.SetActive(false);
		this.m_SpinLeftArrow.gameObject.SetActive(false);
		this.m_SpinRightArrow.gameObject.SetActive(false);
		// Clearing the handle on a normal finish lets AnimateSpinButton start a new run.
		this.m_SpinButtonAnimationCoroutine = null;
		yield break;
	}

	/// <summary>
	/// Hides the same four nodes that the coroutine hides on a normal finish; the next run sets
	/// positions and alphas again from phase 0.
	/// </summary>
	public void StopSpinButtonAnimation()
	{
		if (this.m_SpinButtonAnimationCoroutine != null)
		{
			base.StopCoroutine(this.m_SpinButtonAnimationCoroutine);
			this.m_SpinButtonAnimationCoroutine = null;
			this.m_SpinButtonBack.gameObject.SetActive(false);
			this.m_SpinButtonBall.gameObject.SetActive(false);
			this.m_SpinLeftArrow.gameObject.SetActive(false);
			this.m_SpinRightArrow.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Speech needs both a non-tutorial table and a session that is not single; ChatResolve applies
	/// the same rule.
	/// </summary>
	protected bool SpeechResolve()
	{
		return !this.m_Roulette.TutorialMode && !this.m_Roulette.Session.IsSingle;
	}

	protected bool ChatResolve()
	{
		return !this.m_Roulette.TutorialMode && !this.m_Roulette.Session.IsSingle;
	}

	private void Create(Roulette _Roulette)
	{
		base.Create(_Roulette.RectInLCS);
		this.m_Roulette = _Roulette;
	}

	/// <summary>
	/// Works as a toggle: it opens a recognizer at the given point if none exists, and otherwise
	/// removes the one that exists.
	/// </summary>
	protected void Speech(Vector2 _Point)
	{
		if (!this.SpeechResolve())
		{
			return;
		}
		if (ExtensionUINode.IsNULL(this.m_SpeechRec))
		{
			StatisticManager.LogUIButtonClick("vr_open", this.m_Roulette.GameID, null);
			this.m_SpeechRec = UISpeechRec.Instantiate(this.m_Roulette.UIRootForMessage, _Point, this.m_Roulette);
		}
		else
		{
			this.m_SpeechRec.Remove(-1f);
		}
	}

	protected void Spin()
	{
		// The click is logged before the tutorial check, so tutorial-mode clicks are logged too.
		StatisticManager.LogUIButtonClick((!this.m_Roulette.IsTournament) ? "roulette_ready_button" : "roulette_ready_button_tournament", null);
		if (this.m_Roulette.TutorialMode)
		{
			return;
		}
		if (this.m_Roulette.CurrControlRound != null)
		{
			this.m_Roulette.CurrControlRound.DoSpin();
		}
	}

	/// <summary>
	/// Like Spin, CancelBet and RepeatAll, this does nothing in tutorial mode or when no control
	/// round exists.
	/// </summary>
	protected void ClearAll()
	{
		if (this.m_Roulette.TutorialMode)
		{
			return;
		}
		if (this.m_Roulette.CurrControlRound != null)
		{
			this.m_Roulette.CurrControlRound.ClearAllBets();
		}
	}

	protected void CancelBet()
	{
		if (this.m_Roulette.TutorialMode)
		{
			return;
		}
		if (this.m_Roulette.CurrControlRound != null)
		{
			this.m_Roulette.CurrControlRound.ClearLastBet();
		}
	}

	protected void RepeatAll()
	{
		if (this.m_Roulette.TutorialMode)
		{
			return;
		}
		if (this.m_Roulette.CurrControlRound != null)
		{
			this.m_Roulette.CurrControlRound.RepeatAllBets();
		}
	}

	protected void ChipClickedButtonCallback(ChipType _Type)
	{
		if (this.m_Roulette.TutorialMode)
		{
			return;
		}
		this.ChipClickedInternal(_Type);
	}

	protected void OnChat()
	{
		if (RemoteConfig.LogPokerTableButton)
		{
			StatisticManager.LogUIButtonClick("table_button_chat", null);
		}
		this.m_Roulette.ShowChat(null);
	}

	/// <summary>
	/// A click on the chip the control bar reports as selected counts only as a tutorial action;
	/// any other chip is reported to the tutorial, and the sound, the round selection and the
	/// history change happen only if it also differs from the stored field.
	/// </summary>
	private void ChipClickedInternal(ChipType _Type)
	{
		if (this.m_Roulette.CurrControlRound != null)
		{
			bool isSelected = _Type == this.m_Roulette.GUIControlBar.SelectedChipType;
			if (isSelected)
			{
				this.SelectedChipClicked();
			}
			else
			{
				this.m_Roulette.GUITutorial.CheckAction(GUITutorial.TutorialAction.CHOOSE_CHIP);
				if (_Type != this.m_SelectedChipType)
				{
					this.m_Roulette.SoundStore.PlaySfx2D("ChipSelected", -1f, false);
					this.m_Roulette.CurrControlRound.SelectChip(_Type, true);
					this.m_Roulette.History.DisableRoulettist();
				}
			}
		}
	}

	/// <summary>
	/// This guard matters for calls through SwitchChip, which skip the tutorial check.
	/// </summary>
	private void SelectedChipClicked()
	{
		if (this.m_Roulette.TutorialMode)
		{
			return;
		}
		if (this.m_Roulette.CurrControlRound != null)
		{
			this.m_Roulette.GUITutorial.CheckAction(GUITutorial.TutorialAction.CHOOSE_CHIP);
		}
	}

	protected virtual void DoUpdate()
	{
	}

	/// <summary>
	/// In Enable with a stored screenshot, the click opens the dialog and turns screenshots off; in
	/// Enable without one, it moves to Request; in Disable or Request it does nothing.
	/// </summary>
	protected void ScrrenshotButtonClick()
	{
		if (this.m_Roulette.TutorialMode)
		{
			return;
		}
		if (RemoteConfig.LogPokerTableButton)
		{
			StatisticManager.LogUIButtonClick("table_button_screenshot", null);
		}
		if (this.m_ScreenshotState == GUIControlBar.ScreenshotState.Enable && this.Screenshot != null)
		{
			UIDialogScreenshot.Instantiate(this.Screenshot);
			this.EnableScreenshots(false);
		}
		else if (this.m_ScreenshotState == GUIControlBar.ScreenshotState.Enable)
		{
			this.m_ScreenshotState = GUIControlBar.ScreenshotState.Request;
		}
	}

	protected void AnimateScreenshotButton()
	{
		if (ExtensionUINode.IsNotNULL(this.m_ScreenshotImage) && ExtensionUINode.IsNotNULL(this.m_ScreenshotLight) && this.m_ScreenshotState == GUIControlBar.ScreenshotState.Request)
		{
			float pulseSpeed = 10f;
			// Scale swings between 0.8 and 1.0, with a period of 2π/10, about 0.63 s.
			float scale = 0.9f + Mathf.Sin(Time.time * pulseSpeed) * 0.1f;
			this.m_ScreenshotImage.transform.localScale = new Vector3(scale, scale, 1f);
			UINode screenshotImage = this.m_ScreenshotImage;
			// Shifts the node by the gap between the button's center and the LCStoPCS result for
			// that center.
			screenshotImage.Offset += this.m_ScreenshotButton.RectInLCS.center - UIUtils.LCStoPCS(this.m_ScreenshotImage.transform, this.m_ScreenshotButton.RectInLCS.center);
			this.m_ScreenshotLight.transform.localScale = new Vector3(scale, scale, 1f);
			UINode screenshotLight = this.m_ScreenshotLight;
			screenshotLight.Offset += this.m_ScreenshotButton.RectInLCS.center - UIUtils.LCStoPCS(this.m_ScreenshotLight.transform, this.m_ScreenshotButton.RectInLCS.center);
			float blinkSpeed = 5f;
			// The light is shown while sin(5t) is positive, which is half of each cycle of about
			// 1.26 s.
			float blink = Mathf.Sin(Time.time * blinkSpeed);
			this.m_ScreenshotLight.gameObject.SetActive(blink > 0f);
		}
	}
}
