/*
 * Slots lobby that adds a zoom animation and a parallax background to the shared lobby. Initialize
 * attaches a UILobbyControllerSlots and registers this menu with it as a table filter, a table
 * display and a slots filter, then subscribes to the animator's phase. Each phase change, clamped
 * to 0..1, slides the filter and control panels away, zooms into the background and greys it.
 * Table-list updates call ParallaxBackground, which shifts the lobby background in step with the
 * scroll position and adds an eased push when the list is dragged past an end. The animator
 * handler is removed on disable and added again on enable.
 */
using System;
using UnityEngine;

public class MenuLobbySlots : MenuLobby, IUISlotsTableFilter
{
	/// <summary>
	/// Extra width, in UI units, that the lobby background has beyond the screen; it sets the
	/// background's starting shift to the left and caps the overscroll push.
	/// </summary>
	private const float BACKGROUND_OVERHEAD = 45f;

	private UILobbyControllerSlots m_LobbyController;

	private UISlotsBuyInWheel m_BuyInWheel;

	private UIImage m_LobbyBackground;

	private UIImage m_FriendsBackground;

	/// <summary>
	/// Last phase applied, always within 0..1; the Phase setter compares against it so the panels
	/// are re-laid out only on a real change.
	/// </summary>
	private float m_Phase;

	private SlotsLobbyAnimator Animator
	{
		get
		{
			// Returns null until Initialize adds the slots controller, because the is-test fails
			// on a null controller.
			return (!(this.Controller is UILobbyControllerSlots) ? null : ((UILobbyControllerSlots)this.Controller).Animator);
		}
	}

	public override UILobbyController Controller
	{
		get
		{
			return this.m_LobbyController;
		}
	}

	protected override UIBuyInWheelLobby BetsWheel
	{
		get
		{
			return this.m_BuyInWheel;
		}
	}

	protected override float FadeTime
	{
		get
		{
			// Once the zoom has started (phase above epsilon), no fade is applied.
			if (this.Animator != null && this.Animator.Phase > float.Epsilon)
			{
				return 0f;
			}
			return base.FadeTime;
		}
	}

	private float Phase
	{
		get
		{
			return this.m_Phase;
		}
		set
		{
			// Clamps the value and then ignores near-equal values, so repeated callbacks do not
			// re-run the three animations; for example, 1.3 is stored as 1.
			float single = Mathf.Clamp01(value);
			if (Mathf.Approximately(single, this.m_Phase))
			{
				return;
			}
			this.m_Phase = single;
			this.ProcessPhase();
		}
	}

	protected override string TableForYouString
	{
		get
		{
			return Language.Get("LOBBY_SLOT_FOR_YOU", false, null);
		}
	}

	protected override string BuyInWheelTitle
	{
		get
		{
			return Language.Get("SLOTS_LOBBY_BET_PER_LINE", false, null);
		}
	}

	public MenuLobbySlots()
	{
	}

	protected override void DoDestroy()
	{
		base.DoDestroy();
		if (this.m_TableList != null && this.m_TableList.TablesView != null)
		{
			this.m_TableList.OnUpdate -= new Action(this.ParallaxBackground);
		}
	}

	protected override void DoDisable()
	{
		base.DoDisable();
		if (this.Animator != null)
		{
			this.Animator.OnPhaseChanged -= new Action<float>(this.SlotsLobbyAnimator_PhaseChanged);
		}
	}

	protected override void DoEnable()
	{
		base.DoEnable();
		if (this.Animator != null)
		{
			// Reapplies the animator's current phase, so the layout catches up with any phase
			// change made while this menu was disabled.
			this.Animator.OnPhaseChanged += new Action<float>(this.SlotsLobbyAnimator_PhaseChanged);
			this.Phase = this.Animator.Phase;
		}
	}

	protected override void Initialize(PlayerInfo _SelectedFriend, bool _Switch)
	{
		// The component is added before base.Initialize, so Controller and Animator are non-null
		// afterwards; the lines that follow dereference Animator without a check.
		this.m_LobbyController = base.gameObject.AddComponent<UILobbyControllerSlots>();
		base.Initialize(_SelectedFriend, _Switch);
		this.Animator.TableList = this.m_TableList;
		this.m_LobbyController.TableFilters.Add(this);
		this.m_LobbyController.TableDisplays.Add(this);
		this.m_LobbyController.SlotsTableFilters.Add(this);
		this.m_LobbyController.PushValues();
		this.Animator.OnPhaseChanged += new Action<float>(this.SlotsLobbyAnimator_PhaseChanged);
		// If the animator's phase is 0 this does nothing, since m_Phase also starts at 0.
		this.Phase = this.Animator.Phase;
		if (this.m_TableList != null && this.m_TableList.TablesView != null)
		{
			this.m_TableList.OnUpdate += new Action(this.ParallaxBackground);
		}
	}

