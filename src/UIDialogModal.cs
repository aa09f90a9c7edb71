/*
 * Shows a dialog node over the screen. The Instantiate overloads fill in defaults and all end in
 * the full overload, which stores the settings and calls CreateView to build an optional dimming
 * background and the caller's content. A Smoother phase drives the content slide and the
 * background alpha in Update, while a separate fade (FadeTo) moves the node's colour alpha. Hide
 * and Show flip the phase, and Remove or Disable fade out before acting. DialogManager chooses the
 * start, hide and close behaviour from BehaviourType, and OnProcessEvent consumes most input it
 * handles.
 */
using System;
using UnityEngine;

public class UIDialogModal : UIDialog
{
	private const PropertyFlag DEFAULT_PROPERTY_FLAGS = PropertyFlag.Recenter | PropertyFlag.CreateBackground;
	private const float FADE_ANIMATION_TIME = 0.3f;
	/// <summary>
	/// Seconds to wait, once the dialog is fully shown and the resolver says yes, before the dialog
	/// removes itself.
	/// </summary>
	private const float AUTOHIDE_DIALOG_TIME = 3f;

	/// <summary>
	/// Builds the content node from the requested rect; the returned node's Rect then becomes
	/// m_Rect.
	/// </summary>
	public delegate UINode CreateContentMethod(Rect _Rect);

	[Flags]
	public enum PropertyFlag : byte
	{
		/// <summary>
		/// Lets a tap released outside the content, or the Escape key, remove the dialog.
		/// </summary>
		CanClose = 1,
		Recenter = 2,
		CreateBackground = 4,
		// A modal panel dims what lies behind it; a movable one is kept centred as the screen changes.
		IsModal = CreateBackground,
		IsMovable = Recenter,
	}

	private string m_ID;
	private Rect m_Rect;
	private PropertyFlag m_PropFlags; // Dialog properties
	/// <summary>
	/// Set the first time the phase is enabled and reaches 1, and never cleared, so m_Show runs at
	/// most once and auto-hide waits for it.
	/// </summary>
	private bool m_Shown;
	private System.Action m_Return;
	private System.Action m_Show;
	/// <summary>
	/// True from the start of a fade towards 0 until a fade towards 1 begins; while it is set,
	/// every event except TouchUp is consumed unread.
	/// </summary>
	private bool m_Closing;
	private System.Collections.IEnumerator m_Process; // Animation process
	private Smoother m_Phase;
	private UIPriority m_Priority = UIPriority.Dialog;
	private BehaviourType m_Behaviour;

	private UINode m_Content;
	private UINode m_Screen;
	private UIAttributeColor m_Color;
	private System.Func<bool> m_CanAutoHideResolver;
	private float m_AutoHideTime;
	/// <summary>
	/// Last CanAutoHide result seen by TryAutoHide; null means it has not been checked since the
	/// last OnHidden.
	/// </summary>
	private bool? m_PreviousAutoHide;

	public static string DEFAULT_ID { get { return string.Empty; } }
	/// <summary>
	/// Screen width less 40, with the height capped at 580 and at screen height less 60: a 1024x768
	/// screen gives 984x580, an 800x600 screen gives 760x540.
	/// </summary>
	public static UISize DEFAULT_SIZE { get { return new UISize(UICamera.width - 40f, Mathf.Min(580f, UICamera.height - 60f)); } }
	public static float DEFAULT_SCALE { get { return (AppConfig.IS_HD || UICamera.width < 1062) ? 0.8f : 1f; } }

	public static UIDialogModal Instantiate(string _ID, CreateContentMethod _CreateContent, bool _CanClose = true, BehaviourType _BehaviourType = BehaviourType.HideIfHidden, Func<bool> _CanAutoHideResolver = null, float _AutoHideSeconds = AUTOHIDE_DIALOG_TIME)
	{
		return Instantiate(_ID, Account.instance.DialogHolder, DEFAULT_SIZE, _CreateContent, _CanClose, null, UIPriority.Dialog, null, _BehaviourType, _CanAutoHideResolver, _AutoHideSeconds);
	}

	public static UIDialogModal Instantiate(string _ID, Rect _Rect, CreateContentMethod _CreateContent, PropertyFlag _PropFlags, BehaviourType _BehaviourType = BehaviourType.HideIfHidden, UIPriority _Priority = UIPriority.Dialog, Func<bool> _CanAutoHideResolver = null, float _AutoHideSeconds = AUTOHIDE_DIALOG_TIME)
	{
		return Instantiate(_ID, Account.instance.DialogHolder, _Rect, _CreateContent, _PropFlags, null, _Priority, null, _BehaviourType, _CanAutoHideResolver, _AutoHideSeconds);
	}

