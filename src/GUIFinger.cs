/*
 * Animates a tutorial finger sprite and its shadow so the finger moves to a point and taps it a
 * set number of times. Tap resets the tap state and builds a fresh FSMGraph from the nested
 * transition classes, running from INIT through touch-down and touch-up to FINISH. Unity's Update
 * then steps that graph each frame while the finger node is active. The transitions read the
 * shared m_TapCrd through the CurrentTargetPos delegate, so CheckTapTarget and ReTap can retarget
 * a move in flight. Each completed tap runs OnTapCompletion, which picks the next step from
 * m_TapCounter and m_TapCount, while the small controller classes tween alpha, offset or scale
 * against Time.time and report when they reach their end value.
 */
using System;
using UnityEngine;

/// GUI finger class.
public class GUIFinger : UINode {

	// Constants

    private const float TAP_FINGER_SCALE_FACTOR = 0.9f;
    private const float TAP_SHADOW_SCALE_FACTOR = 0.7f;
    /// <summary>
    /// Duration in seconds of each touch-down and touch-up tween; TouchDown and TouchUp also pass
    /// it as the shadow's dimmed alpha.
    /// </summary>
    private const float TOUCH_DOWN_SPEED = 0.3f;
    /// <summary>
    /// Horizontal shadow shift per tap: TouchDown negates it, moving the shadow by +32 in x, and
    /// TouchUp applies it as is, so a full tap brings the shadow back to where it started.
    /// </summary>
    private const float SHADOW_OFFSET_X = -32f;
    private const float SHADOW_OFFSET_Y = 0f;

    /// <summary>
    /// Child IDs that TouchDown and TouchUp look up under the finger node with transform.Find, so
    /// they must match the names given in Create.
    /// </summary>
    private const string FINGER_IMG_NODE_ID = "finger_img";
    private const string FINGER_SHADOW_NODE_ID = "finger_shadow";

	// Variables

    private UIImage m_FingerNode;
	
	/// <summary>
	/// Rebuilt on each Tap and null until the first one, which keeps Update and Disappear from
	/// acting before then.
	/// </summary>
	private FSMGraph m_Graph;

    /// <summary>
    /// Taps requested for this run; ReTap raises it by one.
    /// </summary>
    private int m_TapCount;

    private Action m_OnTouchDownCallback;
    private Action m_MoveStartCallback;
    private Action m_OnAnimationFinished;

    /// <summary>
    /// Current tap target in offset space; the move transitions read it each frame through
    /// CurrentTargetPos.
    /// </summary>
    private Vector2 m_TapCrd;
    /// <summary>
    /// Taps completed so far, counted up by OnTapCompletion and reset to zero by Tap.
    /// </summary>
    private int m_TapCounter;
    private bool m_LeftHand;

	// Static Interface

    public static GUIFinger Instantiate(UINode _Group) {
        // static GUI instanciator
        GUIFinger Result = UITools.CreateObject<GUIFinger>(_Group, "Finger");
        Result.Create();
        return Result;
    }

    private UIStyle FingerStyle {
        get {
            return UIRender.GetStyle("tutorial_roulette_finger");  
        }
    }

    private UIStyle ShadowStyle {
        get {
            return UIRender.GetStyle("tutorial_finger_shadow");
        }
    }

    /// <summary>
    /// Works out to the finger sprite's width and height, used for the root node and both child
    /// images.
    /// </summary>
    private Vector2 Size {
        get {
            return new Vector2(FingerStyle.SpriteSize.width / FingerStyle.SpriteSize.height * FingerStyle.SpriteSize.height,
                FingerStyle.SpriteSize.height);
        }
    }

    /// <summary>
    /// False before the first Tap, after Hide, and after FinishTrans hides the node, so Update
    /// stops stepping the graph in each of those states.
    /// </summary>
    public bool InProgress {
        get {
            return m_Graph != null && m_FingerNode.gameObject.activeSelf;
        }
    }

    public Vector2 CurrentTarget {
        get {
            return this.CurrentTargetPos();
        }
    }

    /// <summary>
    /// Both offsets are negative: a quarter of the width in x and a twentieth of it in y, so a
    /// 100-unit-wide sprite gives (-25, -5).
    /// </summary>
    public Vector2 FingerImageOffset {
        get {
            return new Vector2(-Size.x * 0.25f, -Size.x * 0.05f);
        }
    }

