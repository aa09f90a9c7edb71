/*
 * Sets up the orthographic UI camera and publishes the resulting virtual screen as static state.
 * Init subtracts hardware offsets from the physical screen and maps the rest to a fixed virtual
 * height or a minimum width. It then places and sizes the camera, writes pixel parameters to
 * shaders, letterboxes the viewport and caches the frustum planes. Update repeats the letterbox,
 * shader and frustum steps when the screen size changes. The render callbacks count passes and
 * bracket UIClipArea. Most fields are static, so every reader shares the values from the latest
 * Init or resize.
 */
using System;
using UnityEngine;

public class UICamera : MonoBehaviour {
	
    #region Vars
    /// <summary>
    /// Resolved lazily by instance through a scene search; a null result leaves the search to run
    /// again on the next access.
    /// </summary>
    private static UICamera m_instance = null;

    private Camera m_Camera = null;

    /// <summary>
    /// Screen size last given to SetupGlobalParams; IsScreenSizeChanged compares it with Screen to
    /// detect a resize.
    /// </summary>
    private       int    m_ScreenWidth  = 0;
    private       int    m_ScreenHeight = 0;
    /// <summary>
    /// Usable pixel size after offsets and letterboxing; 0 means unset, and GetScreenWidth and
    /// GetScreenHeight then fall back to Screen.
    /// </summary>
    protected static int m_CurrentScreenWidth  = 0;
    protected static int m_CurrentScreenHeight = 0;

    /// <summary>
    /// Virtual viewport size in UI units, produced by CalcViewPortSize.
    /// </summary>
    private static float m_RealWidth  = 0f;
    private static float m_RealHeight = 0f;
    private static Vector2 m_Shift;

    /// <summary>
    /// Frustum planes read by IsVisible; null until CalculateFrustumPlanes has run.
    /// </summary>
    private static Plane[] m_Frustum;
    /// <summary>
    /// Nonzero while a timing test runs; OnPostRender logs the elapsed time once and resets it to
    /// 0.
    /// </summary>
    private static float   m_StartTestTime;
    private static Rect    m_ScreenRect;

    private static float m_Aspect;

    private static int m_RenderCallCount = 0;
    #endregion Vars

    #region Events

    private static readonly CustomEventList m_OnUpdateRect   = new CustomEventList();
    private static readonly CustomEventList m_OnShiftChanged = new CustomEventList();

    /// <summary>
    /// Событие вызывается после пересчета размеров экрана
    /// </summary>
    public static event Action OnUpdateRect {
        add { m_OnUpdateRect.Event += value; }
        remove { m_OnUpdateRect.Event -= value; }
    }

    /// <summary>
    /// Событие вызывается при смещении камеры
    /// </summary>
    public static event Action ShiftChanged {
        add { m_OnShiftChanged.Event += value; }
        remove { m_OnShiftChanged.Event -= value; }
    }
    #endregion Events

    #region Properties
    public static UICamera instance {
        get {
            return m_instance ?? (m_instance = FindObjectOfType<UICamera>());
        }
    }

    public static Camera Camera {
        get { return instance.m_Camera; }
    }

    public static float width {
        get { return m_RealWidth; }
    }

    public static float height {
        get { return m_RealHeight; }
    }

    public static Vector2 shift {
        get { return m_Shift; }
    }

    public static float halfWidth {
        get { return m_RealWidth * 0.5f; }
    }

    public static float halfHeight {
        get { return m_RealHeight * 0.5f; }
    }

    public static Vector2 center {
        get { return new Vector2(halfWidth, halfHeight); }
    }

    public static int GetScreenWidth() {
        if (m_CurrentScreenWidth == 0)
            m_CurrentScreenWidth = Screen.width;

        return m_CurrentScreenWidth;
    }

    public static int GetScreenHeight() {
        if (m_CurrentScreenHeight == 0)
            m_CurrentScreenHeight = Screen.height;


        return m_CurrentScreenHeight;
    }

    public static Rect viewPort {
		get { return new Rect(0f, 0f, m_RealWidth, m_RealHeight); }
    }

    public static Rect ScreenRect {
        get { return m_ScreenRect; }
    }

    public static RectOffs ScreenRectOffset {
        get; private set;
    }

    /// <summary>
    /// Physical pixels per virtual unit, measured vertically; 1536 usable pixels over 768 units
    /// gives 2.
    /// </summary>
    public static float pixelSize {
        get { return GetScreenHeight()/m_RealHeight; }
    }

    /// <summary>
    /// Buckets the pixel size: above 1.5 is is2X, below 0.6 is isHX, and anything else, such as
    /// 1.2, is is1X.
    /// </summary>
    public static UIScaleFactor scaleFactor {
        get {
            var ps = pixelSize;

            if (ps > 1.5f)
                return UIScaleFactor.is2X;

            if (ps < 0.6f)
                return UIScaleFactor.isHX;

            return UIScaleFactor.is1X;
        }
    }

