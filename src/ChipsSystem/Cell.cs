/*
 * A table cell that owns one main chip stack, created on first use, and a list of stacks for won
 * chips. It also drives its renderer's highlight color and background texture alpha through timed
 * transitions. Setting a highlight or background first finishes any running transition at once,
 * then records a new from-to transition, and Update advances it each frame until its phase reaches
 * 1. Init must run before ChipStack or CreateWonChipStack, because the factory and stack settings
 * come from it. Won stacks remove themselves from the list through OnRemoved, and OnDestroy
 * utilizes every stack the cell holds.
 */
using UnityEngine;
using System.Collections.Generic;

namespace ChipsSystem
{
    public class Cell : MonoBehaviour
    {

        public enum CellHighlightType
        {
            NONE,
            WIN_GREEN,
            WIN_BLUE,
            CLICK,
            CLICK_DISABLED,
        };

        public enum CellBackgroundType
        {
            NONE,
            DISABLED
        };

        /// <summary>
        /// Stores both end states, the start time, the duration and the easing. Phase turns the
        /// time elapsed into an eased value between 0 and 1.
        /// </summary>
        private class AnimationTransition
        {
            private readonly System.Enum m_From;
            private readonly System.Enum m_To;
            private readonly float m_Duration;
            private readonly EaseFunction m_Function;
            private readonly float m_StartTIme;

            public AnimationTransition(System.Enum _From, System.Enum _To, float _Duration, EaseFunction _Function)
            {
                m_From = _From;
                m_To = _To;

                m_Duration = _Duration;
                m_Function = _Function;

                m_StartTIme = Time.time;
            }

            public float Phase
            {
                get
                {
                    // A duration of zero or less jumps straight to 1. For example, a duration of
                    // 0.3 with 0.15 elapsed gives 0.5 before easing.
                    var time = Mathf.Clamp01((m_Duration <= 0) ? 1 : (Time.time - m_StartTIme) / m_Duration);
                    return m_Function.Get(time);
                }
            }

            public System.Enum From
            {
                get { return m_From; }
            }

            public System.Enum To
            {
                get { return m_To; }
            }
        }

        private ChipsFactory m_ChipsFactory;
        private ChipStack m_ChipStack;
        private Vector3 m_Position;
        private Quaternion m_Rotation;
        private MeshRenderer m_Renderer;
        private IChipExchanger m_ChipExchanger;
        private int m_StackLimit;
        private float m_ChipScale;
        private ChipStack.GetLabelValue m_GetStackValue;
        private System.Comparison<Chip> m_StackChipsComparator;
        protected CellStyle m_CellStyle;
        private bool m_InputEnabled = true;

        private CellHighlightType m_HighlightType;
        private CellBackgroundType m_BackgroundType;

        private AnimationTransition m_HighlightTransition;
        private AnimationTransition m_BackgroundTransition;

        private readonly List<ChipStack> m_WonChipStacks = new List<ChipStack>();

        void OnDestroy()
        {
            // Won stacks are utilized first, then the main stack, but only if it was ever created.
            UtilizeAllWonStacks();

            if (m_ChipStack != null)
            {
                m_ChipStack.Utilize();
            }
        }

        void Update()
        {
            UpdateMaterial();
        }

        public Vector3 Position
        {
            get
            {
                return m_Position;
            }
        }

        public Quaternion Rotation
        {
            get
            {
                return m_Rotation;
            }
        }

        public bool InputEnabled
        {
            get
            {
                return m_InputEnabled;
            }
            set
            {
                m_InputEnabled = value;
            }
        }

        public CellBackgroundType BackgroundType
        {
            get
            {
                return m_BackgroundType;
            }
        }

        public CellHighlightType HighlightType
        {
            get
            {
                return m_HighlightType;
            }
        }

        public ChipStack ChipStack
        {
            get
            {
                // Created on first read with the settings from Init, so Init must already have
                // run.
                return m_ChipStack = m_ChipStack ?? m_ChipsFactory.InstantiateStack(transform, m_Position, m_Rotation, m_StackLimit, m_ChipExchanger, m_ChipScale, m_GetStackValue, m_StackChipsComparator);
            }
        }

        public IEnumerable<ChipStack> WonChipStacks
        {
            get { return m_WonChipStacks; }
        }

        public int WonChipStacksCount
        {
            get { return m_WonChipStacks.Count; }
        }

        public virtual void Init(ChipsFactory _ChipsFactory, MeshRenderer _Renderer, Vector3 _Posiiton, Quaternion _Rotation, IChipExchanger _ChipExchanger, int _StackLimit, float _ChipScale, CellStyle _Style, ChipStack.GetLabelValue _GetStackValue = null, System.Comparison<Chip> _StackChipsComparator = null)
        {
            m_ChipsFactory = _ChipsFactory;
            m_Renderer = _Renderer;
            m_Position = _Posiiton;
            m_Rotation = _Rotation;
            m_ChipExchanger = _ChipExchanger;
            m_StackLimit = _StackLimit;
            m_ChipScale = _ChipScale;
            m_CellStyle = _Style;
            m_GetStackValue = _GetStackValue;
            m_StackChipsComparator = _StackChipsComparator;
        }

        public ChipStack CreateWonChipStack()
        {

            // The index is the current count, so an override of the position and rotation can
            // place each won stack differently. The base versions put them all at the cell's own
            // position and rotation.
            var index = WonChipStacksCount;
            var position = GetWinStackPostion(index);
            var rotation = GetWinStackRotation(index);
            var stack = m_ChipsFactory.InstantiateStack(transform, position, rotation, m_StackLimit, m_ChipExchanger, m_ChipScale, null, null);
            // This subscription lets the list drop the stack when it is removed elsewhere.
            stack.OnRemoved += OnChipStackRemoved;

            m_WonChipStacks.Add(stack);
            return stack;
        }