    public bool LeftHand {
        get {
		    return m_LeftHand;
	    }
        // Mirrors the finger through the sign of the container's x scale. Taking Abs first ties
        // the sign to the flag whatever the scale was before, and the early return skips the work
        // when the flag is unchanged.
        set {
            if (m_LeftHand == value) {
                return;
            }
		    
            m_LeftHand = value;
            
            var scale = m_FingerNode.transform.localScale;
            scale = new Vector3(Mathf.Abs(scale.x) * (m_LeftHand ? -1 : 1), scale.y, scale.z);
            m_FingerNode.transform.localScale = scale;
        }
    }

	// Functionality

    public void CheckTapTarget(Vector2 _TapCrd) {
        int remainingTaps = m_TapCount - m_TapCounter;
        
        if (InProgress == true) {
            if ((m_TapCrd - _TapCrd).magnitude > 1f && remainingTaps > 0) {
                m_TapCrd = _TapCrd;
            }
        }
    }

    public void ReTap() {
        ReTap(this.CurrentTarget);
    }

    /// <summary>
    /// Adds one more tap to the run and moves the graph on. If more than one tap remains, it goes
    /// to MOVE_NEW_POSITION when the point differs from the current target by over a unit and to
    /// TAP otherwise; with one or none left it goes to FINISH. The moved test has to run before
    /// m_TapCrd is overwritten, because CurrentTarget reads m_TapCrd. For example, with 3 taps
    /// requested and 1 done, the count becomes 4, three remain, and a shifted point picks
    /// MOVE_NEW_POSITION.
    /// </summary>
    public void ReTap(Vector2 _NewTapCrd) {
        if (InProgress) {
            m_TapCount += 1;

            var remainingTaps = m_TapCount - m_TapCounter;
            var moved = (CurrentTarget - _NewTapCrd).magnitude > 1f;
            m_TapCrd = _NewTapCrd;
            
            m_Graph.Goto(remainingTaps > 1
                ? moved ? TapSteps.MOVE_NEW_POSITION : TapSteps.TAP
                : TapSteps.FINISH);
        }
    }

    /// <summary>
    /// Starts a new run. The callbacks and counters are stored before InitGraphMap because the
    /// transitions capture them when they are built. With _Appear false the graph starts at
    /// MOVE_NEW_POSITION, so the finger slides from its current offset instead of fading in, and a
    /// _TapCount of one or less heads straight for FINISH. The closing Update steps the graph once
    /// right away instead of waiting for the next frame.
    /// </summary>
    public void Tap(Action _OnTouchDown, Action _MoveStartCallback, Action _OnAnimationFinished,
            Vector2 _TapCrd, int _TapCount, bool _Appear = true, bool _Disappear = true) {
        // Stops any coroutines running on the finger node before it is reused.
        m_FingerNode.StopAllCoroutines();

        m_FingerNode.gameObject.SetActive(true);

        m_TapCount = _TapCount;
        m_TapCounter = 0;
        m_OnTouchDownCallback = _OnTouchDown;
        m_OnAnimationFinished = _OnAnimationFinished;
        m_MoveStartCallback = _MoveStartCallback;
        m_TapCrd = _TapCrd;

        this.InitGraphMap(_Disappear);
        m_Graph.Init(_Appear ? TapSteps.INIT : TapSteps.MOVE_NEW_POSITION);
        m_Graph.Goto(m_TapCount > 1 ? TapSteps.TAP : TapSteps.FINISH);

        m_Graph.Update();
    }

    public void Hide() {
        m_FingerNode.gameObject.SetActive(false);    
    }

    /// <summary>
    /// Asks the graph for FINISH; does nothing before the first Tap, while the graph is still null.
    /// </summary>
    public void Disappear() {
        if (m_Graph != null) {
            m_Graph.Goto(TapSteps.FINISH);
        }
    }

	// Internal Logic
	
    private void Update() {
        if (m_Graph != null && InProgress) {
            m_Graph.Update();
        }
    }

    private Vector2 CurrentTargetPos() {
        return m_TapCrd;    
    }

