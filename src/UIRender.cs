using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The UI's renderer and input router. It owns the layouts (layout 0 draws to the screen through
/// the UI camera, the others to render textures), the style sheet, the shared materials and the
/// hot and focus controls. Each frame it turns the engine's touches, mouse, wheel and keys into
/// UIEvents and hands them to the screen layout, whose groups pass them down their node trees.
/// </summary>
public class UIRender : MonoBehaviour
{
	#region Constants

	public const int DEFAULT_FONT_SIZE = 16;

	/// <summary>
	/// A second finger that lifts within this time after landing makes a two-finger tap.
	/// </summary>
	private const float TWO_FINGER_TAP_TIME = 0.3f;

	#endregion

	#region Static members

	private static UIRender m_Instance;

	private static readonly Dictionary<string, UIStyle> m_Styles = new Dictionary<string, UIStyle>();
	private static readonly Dictionary<string, UIAnimationClip> m_Animations = new Dictionary<string, UIAnimationClip>();
	private static readonly Dictionary<Font, FontMetrics> m_FontMetrics = new Dictionary<Font, FontMetrics>();
	private static readonly Dictionary<Font, int> m_FontMetricsMisses = new Dictionary<Font, int>();
	private static readonly List<UIMaterial> m_Materials = new List<UIMaterial>();
	private static readonly Dictionary<int, UILayout> m_Layouts = new Dictionary<int, UILayout>();
	private static readonly Dictionary<int, Camera> m_LayoutCameras = new Dictionary<int, Camera>();
	private static readonly HashSet<int> m_PendingRenders = new HashSet<int>();
	private static readonly CustomEventList m_OnUpdateScreen = new CustomEventList();

	private static int m_UniqueID = 0;
	private static int m_LayoutID = UILayout.DEFAULT_LAYOUT;
	private static Font m_DefaultFont;

	#endregion

	#region Members

	private bool m_Initialized;
	private float m_LastInteractionTime;

	private bool m_MouseDown;
	private Vector2 m_LastPointer;
	private int m_PrimaryFinger = -1;
	private float m_SecondFingerTime = -1f;

	#endregion

	#region Static properties

	/// <summary>
	/// The renderer behaviour; made on first use.
	/// </summary>
	public static UIRender Instance
	{
		get
		{
			if (m_Instance == null)
			{
				m_Instance = PluginUtility.CreateSinglton<UIRender>();
			}
			return m_Instance;
		}
	}

	/// <summary>
	/// The node that took the current touch (0 for none).
	/// </summary>
	public static int HotControl { get; set; }

	/// <summary>
	/// The focus group of the node touched last (0 for none).
	/// </summary>
	public static int FocusControl { get; set; }

	/// <summary>
	/// A new id on every read, starting at 1, so 0 never names a node.
	/// </summary>
	public static int UniqueID
	{
		get { return ++m_UniqueID; }
	}

	/// <summary>
	/// Raised when the screen size changed, after the UI camera took the new size.
	/// </summary>
	public static event Action OnUpdateScreen
	{
		add { m_OnUpdateScreen.Event += value; }
		remove { m_OnUpdateScreen.Event -= value; }
	}

	#endregion

	#region Properties

	/// <summary>
	/// Time.time of the last touch, click, wheel turn or key press.
	/// </summary>
	public float LastInteractionTime
	{
		get { return m_LastInteractionTime; }
	}

	#endregion

	#region Styles, animations, fonts

	/// <summary>
	/// The style of that name, made once, so the same name always gives the same style: the default
	/// font, with the fields its style data (Resources/Styles/NAME.json) sets; a name no style data
	/// defines stays blank (no images).
	/// </summary>
	public static UIStyle GetStyle(string _Name)
	{
		if (_Name == null)
		{
			return UIStyle.none;
		}

		UIStyle style;
		if (!m_Styles.TryGetValue(_Name, out style))
		{
			style = new UIStyle();
			style.Name = _Name;
			style.Font = DefaultFont;
			style.FontSize = DEFAULT_FONT_SIZE;
			TextAsset data = Resources.Load<TextAsset>("Styles/" + _Name);
			if (data != null)
			{
				JsonUtility.FromJsonOverwrite(data.text, style);
			}
			m_Styles.Add(_Name, style);
		}

		return style;
	}