    public static int renderCallCount {
        get { return m_RenderCallCount; }
    }
    #endregion Properties



    public static bool IsVisible(Bounds _Bounds) {
        return GeometryUtility.TestPlanesAABB(m_Frustum, _Bounds);
    }

    public static void BeginTest() {
        m_StartTestTime = Time.realtimeSinceStartup;
        UITools.EnableStats();
    }
    
    public bool IsScreenSizeChanged()
    {
        return this.m_ScreenWidth != Screen.width || this.m_ScreenHeight != Screen.height;
    }

    #region MonoBehaviour
    private void Awake() {
        m_Camera = GetComponent<Camera>();
    }

    private void Update() {
        if (this.IsScreenSizeChanged()) {
			RecalcCameraViewRect();
            SetupGlobalParams(Screen.width, Screen.height);
            CalculateFrustumPlanes();
        }
    }

    /// <summary>
    /// Runs before culling on every frame. It advances the pass counter that per-frame caches
    /// compare against, then opens the UIClipArea pass that OnPreRender closes.
    /// </summary>
    private void OnPreCull() {
        m_RenderCallCount++;
        UIRender.OptimizeScene();
        UIClipArea.Begin();
    }

    private void OnPreRender() {
        UIClipArea.End();
    }

    private void OnPostRender() {
        if (m_StartTestTime > 0f) {
            Print.LogError("Frame time: " + (Time.realtimeSinceStartup - m_StartTestTime));
            UITools.PrintStats();
            UITools.DisableStats();
            m_StartTestTime = 0f;
        }
    }
    #endregion

    #region Camera stuff
    public void Init()
    {
        Init(AppConfig.IS_HD);
    }

	public Vector2 GetFixedMousePosition(Vector2 _MousePosition)
    {
        // Shifts the mouse down by the gap between full and usable screen height; 1080 minus 1040
        // gives 40.
        var cameraHeight = GetScreenHeight();
        var diff = Screen.height - cameraHeight;
        var fixedMousePos = (Vector2)new Vector3(0, diff);
        return _MousePosition - fixedMousePos;
    }

	public void Init(bool _IsHd, CameraClearFlags _ClearFlags = CameraClearFlags.Depth) {		
        Init(_IsHd, Screen.width, Screen.height, HWUtils.GetScreenOffset(), _ClearFlags);
    }

    public void Init(bool _IsHd, int _Width, int _Height, RectOffs _ScreenOffset, CameraClearFlags _ClearFlags = CameraClearFlags.Depth) {

        // Aspect uses the full size before offsets, and RecalcCameraViewRect later letterboxes to
        // it.
        m_Aspect = _Width/((float) _Height);

        m_CurrentScreenWidth = _Width - (int) _ScreenOffset.Horizontal;
        m_CurrentScreenHeight = _Height - (int) _ScreenOffset.Vertical;

        // For HD at 2048x1536 with no offsets, the height is fixed at 768 and the width becomes
        // 768*2048/1536 = 1024.
        CalcViewPortSize(_IsHd, GetScreenWidth(), GetScreenHeight(), out m_RealWidth, out m_RealHeight); 

        m_Camera.orthographic = true;
        m_Camera.clearFlags = _ClearFlags;

        // The ratio converts offset pixels into virtual units. Left and top are negated before
        // RectOffs.Add combines the offsets with the viewport into ScreenRect.
        var ratio = new Vector2(m_RealWidth/m_CurrentScreenWidth, m_RealHeight/m_CurrentScreenHeight);
        ScreenRectOffset = new RectOffs(-_ScreenOffset.left*ratio.x,
                                         _ScreenOffset.right*ratio.x,
                                         -_ScreenOffset.top*ratio.y,
                                         _ScreenOffset.bottom*ratio.y);
        m_ScreenRect = ScreenRectOffset.Add(viewPort);

        // Orthographic size is half the visible height. The camera sits at the rect's centre on z
        // 10000 and is turned 180 degrees about x, so screen up is world minus y.
        m_Camera.orthographicSize = m_ScreenRect.height*0.5f;

        m_Camera.transform.position = new Vector3(m_ScreenRect.width*0.5f + m_ScreenRect.xMin,
                                                   m_ScreenRect.height*0.5f + m_ScreenRect.yMin, 10000f);
        m_Camera.transform.eulerAngles = new Vector3(-180, 0, 0);
        m_Camera.transparencySortMode = TransparencySortMode.Orthographic;

        // RecalcCameraViewRect runs after the viewport is sized and overwrites the usable width
        // and height with letterboxed values. GetScreenHeight and pixelSize read those values
        // afterwards.
        SetupGlobalParams(_Width, _Height);

        RecalcCameraViewRect();
        CalculateFrustumPlanes();

        Print.Log("Setup screen size: " + GetScreenWidth() + "x" + GetScreenHeight());
    }
    