    /// <summary>
    /// Registers each transition by its from and to steps: INIT to APPEAR_AND_MOVE_TO_TAP_POINT to
    /// TOUCH_DOWN to TOUCH_UP to TAP. From TAP the graph can go back to TOUCH_DOWN, on to DISAPPEAR
    /// or FINISH, or to MOVE_NEW_POSITION, which leads back to TOUCH_DOWN. The target is passed as
    /// a delegate rather than a value, so the move transitions see later changes to m_TapCrd.
    /// </summary>
    private void InitGraphMap(bool _Disappear) {
        m_Graph = new FSMGraph();
        m_Graph.CreateSingleLine(new InitTrans(m_FingerNode), false);
        m_Graph.CreateSingleLine(new MoveAndAppearTrans(m_FingerNode, CurrentTargetPos), false);
        m_Graph.CreateSingleLine(new TouchDown(m_FingerNode), false);
        m_Graph.CreateSingleLine(new TouchUp(m_FingerNode, OnTouchDown), false);
        m_Graph.CreateSingleLine(new MoveNewPositionTrans(m_FingerNode, CurrentTargetPos, m_MoveStartCallback), false);
        m_Graph.CreateSingleLine(new TapCompletedTransaction(m_FingerNode, TapSteps.TOUCH_DOWN, OnTapCompletion), false);
        // Without _Disappear the TAP exit goes straight to FINISH and no DisappearTrans is
        // registered, so the finger stays visible when the run ends.
        m_Graph.CreateSingleLine(new TapCompletedTransaction(m_FingerNode, _Disappear ? TapSteps.DISAPPEAR : TapSteps.FINISH, OnTapCompletion), false);
        m_Graph.CreateSingleLine(new TapCompletedTransaction(m_FingerNode, TapSteps.MOVE_NEW_POSITION, OnTapCompletion), false);
        
        if (_Disappear) {
            m_Graph.CreateSingleLine(new DisappearTrans(m_FingerNode), false);
        }
        m_Graph.CreateSingleLine(new FinishTrans(m_FingerNode, _Disappear, m_OnAnimationFinished), false);
    }

    /// <summary>
    /// Builds the root at the sprite's size, then an empty container, then the shadow and image
    /// children, both shifted by FingerImageOffset.
    /// </summary>
    private void Create() {
        Create(new Rect(0, 0, Size.x, Size.y));     
        m_FingerNode = UIImage.Create(this, "finger_node", new Rect(0, 0, 0, 0), UIStyle.none);
        UIImage FingerShadow = UIImage.Create(m_FingerNode, FINGER_SHADOW_NODE_ID, new Rect(0, 0, Size.x, Size.y), ShadowStyle);
        UIImage FingerImg = UIImage.Create(m_FingerNode, FINGER_IMG_NODE_ID, new Rect(0, 0, Size.x, Size.y), FingerStyle);


        FingerShadow.Offset = this.FingerImageOffset;
        FingerImg.Offset = this.FingerImageOffset;

        // Rotates the image by -45 degrees and the shadow by -25 degrees around the container's
        // position, so the shadow sits at a different angle from the finger.
        float deltaAngle = -45f;
        FingerShadow.transform.RotateAround(m_FingerNode.transform.position, new Vector3(0, 0, 1), deltaAngle + 20);
        FingerImg.transform.RotateAround(m_FingerNode.transform.position, new Vector3(0,0,1), deltaAngle);

        // Starts hidden, so InProgress stays false until Tap activates the node.
        m_FingerNode.gameObject.SetActive(false);
    }

    private void OnTouchDown() {
        if (m_OnTouchDownCallback != null) {
            m_OnTouchDownCallback();
        }
    }

    /// <summary>
    /// Counts a finished tap and picks the next step. With 3 taps, the first completion gives 1, so
    /// the graph goes to TAP; the second gives 2, which equals 3 - 1, so it goes to FINISH. Once
    /// the counter reaches the count, no step is requested.
    /// </summary>
    private void OnTapCompletion() {
        m_TapCounter += 1;
        if (m_TapCounter < m_TapCount) {
            if (m_TapCounter == (m_TapCount-1)) {
                m_Graph.Goto(TapSteps.FINISH);
            } else {
                m_Graph.Goto(TapSteps.TAP);
            }
        }
    }

	// Internal types
          
    private enum TapSteps {
        INIT = 0,
        APPEAR_AND_MOVE_TO_TAP_POINT = 1,
        TOUCH_DOWN = 2,
        TOUCH_UP = 3,
        TAP = 4,
        MOVE_NEW_POSITION = 5,
        DISAPPEAR = 6,
        FINISH = 7
    }