	/// <summary>
	/// The animation clip of that name; a name no animation data defines gets an empty clip that
	/// finishes at once, made once.
	/// </summary>
	public static UIAnimationClip GetAnimation(string _Name)
	{
		UIAnimationClip clip;
		if (!m_Animations.TryGetValue(_Name ?? string.Empty, out clip))
		{
			clip = new UIAnimationClip(new AnimationCurveInfo[0], 0f) { Name = _Name };
			m_Animations.Add(_Name ?? string.Empty, clip);
		}

		return clip;
	}

	/// <summary>
	/// The metrics component of the scene that describes this font, or null.
	/// </summary>
	public static FontMetrics GetFontMetrics(Font _Font)
	{
		if (_Font == null)
		{
			return null;
		}

		FontMetrics metrics;
		if (!m_FontMetrics.TryGetValue(_Font, out metrics) || metrics == null)
		{
			// A font without metrics is looked for again at most once a frame.
			int frame;
			if (m_FontMetricsMisses.TryGetValue(_Font, out frame) && frame == Time.frameCount)
			{
				return null;
			}
			m_FontMetricsMisses[_Font] = Time.frameCount;

			metrics = null;
			foreach (FontMetrics candidate in FindObjectsOfType<FontMetrics>())
			{
				if (candidate.TargetFont == _Font)
				{
					metrics = candidate;
					break;
				}
			}
			if (metrics != null)
			{
				m_FontMetrics[_Font] = metrics;
			}
		}

		return metrics;
	}

	private static Font DefaultFont
	{
		get
		{
			if (m_DefaultFont == null)
			{
				m_DefaultFont = Font.CreateDynamicFontFromOSFont("Arial", DEFAULT_FONT_SIZE);
			}
			return m_DefaultFont;
		}
	}

	#endregion

	#region Materials

	/// <summary>
	/// A material equal to one in use (same type and attributes) is shared: the one in use is
	/// returned with one more reference. Otherwise the given one is kept and returned.
	/// </summary>
	public static UIMaterial AllocMaterial(UIMaterial _Material)
	{
		if (_Material == null)
		{
			return null;
		}

		foreach (UIMaterial material in m_Materials)
		{
			if (material != _Material && material.IsSame(_Material))
			{
				material.References++;
				return material;
			}
		}

		if (!m_Materials.Contains(_Material))
		{
			m_Materials.Add(_Material);
		}

		return _Material;
	}

	/// <summary>
	/// Drops one reference; the last one destroys the engine material.
	/// </summary>
	public static void DeallocMaterial(UIMaterial _Material)
	{
		if (_Material == null)
		{
			return;
		}

		_Material.References--;

		if (_Material.References <= 0 && m_Materials.Remove(_Material))
		{
			Material material = _Material.Material;
			if (material != null)
			{
				Destroy(material);
			}
		}
	}

	#endregion

	#region Layouts and groups

	public static void RegisterGroup(UINode _Group, Rect _Rect, UIPriority _Priority, int _LayoutID = UILayout.DEFAULT_LAYOUT)
	{
		UILayout layout = GetLayout(_LayoutID);
		if (layout != null)
		{
			layout.RegisterGroup(_Group, _Rect, _Priority);
		}
	}

	/// <summary>
	/// Without a layout id the group leaves the layout it is registered to.
	/// </summary>
	public static void UnregisterGroup(UINode _Group)
	{
		if (_Group.IsNULL())
		{
			return;
		}

		UILayout layout = _Group.Layout ?? GetLayout(UILayout.DEFAULT_LAYOUT);
		layout.UnregisterGroup(_Group);
	}

	public static void UnregisterGroup(UINode _Group, int _LayoutID)
	{
		UILayout layout;
		if (_Group.IsNotNULL() && m_Layouts.TryGetValue(_LayoutID, out layout))
		{
			layout.UnregisterGroup(_Group);
		}
	}

