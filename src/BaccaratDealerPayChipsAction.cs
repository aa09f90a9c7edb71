/*
 * Pays a winning bet. The dealer takes chips from the tray that matches the payout's chip types
 * and builds them in hand, and a separate move action, handed to Pool, carries the shared buffer
 * to the player's cell. Start also prepares a fade of fake chips on the chosen tray so that its
 * shown height heads toward 15 plus the paid chips. When the chips are taken, one new chip per
 * requested type is created on the hand bones and added to the buffer, and staging pops this
 * action. Stop forces the fade to finish and restores or discards the chips.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class BaccaratDealerPayChipsAction : GameActions.GameAction
{
  /// <summary>
  /// Two fixed orderings of the five bet cells. They differ only in whether each pair cell comes
  /// before or after its main cell.
  /// </summary>
  public static readonly List<BccCellType> CELLS_LEFT_PAY_SORTED = new List<BccCellType>() {BccCellType.TIE, BccCellType.BANKPAIR, BccCellType.BANK, BccCellType.PLAYERPAIR, BccCellType.PLAYER};

  public static readonly List<BccCellType> CELLS_RIGHT_PAY_SORTED = new List<BccCellType>() {BccCellType.TIE, BccCellType.BANK, BccCellType.BANKPAIR, BccCellType.PLAYER, BccCellType.PLAYERPAIR};
  private Baccarat m_Bcc;
  private PlayerBase m_Player;
  private BccCellType m_CellType;
  private ChipStore m_ChipStore;
  private TableChipStack m_ChipsBuffer;
  private double m_Amount;
  private List<ChipType> m_AmountChipTypes;
  private Transform m_PrevParent;
  private Action m_OnStart;
  private Action m_OnFinish;
  private bool m_Instant;
  private bool m_ChipsTaked;
  private bool m_ChipsCreated;
  private bool m_Aborted;
  private BaccaratDealerPayChipsAction.FadeChipsAnim m_FadeChipsAnim;
  /// <summary>
  /// A negative value means the fade clock has not started yet; the first InternalUpdate sets it.
  /// </summary>
  private float m_FadeStarted = -1f;
  private const float FADE_CHIPS_TIME = 0.4f;
  private const int CHIPS_NUM_IN_TRAY = 15;

  public BaccaratDealerPayChipsAction(
    Baccarat _Bcc,
    PlayerBase _Player,
    BccCellType _CellType,
    ChipStore _ChipStore,
    TableChipStack _ChipsBuffer,
    double _Amount,
    List<ChipType> _AmountChipTypes,
    bool _Instant,
    Action _OnStart,
    Action _OnFinish)
  {
    this.m_Bcc = _Bcc;
    this.m_Player = _Player;
    this.m_CellType = _CellType;
    this.m_AmountChipTypes = _AmountChipTypes;
    this.m_ChipStore = _ChipStore;
    this.m_Amount = _Amount;
    this.m_Instant = _Instant;
    this.m_OnStart = _OnStart;
    this.m_OnFinish = _OnFinish;
    this.m_ChipsBuffer = _ChipsBuffer;
  }

  public override void Start()
  {
    if (this.m_OnStart != null)
      this.m_OnStart();
    if (this.IsCorrupted())
    {
      this.Pop();
    }
    else
    {
      BaccaratDealerMovePayChipsAction action = new BaccaratDealerMovePayChipsAction(this.m_Bcc, this.m_Player, this.m_CellType, this.m_ChipsBuffer, this.m_Amount, this.m_Instant, new Action(this.OnMoveWinChipsStarted), new Action(this.OnMoveWinChipsFinished));
      Pool.Add(action);
      DealerTray dealerTray = this.m_Bcc.GetDealerTray(this.GetDealerTrayIndex());
      // Distance of the tray from 15 chips plus the chips to be taken. A tray of 20 paying 3 chips
      // gives 2, so two fake chips fade out; a tray of 10 paying 3 gives -8, so eight fade in.
      int heightExcess = dealerTray.Height - CHIPS_NUM_IN_TRAY - this.m_AmountChipTypes.Count;
      this.m_FadeChipsAnim = new BaccaratDealerPayChipsAction.FadeChipsAnim(this.m_Bcc, this.m_Player, this.m_ChipStore, dealerTray, Mathf.Abs(heightExcess), heightExcess < 0);
      this.m_Bcc.Dealer.TakeChipsFromTray(this.m_AmountChipTypes.Count, this.GetHandIndex(), this.GetDealerTrayIndex(), new Action(this.OnTakeChips), new Action(this.OnStageChips), this.m_Instant, (Action) null, (Action) null);
      this.SetHandWeight();
    }
  }

  public override void Stop()
  {
    this.InternalUpdate(true);
    if (this.m_OnFinish == null)
      return;
    this.m_OnFinish();
  }

  public override void Update()
  {
    this.InternalUpdate(false);
  }

  public override void Abort()
  {
    this.m_Aborted = true;
    this.Stop();
    this.m_Bcc.Dealer.Reset();
  }

  private bool IsCorrupted()
  {
    if (!this.m_Aborted && !((UnityEngine.Object) this.m_Player == (UnityEngine.Object) null))
      return !this.m_Player.InGame();
    return true;
  }

  private void OnTakeChips()
  {
    this.m_ChipsTaked = true;
    // Once the chips are taken, the tray is shown at 15 chips and the hand chips are built right
    // away instead of on the next Update.
    this.m_Bcc.GetDealerTray(this.GetDealerTrayIndex()).SetHeight(CHIPS_NUM_IN_TRAY);
    this.InternalUpdate(false);
  }

  private void OnMoveWinChipsStarted()
  {
  }

  private void OnMoveWinChipsFinished()
  {
  }

  private void OnStageChips()
  {
    this.Pop();
  }

  private void InternalUpdate(bool _Stop)
  {
    if (this.m_ChipsTaked && !this.m_ChipsCreated)
    {
      // Each requested type becomes one chip on the hand bone of its index. Only the first chip
      // casts a shadow, and every chip except the last gets a random turn of 0 to 359 degrees
      // about z; the last one stays unrotated.
      for (int index = 0; index < this.m_AmountChipTypes.Count; ++index)
      {
        Chip chip = this.m_ChipStore.CreateChip(this.m_Player, this.m_AmountChipTypes[index], false);
        chip.Invisible = false;
        if (index == 0)
          chip.EnableShadow(true);
        // The first chip's parent as created by the store is kept so that Stop can put the whole
        // stack back under it.
        if ((UnityEngine.Object) this.m_PrevParent == (UnityEngine.Object) null)
          this.m_PrevParent = chip.transform.parent;
        chip.transform.parent = this.GetChipsBones(index);
        chip.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
        chip.transform.localRotation = index == this.m_AmountChipTypes.Count - 1 ? Quaternion.identity : Quaternion.Euler(0.0f, 0.0f, (float) UnityEngine.Random.Range(0, 360));
        this.m_ChipsBuffer.Add(chip);
      }
      this.m_ChipsCreated = true;
    }
    if (this.m_FadeChipsAnim != null)
    {
      if ((double) this.m_FadeStarted < 0.0)
        this.m_FadeStarted = Time.time;
      // Stop passes phase 1, so a cut-short fade still completes and releases its fake chips.
      // Otherwise the fade lasts 0.4 s.
      float _Phase = _Stop ? 1f : Mathf.Clamp01((Time.time - this.m_FadeStarted) / FADE_CHIPS_TIME);
      this.m_FadeChipsAnim.Update(_Phase);
      if (this.m_FadeChipsAnim.Finished)
        this.m_FadeChipsAnim = null;
    }
    if (!_Stop)
      return;
    if (this.m_ChipsTaked)
      this.m_ChipsBuffer.SetParent(this.m_PrevParent);
    if (!this.IsCorrupted())
      return;
    this.m_ChipsBuffer.Utilize();
    this.m_ChipsBuffer.Clear();
  }

  private int GetHandIndex()
  {
    return this.m_Bcc.Dealer.GetHandIndexByPlayerPlace(this.m_Player.PlaceIndex);
  }

  private Transform GetChipsBones(int _Index)
  {
    return this.m_Bcc.Dealer.GetHandChipBone(_Index, this.m_Player.PlaceIndex > Baccarat.ACCOUNT_PLACE_INDEX);
  }

  private int GetDealerTrayIndex()
  {
    // Picks the tray whose chip type matches the last requested chip, or Blue when none is
    // requested. Places above 2 search upward from tray 0 and the others downward from the last
    // tray; with 4 trays and place 1 the order is 3, 2, 1, 0. No match, or no trays, returns 0.
    int length = this.m_Bcc.GetDealerTraysCount();
    if (length < 1)
      return 0;
    ChipType _ChipType = ChipType.Blue;
    if (this.m_AmountChipTypes.Count > 0)
      _ChipType = this.m_AmountChipTypes[this.m_AmountChipTypes.Count - 1];
    int firstTray = this.m_Player.PlaceIndex > 2 ? 0 : length - 1;
    int step = this.m_Player.PlaceIndex > 2 ? 1 : -1;
    for (int index = firstTray; index >= 0 && index < length; index += step)
    {
      if (this.m_Bcc.GetDealerTray(index).ChipType == _ChipType)
        return index;
    }
    return 0;
  }

  private void SetHandWeight()
  {
    this.m_Bcc.Dealer.SetPayChipsShortWeight(BaccaratDealer.CalcHandLayerWeight(this.m_AmountChipTypes.Count, this.m_Bcc.DealerAnimator.ChipStackLimit));
  }

  private class FadeChipsAnim
  {
    /// <summary>
    /// When true, fake chips fade in and the tray height rises by the count at the end. When false,
    /// the height drops by the count before the chips are created and they fade out.
    /// </summary>
    private bool m_Appear;
    private DealerTray m_DealerTray;
    private int m_Count;
    private Baccarat m_Bcc;
    private ChipStore m_ChipStore;
    private PlayerBase m_Player;
    private List<Chip> m_FadingChips;

    public FadeChipsAnim(
      Baccarat _Bcc,
      PlayerBase _Player,
      ChipStore _ChipStore,
      DealerTray _DealerTray,
      int _Count,
      bool _Appear)
    {
      this.m_Bcc = _Bcc;
      this.m_DealerTray = _DealerTray;
      this.m_Count = _Count;
      this.m_ChipStore = _ChipStore;
      this.m_Appear = _Appear;
      this.m_Player = _Player;
    }

    public bool Finished { get; private set; }

    public void Update(float _Phase)
    {
      if (this.m_FadingChips == null)
      {
        if (!this.m_Appear)
          this.m_DealerTray.SetHeight(this.m_DealerTray.Height - this.m_Count);
        this.m_FadingChips = new List<Chip>();
        for (int index = 0; index < this.m_Count; ++index)
        {
          Chip chip = this.m_ChipStore.CreateChip(this.m_Player, this.m_DealerTray.ChipType, false);
          chip.Invisible = false;
          this.m_DealerTray.IncrementPredictedHeight();
          // Each fake chip sits at the tray's predicted next slot, moved back half a chip width
          // along world z.
          chip.transform.position = this.m_DealerTray.GetPredictedNextPos() - this.m_Bcc.ChipWidth() * Vector3.forward * 0.5f;
          chip.transform.rotation = this.m_DealerTray.GetPredictedNextRot();
          // Only the topmost fake chip keeps its label.
          if (index < this.m_Count - 1)
            chip.LabelDisabled = true;
          this.m_ChipStore.SetFakeMaterial(chip);
          chip.GetComponent<Renderer>().material.renderQueue = 3002;
          // Alpha starts at 0 for an appearing run and at 1 for a disappearing one.
          chip.GetComponent<Renderer>().material.SetFloat("_Alpha", this.m_Appear ? 0.0f : 1f);
          this.m_FadingChips.Add(chip);
        }
      }
      for (int index = 0; index < this.m_FadingChips.Count; ++index)
      {
        Chip mFadingChip = this.m_FadingChips[index];
        // Destroyed chips are skipped. Body and label alpha both follow the phase, rising when
        // appearing and falling otherwise.
        if (!((UnityEngine.Object) mFadingChip == (UnityEngine.Object) null))
        {
          mFadingChip.GetComponent<Renderer>().material.SetFloat("_Alpha", this.m_Appear ? _Phase : 1f - _Phase);
          Renderer labelRenderer = mFadingChip.LabelRenderer;
          if (!mFadingChip.LabelDisabled && (UnityEngine.Object) labelRenderer != (UnityEngine.Object) null)
          {
            Color color = labelRenderer.material.color;
            color.a = this.m_Appear ? _Phase : 1f - _Phase;
            labelRenderer.material.color = color;
          }
        }
      }
      // At phase 1 each still valid fake chip is released and the animation is marked finished.
      if (!Mathf.Approximately(_Phase, 1f))
        return;
      for (int index = 0; index < this.m_FadingChips.Count; ++index)
      {
        Chip mFadingChip = this.m_FadingChips[index];
        if (mFadingChip.Valid())
          mFadingChip.Utilize();
      }
      this.Finished = true;
      if (!this.m_Appear)
        return;
      this.m_DealerTray.SetHeight(this.m_DealerTray.Height + this.m_Count);
    }
  }
}
