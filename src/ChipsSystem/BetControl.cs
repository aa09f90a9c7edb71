/*
 * Manages a panel of BetChip children. It tracks the selected chip type and forwards chip-creation
 * requests to BetsManager only while it is active. Init wires each chip's OnSelect and OnCreate,
 * hides the chips and stores Blue as the selection. SetActive plays the show or hide clip through
 * a coroutine. While that coroutine runs, no chip is highlighted and changes to Selected are only
 * stored. The stored selection is applied when showing finishes, and the chips are deactivated
 * when hiding finishes.
 */
using UnityEngine;

namespace ChipsSystem
{
    public class BetControl : MonoBehaviour
    {
        [SerializeField]
        private AnimationClip m_ShowAnimation;

        [SerializeField]
        private AnimationClip m_HideAnimation;

        [SerializeField]
        private AnimationClip m_GlowAnimation;

        private BetsManager m_BetsManager;
        private BetChip[] m_BetChips;
        private PlayerAvatar m_Player;
        /// <summary>
        /// The stored selection. It can differ from the highlighted chip while the panel is
        /// inactive or animating.
        /// </summary>
        private ChipType m_Selected;
        private IChipInfoProvider m_ChipInfo;
        private CollisionGroup m_CollisionGroup;
        private Coroutine m_Coroutine;

        public ChipType Selected
        {
            get
            {
                return m_Selected;
            }

            set
            {
                m_Selected = value;

                // While the panel is inactive or animating, the value is only stored; Animate's
                // finish callback applies it afterwards.
                if (IsActive && m_Coroutine == null)
                {
                    SetSelected(m_Selected);
                }
            }
        }

        public long Amount
        {
            // The cost of the selected chip type, looked up through the chip info provider.
            get { return m_ChipInfo.GetChipCostByType(Selected); }
        }

        public PlayerAvatar Player
        {
            get { return m_Player; }
        }

        public bool IsActive { get; private set; }

        public void Init(BetsManager _BetsManager, TouchScreen _Screen, GUICamera _Camera, IChipInfoProvider _ChipInfo, PlayerAvatar _Player)
        {
            m_BetsManager = _BetsManager;
            m_ChipInfo = _ChipInfo;
            m_Player = _Player;

            // By default GetComponentsInChildren skips inactive objects, so the chips must be
            // active when Init runs.
            m_BetChips = GetComponentsInChildren<BetChip>();
            
            foreach (BetChip chip in m_BetChips)
            {
                chip.Init(_Screen, _Camera, m_GlowAnimation, _ChipInfo);
                chip.OnSelect += SelectChip;
                chip.OnCreate += CreateChip;
            }

            EnableButtons(false);
            // IsActive is still false here, so this only stores Blue without highlighting a chip.
            Selected = ChipType.Blue;
        }

        public void SetActive(bool _Active)
        {
            // Repeating the current state does nothing, so the animation is not restarted.
            if (IsActive == _Active)
            {
                return;
            }

            IsActive = _Active;

            Animate(IsActive);
        }

        private void Awake()
        {
            m_CollisionGroup = GetComponentInChildren<CollisionGroup>();
        }

        private void EnableButtons(bool _Active)
        {
            foreach (BetChip chip in m_BetChips)
            {
                chip.gameObject.SetActive(_Active);
            }
        }

        private void Animate(bool _Show)
        {
            // Stops any running show or hide before a new one starts; m_Coroutine is then
            // replaced.
            StopAllCoroutines();

            AnimationClip clip = _Show ? m_ShowAnimation : m_HideAnimation;

            // The first callback clears the highlights and, when showing, activates the chips so
            // they are seen during the clip. The second samples the clip at phase times its
            // length; for example, phase 0.5 of a 0.4 s clip samples 0.2 s. The third clears
            // m_Coroutine and ends the state.
            m_Coroutine =
                StartCoroutine(Coroutines.Update(() =>
                                                 {
                                                     SetSelected(ChipType.Unknown);

                                                     if (_Show)
                                                     {
                                                         EnableButtons(true);
                                                     }
                                                 },
                                                 _Phase =>
                                                 {
                                                     clip.SampleAnimation(gameObject, clip.length * _Phase);
                                                 },
                                                 () =>
                                                 {
                                                     m_Coroutine = null;

                                                     if (_Show)
                                                     {
                                                         if (m_CollisionGroup != null)
                                                         {
                                                             // Invalidates the collision group once the chips
                                                             // reach their shown pose.
                                                             m_CollisionGroup.Invalidate();
                                                         }

                                                         // Applies the selection that was stored while
                                                         // animating.
                                                         SetSelected(Selected);
                                                     }
                                                     else
                                                     {
                                                         EnableButtons(false);
                                                     }
                                                 },
                                                 clip.length, -1f)
                );
        }

        private void SetSelected(ChipType _Type)
        {
            foreach (BetChip chip in m_BetChips)
            {
                // Highlights only the chips of the given type; Animate passes ChipType.Unknown to
                // clear every highlight.
                chip.Selected = chip.ChipType == _Type;
            }
        }

        /// <summary>
        /// Input from the chips is ignored while the panel is inactive, including during the hide
        /// animation.
        /// </summary>
        private void SelectChip(BetChip _Button)
        {
            if (IsActive)
            {
                Selected = _Button.ChipType;
            }
        }

        private void CreateChip(BetChip _Button, Vector2 _TouchedPoint)
        {
            if (IsActive)
            {
                m_BetsManager.OnCreateChip(_Button.ChipType, _Button.transform.position, GetChipRotation(), _TouchedPoint);
            }
        }

        private Quaternion GetChipRotation()
        {
            // Multiplying on the left turns the panel's rotation by 180 degrees about the world up
            // axis.
            return Quaternion.AngleAxis(180.0f, Vector3.up) * transform.rotation;
        }
    }
}
