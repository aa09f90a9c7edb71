/*
 * Animates roulette chips as they move between betting cells, banks, lose places and player payout
 * places. Bet and change requests are queued here and dequeued one at a time by the caller. Chips
 * are gathered into one Group per owner, each holding Stacks keyed by chip cost. Each Group first
 * links its chips. A move method (GetChipsFromBank, MoveLoseChipsOut, MoveLoseChipsInBank,
 * PayoutChipsToPlayers or PayChange) then sets each chip's Source and Target and builds pooled
 * stack objects to stand in for the hidden chips. Update interpolates these by phase and Finish
 * snaps them into place. Helpers split, merge and break chip-type lists so amounts fit a stack
 * limit.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

public class ChipAnimator : ChipAnimatorBase
{
    /// <summary>
    /// The splitting and layout code below uses the literal 20 rather than this constant, so
    /// editing it alone leaves stack size unchanged.
    /// </summary>
    public const int MAX_CHIPS_IN_STACK_NUM = 20;
    /// <summary>
    /// InitStaticChipsLabels also uses this value as an index boundary, splitting label slots 5 to
    /// 9 from slots 10 to 14.
    /// </summary>
    public const int MAX_CHIPS_IN_STACK_NUM_IN_BANK = 10;
    private const int MIN_CHIPS_IN_STACK_NUM = 20;
    /// <summary>
    /// Upper bound of the label slots initialised in InitStaticChipsLabels; Group.m_MaxRowCount
    /// also defaults to 15.
    /// </summary>
    private const int STACK_ROWS_MAX = 15;
    private const int MAX_STACK_NUM = 20;
    public Transform debugShadow;
    private Roulette m_Roulette;
    /// <summary>
    /// Own bank places in Red, Green, Blue, Yellow, Purple order, looked up by chip type in
    /// GetChipPosInLoseBank and GetChipPosInPayoutBank.
    /// </summary>
    private ChipAnimator.BankPlaceDesc[] m_BankPayoutPlacesOwn;
    /// <summary>
    /// Five opponent bank places, indexed directly by a chip's OpponentsColor in
    /// GetChipPosInLoseBank.
    /// </summary>
    private ChipAnimator.BankPlaceDesc[] m_BankPayoutPlacesOpps;
    [SerializeField]
    private ChipAnimator.StaticChipsLabelDesc[] m_StaticChipsLabels;
    /// <summary>
    /// One group per owner reference, appended on demand by GetGroupByPlayer; a null owner gets its
    /// own group too.
    /// </summary>
    private List<ChipAnimator.Group> m_Groups = new List<ChipAnimator.Group>();
    /// <summary>
    /// Change requests filled by PlayChangeAnimation and turned into groups one at a time by
    /// NextChangeRequest.
    /// </summary>
    private Queue<ChipAnimator.AnimateBetDesc> m_ChangeRequests = new Queue<ChipAnimator.AnimateBetDesc>();
    /// <summary>
    /// Bet requests filled by the PlayBetAnimation overloads and handed out in FIFO order by
    /// NextAnimatedBet.
    /// </summary>
    private Queue<ChipAnimator.AnimateBetDesc> m_AnimatedBetRequests = new Queue<ChipAnimator.AnimateBetDesc>();
    /// <summary>
    /// Groups in this list are utilised and dropped together with m_Groups in Clear.
    /// </summary>
    private List<ChipAnimator.Group> m_Change = new List<ChipAnimator.Group>();
    [SerializeField]
    private AnimationClip[] m_ChipTiltAnimations;
    /// <summary>
    /// Stored inverted behind CanReorderChips: true means chip reordering should wait.
    /// </summary>
    private bool m_ChipAppearenceIsBusy;
    /// <summary>
    /// Set by a deferred ReorderActiveCellChipsByOwner call and consumed once in LateUpdate.
    /// </summary>
    private bool m_ReorderRequest;
    public GameObject debug;
    /// <summary>
    /// Place index whose chips are shown; a negative value means every player's chips are shown
    /// through the general view.
    /// </summary>
    private int m_PlaceToShow;

    public AnimationClip[] TiltAnimations
    {
      get
      {
        return this.m_ChipTiltAnimations;
      }
    }

    private Transform[] OpponentsPayPlaces
    {
      get
      {
        return this.m_Roulette.TableConfig.ActiveConfig.PayPlaces;
      }
    }

    public List<ChipAnimator.Group> Groups
    {
      get
      {
        return this.m_Groups;
      }
    }

    public bool CanReorderChips
    {
      get
      {
        return !this.m_ChipAppearenceIsBusy;
      }
      set
      {
        this.m_ChipAppearenceIsBusy = !value;
      }
    }

    /// <summary>
    /// Result of the latest NeedToFadeChips scan, kept so callers can read it without scanning
    /// every cell again.
    /// </summary>
    public bool LastNeedToFadeValue { get; private set; }

    /// <summary>
    /// Drops references to bank places and label transforms. It relies on Awake having filled
    /// m_BankPayoutPlacesOwn and on m_StaticChipsLabels being serialized, because both arrays are
    /// dereferenced without a null check.
    /// </summary>
    private void OnDestroy()
    {
      for (int index = 0; index < this.m_BankPayoutPlacesOwn.Length; ++index)
      {
        this.m_BankPayoutPlacesOwn[index].Place = null;
        this.m_BankPayoutPlacesOwn[index] = null;
      }
      this.m_BankPayoutPlacesOwn = null;
      for (int index = 0; index < this.m_StaticChipsLabels.Length; ++index)
      {
        this.m_StaticChipsLabels[index].Label = null;
        this.m_StaticChipsLabels[index] = null;
      }
      this.m_StaticChipsLabels = null;
    }

    /// <summary>
    /// Resolves the bank place transforms by child name under PayoutBankPlaces. Transform.Find
    /// returns null for a missing child, so a missing node only surfaces later when its position is
    /// read; a missing root throws here.
    /// </summary>
    private void Awake()
    {
      Transform bankPlacesRoot = this.transform.Find("PayoutBankPlaces");
      List<ChipAnimator.BankPlaceDesc> ownPlaces = new List<ChipAnimator.BankPlaceDesc>();
      // Own places are added in chip-type order so each entry pairs a type with its transform.
      ownPlaces.Add(new ChipAnimator.BankPlaceDesc(ChipType.Red, bankPlacesRoot.Find("own_red")));
      ownPlaces.Add(new ChipAnimator.BankPlaceDesc(ChipType.Green, bankPlacesRoot.Find("own_green")));
      ownPlaces.Add(new ChipAnimator.BankPlaceDesc(ChipType.Blue, bankPlacesRoot.Find("own_blue")));
      ownPlaces.Add(new ChipAnimator.BankPlaceDesc(ChipType.Yellow, bankPlacesRoot.Find("own_yellow")));
      ownPlaces.Add(new ChipAnimator.BankPlaceDesc(ChipType.Purple, bankPlacesRoot.Find("own_purple")));
      List<ChipAnimator.BankPlaceDesc> oppPlaces = new List<ChipAnimator.BankPlaceDesc>();
      // Opponent places carry no chip type; their list position is what GetChipPosInLoseBank uses.
      oppPlaces.Add(new ChipAnimator.BankPlaceDesc(ChipType.Unknown, bankPlacesRoot.Find("opp_0")));
      oppPlaces.Add(new ChipAnimator.BankPlaceDesc(ChipType.Unknown, bankPlacesRoot.Find("opp_1")));
      oppPlaces.Add(new ChipAnimator.BankPlaceDesc(ChipType.Unknown, bankPlacesRoot.Find("opp_2")));
      oppPlaces.Add(new ChipAnimator.BankPlaceDesc(ChipType.Unknown, bankPlacesRoot.Find("opp_3")));
      oppPlaces.Add(new ChipAnimator.BankPlaceDesc(ChipType.Unknown, bankPlacesRoot.Find("opp_4")));
      this.m_BankPayoutPlacesOwn = ownPlaces.ToArray();
      this.m_BankPayoutPlacesOpps = oppPlaces.ToArray();
    }

    /// <summary>
    /// Writes the types as one comma-separated line through the error log channel.
    /// </summary>
    private void DebugList(List<ChipType> _Chips)
    {
      StringBuilder builder = new StringBuilder();
      foreach (ChipType chipType in _Chips)
        builder.Append(chipType + ", ");
      Print.LogError(builder.ToString());
    }

    /// <summary>
    /// Running the deferred reorder here, after every Update of the frame, folds any number of
    /// requests made in one frame into a single pass using the last requested place.
    /// </summary>
    private void LateUpdate()
    {
      if (!this.m_ReorderRequest)
        return;
      this.ReorderActiveCellChipsByOwnerInner(this.m_PlaceToShow);
      this.m_ReorderRequest = false;
    }

    /// <summary>
    /// Must run before anything that reads m_Roulette. The label coroutine keeps polling until the
    /// roulette has a session.
    /// </summary>
    public void Init(Roulette _Roulette)
    {
      this.m_Roulette = _Roulette;
      this.StartCoroutine(this.InitStaticChipsLabels());
    }

    /// <summary>
    /// The place is stored even when no fading is needed, so a later deferred reorder still uses
    /// it. Per-cell toggling only happens when some cell holds other players' chips.
    /// </summary>
    public void SetStacksVisibility(int _PlaceToShow)
    {
      this.m_PlaceToShow = _PlaceToShow;
      if (!this.m_Roulette.ChipAnimator.NeedToFadeChips())
        return;
      foreach (Cell cell in this.m_Roulette.CellObjectsList)
      {
        // Negative place: hide per-player chips and show the combined view; otherwise show only
        // that place's chips.
        if (this.m_PlaceToShow < 0)
        {
          cell.HidePlayersChips();
          cell.ShowGeneralChips();
        }
        else
        {
          cell.ShowPlayersChips(this.m_PlaceToShow);
          cell.HideGeneralChips();
        }
      }
    }

    /// <summary>
    /// Returns true as soon as one cell holds chips that are not all the local player's, and stops
    /// scanning there. With no cells it returns false. The result is also cached in
    /// LastNeedToFadeValue.
    /// </summary>
    public bool NeedToFadeChips()
    {
      bool needToFade = false;
      foreach (Cell cell in this.m_Roulette.CellObjectsList)
      {
        needToFade |= !cell.ThereAreOnlyOwnChips();
        if (needToFade)
          break;
      }
      this.LastNeedToFadeValue = needToFade;
      return this.LastNeedToFadeValue;
    }

    /// <summary>
    /// Attaches an already built pooled stack to the owner's group, creating the group if needed.
    /// </summary>
    public void Link(PlayerRoulette _Owner, ChipCreatorManager.ChipStack _ChipStack)
    {
      ChipAnimator.Group groupByPlayer = this.GetGroupByPlayer(_Owner);
      groupByPlayer.Link(_ChipStack);
    }

    /// <summary>
    /// Adds one chip to the owner's group as a non-win chip, so its Wins count toward the group
    /// total. Each call overwrites the group's LoseChips flag, so the last call decides how the
    /// whole group builds its stack objects.
    /// </summary>
    public void Link(PlayerRoulette _Owner, Chip _chip, bool _LoseChipsGroup = false)
    {
      ChipAnimator.Group groupByPlayer = this.GetGroupByPlayer(_Owner);
      groupByPlayer.LoseChips = _LoseChipsGroup;
      groupByPlayer.Link(this.m_Roulette, this, _chip.Cost, _chip, false);
    }

    /// <summary>
    /// Utilises every chip held by regular and change groups, then empties both lists and both
    /// request queues, so requests not yet dequeued are lost.
    /// </summary>
    public void Clear()
    {
      using (List<ChipAnimator.Group>.Enumerator enumerator = this.m_Groups.GetEnumerator())
      {
        while (enumerator.MoveNext())
          enumerator.Current.Clear();
      }
      this.m_Groups.Clear();
      using (List<ChipAnimator.Group>.Enumerator enumerator = this.m_Change.GetEnumerator())
      {
        while (enumerator.MoveNext())
          enumerator.Current.Clear();
      }
      this.m_Change.Clear();
      this.m_ChangeRequests.Clear();
      this.m_AnimatedBetRequests.Clear();
    }

    /// <summary>
    /// Matches groups by player ID rather than by reference and skips groups without an owner. If
    /// several match, the last one found is the one cleared and removed.
    /// </summary>
    public void ClearGroup(PlayerInfo _Owner)
    {
      ChipAnimator.Group group = null;
      foreach (ChipAnimator.Group candidate in this.Groups)
      {
        if ((UnityEngine.Object) candidate.Owner != (UnityEngine.Object) null && candidate.Owner.Info.ID == _Owner.ID)
          group = candidate;
      }
      if (group == null)
        return;
      group.Clear();
      this.Groups.Remove(group);
    }

    /// <summary>
    /// A phase of 1 or more clears each group first. Clear empties Stacks, so the label loop finds
    /// nothing for it, while fading still runs on what remains. Otherwise every chip label is
    /// disabled and stacks fade by 1 - phase; for example, phase 0.25 passes 0.75. Groups stay in
    /// m_Groups.
    /// </summary>
    public void FadeOut(float phase)
    {
      if (this.m_Groups == null)
        return;
      using (List<ChipAnimator.Group>.Enumerator enumerator = this.m_Groups.GetEnumerator())
      {
        while (enumerator.MoveNext())
        {
          ChipAnimator.Group current = enumerator.Current;
          if ((double) phase >= 1.0)
            current.Clear();
          if (current.Stacks != null)
          {
            foreach (ChipAnimator.Stack stack in current.Stacks.Values)
            {
              if (stack.Chips != null)
              {
                using (List<Chip>.Enumerator chipEnumerator = stack.Chips.GetEnumerator())
                {
                  while (chipEnumerator.MoveNext())
                  {
                    Chip chip = chipEnumerator.Current;
                    if (!((UnityEngine.Object) chip == (UnityEngine.Object) null))
                      chip.LabelDisabled = true;
                  }
                }
              }
            }
            current.FadeStacks(1f - phase);
          }
        }
      }
    }

    /// <summary>
    /// Ordering comes from CompareGroupsByWins: owner-less groups first, then other players by
    /// descending Wins, and the local player's group last.
    /// </summary>
    public void Sort()
    {
      this.m_Groups.Sort(new Comparison<ChipAnimator.Group>(this.CompareGroupsByWins));
    }

    /// <summary>
    /// Owners are compared by reference. A new group gets an empty Stacks dictionary and the
    /// roulette, but its m_ChipAnimator is only set once Link adds a chip.
    /// </summary>
    public ChipAnimator.Group GetGroupByPlayer(PlayerRoulette _Player)
    {
      using (List<ChipAnimator.Group>.Enumerator enumerator = this.m_Groups.GetEnumerator())
      {
        while (enumerator.MoveNext())
        {
          ChipAnimator.Group current = enumerator.Current;
          if ((UnityEngine.Object) current.Owner == (UnityEngine.Object) _Player)
            return current;
        }
      }
      ChipAnimator.Group group = new ChipAnimator.Group();
      group.Owner = _Player;
      group.Stacks = new Dictionary<long, ChipAnimator.Stack>();
      group.m_Roulette = this.m_Roulette;
      this.m_Groups.Add(group);
      return group;
    }

    /// <summary>
    /// Picks the incomplete group with the highest Wins; on ties the earlier group in the list is
    /// kept. Returns null when every group is complete or none exist.
    /// </summary>
    public ChipAnimator.Group GetBestNonCompleteGroup()
    {
      ChipAnimator.Group bestGroup = null;
      using (List<ChipAnimator.Group>.Enumerator enumerator = this.m_Groups.GetEnumerator())
      {
        while (enumerator.MoveNext())
        {
          ChipAnimator.Group current = enumerator.Current;
          if (!current.Complete && (bestGroup == null || current.Wins > bestGroup.Wins))
            bestGroup = current;
        }
      }
      return bestGroup;
    }

    /// <summary>
    /// Falls back to the opponent's payout place when no chip tray exists for the player.
    /// </summary>
    public Vector3 GetOpponentsSpawnChipPlace(PlayerRoulette _Player)
    {
      GUIChipTray _Tray = null;
      this.m_Roulette.GUIPlayersAnim.GetChipTray(_Player, ref _Tray);
      if ((UnityEngine.Object) _Tray == (UnityEngine.Object) null)
        return this.GetOpponentsPayoutPlace(_Player);
      return _Tray.GetInputPos(_Player, ChipType.Unknown);
    }

    public Vector3 GetOpponentsPayoutPlace(PlayerRoulette _Player)
    {
      return this.GetOpponentsPayoutPlace(this.m_Roulette.GUIPlayersAnim.GetPlayerIndex(_Player));
    }

    /// <summary>
    /// An index outside the configured pay places falls back to the opponent lose place.
    /// </summary>
    public Vector3 GetOpponentsPayoutPlace(int _PlayerIndex)
    {
      if (_PlayerIndex < 0 || _PlayerIndex >= this.OpponentsPayPlaces.Length)
        return this.GetLoseChipPlace(ChipType.Unknown, true);
      return this.OpponentsPayPlaces[_PlayerIndex].position;
    }

    /// <summary>
    /// Any out-of-range index makes this a no-op; valid indexes swap the two transforms inside the
    /// array returned by OpponentsPayPlaces.
    /// </summary>
    public void SwitchChipsPlaces(int _Index1, int _Index2)
    {
      if (_Index1 < 0 || _Index1 > this.OpponentsPayPlaces.Length - 1 || (_Index2 < 0 || _Index2 > this.OpponentsPayPlaces.Length - 1))
        return;
      Transform swappedPlace = this.OpponentsPayPlaces[_Index1];
      this.OpponentsPayPlaces[_Index1] = this.OpponentsPayPlaces[_Index2];
      this.OpponentsPayPlaces[_Index2] = swappedPlace;
    }

    /// <summary>
    /// Only acts while the current round is a spin round in its betting state; any other round
    /// leaves the chips in place. Every non-null chip of the player in every cell is removed.
    /// </summary>
    public void RemoveChipsForPlayer(PlayerRoulette _Player)
    {
      if (this.m_Roulette.CurrRound == null || !(this.m_Roulette.CurrRound is RouletteAction.RouletteRoundSpin) || !(this.m_Roulette.CurrRound as RouletteAction.RouletteRoundSpin).IsBetsState)
        return;
      foreach (KeyValuePair<ulong, Cell> cellPair in this.m_Roulette.Cells)
      {
        using (List<Chip>.Enumerator enumerator = cellPair.Value.GetChipsByOwner((PlayerBase) _Player).GetEnumerator())
        {
          while (enumerator.MoveNext())
          {
            Chip current = enumerator.Current;
            if (!((UnityEngine.Object) current == (UnityEngine.Object) null))
              current.Remove();
          }
        }
      }
    }

    /// <summary>
    /// Deferred calls only record the place and let LateUpdate do the work. Immediate calls reorder
    /// now and leave any pending request untouched.
    /// </summary>
    public void ReorderActiveCellChipsByOwner(int _Place, bool _Immidiate)
    {
      if (!_Immidiate)
      {
        this.m_ReorderRequest = true;
        this.m_PlaceToShow = _Place;
      }
      else
        this.ReorderActiveCellChipsByOwnerInner(_Place);
    }

    /// <summary>
    /// Queues one bet request per BetInfo2, all sharing the same source, chip type, timing, sound
    /// and change values.
    /// </summary>
    public void PlayBetAnimation(PlayerRoulette _Player, Vector3 _Source, ChipType _ChipType, float _Delay, bool _PayFromPlayerPlace, float _Duration, bool _PlaySound, double _Change, params BetInfo2[] _Bets)
    {
      foreach (BetInfo2 betInfo2 in _Bets)
        this.PlayBetAnimation(_Player, betInfo2.Amount, betInfo2.Cell, _Source, _ChipType, _Delay, _PayFromPlayerPlace, _Duration, _PlaySound, _Change);
    }

    /// <summary>
    /// Still queued like any bet; the zero delay and duration, the Unknown chip type and a source
    /// equal to the cell's own position are what make the consumer place the chips without travel.
    /// </summary>
    public void AddChipsWithoutAnimation(PlayerRoulette _Player, Cell _Cell, double _Money, bool _PlaySound, double _Change = 0.0)
    {
      this.PlayBetAnimation(_Player, _Money, _Cell, _Cell.transform.position, ChipType.Unknown, 0.0f, false, 0.0f, _PlaySound, _Change);
    }

    /// <summary>
    /// Only records the request; nothing moves until a consumer dequeues it through
    /// NextAnimatedBet.
    /// </summary>
    public void PlayBetAnimation(PlayerRoulette _Owner, double _Amount, Cell _Cell, Vector3 _Source, ChipType _BetChip, float _Delay, bool _PayFromPlayerPlace, float _Duration, bool _PlaySound, double _Change)
    {
      ChipAnimator.AnimateBetDesc request = new ChipAnimator.AnimateBetDesc();
      request.BetAmount = _Amount;
      request.TargetCell = _Cell;
      request.Owner = _Owner;
      request.Source = _Source;
      request.BetChip = _BetChip;
      request.Delay = _Delay;
      request.PayFromPlayerPlace = _PayFromPlayerPlace;
      request.Duration = _Duration;
      request.PlaySound = _PlaySound;
      request.Change = _Change;
      this.m_AnimatedBetRequests.Enqueue(request);
    }

    /// <summary>
    /// Change requests always play sound and start without delay. _FromTheStackTop makes
    /// NextChangeRequest lift the new chips above the cell's current pile.
    /// </summary>
    public void PlayChangeAnimation(PlayerRoulette _Owner, double _Amount, Cell _Cell, bool _FromTheStackTop, Vector3 _ChangeSource, List<ChipType> _CustomCHips = null)
    {
      ChipAnimator.AnimateBetDesc request = new ChipAnimator.AnimateBetDesc();
      request.BetAmount = _Amount;
      request.TargetCell = _Cell;
      request.Owner = _Owner;
      request.TopOfStack = _FromTheStackTop;
      request.Delay = 0.0f;
      request.PlaySound = true;
      request.ChangeSource = _ChangeSource;
      request.CustomChips = _CustomCHips;
      this.m_ChangeRequests.Enqueue(request);
    }

    /// <summary>
    /// Returns null instead of throwing when the queue is empty.
    /// </summary>
    public ChipAnimator.AnimateBetDesc NextAnimatedBet()
    {
      if (this.m_AnimatedBetRequests.Count == 0)
        return null;
      return this.m_AnimatedBetRequests.Dequeue();
    }

    /// <summary>
    /// Turns one queued change request into a standalone group that is not added to m_Groups, so
    /// the caller owns it. Returns null when no request is waiting.
    /// </summary>
    public ChipAnimator.Group NextChangeRequest()
    {
      if (this.m_ChangeRequests.Count == 0)
        return null;
      ChipAnimator.AnimateBetDesc request = this.m_ChangeRequests.Dequeue();
      ChipAnimator.Group group = new ChipAnimator.Group();
      group.Owner = request.Owner;
      group.Stacks = new Dictionary<long, ChipAnimator.Stack>();
      group.m_Roulette = this.m_Roulette;
      List<ChipType> chipTypes = new List<ChipType>();
      // Custom chips win over computed change. Otherwise the amount is cast to long, dropping any
      // fraction, before ChipMath.ChangeChips splits it.
      chipTypes = request.CustomChips != null ? request.CustomChips : ChipMath.ChangeChips(this.m_Roulette, (long) request.BetAmount, true, 64);
      // The offset is used only when the request targets a cell and asks for the stack top. With a
      // cell holding 3 chips it is three chip heights, so new chips sit above the existing pile.
      float heightOffset = (UnityEngine.Object) request.TargetCell == (UnityEngine.Object) null || !request.TopOfStack ? 0.0f : (float) request.TargetCell.Chips.Count * this.m_Roulette.ChipStore.ChipHeight();
      int chipIndex = 0;
      using (List<ChipType>.Enumerator enumerator = chipTypes.GetEnumerator())
      {
        while (enumerator.MoveNext())
        {
          ChipType current = enumerator.Current;
          Chip chip = this.m_Roulette.ChipStore.CreateChip(group.Owner, current, false);
          // Linked as win chips so the group's Wins stays untouched; Link also computes a stack
          // Target, which the lines below overwrite.
          group.Link(this.m_Roulette, this, chip.Cost, chip, true);
          // Without a target cell every chip starts at ChangeSource; with one, chip n takes the
          // cell's n-th stack slot plus the lift.
          chip.transform.position = (UnityEngine.Object) request.TargetCell == (UnityEngine.Object) null ? request.ChangeSource : request.TargetCell.GetChipPosition(chipIndex) + Vector3.up * heightOffset;
          // Source and Target are both set to the spawn point, so Update leaves these chips still
          // until a later step sets a new Target.
          chip.Source = chip.transform.position;
          chip.Target = chip.transform.position;
          chip.transform.parent = this.m_Roulette.ChipAnimator.transform;
          ++chipIndex;
        }
      }
      return group;
    }

    /// <summary>
    /// A chip needs a label only if no other live chip lies in the same horizontal stack above it.
    /// A null chip never does, and an empty list means it always does.
    /// </summary>
    public static bool ChipNeedsLabel(Chip _Chip, List<Chip> _Chips)
    {
      if ((UnityEngine.Object) _Chip == (UnityEngine.Object) null)
        return false;
      using (List<Chip>.Enumerator enumerator = _Chips.GetEnumerator())
      {
        while (enumerator.MoveNext())
        {
          Chip current = enumerator.Current;
          if (!((UnityEngine.Object) current == (UnityEngine.Object) null || (UnityEngine.Object) current == (UnityEngine.Object) _Chip) && (ChipAnimator.ChipsInOneStack(_Chip.transform.position, current.transform.position) && ChipAnimator.Chip1IsTopOfChip2(current.transform, _Chip.transform)))
            return false;
        }
      }
      return true;
    }

    /// <summary>
    /// Strict comparison, so two chips at the same height are not above each other.
    /// </summary>
    public static bool Chip1IsTopOfChip2(Transform _Chip1, Transform _Chip2)
    {
      return (double) _Chip1.position.y > (double) _Chip2.position.y;
    }

    /// <summary>
    /// Only x and z are compared; chips closer than 0.05 on the table plane count as one stack
    /// whatever their heights.
    /// </summary>
    public static bool ChipsInOneStack(Vector3 _Chip1, Vector3 _Chip2)
    {
      Vector2 pos1 = new Vector2(_Chip1.x, _Chip1.z);
      Vector2 pos2 = new Vector2(_Chip2.x, _Chip2.z);
      return (pos1 - pos2).magnitude < 0.05f;
    }

    /// <summary>
    /// Splits a run of types into stacks, closing a stack at every 20th chip and at every change of
    /// type. For example, [R, R, G] becomes [[R, R], [G]]. Twenty reds make one stack of 20; the
    /// empty list left after the split is not added.
    /// </summary>
    public List<List<ChipType>> SeparateByStacks(List<ChipType> _Chips)
    {
      List<List<ChipType>> stacks = new List<List<ChipType>>();
      List<ChipType> stack = new List<ChipType>();
      ChipType prevType = ChipType.Unknown;
      int counter = 0;
      foreach (ChipType chipType in _Chips)
      {
        ++counter;
        // The first chip sees prevType Unknown and never counts as a type change.
        bool typeChanged = chipType != prevType && prevType != ChipType.Unknown;
        bool newStack = counter % 20 == 0 || typeChanged;
        prevType = chipType;
        // On a type change the chip is kept out of the closing stack and starts the next one
        // instead.
        if (!typeChanged)
          stack.Add(chipType);
        if (newStack)
        {
          counter = 0;
          stacks.Add(stack);
          stack = new List<ChipType>();
          if (typeChanged)
            stack.Add(chipType);
        }
      }
      if (stack.Count > 0)
        stacks.Add(stack);
      stacks.RemoveAll((Predicate<List<ChipType>>) (_Stack => _Stack.Count == 0));
      return stacks;
    }

    /// <summary>
    /// Same splitting as the ChipType overload, applied to chip objects; destroyed chips are
    /// skipped and neither advance the counter nor change the previous type.
    /// </summary>
    public List<List<Chip>> SeparateByStacks(List<Chip> _Chips)
    {
      List<List<Chip>> stacks = new List<List<Chip>>();
      List<Chip> stack = new List<Chip>();
      ChipType prevType = ChipType.Unknown;
      int counter = 0;
      foreach (Chip chip in _Chips)
      {
        if (!((UnityEngine.Object) chip == (UnityEngine.Object) null))
        {
          ++counter;
          bool typeChanged = chip.Type != prevType && prevType != ChipType.Unknown;
          bool newStack = counter % 20 == 0 || typeChanged;
          prevType = chip.Type;
          if (!typeChanged)
            stack.Add(chip);
          if (newStack)
          {
            counter = 0;
            stacks.Add(stack);
            stack = new List<Chip>();
            if (typeChanged)
              stack.Add(chip);
          }
        }
      }
      if (stack.Count > 0)
        stacks.Add(stack);
      stacks.RemoveAll((Predicate<List<Chip>>) (_Stack => _Stack.Count == 0));
      return stacks;
    }

    /// <summary>
    /// Breaks expensive chips into cheaper ones until the list holds at least _MaxStackNum * 20
    /// chips or nothing can be broken. A list already over the limit comes back as the same
    /// instance; otherwise a copy is returned.
    /// </summary>
    public List<ChipType> ChangeUpChips(List<ChipType> _Chips, int _MaxStackNum)
    {
      if (_Chips.Count > _MaxStackNum * 20)
        return _Chips;
      List<ChipType> chips = new List<ChipType>(_Chips);
      RouletteCategory category = (this.m_Roulette.Session.Table as RouletteTableInfo).Category;
      // The count can overshoot the limit, because one broken chip can add several change chips.
      while (chips.Count < _MaxStackNum * 20)
      {
        ChipType bigType = ChipType.Unknown;
        ChipType smallType = ChipType.Unknown;
        int bigIndex = -1;
        // Walks the table's chip costs from the last entry down and stops at index 1, so the entry
        // at index 0 is never broken. The chip one entry lower is used as the smaller type.
        for (int index = category.Chips.Length - 1; index > 0; --index)
        {
          if ((bigIndex = chips.IndexOf(this.m_Roulette.GetChipTypeByCost(category.Chips[index]))) >= 0)
          {
            bigType = this.m_Roulette.GetChipTypeByCost(category.Chips[index]);
            smallType = this.m_Roulette.GetChipTypeByCost(category.Chips[index - 1]);
            break;
          }
        }
        if (bigType == ChipType.Unknown)
          break;
        // One big chip is replaced by one smaller chip plus change for the difference. With costs
        // 5 and 25, a 25 becomes a 5 plus ChipMath.ChangeChips of 20.
        chips.RemoveAt(bigIndex);
        chips.Add(smallType);
        List<ChipType> change = ChipMath.ChangeChips(this.m_Roulette, this.m_Roulette.GetChipCostByType(bigType) - this.m_Roulette.GetChipCostByType(smallType), true, 64);
        chips.AddRange(change);
      }
      return chips;
    }

    /// <summary>
    /// Sums nominal[i] * values[i] for every index and compares it with the amount by exact double
    /// equality. _Values must hold keys 0 through Count - 1.
    /// </summary>
    private bool CheckResult(double _Amount, List<int> _NominalList, Dictionary<int, int> _Values)
    {
      double sum = 0.0;
      for (int index = 0; index < _NominalList.Count; ++index)
        sum += (double) _NominalList[index] * (double) _Values[index];
      return _Amount == sum;
    }

    /// <summary>
    /// Builds, for each nominal index, the list of counts that fit into the amount. When
    /// _FromHightToSmall is set the list runs from the largest count down.
    /// </summary>
    private Dictionary<int, List<int>> GetAvaibleValuesForMap(double _Amount, List<long> _NominalList, bool _FromHightToSmall, int _MaxChipsNum = -1)
    {
      Dictionary<int, List<int>> map = new Dictionary<int, List<int>>();
      for (int index = 0; index < _NominalList.Count; ++index)
      {
        map[index] = this.GetAvaibleValuesForTheVar(_Amount, index, _NominalList, _MaxChipsNum);
        if (_FromHightToSmall)
          map[index].Reverse();
      }
      return map;
    }

    /// <summary>
    /// Lists every count from 0 to floor(amount / nominal), capped by _MaxChipsNum when it is
    /// positive. Amount 100 with nominal 25 gives 0 to 4; with a cap of 3 it gives 0 to 3.
    /// </summary>
    private List<int> GetAvaibleValuesForTheVar(double _Amount, int _VarIndex, List<long> _Vars, int _MaxChipsNum = -1)
    {
      List<int> values = new List<int>();
      int maxValue = Mathf.FloorToInt((float) (_Amount / (double) _Vars[_VarIndex]));
      if (_MaxChipsNum > 0)
        maxValue = Mathf.Min(maxValue, _MaxChipsNum);
      for (int value = 0; value <= maxValue; ++value)
        values.Add(value);
      return values;
    }

    /// <summary>
    /// Starts every nominal index at a count of zero.
    /// </summary>
    private Dictionary<int, int> InitMap(List<long> _NominalList)
    {
      Dictionary<int, int> map = new Dictionary<int, int>();
      for (int index = 0; index < _NominalList.Count; ++index)
        map[index] = 0;
      return map;
    }

    /// <summary>
    /// Copies an index-keyed map into a list by key, so keys must be exactly 0 through Count - 1.
    /// </summary>
    private List<int> InitNominalList(Dictionary<int, int> _Map)
    {
      List<int> list = new List<int>(new int[_Map.Count]);
      using (Dictionary<int, int>.Enumerator enumerator = _Map.GetEnumerator())
      {
        while (enumerator.MoveNext())
        {
          KeyValuePair<int, int> current = enumerator.Current;
          list[current.Key] = current.Value;
        }
      }
      return list;
    }

    /// <summary>
    /// Fixed cheapest-to-dearest order that the change helpers below rely on; only these five types
    /// take part.
    /// </summary>
    private List<ChipType> GetChipTypesFromLow()
    {
      return new List<ChipType>(new ChipType[5]
      {
        ChipType.Red,
        ChipType.Green,
        ChipType.Blue,
        ChipType.Yellow,
        ChipType.Purple
      });
    }

    /// <summary>
    /// Same five types, dearest first.
    /// </summary>
    private List<ChipType> GetChipTypesFromHigh()
    {
      List<ChipType> types = this.GetChipTypesFromLow();
      types.Reverse();
      return types;
    }

    /// <summary>
    /// For every ordered pair of types, holds how many 'from' chips one 'to' chip is worth, signed
    /// negative when 'to' is cheaper. Worked values: costs 5 to 25 give 5, 25 to 5 give -5, 10 to
    /// 25 give 2.5, and a type to itself gives 1.
    /// </summary>
    private Dictionary<ChipType, Dictionary<ChipType, float>> GetActualChangeMap()
    {
      Dictionary<ChipType, Dictionary<ChipType, float>> changeMap = new Dictionary<ChipType, Dictionary<ChipType, float>>();
      List<long> costs = new List<long>();
      long[] categoryChips = (this.m_Roulette.Session.Table as RouletteTableInfo).Category.Chips;
      foreach (long cost in categoryChips)
        costs.Add(cost);
      costs.Reverse();
      List<ChipType> types = this.GetChipTypesFromLow();
      foreach (ChipType fromType in types)
      {
        changeMap[fromType] = new Dictionary<ChipType, float>();
        foreach (ChipType toType in types)
        {
          long fromCost = this.m_Roulette.GetChipCostByType(fromType);
          long toCost = this.m_Roulette.GetChipCostByType(toType);
          long minCost = toCost < fromCost ? toCost : fromCost;
          long maxCost = toCost > fromCost ? toCost : fromCost;
          // maxCost / minCost is integer division here, so this tests whether the true quotient
          // has no fractional part.
          bool isWhole = Mathf.Approximately(0.0f, (float) ((double) maxCost / (double) minCost - (double) Mathf.FloorToInt((float) (maxCost / minCost))));
          float ratio = (float) Mathf.FloorToInt((float) (maxCost / minCost));
          if (!isWhole)
          {
            // A non-whole ratio survives only when its fractional part divides 1 evenly. For
            // example, 2.5 has fraction 0.5 and inverse 2, so it is kept; otherwise the pair gets
            // 0, which ChangeDownChipsFast skips.
            ratio = (float) ((double) maxCost / (double) minCost);
            float fraction = (float) ((double) maxCost / (double) minCost - (double) Mathf.FloorToInt((float) (maxCost / minCost)));
            float inverse = 1f / fraction;
            bool inverseIsWhole = Mathf.Approximately(0.0f, inverse - (float) Mathf.FloorToInt(inverse));
            if (!inverseIsWhole)
              ratio = 0.0f;
          }
          if (toCost < fromCost)
            ratio *= -1f;
          changeMap[fromType][toType] = ratio;
        }
      }
      return changeMap;
    }

    /// <summary>
    /// Counts chips per type; types not present get no key.
    /// </summary>
    private Dictionary<ChipType, int> GetChipMap(List<ChipType> _Chips)
    {
      Dictionary<ChipType, int> map = new Dictionary<ChipType, int>();
      foreach (ChipType chipType in _Chips)
      {
        if (!map.ContainsKey(chipType))
          map[chipType] = 0;
        ++map[chipType];
      }
      return map;
    }

    /// <summary>
    /// Expands a count map back into a flat list. Types come out in the dictionary's enumeration
    /// order, not by cost, and zero or negative counts add nothing.
    /// </summary>
    private List<ChipType> GetChipList(Dictionary<ChipType, int> _Map)
    {
      List<ChipType> chips = new List<ChipType>();
      foreach (KeyValuePair<ChipType, int> pair in _Map)
      {
        for (int index = 0; index < pair.Value; ++index)
          chips.Add(pair.Key);
      }
      return chips;
    }

    /// <summary>
    /// Adds a signed amount, creating the key at zero first; counts may temporarily go negative
    /// while callers shuffle chips.
    /// </summary>
    private void AddChipsInMap(Dictionary<ChipType, int> _Map, ChipType _Type, int _Num)
    {
      if (!_Map.ContainsKey(_Type))
        _Map[_Type] = 0;
      _Map[_Type] += _Num;
    }

    /// <summary>
    /// Works on a copy of the map and merges cheaper chips into dearer ones. Sources go cheapest
    /// first and targets dearest first, so value moves to the largest denomination available. Chips
    /// produced for a dearer type are merged again when that type's turn comes, which lets the
    /// conversion cascade.
    /// </summary>
    private Dictionary<ChipType, int> ChangeDownChipsFast(Dictionary<ChipType, int> _Chips, Dictionary<ChipType, Dictionary<ChipType, float>> _ChangeMap)
    {
      Dictionary<ChipType, int> result = new Dictionary<ChipType, int>((IDictionary<ChipType, int>) _Chips);
      List<ChipType> typesFromHigh = this.GetChipTypesFromHigh();
      List<ChipType> typesFromLow = this.GetChipTypesFromLow();
      foreach (ChipType fromType in typesFromLow)
      {
        if (result.ContainsKey(fromType))
        {
          int count = result[fromType];
          using (List<ChipType>.Enumerator enumerator = typesFromHigh.GetEnumerator())
          {
            while (enumerator.MoveNext())
            {
              ChipType toType = enumerator.Current;
              float ratio = _ChangeMap[fromType][toType];
              // Skips pairs that are not convertible (0), same value (1) or downward (negative),
              // and pairs where there are fewer chips than one target chip is worth.
              if (!Mathf.Approximately(ratio, 0.0f) && !Mathf.Approximately(ratio, 1f) && ((double) ratio >= 0.0 && (double) count >= (double) ratio))
              {
                float fraction = ratio - Mathf.Floor(ratio);
                bool isWhole = Mathf.Approximately(0.0f, fraction);
                // For whole ratios one group becomes one chip. For a ratio like 2.5 the multiplier
                // is 2 and the group size 5, because 5 cheap chips make exactly 2 dear ones.
                int changeMultiplier = (double) fraction == 0.0 || Mathf.Approximately(fraction, 0.0f) ? 1 : Mathf.RoundToInt(1f / fraction);
                int groupSize = isWhole || (double) fraction == 0.0 ? Mathf.RoundToInt(ratio) : Mathf.RoundToInt(1f / fraction * (float) this.m_Roulette.GetChipCostByType(toType) / (float) this.m_Roulette.GetChipCostByType(fromType));
                this.AddChipsInMap(result, fromType, -count);
                // Worked case with ratio 5 and 12 chips: 2 chips are made and 12 - 10 = 2 remain.
                // With ratio 2.5 and 7 chips: 2 chips are made and 7 - 5 = 2 remain.
                int changedNum = changeMultiplier * Mathf.FloorToInt((float) (count / groupSize));
                int rest = count - Mathf.RoundToInt((float) changedNum * ratio);
                this.AddChipsInMap(result, fromType, rest);
                this.AddChipsInMap(result, toType, changedNum);
                // Later, cheaper targets only see the leftover chips.
                count = rest;
              }
            }
          }
        }
      }
      return result;
    }

    /// <summary>
    /// Reduces the number of stacks by merging low chips into high ones. Stacks are counted in
    /// blocks of 20, or per type when _TypedStacks is set. Input already within the limit, or a
    /// limit below 1, is returned unchanged.
    /// </summary>
    public List<ChipType> ClampChipsStackFast(List<ChipType> _Chips, int _MaxStackNum, bool _TypedStacks)
    {
      int stackNum = !_TypedStacks ? this.GetStackNum(_Chips, -1) : this.GetStackNumByTypes(_Chips);
      if (stackNum <= _MaxStackNum || _MaxStackNum < 1)
        return _Chips;
      Dictionary<ChipType, Dictionary<ChipType, float>> changeMap = this.GetActualChangeMap();
      Dictionary<ChipType, int> chipMap = this.GetChipMap(_Chips);
      // Sets the starting conversion budget. For 100 chips and a limit of 3 stacks it is 100 - 60
      // + 20 = 60 chips, capped by the chip count.
      int toChange = Mathf.Min(_Chips.Count, _Chips.Count - _MaxStackNum * 20 + 20);
      foreach (ChipType chipType in this.GetChipTypesFromLow())
      {
        if (chipMap.ContainsKey(chipType))
        {
          int count = chipMap[chipType];
          // Takes up to the remaining budget from this type, cheapest type first.
          int changeNum = Mathf.Min(count, toChange);
          chipMap[chipType] -= changeNum;
          toChange -= changeNum;
          Dictionary<ChipType, int> changeChips = new Dictionary<ChipType, int>();
          changeChips[chipType] = changeNum;
          Dictionary<ChipType, int> changed = this.ChangeDownChipsFast(changeChips, changeMap);
          using (List<ChipType>.Enumerator enumerator = this.GetChipTypesFromLow().GetEnumerator())
          {
            while (enumerator.MoveNext())
            {
              ChipType changedType = enumerator.Current;
              if (changed.ContainsKey(changedType))
              {
                this.AddChipsInMap(chipMap, changedType, changed[changedType]);
                // Everything that comes back, including unmerged leftovers, is added back to the
                // budget. Chips produced for a dearer type can then be merged again when that
                // type's turn comes.
                toChange += changed[changedType];
              }
            }
          }
        }
      }
      return this.GetChipList(chipMap);
    }

    /// <summary>
    /// Recursively trades chips at the end of the list for fewer chips of equal value until the
    /// stack count fits. It mutates the caller's list by removing chips from its end. _ManualLimit
    /// only affects the first check; recursive calls count in stacks of 20.
    /// </summary>
    public List<ChipType> ClampChipsStack(List<ChipType> _Chips, int _MaxStackNum, int _ManualLimit = -1)
    {
      if (this.GetStackNum(_Chips, _ManualLimit) <= _MaxStackNum || _MaxStackNum < 1)
        return _Chips;
      // The tail starts with the last chip and grows backwards one chip at a time until ChipMath
      // finds a smaller set of the same value.
      ChipType lastChip = _Chips[_Chips.Count - 1];
      List<ChipType> tail = new List<ChipType>();
      tail.Add(lastChip);
      _Chips.RemoveAt(_Chips.Count - 1);
      List<ChipType> reversed = new List<ChipType>(_Chips);
      reversed.Reverse();
      using (List<ChipType>.Enumerator enumerator = reversed.GetEnumerator())
      {
        while (enumerator.MoveNext())
        {
          ChipType chipType = enumerator.Current;
          tail.Add(chipType);
          _Chips.RemoveAt(_Chips.Count - 1);
          List<ChipType> changed = ChipMath.ChangeDownChips(this.m_Roulette, tail, true, tail.Count - 1);
          // A change is taken only if the value is preserved and the chip count drops. The
          // remaining head plus the new chips are then checked again.
          if (ChipMath.GetChipsAmount(this.m_Roulette, changed) == ChipMath.GetChipsAmount(this.m_Roulette, tail) && changed.Count < tail.Count)
          {
            List<ChipType> merged = new List<ChipType>(_Chips);
            merged.AddRange(changed);
            return this.ClampChipsStack(merged, _MaxStackNum, -1);
          }
        }
      }
      // If no shrinking tail was found, the input list has been emptied and the tail holds every
      // chip: last chip first, then the rest in reverse.
      return tail;
    }

    /// <summary>
    /// Ceiling of count over the per-stack limit, 20 by default. For example, 45 chips make 3
    /// stacks and an empty list makes 0.
    /// </summary>
    public int GetStackNum(List<ChipType> _Chips, int _ManualLimit = -1)
    {
      return Mathf.CeilToInt((float) _Chips.Count / (float) (_ManualLimit == -1 ? 20 : _ManualLimit));
    }

    /// <summary>
    /// Counts stacks per type, as typed layouts never mix types. For example, 21 red and 3 green
    /// make 2 + 1 = 3 stacks.
    /// </summary>
    public int GetStackNumByTypes(List<ChipType> _Chips)
    {
      Dictionary<ChipType, int> map = this.GetChipMap(_Chips);
      int stackNum = 0;
      foreach (int count in map.Values)
        stackNum += Mathf.CeilToInt((float) count / 20f);
      return stackNum;
    }

    /// <summary>
    /// An OpponentsColor of 5 selects the own bank place matching the chip's type; values 0 to 4
    /// index the opponent places. Any other value, a type without a place, or a null chip gives
    /// Vector3.zero. The height is always reset to the table base.
    /// </summary>
    public Vector3 GetChipPosInLoseBank(Chip _Chip)
    {
      if ((UnityEngine.Object) _Chip == (UnityEngine.Object) null)
        return Vector3.zero;
      if (_Chip.OpponentsColor == 5)
      {
        foreach (ChipAnimator.BankPlaceDesc place in this.m_BankPayoutPlacesOwn)
        {
          if (place.Type == _Chip.Type)
            return new Vector3(place.Place.position.x, ChipAnimatorBase.GetBaseY(), place.Place.position.z);
        }
      }
      else if (_Chip.OpponentsColor >= 0 && _Chip.OpponentsColor < this.m_BankPayoutPlacesOpps.Length)
      {
        ChipAnimator.BankPlaceDesc place = this.m_BankPayoutPlacesOpps[_Chip.OpponentsColor];
        return new Vector3(place.Place.position.x, ChipAnimatorBase.GetBaseY(), place.Place.position.z);
      }
      return Vector3.zero;
    }

    /// <summary>
    /// Enables or disables each cell's chips for the visible place and toggles the fade views.
    /// Then, in every cell holding others' chips, it repositions the active chips so the local
    /// player's chips sit on top of the pile.
    /// </summary>
    private void ReorderActiveCellChipsByOwnerInner(int _VisiblePlace)
    {
      bool needToFade = this.NeedToFadeChips();
      foreach (Cell cell in this.m_Roulette.CellObjectsList)
      {
        foreach (Chip chip in cell.Chips.GetGeneralList())
        {
          // Chips that are destroyed, ownerless, or whose owner is leaving keep their current
          // enabled state.
          if (!((UnityEngine.Object) chip == (UnityEngine.Object) null) && !((UnityEngine.Object) chip.Owner == (UnityEngine.Object) null) && !chip.Owner.Leave)
          {
            // A chip stays visible when all places are shown, when it belongs to the chosen place,
            // or when it is the local player's own.
            bool state = _VisiblePlace < 0 || _VisiblePlace == chip.Owner.PlaceIndex || chip.Owner.Info.ID == Account.instance.ID;
            chip.Enable(state);
          }
        }
        if (needToFade)
        {
          if (_VisiblePlace < 0)
          {
            cell.ShowGeneralChips();
            cell.HidePlayersChips();
          }
          else
          {
            cell.ShowPlayersChips(_VisiblePlace);
            cell.HideGeneralChips();
          }
        }
      }
      foreach (Cell cell in this.m_Roulette.CellObjectsList)
      {
        List<Chip> chipsByOwner = cell.GetChipsByOwner(Account.instance.ID);
        // Cells holding only local chips, including empty cells, keep their layout.
        if (chipsByOwner.Count != cell.Chips.Count)
        {
          List<Chip> activeChips = cell.GetActiveChips();
          // With 5 active chips of which 2 are local, others take slots 0 to 2 and local chips
          // take slots 3 and 4, each group keeping its list order.
          int ownStart = activeChips.Count - chipsByOwner.Count;
          int otherIndex = 0;
          int ownIndex = ownStart;
          foreach (Chip chip in activeChips)
          {
            if (!((UnityEngine.Object) chip == (UnityEngine.Object) null))
            {
              int position;
              if (chipsByOwner.Contains(chip))
              {
                position = ownIndex;
                ownIndex = position + 1;
              }
              else
              {
                position = otherIndex;
                otherIndex = position + 1;
              }
              chip.SetPos(cell.GetChipPosition(position));
            }
          }
        }
      }
    }

    /// <summary>
    /// Opponent chips go to the first lose stack with Unknown type. Own chips go to the first lose
    /// stack matching their type. With no match the first entry is used, so LoseStacks must not be
    /// empty.
    /// </summary>
    private Vector3 GetLoseChipPlace(ChipType _Type, bool _OpponentChip)
    {
      using (IEnumerator<ChipAnimator.BankPlaceDesc> enumerator = ((IEnumerable<ChipAnimator.BankPlaceDesc>)this.m_Roulette.TableConfig.ActiveConfig.LoseStacks).GetEnumerator())
      {
        while (enumerator.MoveNext())
        {
          ChipAnimator.BankPlaceDesc current = enumerator.Current;
          if (_OpponentChip && current.Type == ChipType.Unknown)
            return current.Place.position;
          if (_Type == current.Type && !_OpponentChip)
            return current.Place.position;
        }
      }
      return this.m_Roulette.TableConfig.ActiveConfig.LoseStacks[0].Place.position;
    }

    private Vector3 GetChipPosInPayoutBank(ChipType _Type)
    {
      foreach (ChipAnimator.BankPlaceDesc place in this.m_BankPayoutPlacesOwn)
      {
        if (place.Type == _Type)
          return place.Place.position;
      }
      return Vector3.zero;
    }

    /// <summary>
    /// The chip type does not affect the result: every winner chip collects at one configured
    /// place.
    /// </summary>
    private Vector3 GetChipPosInPlayerPayoutPlaces(ChipType _Type)
    {
      return this.m_Roulette.TableConfig.ActiveConfig.PlayerWinChipsCollectPlace.position;
    }

    /// <summary>
    /// Decides where a chip of this owner should stack. With no owner the opponent flag below is
    /// always false, so the chip goes to the lose place for its type. The local player uses
    /// OwnWinPlace, and opponents use their payout place by GUI index.
    /// </summary>
    private Vector3 GetPlaceForChip(PlayerRoulette _Player, ChipType _Type)
    {
      if ((UnityEngine.Object) _Player == (UnityEngine.Object) null)
        return this.GetLoseChipPlace(_Type, (UnityEngine.Object) _Player != (UnityEngine.Object) null && !(_Player.Info.ID == Account.instance.ID));
      int sameTypeIndex = 0;
      using (List<PlayerRoulette>.Enumerator enumerator = this.m_Roulette.Players.GetEnumerator())
      {
        while (enumerator.MoveNext())
        {
          PlayerRoulette current = enumerator.Current;
          if ((UnityEngine.Object) current == (UnityEngine.Object) _Player)
            break;
          if (current.Type == _Player.Type)
            ++sameTypeIndex;
        }
      }
      if (_Player.Info.ID == Account.instance.ID)
        return this.m_Roulette.TableConfig.ActiveConfig.OwnWinPlace.transform.position;
      return this.GetOpponentsPayoutPlace(this.m_Roulette.GUIPlayersAnim.GetPlayerIndex(_Player));
    }

    /// <summary>
    /// Counts the opponents listed before the player and returns true for the slot at count 3, or
    /// count 4 when spectating. A player not in the list gets the count of all opponents.
    /// </summary>
    public bool NeedInversePlayerWinStack(PlayerInfo _Player)
    {
      int inverseIndex = this.m_Roulette.Session.Spectate ? 4 : 3;
      int opponentIndex = 0;
      using (List<PlayerRoulette>.Enumerator enumerator = this.m_Roulette.Players.GetEnumerator())
      {
        while (enumerator.MoveNext())
        {
          PlayerRoulette current = enumerator.Current;
          if (current.Info.ID == _Player.ID)
            break;
          if (current.Info.ID != Account.instance.ID)
            ++opponentIndex;
        }
      }
      return opponentIndex == inverseIndex;
    }

    /// <summary>
    /// Comparison for Sort: the local player's group always sorts after the other group, and
    /// owner-less groups before owned ones. Otherwise higher Wins come first and equal Wins compare
    /// as equal.
    /// </summary>
    private int CompareGroupsByWins(ChipAnimator.Group _group1, ChipAnimator.Group _group2)
    {
      if ((UnityEngine.Object) _group1.Owner != (UnityEngine.Object) null && _group1.Owner.Info.ID == Account.instance.ID)
        return 1;
      if ((UnityEngine.Object) _group2.Owner != (UnityEngine.Object) null && _group2.Owner.Info.ID == Account.instance.ID)
        return -1;
      if ((UnityEngine.Object) _group1.Owner == (UnityEngine.Object) null)
        return (UnityEngine.Object) _group2.Owner == (UnityEngine.Object) null ? 0 : -1;
      if ((UnityEngine.Object) _group2.Owner == (UnityEngine.Object) null)
        return 1;
      if (_group2.Wins == _group1.Wins)
        return 0;
      return _group1.Wins > _group2.Wins ? -1 : 1;
    }

    /// <summary>
    /// Waits one frame at a time until the session exists, since label text needs chip costs. Slots
    /// 0 to 4 and 10 to 14 then show the cost of their own chip type in the own colour.
    /// </summary>
    private IEnumerator InitStaticChipsLabels()
    {
      while (this.m_Roulette.Session == null)
        yield return null;
      for (int index = 0; index < 5; ++index)
      {
        ChipAnimator.StaticChipsLabelDesc labelDesc = this.m_StaticChipsLabels[index];
        TextMesh textMesh = labelDesc.Label.GetComponent<TextMesh>();
        textMesh.text = string.Format("<color={0}>{1}</color>", OWN_CHIPS_LABEL_COLOR, Utility.CashToCompactString((double) this.m_Roulette.GetChipCostByType(labelDesc.ChipType)));
        // The render queue is set on the shared material, so it applies to every renderer using
        // that material.
        textMesh.GetComponent<Renderer>().sharedMaterial.renderQueue = 100;
      }
      for (int index = MAX_CHIPS_IN_STACK_NUM_IN_BANK; index < STACK_ROWS_MAX; ++index)
      {
        ChipAnimator.StaticChipsLabelDesc labelDesc = this.m_StaticChipsLabels[index];
        TextMesh textMesh = labelDesc.Label.GetComponent<TextMesh>();
        textMesh.text = string.Format("<color={0}>{1}</color>", OWN_CHIPS_LABEL_COLOR, Utility.CashToCompactString((double) this.m_Roulette.GetChipCostByType(labelDesc.ChipType)));
        textMesh.GetComponent<Renderer>().sharedMaterial.renderQueue = 100;
      }
      for (int index = 5; index < MAX_CHIPS_IN_STACK_NUM_IN_BANK; ++index)
      {
        ChipAnimator.StaticChipsLabelDesc labelDesc = this.m_StaticChipsLabels[index];
        TextMesh textMesh = labelDesc.Label.GetComponent<TextMesh>();
        // Outside single sessions, slots 5 to 9 all show the Purple chip cost in the opponent
        // colour instead of their own type.
        if (!this.m_Roulette.Session.IsSingle)
          textMesh.text = string.Format("<color={0}>{1}</color>", OPP_CHIPS_LABEL_COLOR, Utility.CashToCompactString((double) this.m_Roulette.GetChipCostByType(ChipType.Purple)));
        else
          textMesh.text = string.Format("<color={0}>{1}</color>", OWN_CHIPS_LABEL_COLOR, Utility.CashToCompactString((double) this.m_Roulette.GetChipCostByType(labelDesc.ChipType)));
        textMesh.GetComponent<Renderer>().sharedMaterial.renderQueue = 100;
      }
    }

    /// <summary>
    /// Chips of one cost inside a group, moved together between Source and Target positions.
    /// </summary>
    public class Stack
    {
      public List<Chip> Chips = new List<Chip>();
      private bool SoundPlayed;
      public Roulette m_Roulette;

      public int Count
      {
        get
        {
          return this.Chips.Count;
        }
      }

      /// <summary>
      /// Only appends; the roulette argument is not used.
      /// </summary>
      public void Add(Roulette _Roulette, Chip _Chip)
      {
        this.Chips.Add(_Chip);
      }

      public void Remove(Chip _Chip)
      {
        this.Chips.Remove(_Chip);
      }

      /// <summary>
      /// Hands every live chip back through Utilize but leaves the list itself filled; Group.Clear
      /// then discards the whole Stack.
      /// </summary>
      public void Clear()
      {
        foreach (Chip chip in this.Chips)
        {
          if (chip != null)
            chip.Utilize();
        }
      }

      /// <summary>
      /// Snaps chips to their targets and plays one stacking sound per Stack lifetime. The sound is
      /// picked from the count: 6 chips play ChipsStacked_7 and more than 10 play ChipsStacked_15.
      /// An empty stack still plays ChipsStacked_1, and m_Roulette must have been set when the
      /// Stack was created.
      /// </summary>
      public void Finish()
      {
        foreach (Chip chip in this.Chips)
        {
          if (chip != null)
            chip.transform.position = chip.Target;
        }
        if (this.SoundPlayed)
          return;
        string soundName = string.Empty;
        int count = this.Chips.Count;
        if (count <= 1)
          soundName = "ChipsStacked_1";
        else if (count <= 3)
          soundName = "ChipsStacked_3";
        else if (count <= 5)
          soundName = "ChipsStacked_5";
        else if (count <= 7)
          soundName = "ChipsStacked_7";
        else if (count <= 10)
          soundName = "ChipsStacked_10";
        else
          soundName = "ChipsStacked_15";
        this.m_Roulette.SoundStore.PlaySfx2D(soundName, -1f, false);
        this.SoundPlayed = true;
      }

      /// <summary>
      /// Destroyed chips are dropped first so the lerp never touches them; phase 0 puts chips at
      /// Source and 1 at Target.
      /// </summary>
      public void Update(float _Phase)
      {
        this.Chips.RemoveAll((Predicate<Chip>) (_Chip => (UnityEngine.Object) _Chip == (UnityEngine.Object) null));
        foreach (Chip chip in this.Chips)
        {
          if (chip != null)
            chip.transform.position = Vector3.Lerp(chip.Source, chip.Target, _Phase);
        }
      }
    }

    /// <summary>
    /// One owner's chips plus the pooled stack objects that stand in for them during animation.
    /// Chips are linked first, then a move method assigns Source and Target, then Update and Finish
    /// drive the motion.
    /// </summary>
    public class Group
    {
      /// <summary>
      /// Capacity of each of the first 20 layout stacks; stacks past these hold 20 chips.
      /// </summary>
      private int[] m_StackChipsNumMap = new int[20];
      /// <summary>
      /// Pooled stack objects shown in place of the hidden chips, each with its animation endpoints
      /// and shadow.
      /// </summary>
      private List<ChipAnimator.Group.ChipStackAnimationDesc> ChipStacks = new List<ChipAnimator.Group.ChipStackAnimationDesc>();
      /// <summary>
      /// Stacks per row before the layout wraps to a new row; GetChipsFromBank sets 10 and
      /// PayoutChipsToPlayers restores 15 for owned groups.
      /// </summary>
      public int m_MaxRowCount = 15;
      public PlayerRoulette Owner;
      public bool LoseChips;
      /// <summary>
      /// Keyed by chip cost after Link, but rebuilt with keys 1 to 5 by SortStacksByChipType during
      /// typed layouts.
      /// </summary>
      public Dictionary<long, ChipAnimator.Stack> Stacks;
      /// <summary>
      /// Sum of linked non-win chips' Wins; groups without an owner are pinned to int.MaxValue.
      /// </summary>
      public long Wins;
      public bool Complete;
      public int ChipsQty;
      public Roulette m_Roulette;
      /// <summary>
      /// Set by the chip Link overload; the move methods dereference it, so at least one chip must
      /// be linked before they run.
      /// </summary>
      public ChipAnimator m_ChipAnimator;

      /// <summary>
      /// True when Wins is positive and below int.MaxValue but the owner reference is now null,
      /// which means the owner was destroyed after linking. Otherwise it mirrors the owner's Leave
      /// flag. Owner-less groups, pinned at int.MaxValue, report false.
      /// </summary>
      public bool PlayerLeave
      {
        get
        {
          if (this.Wins <= 0L || this.Wins >= (long) int.MaxValue || !((UnityEngine.Object) this.Owner == (UnityEngine.Object) null))
            return (UnityEngine.Object) this.Owner != (UnityEngine.Object) null && this.Owner.Leave;
          return true;
        }
      }

      public Group()
      {
        this.UpdateChipsNumInStacks(true);
      }

      /// <summary>
      /// A null stack is ignored. Source and destination both start at the stack's offset, so it
      /// stays put until another step changes Dst.
      /// </summary>
      public void Link(ChipCreatorManager.ChipStack _ChipStack)
      {
        if (_ChipStack == null)
          return;
        this.ChipStacks.Add(new ChipAnimator.Group.ChipStackAnimationDesc()
        {
          ChipStack = _ChipStack,
          Src = _ChipStack.PositionOffset,
          Dst = _ChipStack.PositionOffset,
          Owner = this.Owner
        });
      }

      /// <summary>
      /// Creates the cost's Stack on first use and aims the chip at the next slot of that Stack at
      /// the owner's place. The chip is hidden with its label off, because pooled stack objects
      /// show it while it moves.
      /// </summary>
      public void Link(Roulette _Roulette, ChipAnimator _ChipAnimator, long _Cost, Chip _chip, bool _WinChip = false)
      {
        ChipAnimator.Stack stack = null;
        if (!this.Stacks.TryGetValue(_Cost, out stack))
          this.Stacks.Add(_Cost, stack = new ChipAnimator.Stack()
          {
            m_Roulette = this.m_Roulette
          });
        _chip.Source = _chip.transform.position;
        _chip.Target = this.GetStackPos(_chip, _ChipAnimator.GetPlaceForChip(this.Owner, _chip.Type), stack.Count, false, false);
        _chip.Enable(true);
        _chip.Invisible = true;
        _chip.LabelDisabled = true;
        if (!_WinChip)
        {
          // Win chips leave Wins unchanged; chips without an owner mark the group with
          // int.MaxValue instead of a sum.
          if ((UnityEngine.Object) this.Owner != (UnityEngine.Object) null)
            this.Wins += _chip.Wins;
          else
            this.Wins = (long) int.MaxValue;
        }
        stack.Add(_Roulette, _chip);
        ++this.ChipsQty;
        this.m_ChipAnimator = _ChipAnimator;
      }

      /// <summary>
      /// Starts every chip at the own payout bank spot for its type, even for opponent groups.
      /// Targets use rows of 10 stacks: the local player's chips are laid out by type, other
      /// players' chips in one continuous run. Pooled stacks are then rebuilt from the targets.
      /// </summary>
      public void GetChipsFromBank()
      {
        this.Complete = false;
        this.RemoveChipStacks();
        this.m_MaxRowCount = 10;
        foreach (ChipAnimator.Stack stack in this.Stacks.Values)
        {
          int index = 0;
          using (List<Chip>.Enumerator enumerator = stack.Chips.GetEnumerator())
          {
            while (enumerator.MoveNext())
            {
              Chip current = enumerator.Current;
              if (!((UnityEngine.Object) current == (UnityEngine.Object) null))
              {
                current.Source = this.m_ChipAnimator.GetChipPosInPayoutBank(current.Type);
                current.Target = this.GetStackPos(current, this.m_ChipAnimator.GetPlaceForChip(this.Owner, current.Type), index, false, false);
                ++index;
              }
            }
          }
        }
        if ((UnityEngine.Object) this.Owner != (UnityEngine.Object) null && this.Owner.Info.ID == Account.instance.ID)
          this.ReorderTargetByStackTyped(false, false);
        else
          this.ReorderTargetByStack(false, false);
        this.MakeChipStacksFromChipsTarget();
      }

      /// <summary>
      /// Sends chips to the lose places by type. Stack objects are built from current positions and
      /// chips sharing a target are merged, then what remains is capped to 10 chips per visible
      /// stack.
      /// </summary>
      public void MoveLoseChipsOut()
      {
        this.Complete = false;
        this.RemoveChipStacks();
        Hashtable counters = new Hashtable();
        counters[ChipType.Red] = 0;
        counters[ChipType.Green] = 0;
        counters[ChipType.Blue] = 0;
        counters[ChipType.Yellow] = 0;
        counters[ChipType.Purple] = 0;
        counters[ChipType.Unknown] = 0;
        foreach (ChipAnimator.Stack stack in this.Stacks.Values)
        {
          using (List<Chip>.Enumerator enumerator = stack.Chips.GetEnumerator())
          {
            while (enumerator.MoveNext())
            {
              Chip current = enumerator.Current;
              if (!((UnityEngine.Object) current == (UnityEngine.Object) null))
              {
                bool opponentChip = false;
                int count = (int) counters[!opponentChip ? current.Type : ChipType.Unknown];
                current.Source = current.transform.position;
                // Height steps follow the per-type counter up to 10 and drop to 9 beyond it. The
                // 12th chip of a type (count 11) sits 9 * 0.04 = 0.36 above the place.
                current.Target = this.m_ChipAnimator.GetLoseChipPlace(current.Type, opponentChip) + (float) (count > 10 ? 9 : count) * Vector3.up * 0.04f;
                counters[!opponentChip ? current.Type : ChipType.Unknown] = (int) counters[!opponentChip ? current.Type : ChipType.Unknown] + 1;
              }
            }
          }
        }
        this.MakeChipStacksFromChipsSource();
        this.RemoveChipsWithSameTarget();
        // Counted after duplicates are utilised, so it reflects only chips that still exist.
        int chipsLeft = this.GetChipsNum();
        using (List<ChipAnimator.Group.ChipStackAnimationDesc>.Enumerator enumerator = this.ChipStacks.GetEnumerator())
        {
          while (enumerator.MoveNext())
          {
            ChipAnimator.Group.ChipStackAnimationDesc current = enumerator.Current;
            // Only the first 10 colours of a taller stack are kept.
            if (current.ChipStack.Height > 10)
              current.ChipStack.SetHeight(10, new List<int>(current.ChipStack.Colors).GetRange(0, 10).ToArray());
            // Stacks zeroed as duplicates of an earlier destination are skipped. The rest receive
            // 10 each until chips run out; for example, 25 chips over three stacks give 10, 10 and
            // 5. Stacks after the break keep their built height.
            if (current.FinalHeight != 0)
            {
              int height = 10;
              chipsLeft -= height;
              if (chipsLeft < 0)
                height += chipsLeft;
              current.FinalHeight = height;
              if (chipsLeft <= 0)
                break;
            }
          }
        }
      }

      /// <summary>
      /// Repeatedly finds the first chip whose Target has other chips within 0.01, keeps it and
      /// pulls the others out, then rescans until no overlaps remain. The pulled chips are removed
      /// from every Stack and utilised.
      /// </summary>
      private void RemoveChipsWithSameTarget()
      {
        List<Chip> chips = this.GetAllChips();
        List<Chip> duplicates = new List<Chip>();
        chips.RemoveAll((Predicate<Chip>) (_Chip => (UnityEngine.Object) _Chip == (UnityEngine.Object) null));
        bool done = false;
        while (!done)
        {
          List<Chip> snapshot = new List<Chip>(chips);
          bool found = false;
          using (List<Chip>.Enumerator enumerator = snapshot.GetEnumerator())
          {
            while (enumerator.MoveNext())
            {
              Chip chip = enumerator.Current;
              List<Chip> sameTarget = snapshot.FindAll((Predicate<Chip>) (_Chip => (UnityEngine.Object) _Chip != (UnityEngine.Object) chip && (double) (chip.Target - _Chip.Target).magnitude < 0.0099999997764825821));
              if (sameTarget.Count != 0)
              {
                found = true;
                using (List<Chip>.Enumerator sameEnumerator = sameTarget.GetEnumerator())
                {
                  while (sameEnumerator.MoveNext())
                  {
                    Chip duplicate = sameEnumerator.Current;
                    chips.Remove(duplicate);
                    duplicates.Add(duplicate);
                  }
                  break;
                }
              }
            }
          }
          done = !found;
        }
        foreach (Chip chip in duplicates)
        {
          using (Dictionary<long, ChipAnimator.Stack>.ValueCollection.Enumerator enumerator = this.Stacks.Values.GetEnumerator())
          {
            while (enumerator.MoveNext())
              enumerator.Current.Remove(chip);
          }
          chip.Utilize();
        }
      }

      /// <summary>
      /// Like MoveLoseChipsOut, but targets come from GetChipPosInLoseBank using each chip's
      /// OpponentsColor. Stacks are built from the targets and no overlapping chips are merged
      /// before the 10-chip cap.
      /// </summary>
      public void MoveLoseChipsInBank()
      {
        this.Complete = false;
        this.RemoveChipStacks();
        Hashtable counters = new Hashtable();
        counters[ChipType.Red] = 0;
        counters[ChipType.Green] = 0;
        counters[ChipType.Blue] = 0;
        counters[ChipType.Yellow] = 0;
        counters[ChipType.Purple] = 0;
        counters[ChipType.Unknown] = 0;
        foreach (ChipAnimator.Stack stack in this.Stacks.Values)
        {
          using (List<Chip>.Enumerator enumerator = stack.Chips.GetEnumerator())
          {
            while (enumerator.MoveNext())
            {
              Chip current = enumerator.Current;
              if (!((UnityEngine.Object) current == (UnityEngine.Object) null))
              {
                // Counters exist only for the five colours and Unknown; a chip of another type
                // would find no counter here.
                int count = (int) counters[current.Type];
                current.Source = current.transform.position;
                current.Target = this.m_ChipAnimator.GetChipPosInLoseBank(current) + (float) (count > 10 ? 9 : count) * Vector3.up * 0.04f;
                counters[current.Type] = (int) counters[current.Type] + 1;
              }
            }
          }
        }
        this.MakeChipStacksFromChipsTarget();
        int chipsLeft = this.GetChipsNum();
        using (List<ChipAnimator.Group.ChipStackAnimationDesc>.Enumerator enumerator = this.ChipStacks.GetEnumerator())
        {
          while (enumerator.MoveNext())
          {
            ChipAnimator.Group.ChipStackAnimationDesc current = enumerator.Current;
            if (current.ChipStack.Height > 10)
              current.ChipStack.SetHeight(10, new List<int>(current.ChipStack.Colors).GetRange(0, 10).ToArray());
            if (current.FinalHeight != 0)
            {
              int height = 10;
              chipsLeft -= height;
              if (chipsLeft < 0)
                height += chipsLeft;
              current.FinalHeight = height;
              if (chipsLeft <= 0)
                break;
            }
          }
        }
      }

      /// <summary>
      /// Sends chips from where they are now to the owner's win place. The local player and
      /// owner-less groups use typed stacks; other players use one continuous run, mirrored for the
      /// slot chosen by NeedInversePlayerWinStack. _RowUp makes rows grow toward negative z.
      /// </summary>
      public void PayoutChipsToPlayers(bool _RowUp)
      {
        // Owner-less groups keep whatever row count they already had.
        if ((UnityEngine.Object) this.Owner != (UnityEngine.Object) null)
          this.m_MaxRowCount = 15;
        foreach (ChipAnimator.Stack stack in this.Stacks.Values)
        {
          int index = 0;
          using (List<Chip>.Enumerator enumerator = stack.Chips.GetEnumerator())
          {
            while (enumerator.MoveNext())
            {
              Chip current = enumerator.Current;
              if (!((UnityEngine.Object) current == (UnityEngine.Object) null))
              {
                current.Source = current.transform.position;
                current.Target = this.GetStackPos(current, this.m_ChipAnimator.GetPlaceForChip(this.Owner, current.Type), index, false, false);
                ++index;
              }
            }
          }
        }
        if ((UnityEngine.Object) this.Owner != (UnityEngine.Object) null && this.Owner.Info.ID == Account.instance.ID)
          this.ReorderTargetByStackTyped(false, _RowUp);
        else if ((UnityEngine.Object) this.Owner == (UnityEngine.Object) null)
          this.ReorderTargetByStackTyped(false, _RowUp);
        else
          this.ReorderTargetByStack(this.m_Roulette.ChipAnimator.NeedInversePlayerWinStack(this.Owner.Info), _RowUp);
        this.MakeChipStacksFromChipsTarget();
      }

      /// <summary>
      /// Takes one chip off the first pooled stack. It then discards every leading stack that is
      /// now empty, utilising it and destroying its label and shadow, so repeated calls drain
      /// stacks front to back.
      /// </summary>
      public void RemoveChipFromActiveChipStacks()
      {
        if (this.ChipStacks.Count > 0)
        {
          this.ChipStacks[0].FinalHeight--;
          this.ChipStacks[0].ChipStack.RemoveChips(1);
        }
        while (this.ChipStacks.Count > 0 && this.ChipStacks[0].ChipStack.Height == 0)
        {
          this.ChipStacks[0].ChipStack.Utilize();
          if ((UnityEngine.Object) this.ChipStacks[0].ChipStack.Label != (UnityEngine.Object) null)
            UnityEngine.Object.DestroyImmediate((UnityEngine.Object) this.ChipStacks[0].ChipStack.Label);
          if ((UnityEngine.Object) this.ChipStacks[0].Shadow != (UnityEngine.Object) null)
            UnityEngine.Object.DestroyImmediate((UnityEngine.Object) this.ChipStacks[0].Shadow);
          this.ChipStacks.Remove(this.ChipStacks[0]);
        }
      }

      /// <summary>
      /// Makes the group's chips visible again and sends them back to the local player's tray input
      /// or to an opponent's spawn point. Groups without a live owner are skipped; if the local
      /// tray cannot be found, Target keeps its old value.
      /// </summary>
      public void PayChange()
      {
        if ((UnityEngine.Object) this.Owner == (UnityEngine.Object) null || this.Owner.Leave)
          return;
        using (Dictionary<long, ChipAnimator.Stack>.ValueCollection.Enumerator enumerator = this.Stacks.Values.GetEnumerator())
        {
          while (enumerator.MoveNext())
          {
            using (List<Chip>.Enumerator chipEnumerator = enumerator.Current.Chips.GetEnumerator())
            {
              while (chipEnumerator.MoveNext())
              {
                Chip chip = chipEnumerator.Current;
                if (!((UnityEngine.Object) chip == (UnityEngine.Object) null))
                {
                  chip.Enable(true);
                  chip.Invisible = false;
                  chip.LabelDisabled = false;
                  chip.Source = chip.transform.position;
                  if (this.Owner.Info.ID == Account.instance.ID)
                  {
                    GUIChipTray tray = null;
                    if (this.m_Roulette.GUIPlayersAnim.GetChipTray(this.Owner, ref tray) && (UnityEngine.Object) tray != (UnityEngine.Object) null)
                      chip.Target = tray.GetInputPos(this.Owner, ChipType.Unknown);
                  }
                  else
                    chip.Target = this.m_ChipAnimator.GetOpponentsSpawnChipPlace(this.Owner);
                }
              }
            }
          }
        }
      }

      /// <summary>
      /// Utilises all chips, forgets all Stacks, releases pooled stack objects and resets the chip
      /// count; Wins and Complete are left as they were.
      /// </summary>
      public void Clear()
      {
        foreach (ChipAnimator.Stack stack in this.Stacks.Values)
          stack.Clear();
        this.Stacks.Clear();
        this.RemoveChipStacks();
        this.ChipsQty = 0;
      }

      /// <summary>
      /// Marks the group complete and snaps chips to their targets. Each pooled stack is rebuilt at
      /// Dst as FinalHeight chips all in its first chip's colour, so a stack of zero FinalHeight
      /// shows empty.
      /// </summary>
      public void Finish()
      {
        this.Complete = true;
        foreach (ChipAnimator.Stack stack in this.Stacks.Values)
          stack.Finish();
        foreach (ChipAnimator.Group.ChipStackAnimationDesc chipStackAnimationDesc in this.ChipStacks)
        {
          int[] colors = new int[chipStackAnimationDesc.FinalHeight];
          for (int index = 0; index < chipStackAnimationDesc.FinalHeight; ++index)
            colors[index] = chipStackAnimationDesc.ChipColor;
          chipStackAnimationDesc.ChipStack.SetHeight(chipStackAnimationDesc.FinalHeight, colors);
          chipStackAnimationDesc.ChipStack.SetPos(chipStackAnimationDesc.Dst);
        }
        this.UpdateShadows();
      }

      /// <summary>
      /// Moves chips and pooled stacks together by the same phase, then refreshes shadows.
      /// </summary>
      public void Update(float _Phase)
      {
        foreach (ChipAnimator.Stack stack in this.Stacks.Values)
          stack.Update(_Phase);
        foreach (ChipAnimator.Group.ChipStackAnimationDesc chipStackAnimationDesc in this.ChipStacks)
          chipStackAnimationDesc.ChipStack.SetPos(Vector3.Lerp(chipStackAnimationDesc.Src, chipStackAnimationDesc.Dst, _Phase));
        this.UpdateShadows();
      }

      /// <summary>
      /// Moves chips horizontally to the place while each keeps its own height.
      /// </summary>
      public void MoveToPlace(Vector3 _Place)
      {
        foreach (ChipAnimator.Stack stack in this.Stacks.Values)
        {
          foreach (Chip chip in stack.Chips)
          {
            if (!((UnityEngine.Object) chip == (UnityEngine.Object) null))
              chip.transform.position = new Vector3(_Place.x, chip.transform.position.y, _Place.z);
          }
        }
        this.UpdateShadows();
      }

      /// <summary>
      /// Uses the owner's PlaceIndex as the payout index, so Owner must be set; an out-of-range
      /// index falls back to the opponent lose place.
      /// </summary>
      public void MoveToPlayersBank()
      {
        Vector3 place = this.m_ChipAnimator.GetOpponentsPayoutPlace(this.Owner.PlaceIndex);
        foreach (ChipAnimator.Stack stack in this.Stacks.Values)
        {
          foreach (Chip chip in stack.Chips)
          {
            if (!((UnityEngine.Object) chip == (UnityEngine.Object) null))
              chip.transform.position = new Vector3(place.x, chip.transform.position.y, place.z);
          }
        }
        this.UpdateShadows();
      }

      /// <summary>
      /// Passes the phase straight through to every pooled stack.
      /// </summary>
      public void FadeStacks(float _Phase)
      {
        foreach (ChipAnimator.Group.ChipStackAnimationDesc chipStackAnimationDesc in this.ChipStacks)
          chipStackAnimationDesc.ChipStack.Fade(_Phase);
      }

      private List<Chip> GetAllChips()
      {
        List<Chip> chips = new List<Chip>();
        foreach (ChipAnimator.Stack stack in this.Stacks.Values)
        {
          foreach (Chip chip in stack.Chips)
            chips.Add(chip);
        }
        return chips;
      }

      /// <summary>
      /// Creates a shadow lazily for each pooled stack under the chip store and places it 0.03
      /// above the stack. Shadows of empty stacks are hidden. The last shadow shown is stored in
      /// the animator's debug field.
      /// </summary>
      private void UpdateShadows()
      {
        foreach (ChipAnimator.Group.ChipStackAnimationDesc chipStackAnimationDesc in this.ChipStacks)
        {
          if ((UnityEngine.Object) chipStackAnimationDesc.Shadow == (UnityEngine.Object) null)
          {
            GameObject shadow = UnityEngine.Object.Instantiate<GameObject>(this.m_Roulette.ChipStore.ChipShadow, Vector3.zero, this.m_Roulette.ChipStore.ChipShadow.transform.rotation);
            shadow.GetComponent<Renderer>().sharedMaterial.renderQueue = 3001;
            shadow.transform.parent = this.m_Roulette.ChipStore.transform;
            shadow.transform.localPosition = new Vector3(0.0f, -0.01f, 0.0f);
            shadow.SetLayer(this.m_Roulette.ChipStore.gameObject.layer, true);
            chipStackAnimationDesc.Shadow = shadow;
          }
          if (chipStackAnimationDesc.ChipStack.Height != 0)
          {
            chipStackAnimationDesc.Shadow.GetComponent<Renderer>().enabled = true;
            chipStackAnimationDesc.Shadow.transform.position = chipStackAnimationDesc.ChipStack.Position + new Vector3(0.0f, 0.03f, 0.0f);
            this.m_Roulette.ChipAnimator.debug = chipStackAnimationDesc.Shadow;
          }
          else
            chipStackAnimationDesc.Shadow.GetComponent<Renderer>().enabled = false;
        }
      }

      /// <summary>
      /// Destroys labels and shadows immediately and returns every stack object to the chip store
      /// pool; the chips themselves are not touched.
      /// </summary>
      private void RemoveChipStacks()
      {
        foreach (ChipAnimator.Group.ChipStackAnimationDesc chipStackAnimationDesc in this.ChipStacks)
        {
          if ((UnityEngine.Object) chipStackAnimationDesc.ChipStack.Label != (UnityEngine.Object) null)
            UnityEngine.Object.DestroyImmediate((UnityEngine.Object) chipStackAnimationDesc.ChipStack.Label);
          if ((UnityEngine.Object) chipStackAnimationDesc.Shadow != (UnityEngine.Object) null)
            UnityEngine.Object.DestroyImmediate((UnityEngine.Object) chipStackAnimationDesc.Shadow);
          this.m_Roulette.ChipStore.UtilizePayoutStack(chipStackAnimationDesc.ChipStack);
        }
        this.ChipStacks.Clear();
      }

      /// <summary>
      /// Both branches yield 20, because Random.Range with equal integer bounds returns that bound.
      /// </summary>
      private void UpdateChipsNumInStacks(bool _RandomStacks)
      {
        for (int index = 0; index < 20; ++index)
          this.m_StackChipsNumMap[index] = !_RandomStacks ? 20 : UnityEngine.Random.Range(20, 20);
      }

      /// <summary>
      /// Lays out each Stack from the target of its first chip, with a running per-type counter
      /// shared across all Stacks, so a type spread over several Stacks continues its count.
      /// </summary>
      private void ReorderTargetByType(bool _InverseStacks = false, bool _RowsUp = false)
      {
        Hashtable counters = new Hashtable();
        float baseY = ChipAnimatorBase.GetBaseY();
        foreach (ChipAnimator.Stack stack in this.Stacks.Values)
        {
          Chip firstChip = null;
          using (List<Chip>.Enumerator enumerator = stack.Chips.GetEnumerator())
          {
            while (enumerator.MoveNext())
            {
              Chip current = enumerator.Current;
              if ((UnityEngine.Object) firstChip == (UnityEngine.Object) null)
                firstChip = current;
              if (!counters.Contains(current.Type))
                counters[current.Type] = 0;
              int count = (int) counters[current.Type];
              current.Target = this.GetStackPos(current, new Vector3(firstChip.Target.x, baseY, firstChip.Target.z), count, _InverseStacks, _RowsUp);
              counters[current.Type] = count + 1;
            }
          }
        }
      }

      /// <summary>
      /// Finds the animation entry for a pooled stack by reference; null if it is absent or the
      /// argument is null.
      /// </summary>
      private ChipAnimator.Group.ChipStackAnimationDesc GetChipStack(ChipCreatorManager.ChipStack _ChipStack)
      {
        if (_ChipStack == null)
          return null;
        using (List<ChipAnimator.Group.ChipStackAnimationDesc>.Enumerator enumerator = this.ChipStacks.GetEnumerator())
        {
          while (enumerator.MoveNext())
          {
            ChipAnimator.Group.ChipStackAnimationDesc current = enumerator.Current;
            if (current.ChipStack == _ChipStack)
              return current;
          }
        }
        return null;
      }

      /// <summary>
      /// Returns the first Stack holding a live chip of the type, or null.
      /// </summary>
      private ChipAnimator.Stack GetStackOfType(ChipType _TargetType)
      {
        foreach (ChipAnimator.Stack stack in this.Stacks.Values)
        {
          foreach (Chip chip in stack.Chips)
          {
            if (!((UnityEngine.Object) chip == (UnityEngine.Object) null) && chip.Type == _TargetType)
              return stack;
          }
        }
        return null;
      }

      /// <summary>
      /// Rebuilds Stacks in Red to Purple order with keys 1 to 5. A Stack whose chips are none of
      /// these five types is dropped from the group.
      /// </summary>
      private void SortStacksByChipType()
      {
        Dictionary<long, ChipAnimator.Stack> sorted = new Dictionary<long, ChipAnimator.Stack>();
        ChipAnimator.Stack redStack = this.GetStackOfType(ChipType.Red);
        ChipAnimator.Stack greenStack = this.GetStackOfType(ChipType.Green);
        ChipAnimator.Stack blueStack = this.GetStackOfType(ChipType.Blue);
        ChipAnimator.Stack yellowStack = this.GetStackOfType(ChipType.Yellow);
        ChipAnimator.Stack purpleStack = this.GetStackOfType(ChipType.Purple);
        if (redStack != null)
          sorted.Add(1L, redStack);
        if (greenStack != null)
          sorted.Add(2L, greenStack);
        if (blueStack != null)
          sorted.Add(3L, blueStack);
        if (yellowStack != null)
          sorted.Add(4L, yellowStack);
        if (purpleStack != null)
          sorted.Add(5L, purpleStack);
        this.Stacks = sorted;
      }

      /// <summary>
      /// Lays out all chips from the first live chip's target, one type-ordered Stack after
      /// another. After each Stack the index jumps past the unused slots, so the next type starts
      /// on a fresh stack. For example, 25 red chips fill stacks 0 and 1 (5 chips), the skip adds
      /// 15, and the next type starts at index 40.
      /// </summary>
      private void ReorderTargetByStackTyped(bool _InverseStacks = false, bool _RowsUp = false)
      {
        float baseY = ChipAnimatorBase.GetBaseY();
        int chipIndex = 0;
        int skipped = 0;
        Vector3 startPos = Vector3.zero;
        this.SortStacksByChipType();
        foreach (ChipAnimator.Stack stack in this.Stacks.Values)
        {
          Chip firstChip = null;
          foreach (Chip chip in stack.Chips)
          {
            if (!((UnityEngine.Object) chip == (UnityEngine.Object) null))
            {
              startPos = chip.Target;
              firstChip = chip;
              break;
            }
          }
          if ((UnityEngine.Object) firstChip != (UnityEngine.Object) null)
            break;
        }
        foreach (ChipAnimator.Stack stack in this.Stacks.Values)
        {
          foreach (Chip chip in stack.Chips)
          {
            chip.Target = this.GetStackPos(chip, new Vector3(startPos.x, baseY, startPos.z), chipIndex + skipped, _InverseStacks, _RowsUp);
            ++chipIndex;
          }
          skipped += this.GetStackCapacityForIndex(chipIndex + skipped) - this.GetChipsNumInStackForIndex(chipIndex + skipped);
        }
      }

      /// <summary>
      /// Filters the list down to the entries equal to the given type.
      /// </summary>
      private List<ChipType> GetChipsOfType(ChipType _TargetType, List<ChipType> _Chips)
      {
        List<ChipType> result = new List<ChipType>();
        foreach (ChipType chipType in _Chips)
        {
          if (chipType == _TargetType)
            result.Add(chipType);
        }
        return result;
      }

      /// <summary>
      /// Places every chip in one continuous index run starting at the first chip's target, so
      /// different costs can share a stack.
      /// </summary>
      private void ReorderTargetByStack(bool _InverseStacks = false, bool _RowsUp = false)
      {
        float baseY = ChipAnimatorBase.GetBaseY();
        Chip firstChip = null;
        int index = 0;
        foreach (ChipAnimator.Stack stack in this.Stacks.Values)
        {
          foreach (Chip chip in stack.Chips)
          {
            if ((UnityEngine.Object) firstChip == (UnityEngine.Object) null)
              firstChip = chip;
            chip.Target = this.GetStackPos(chip, new Vector3(firstChip.Target.x, baseY, firstChip.Target.z), index, _InverseStacks, _RowsUp);
            ++index;
          }
        }
      }

      /// <summary>
      /// Converts a chip index into a slot. The stack number gives the column (stack % row count)
      /// and row (stack / row count), and the position within the stack gives the height. For
      /// example, index 47 with 15 per row is in stack 2, row 0, column 2: 0.8 along x and 7 * 0.04
      /// = 0.28 up. With _Inverse, row and column swap, putting it 0.8 along z instead.
      /// </summary>
      private Vector3 GetStackPos(Chip _Chip, Vector3 _Pos, int _Index, bool _Inverse = false, bool _RowsUp = false)
      {
        int stackIndex = this.GetStackIndex(_Index);
        int row = Mathf.FloorToInt((float) stackIndex / (float) this.m_MaxRowCount);
        int column = stackIndex % this.m_MaxRowCount;
        if (_Inverse)
        {
          int temp = column;
          column = row;
          row = temp;
        }
        float spacing = 0.4f;
        return _Pos + (float) ((_Index - this.GetChipsNumInPrevStacks(stackIndex)) % 20) * Vector3.up * 0.04f + new Vector3((float) column * spacing, 0.0f, (!_RowsUp ? 1f : -1f) * (float) row * spacing);
      }

      /// <summary>
      /// Position of the chip inside its own stack, counted from 0.
      /// </summary>
      private int GetChipsNumInStackForIndex(int _Index)
      {
        int stackIndex = this.GetStackIndex(_Index);
        return _Index - this.GetChipsNumInPrevStacks(stackIndex);
      }

      /// <summary>
      /// Capacity from the map for the first 20 stacks, 20 after them.
      /// </summary>
      private int GetStackCapacityForIndex(int _Index)
      {
        int stackIndex = this.GetStackIndex(_Index);
        if (stackIndex > 19)
          return 20;
        return this.m_StackChipsNumMap[stackIndex];
      }

      /// <summary>
      /// Finds the first of the 20 mapped stacks whose end is past the index. Indexes beyond all of
      /// them continue in stacks of 20; with full capacities, index 405 lands in stack 20.
      /// </summary>
      private int GetStackIndex(int _ChipIndex)
      {
        int stackIndex = 0;
        for (int index = 0; index < 20; ++index)
        {
          if (_ChipIndex < this.GetChipsNumInPrevStacks(index) + this.m_StackChipsNumMap[index])
            break;
          ++stackIndex;
        }
        if (stackIndex >= 20)
        {
          int chipsInFixedStacks = this.GetChipsNumInPrevStacks(20);
          stackIndex += Mathf.FloorToInt((float) (_ChipIndex - chipsInFixedStacks) / 20f);
        }
        return stackIndex;
      }

      /// <summary>
      /// Chips held by all stacks before the given one: summed from the map for the first 20, plus
      /// 20 per stack beyond them.
      /// </summary>
      private int GetChipsNumInPrevStacks(int _StackIndex)
      {
        if (_StackIndex < 20)
        {
          int chipsNum = 0;
          for (int index = 0; index < _StackIndex; ++index)
            chipsNum += this.m_StackChipsNumMap[index];
          return chipsNum;
        }
        int total = 0;
        for (int index = 0; index < 20; ++index)
          total += this.m_StackChipsNumMap[index];
        return total + (_StackIndex - 20) * 20;
      }

      /// <summary>
      /// Includes null entries still held in the lists.
      /// </summary>
      private int GetChipsNum()
      {
        int chipsNum = 0;
        foreach (ChipAnimator.Stack stack in this.Stacks.Values)
          chipsNum += stack.Chips.Count;
        return chipsNum;
      }

      /// <summary>
      /// Builds pooled stacks at where the chips currently are, grouped by position. Lose groups
      /// use CreateOwnStack instead of payout stacks. Stack entries heading to the same destination
      /// are then clustered, and all but the first get FinalHeight 0, so only one shows there after
      /// Finish.
      /// </summary>
      private void MakeChipStacksFromChipsSource()
      {
        this.RemoveChipStacks();
        List<List<Chip>> chipStacks = this.GetChipsByStacksByItsSource();
        foreach (List<Chip> chips in chipStacks)
        {
          if (chips.Count != 0)
          {
            Chip firstChip = chips[0];
            if (!((UnityEngine.Object) firstChip == (UnityEngine.Object) null))
            {
              ChipCreatorManager.ChipStack chipStack = null;
              if (!this.LoseChips)
                chipStack = this.m_Roulette.ChipStore.CreatePayoutStack(new Vector3(firstChip.Source.x, ChipAnimatorBase.GetBaseY(), firstChip.Source.z));
              else
                chipStack = this.m_Roulette.ChipStore.CreateOwnStack(5, new Vector3(firstChip.Source.x, ChipAnimatorBase.GetBaseY(), firstChip.Source.z));
              chipStack.SetHeight(chips.Count, chipStack.ChipsToColors(chips.ToArray()));
              this.ChipStacks.Add(new ChipAnimator.Group.ChipStackAnimationDesc()
              {
                ChipColor = chipStack.ChipToColor(chips[0]),
                ChipStack = chipStack,
                Src = new Vector3(firstChip.Source.x, ChipAnimatorBase.GetBaseY(), firstChip.Source.z),
                Dst = new Vector3(firstChip.Target.x, ChipAnimatorBase.GetBaseY(), firstChip.Target.z),
                FinalHeight = chips.Count,
                Owner = this.Owner
              });
              // The label is built from the last chip in the group.
              chipStack.Label = this.m_Roulette.ChipStore.GetLabel(new List<Chip>(new Chip[1]
              {
                chips[chips.Count - 1]
              }));
            }
          }
        }
        List<List<ChipAnimator.Group.ChipStackAnimationDesc>> stackGroups = new List<List<ChipAnimator.Group.ChipStackAnimationDesc>>();
        foreach (ChipAnimator.Group.ChipStackAnimationDesc stackDesc in this.ChipStacks)
        {
          List<ChipAnimator.Group.ChipStackAnimationDesc> stackGroup = null;
          foreach (List<ChipAnimator.Group.ChipStackAnimationDesc> candidateGroup in stackGroups)
          {
            foreach (ChipAnimator.Group.ChipStackAnimationDesc groupedDesc in candidateGroup)
            {
              if (ChipAnimator.ChipsInOneStack(stackDesc.Dst, groupedDesc.Dst))
              {
                stackGroup = candidateGroup;
                break;
              }
            }
            if (stackGroup != null)
              break;
          }
          if (stackGroup == null)
          {
            stackGroup = new List<ChipAnimator.Group.ChipStackAnimationDesc>();
            stackGroups.Add(stackGroup);
          }
          stackGroup.Add(stackDesc);
          if (stackGroup.Count > 1)
            stackDesc.FinalHeight = 0;
        }
        this.UpdateShadows();
      }

      /// <summary>
      /// Same as MakeChipStacksFromChipsSource, but chips are grouped by their Target positions and
      /// no destination clustering is done.
      /// </summary>
      private void MakeChipStacksFromChipsTarget()
      {
        this.RemoveChipStacks();
        List<List<Chip>> chipStacks = this.GetChipsByStacksByItsTarget();
        foreach (List<Chip> chips in chipStacks)
        {
          if (chips != null && chips.Count != 0)
          {
            Chip firstChip = chips[0];
            if (!((UnityEngine.Object) firstChip == (UnityEngine.Object) null))
            {
              ChipCreatorManager.ChipStack chipStack = null;
              if (!this.LoseChips)
                chipStack = this.m_Roulette.ChipStore.CreatePayoutStack(new Vector3(firstChip.Source.x, ChipAnimatorBase.GetBaseY(), firstChip.Source.z));
              else
                chipStack = this.m_Roulette.ChipStore.CreateOwnStack(5, new Vector3(firstChip.Source.x, ChipAnimatorBase.GetBaseY(), firstChip.Source.z));
              chipStack.SetHeight(chips.Count, chipStack.ChipsToColors(chips.ToArray()));
              this.ChipStacks.Add(new ChipAnimator.Group.ChipStackAnimationDesc()
              {
                ChipColor = chipStack.ChipToColor(chips[0]),
                ChipStack = chipStack,
                Src = new Vector3(firstChip.Source.x, ChipAnimatorBase.GetBaseY(), firstChip.Source.z),
                Dst = new Vector3(firstChip.Target.x, ChipAnimatorBase.GetBaseY(), firstChip.Target.z),
                FinalHeight = chips.Count,
                Owner = this.Owner
              });
              chipStack.Label = this.m_Roulette.ChipStore.GetLabel(new List<Chip>(new Chip[1]
              {
                chips[chips.Count - 1]
              }));
            }
          }
        }
        this.UpdateShadows();
      }

      /// <summary>
      /// Every live chip lying at the table base height starts a stack. Every other chip joins each
      /// base chip within 0.05 horizontally, so it can join several stacks or none. Grouping uses
      /// transform positions, which move methods copy into Source first.
      /// </summary>
      private List<List<Chip>> GetChipsByStacksByItsSource()
      {
        this.RemoveChipStacks();
        List<Chip> chips = this.GetChips();
        chips.RemoveAll((Predicate<Chip>) (_Chip => (UnityEngine.Object) _Chip == (UnityEngine.Object) null));
        List<List<Chip>> stacks = new List<List<Chip>>();
        List<Chip> chipsCopy = new List<Chip>(chips);
        foreach (Chip chip in chipsCopy)
        {
          if (!((UnityEngine.Object) chip == (UnityEngine.Object) null) && Mathf.Approximately(chip.transform.position.y, ChipAnimatorBase.GetBaseY()))
          {
            stacks.Add(new List<Chip>(new Chip[1]
            {
              chip
            }));
            chips.Remove(chip);
          }
        }
        foreach (Chip chip in chips)
        {
          foreach (List<Chip> stack in stacks)
          {
            if (stack.Count > 0 && ChipAnimator.ChipsInOneStack(stack[0].transform.position, chip.transform.position))
              stack.Add(chip);
          }
        }
        return stacks;
      }

      /// <summary>
      /// Same grouping as the Source variant but on Target positions; chips whose target is off the
      /// base and near no base target end up in no stack.
      /// </summary>
      private List<List<Chip>> GetChipsByStacksByItsTarget()
      {
        List<Chip> chips = this.GetChips();
        List<List<Chip>> stacks = new List<List<Chip>>();
        List<Chip> chipsCopy = new List<Chip>(chips);
        foreach (Chip chip in chipsCopy)
        {
          if (Mathf.Approximately(chip.Target.y, ChipAnimatorBase.GetBaseY()))
          {
            stacks.Add(new List<Chip>(new Chip[1]
            {
              chip
            }));
            chips.Remove(chip);
          }
        }
        foreach (Chip chip in chips)
        {
          foreach (List<Chip> stack in stacks)
          {
            if (stack.Count > 0 && ChipAnimator.ChipsInOneStack(stack[0].Target, chip.Target))
              stack.Add(chip);
          }
        }
        return stacks;
      }

      /// <summary>
      /// Flattens all Stacks in dictionary order, keeping null entries.
      /// </summary>
      private List<Chip> GetChips()
      {
        List<Chip> chips = new List<Chip>();
        foreach (ChipAnimator.Stack stack in this.Stacks.Values)
          chips.AddRange(stack.Chips);
        return chips;
      }

      /// <summary>
      /// One pooled stack's animation: it slides from Src to Dst, and Finish rebuilds it as
      /// FinalHeight chips of ChipColor; Shadow is created lazily by UpdateShadows.
      /// </summary>
      private class ChipStackAnimationDesc
      {
        public ChipCreatorManager.ChipStack ChipStack { get; set; }

        public PlayerRoulette Owner { get; set; }

        public Vector3 Src { get; set; }

        public Vector3 Dst { get; set; }

        public int FinalHeight { get; set; }

        public int ChipColor { get; set; }

        public GameObject Shadow { get; set; }
      }
    }

    /// <summary>
    /// Inspector pairing of a chip type with the label transform that displays its cost.
    /// </summary>
    [Serializable]
    public class StaticChipsLabelDesc
    {
      public ChipType ChipType;
      public Transform Label;
    }

    /// <summary>
    /// Pairs a chip type, or Unknown for opponent slots, with the transform marking that bank spot.
    /// </summary>
    [Serializable]
    public class BankPlaceDesc
    {
      public ChipType Type;
      public Transform Place;

      public BankPlaceDesc(ChipType _Type, Transform _Node)
      {
        this.Type = _Type;
        this.Place = _Node;
      }
    }

    /// <summary>
    /// Queued request shared by bets and change: bets use Source, BetChip, Delay, Duration and
    /// PayFromPlayerPlace, while change uses TopOfStack, ChangeSource and CustomChips.
    /// </summary>
    public class AnimateBetDesc
    {
      public PlayerRoulette Owner { get; set; }

      public double BetAmount { get; set; }

      public ChipType BetChip { get; set; }

      public Cell TargetCell { get; set; }

      public Vector3 Source { get; set; }

      public bool TopOfStack { get; set; }

      public float Delay { get; set; }

      public bool PayFromPlayerPlace { get; set; }

      public float Duration { get; set; }

      public bool PlaySound { get; set; }

      public double Change { get; set; }

      public Vector3 ChangeSource { get; set; }

      public List<ChipType> CustomChips { get; set; }
    }
}