	public static UIDialogModal Instantiate(string _ID, UISize _DefSize, CreateContentMethod _CreateContent, bool _CanClose = true, System.Action _Return = null, UIPriority _Priority = UIPriority.Dialog, BehaviourType _BehaviourType = BehaviourType.HideIfHidden, Func<bool> _CanAutoHideResolver = null, float _AutoHideSeconds = AUTOHIDE_DIALOG_TIME)
	{
		return Instantiate(_ID, Account.instance.DialogHolder, _DefSize, _CreateContent, _CanClose, _Return, _Priority, null, _BehaviourType, _CanAutoHideResolver, _AutoHideSeconds);
	}

	public static UIDialogModal Instantiate(string _ID, UINodeObserver _Holder, CreateContentMethod _CreateContent, bool _CanClose = true, System.Action _Return = null, BehaviourType _BehaviourType = BehaviourType.HideIfHidden, Func<bool> _CanAutoHideResolver = null, float _AutoHideSeconds = AUTOHIDE_DIALOG_TIME)
	{
		return Instantiate(_ID, _Holder, DEFAULT_SIZE, _CreateContent, _CanClose, _Return, UIPriority.Dialog, null, _BehaviourType, _CanAutoHideResolver, _AutoHideSeconds);
	}

	public static UIDialogModal Instantiate(string _ID, UINodeObserver _Holder, UISize _DefSize, CreateContentMethod _CreateContent, bool _CanClose = true, System.Action _Return = null, UIPriority _Priority = UIPriority.Dialog, System.Action _ShowAction = null, BehaviourType _BehaviourType = BehaviourType.HideIfHidden, Func<bool> _CanAutoHideResolver = null, float _AutoHideSeconds = AUTOHIDE_DIALOG_TIME)
	{
		// A dialog built through this overload always recentres and dims the screen, and only the
		// close flag is optional. The rect starts at the origin because CreateView's recentring
		// places it.
		PropertyFlag PropFlags = PropertyFlag.Recenter | PropertyFlag.CreateBackground;
		if (_CanClose)
			PropFlags |= PropertyFlag.CanClose;
		Rect r = new Rect(0f, 0f, _DefSize.width, _DefSize.height);
		return Instantiate(_ID, _Holder, r, _CreateContent, PropFlags, _Return, _Priority, _ShowAction, _BehaviourType, _CanAutoHideResolver, _AutoHideSeconds);
	}

	public static UIDialogModal Instantiate(string _ID, UINodeObserver _Holder, Rect _Rect, CreateContentMethod _CreateContent, PropertyFlag _PropFlags, System.Action _Return = null, UIPriority _Priority = UIPriority.Dialog, System.Action _ShowAction = null, BehaviourType _BehaviourType = BehaviourType.HideIfHidden, Func<bool> _CanAutoHideResolver = null, float _AutoHideSeconds = AUTOHIDE_DIALOG_TIME)
	{
		// Clears whatever DialogManager holds under this ID before a new node is created with the
		// same name.
		DialogManager.instance.RemoveAt(_ID);
		var r = UINodeObserver.Create<UIDialogModal>(_Holder, _ID);

		r.m_ID = _ID;
		r.m_Rect = _Rect;
		r.m_PropFlags = _PropFlags;
		r.m_Return = _Return;
		// Goes through the setter, which re-registers the render group only when the value differs
		// from the current priority.
		r.Priority = _Priority;
		r.m_Show = _ShowAction;
		r.m_Behaviour = _BehaviourType;
		// Widens the touch area by large margins, so touches far outside the content still reach
		// OnProcessEvent, where a tap outside closes a closable dialog.
		r.TouchOffset = new RectOffs(-10000f, 10000f, -10000f, 10000f);
		r.m_CanAutoHideResolver = _CanAutoHideResolver;
		r.m_AutoHideTime = _AutoHideSeconds;
		// Must come last, because CreateView reads m_Rect, m_PropFlags and m_Behaviour as set
		// above.
		r.CreateView(_CreateContent);

		return r;
	}

