/*
 * Keeps a visual stack of chips that one or more players own, ordered by an optional comparator,
 * laid out upward from the stack base along its rotation, and topped by a total label and a
 * shadow. Init must run first, because it creates the label property block and the exchangers that
 * later calls use. The removal methods build new chips for the amount taken and either destroy
 * matching old chips or rebuild the owner's remainder through the exchanger. Exchange
 * re-denominates a single owner's chips or squeezes mixed owners into the chip limit. Visibility
 * state (hidden, or one player shown) drives both instant layout and animated filtering, and only
 * one coroutine is tracked at a time. ChipUtils splits amounts across chip types, creates chips,
 * compares type multisets, computes an arc path and formats label text.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace ChipsSystem
{
    public class ChipStack : MonoBehaviour, IChipContainer
    {
        /// <summary>
        /// Raised from OnDestroy, so it fires whenever the GameObject is destroyed, including
        /// through Utilize.
        /// </summary>
        public event Action<ChipStack> OnRemoved;

        /// <summary>
        /// Spacing between stacked slots before scaling: with a chip scale of 1.5 each slot is 0.06
        /// units above the previous one.
        /// </summary>
        private const float kChipHeight = 0.04f;
        /// <summary>
        /// Duration shared by the animated filter routine and the non-instant fade in Invalidate.
        /// </summary>
        private const float kFadeDuration = 0.3f;

        [SerializeField] private TextMesh m_Label;
        [SerializeField] private MeshRenderer m_LabelRenderer;
        /// <summary>
        /// Created in Init, so SetLabelAlpha can only be used after Init has run.
        /// </summary>
        private MaterialPropertyBlock m_LabelProperties;

        [SerializeField] private GameObject m_Shadow;

        /// <summary>
        /// Ordered bottom to top after SortChips; a visible chip's slot index comes from its place
        /// among the shown chips in this order. RemoveChips(filter) and the proportional squeeze
        /// replace the whole list rather than editing it.
        /// </summary>
        private List<Chip> m_Chips = new List<Chip>();
        private ChipsFactory m_ChipsFactory;
        private IChipExchanger m_Exchanger;
        /// <summary>
        /// Target chip count that the exchanger and the proportional squeeze try to stay within.
        /// </summary>
        private int m_ChipsLimit;
        /// <summary>
        /// Chip slots are computed from this cached value rather than read back from the transform.
        /// </summary>
        private Vector3 m_Position;
        private Quaternion m_Rotation;
        private float m_ChipScale;
        private bool m_HasShadow = true;

        /// <summary>
        /// Both delegates are optional: without a label delegate the label sums the visible chip
        /// costs, and without a comparator the list keeps insertion order.
        /// </summary>
        private GetLabelValue m_GetLabelValue;
        private Comparison<Chip> m_SortComparator;

        public Vector3 Position
        {
            get { return m_Position; }
            set
            {
                // Moves only this transform. Existing chips keep their old positions until the
                // next Invalidate recomputes their slots.
                m_Position = value;
                transform.position = m_Position;
            }
        }

        public Quaternion Rotation
        {
            get { return m_Rotation; }
            set
            {
                m_Rotation = value;
                transform.rotation = m_Rotation;
            }
        }

        public bool HasShadow
        {
            get { return m_HasShadow; }
            set
            {
                m_HasShadow = value;
                // The shadow appears only when this flag is set and at least one chip is active.
                UpdateShadow();
            }
        }

        public int Capacity
        {
            get { return m_ChipsLimit; }
        }

        public int Count
        {
            get { return m_Chips.Count; }
        }

        public float ChipScale { get { return m_ChipScale; } }

        public void Init(ChipsFactory _ChipsFactory, Vector3 _Position, Quaternion _Rotation, int _ChipsLimit, IChipExchanger _Exchanger, float _ChipScale, float _CharSize, 
            GetLabelValue _GetLabelValue, Comparison<Chip> _SortComparator)
        {
            m_ChipsFactory = _ChipsFactory;
            m_Exchanger = _Exchanger;
            m_ChipsLimit = _ChipsLimit;
            m_ChipScale = _ChipScale;
            // Rotation is set before Position; ChipPosition needs both before Invalidate lays out
            // chips.
            Rotation = _Rotation;
            Position = _Position;
            m_GetLabelValue = _GetLabelValue;
            m_SortComparator = _SortComparator;
            // Built from the factory's provider and used only by
            // SqueezePlayersStacksProportionally.
            m_MaximumChipExchanger = new MaximumChipExchanger(_ChipsFactory.Provider);

            // Label and shadow scales are multiplied rather than assigned, so each call to Init
            // compounds them.
            m_Label.transform.localScale *= m_ChipScale;
            m_Label.characterSize = _CharSize;
            m_LabelProperties = new MaterialPropertyBlock();
            SetLabelAlpha(1f);
            m_Shadow.transform.localScale *= m_ChipScale;

            // Instant layout, with no fade.
            Invalidate();
        }

        #region PlayerShow

        /// <summary>
        /// m_Hidden takes precedence over m_PlayerShown in ShowChip, so a hidden stack stays hidden
        /// whatever player is selected.
        /// </summary>
        private bool m_Hidden;
        private PlayerAvatar m_PlayerShown;

        /// <summary>
        /// A null player falls back to ShowAllPlayersChips. Unlike the other two visibility calls,
        /// this one always redraws, even when the same player is already shown.
        /// </summary>
        public void ShowSinglePlayerChips(PlayerAvatar _Player, bool _Animate)
        {
            if (_Player != null)
            {
                m_Hidden = false;
                m_PlayerShown = _Player;
                if (_Animate)
                {
                    FilterPlayerChips();
                }
                else
                {
                    Invalidate(false);
                }
            }
            else
            {
                ShowAllPlayersChips(_Animate);
            }
        }

        public void ShowAllPlayersChips(bool _Animate)
        {
            // Redraws only when a player filter or hide is active; if every chip is already shown,
            // the call does nothing.
            if (m_PlayerShown != null || m_Hidden)
            {
                m_Hidden = false;
                m_PlayerShown = null;
                if (_Animate)
                {
                    FilterPlayerChips();
                }
                else
                {
                    Invalidate(false);
                }
            }
        }

        /// <summary>
        /// Leaves m_PlayerShown as it is. Both unhide paths overwrite it, so the stale value has no
        /// effect afterwards.
        /// </summary>
        public void HideAllChips(bool _Animate)
        {
            if (!m_Hidden)
            {
                m_Hidden = true;
                if (_Animate)
                {
                    FilterPlayerChips();
                }
                else
                {
                    Invalidate(false);
                }
            }
        }

        #endregion

        /// <summary>
        /// Per-chip start and target values captured once so the animation frames can interpolate
        /// from fixed endpoints.
        /// </summary>
        private class ChipAnimDescr
        {
            public Chip Chip;
            public float StartAlpha, TargetAlpha;
            public Vector3 StartPos, TargetPos;
        }

        #region GetChips

        /// <summary>
        /// Reuses the twist angle of the chip now at that index, so replacement chips look like the
        /// ones they replace. Past the end of the list it picks a random integer angle from 0 to
        /// 89.
        /// </summary>
        private float ChipAngleAxisUp(int _Index)
        {
            return m_Chips.Count > _Index ? m_Chips[_Index].AngleAxisUp : UnityEngine.Random.Range(0, 90);
        }

        /// <summary>
        /// Clamps the amount to what the player owns and logs an error if it was larger. When the
        /// whole holding is taken and its chip count fits the limit, the existing types are
        /// returned unchanged; otherwise the exchanger picks them. Example: a player holds three
        /// chips worth 300 and asks for 300 with limit 5, so the same three types come back. Asking
        /// for 150 goes to the exchanger.
        /// </summary>
        public List<ChipType> GetChipTypes(long _Amount, PlayerAvatar _Player, int _Limit)
        {
            long total = GetTotalCostByOwner(_Player);
            if (total < _Amount)
            {
                Print.LogError(string.Format("Can't get chip types for amount {0} because it exceeds total stack amount {1}", _Amount, total));
                _Amount = total;
            }
            if (total == _Amount)
            {
                var types = new List<ChipType>();
                foreach (Chip chip in m_Chips)
                {
                    if (chip.Player == _Player)
                    {
                        types.Add(chip.Type);
                    }
                }
                if (types.Count <= _Limit)
                {
                    return types;
                }
            }
            return m_Exchanger.Exchange(_Amount, _Limit);
        }

        /// <summary>
        /// Partitions the list while preserving order. The removed chips are neither utilized nor
        /// reparented here, so the caller is responsible for them.
        /// </summary>
        public List<Chip> RemoveChips(Func<Chip, bool> _Filter)
        {
            var removed = new List<Chip>();
            var remained = new List<Chip>();
            foreach (Chip chip in m_Chips)
            {
                if (_Filter(chip))
                {
                    removed.Add(chip);
                }
                else
                {
                    remained.Add(chip);
                }
            }
            m_Chips = remained;
            Invalidate();
            return removed;
        }

        /// <summary>
        /// Creates new chips worth the amount from the given types. It then tries to pair each new
        /// chip with an existing player chip of the same type and exact cost. If every new chip
        /// pairs, only the paired old chips are destroyed. Otherwise all of the player's chips are
        /// destroyed and the remainder is rebuilt through the exchanger. The new chips are
        /// returned, placed where the top of the stack was.
        /// </summary>
        public List<Chip> RemoveChips(long _Amount, PlayerAvatar _Player, List<ChipType> _ChipTypes)
        {
            if (_Amount <= 0 || _ChipTypes.Count <= 0)
            {
                return new List<Chip>();
            }
            int minIndex = -1;
            long currStackAmount = 0;
            var playerChips = new List<Chip>();
            for (int i = 0; i < m_Chips.Count; i++)
            {
                Chip chip = m_Chips[i];
                if (chip.Player == _Player)
                {
                    playerChips.Add(chip);
                    currStackAmount += chip.Cost;
                    // Remembers the first slot the player occupies, so the rebuilt remainder chips
                    // take their angles from that slot upward.
                    if (minIndex < 0)
                    {
                        minIndex = i;
                    }
                }
            }
            if (currStackAmount <= 0)
            {
                return new List<Chip>();
            }
            if (currStackAmount < _Amount)
            {
                _Amount = currStackAmount;
            }
            // CalcChipsCost may cap or top up the last chip's cost, which can make it differ from
            // an old chip of the same type and prevent a pairing below.
            List<Chip> removedChips = ChipUtils.CreateChips(m_ChipsFactory, _ChipTypes, _Player, _Amount, m_ChipScale);
            bool compatible = true;
            var compatibleChips = new List<Chip>(playerChips);
            var newStackChips = new List<Chip>();
            foreach (Chip chip in removedChips)
            {
                Chip compatibleChip = null;
                // Searches from the end, so the highest matching chip is the one paired and taken.
                for (int i = compatibleChips.Count - 1; i >= 0; i--)
                {
                    Chip p = compatibleChips[i];
                    if (p.Type == chip.Type && p.Cost == chip.Cost)
                    {
                        compatibleChip = p;
                        break;
                    }
                }
                if (compatibleChip != null)
                {
                    compatibleChips.Remove(compatibleChip);
                    newStackChips.Add(compatibleChip);
                }
                else
                {
                    compatible = false;
                    break;
                }
            }
            if (!compatible)
            {
                // Chips of other players stay untouched. The room left for this player's remainder
                // is the limit minus their count; for example, limit 10 with 4 foreign chips
                // leaves 6.
                int constChipsCount = m_Chips.Count - playerChips.Count;
                var newStackAmount = currStackAmount - _Amount;
                var maxNewChipsCount = m_ChipsLimit - constChipsCount;
                // newStackChips now holds every old player chip, so the loop below destroys them
                // all. The rebuilt remainder is appended before that removal happens.
                newStackChips = playerChips;
                playerChips = ChipUtils.CreateChips(m_ChipsFactory, m_Exchanger.Exchange(newStackAmount, maxNewChipsCount), _Player, newStackAmount, m_ChipScale);
                int angleIndex = minIndex;
                foreach (Chip chip in playerChips)
                {
                    chip.Parent = transform;
                    chip.AngleAxisUp = ChipAngleAxisUp(angleIndex);
                    angleIndex++;
                }
                m_Chips.AddRange(playerChips);
            }
            // Counts the chips that will survive, so the removed chips are placed in the slots
            // just above the stack as it will look after removal. For example, with 5 chips and 2
            // to destroy, the removed chips go to slots 3 and 4. These positions use the chip's
            // own Height, not kChipHeight.
            int index = m_Chips.Count - newStackChips.Count;
            foreach (Chip chip in removedChips)
            {
                chip.Position = Position + (Rotation * Vector3.up * index * chip.Height);
                chip.Rotation = Rotation;
                // Angles are read before the old chips leave the list, so each removed chip copies
                // the twist of the chip now in that slot.
                chip.AngleAxisUp = ChipAngleAxisUp(index);
                chip.HasLabel = true;
                index++;
            }
            foreach (Chip chip in newStackChips)
            {
                m_Chips.Remove(chip);
                // Old chips are utilized only after the returned chips have taken their positions
                // and angles.
                chip.Utilize();
            }
            Invalidate();
            return removedChips;
        }

        /// <summary>
        /// Picks types with GetChipTypes, then removes with those types, so the same clamping and
        /// limit apply.
        /// </summary>
        public List<Chip> RemoveChips(long _Amount, PlayerAvatar _Player, int _Limit)
        {
            var types = GetChipTypes(_Amount, _Player, _Limit);
            return RemoveChips(_Amount, _Player, types);
        }

        #endregion

        #region Update stack

        /// <summary>
        /// Chips are reparented before Invalidate sorts them into place among the existing ones.
        /// </summary>
        public void AddChips(List<Chip> _Chips)
        {
            foreach (Chip chip in _Chips)
            {
                chip.Parent = transform;
            }
            m_Chips.AddRange(_Chips);
            Invalidate();
        }

        /// <summary>
        /// An empty stack is left alone. One owner means re-denomination; several owners means a
        /// squeeze that runs only when the stack is over its limit.
        /// </summary>
        public void Exchange()
        {
            if (m_Chips.Count <= 0)
            {
                return;
            }

            var firstPlayerAvatar = m_Chips[0].Player;
            var playersEqual = m_Chips.All(_Chip => _Chip.Player == firstPlayerAvatar);
            if (playersEqual)
            {
                ExchangeSinglePlayerStack(firstPlayerAvatar);
            }
            else
            {
                SqueezePlayersStacksProportionally();
            }
        }

        #endregion

        #region Chips position

        /// <summary>
        /// Slot index times scaled chip height along the rotated up axis. With scale 1, index 3
        /// sits 0.12 above the base. Index -1 sits one slot below the base and is used for hidden
        /// chips.
        /// </summary>
        public Vector3 ChipPosition(int _Index)
        {
            return Position + Rotation * Vector3.up * _Index * kChipHeight * m_ChipScale;
        }

        /// <summary>
        /// Every slot shares the stack rotation; the index is ignored.
        /// </summary>
        public Quaternion ChipRotation(int _Index)
        {
            return Rotation;
        }

        #endregion

        /// <summary>
        /// The owner's chips are utilized, not handed back to the caller.
        /// </summary>
        public void RemoveByOwner(PlayerAvatar _Player)
        {
            RemovePlayerChips(_Player);
            Invalidate();
        }

        public void Utilize()
        {
            // Clear utilizes every chip before the stack object is destroyed, and the destroy then
            // raises OnRemoved through OnDestroy.
            Clear();
            Destroy(gameObject);
        }

        #region Get chips description

        public long GetTotalCost()
        {
            // Summed as long across all owners; an empty stack gives 0.
            return m_Chips.Sum(_Chip => _Chip.Cost);
        }

        public long GetTotalCostByOwner(PlayerAvatar _Player)
        {
            return m_Chips.Where(_Chip => _Chip.Player == _Player).Sum(_Chip => _Chip.Cost);
        }

        public Chip GetChip(int _Index)
        {
            // Returns null instead of throwing for an index outside the list.
            return 0 <= _Index && _Index < m_Chips.Count ? m_Chips[_Index] : null;
        }

        #endregion

        #region Update state

        private void FilterPlayerChips()
        {
            // Any running fade is stopped and the list is sorted before the routine captures its
            // start values, so slot targets follow the sorted order.
            StopCoroutines();
            SortChips();
            RunCoroutine(FilterPlayerChipsRoutine());
        }

        /// <summary>
        /// Visible chips are packed into consecutive slots 0..n-1 with alpha 1. Filtered chips
        /// target slot -1 with alpha 0. allHiden records whether no chip was active at the start;
        /// only then does the label fade in from 0.
        /// </summary>
        private IEnumerator FilterPlayerChipsRoutine()
        {
            if (m_Chips.Count <= 0)
            {
                yield break;
            }

            var toHide = new List<ChipAnimDescr>();
            var toShow = new List<ChipAnimDescr>();
            bool allHiden = true;
            foreach (Chip i in m_Chips)
            {
                var a = new ChipAnimDescr()
                {
                    Chip = i,
                    StartAlpha = i.Alpha,
                    StartPos = i.Position,
                };
                if (i.gameObject.activeInHierarchy)
                {
                    allHiden = false;
                }
                if (ShowChip(i))
                {
                    a.TargetPos = ChipPosition(toShow.Count);
                    a.TargetAlpha = 1f;
                    toShow.Add(a);
                }
                else
                {
                    a.TargetPos = ChipPosition(-1);
                    a.TargetAlpha = 0f;
                    toHide.Add(a);
                }
            }

            yield return Coroutines.Update(
                () =>
                {
                    // Shown chips are activated first so their alpha ramp is visible. The shadow
                    // is dropped at once when nothing will remain shown.
                    foreach (ChipAnimDescr a in toShow)
                    {
                        a.Chip.gameObject.SetActive(true);
                    }
                    if (toShow.Count <= 0)
                    {
                        m_Shadow.gameObject.SetActive(false);
                    }
                    UpdateLabel();
                },
                _Phase =>
                {
                    // Alpha follows the raw phase while positions follow the eased value k, so
                    // fades are linear and movement eases in and out.
                    float k = EaseFunction.EaseInOut.Get(_Phase);
                    foreach (ChipAnimDescr a in toHide)
                    {
                        a.Chip.Alpha = Mathf.Lerp(a.StartAlpha, a.TargetAlpha, _Phase);
                    }
                    foreach (ChipAnimDescr a in toShow)
                    {
                        a.Chip.Alpha = Mathf.Lerp(a.StartAlpha, a.TargetAlpha, _Phase);
                        a.Chip.Position = Vector3.Lerp(a.StartPos, a.TargetPos, k);
                    }
                    // Filtered chips slide to slot -1 only when something remains shown. When
                    // everything is filtered out, the label fades out instead.
                    if (toShow.Count > 0)
                    {
                        foreach (ChipAnimDescr a in toHide)
                        {
                            a.Chip.Position = Vector3.Lerp(a.StartPos, a.TargetPos, k);
                        }
                        UpdateLabelPosition();

                        if (allHiden)
                        {
                            SetLabelAlpha(_Phase);
                        }
                    }
                    else
                    {
                        SetLabelAlpha(1f - _Phase);
                    }
                },
                () =>
                {
                    // Filtered chips are deactivated only after their fade, so UpdateLabel and
                    // UpdateShadow then see just the shown chips.
                    foreach (ChipAnimDescr a in toHide)
                    {
                        a.Chip.gameObject.SetActive(false);
                    }
                    UpdateLabel();
                    UpdateShadow();
                },
                kFadeDuration,
                -1f);
        }

        /// <summary>
        /// Stops any animation, resorts, snaps every chip to its slot, then refreshes the label and
        /// shadow. When not instant, it also runs FadeOutChips over the chips now active.
        /// </summary>
        private void Invalidate(bool _Instant = true)
        {
            StopCoroutines();

            SortChips();
            UpdateChips();
            UpdateLabel();
            UpdateShadow();

            if (!_Instant)
            {
                RunCoroutine(FadeOutChips());
            }
        }

        /// <summary>
        /// Skipped when no comparator was given, so chips keep the order they were added.
        /// </summary>
        private void SortChips()
        {
            if (m_SortComparator != null)
            {
                m_Chips.SortStable(m_SortComparator);
            }
        }

        private void UpdateChips()
        {
            // j counts only shown chips, so visible chips pack together with no gaps left by
            // filtered ones.
            int j = 0;
            foreach (Chip i in m_Chips)
            {
                i.Rotation = Rotation;
                i.Scale = m_ChipScale;
                // Cleared on every relayout; RemoveChips sets it to true only on the chips it
                // hands back.
                i.HasLabel = false;
                if (ShowChip(i))
                {
                    i.Alpha = 1.0f;
                    i.Position = ChipPosition(j);
                    i.gameObject.SetActive(true);
                    j++;
                }
                else
                {
                    i.Alpha = 0.0f;
                    i.Position = ChipPosition(-1);
                    i.gameObject.SetActive(false);
                }
            }
        }

        private void UpdateLabel()
        {
            if (m_Label != null)
            {
                // Relies on active states already set by UpdateChips or the filter routine, so the
                // total covers only what is on screen.
                List<Chip> chips = m_Chips.Where(_Chip => _Chip.gameObject.activeInHierarchy).ToList();
                m_Label.gameObject.SetActive(chips.Count > 0);

                if (chips.Count > 0)
                {
                    long cost = 0;
                    if (m_GetLabelValue != null)
                    {
                        cost = m_GetLabelValue(chips);
                    }
                    else
                    {
                        foreach (Chip chip in chips)
                        {
                            cost += chip.Cost;
                        }
                    }
                    // The last active chip, which is the top of the sorted list, decides the text
                    // colour.
                    m_Label.text = ChipUtils.GetChipText(chips[chips.Count - 1].Player, cost);

                    SetLabelAlpha(1f);
                    UpdateLabelPosition();
                }
            }
        }

        /// <summary>
        /// Takes the highest active chip by world y, adds its height and a small 0.001 offset, and
        /// keeps x and z from slot 0, so the label sits just above the top chip.
        /// </summary>
        private void UpdateLabelPosition()
        {
            float y = float.MinValue;
            Chip tp = null;
            foreach (Chip chip in m_Chips)
            {
                if (chip.gameObject.activeInHierarchy)
                {
                    if (chip.transform.position.y > y)
                    {
                        y = chip.transform.position.y;
                        tp = chip;
                    }
                }
            }
            if (tp != null)
            {
                y += tp.Height;

            }
            y += 0.001f;
            m_Label.transform.position = ExtensionVector.SetY(ChipPosition(0), y);
        }

        private void UpdateShadow()
        {
            if (m_Shadow != null)
            {
                m_Shadow.gameObject.SetActive(m_Chips.Any(_Chip => _Chip.gameObject.activeInHierarchy) && m_HasShadow);
            }
        }

        /// <summary>
        /// Captures the chips active at the start and sets the label alpha and their alpha to the
        /// phase value on each step.
        /// </summary>
        private IEnumerator FadeOutChips()
        {
            List<Chip> chips = m_Chips.Where(_Chip => _Chip.gameObject.activeInHierarchy).ToList();
            if (chips.Count > 0)
            {
                yield return Coroutines.Update(
                    _Phase =>
                    {
                        SetLabelAlpha(_Phase);
                        foreach (Chip chip in chips)
                        {
                            chip.Alpha = _Phase;
                        }
                    },
                    kFadeDuration,
                    0f);
            }

            // Clears the handle once the routine finishes, so a later StopCoroutines does not try
            // to stop it.
            m_Coroutine = null;
        }

        #endregion

        #region Utils

        private bool ShowChip(Chip _Chip)
        {
            // Hidden overrides everything; with no player selected, every player's chips are
            // shown.
            return !m_Hidden && (m_PlayerShown == null || m_PlayerShown == _Chip.Player);
        }

        #endregion

        #region Exchange

        /// <summary>
        /// Callers guarantee a single owner. The exchanger proposes types within the chip limit. If
        /// CompareTypes finds the same multiset, nothing changes; otherwise every chip is rebuilt
        /// with the same total, and the new chips reuse the angles of the old chips at the same
        /// index.
        /// </summary>
        private void ExchangeSinglePlayerStack(PlayerAvatar _Player)
        {
            long stackAmount = 0;
            var types = new List<ChipType>();
            foreach (Chip chip in m_Chips)
            {
                types.Add(chip.Type);
                stackAmount += chip.Cost;
            }
            var newTypes = m_Exchanger.Exchange(types, m_ChipsLimit);
            var updated = !ChipUtils.CompareTypes(types, newTypes);
            if (updated)
            {
                var newChips = ChipUtils.CreateChips(m_ChipsFactory, newTypes, _Player, stackAmount, m_ChipScale);
                for (int i = 0; i < newChips.Count; i++)
                {
                    Chip chip = newChips[i];
                    chip.Parent = transform;
                    chip.AngleAxisUp = ChipAngleAxisUp(i);
                }

                foreach (Chip chip in m_Chips)
                {
                    chip.Utilize();
                }
                m_Chips.Clear();
                if (newChips.Count > 0)
                {
                    m_Chips.AddRange(newChips);
                }
                Invalidate();
            }
        }

        private MaximumChipExchanger m_MaximumChipExchanger;

        /// <summary>
        /// Runs only when the stack is over the limit. Each player gets round(cost / total * limit)
        /// chips, with at least 1. For example, limit 10 and costs 700/200/100 give 7, 2 and 1. Any
        /// rounding overshoot is trimmed below, and the chips are then rebuilt per player.
        /// </summary>
        private void SqueezePlayersStacksProportionally()
        {
            if (m_Chips.Count <= m_ChipsLimit)
            {
                return;
            }

            var playerStackDescrs = new Dictionary<PlayerAvatar, PlayerStackDescr>();
            long totalCost = 0;
            foreach (Chip chip in m_Chips)
            {
                totalCost += chip.Cost;
                if (!playerStackDescrs.ContainsKey(chip.Player))
                {
                    playerStackDescrs[chip.Player] = new PlayerStackDescr();
                }
                PlayerStackDescr sd = playerStackDescrs[chip.Player];
                sd.Cost += chip.Cost;
                sd.ChipsCount++;
            }
            int totalChipsCount = 0;
            foreach (PlayerStackDescr sd in playerStackDescrs.Values)
            {
                // With limit 4 and costs 450/450/100, the shares are 2, 2 and max(1, 0) = 1,
                // totalling 5, so one chip must be trimmed.
                sd.ChipsCount = Mathf.Max(1, Mathf.RoundToInt((sd.Cost / (float)totalCost) * m_ChipsLimit));
                totalChipsCount += sd.ChipsCount;
            }
            var remains = totalChipsCount - m_ChipsLimit;
            if (remains > 0)
            {
                var sorted = playerStackDescrs.Values.ToList();
                // Sorted largest first, so trimming starts with the players holding the most
                // chips.
                sorted.Sort((_P1, _P2) => _P2.ChipsCount.CompareTo(_P1.ChipsCount));
                // Takes one chip at a time from the largest stacks first, never going below 1. If
                // every stack is already at 1, no chip can be taken and the loop stops.
                while (remains > 0)
                {
                    bool taken = false;
                    foreach (PlayerStackDescr sd in sorted)
                    {
                        if (sd.ChipsCount > 1)
                        {
                            sd.ChipsCount--;
                            remains--;
                            taken = true;
                        }
                        if (remains == 0)
                        {
                            break;
                        }
                    }
                    if (!taken)
                    {
                        break;
                    }
                }
            }

            var newChips = new List<Chip>();
            foreach (KeyValuePair<PlayerAvatar, PlayerStackDescr> i in playerStackDescrs)
            {
                PlayerAvatar player = i.Key;
                PlayerStackDescr sd = i.Value;
                // A player whose exchange yields no types gets no new chips, but their old chips
                // are still utilized below.
                var playerTypes = m_MaximumChipExchanger.Exchange(sd.Cost, sd.ChipsCount);
                if (playerTypes.Count > 0)
                {
                    List<Chip> playerChips = ChipUtils.CreateChips(m_ChipsFactory, playerTypes, player, sd.Cost, m_ChipScale);
                    for (int j = 0; j < playerChips.Count; j++)
                    {
                        Chip chip = playerChips[j];
                        chip.Parent = transform;
                        chip.AngleAxisUp = ChipAngleAxisUp(j);
                    }
                    newChips.AddRange(playerChips);
                }
            }
            // Old chips are utilized only after all replacements exist, and then the list is
            // swapped for the new one.
            foreach (Chip chip in m_Chips)
            {
                chip.Utilize();
            }
            m_Chips = newChips;
            Invalidate();
        }

        private void RemovePlayerChips(PlayerAvatar _Player)
        {
            // Copied with ToList so removing from m_Chips does not disturb the loop.
            var playerChips = m_Chips.Where(_Chip => _Chip.Player == _Player).ToList();
            foreach (Chip playerChip in playerChips)
            {
                playerChip.Utilize();
                m_Chips.Remove(playerChip);
            }
        }

        #endregion

        #region Coroutines

        /// <summary>
        /// The single tracked routine. RunCoroutine stops the previous one before starting the
        /// next, so fades never overlap.
        /// </summary>
        private IEnumerator m_Coroutine;

        private void RunCoroutine(IEnumerator _Coroutine)
        {
            StopCoroutines();
            m_Coroutine = _Coroutine;
            StartCoroutine(m_Coroutine);
        }

        private void StopCoroutines()
        {
            if (m_Coroutine != null)
            {
                StopCoroutine(m_Coroutine);
                m_Coroutine = null;
            }
        }

        #endregion

        #region Clear

        private void Clear()
        {
            foreach (Chip chip in m_Chips)
            {
                chip.Utilize();
            }
            m_Chips.Clear();
            // Relayout of the now-empty stack hides the label and the shadow.
            Invalidate();
        }

        #endregion

        #region Label alpha

        private void SetLabelAlpha(float _Alpha)
        {
            // A per-renderer property block sets the label alpha without changing the shared
            // material.
            m_LabelProperties.SetFloat("_Alpha", _Alpha);
            m_LabelRenderer.SetPropertyBlock(m_LabelProperties);
        }

        #endregion

        private void OnDestroy()
        {
            if (OnRemoved != null)
            {
                OnRemoved(this);
            }
        }

        #region Private classes

        /// <summary>
        /// ChipsCount first counts the player's existing chips, then is overwritten with that
        /// player's target share.
        /// </summary>
        private class PlayerStackDescr
        {
            public long Cost;
            public int ChipsCount;
        }

        /// <summary>
        /// Receives only the visible chips and returns the number shown on the label.
        /// </summary>
        public delegate long GetLabelValue(IEnumerable<Chip> _Chips);

        #endregion
    }

    #region Chips utils

    public static class ChipUtils
    {
        public class ChipDescr
        {
            public ChipType ChipType;
            public long Cost;
        }

        public static List<Chip> CreateChips(ChipsFactory _ChipsFactory, List<ChipType> _Types, PlayerAvatar _Player, long _Amount, float _Scale)
        {
            // Costs are split across the types first, then one chip is instantiated for each type
            // in list order.
            return CreateChips(_ChipsFactory, CalcChipsCost(_ChipsFactory.Provider, _Types, _Amount), _Player, _Scale);
        }

        public static List<Chip> CreateChips(ChipsFactory _ChipsFactory, List<ChipDescr> _ChipDescrs, PlayerAvatar _Player, float _Scale)
        {
            return _ChipDescrs.Select(_ChipDescr => _ChipsFactory.InstantiateChip(_ChipDescr.ChipType, _ChipDescr.Cost, _Player, _Scale)).ToList();
        }

        /// <summary>
        /// Fills types greedily in order: each takes its nominal cost, capped at what is left, and
        /// takes 0 once the amount is spent. Any leftover goes to the last chip. With nominal costs
        /// 100, 100, 25 and amount 230, the result is 100, 100, 30. Amount 150 gives 100, 50, 0. An
        /// empty type list returns an empty list and drops the amount.
        /// </summary>
        public static List<ChipDescr> CalcChipsCost(IChipInfoProvider _Provider, List<ChipType> _Types, long _TotalAmount)
        {
            var chipDescrs = new List<ChipDescr>();
            foreach (ChipType type in _Types)
            {
                long currCost = _Provider.GetChipCostByType(type);
                if (_TotalAmount > 0)
                {
                    if (_TotalAmount < currCost)
                    {
                        currCost = _TotalAmount;
                    }
                    _TotalAmount -= currCost;
                }
                else
                {
                    currCost = 0;
                }
                var chipDescr = new ChipDescr()
                {
                    ChipType = type,
                    Cost = currCost,
                };
                chipDescrs.Add(chipDescr);
            }
            if (_TotalAmount > 0 && chipDescrs.Count > 0)
            {
                chipDescrs[chipDescrs.Count - 1].Cost += _TotalAmount;
            }
            return chipDescrs;
        }

        public static List<ChipType> GetTypes(List<Chip> _Chips)
        {
            return _Chips.Select(_Chip => _Chip.Type).ToList();
        }

        /// <summary>
        /// Multiset equality: order is ignored but counts must match. [A,A,B] and [A,B,A] are
        /// equal. [A,B] against [A,A] leaves A at -1, so they are not equal.
        /// </summary>
        public static bool CompareTypes(List<ChipType> _Types1, List<ChipType> _Types2)
        {
            var dict = new Dictionary<ChipType, int>();
            foreach (ChipType type in _Types1)
            {
                if (dict.ContainsKey(type))
                {
                    dict[type]++;
                }
                else
                {
                    dict.Add(type, 1);
                }
            }
            foreach (ChipType type in _Types2)
            {
                if (dict.ContainsKey(type))
                {
                    dict[type]--;
                }
                else
                {
                    return false;
                }
            }
            return dict.Values.All(_Count => _Count == 0);
        }

        public static Vector3 GetChipPos(Vector3 _From, Vector3 _To, float _Phase)
        {
            var pos = Vector3.Lerp(_From, _To, _Phase);
            // Adds a vertical lift on top of the straight path. A triangle value rises from 0 to 1
            // at phase 0.5 and falls back to 0 at the ends; it passes through EaseOut and scales a
            // peak of a quarter of the distance, capped at 0.7. A distance of 2 gives a 0.5 peak.
            pos.y += Mathf.Lerp(0f, Mathf.Min(Vector3.Distance(_From, _To) / 4f, 0.7f), EaseFunction.EaseOut.Get(_Phase <= 0.5f ? _Phase * 2f : 1f - (_Phase - 0.5f) * 2f));
            return pos;
        }

        public static string GetChipText(PlayerAvatar _Avatar, long _Amount)
        {
            // A null avatar or a ChipColor of 0 or below gets white text; any positive ChipColor
            // gets black.
            string cashStr = Utility.CashToCompactString(_Amount);

            if (_Avatar != null && _Avatar.ChipColor > 0)
                return string.Format("<color={0}>{1}</color>", "black", cashStr);

            return string.Format("<color={0}>{1}</color>", "white", cashStr);
        }
    }

    #endregion
}
