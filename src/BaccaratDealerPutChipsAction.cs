/*
 * Plays a drop animation for a stack of chips, then moves them into a dealer tray. Start reads the
 * stack through the given delegate and copies the top chip's label onto the bottom chip. Each
 * Update samples the drop prefab's clip at the elapsed fraction of its length, moves chip N onto
 * the matching prefab node, and pops once the clip has run. Stop samples the final frame, adds a
 * tray chip for each valid chip, releases the animated chips and clears the stack.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class BaccaratDealerPutChipsAction : GameActions.GameAction
{
  private PlayerBase m_Player;
  private BaccaratDealerAnimator.GetChipStackDelegate m_GetChipsStack;
  private TableChipStack m_ChipsStack;
  private Chip m_BottomChip;
  private Transform m_DropChipsPrefab;
  private List<DealerTray> m_Trays;
  private Action m_OnStart;
  private Action m_OnFinish;
  private float m_StartTime;
  private bool m_Instant;

  public BaccaratDealerPutChipsAction(
    PlayerBase _Player,
    BaccaratDealerAnimator.GetChipStackDelegate _GetChipStack,
    List<DealerTray> _Trays,
    Transform _DropChipsPrefab,
    bool _Instant = false,
    Action _OnStart = null,
    Action _OnFinish = null)
  {
    this.m_Player = _Player;
    this.m_GetChipsStack = _GetChipStack;
    this.m_Trays = _Trays;
    this.m_Instant = _Instant;
    this.m_DropChipsPrefab = _DropChipsPrefab;
    this.m_OnStart = _OnStart;
    this.m_OnFinish = _OnFinish;
  }

  public override void Start()
  {
    this.m_ChipsStack = this.m_GetChipsStack();
    this.m_BottomChip = null;
    Chip _Chip = null;
    if (this.m_ChipsStack.Count > 0)
    {
      this.m_BottomChip = this.m_ChipsStack.Get(0);
      _Chip = this.m_ChipsStack.Get(this.m_ChipsStack.Count - 1);
    }
    if (this.m_BottomChip.Valid() && _Chip.Valid())
    {
      TextMesh labelText = _Chip.Label.GetComponent<TextMesh>();
      if ((UnityEngine.Object) labelText != (UnityEngine.Object) null && !_Chip.LabelDisabled)
      {
        this.m_BottomChip.LabelDisabled = false;
        this.m_BottomChip.SetText(labelText.text);
        this.m_BottomChip.UpdateLabelPos();
      }
    }
    this.m_StartTime = Time.time;
    if (this.m_OnStart != null)
      this.m_OnStart();
    // In instant mode no animation frame runs before the action pops.
    if (this.m_Instant)
      this.Pop();
  }

  public override void Stop()
  {
    this.InternalUpdate(true);
    this.m_ChipsStack.Clear();
    if (this.m_OnFinish == null)
      return;
    this.m_OnFinish();
  }

  public override void Update()
  {
    this.InternalUpdate(false);
    if (!this.Finished())
      return;
    this.Pop();
  }

  public override void Abort()
  {
    this.Stop();
  }

  public bool Finished()
  {
    return (double) this.Phase() >= 1.0;
  }

  private float Phase()
  {
    // Elapsed time divided by clip length and clamped to 0..1: with a 0.5 s clip, 0.25 s in gives
    // 0.5.
    return Mathf.Clamp01((Time.time - this.m_StartTime) / this.m_DropChipsPrefab.GetComponent<Animation>().clip.length);
  }

  private void InternalUpdate(bool _Stop)
  {
    float num2 = this.Phase();
    if (_Stop)
      num2 = 1f;
    if (this.m_BottomChip.Valid())
      this.m_BottomChip.UpdateLabelPos();
    Transform parent = this.m_DropChipsPrefab.parent;
    // With the parent cleared, the sampled values act as world values. The parent setter keeps the
    // world pose, so reattaching leaves the prefab where the clip placed it.
    this.m_DropChipsPrefab.parent = null;
    this.m_DropChipsPrefab.GetComponent<Animation>().clip.SampleAnimation(this.m_DropChipsPrefab.gameObject, num2 * this.m_DropChipsPrefab.GetComponent<Animation>().clip.length);
    for (int _Counter = 0; _Counter < this.m_ChipsStack.Count; ++_Counter)
    {
      Chip _Chip = this.m_ChipsStack.Get(_Counter);
      if (_Chip.Valid())
      {
        // Chip N follows the node N levels deep along the first-child chain; a missing node skips
        // that chip.
        Transform child = this.GetChild(this.m_DropChipsPrefab, _Counter);
        if ((UnityEngine.Object) child != (UnityEngine.Object) null)
        {
          _Chip.transform.position = child.position;
          // num2 now holds the chip's own z angle, so after the rotation is copied the chip keeps
          // its local spin about z.
          num2 = _Chip.transform.localEulerAngles.z;
          _Chip.transform.rotation = child.rotation;
          _Chip.transform.localEulerAngles = new Vector3(_Chip.transform.localEulerAngles.x, _Chip.transform.localEulerAngles.y, num2);
        }
      }
    }
    this.m_DropChipsPrefab.parent = parent;
    if (!_Stop)
      return;
    foreach (Chip mChips in this.m_ChipsStack.GetGeneralList())
    {
      if (mChips.Valid())
      {
        // Each chip becomes a new chip of its type at the end of the third tray from the end; with
        // 5 trays that is index 2.
        this.m_Trays[this.m_Trays.Count - 3].AddChipInTheEnd(this.m_Player, mChips.Type, true, false);
        mChips.Utilize();
      }
    }
  }

  /// <summary>
  /// Follows first children: depth 0 is the root, and depth 2 is root.GetChild(0).GetChild(0).
  /// Reaching a leaf too early returns null.
  /// </summary>
  private Transform GetChild(Transform _Root, int _Depth, int _Counter = 0)
  {
    if (_Depth == _Counter)
      return _Root;
    if (_Root.childCount == 0)
      return null;
    return this.GetChild(_Root.GetChild(0), _Depth, _Counter + 1);
  }
}