	public UIPriority Priority
	{
		get
		{
			return m_Priority;
		}
		set
		{
			if (m_Priority == value)
				return;
			// The group is dropped under its old priority, then registered again with the new one.
			UIRender.UnregisterGroup(this, 0);
			m_Priority = value;
			UIRender.RegisterGroup(this, UICamera.viewPort, m_Priority, 0);
		}
	}

	public override string ID { get { return m_ID; } }
	public System.Action Return { get { return m_Return; } set { m_Return = value; } }
	/// <summary>
	/// Counts as visible while the phase evaluates above 0; before a phase exists, the dialog
	/// counts as visible.
	/// </summary>
	public bool IsVisible { get { float _Phase = m_Phase != null ? m_Phase.Evaluate(0f, 1f) : 1f; return _Phase > 0f; } }
	public Rect DialogRect { get { return m_Rect; } set { m_Rect = value; Update(); } }
	public UINode Background { get { return m_Screen; } }

	/// <summary>
	/// Runs each frame as Unity's Update and is also called directly after layout changes. It
	/// advances the phase, slides the content, fades the background and then checks auto-hide.
	/// </summary>
	private void Update()
	{
		m_Phase.Update();
		CheckIsBecameVisible();

		// The content is shifted in y by Evaluate(screen height, 0): the full screen height at one
		// end of the phase and nothing at the other. It therefore slides in and comes to rest at
		// m_Rect.
		if (m_Content.IsNotNULL())
			m_Content.Rect = new Rect() { x = m_Rect.x, y = m_Rect.y - m_Phase.Evaluate(UICamera.ScreenRect.height, 0f), width = m_Rect.width, height = m_Rect.height };

		if (m_Screen.IsNotNULL())
		{
			var _Phase = m_Phase.Evaluate(0f, 1f);

			m_Screen.Color = new UnityEngine.Color(1f, 1f, 1f, _Phase);
			// The background is switched off once its alpha reaches 0, and back on as soon as the
			// alpha rises.
			m_Screen.gameObject.SetActive(_Phase > 0f);
		}

		TryAutoHide();
	}

	public event System.Action OnHide;
	public event System.Action OnShow;
	
	public override void Hide()
	{
		// If DialogManager allows hiding, the phase is disabled so Update slides the dialog out.
		// OnHidden runs only when the phase really changes from enabled to disabled on an active
		// object, while OnHide fires on every such call. Otherwise, if closing is allowed, the
		// dialog fades and is removed.
		if (m_Phase != null && DialogManager.instance.ResolveForHide(m_Behaviour))
		{
			var enableBefore = m_Phase.Enable;
			m_Phase.Enable = false;
			if (enableBefore && gameObject.activeSelf)
			{
				this.OnHidden();
			}
			if (OnHide != null)
			{
				OnHide();
			}
		}
		else if (m_Phase != null && DialogManager.instance.ResolveForClose(m_Behaviour))
		{
			Remove(false);
		}
	}

	public override void Show()
	{
		if (m_Phase != null)
		{
			// Mirrors Hide: OnShown runs only when the phase was disabled and the object is
			// active, while OnShow fires on every call once a phase exists.
			var enableBefore = m_Phase.Enable;
			m_Phase.Enable = true;
			if (!enableBefore && gameObject.activeSelf)
			{
				this.OnShown();
			}
			if (OnShow != null)
			{
				OnShow();
			}
		}
	}

	public void Remove(bool _Immediate = false)
	{
		if (this.IsNULL())
			return;

		// The non-immediate path fades the alpha to 0 first, then calls itself with true.
		if (_Immediate)
			base.Remove(-1);
		else
			this.FadeTo(0f, () => Remove(true));
	}

	public void Enable()
	{
		if (this.IsNULL())
		{
			Print.LogError("Can't enable, this is null");
			return;
		}

		gameObject.SetActive(true);
	}

	public void Disable(bool _Immediate = false)
	{
		if (this.IsNULL())
		{
			Print.LogError("Can't disable, this is null");
			return;
		}

		// Like Remove, the fade finishes before the object is deactivated; Enable has no matching
		// fade of its own.
		if (_Immediate)
			gameObject.SetActive(false);
		else
			this.FadeTo(0f, () => Disable(true));
	}

	public void MoveToTop()
	{
		UIRender.MoveGroupToTop(this, 0);
	}