    /// <summary>
    /// Base for every transition here, holding the finger container they animate.
    /// </summary>
    private class FingerTransition : FSMTransition {
        protected UIImage m_FingerNode;

        protected FingerTransition(TapSteps _From, TapSteps _To, UIImage _FingerNode) : base(_From, _To) {
            m_FingerNode = _FingerNode;
        }
    }

    #region Transitions

    private class InitTrans : GUIFinger.FingerTransition {
        public InitTrans(UIImage _FingerNode)
            : base(TapSteps.INIT, TapSteps.APPEAR_AND_MOVE_TO_TAP_POINT, _FingerNode) {
        }

        /// <summary>
        /// Sets the finger's alpha to zero so the next step can fade it in.
        /// </summary>
        public override void OnStart(Enum _Target) {
            m_FingerNode.SetAlpha(0);
        }
    }

    private class MoveAndAppearTrans : GUIFinger.FingerTransition {
        public delegate Vector2 TargetCrdDelegate();

        private TargetCrdDelegate m_TargetHandler;

        private MoveTransactionController m_Move;
        private FadeTransactionController m_Fade;
        private Vector2 m_From;
        private Vector2 m_CurrentTarget;
        private float m_StartTime;

		private const float MOVE_TIME = 0.4f;

        public MoveAndAppearTrans(UIImage _FingerNode, TargetCrdDelegate _TargetHandler)
            : base(TapSteps.APPEAR_AND_MOVE_TO_TAP_POINT, TapSteps.TOUCH_DOWN, _FingerNode) {
            
			m_TargetHandler = _TargetHandler;
        }

        /// <summary>
        /// Starts the finger 40 units off the target in y, then moves it and fades it in together
        /// over MOVE_TIME, 0.4 seconds.
        /// </summary>
        public override void OnStart(Enum _Target) {
            m_CurrentTarget = m_TargetHandler();
            m_From = m_CurrentTarget + new Vector2(0, 40);
            m_Move = new MoveTransactionController(m_FingerNode, m_From, m_CurrentTarget, MoveAndAppearTrans.MOVE_TIME);
            m_Fade = new FadeTransactionController(m_FingerNode, 0, 1, MoveAndAppearTrans.MOVE_TIME);
            m_StartTime = Time.time;
            m_Move.OnStart();
            m_Fade.OnStart();
        }

        public override bool OnUpdate(Enum _Target) {
            // When the target moves by over a unit, the old tween is stepped first so the
            // container's offset is current. A new move then starts from there with only the time
            // left, so the move still ends together with the fade. Past 0.4 s that time is zero or
            // negative and the move snaps to the target.
            if ((m_TargetHandler() - m_CurrentTarget).magnitude > 1f) {
                m_Move.OnUpdate();
                m_CurrentTarget = m_TargetHandler();
                m_From = m_FingerNode.Offset;
                
                float fadeTimeDelta = MoveAndAppearTrans.MOVE_TIME - (Time.time - m_StartTime);
                
                m_FingerNode.StopAllCoroutines();
                m_Move = new MoveTransactionController(m_FingerNode, m_From, m_CurrentTarget, fadeTimeDelta);
                m_Move.OnStart();
            }

            // Both controllers are updated before their results are combined, because && would
            // skip the fade whenever the move returned false.
            bool IsThereBug = m_Move.OnUpdate();
            bool Result = m_Fade.OnUpdate();

            return IsThereBug && Result;
        }
    }

    class TouchDown : GUIFinger.FingerTransition {
        private ScaleTransactionController m_FingerImgScale;
        private ScaleTransactionController m_FingerShadowScale;
        private MoveTransactionController m_ShadowMove;
        private FadeTransactionController m_FadeShadow;

        private UINode m_Img;
        private UINode m_Shadow;

        public TouchDown(UIImage _FingerNode)
            : base(TapSteps.TOUCH_DOWN, TapSteps.TOUCH_UP, _FingerNode) {
        }