	public static void MoveGroupToTop(UINode _Group, int _LayoutID = UILayout.DEFAULT_LAYOUT)
	{
		UILayout layout;
		if (m_Layouts.TryGetValue(_LayoutID, out layout))
		{
			layout.MoveGroupToTop(_Group);
		}
	}

	/// <summary>
	/// A layout that draws its groups into the texture with a camera of its own; returns its id.
	/// </summary>
	public static int RegisterLayout(RenderTexture _Target)
	{
		int id = ++m_LayoutID;

		GameObject gameObject = new GameObject("UILayoutCamera" + id);
		DontDestroyOnLoad(gameObject);
		Camera camera = gameObject.AddComponent<Camera>();
		camera.orthographic = true;
		camera.clearFlags = CameraClearFlags.SolidColor;
		camera.backgroundColor = new Color(0f, 0f, 0f, 0f);
		camera.cullingMask = 1 << Layers.UILayout;
		camera.transform.eulerAngles = new Vector3(-180f, 0f, 0f);
		camera.enabled = false;

		m_LayoutCameras[id] = camera;
		m_Layouts[id] = new UILayout(id, camera, _Target);

		return id;
	}

	public static void UnregisterLayout(int _LayoutID)
	{
		if (_LayoutID == UILayout.DEFAULT_LAYOUT)
		{
			return;
		}

		m_Layouts.Remove(_LayoutID);
		m_PendingRenders.Remove(_LayoutID);

		Camera camera;
		if (m_LayoutCameras.TryGetValue(_LayoutID, out camera))
		{
			m_LayoutCameras.Remove(_LayoutID);
			if (camera != null)
			{
				Destroy(camera.gameObject);
			}
		}
	}

	/// <summary>
	/// Draws a texture layout. Deferred draws wait for the end of the frame and happen once however
	/// often they were asked for; the others happen now.
	/// </summary>
	public static void RenderLayout(int _LayoutID, bool _Deferred = true)
	{
		UILayout layout;
		if (!m_Layouts.TryGetValue(_LayoutID, out layout))
		{
			return;
		}

		if (_Deferred)
		{
			m_PendingRenders.Add(_LayoutID);
			Instance.enabled = true;
		}
		else
		{
			layout.Render();
		}
	}

	/// <summary>
	/// Sets depths through the screen layout and prepares the materials in use for drawing.
	/// </summary>
	public static void OptimizeScene()
	{
		UILayout layout;
		if (m_Layouts.TryGetValue(UILayout.DEFAULT_LAYOUT, out layout))
		{
			layout.Optimize();
		}

		foreach (UIMaterial material in m_Materials.ToArray())
		{
			material.Apply();
		}
	}

	private static UILayout GetLayout(int _LayoutID)
	{
		UILayout layout;
		if (!m_Layouts.TryGetValue(_LayoutID, out layout))
		{
			if (_LayoutID != UILayout.DEFAULT_LAYOUT)
			{
				Print.LogError("Unknown UI layout: " + _LayoutID);
				return null;
			}

			UICamera camera = UICamera.instance;
			layout = new UILayout(UILayout.DEFAULT_LAYOUT, camera != null ? UICamera.Camera : null, null);
			m_Layouts.Add(UILayout.DEFAULT_LAYOUT, layout);
		}
		return layout;
	}

	#endregion

	#region Events

	/// <summary>
	/// Starts the screen layout and follows the UI camera's screen changes.
	/// </summary>
	public void Init()
	{
		if (m_Initialized)
		{
			return;
		}
		m_Initialized = true;

		GetLayout(UILayout.DEFAULT_LAYOUT);
		UICamera.OnUpdateRect += m_OnUpdateScreen.InvokeEvent;
	}

	/// <summary>
	/// Hit-tests a point without pressing anything: HotControl is cleared and then names the node
	/// that would take the touch.
	/// </summary>
	public void Check(Vector2 _Position, UIEventType _Type)
	{
		HotControl = 0;
		ProcessEvent(new UIEvent { Type = _Type | UIEventType.Check, Position = _Position });
	}