	protected override void DoEnable()
	{
		base.DoEnable();

		DialogManager.instance.Add(this);

		// The scale suffix is forced only while the current multiview view has it enabled, and is
		// dropped otherwise. The dialog re-reads this each time it is enabled.
		if (MultiviewManager.Instance.CurrentView.IsNotNULL() && MultiviewManager.Instance.CurrentView.IsEnabledAttribute(UIAttributeForceSuffix.ID))
		{
			this.EnableAttribute(new UIAttributeForceSuffix(this, UISuffix.Scale));
		}
		else
		{
			this.DisableAttribute(UIAttributeForceSuffix.ID);
		}

		// m_Phase is assigned only in CreateView and here, so this restart runs only for a dialog
		// whose view already exists, such as one re-enabled after Disable. The phase restarts from
		// DialogManager's start rule.
		if (m_Phase != null)
		{
			m_Phase = new Smoother(3f, DialogManager.instance.ResolveForStart(m_Behaviour));
			if (m_Phase.Enable)
				OnShown();
			else
				OnHidden();
			this.FadeTo(1f);
			Update();
		}

		UIRender.RegisterGroup(this, UICamera.viewPort, Priority, 0);
	}

	protected override void DoDisable()
	{
		base.DoDisable();

		// Clears hot and focus control and the auto-hide cache before the render group goes away.
		OnHidden();

		UIRender.UnregisterGroup(this, 0);

		if (DialogManager.instance)
			DialogManager.instance.Remove(this);
	}

	protected override void DoDestroy()
	{
		base.DoDestroy();

		// Return fires when the node is destroyed, whichever path closed it.
		if (m_Return != null)
			m_Return();
	}

	public override UIEventType SupportEvents
	{
		get
		{
			return base.SupportEvents | UIEventType.TwoFingerTap | UIEventType.TwoFingerSwipe | UIEventType.Input | UIEventType.Scroll | UIEventType.TouchDown | UIEventType.TouchUp;
		}
	}

	public override void OnProcessEvent(UIEvent _Event)
	{
		// TouchUp gets through even while the dialog is invisible, so a press that took HotControl
		// can still release it.
		if (IsVisible || _Event.Type == UIEventType.TouchUp)
		{
			if (m_Closing && _Event.Type != UIEventType.TouchUp)
			{
				UseEvent(_Event);
			}
			else
			{
				base.OnProcessEvent(_Event);

				var BCanClose = (m_PropFlags & PropertyFlag.CanClose) != 0;

				if (_Event.ClearType == UIEventType.TwoFingerTap || _Event.ClearType == UIEventType.TwoFingerSwipe)
				{
					UseEvent(_Event);
					return;
				}

				// TouchDown takes HotControl so that the matching TouchUp is known to belong to
				// this dialog. A release outside the content rect, measured in the content's local
				// space, removes a closable dialog.
				if (_Event.ClearType == UIEventType.TouchDown)
				{
					UIRender.HotControl = UniqueID;
					UseEvent(_Event);
				}
				else if (_Event.Type == UIEventType.TouchUp && UIRender.HotControl == UniqueID)
				{
					UIRender.HotControl = 0;
					var _EventAt = _Event.GetLocalPosition(m_Content.IsNotNULL() ? m_Content.transform : transform);
					if (BCanClose)
					{
						if (!m_Content.RectInLCS.Contains(_EventAt))
							Remove();
					}
				}

				if (BCanClose && _Event.Type == UIEventType.Input && _Event.KeyCode == KeyCode.Escape) // Key handle
					Remove();

				if (_Event.Type == UIEventType.Input) // Key handle
					this.UseEvent(_Event);

				if (_Event.Type == UIEventType.Input) // Key handle
					UseEvent(_Event);

				// With a background present, scroll events are consumed here too.
				if ((m_PropFlags & PropertyFlag.CreateBackground) != 0)
				{
					if (_Event.Type == UIEventType.Scroll)
						this.UseEvent(_Event);
				}
			}
		}
	}


	protected virtual void OnHidden()
	{
		ResetHotControlAndFocusControl();
		// Resetting the cache makes the next TryAutoHide after a re-show call the resolver afresh.
		m_PreviousAutoHide = null;
	}
	
	protected virtual void OnShown()
	{
		ResetHotControlAndFocusControl();
		TryAutoHide();
	}

