/*
 * Keeps an ordered list of chip types that stands for a player's chip stack at one place of a
 * TrayMaster, and renders it in three ways. Middle slots are painted as shader colors through
 * TrayMaster.SetChip. Real Chip objects stand at slot 0 and at the highest slot not taken by an
 * animation. After an idle period, the topmost entries are swapped for animated chips that
 * LateUpdate drives. Every change to the list goes through ChangeCollection, which stamps the idle
 * timer, discards running animations and repaints via OnCollectionChanged. Init must run before
 * use, since most members read the master, factory and providers it stores.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace ChipsSystem
{
    public class PlayerTray : MonoBehaviour,
                              IChipContainer
    {
        /// <summary>
        /// Seconds without a change before LateUpdate starts the idle animations.
        /// </summary>
        private const float ANIMATION_TIMEOUT = 2.0f;

        /// <summary>
        /// Index of this tray's place in TrayMaster; it selects the slot layout and, in SetChip,
        /// which color channel (0 to 4) is written.
        /// </summary>
        [SerializeField]
        private int m_Place;

        /// <summary>
        /// When above zero, every chip is painted with color m_ChipColor - 1, and RemoveChip takes
        /// the top entry whatever its type.
        /// </summary>
        [SerializeField]
        private int m_ChipColor;

        [SerializeField]
        private float m_ChipScale;

        /// <summary>
        /// One clip per animated top chip; the array length decides how many entries
        /// StartAnimations lifts off the stack.
        /// </summary>
        [SerializeField]
        private AnimationClip[] m_Clips;

        private TrayMaster m_Master;

        private IChipExchanger m_Exchanger;

        private IChipInfoProvider m_ChipInfoProvider;

        private ChipsFactory m_ChipsFactory;

        /// <summary>
        /// Animated chips standing on the top slots; OnCollectionChanged leaves those slots out of
        /// the shader colors.
        /// </summary>
        private List<AnimDesc> m_Anims = new List<AnimDesc>();

        /// <summary>
        /// Chip types from slot 0 upward, with new chips appended at the top.
        /// </summary>
        private readonly List<ChipType> m_Types = new List<ChipType>();

        /// <summary>
        /// Time of the last change; zero means no idle animation is pending, which Clear relies on.
        /// </summary>
        private float m_LastActionTime = 0;

        private Chip m_LastChip;

        private Chip m_FirstChip;

        private PlayerAvatar m_Player;

        public int ChipColor
        {
            get
            {
                return m_ChipColor;
            }
        }

        /// <summary>
        /// Highest usable slot index, one below the master's slot count; for example, a place with
        /// 10 slots gives 9, so indices 0 to 9 are valid.
        /// </summary>
        public int Capacity
        {
            get
            {
                return this.m_Master.GetChipsLimit(m_Place) - 1;
            }
        }

        public int Count
        {
            get
            {
                return m_Types.Count;
            }
        }

        public float ChipScale
        {
            get { return this.m_ChipScale; }
        }

        public void Init(PlayerAvatar _Player, ChipsFactory _ChipsFactory, TrayMaster _Master, IChipExchanger _Exchanger, IChipInfoProvider _ChipInfoProvider)
        {
            this.m_Player = _Player;
            this.m_ChipsFactory = _ChipsFactory;
            this.m_Master = _Master;
            this.m_Exchanger = _Exchanger;
            this.m_ChipInfoProvider = _ChipInfoProvider;
        }

        /// <summary>
        /// Rebuilds the stack from the player's TrayMoney. The money is split evenly across red
        /// plus each type cheaper than it, and each share becomes as many chips of that type as it
        /// buys.
        /// </summary>
        public void Refresh()
        {
            if (this.m_Player == null || this.m_Player.TrayMoney <= 0)
            {
                Clear();
                return;
            }

            Dictionary<ChipType, int> chipTypesToAdd = new Dictionary<ChipType, int>();

            // With illustrative costs: TrayMoney 1000 with three non-red types under 1000 gives 4
            // types, so 250 per type; a type costing 50 then gets floor(250 / 50) = 5 chips.
            float amountPerChip = (float)this.m_Player.TrayMoney / GetActualChipTypesForChange(this.m_Player.TrayMoney);
            chipTypesToAdd[ChipType.Red] = Mathf.FloorToInt(amountPerChip / this.m_ChipInfoProvider.GetChipCostByType(ChipType.Red));
            chipTypesToAdd[ChipType.Green] = Mathf.FloorToInt(amountPerChip / this.m_ChipInfoProvider.GetChipCostByType(ChipType.Green));
            chipTypesToAdd[ChipType.Blue] = Mathf.FloorToInt(amountPerChip / this.m_ChipInfoProvider.GetChipCostByType(ChipType.Blue));
            chipTypesToAdd[ChipType.Yellow] = Mathf.FloorToInt(amountPerChip / this.m_ChipInfoProvider.GetChipCostByType(ChipType.Yellow));
            chipTypesToAdd[ChipType.Purple] = Mathf.FloorToInt(amountPerChip / this.m_ChipInfoProvider.GetChipCostByType(ChipType.Purple));

            int chipCount = chipTypesToAdd.Values.Sum();
            // If there are too many chips, every count is scaled down by one ratio and rounded up,
            // and only what exceeds the tray's current chips of that type is kept. For example, 30
            // chips for Capacity 9 gives a ratio of about 3.33, so a count of 7 becomes ceil(2.1)
            // = 3, minus chips of that type already held, but not below 0.
            if (chipCount > Capacity)
            {
                float chipsPerCapacity = (float)chipCount / Capacity;
                // Enumerates a copy so the dictionary's values can be reassigned inside the loop.
                foreach (ChipType type in new Dictionary<ChipType, int>(chipTypesToAdd).Keys)
                {
                    chipTypesToAdd[type] = Mathf.CeilToInt(chipTypesToAdd[type] / chipsPerCapacity);
                    chipTypesToAdd[type] -= ChipsNum(type);
                    chipTypesToAdd[type] = Mathf.Max(0, chipTypesToAdd[type]);
                }
            }

            foreach (ChipType type in chipTypesToAdd.Keys)
            {
                // i holds the count to add; each AddChip repaints and may drop entries once more
                // than Capacity are held.
                for (int i = chipTypesToAdd[type], j = 0; j < i; j++)
                {
                    AddChip(type);
                }
            }

            ChangeCollection();
        }

        public List<ChipUtils.ChipDescr> GetChipDescrs(long _Amount, PlayerAvatar _Player, int _Limit)
        {
            List<ChipType> type = GetChipTypes(_Amount, _Player, _Limit);
            return ChipUtils.CalcChipsCost(this.m_ChipInfoProvider, type, _Amount);
        }

        public List<ChipType> GetChipTypes(long _Amount, PlayerAvatar _Player, int _Limit)
        {
            return this.m_Exchanger.Exchange(_Amount, _Limit);
        }

        /// <summary>
        /// Takes chips worth _Amount off the stack, split by the exchanger with _Limit, and returns
        /// new Chip objects placed from the new top slot upward.
        /// </summary>
        public List<Chip> RemoveChips(long _Amount, PlayerAvatar _Player, int _Limit)
        {
            List<ChipType> type = this.m_Exchanger.Exchange(_Amount, _Limit);

            return RemoveChips(_Amount, _Player, type);
        }

        /// <summary>
        /// Takes one chip of _ChipType off the stack and returns a new Chip worth _Amount. It is
        /// placed on the new top slot (slot 0 when the stack is empty) and turned by a random whole
        /// angle from 0 to 89.
        /// </summary>
        public Chip RemoveChip(PlayerAvatar _Player, ChipType _ChipType, long _Amount)
        {
            RemoveChip(_ChipType);
            Chip chip = m_ChipsFactory.InstantiateChip(_ChipType, _Amount, _Player, m_ChipScale);
            int index = m_Types.Count > 0 ? m_Types.Count - 1 : 0;
            chip.Position = ChipPosition(index);
            chip.Rotation = ChipRotation(index);
            chip.AngleAxisUp = UnityEngine.Random.Range(0, 90);

            return chip;
        }

        public void Exchange()
        {
        }

        /// <summary>
        /// Records each incoming chip's type on top of the stack, then calls Utilize on the Chip
        /// objects, since the tray draws its own.
        /// </summary>
        public void AddChips(List<Chip> _Chips)
        {
            List<ChipType> types = ChipUtils.GetTypes(_Chips);
            foreach (ChipType type in types)
            {
                AddChip(type);
            }

            foreach (Chip chip in _Chips)
            {
                chip.Utilize();
            }
        }

        /// <summary>
        /// Clamps the index to 0..Capacity, so indices past the top all return the top slot.
        /// </summary>
        public Vector3 ChipPosition(int _Index)
        {
            _Index = Mathf.Clamp(_Index, 0, Capacity);

            return m_Master.GetChipPosition(m_Place, _Index);
        }

        public Quaternion ChipRotation(int _Index)
        {
            _Index = Mathf.Clamp(_Index, 0, Capacity);

            return m_Master.GetChipRotation(m_Place, _Index);
        }

        /// <summary>
        /// Removes entries while more than Capacity are held, then appends, so a full stack stays
        /// at Capacity + 1 entries. RemoveChip drops the last entry of the given type, not
        /// necessarily m_Types[i].
        /// </summary>
        public void AddChip(ChipType _ChipType)
        {
            for (int i = 0; m_Types.Count > Capacity && i < m_Types.Count; i++)
            {
                RemoveChip(m_Types[i]);
            }

            m_Types.Add(_ChipType);
            ChangeCollection();
        }

        /// <summary>
        /// m_LastActionTime is reset after ChangeCollection, which sets it, so no idle animation
        /// starts on an empty tray.
        /// </summary>
        public void Clear()
        {
            m_Types.Clear();
            UtilizeAnimChips();

            ChangeCollection();
            m_LastActionTime = 0;
        }

        /// <summary>
        /// Removes the topmost entry of _ChipType, or just the top entry on a single-color tray. If
        /// that type is not held, Refresh rebuilds the stack from the player's money instead.
        /// </summary>
        public void RemoveChip(ChipType _ChipType)
        {
            int index = -1;
            for (int i = m_Types.Count - 1; i > -1; i--)
            {
                if (m_Types[i] == _ChipType)
                {
                    index = i;
                    break;
                }
            }

            if (m_ChipColor > 0 && m_Types.Count > 0)
            {
                index = m_Types.Count - 1;
            }

            if (index > -1)
            {
                m_Types.RemoveAt(index);
            }
            else
            {
                Refresh();
            }

            ChangeCollection();
        }

        private int ChipsNum(ChipType _Type)
        {
            return m_Types.Count(_ChipType => _ChipType == _Type);
        }

        /// <summary>
        /// Counts red plus each of green, blue, yellow and purple whose cost is below _Money; when
        /// all four are cheaper, the result is 5.
        /// </summary>
        private int GetActualChipTypesForChange(long _Money)
        {
            int result = 1;

            if (m_ChipInfoProvider.GetChipCostByType(ChipType.Green) < _Money)
                result++;

            if (m_ChipInfoProvider.GetChipCostByType(ChipType.Blue) < _Money)
                result++;

            if (m_ChipInfoProvider.GetChipCostByType(ChipType.Yellow) < _Money)
                result++;

            if (m_ChipInfoProvider.GetChipCostByType(ChipType.Purple) < _Money)
                result++;

            return result;
        }

        /// <summary>
        /// Types are removed first, so the new chips' slot indices start at the remaining count and
        /// climb; ChipPosition clamps any index past Capacity onto the top slot.
        /// </summary>
        private List<Chip> RemoveChips(long _Amount, PlayerAvatar _Player, List<ChipType> _ChipTypes)
        {
            foreach (ChipType type in _ChipTypes)
            {
                RemoveChip(type);
            }

            List<Chip> chips = ChipUtils.CreateChips(this.m_ChipsFactory, _ChipTypes, _Player, _Amount, this.m_ChipScale);
            int index = this.m_Types.Count;
            foreach (Chip chip in chips)
            {
                chip.Position = ChipPosition(index);
                chip.Rotation = ChipRotation(index++);
                chip.AngleAxisUp = UnityEngine.Random.Range(0, 90);
            }

            return chips;
        }

        /// <summary>
        /// Drops animations before repainting, because animated chips show entries that may no
        /// longer exist.
        /// </summary>
        private void ChangeCollection()
        {
            m_LastActionTime = Time.time;

            UtilizeAnimChips();

            OnCollectionChanged();
        }

        /// <summary>
        /// Slots 1 up to animationsCount - 1 get colors, and the rest up to Capacity get -1. For
        /// example, with 6 entries and no animations, slots 1 to 4 are colored and slot 5 holds
        /// m_LastChip. With 2 animations, slots 1 and 2 are colored, slot 3 is m_LastChip, and
        /// slots 4 and 5 are animated. Slot 0 is left to m_FirstChip.
        /// </summary>
        private void OnCollectionChanged()
        {
            UpdateLastChips();

            if (m_Types.Count == 0)
            {
                m_Master.Clear(m_Place);
            }
            else
            {
                int animationsCount = Math.Max(1, m_Types.Count - m_Anims.Count - 1);
                for (int i = 1; i < animationsCount; i++)
                {
                    m_Master.SetChip(m_Place, i, GetColor(m_Types[i]));
                }

                for (int i = animationsCount; i <= Capacity; i++)
                {
                    m_Master.SetChip(m_Place, i, -1);
                }
            }
        }

        /// <summary>
        /// Keeps one real chip in step with entry _Index. An index outside the stack disposes the
        /// chip and nulls it. A missing chip, or one of the wrong type, is replaced by a new
        /// labeled chip worth one chip of that type. The ref parameter writes straight into the
        /// caller's field.
        /// </summary>
        private void UpdateRealChip(int _Index, ref Chip _Chip)
        {
            if (_Index < 0 || _Index > m_Types.Count - 1)
            {
                if (_Chip != null)
                {
                    _Chip.Utilize();
                    _Chip = null;
                }

                return;
            }

            ChipType curentType = m_Types[_Index];
            if (_Chip == null || _Chip.Type != curentType)
            {
                if (_Chip != null)
                {
                    _Chip.Utilize();
                }
                _Chip = m_ChipsFactory.InstantiateChip(curentType, m_ChipInfoProvider.GetChipCostByType(curentType), m_Player, m_ChipScale);
                _Chip.HasLabel = true;
            }

            _Chip.Position = ChipPosition(_Index);
            _Chip.Rotation = ChipRotation(_Index);
        }

        /// <summary>
        /// The last chip sits just below the animated ones; the first chip's label is cleared on
        /// every pass because UpdateRealChip labels new chips.
        /// </summary>
        private void UpdateLastChips()
        {
            UpdateRealChip(m_Types.Count - m_Anims.Count - 1, ref m_LastChip);
            UpdateRealChip(0, ref m_FirstChip);
            if (m_FirstChip != null)
            {
                m_FirstChip.HasLabel = false;
            }
        }

        /// <summary>
        /// Returns the tray's fixed color minus one when set, otherwise the type's enum value minus
        /// one, matching TrayMaster.SetChip(ChipType).
        /// </summary>
        private int GetColor(ChipType _ChipType)
        {
            if (m_ChipColor > 0)
            {
                return m_ChipColor - 1;
            }

            return (int)_ChipType - 1;
        }

        /// <summary>
        /// Animates the top m_Clips.Length entries only when the stack has more entries than clips,
        /// so slot 0 is never among them. For example, 6 entries and 2 clips animate indices 4 and
        /// 5, with the offset taken from slot 4.
        /// </summary>
        private void StartAnimations()
        {
            UtilizeAnimChips();

            if (m_Types.Count - 1 < m_Clips.Length)
            {
                return;
            }

            m_Anims = new List<AnimDesc>();

            Vector3 offset = ChipPosition(m_Types.Count - m_Clips.Length);
            Quaternion baseRotation = transform.rotation;
            for (int i = 0; i < m_Clips.Length; i++)
            {
                int index = m_Types.Count - m_Clips.Length + i;
                Chip chip = m_ChipsFactory.InstantiateChip(m_Types[index], m_ChipInfoProvider.GetChipCostByType(m_Types[index]), m_Player, m_ChipScale);
                chip.HasLabel = true;
                // Poses the chip at the clip's start and on its slot until the first Play.
                m_Clips[i].SampleAnimation(chip.gameObject, 0);
                m_Anims.Add(new AnimDesc(chip, m_Clips[i], offset, baseRotation, ChipRotation(index)));

                chip.Position = ChipPosition(index);
                chip.Rotation = ChipRotation(index);
            }
        }

        /// <summary>
        /// Finished animations are skipped but stay in m_Anims, so their chips hold the final pose
        /// and no new round starts until the next change.
        /// </summary>
        private void PlayAnimations()
        {
            foreach (AnimDesc anim in m_Anims)
            {
                if (anim.Finished == false)
                {
                    anim.Play();
                }
            }
        }

        private void UtilizeAnimChips()
        {
            foreach (AnimDesc anim in m_Anims)
            {
                anim.Chip.Utilize();
            }

            m_Anims.Clear();
        }

        /// <summary>
        /// Once ANIMATION_TIMEOUT has passed since the last change with no animations running,
        /// starts them and repaints so their slots leave the shader colors.
        /// </summary>
        private void LateUpdate()
        {
            if (m_Anims.Count < 1 && m_LastActionTime > 0)
            {
                if (Time.time - m_LastActionTime > ANIMATION_TIMEOUT)
                {
                    StartAnimations();
                    OnCollectionChanged();
                }
            }

            PlayAnimations();
        }

        private class AnimDesc
        {
            private AnimationClip Clip
            {
                get;
                set;
            }

            private Vector3 Offset
            {
                get;
                set;
            }

            private Quaternion BaseRotation
            {
                get;
                set;
            }

            private Quaternion Rotation
            {
                get;
                set;
            }

            private float StartTime
            {
                get;
                set;
            }

            public Chip Chip
            {
                get;
                private set;
            }

            public bool Finished
            {
                get;
                private set;
            }

            public AnimDesc(Chip _Chip, AnimationClip _Clip, Vector3 _Offset, Quaternion _BaseRotation, Quaternion _Rotation)
            {
                this.Chip = _Chip;
                Clip = _Clip;
                Offset = _Offset;
                BaseRotation = _BaseRotation;
                Rotation = _Rotation;
                StartTime = Time.time;
            }

            /// <summary>
            /// Samples the clip at the elapsed time, clamped to its length, then maps the pose the
            /// clip wrote into tray space. The position is rotated by the tray rotation and shifted
            /// to the first animated slot. The rotation gets a 90-degree tilt about X, the tray
            /// rotation, and delta, the slot's rotation relative to the tray.
            /// </summary>
            public void Play()
            {
                float time = Mathf.Clamp(Time.time - StartTime, 0.0f, Clip.length);
                Clip.SampleAnimation(this.Chip.gameObject, time);

                Quaternion delta = Quaternion.Inverse(BaseRotation) * Rotation;
                this.Chip.Position = Offset + BaseRotation * this.Chip.Position;
                this.Chip.Rotation = BaseRotation * (this.Chip.Rotation * Quaternion.AngleAxis(90, Vector3.right)) * delta;

                // Set once the clamped time reaches the clip length.
                Finished = Mathf.Approximately(time, Clip.length);
            }
        }
    }
}