        public ChipStack GetWonChipStack(int _Index)
        {
            // Indices past the end return null.
            if (m_WonChipStacks.Count <= _Index)
            {
                return null;
            }

            return m_WonChipStacks[_Index];
        }

        public void UtilizeAllWonStacks()
        {
            // Loops over a copy, because utilizing a stack can raise OnRemoved, which removes it
            // from m_WonChipStacks.
            var wonStacks = new List<ChipStack>(m_WonChipStacks);

            foreach (var stack in wonStacks)
            {
                if (stack != null)
                {
                    stack.Utilize();
                }
            }

            // The list is emptied whether or not removal events fired.
            m_WonChipStacks.Clear();
        }

        public void SetHighlightType(CellHighlightType _CellHighlightType, float _Duration = 0f)
        {
            SetHighlightType(_CellHighlightType, _Duration, EaseFunction.EaseInOut);
        }

        public void SetBackgroundType(CellBackgroundType _CellBackgroundType, float _Duration = 0f)
        {
            SetBackgroundType(_CellBackgroundType, _Duration, EaseFunction.EaseInOut);
        }

        public void SetHighlightType(CellHighlightType _HighlightType, float _Duration, EaseFunction _Function)
        {
            StopHighlightTransition();
            // The transition reads the old type as its start, so the field is updated only
            // afterwards.
            m_HighlightTransition = new AnimationTransition(m_HighlightType, _HighlightType, _Duration, _Function);
            m_HighlightType = _HighlightType;
            UpdateMaterial();
        }

        protected virtual Vector3 GetWinStackPostion(int _Index)
        {
            return Position;
        }

        protected virtual Quaternion GetWinStackRotation(int _Index)
        {
            return Rotation;
        }

        private void SetBackgroundType(CellBackgroundType _BackgroundType, float _Duration, EaseFunction _Function)
        {
            StopBackgroundTransition();
            m_BackgroundTransition = new AnimationTransition(m_BackgroundType, _BackgroundType, _Duration, _Function);
            m_BackgroundType = _BackgroundType;
            UpdateMaterial();
        }

        protected virtual void UpdateMaterialHighlight(MeshRenderer _MeshRenderer, CellHighlightType _HighlightFrom, CellHighlightType _HighlightTo, float _Phase)
        {

            var colorFrom = m_CellStyle.GetHighlightColorByType(_HighlightFrom);
            var colorTo = m_CellStyle.GetHighlightColorByType(_HighlightTo);

            // A fully transparent end takes the RGB of the other end, so the fade changes only
            // alpha. Fading from transparent to opaque green fades green in from alpha 0.
            if (Mathf.Approximately(colorTo.a, 0))
            {
                colorTo = new Color(colorFrom.r, colorFrom.g, colorFrom.b, colorTo.a);
            }

            if (Mathf.Approximately(colorFrom.a, 0))
            {
                colorFrom = new Color(colorTo.r, colorTo.g, colorTo.b, colorFrom.a);
            }

            var color = Color.Lerp(colorFrom, colorTo, _Phase);

            _MeshRenderer.material.color = color;
            // The renderer is turned off whenever the blended color is invisible.
            _MeshRenderer.enabled = !Mathf.Approximately(color.a, 0);

        }

        protected virtual void UpdateMaterialBackground(MeshRenderer _MeshRenderer, CellBackgroundType _BackgroundTo, float _Phase)
        {
            // A DISABLED target raises _TexAlpha from 0 to 1 as the phase grows. Any other target
            // lowers it from 1 to 0.
            _MeshRenderer.material.SetFloat("_TexAlpha", (_BackgroundTo == CellBackgroundType.DISABLED) ? _Phase : 1 - _Phase);
        }

        private void OnChipStackRemoved(ChipStack _Stack)
        {
            if (_Stack == null)
            {
                return;
            }

            // Unsubscribes so this handler runs only once for each stack.
            _Stack.OnRemoved -= OnChipStackRemoved;

            if (m_WonChipStacks.Contains(_Stack))
            {
                m_WonChipStacks.Remove(_Stack);
            }
        }

        private void StopHighlightTransition()
        {
            if (m_HighlightTransition != null)
            {
                // Jumps to the end state, so an interrupted transition never leaves a color
                // halfway between its two ends.
                UpdateMaterialHighlight(m_Renderer, (CellHighlightType)m_HighlightTransition.From, (CellHighlightType)m_HighlightTransition.To, 1f);
                m_HighlightTransition = null;
            }
        }

        private void StopBackgroundTransition()
        {
            if (m_BackgroundTransition != null)
            {
                UpdateMaterialBackground(m_Renderer, (CellBackgroundType)m_BackgroundTransition.To, 1f);
                m_BackgroundTransition = null;
            }
        }

        private void UpdateMaterial()
        {
            if (m_HighlightTransition != null)
            {
                UpdateMaterialHighlight(m_Renderer, (CellHighlightType)m_HighlightTransition.From, (CellHighlightType)m_HighlightTransition.To, m_HighlightTransition.Phase);
                // A transition is dropped once its phase reaches 1, after its final frame has been
                // applied.
                if (Mathf.Approximately(1f, m_HighlightTransition.Phase))
                {
                    m_HighlightTransition = null;
                }
            }

            if (m_BackgroundTransition != null)
            {
                UpdateMaterialBackground(m_Renderer, (CellBackgroundType)m_BackgroundTransition.To, m_BackgroundTransition.Phase);
                if (Mathf.Approximately(1f, m_BackgroundTransition.Phase))
                {
                    m_BackgroundTransition = null;
                }
            }
        }
    }
}