	private void TryAutoHide()
	{
		// Auto-hide is considered only after the dialog has once been fully shown and while its
		// phase is enabled. The wait starts only when the answer changes to true. For example,
		// true on the first shown frame caches true and starts an m_AutoHideTime wait (3 s by
		// default), and later true frames return early.
		if (!m_Shown || m_Phase == null || !m_Phase.Enable)
			return;

		var canAutoHide = CanAutoHide();
		if (m_PreviousAutoHide != null && m_PreviousAutoHide.Value == canAutoHide)
			return;

		m_PreviousAutoHide = canAutoHide;
		if (m_PreviousAutoHide.Value)
			StartCoroutine(WaitAndHide());
	}

	private bool CanAutoHide()
	{
		// A time of 0 or less turns auto-hide off whatever the resolver would say; the resolver is
		// called only after the other two checks pass.
		return m_CanAutoHideResolver != null && (m_AutoHideTime > 0) && m_CanAutoHideResolver();
	}

	private System.Collections.IEnumerator WaitAndHide()
	{
		Print.Log("start auto hide dialog...");

		yield return new WaitForSeconds(m_AutoHideTime);

		Print.Log("remove dialog...");

		// Removes the dialog with a fade, not at once.
		Remove();
	}

	private void CreateView(CreateContentMethod _CreateContent)
	{
		// Alpha starts at 0 and FadeTo(1) raises it, separately from the phase slide.
		EnableAttribute(m_Color = new UIAttributeColor(this));
		m_Color.Alpha = 0F;
		// The starting state comes from DialogManager, and OnShown or OnHidden is run to match it.
		m_Phase = new Smoother(3f, DialogManager.instance.ResolveForStart(m_Behaviour));
		if (m_Phase.Enable)
			OnShown();
		else
			OnHidden();
		this.FadeTo(1f);
		
		if ((m_PropFlags & PropertyFlag.CreateBackground) != 0)
		{
			// The background spans the whole screen rect and ignores events, so input lands on the
			// dialog itself.
			m_Screen = UIBlackScreen.Create(this, "background", UICamera.ScreenRect);
			m_Screen.IgnoreEvents = true;
		}

		if (_CreateContent != null)
		{
			LinkChild(m_Content = _CreateContent(m_Rect));
			// Centres the content in the dialog's local rect, rounded to whole units: a 1024x768
			// local rect with 984x580 content gives x = 20, y = 94.
			if ((m_PropFlags & PropertyFlag.Recenter) != 0)
			{
				m_Content.Rect = new Rect
				{
					x = Mathf.Round((RectInLCS.width - m_Content.Rect.width) / 2f),
					y = Mathf.Round((RectInLCS.height - m_Content.Rect.height) / 2f),
					width = m_Content.Rect.width,
					height = m_Content.Rect.height,
				};
			}

			// m_Rect now follows the content, so Update's slide comes to rest where the content
			// was placed.
			m_Rect = m_Content.Rect;
		}

		Update();
	}

	private void CheckIsBecameVisible()
	{
		if (!m_Shown)
		{
			// Fires m_Show once, the first time the phase is enabled and has reached exactly 1.
			var _IsVisible = m_Phase.Enable && m_Phase.Phase == 1f;

			if (_IsVisible)
			{
				m_Shown = true;

				if (m_Show != null)
					m_Show();
			}
		}
	}

	private void FadeTo(float _Target, System.Action _Action = null)
	{
		// Only one fade runs at a time, so a new target replaces the old fade along with its
		// callback. On an inactive object no fade starts and _Action is never called.
		if (m_Process != null)
			StopCoroutine(m_Process);
		if (gameObject.activeInHierarchy)
			StartCoroutine(m_Process = FadeCoroutine(_Target, _Action));
	}

	private System.Collections.IEnumerator FadeCoroutine(float _Target, System.Action _Action)
	{
		Print.Log("Start dialog " + name + " animation to " + _Target);

		// Alpha moves by Time.deltaTime / 0.3 each frame, so a full 0-to-1 fade takes about 0.3 s.
		// At 60 fps each step is about 0.056, which is roughly 18 frames.
		float _Delta = _Target == 0f ? -1f : 1f;
		m_Closing = (_Target == 0f);
		do
		{
			yield return null;
			// The node can be destroyed between frames, so the coroutine stops without touching
			// it.
			if (this.IsNULL())
				yield break;

			m_Color.Alpha = Mathf.Clamp01(m_Color.Alpha + _Delta * Time.deltaTime / FADE_ANIMATION_TIME);
		}
		while (!Mathf.Approximately(m_Color.Alpha, _Target));

		if (_Action != null)
			_Action();
	}
}
