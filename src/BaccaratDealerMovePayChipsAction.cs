/*
 * Carries an already filled chip stack to a player's bet cell with the dealer's pay animation and
 * writes the payout amount on the top chip. Start picks a hand layer weight from the stack size
 * and launches the dealer's pay move. Callbacks mark when chips are taken and staged, and in
 * between LateUpdate pins them to the hand bones. When the move finishes, a 0.2 s fade brings the
 * hand weights to zero and pops the action. Stop returns the chips to their earlier parent and
 * discards them if the action is corrupted.
 */
using System;
using UnityEngine;

public class BaccaratDealerMovePayChipsAction : GameActions.GameAction
{
  private const float RESET_LAYER_TIME = 0.2f;
  private Baccarat m_Bcc;
  private PlayerBase m_Player;
  private BccCellType m_CellType;
  private TableChipStack m_ChipsBuffer;
  private double m_Amount;
  private Action m_OnStart;
  private Action m_OnFinish;
  private bool m_Instant;
  private bool m_ChipsTaked;
  private bool m_ChipsStaged;
  private bool m_Aborted;
  private Transform m_PrevParent;
  private float m_ResetLayerTime;
  private float m_RiseLayerTime;
  private const float RISE_LAYER_TIME = 0.2f;
  private float m_RHandWeight;
  private float m_LHandWeight;

  public BaccaratDealerMovePayChipsAction(
    Baccarat _Bcc,
    PlayerBase _Player,
    BccCellType _CellType,
    TableChipStack _ChipsBuffer,
    double _Amount,
    bool _Instant,
    Action _OnStart,
    Action _OnFinish)
  {
    this.m_Bcc = _Bcc;
    this.m_Player = _Player;
    this.m_CellType = _CellType;
    this.m_ChipsBuffer = _ChipsBuffer;
    this.m_Amount = _Amount;
    this.m_Instant = _Instant;
    this.m_OnStart = _OnStart;
    this.m_OnFinish = _OnFinish;
  }

  public override void Start()
  {
    this.m_ResetLayerTime = -1f;
    if (this.m_OnStart != null)
      this.m_OnStart();
    // An empty buffer, an aborted action or a player who has left the game skips the animation and
    // pops at once.
    if (this.m_ChipsBuffer.Count == 0 || this.IsCorrupted())
    {
      this.Pop();
    }
    else
    {
      // The rise clock starts 0.016 s in the future, so its first sample clamps to zero and
      // UpdatePayPoseRise begins at its 0.9 floor.
      this.m_RiseLayerTime = Time.time + 0.016f;
      float layerWeight = BaccaratDealer.CalcHandLayerWeight(this.m_ChipsBuffer.Count, this.m_Bcc.DealerAnimator.ChipStackLimit);
      // Places above 2 store the weight for the right hand and the others for the left. The other
      // hand's stored weight stays at zero, so the reset fade sends it straight to zero.
      if (this.m_Player.PlaceIndex > 2)
        this.m_RHandWeight = layerWeight;
      else
        this.m_LHandWeight = layerWeight;
      this.m_Bcc.Dealer.DealerPayChips(this.m_ChipsBuffer.Count, this.m_CellType, this.m_Player.PlaceIndex, new Action(this.OnTakeChips), new Action(this.OnStageChips), this.m_Instant, (Action) null, new Action(this.OnMoveWinChipsFinished), new Action(this.OnStateEntered));
      this.m_ChipsBuffer.TopChip().SetText(this.m_Amount);
    }
  }

  private void OnStateEntered()
  {
    this.m_Bcc.Dealer.SetPayChipsShortWeight(0.0f);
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
  }

  public override void LateUpdate()
  {
    this.InternalUpdate(false);
  }

  public override void Abort()
  {
    this.m_Aborted = true;
    this.Stop();
    this.m_Bcc.Dealer.Reset();
  }

  private Transform GetChipsBones(int _Index)
  {
    return this.m_Bcc.Dealer.GetHandChipBone(_Index, this.m_Player.PlaceIndex > Baccarat.ACCOUNT_PLACE_INDEX);
  }