	/// <summary>
	/// Hands an event from another input source (a native keyboard, ...) to the screen layout.
	/// </summary>
	public void InjectEvent(UIEvent _Event)
	{
		m_LastInteractionTime = Time.time;
		ProcessEvent(_Event);
	}

	private static void ProcessEvent(UIEvent _Event)
	{
		GetLayout(UILayout.DEFAULT_LAYOUT).ProcessEvent(_Event);
	}

	private void Awake()
	{
		if (m_Instance == null)
		{
			m_Instance = this;
		}
	}

	private void OnDestroy()
	{
		if (m_Instance == this)
		{
			m_Instance = null;
		}
	}

	private void Update()
	{
		if (Input.touchCount > 0 || m_PrimaryFinger >= 0)
		{
			ReadTouches();
		}
		else
		{
			ReadMouse();
		}

		ReadKeys();
	}

	private void LateUpdate()
	{
		if (m_PendingRenders.Count == 0)
		{
			return;
		}

		int[] layouts = new int[m_PendingRenders.Count];
		m_PendingRenders.CopyTo(layouts);
		m_PendingRenders.Clear();

		foreach (int id in layouts)
		{
			UILayout layout;
			if (m_Layouts.TryGetValue(id, out layout))
			{
				layout.Render();
			}
		}
	}

	/// <summary>
	/// The first finger drives TouchDown, TouchMove and TouchUp; a second finger that lands and
	/// lifts quickly makes a TwoFingerTap, and two fingers moving together a TwoFingerSwipe.
	/// </summary>
	private void ReadTouches()
	{
		bool primaryFound = false;

		for (int i = 0; i < Input.touchCount; i++)
		{
			Touch touch = Input.GetTouch(i);
			Vector2 position = ScreenToUI(touch.position);

			if (m_PrimaryFinger < 0 && touch.phase == TouchPhase.Began)
			{
				m_PrimaryFinger = touch.fingerId;
			}

			if (touch.fingerId == m_PrimaryFinger)
			{
				primaryFound = true;
				switch (touch.phase)
				{
					case TouchPhase.Began:
						Dispatch(UIEventType.TouchDown, position, Vector2.zero, UIEventSource.Touch);
						break;
					case TouchPhase.Moved:
						if (Input.touchCount == 2)
						{
							Dispatch(UIEventType.TwoFingerSwipe, position, position - m_LastPointer, UIEventSource.Touch);
						}
						Dispatch(UIEventType.TouchMove, position, position - m_LastPointer, UIEventSource.Touch);
						break;
					case TouchPhase.Ended:
					case TouchPhase.Canceled:
						Dispatch(UIEventType.TouchUp, position, position - m_LastPointer, UIEventSource.Touch);
						m_PrimaryFinger = -1;
						break;
				}
				m_LastPointer = position;
				continue;
			}

			if (touch.phase == TouchPhase.Began)
			{
				m_SecondFingerTime = Time.time;
			}
			else if (touch.phase == TouchPhase.Ended && m_SecondFingerTime >= 0f)
			{
				if (Time.time - m_SecondFingerTime <= TWO_FINGER_TAP_TIME)
				{
					Dispatch(UIEventType.TwoFingerTap, position, Vector2.zero, UIEventSource.Touch);
				}
				m_SecondFingerTime = -1f;
			}
		}

		// The first finger went away without an end phase.
		if (!primaryFound && m_PrimaryFinger >= 0)
		{
			Dispatch(UIEventType.TouchUp, m_LastPointer, Vector2.zero, UIEventSource.Touch);
			m_PrimaryFinger = -1;
		}
	}