        public override void OnStart(Enum _Target) {
            m_Img = m_FingerNode.transform.Find(FINGER_IMG_NODE_ID).GetComponent<UINode>();
            m_Shadow = m_FingerNode.transform.Find(FINGER_SHADOW_NODE_ID).GetComponent<UINode>();

            // Presses the finger down over 0.3 s: the image scales to 0.9, the shadow to 0.7, and
            // the shadow moves +32 in x while its alpha drops from 1 to 0.3.
            m_FingerImgScale = new ScaleTransactionController(m_Img, Vector2.one, TAP_FINGER_SCALE_FACTOR * Vector2.one, TOUCH_DOWN_SPEED);
            m_FingerShadowScale = new ScaleTransactionController(m_Shadow, Vector2.one, TAP_SHADOW_SCALE_FACTOR * Vector2.one, TOUCH_DOWN_SPEED);
            m_ShadowMove = new MoveTransactionController(m_Shadow, m_Shadow.Offset, m_Shadow.Offset + new Vector2(-SHADOW_OFFSET_X, -SHADOW_OFFSET_Y), TOUCH_DOWN_SPEED);
            m_FadeShadow = new FadeTransactionController(m_Shadow, 1, TOUCH_DOWN_SPEED, TOUCH_DOWN_SPEED);

            m_FingerImgScale.OnStart();
            m_FingerShadowScale.OnStart();
            m_ShadowMove.OnStart();
            m_FadeShadow.OnStart();
        }

        /// <summary>
        /// Every controller is stepped each frame before the results are combined, so none stalls
        /// while another finishes; the step ends when all four are done.
        /// </summary>
        public override bool OnUpdate(Enum _Target) {
            bool Res1 = m_FingerImgScale.OnUpdate();
            bool Res2 = m_FingerShadowScale.OnUpdate();
            bool Res3 = m_ShadowMove.OnUpdate();
            bool Res4 = m_FadeShadow.OnUpdate();
            return Res1 && Res2 && Res3 && Res4;
        }
    }

    class TouchUp : GUIFinger.FingerTransition {
        private ScaleTransactionController m_FingerImgScale;
        private ScaleTransactionController m_FingerShadowScale;
        private MoveTransactionController m_ShadowMove;
        private FadeTransactionController m_FadeShadow;

        private UINode m_Img;
        private UINode m_Shadow;

        private Action m_Callback;

        public TouchUp(UIImage _FingerNode, Action _Callback)
            : base(TapSteps.TOUCH_UP, TapSteps.TAP, _FingerNode) {
            m_Callback = _Callback;
        }

        public override void OnStart(Enum _Target) {
            m_Img = m_FingerNode.transform.Find(FINGER_IMG_NODE_ID).GetComponent<UINode>();
            m_Shadow = m_FingerNode.transform.Find(FINGER_SHADOW_NODE_ID).GetComponent<UINode>();

            // Undoes TouchDown over the same 0.3 s: both scales return to 1, the shadow shifts -32
            // in x, and its alpha goes from 0.3 back to 1.
            m_FingerImgScale = new ScaleTransactionController(m_Img, TAP_FINGER_SCALE_FACTOR * Vector2.one, Vector2.one, TOUCH_DOWN_SPEED);
            m_FingerShadowScale = new ScaleTransactionController(m_Shadow, TAP_SHADOW_SCALE_FACTOR * Vector2.one, Vector2.one, TOUCH_DOWN_SPEED);
            m_ShadowMove = new MoveTransactionController(m_Shadow, m_Shadow.Offset, m_Shadow.Offset + new Vector2(SHADOW_OFFSET_X, SHADOW_OFFSET_Y), TOUCH_DOWN_SPEED);
            m_FadeShadow = new FadeTransactionController(m_Shadow, TOUCH_DOWN_SPEED, 1, TOUCH_DOWN_SPEED);

            m_FingerImgScale.OnStart();
            m_FingerShadowScale.OnStart();
            m_ShadowMove.OnStart();
            m_FadeShadow.OnStart();

            // Runs GUIFinger.OnTouchDown at the start of the release, which calls the caller's
            // touch-down callback.
            if (m_Callback != null) {
                m_Callback();
            }
        }

        public override bool OnUpdate(Enum _Target) {
            bool res1 = m_FingerImgScale.OnUpdate();
            bool res2 = m_FingerShadowScale.OnUpdate();
            bool res3 = m_ShadowMove.OnUpdate();
            bool res4 = m_FadeShadow.OnUpdate();
            return res1 && res2 && res3 && res4;
        }
    }
        
    #region Functional Controllers

    // Segment controller for Fade transition    
    class FadeTransactionController {
        private float m_FromAlpha;
        private float m_ToAlpha;
        private float m_CurrAlpha;