  private void InternalUpdate(bool _Stop)
  {
    this.UpdatePayPose();
    this.UpdatePayPoseRise();
    // Between the take and stage callbacks, each chip is snapped onto the hand bone of its stack
    // index every late frame. The loop stops at the first index without a bone and leaves the
    // higher chips where they are.
    if (this.m_ChipsTaked && !this.m_ChipsStaged)
    {
      for (int index = 0; index < this.m_ChipsBuffer.Count; ++index)
      {
        Transform chipsBones = this.GetChipsBones(index);
        if ((UnityEngine.Object) chipsBones == (UnityEngine.Object) null)
        {
          Print.LogError("Cannot take bones with index i = " + index);
          break;
        }
        Chip chip = this.m_ChipsBuffer.Get(index);
        if ((UnityEngine.Object) this.m_PrevParent == (UnityEngine.Object) null)
          this.m_PrevParent = chip.transform.parent;
        chip.transform.parent = chipsBones;
        chip.transform.localPosition = Vector3.zero;
      }
    }
    if (!_Stop)
      return;
    // Chips that were never taken keep their parent. A corrupted action releases its chips through
    // Utilize and empties the buffer.
    if (this.m_ChipsTaked)
      this.m_ChipsBuffer.SetParent(this.m_PrevParent);
    if (this.IsCorrupted())
    {
      this.m_ChipsBuffer.Utilize();
      this.m_ChipsBuffer.Clear();
    }
    this.m_Bcc.Dealer.SetPayChipsShortWeight(0.0f);
  }

  private bool IsCorrupted()
  {
    // Corrupted means the action was aborted, the player object is null or destroyed, or the
    // player is no longer in the game.
    if (!this.m_Aborted && !((UnityEngine.Object) this.m_Player == (UnityEngine.Object) null))
      return !this.m_Player.InGame();
    return true;
  }

  private void UpdatePayPoseRise()
  {
    if ((double) this.m_RiseLayerTime <= 0.0)
      return;
    // The factor never falls below 0.9 and reaches 1 after 0.2 s: at 0.1 s the raw 0.5 is lifted
    // to 0.9, and at 0.2 s it is 1 and the rise ends. The right hand is weighted for half a chip
    // more than the left.
    float riseFactor = Mathf.Max(0.9f, Mathf.Clamp01((Time.time - this.m_RiseLayerTime) / RISE_LAYER_TIME));
    this.m_Bcc.Dealer.SetPayChipsShortWeight(BaccaratDealer.CalcHandLayerWeight(this.m_ChipsBuffer.Count + 1, this.m_Bcc.DealerAnimator.ChipStackLimit));
    this.m_Bcc.Dealer.SetLHandMoveChipsWeight(BaccaratDealer.CalcHandLayerWeight(this.m_ChipsBuffer.Count + 1, this.m_Bcc.DealerAnimator.ChipStackLimit) * riseFactor);
    this.m_Bcc.Dealer.SetRHandMoveChipsWeight(BaccaratDealer.CalcHandLayerWeight(this.m_ChipsBuffer.Count + 1.5f, this.m_Bcc.DealerAnimator.ChipStackLimit) * riseFactor);
    if ((double) riseFactor < 1.0)
      return;
    this.m_RiseLayerTime = -1f;
  }

  private void UpdatePayPose()
  {
    if ((double) this.m_ResetLayerTime <= 0.0)
      return;
    // Linear fade of the stored weights: a stored 0.8 becomes 0.4 after 0.1 s, and at 0.2 s both
    // hands reach zero and the action pops itself.
    float resetPhase = Mathf.Clamp01((Time.time - this.m_ResetLayerTime) / RESET_LAYER_TIME);
    float rHandWeight = this.m_RHandWeight - this.m_RHandWeight * resetPhase;
    float lHandWeight = this.m_LHandWeight - this.m_LHandWeight * resetPhase;
    this.m_Bcc.Dealer.SetLHandMoveChipsWeight(lHandWeight);
    this.m_Bcc.Dealer.SetRHandMoveChipsWeight(rHandWeight);
    if ((double) resetPhase < 1.0)
      return;
    this.m_ResetLayerTime = -1f;
    this.Pop();
  }

  private void OnTakeChips()
  {
    this.m_ChipsTaked = true;
  }

  private void OnStageChips()
  {
    if (this.m_ChipsBuffer == null)
      return;
    for (int index = 0; index < this.m_ChipsBuffer.Count; ++index)
    {
      Chip chip = this.m_ChipsBuffer.Get(index);
      if (chip.Valid())
        chip.transform.parent = this.m_PrevParent;
    }
    this.m_ChipsStaged = true;
  }

  private void OnMoveWinChipsFinished()
  {
    // Setting this clock is what lets UpdatePayPose run and eventually pop the action.
    this.m_ResetLayerTime = Time.time;
  }
}