	private void ReadMouse()
	{
		Vector2 position = ScreenToUI(Input.mousePosition);

		for (int button = 0; button < 2; button++)
		{
			if (Input.GetMouseButtonDown(button) && !m_MouseDown)
			{
				m_MouseDown = true;
				m_LastPointer = position;
				Dispatch(UIEventType.TouchDown, position, Vector2.zero, UIEventSource.Mouse, button == 1);
			}
		}

		if (m_MouseDown && position != m_LastPointer)
		{
			Dispatch(UIEventType.TouchMove, position, position - m_LastPointer, UIEventSource.Mouse);
			m_LastPointer = position;
		}

		if (m_MouseDown && !Input.GetMouseButton(0) && !Input.GetMouseButton(1))
		{
			m_MouseDown = false;
			Dispatch(UIEventType.TouchUp, position, Vector2.zero, UIEventSource.Mouse);
		}

		float scroll = Input.mouseScrollDelta.y;
		if (!Mathf.Approximately(scroll, 0f))
		{
			UIEvent scrollEvent = CreateEvent(UIEventType.Scroll, position, Vector2.zero, UIEventSource.Mouse);
			scrollEvent.ScrollDelta = scroll;
			Send(scrollEvent);
		}
	}

	/// <summary>
	/// Typed characters, and the keys that type none, become Input events.
	/// </summary>
	private void ReadKeys()
	{
		string typed = Input.inputString;
		if (!string.IsNullOrEmpty(typed))
		{
			foreach (char character in typed)
			{
				UIEvent inputEvent = CreateEvent(UIEventType.Input, m_LastPointer, Vector2.zero, UIEventSource.Keyboard);
				inputEvent.Char = character;
				inputEvent.KeyCode = character == '\b' ? KeyCode.Backspace : (character == '\n' || character == '\r') ? KeyCode.Return : KeyCode.None;
				Send(inputEvent);
			}
		}

		SendKey(KeyCode.Escape, UIEventDirection.None);
		SendKey(KeyCode.Tab, UIEventDirection.None);
		SendKey(KeyCode.Delete, UIEventDirection.None);
		SendKey(KeyCode.UpArrow, UIEventDirection.Up);
		SendKey(KeyCode.DownArrow, UIEventDirection.Down);
		SendKey(KeyCode.LeftArrow, UIEventDirection.Left);
		SendKey(KeyCode.RightArrow, UIEventDirection.Right);
	}

	private void SendKey(KeyCode _Key, UIEventDirection _Direction)
	{
		if (Input.GetKeyDown(_Key))
		{
			UIEvent keyEvent = CreateEvent(UIEventType.Input, m_LastPointer, Vector2.zero, UIEventSource.Keyboard);
			keyEvent.KeyCode = _Key;
			keyEvent.Direction = _Direction;
			Send(keyEvent);
		}
	}

	private void Dispatch(UIEventType _Type, Vector2 _Position, Vector2 _Delta, UIEventSource _Source, bool _RightClick = false)
	{
		UIEvent uiEvent = CreateEvent(_Type, _Position, _Delta, _Source);
		uiEvent.RightClick = _RightClick;
		Send(uiEvent);
	}

	private static UIEvent CreateEvent(UIEventType _Type, Vector2 _Position, Vector2 _Delta, UIEventSource _Source)
	{
		return new UIEvent { Type = _Type, Position = _Position, Delta = _Delta, SourceType = _Source };
	}

	private void Send(UIEvent _Event)
	{
		m_LastInteractionTime = Time.time;

		// A new touch starts with no control taken.
		if (_Event.Type == UIEventType.TouchDown)
		{
			HotControl = 0;
		}

		ProcessEvent(_Event);
	}

	/// <summary>
	/// Screen pixels (origin bottom left) to UI units (origin top left) through the UI camera's
	/// viewport and screen rect; with no UI camera set up, one pixel is one unit.
	/// </summary>
	private static Vector2 ScreenToUI(Vector2 _Screen)
	{
		UICamera uiCamera = UICamera.instance;
		Rect screenRect = UICamera.ScreenRect;
		if (uiCamera == null || UICamera.Camera == null || screenRect.width <= 0f || screenRect.height <= 0f)
		{
			return new Vector2(_Screen.x, Screen.height - _Screen.y);
		}

		Rect viewport = UICamera.Camera.rect;
		float left = viewport.x * Screen.width;
		float bottom = viewport.y * Screen.height;
		float u = (_Screen.x - left) / (viewport.width * Screen.width);
		float v = (_Screen.y - bottom) / (viewport.height * Screen.height);

		return new Vector2(screenRect.xMin + u * screenRect.width, screenRect.yMax - v * screenRect.height);
	}

	#endregion
}