        private float m_Time;

        private UINode m_FingerImg;

        private float m_StartTime;

        public FadeTransactionController(UINode _FingerImg, float _FromAlpha, float _ToAlpha, float _Time) {
            m_FromAlpha = _FromAlpha;
            m_ToAlpha = _ToAlpha;
            m_CurrAlpha = m_FromAlpha;

            m_Time = _Time;
            

            m_FingerImg = _FingerImg;
        }

        public void OnStart() {
            m_StartTime = Time.time;
            m_FingerImg.SetAlpha(m_FromAlpha);
        }

        /// <summary>
        /// Alpha is linear in elapsed time, so fading from 0 to 1 over 0.4 s gives 0.25 at 0.1 s. A
        /// zero duration, or elapsed time at or past the end, sets the end value exactly, which is
        /// what makes the equality check return true.
        /// </summary>
        public bool OnUpdate() {
            float Uptime = Time.time - m_StartTime;
            m_CurrAlpha = !Mathf.Approximately(0f, m_Time) && ((Uptime) < m_Time) ? Mathf.Lerp(m_FromAlpha, m_ToAlpha, Mathf.Lerp(0, 1, (Uptime)/m_Time)) : m_ToAlpha;
            m_FingerImg.SetAlpha(m_CurrAlpha);
            return m_CurrAlpha == m_ToAlpha;
        }
    }

    // Segment controller for Move transition    
    class MoveTransactionController {
        
        private Vector2 m_FromPos;
        private Vector2 m_ToPos;

        private float m_Time;

        private UINode m_FingerImg;

        private Vector2 m_CurrPos;
        private float m_StartTime;

        public MoveTransactionController(UINode _FingerImg, Vector2 _FromPos, Vector2 _ToPos, float _Time) {
            m_FromPos = _FromPos;
            m_ToPos = _ToPos;
            m_CurrPos = m_FromPos;

            m_Time = _Time;

            m_FingerImg = _FingerImg;
        }

        public void OnStart() {
            m_StartTime = Time.time;
            // First update
            m_FingerImg.Offset = m_FromPos;
        }

        /// <summary>
        /// Uses the same scheme as the fade for the offset: a linear tween, then the exact end
        /// offset once time is up or when the duration is zero, and true once that offset is set.
        /// </summary>
        public bool OnUpdate() {
            float Uptime = Time.time - m_StartTime;
            m_CurrPos = !Mathf.Approximately(0f, m_Time) && ((Uptime) < m_Time) ? Vector2.Lerp(m_FromPos, m_ToPos, Mathf.Lerp(0, 1, (Uptime)/m_Time)) : m_ToPos;
            m_FingerImg.Offset = m_CurrPos;
            return m_CurrPos == m_ToPos;
        }
    }

    // Segment controller for Scale transition    
    class ScaleTransactionController {

        private Vector3 m_FromScale;
        private Vector3 m_ToScale;

        private float m_Time;

        private UINode m_FingerImg;
        private float m_StartTime;

        public ScaleTransactionController(UINode _FingerImg, Vector2 _FromScale, Vector2 _ToScale, float _Time) {
            // Z is fixed at 1, so only x and y are tweened.
            m_FromScale = new Vector3(_FromScale.x, _FromScale.y, 1.0f);
            m_ToScale = new Vector3(_ToScale.x, _ToScale.y, 1.0f);

            m_Time = _Time;

            m_FingerImg = _FingerImg;
        }

        public void OnStart() {
            // First update
            m_FingerImg.transform.localScale = m_FromScale;
            m_StartTime = Time.time;
        }

        /// <summary>
        /// Uses the same timing scheme as the other controllers, applied to localScale.
        /// </summary>
        public bool OnUpdate() {
            float Uptime = Time.time - m_StartTime;
            Vector3 currScale = !Mathf.Approximately(0f, m_Time) && (Uptime < m_Time) ? Vector3.Lerp(m_FromScale, m_ToScale, Mathf.Lerp(0, 1, (Uptime)/m_Time)) : m_ToScale;
            m_FingerImg.transform.localScale = currScale;
            return currScale == m_ToScale;
        }
    }

    #endregion

    #endregion

    #region SecondMap
    class TapCompletedTransaction : GUIFinger.FingerTransition {