    /// <summary>
    /// The shift is absolute: the camera moves to the screen rect centre plus the shift, keeping
    /// its z, and then ShiftChanged subscribers run.
    /// </summary>
    public void ShiftCamera(Vector2 _Shift) {
        m_Shift = _Shift;
        m_Camera.transform.position = m_Camera.transform.position.SetXY(m_ScreenRect.center + m_Shift);

        m_OnShiftChanged.InvokeEvent();
    }

    private void RecalcCameraViewRect()
	{
        var aspect = m_Aspect;
        var screenHeight = (float)Screen.height;
        var screenWidth = screenHeight * aspect;

        var cameraWidth = 1f;
        var cameraHeight = 1f;

        // Fits the Init aspect inside the current screen. With aspect 4:3 on a 1920x1080 screen, a
        // width of 1080*4/3 = 1440 fits, so the camera rect is 0.75 wide starting at x 0.125. When
        // the width would overflow the screen, the height shrinks instead.
        if (screenWidth > Screen.width)
        {
            screenWidth = (float)Screen.width;
            screenHeight = screenWidth / aspect;
            cameraHeight = screenHeight / Screen.height;
        }
        else
        {
            cameraWidth = screenWidth / Screen.width;
        }

        m_Camera.rect = new Rect((1f - cameraWidth) * 0.5f, (1f - cameraHeight) * 0.5f, cameraWidth, cameraHeight);

        var offsets = HWUtils.GetScreenOffset();

        m_CurrentScreenHeight = Mathf.RoundToInt(screenHeight) - (int)offsets.Vertical;
        m_CurrentScreenWidth = Mathf.RoundToInt(screenWidth) - (int)offsets.Horizontal;

		// This is a no-op when no UIClear has awoken.
		UIClear.ClearFlags = CameraClearFlags.Color;

        m_OnUpdateRect.InvokeEvent();
    }

	private void CalculateFrustumPlanes() {
        m_Frustum = GeometryUtility.CalculateFrustumPlanes(m_Camera);
    }

    private void SetupGlobalParams(int _Width, int _Height)
	{
        this.m_ScreenWidth = _Width;
        this.m_ScreenHeight = _Height;

        // Odd dimensions get their reciprocal and even dimensions get 0; a width of 1025 gives
        // about 0.00098.
        var pixelCorrecValue = new Vector2(
            m_ScreenWidth % 2 != 0 ? 1f / m_ScreenWidth : 0f, 
            m_ScreenHeight % 2 != 0 ? 1f / m_ScreenHeight : 0f
            );

        var pixelParamsValue = new Vector4(
            m_ScreenWidth, 
            m_ScreenHeight, 
            1f / m_ScreenWidth, 
            1f / m_ScreenHeight);

        Shader.SetGlobalVector("_PixelCorrect", pixelCorrecValue);
        Shader.SetGlobalVector("_PixelParams", pixelParamsValue);
    }

    private void CalcViewPortSize(bool _IsHd, float _ScreenWidth, float _ScreenHeight, out float _RealWidth, out float _RealHeight) {

        // Portrait sizes are swapped, so both branches produce a viewport at least as wide as it
        // is tall.
        if (_ScreenWidth < _ScreenHeight)
            Utility.Swap(ref _ScreenWidth, ref _ScreenHeight);

        _RealHeight = 0;
        _RealWidth = 0;
        
        // HD at 4:3 gives 768*4/3 = 1024, which is kept. At 5:4 the width is 960, below 1024, so
        // the width becomes 1024 and the height 1024*4/5 = 819.2.
        if (_IsHd) {
            _RealHeight = 768;
            _RealWidth = _RealHeight*_ScreenWidth/_ScreenHeight;

            if (_RealWidth < 1024) {
                _RealWidth = 1024;
                _RealHeight = _RealWidth*_ScreenHeight/_ScreenWidth;
            }
        } else {

            _RealHeight = 640;
            _RealWidth = _RealHeight*_ScreenWidth/_ScreenHeight;

            // A 3:2 screen gives 960 directly. At 4:3 the width of 853.3 falls below the
            // threshold, so the width becomes 960 and the height 720.
            if (_RealWidth < 950)
            {
                _RealWidth = 960;
                _RealHeight = _RealWidth * _ScreenHeight / _ScreenWidth;
            }
        }
    }

    #endregion Camera stuff
}
