/*
 * Lays out and drives a slot machine screen. A static factory picks a concrete subclass by slots
 * type, and the private Create then computes the reels rectangle, builds child nodes sized either
 * to that rectangle or to the screen, and fills them with the background, reels, frame and a
 * single-line combination display. Spin requests go to the UISlotsGameReels instance together with
 * sound callbacks, and their completion runs through the virtual PostUpdateReels hook that
 * subclasses override. Win display takes two steps: SetLines stores the line infos and prepares
 * pooled line objects, then ShowShortLines, ShowDetailedLines or HideLines run one coroutine kept
 * in m_LinesRoutine. The Shifted flag moves the reels between two layouts, either animated or
 * instantly.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public abstract class UISlotsView : UINode {

	private Slots m_Slots;
	private SlotsSoundStore m_SoundStore;
	private SlotsTypeInfo m_TypeInfo;
	private int m_ColCount;
	private int m_RowCount;
	private Rect m_ReelsRect;
	/// <summary>
	/// Size of the reels area computed for the shifted layout in Create; it stays fixed, so
	/// switching Shifted only moves the centre of the reels area.
	/// </summary>
	private Vector2 m_ReelsSize;
	private bool m_Shifted;

	private UINode m_ReelsNode;
	private UINode m_FrameNode;
	private UINode m_ControlNode;
	private UINode m_JackpotNode;
	private UINode m_LinesNode;
	private UINode m_CombinationNode;
	private UINode m_LogoNode;
	private UINode m_TutorialNode;
	private UINode m_MenuNode;
	private UINode m_ItemFXNode;
	private UINode m_JackpotFXNode;
	private UINode m_ScreenFXNode;
	private UINode m_BonusNode;

	private UISlotsGameReels m_Reels;
	/// <summary>
	/// Pool of line objects that grows in SetLines and is never shrunk; surplus entries are only
	/// deactivated.
	/// </summary>
	private List<UISlotsLine> m_Lines;
	/// <summary>
	/// Line infos from the last SetLines call; the show routines read this field, so SetLines must
	/// run before ShowShortLines or ShowDetailedLines.
	/// </summary>
	private SlotsLineInfo[] m_LineInfos;
	private UISlotsCombination m_Combination;

	/// <summary>
	/// Kept so that DoEnable can resume the routine after the object is re-enabled, and so that
	/// each lines method can stop the previous routine before starting its own.
	/// </summary>
	private IEnumerator m_LinesRoutine;
	private IEnumerator m_ShiftRoutine;
	
	// - KEYS ----------------------
	protected abstract string BackgroundPath { get; }

	/// <summary>
	/// Frame pieces and margins supplied by each subclass; CreateFrame reads them in design units
	/// before FrameNode is scaled.
	/// </summary>
	protected abstract UIStyle FrameLeftStyle { get; }
	protected abstract UIStyle FrameRightStyle { get; }
	protected abstract UIStyle FrameTopStyle { get; }
	protected abstract UIStyle FrameBottomStyle { get; }
	protected abstract RectOffset FrameMargin { get; }
	protected abstract RectOffset FrameBorder { get; }

	protected abstract UIStyle LinesCountStyle { get; }

	// - PUBLISHERS -------------------------------------------------

	public static UISlotsView Create(UINode _Group, Rect _Rect, Slots _Slots, SlotsTypeInfo _TypeInfo, int _ColCount, int _RowCount, bool _Shifted) {
		// Maps the slots type to its subclass; for an unlisted type it returns null before any
		// object is created, so callers must check the result.
		UISlotsView View;
		switch(_TypeInfo.SlotsType) {
		case SlotsType.BUFFALO:				View = UITools.CreateObject<UISlotsViewBuffalo>(_Group, "UISlotsBuffalo"); break;
		case SlotsType.CLEOPATRA:			View = UITools.CreateObject<UISlotsViewCleopatra>(_Group, "UISlotsCleopatra"); break;
		case SlotsType.GENIES:				View = UITools.CreateObject<UISlotsViewGenies>(_Group, "UISlotsGenies"); break;
		case SlotsType.DIAMOND_RUSH:		View = UITools.CreateObject<UISlotsViewDiamondRush>(_Group, "UISlotsDiamondRush"); break;
		case SlotsType.MAYAN_JUNGLE:		View = UITools.CreateObject<UISlotsViewMayanJungle>(_Group, "UISlotsMayanJungle"); break;
		case SlotsType.UNICORN_KINGDOM:		View = UITools.CreateObject<UISlotsViewUnicornKingdom>(_Group, "UISlotsUnicornKingdom"); break;
		case SlotsType.GRAND_FINAL:			View = UITools.CreateObject<UISlotsViewGrandFinal>(_Group, "UISlotsGrandFinal"); break;
		default:							return null;
		}
		View.Create(_Rect, _Slots, _TypeInfo, _ColCount, _RowCount, _Shifted);
		return View;
	}

	// - GETTERS & SETTERS --------------------------------------------

	public int ReelsCount {
		// Both counts fall back to 0 instead of failing when the reels or the type info are
		// missing; CreateFrame uses a zero LinesCount to pick the all-lines label.
		get { return m_Reels.IsNotNULL() ? m_Reels.Length : 0; }
	}

	public int LinesCount {
		get { return m_TypeInfo != null ? m_TypeInfo.LinesCount : 0; }
	}

	public Rect ReelsRect {
		get { return m_ReelsRect; }
		// Only the seven nodes that CreateContentNodes sized to the reels area follow this value;
		// screen-sized nodes such as the jackpot, menu and control nodes keep their own rects.
		private set {
			// Skipping unchanged values avoids re-applying rects on every frame of ShiftRoutine
			// once the lerp has settled.
			if (value != m_ReelsRect) {
				m_ReelsRect = value;
				
				if (m_ReelsNode.IsNotNULL()) {
					m_ReelsNode.Rect = m_ReelsRect;
				}
				if (m_LinesNode.IsNotNULL()) {
					m_LinesNode.Rect = m_ReelsRect;
				}
				if (m_FrameNode.IsNotNULL()) {
					m_FrameNode.Rect = m_ReelsRect;
				}
				if (m_CombinationNode.IsNotNULL()) {
					m_CombinationNode.Rect = m_ReelsRect;
				}
				if (m_LogoNode.IsNotNULL()) {
					m_LogoNode.Rect = m_ReelsRect;
				}
				if (m_ItemFXNode.IsNotNULL()) {
					m_ItemFXNode.Rect = m_ReelsRect;
				}
				if (m_JackpotFXNode.IsNotNULL()) {
					m_JackpotFXNode.Rect = m_ReelsRect;
				}
			}
		}
	}

	public UISlotsGameReels Reels {
		get { return m_Reels; }
	}

	public UINode ReelsNode {
		get { return m_ReelsNode; }
	}

	public UINode FrameNode {
		get { return m_FrameNode; }
	}

	public UINode ControlNode {
		get { return m_ControlNode; }
	}

	public UINode JackpotNode {
		get { return m_JackpotNode; }
	}

	public UINode LogoNode {
		get { return m_LogoNode; }
	}

	public UINode TutorialNode {
		get { return m_TutorialNode; }
	}

	public UINode MenuNode {
		get { return m_MenuNode; }
	}

	public UINode BonusNode {
		get { return m_BonusNode; }
	}

	public bool Shifted {
		get { return m_Shifted; }
		set {
			if (m_Shifted != value) {
				m_Shifted = value;
				
				// A running shift animation is stopped first, so a second toggle restarts the
				// animation from the current position.
				if (m_ShiftRoutine != null) {
					StopCoroutine(m_ShiftRoutine);
				}
				
				// Unity cannot start a coroutine on an inactive object, so an inactive view snaps
				// straight to the computed rect.
				if (gameObject.activeInHierarchy) {
					StartCoroutine(m_ShiftRoutine = ShiftRoutine());
				} else {
					ReelsRect = CalcReelsRect(null);
				}
			}
		}
	}

	protected virtual bool HasCombinationCap {
		get { return true; }
	}

	public virtual UIStyle JackpotStarStyle {
		get { return UIRender.GetStyle("slots_jackpot_blue_star"); }
	}

	protected SlotsSoundStore SoundStore {
		get { return m_SoundStore; }
	}

	protected virtual RectOffset ReelsPadding {
		get { return new RectOffset(0, 0, 0, 0); }
	}

	protected bool SecondChanceActive { get; set; }

	// - METHODS -----------------------------------------------------

	protected override void DoEnable() {
		// Unity stops coroutines when an object is disabled; starting the same stored enumerator
		// again continues it from its last yield rather than from the beginning.
		base.DoEnable();

		if (m_LinesRoutine != null) {
			StartCoroutine(m_LinesRoutine);
		}
	}

	/// <summary>
	/// Picks the reel data set before m_Reels.Setup reads it, then reports through PostUpdateReels
	/// with the instant flag set to true.
	/// </summary>
	public void Setup(SlotsReelInfo[] _ReelInfos, bool _BonusReels, SlotsJackpotStarsInfo _JackpotStarsInfo = null, Action _Finished = null) {
		if (m_Reels.IsNULL()) {
			return;
		}
		
		if (_BonusReels) {
			SetBonusReels();
		} else{ 
			SetRegularReels();
		}
		
		m_Reels.Setup(_ReelInfos, _JackpotStarsInfo);
		
		PostUpdateReels(_ReelInfos, true, _Finished);
	}

	public void StartSpin(Action _OnSpinStarted) {
		// StopAllCoroutines also ends the lines and shift routines; m_LinesRoutine is cleared so
		// DoEnable does not resume a stale win display.
		StopAllCoroutines();
		m_LinesRoutine = null;
		
		if (m_LinesNode.IsNotNULL()) {
			m_LinesNode.gameObject.SetActive(false);
		}
		
		if (m_Combination.IsNotNULL()) {
			m_Combination.gameObject.SetActive(false);
		}
		
		if (m_Lines != null && m_Lines.Count > 0) {
			foreach(UISlotsLine Line in m_Lines) {
				if (Line.IsNotNULL()) {
					Line.gameObject.SetActive(false);
				}
			}
		}
		
		if (m_Reels.IsNotNULL()) {
			// The spin sound and the caller's callback run only when the reels report that
			// spinning has started, not when this call is made.
			m_Reels.StartSpin(() => {
				PlaySpinSound();
				
				if (_OnSpinStarted != null) {
					_OnSpinStarted();
				}
			});
		}
	}

	public void StopSpin(bool _Autospin, bool _BonusReels, SlotsReelInfo[] _ReelInfos, SlotsJackpotStarsInfo _JackpotStarsInfo = null, Action _Finished = null) {
		// Without result data, the call falls through to the count-based overload with both counts
		// set to 0.
		if (_ReelInfos == null || _ReelInfos.Length == 0) {
			StopSpin(0, 0, _Finished);
			return;
		}
		
		if (m_Reels.IsNULL()) {
			return;
		}
		
		if (_BonusReels) {
			SetBonusReels();
		} else{ 
			SetRegularReels();
		}
		
		// The first two arguments take the same positions as the fill and accelerate counts in the
		// other overload; autospin passes 10 instead of 30. ReelStopped runs per column, and the
		// last callback stops the spin sound before PostUpdateReels.
		m_Reels.StopSpin(_Autospin ? 10 : 30, 60, _ReelInfos, _JackpotStarsInfo, ReelStopped, () => {
			StopSpinSound();
			PostUpdateReels(_ReelInfos, false, _Finished);
		});
	}

	/// <summary>
	/// Hides every win display first, then stops the reels without result data; per-column stops
	/// play only the numbered stop sound, because no reel is passed to PlayReelStopSound.
	/// </summary>
	public void StopSpin(int _FillCount, int _AccelerateCount, Action _Finished = null) {
		if (m_LinesNode.IsNotNULL()) {
			m_LinesNode.gameObject.SetActive(false);
		}
		
		if (m_Combination.IsNotNULL()) {
			m_Combination.gameObject.SetActive(false);
		}
		
		if (m_Lines != null && m_Lines.Count > 0) {
			foreach (UISlotsLine Line in m_Lines) {
				if (Line.IsNotNULL()) {
					Line.gameObject.SetActive(false);
				}
			}
		}
		
		if (m_Reels.IsNotNULL()) {
			m_Reels.StopSpin(_FillCount, _AccelerateCount, null, null, delegate(int _Column) { PlayReelStopSound(_Column); }, delegate() {
				StopSpinSound();
				PostUpdateReels(null, false, _Finished);
			});
		}
	}

	public void ManualStopSpin() {
		if (m_Reels.IsNotNULL()) {
			m_Reels.ManualStopSpin();
		}
	}

	/// <summary>
	/// Returns without invoking any callback if the FX node is missing.
	/// </summary>
	public void ShowJackpotStar(Action _OnStart, Func<Vector2?> _GetTargetPosition, Action _OnComplete, Action _OnFinish) {
		if (m_JackpotFXNode.IsNULL()) {
			return;
		}
		
		// One star effect is created for each reel item whose symbol is '&', placed on the grid by
		// its column and row times the item size; _OnFinish therefore runs once per star, so with
		// three such items it runs three times.
		UISlotsItem[] Items = GetReelsItems('&');
		
		foreach(UISlotsItem Item in Items) {
			UISlotsJackpotStarFX JackpotStarFX = UISlotsJackpotStarFX.Create(m_JackpotFXNode, "jackpot_star_fx", new Rect(Item.Rect.width * Item.Col, Item.Rect.height * Item.Row, Item.Rect.width, Item.Rect.height), Item, JackpotStarStyle, m_SoundStore);
			JackpotStarFX.Play(_OnStart, _GetTargetPosition, _OnComplete, delegate() {
				if (_OnFinish != null) {
					_OnFinish();
				}
				
				if (JackpotStarFX.IsNotNULL()) {
					Destroy(JackpotStarFX.gameObject);
				}
			});
		}
	}

	public virtual void PlayReelFX(SlotsReelInfo[] _ReelInfos, Action _Finished) {
		if (_Finished != null) {
			_Finished();
		}
	}

	public virtual void PlayItemFX(char _ItemSymbol, string _FXID, Action _OnStart = null, Action _Finished = null) {
		// A missing FX id or FX node returns without invoking either callback, so a caller waiting
		// on _Finished gets nothing.
		if (string.IsNullOrEmpty(_FXID) || m_ItemFXNode.IsNULL()) {
			return;
		}

		SecondChanceActive = false;

		UISlotsItem[] Items = GetReelsItems(_ItemSymbol);
		List<UISlotsFX> FXs = new List<UISlotsFX>();
		
		foreach(UISlotsItem Item in Items) {
			if (Item.IsNULL()) {
				continue;
			}
			
			// Position comes from column and row times the item's local size, assuming that all
			// cells are the same size.
			Rect ItemRect = Item.RectInLCS;
			UISlotsFX FX = UISlotsItemFX.Create(m_ItemFXNode, "fx", new Rect(ItemRect.width * Item.Col, ItemRect.height * Item.Row, ItemRect.width, ItemRect.height), _FXID);

			FXs.Add(FX);
		}
		
		if (FXs.Count > 0) {
			m_ItemFXNode.gameObject.SetActive(true);
			
			// A countdown shared by the closures: it starts at the number of created effects,
			// drops for each null entry and for each finished effect, and _Finished fires when it
			// reaches zero. With three effects of which one is null, it drops to 2 in the loop and
			// to 0 after the second completion.
			int Count = FXs.Count;
			
			foreach(UISlotsFX FX in FXs) {
				if (FX.IsNULL()) {
					Count--;
					continue;
				}
				
				FX.Play(() => {
					Count--;
					
					if (FX.IsNotNULL()) {
						FX.Remove();
					}
					
					if (Count <= 0) {
						if (m_ItemFXNode.IsNotNULL()) {
							m_ItemFXNode.gameObject.SetActive(false);
						}
						
						if (_Finished != null) {
							_Finished();
						}
					}
				});
			}
			
			// _OnStart runs after all effects have been started; when no items match, only
			// _Finished runs.
			if (_OnStart != null) {
				_OnStart();
			}
		} else {
			if (_Finished != null) {
				_Finished();
			}
		}
	}

	public void PlayScreenFX(string _FXID, Action _Finished = null) {
		// The sound is started before the effect and stopped when it completes, so the sound lasts
		// no longer than the effect.
		UISlotsScreenFX BaseFX = UISlotsScreenFX.Create(m_ScreenFXNode, "fx", m_ScreenFXNode.RectInLCS, _FXID);
		SecondChanceActive = false;

		AudioSource source = null;
		if (m_SoundStore != null) {
			source = m_SoundStore.PlaySfx2D("slots_n_of_a_kind_win");
		}

		BaseFX.Play(() => {
			// The view may be destroyed before the effect completes; Unity's overloaded null check
			// detects this and skips the node cleanup and the callbacks.
			if (this.IsNULL()) {
				return;
			}

			if (source != null) {
				source.Stop();
			}

			if (_Finished != null) {
				_Finished();
			}
		
			// Here the child effect nodes are removed after _Finished runs, whereas PlayWinFX
			// removes them before it.
			if (m_ScreenFXNode.IsNotNULL()) {
				m_ScreenFXNode.RemoveAllNodes();
			}
		});
	}

	public void PlayWinFX(string _FXID, long[] _Payouts, Action _Finished = null) {
		UISlotsWinFX BaseFX = UISlotsWinFX.Create(m_ScreenFXNode, "fx", m_ScreenFXNode.RectInLCS, _FXID, _Payouts, m_SoundStore);
		this.SecondChanceActive = false;
		BaseFX.Play(() => {
			if (this.IsNULL()) {
				return;
			}
			
			if (m_ScreenFXNode.IsNotNULL()) {
				m_ScreenFXNode.RemoveAllNodes();
			}
			
			if (_Finished != null) {
				_Finished();
			}
		});
	}

	public void SetLines(SlotsLineInfo[] _LineInfos) {
		if (m_LinesRoutine != null) {
			StopCoroutine(m_LinesRoutine);
			m_LinesRoutine = null;
		}
		
		// Resets the whole display first; a null argument leaves everything hidden and clears the
		// stored infos.
		foreach (UISlotsLine Line in m_Lines) {
			if (Line.IsNotNULL()) {
				Line.gameObject.SetActive(false);
			}
		}
		
		if (m_Combination.IsNotNULL()) {
			m_Combination.gameObject.SetActive(false);
		}
		
		m_LineInfos = _LineInfos;
		
		if (m_LineInfos == null) {
			return;
		}
		
		// With exactly one line, no pooled line is set up; the routines show that case through
		// m_Combination instead.
		if (m_LineInfos.Length > 1) {
			if (m_LinesNode.IsNotNULL()) {
				m_LinesNode.gameObject.SetActive(false);
			}
			
			// Grows the pool to at least one line per info; a negative count, from a pool that is
			// already larger, creates nothing.
			int Count = m_LineInfos.Length - m_Lines.Count;
			
			for(int i = 0; i < Count; ++i) {
				CreateLine();
			}
			
			for(int i = 0; i < m_LineInfos.Length; ++i) {
				UISlotsLine Line = m_Lines[m_Lines.Count - i - 1];
				
				if (Line.IsNotNULL()) {
					SlotsLineInfo LineInfo = m_LineInfos[i];
					
					// The last argument is true when the line covers fewer columns than the reels
					// have.
					Line.Setup(LineInfo.Offsets, GetLineColor(LineInfo, i), LineInfo.Offsets.Length < m_ColCount);
					Line.gameObject.SetActive(true);
				}
			}
		}
	}

	public void ShowDetailedLines() {
		if (m_LinesRoutine != null) {
			StopCoroutine(m_LinesRoutine);
			m_LinesRoutine = null;
		}
		
		StartCoroutine(m_LinesRoutine = DetailedLinesRoutine(m_LineInfos));
	}

	public void ShowShortLines(float _MinShowTime) {
		if (m_LinesRoutine != null) {
			StopCoroutine(m_LinesRoutine);
			m_LinesRoutine = null;
		}
		
		StartCoroutine(m_LinesRoutine = ShortLinesRoutine(m_LineInfos, _MinShowTime));
	}

	public void HideLines(float _Time = 0.0f, Action _Finished = null) {
		if (m_LinesRoutine != null) {
			StopCoroutine(m_LinesRoutine);
			m_LinesRoutine = null;
		}

		// A positive time fades through a coroutine; zero or a negative value hides both displays
		// at once and calls _Finished synchronously.
		if (_Time > 0.0f) {
			StartCoroutine(m_LinesRoutine = HideLinesRoutine(_Time, _Finished));
		} else {
			if (m_LinesNode.IsNotNULL()) {
				m_LinesNode.gameObject.SetActive(false);
			}
			
			if (m_Combination.IsNotNULL()) {
				m_Combination.gameObject.SetActive(false);
			}
			
			if (_Finished != null) {
				_Finished();
			}
		}
	}

	public void StartHoldReels(params int[] _Reels) {
		if (m_Reels.IsNULL() || _Reels == null) {
			return;
		}
		
		foreach(int Reel in _Reels) {
			// Out-of-range reel indexes are ignored silently.
			if (Reel >= 0 && Reel < m_Reels.Length) {
				if (m_Reels[Reel].IsNotNULL()) {
					m_Reels[Reel].SetHold(true);
				}
			}
		}
	}

	public void StopHoldReels() {
		if (m_Reels.IsNULL()) {
			return;
		}
		
		foreach(UISlotsReel Reel in m_Reels) {
			if (Reel.IsNotNULL()) {
				Reel.SetHold(false);
			}
		}
	}

	public void StopHighlighFreeSpins() {
		if (m_Reels.IsNULL()) {
			return;
		}

		foreach(UISlotsReel Reel in m_Reels) {
			if (Reel.IsNotNULL()) {
				Reel.HighlightFreeSpinItem(false);
			}
		}
	}

	public void SetBonusReels() {
		if (m_Reels.IsNotNULL()) {
			// Swaps which reel data set the reels use; Setup and StopSpin call this before passing
			// result data.
			m_Reels.SetReelData(m_TypeInfo.BonusReelDatas);
		}
	}

	public void SetRegularReels() {
		if (m_Reels.IsNotNULL()) {
			m_Reels.SetReelData(m_TypeInfo.RegularReelDatas);
		}
	}

	public UISlotsReel GetReel(int _Column) {
		// Returns null for an out-of-range column instead of throwing.
		if (m_Reels.IsNULL() || _Column < 0 || _Column >= m_Reels.Length) {
			return null;
		}
		
		return m_Reels[_Column];
	}

	public UISlotsItem[] GetReelsItems(char _ItemSymbol) {
		List<UISlotsItem> Items = new List<UISlotsItem>();
		
		// Items are collected column by column, in reel order.
		foreach(UISlotsReel Reel in m_Reels) {
			if (Reel.IsNotNULL()) {
				Items.AddRange(Reel.GetItems(_ItemSymbol));
			}
		}
		
		return Items.ToArray();
	}

	public virtual void FreeSpinsCountChanged(int _Count, Action _Finished) {
		if (_Finished != null) {
			_Finished();
		}
	}

	public virtual void StartSecondChance(SlotsSecondChanceRoundEventArgs _SecondChanceRoundArgs, Action _Finished) {
		if (_Finished != null) {
			_Finished();
		}
	}

	public virtual void FinishSecondChance(SlotsSpinInfo _SpinInfo, Action _Finished) {
		if (_Finished != null) {
			_Finished();
		}
	}


	// - IMPLEMENTATIONS --------------------------------------------

	private void Create(Rect _Rect, Slots _Slots, SlotsTypeInfo _TypeInfo, int _ColCount, int _RowCount, bool _Shifted) {
		// Fields must be set before CalcReelsRect is called, because it reads m_Shifted through
		// the Shifted property and divides by the column and row counts.
		base.Create(_Rect);
		
		m_Slots = _Slots;
		m_SoundStore = _Slots.SlotsSoundStore;
		m_TypeInfo = _TypeInfo;
		m_ColCount = _ColCount;
		m_RowCount = _RowCount;
		m_Shifted = _Shifted;
		m_Lines = new List<UISlotsLine>();
		
		// Position comes from the current layout, while the size always comes from the shifted
		// layout, so ShiftRoutine can later move the rect without resizing it.
		Rect RectShifted = CalcReelsRect();
		m_ReelsSize = CalcReelsRect(true).size;
		m_ReelsRect = new Rect(RectShifted.center.x - m_ReelsSize.x / 2.0f, RectShifted.center.y - m_ReelsSize.y / 2.0f, m_ReelsSize.x, m_ReelsSize.y);

		CreateBackground();
		// Content nodes must exist before the reels, frame and combination are created, since
		// those are parented to m_ReelsNode, FrameNode and m_CombinationNode.
		CreateContentNodes();
		CreateReels(m_TypeInfo.SlotsType, m_TypeInfo.RegularReelDatas);
		CreateFrame();
		CreateCombination();
	}

	private void CreateBackground() {
		Sprite Tex = ResourceManager.LoadSprite(BackgroundPath, "main_game_background");
		// A missing background sprite is skipped rather than treated as an error.
		if (Tex == null) {
			return;
		}
		
		UISpriteImage.Create(this, "background", RectInLCS, Tex, UIScaleMode.ScaleToFillCrop);
	}

	private void CreateReels(SlotsType _SlotsType, ReelData[] _ReelsData) {
		m_Reels = UISlotsGameReels.Instantiate(m_ReelsNode, _SlotsType, _ReelsData);
	}

	private void CreateLine() {
		UISlotsLine Line = UISlotsLine.Create(m_LinesNode, "line", m_LinesNode.RectInLCS, m_ColCount, m_RowCount);
		m_Lines.Add(Line);
	}

	private void CreateCombination() {
		m_Combination = UISlotsCombination.Create(m_CombinationNode, "combination", m_CombinationNode.RectInLCS, m_ColCount, m_RowCount, HasCombinationCap);
		// Starts hidden; only the lines routines activate it.
		m_Combination.gameObject.SetActive(false);
	}

	protected virtual void CreateFrame() {
		UISize TotalSize = GetFrameSize();
		UISize FreeSize = (UISize)ReelsRect.size;
		
		Vector2 TotalCenter = FrameNode.RectInLCS.center;
		// Scale that fits the design-size frame into the reels area. For a reels area of about
		// 891.67 by 535 and the default 750 by 450, both ratios are about 1.189, so Factor is
		// about 1.189.
		float Factor = Mathf.Min(FreeSize.width / TotalSize.width, FreeSize.height / TotalSize.height);
		
		// The frame is built at design size, centred in FrameNode, and scaled as a whole at the
		// end of this method.
		Rect TotalRect = new Rect(TotalCenter.x - TotalSize.width / 2.0f, TotalCenter.y - TotalSize.height / 2.0f, TotalSize.width, TotalSize.height);
		
		UINode FrameRootNode = UINode.Create(FrameNode, "frame", FrameMargin.Add(TotalRect));
		FrameRootNode.OptimizeStrategy = UIOptimizeStrategy.Parallel;
		
		// The border override is set on a new UIStyle built from the side's style rather than on
		// the style returned by the property; it keeps only top and bottom borders, so the side
		// pieces stretch vertically.
		UIStyle FrameLeftStyleClone = new UIStyle(FrameLeftStyle);
		FrameLeftStyleClone.Border = new RectOffset(0, 0, FrameBorder.top, FrameBorder.bottom);
		
		UIImage.Create(FrameRootNode, "left", new Rect(0.0f, 0.0f, FrameBorder.left, FrameRootNode.RectInLCS.height), FrameLeftStyleClone);
		
		UIStyle FrameRightStyleClone = new UIStyle(FrameRightStyle);
		FrameRightStyleClone.Border = new RectOffset(0, 0, FrameBorder.top, FrameBorder.bottom);
		
		UIImage.Create(FrameRootNode, "right", new Rect(FrameRootNode.RectInLCS.width - FrameBorder.right, 0.0f, FrameBorder.right, FrameRootNode.RectInLCS.height), FrameRightStyleClone);
		
		// Top and bottom pieces span the width between the side borders, which is the width minus
		// the horizontal border total.
		UIImage.Create(FrameRootNode, "top", new Rect(FrameBorder.left, 0.0f, FrameRootNode.RectInLCS.width - FrameBorder.horizontal, FrameBorder.top), FrameTopStyle);
		UIImage.Create(FrameRootNode, "bottom", new Rect(FrameBorder.left, FrameRootNode.RectInLCS.height - FrameBorder.bottom, FrameRootNode.RectInLCS.width - FrameBorder.horizontal, FrameBorder.bottom), FrameBottomStyle);
		
		// Create Lines Label.
		
		float ReelWidth = FrameNode.RectInLCS.width / m_ColCount / Factor;
		
		// Width and y position are divided by Factor because the label sits inside FrameNode,
		// which is scaled by Factor below.
		UIText.Create(FrameNode, "lines_count", new Rect(FrameNode.RectInLCS.center.x - ReelWidth / 2.0f, FrameNode.RectInLCS.yMax / Factor, ReelWidth, 50.0f), LinesCount > 0 ? Language.Numeric("SLOTS_LINES_UPPER", LinesCount) : Language.Get("SLOTS_ALL_LINES_UPPER"), LinesCountStyle);
		
		// Scale FrameNode.
		
		FrameNode.transform.localScale = new Vector3(Factor, Factor, 1.0f);
	}

	protected virtual UISize GetFrameSize() {
		return new UISize(750.0f, 450.0f);
	}

	protected virtual void ReelStopped(int _Column) {
		// Plays the acceleration sound when this reel has stopped normally and the next reel is
		// still accelerating; the last column has no next reel.
		UISlotsReel Reel = m_Reels[_Column];
		UISlotsReel NextReel = _Column < m_Reels.Length - 1 ? m_Reels[_Column + 1] : null;
		
		if (Reel.IsNotNULL() && !Reel.IsAccelerate) {
			if (NextReel.IsNotNULL() && NextReel.IsAccelerate) {
				PlaySpinAccelerationSound();
			}
		}

		PlayReelStopSound(_Column, Reel);
	}

	/// <summary>
	/// Default completion hook: reports finished immediately. Setup passes true for the instant
	/// flag and the stop paths pass false.
	/// </summary>
	protected virtual void PostUpdateReels(SlotsReelInfo[] _ReelInfos, bool _Instant, Action _Finished) {
		if (_Finished != null) {
			_Finished();
		}
	}

	protected UISlotsReel[] GetReels(Func<UISlotsReel, bool> _Predicate) {
		return m_Reels.GetReels(_Predicate);
	}
	// - INTERNALS ---------------------------------------------------

	private void CreateContentNodes() {
		// Seven of these nodes share the reels rect and are kept in sync by the ReelsRect setter;
		// the jackpot, menu, control and screen FX nodes use the screen rect minus the camera
		// offset, and the tutorial and bonus nodes use the full view rect.
		m_ReelsNode = UINode.Create(this, "reels_node", ReelsRect);
		m_LinesNode = UINode.Create(this, "lines_node", ReelsRect);
		m_FrameNode = UINode.Create(this, "frame_node", ReelsRect, true); // To Scale it.
		m_CombinationNode = UINode.Create(this, "combination_node", ReelsRect);
		m_JackpotNode = UINode.Create(this, "jackpot_node", UICamera.ScreenRectOffset.Remove(RectInLCS));
		
		m_ItemFXNode = UINode.Create(this, "item_fx_node", ReelsRect);
		m_ItemFXNode.OptimizeStrategy = UIOptimizeStrategy.Parallel;
		// The item FX node stays inactive until PlayItemFX has effects to show, and that method
		// deactivates it again when the last one finishes.
		m_ItemFXNode.gameObject.SetActive(false);
		
		m_JackpotFXNode = UINode.Create(this, "jackpot_fx_node", ReelsRect);
		m_JackpotFXNode.OptimizeStrategy = UIOptimizeStrategy.Parallel;
		
		m_LogoNode = UINode.Create(this, "logo_node", ReelsRect);
		m_MenuNode = UINode.Create(this, "menu_node", UICamera.ScreenRectOffset.Remove(RectInLCS));
		m_MenuNode.OptimizeStrategy = UIOptimizeStrategy.Parallel;
		m_TutorialNode = UINode.Create(this, "tutorial_node", RectInLCS);
		m_ControlNode = UINode.Create(this, "control_node", UICamera.ScreenRectOffset.Remove(RectInLCS));
		m_ScreenFXNode = UINode.Create(this, "screen_fx_node", UICamera.ScreenRectOffset.Remove(RectInLCS));
		m_ScreenFXNode.OptimizeStrategy = UIOptimizeStrategy.Parallel;
		m_BonusNode = UINode.Create(this, "bonus_node", RectInLCS);
	}
	
	// - INTERNALS ROUTINES ----------------------------------------
	
	private IEnumerator HideLinesRoutine(float _Time, Action _Finished) {
		
		// Fades whichever display is visible, pooled lines first and otherwise the combination,
		// waits out the fade, and then deactivates both.
		if (m_LinesNode.IsNotNULL() && m_LinesNode.gameObject.activeInHierarchy) {
			if (m_Lines != null) {
				foreach (UISlotsLine Line in m_Lines) {
					if (Line.IsNotNULL()) {
						Line.FadeOut(0.0f, _Time);
					}
				}
				
				if (_Time > 0.0f) {
					yield return new WaitForSeconds(_Time);
				}
			}
		} else if(m_Combination.IsNotNULL() && m_Combination.gameObject.activeInHierarchy) {
			m_Combination.FadeOut(0.0f, _Time);
			
			if (_Time > 0.0f) {
				yield return new WaitForSeconds(_Time);
			}
		}
		
		if (m_LinesNode.IsNotNULL()) {
			m_LinesNode.gameObject.SetActive(false);
		}
		
		if (m_Combination.IsNotNULL()) {
			m_Combination.gameObject.SetActive(false);
		}
		
		if (_Finished != null) {
			_Finished();
		}
	}

	private IEnumerator ShortLinesRoutine(SlotsLineInfo[] _LineInfos, float _MinShowTime) {
		if (_LineInfos == null || _LineInfos.Length == 0 || m_LinesNode.IsNULL()) {
			yield break;
		}
		
		// Multiple lines are all shown at once; a single line uses the combination display.
		PlaySymbolWinSound();

		SecondChanceActive = false;

		m_LinesNode.gameObject.SetActive(true);
		
		if (_LineInfos.Length > 1) {
			foreach (UISlotsLine Line in m_Lines) {
				if (Line.IsNotNULL()) {
					Line.Show(0.0f, _MinShowTime);
				}
			}
		} else if (m_Combination.IsNotNULL() && _LineInfos.Length > 0 && _LineInfos[0] != null) {
			SlotsLineInfo LineInfo = _LineInfos[0];
			
			m_Combination.gameObject.SetActive(true);
			m_Combination.Setup(LineInfo.Offsets, LineInfo.Length, LineInfo.Payout, GetLineColor(LineInfo, 0));
			m_Combination.Show(0.25f, _MinShowTime, 0.25f);
		}

		// Waits the minimum time plus 0.5 s, which is the sum of the three values given to the
		// combination's Show; with a minimum time of 2 s, the display hides after 2.5 s.
		yield return new WaitForSeconds(_MinShowTime + 0.5f);
		
		m_LinesNode.gameObject.SetActive(false);
		
		if (m_Combination.IsNotNULL()) {
			m_Combination.gameObject.SetActive(false);
		}
	}

	private IEnumerator DetailedLinesRoutine(SlotsLineInfo[] _LineInfos) {
		if (_LineInfos == null || _LineInfos.Length == 0 || m_Combination.IsNULL()) {
			yield break;
		}
		
		SecondChanceActive = false;

		// If short lines are still visible, they stay for 2 s before the detailed cycle begins.
		if (m_LinesNode.gameObject.activeInHierarchy) {
			yield return new WaitForSeconds(2.0f);
			m_LinesNode.gameObject.SetActive(false);
		}
		
		if (!m_Combination.gameObject.activeInHierarchy) {
			m_Combination.gameObject.SetActive(true);
			// Activated at zero opacity so that the first Show fades in instead of popping.
			m_Combination.FadeOut(0.0f, 0.0f);
		}
		
		if (_LineInfos.Length > 1) {
			int Index = 0;
			
			// Loops forever, showing one line every 1.2 s and wrapping around (with 3 lines: 0, 1,
			// 2, 0, ...); it ends only when SetLines, HideLines, another show call or StartSpin
			// stops the coroutine.
			while (true) {
				SlotsLineInfo LineInfo = _LineInfos[Index];
				
				if (LineInfo != null) {
					m_Combination.Setup(LineInfo.Offsets, LineInfo.Length, LineInfo.Payout, GetLineColor(LineInfo, Index));
					m_Combination.Show(0.25f, 0.8f, 0.15f);
				}
				
				yield return new WaitForSeconds(1.2f);
				
				Index = ++Index % _LineInfos.Length;
			}
			
		}
		
		// Reached only with exactly one line, since longer arrays never leave the loop above.
		if (_LineInfos.Length > 0 && _LineInfos[0] != null) {
			SlotsLineInfo LineInfo = _LineInfos[0];
			m_Combination.Setup(LineInfo.Offsets, LineInfo.Length, LineInfo.Payout, GetLineColor(LineInfo, 0));
			m_Combination.Show(0.0f, -1.0f, 0.0f);
		}
	}

	private IEnumerator ShiftRoutine() {
		EaseFunction EaseFunc = EaseFunction.EaseInOut;
		
		Rect SourceRect = ReelsRect;
		// Only the centre of the new layout is used; the size stays at m_ReelsSize.
		Rect TargetRect = CalcReelsRect();
		TargetRect = new Rect(TargetRect.center.x - m_ReelsSize.x / 2.0f, TargetRect.center.y - m_ReelsSize.y / 2.0f, m_ReelsSize.x, m_ReelsSize.y);
		
		float Time = 0.0f;
		
		while (Time < 0.3f) {
			yield return null;
			
			Time += UnityEngine.Time.deltaTime;
			
			// Time is normalised over 0.3 s; the last frame may overshoot, so TargetRect is
			// assigned exactly after the loop.
			float Phase = EaseFunc.Get(Time / 0.3f);
			
			ReelsRect = Utility.Lerp(SourceRect, TargetRect, Phase);
		}
		
		ReelsRect = TargetRect;
	}

	private SlotsLineColor GetLineColor(SlotsLineInfo _LineInfo, int _LineIndex) {
		if (_LineInfo == null || m_Slots.IsNULL()) {
			// A default color is used when the info or the slots model is missing.
			return new SlotsLineColor();
		}
		
		return m_Slots.GetLineColor(_LineInfo.ID, _LineIndex);
	}

	private Rect CalcReelsRect(bool? _Shifted = null) {
		bool Shifted = _Shifted ?? this.Shifted;
		
		// Top padding is 70, plus the menu bar height in HD.
		int TopOffsetHD = (AppConfig.IS_HD ? (int)MenuBarHD.ViewHeight : 0) + 70;
		
		Rect RectTmp = RectInLCS;
		RectTmp = UICamera.ScreenRectOffset.Remove(RectTmp);
		RectTmp = ReelsPadding.Remove(RectTmp);
		
		// In the shifted layout, the narrower padding wins only if it gives larger cells. With
		// 1280x720, 5 columns and 3 rows, not HD: the 220/220 padding gives min(168, 178.3) = 168,
		// and the 90/220 padding gives min(194, 178.3) = 178.3, so the second is chosen.
		if (Shifted) {
			RectOffset PaddingShifted = new RectOffset(220, 220, TopOffsetHD, 115);
			RectOffset PaddingNoShifted = new RectOffset(90, 220, TopOffsetHD, 115);
			
			Rect RectShifted = PaddingShifted.Remove(RectTmp);
			Rect RectNoShifted = PaddingNoShifted.Remove(RectTmp);
			
			float SizeShifted = Mathf.Min(RectShifted.width / m_ColCount, RectShifted.height / m_RowCount);
			float SizeNoShifted = Mathf.Min(RectNoShifted.width / m_ColCount, RectNoShifted.height / m_RowCount);
			
			RectTmp = SizeShifted >= SizeNoShifted ? RectShifted : RectNoShifted;
		} else {
			RectOffset Padding = new RectOffset(115, 115, TopOffsetHD, 115);
			RectTmp = Padding.Remove(RectTmp);
		}
		
		// Cells are square: the side is the smaller of width per column and height per row, and
		// the grid is centred. With a 1050x535 area and 5x3 cells, the side is 178.33, which gives
		// 891.67 by 535.
		float FrameSize = Mathf.Min(RectTmp.width / m_ColCount, RectTmp.height / m_RowCount);
		
		float Width = FrameSize * m_ColCount;
		float Height = FrameSize * m_RowCount;
		
		return new Rect(RectTmp.center.x - Width / 2.0f, RectTmp.center.y - Height / 2.0f, Width, Height);
	}

	private void PlaySpinSound() {
		if (this.SoundStore == null) {
			return;
		}
		
		this.SoundStore.PlaySpinSound();
	}

	private void PlaySpinAccelerationSound() {
		if (this.SoundStore == null) {
			return;
		}
		
		this.SoundStore.PlaySpinAccelerationSound();
	}

	private void StopSpinSound() {
		if (this.SoundStore == null) {
			return;
		}
		
		this.SoundStore.StopSpinSound();
	}

	private void PlayReelStopSound(int _ReelNumber, UISlotsReel _Reel = null) {
		if (this.SoundStore == null) {
			return;
		}
		
		// Without a reel, only the numbered stop sound is possible; otherwise a special item takes
		// priority over acceleration.
		if (_Reel.IsNULL()) {
			this.SoundStore.PlayReelStopSound(_ReelNumber);
			return;
		}
		
		if (_Reel.ContainsSpecialItem()) {
			this.SoundStore.PlayReelStopSpecialSymbolSound();
		} else {
			if (_Reel.IsAccelerate) {
				this.SoundStore.PlayReelStopAccelerationSound();
			} else {
				this.SoundStore.PlayReelStopSound(_ReelNumber);
			}
		}
	}

	private void PlaySymbolWinSound() {
		if (this.SoundStore == null) {
			return;
		}
		
		this.SoundStore.PlaySymbolWinSound();
	}
}