        private Action m_Callback;
        /// <summary>
        /// Every instance leaves TAP. The three made in InitGraphMap differ only in the step they
        /// lead to, and each calls OnTapCompletion as it starts.
        /// </summary>
        public TapCompletedTransaction(UIImage _FingerNode, TapSteps _To, Action _Callback)
            : base(TapSteps.TAP, _To, _FingerNode) {
            m_Callback = _Callback;
        }

        public override void OnStart(Enum _Target) {
            if (m_Callback != null) {
                m_Callback();
            }
        }
    }

    class MoveNewPositionTrans : GUIFinger.FingerTransition {
        public delegate Vector2 TargetCrdDelegate();

        private TargetCrdDelegate m_TargetHandler;

        private MoveTransactionController m_Move;
        private Vector2 m_From;
        private Vector2 m_CurrentTarget;

        private Action m_MoveStartCallback;

        private const float MOVE_SPEED = 350f;

        public MoveNewPositionTrans(UIImage _FingerNode, TargetCrdDelegate _TargetHandler, Action _MoveStartCallback)
            : base(TapSteps.MOVE_NEW_POSITION, TapSteps.TOUCH_DOWN, _FingerNode) {
            
			m_TargetHandler = _TargetHandler;
            m_MoveStartCallback = _MoveStartCallback;
        }

        public override void OnStart(Enum _Target) {
            m_From = m_FingerNode.Offset;
            m_CurrentTarget = m_TargetHandler();
            
            // Move time is distance divided by 350 units per second, so a 175-unit move takes 0.5
            // s; a zero distance gives zero time, which snaps the finger to the target.
            float moveTime = (m_CurrentTarget - m_From).magnitude / MoveNewPositionTrans.MOVE_SPEED;
            m_Move = new MoveTransactionController(m_FingerNode, m_From, m_CurrentTarget, moveTime);
            m_Move.OnStart();
            
            // Runs after the tween has set its start offset.
            if (m_MoveStartCallback != null) {
                m_MoveStartCallback();
            }
        }

        public override bool OnUpdate(Enum _Target) {
            // On retarget the old tween is stepped first, then a new one starts from the current
            // offset, with its time recomputed at the same speed.
            if ((m_TargetHandler() - m_CurrentTarget).magnitude > 1f) {
                m_Move.OnUpdate();
                m_CurrentTarget = m_TargetHandler();
                m_From = m_FingerNode.Offset;
                
                float moveTimeDelta = (m_CurrentTarget - m_From).magnitude / MOVE_SPEED;
                
                m_FingerNode.StopAllCoroutines();
                m_Move = new MoveTransactionController(m_FingerNode, m_From, m_CurrentTarget, moveTimeDelta);
                m_Move.OnStart();
            }

            return m_Move.OnUpdate();
        }
    }

    class DisappearTrans : GUIFinger.FingerTransition {
        private FadeTransactionController m_Fade;

        public DisappearTrans(UIImage _FingerNode)
            : base(TapSteps.DISAPPEAR, TapSteps.FINISH, _FingerNode) {
            // Built once here; OnStart resets its clock, so each entry into this step fades the
            // finger from 1 to 0 over 0.5 s.
            m_Fade = new FadeTransactionController(_FingerNode, 1, 0, 0.5f);
        }

        public override void OnStart(Enum _Target) {
            m_Fade.OnStart();
        }

        public override void OnFinish(Enum _Target) {
        }

        public override bool OnUpdate(Enum _Target) {
            return m_Fade.OnUpdate();
        }
    }

    class FinishTrans : GUIFinger.FingerTransition {

        private Action m_OnFinishedCallback;
        private bool m_Hide;

        /// <summary>
        /// Loops FINISH to itself. Starting it hides the container when _Hide is set, which ends
        /// InProgress, then runs the finished callback.
        /// </summary>
        public FinishTrans(UIImage _FingerNode, bool _Hide, Action _OnFinishedCallback)
            : base(TapSteps.FINISH, TapSteps.FINISH, _FingerNode) {
            m_OnFinishedCallback = _OnFinishedCallback;
            m_Hide = _Hide;
        }

        public override void OnStart(Enum _Target) {
            if (m_Hide) {
                m_FingerNode.gameObject.SetActive(false);
            }
            if (m_OnFinishedCallback != null) {
                m_OnFinishedCallback();
            }
        }
    }
    #endregion
}