	public override void OnShow()
	{
		base.OnShow();
		if (this.Animator != null)
		{
			this.Animator.ZoomOut(false, null);
		}
	}

	public override void SwitchDisplayFriend(bool _Value, bool _UpdateCategory)
	{
		base.SwitchDisplayFriend(_Value, _UpdateCategory);
		// The two backgrounds are exclusive: exactly one of them is active for each value of
		// _Value.
		if (this.m_LobbyBackground != null)
		{
			this.m_LobbyBackground.gameObject.SetActive(!_Value);
		}
		if (this.m_FriendsBackground != null)
		{
			this.m_FriendsBackground.gameObject.SetActive(_Value);
		}
	}

	protected override void CreateWheel(UINode _ParentNode)
	{
		this.m_BuyInWheel = UISlotsBuyInWheel.Create(_ParentNode, "lobby_wheel", new Rect(55f, -2f, _ParentNode.RectInLCS.width, 145f), this.m_LobbyController, AppConfig.IS_HD);
	}

	protected override void CreateBackground()
	{
		// When no controller exists yet, the friends view is treated as hidden.
		bool showFriends = (this.Controller == null ? false : this.Controller.ShowFriends);
		Texture2D texture2D = ResourceManager.Load<Texture2D>("Backgrounds/lobby_background", true);
		if (texture2D != null)
		{
			UINode uINode = UINode.Create(this, "background_node", UICamera.ScreenRect, false);
			uINode.EnableAttribute(UIAttributeMask.ID, true);
			float width = (float)texture2D.width;
			float height = (float)texture2D.height;
			float widthToHeight = width / height;
			// The background keeps the texture's aspect ratio at full screen height and starts 45
			// units left of the node; for example, a 2048x1024 texture on a 768-high screen is
			// drawn 1536 wide.
			this.m_LobbyBackground = UITextureImage.Create(uINode, "background", new Rect(uINode.RectInLCS.x - 45f, uINode.RectInLCS.y, uINode.RectInLCS.height * widthToHeight, uINode.RectInLCS.height), texture2D, UIScaleMode.StretchToFill, UIReflectType.None, true);
			this.m_LobbyBackground.gameObject.SetActive(!showFriends);
			// Applied once here so the starting offset is set before any list update arrives.
			this.ParallaxBackground();
		}
		// The friends background is created even when the texture fails to load; AnimateBackground
		// colours it without checking for null.
		this.m_FriendsBackground = UIUtils.CreateBackground(this, UIUtils.EBackroundType.Lobby);
		this.m_FriendsBackground.gameObject.SetActive(showFriends);
	}

	protected override void CreateFilterPanel(UINode _Panel)
	{
		Rect mRect = _Panel.Rect;
		UIImage.Create(_Panel, "slots_image", new Rect(0f, 0f, 200f, mRect.height), this.LogoStyle, false);
		UIUtils.CreateVertBorderSeparator(_Panel, new Rect(200f, 0f, 4f, mRect.height));
		// The row holds a 200-wide logo, a 4-wide separator, the rules text, another separator and
		// a 200-wide back button, so the text gets the panel width minus 408; for example, a
		// 1024-wide panel gives 616.
		UIText.Create(_Panel, "table_rules_text", new Rect(204f, 0f, mRect.width - 400f - 4f - 4f, mRect.height), Language.Get("SLOTS_LOBBY_RULE_0", false, null), UIRender.GetStyle("lobby_slots_rules"), false);
		UIUtils.CreateVertBorderSeparator(_Panel, new Rect(mRect.width - 200f - 4f, 0f, 4f, mRect.height));
		base.CreateBackButton(_Panel, new Rect(mRect.width - 200f, 0f, 200f, mRect.height));
	}

	protected override void ChangeCategoryType(bool _IsProCategory)
	{
	}

	private void SlotsLobbyAnimator_PhaseChanged(float _Phase)
	{
		this.Phase = _Phase;
	}

	/// <summary>
	/// Maps the list's scroll position to a horizontal offset for the background. With no list,
	/// every width stays 0: the fraction falls back to 0.5, and both overscroll ratios become NaN,
	/// which fails both checks, so no push is added.
	/// </summary>
	private void ParallaxBackground()
	{
		float viewWidth = 0f;
		float contentWidth = 0f;
		float contentXMin = 0f;
		float contentXMax = 0f;
		if (this.m_TableList != null && this.m_TableList.TablesView != null)
		{
			UIDraggable tablesView = this.m_TableList.TablesView;
			viewWidth = tablesView.RectInLCS.width;
			contentWidth = tablesView.Movable.RectInLCS.width;
			contentXMin = tablesView.Movable.Rect.xMin;
			contentXMax = tablesView.Movable.Rect.xMax;
		}
		float scrollRange = contentWidth - viewWidth;
		// This is the share of the scroll range already passed. For example, a 1000 view, a 3000
		// content width and xMin of -1000 give 0.5. Content no wider than the view is held at 0.5.
		float scrollFraction = (contentWidth > viewWidth ? -contentXMin / scrollRange : 0.5f);
		float leftOverscroll = contentXMin / viewWidth;
		float rightOverscroll = (viewWidth - contentXMax) / viewWidth;
		float overscrollOffset = 0f;
		// A push is added only while the content is dragged past an end: its left edge is inside
		// the view with the fraction below 0, or its right edge is inside the view with the
		// fraction above 1.
		if (leftOverscroll > 0f && scrollFraction < 0f)
		{
			overscrollOffset = BACKGROUND_OVERHEAD * EaseFunction.EaseOutQuad.Get(Mathf.Clamp01(leftOverscroll));
		}
		else if (rightOverscroll > 0f && scrollFraction > 1f)
		{
			overscrollOffset = -BACKGROUND_OVERHEAD * EaseFunction.EaseOutQuad.Get(Mathf.Clamp01(rightOverscroll));
		}
		if (this.m_LobbyBackground != null)
		{
			float travelRange = (UICamera.ScreenRect.width - this.m_LobbyBackground.RectInLCS.width) + BACKGROUND_OVERHEAD * 2f;
			// At fraction 0 the offset is -45 plus any push; at fraction 1 it is the screen width
			// minus the background width plus 45.
			this.m_LobbyBackground.Offset = new Vector2(travelRange * Mathf.Clamp01(scrollFraction) + overscrollOffset - BACKGROUND_OVERHEAD, 0f);
		}
	}

	private void ProcessPhase()
	{
		this.AnimateBackground();
		this.AnimateFilterPanel();
		this.AnimateControlPanel();
	}

	/// <summary>
	/// As the phase goes from 0 to 1, the UV scale shrinks from 1 to 0.35 (phase 0.4 gives 0.74).
	/// The UV offset reaches 0.325 over phase 0..0.8, and the tint reaches grey over phase 0..0.4.
	/// </summary>
	private void AnimateBackground()
	{
		if (this.m_LobbyBackground == null)
		{
			return;
		}
		float offsetPhase = Utility.Remap01(this.Phase, 0f, 0.8f, false);
		float uvScale = Mathf.Lerp(1f, 0.35f, this.Phase);
		float uvOffset = Mathf.Lerp(0f, 0.325f, offsetPhase);
		this.m_LobbyBackground.UVMatrix = new Matrix4x4?(Matrix4x4.TRS(new Vector3(uvOffset, uvOffset), Quaternion.identity, new Vector3(uvScale, uvScale)));
		Color color = Color.Lerp(Color.white, Color.grey, Utility.Remap01(this.Phase, 0f, 0.4f, false));
		this.m_LobbyBackground.Color = color;
		this.m_FriendsBackground.Color = color;
	}

	/// <summary>
	/// During the first fifth of the phase, the control panel moves from resting at the viewport
	/// bottom down to the screen height, which is off screen.
	/// </summary>
	private void AnimateControlPanel()
	{
		if (this.m_ControlPanel == null)
		{
			return;
		}
		float slidePhase = Utility.Remap01(this.Phase, 0f, 0.2f, false);
		float shownY = UICamera.viewPort.height - this.m_ControlPanel.RectInLCS.height;
		float hiddenY = UICamera.ScreenRect.height;
		Vector2 offset = this.m_ControlPanel.Offset;
		offset.y = Mathf.Lerp(shownY, hiddenY, slidePhase);
		this.m_ControlPanel.Offset = offset;
	}

	/// <summary>
	/// Over the same first fifth of the phase, the filter panel rises by its own height.
	/// </summary>
	private void AnimateFilterPanel()
	{
		if (this.m_FilterPanel == null)
		{
			return;
		}
		float slidePhase = Utility.Remap01(this.Phase, 0f, 0.2f, false);
		Vector2 offset = this.m_FilterPanel.Offset;
		offset.y = Mathf.Lerp(0f, -this.m_FilterPanel.RectInLCS.height, slidePhase);
		this.m_FilterPanel.Offset = offset;
	}

	/// <summary>
	/// Implements the slots filter by forwarding to the wheel, which exists only after CreateWheel
	/// has run.
	/// </summary>
	public void UpdateCategory(string _CategoryID, bool _Instant)
	{
		if (this.m_BuyInWheel != null)
		{
			this.m_BuyInWheel.UpdateCategory(_CategoryID, _Instant);
		}
	}
}
