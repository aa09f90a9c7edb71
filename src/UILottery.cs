/*
 * Runs a scratch-card lottery window: it lays out a 2×4 grid of hidden values under a scratchable
 * cover and moves each ticket through states as the player scratches, wins or loses. Server
 * requests fetch a ticket (SeeLotteryTicket) and spend it (UseLotteryTicket). A store purchase
 * flow sells more tickets. An optional screenshot panel lets a win be shared. Create must run
 * once, through Instantiate, before anything else, and it builds every node that SetState,
 * ResetScratch and the rotators touch. After that, scratch events from UIScratch, button clicks,
 * network callbacks and Update drive the state machine. NodeRotator flip animations hide layout
 * swaps at the moment a panel is edge-on.
 */
using Network;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Network.Packets;
using UnityEngine;
using Object = UnityEngine.Object;

public class UILottery : UIFancyWindow
{
	/// <summary>
	/// Degrees per second for every NodeRotator flip, so a half turn takes 0.5 s. The rotator also
	/// uses it as the 360° wrap modulus.
	/// </summary>
	private const float ROTATE_WINDOW_SPEED = 360F;
	/// <summary>
	/// Pulses per second of the buy-more glow. Blink reuses it as the number of pulses to play.
	/// </summary>
	private const float BUY_MORE_SPELL_SPEED = 1.5F;
	/// <summary>
	/// Glow pulses per burst before the 3 s pause.
	/// </summary>
	private const int BLINK_NUM = 2;
	private const float BLINK_DELAY = 3F;
	/// <summary>
	/// Seconds the screenshot panel stays open after a return to a play state before it closes on
	/// its own.
	/// </summary>
	private const float SCREENSHOT_CLOSE_DELAY = 5F;
	/// <summary>
	/// Lowest alpha of the share panel content, so it never fades out completely.
	/// </summary>
	private const float MIN_ALPHA_SCREENSHOT = 0.35F;

	#region Variables
	private UINode m_PlayModeNode = null;
	private UINode m_WinModeNode = null;
	private UINode m_ScratchLayerRoot = null;
	private UINode m_ScratchBlocks = null;
	private UINode m_HelpWindowNode = null;
	private UINode m_CollectButtonNode = null;
	private UIButton m_CollectButton = null;
	private UINode m_BuyMoreButtonNode = null;
	private UIButton m_BuyMoreButton = null;
	private UINode m_ScratchPivot = null;

	private UINode m_ScratchOrigin = null;
	private UINode m_ScratchActiveLayer = null;
	private UINode m_LoseActiveLayer = null;

	private UIScratch m_Scratch = null;

	/// <summary>
	/// Current step of the ticket state machine. Change it only through SetState, which also
	/// updates the UI for the new state.
	/// </summary>
	private TicketState m_State = TicketState.ORIGIN;

	/// <summary>
	/// Scratch grids registered for the value labels, rebuilt by ResetScratch for each new ticket.
	/// </summary>
	private List<UIScratch.ScratchGrid> m_Grids = new List<UIScratch.ScratchGrid>();
	/// <summary>
	/// The eight value labels in row-major order, so index i is row i/4, column i%4. Each restyle
	/// replaces a label with a new UIText and stores the new one at the same index.
	/// </summary>
	private List<UIText> m_HiddenLabels = null;
	/// <summary>
	/// Cover images over each cell; their rects are registered as sound grids.
	/// </summary>
	private List<UINode> m_ScratchBlocksList = null;
	private UIText m_WinWindowValueLabel = null;
	private UIText m_TicketDescLabel = null;
	private UIText m_MaxWinLabel = null;

	private UINode m_BuyMoreSpellMask = null;

	private UILabel m_TitleLabel = null;

	private UINode m_WinNodePivot = null;

	private UINode m_DescAndMaxWinRootNode = null;

	private UINode m_FrontNodeForPArticles = null;

	#region Logic
	private TicketDesc m_Ticket = null;
	private LotteryDesc m_Context = null;

	/// <summary>
	/// Blocks a second UseTicket while the server has not answered, so one click cannot spend two
	/// tickets.
	/// </summary>
	private bool m_UseInProgress = false;

	/// <summary>
	/// Last screenshot taken. ShowScreenshot shows it from here and then clears it.
	/// </summary>
	private Texture2D m_Screenshot = null;

	/// <summary>
	/// The single lottery store tier found by InitProducts; it stays null until the store answers.
	/// </summary>
	private StoreTier m_TicketStoreItem = null;
	/// <summary>
	/// Set when the player pressed buy before the store item was known. Update retries the purchase
	/// once the item arrives.
	/// </summary>
	private bool m_BuyTicketRequest = false;
	private bool m_CloseIfBuyingFailed = false;
	/// <summary>
	/// When set, the processing overlay stays up after a purchase until Update sees the ticket
	/// count rise.
	/// </summary>
	private bool m_RemoveProcessingAfterTicketsNumIncreased = false;
	#endregion
	#region View
	private List<Widget> m_Widgets = new List<Widget>();

	private float m_BuyMoreButtonSpellPhase = 0.0F;
	private int m_BlinkCounter = 0;
	private float m_NextBlinkTime = 0.0F;

	/// <summary>
	/// Time after which CloseScreenshotCoroutine may close the panel. Each new request pushes it
	/// later.
	/// </summary>
	private float m_CloseScreenshotTime = 0.0F;
	/// <summary>
	/// Cleared by OpenScreenshotPanel, which cancels a close that is still pending.
	/// </summary>
	private bool m_CloseScreenshowRequest = false;

	private SoundStore m_SoundStore = null;

	private Action m_Close = null;

	/// <summary>
	/// Set when the store returned no usable ticket item. Later buy presses then neither show the
	/// overlay nor queue a request.
	/// </summary>
	private bool m_InitProductsFailed = false;

	#region Зоны
	private UINode m_RotateDialogNode = null;

	private UINode m_RotateTicketLayerNode = null;

	private TicketsWidget m_TicketWidget = null;

	#region Screenshot
	private UISlidingPanel m_ScreenshotPanel = null;
	private UIButton m_ScreenshotButton = null;
	private UINode m_ScreenshotAnimationNode = null;
	private UINode m_ScreenshotCameraNode = null;
	private bool m_ScreenshotBusy = false;
	#endregion
	#endregion

	/// <summary>
	/// Id of the latest button cross-fade. An older fade coroutine stops as soon as this changes.
	/// </summary>
	private int m_SwitchButtonCounter = 0;
	/// <summary>
	/// Null until the first button switch. That first switch is applied instantly and not faded.
	/// </summary>
	private bool? m_PrevCollectButtonState = null;

	/// <summary>
	/// Flips the whole ticket layer against the help page.
	/// </summary>
	private NodeRotator m_PlayAreaRotator = null;
	/// <summary>
	/// Flips the description and max-win labels against the win window.
	/// </summary>
	private NodeRotator m_DescRotator = null;
	/// <summary>
	/// Flips only the scratch pivot, with no front or back nodes, to hide ticket swaps.
	/// </summary>
	private NodeRotator m_ScratchZoneRotator = null;
	#endregion
	#endregion
	#region Properties
	/// <summary>
	/// Read by TicketsWidget to decide whether the ticket on screen is already counted as spent.
	/// </summary>
	public TicketState CurrTicketState
	{
		get { return m_State; }
	}

	/// <summary>
	/// Height of the bottom button row, scaled from a 78-unit design height.
	/// </summary>
	private float ButtonsAreaHeight
	{
		get { return 78.0F * YScale; }
	}

	/// <summary>
	/// Ratio of the window to the design size, used to scale design-unit measurements.
	/// </summary>
	private float YScale
	{
		get { return Rect.height / StandardSize.y; }
	}

	private float XScale
	{
		get { return Rect.width / StandardSize.x; }
	}

	/// <summary>
	/// One grid cell is the size of the scratch cover sprite, HD or not.
	/// </summary>
	private Vector2 BlockSize
	{
		get { return new Vector2(ScratchLayerStyle.SpriteSize.width, ScratchLayerStyle.SpriteSize.height); }
	}

	private UIStyle ScratchLayerStyle
	{
		get { return AppConfig.IS_HD ? UIRender.GetStyle("lottery_ticket_scratch_layer_hd") : UIRender.GetStyle("lottery_ticket_scratch_layer"); }
	}

	private UIStyle ScreenshotButtonStyle
	{
		get { return AppConfig.IS_HD ? UIRender.GetStyle("lottery_ticket_screenshot_button_hd") : UIRender.GetStyle("lottery_ticket_screenshot_button"); }
	}

	private UIStyle SliderBgStyle
	{
		get { return AppConfig.IS_HD ? UIRender.GetStyle("lottery_ticket_screenshot_slider_bg_hd") : UIRender.GetStyle("lottery_ticket_screenshot_slider_bg"); }
	}

	private UIStyle CollectButtonBgStyle
	{
		get { return AppConfig.IS_HD ? UIRender.GetStyle("lottery_ticket_collect_button_bg_hd") : UIRender.GetStyle("lottery_ticket_collect_button_bg"); }
	}

	private UIStyle BuymoreButtonBgStyle
	{
		get { return AppConfig.IS_HD ? UIRender.GetStyle("lottery_ticket_buymore_button_bg_hd") : UIRender.GetStyle("lottery_ticket_buymore_button_bg"); }
	}

	private UIStyle BuymoreSpellStyle
	{
		get { return AppConfig.IS_HD ? UIRender.GetStyle("lottery_ticket_buymore_spell_mask_hd") : UIRender.GetStyle("lottery_ticket_buymore_spell_mask"); }
	}

	/// <summary>
	/// Gap in pixels between cells and around the grid edge.
	/// </summary>
	private float Border
	{
		get { return 4.0F; }
	}

	private int ColNum
	{
		get { return 4; }
	}

	private int RowNum
	{
		get { return 2; }
	}

	private float CollectButtonWidth
	{
		get { return 366.0F; }
	}

	/// <summary>
	/// Title area 350 design units wide and 80 high, centred, with its top at the title
	/// background's top padding.
	/// </summary>
	private Rect TitleLabelRect
	{
		get
		{
			UIStyle titleLabelBgStyle = AppConfig.IS_HD ? UIRender.GetStyle("lottery_title_bg_hd") : UIRender.GetStyle("lottery_title_bg");
			float width = 350.0F / StandardSize.x * Rect.width;
			return new Rect(0.5F * (Rect.width - width), titleLabelBgStyle.Padding.top,
							width, 80.0F / StandardSize.y * Rect.height);
		}
	}

	/// <summary>
	/// Win box 482 design units wide, vertically centred in the gap between the title bottom and
	/// the scratch area top. For example, a title yMax of 100, a scratch top of 300 and a height of
	/// 80 give y = 0.5 × (300 + 100 − 80) = 160, leaving 60 above and below.
	/// </summary>
	private Rect WinRect
	{
		get
		{
			float winWindowWidth = 482.0F * Rect.width / StandardSize.x;
			// Height is scaled against a fixed 640 here, not against StandardSize.y.
			float winWindowHeight = 82.0F * Rect.height / 640.0F;
			float winWindowY = 0.5F * (GetScratchAreaRect().y + TitleLabelRect.yMax - winWindowHeight);
			return new Rect(0.5F * (Rect.width - winWindowWidth), winWindowY, winWindowWidth, winWindowHeight);
		}
	}
	#endregion

	#region Methods
	/// <summary>
	/// Factory: creates the component under the group and runs the full setup.
	/// </summary>
	public static UILottery Instantiate(UINode _Group, string _ID, Rect _Rect, LotteryDesc _LotteryDesc, Action _Close, UINode _RotateDialogNode)
	{
		UILottery window = UITools.CreateObject<UILottery>(_Group, _ID);
		window.Create(_Rect, _LotteryDesc, _Close, _RotateDialogNode);
		return window;
	}

	/// <summary>
	/// Builds the window. The order matters: the scratch zone, both bottom buttons and the win
	/// window must exist before Reset, because SetState and ResetScratch write to them. Scratch
	/// events are hooked only after the first Reset has filled the labels.
	/// </summary>
	private void Create(Rect _Rect, LotteryDesc _LotteryDesc, Action _Close, UINode _RotateDialogNode)
	{
		Create(_Rect);

		m_RotateDialogNode = _RotateDialogNode;

		m_Close = _Close;

		// Loads a sound store prefab and parents it to the window, so it is destroyed along with
		// the window.
		m_SoundStore = ((GameObject)Object.Instantiate(ResourceManager.Load("LotterySoundStore"))).GetComponent<SoundStore>();
		m_SoundStore.transform.parent = transform;
		m_SoundStore.Initialize(null, MultiviewSlot.ALL);

		Rect scratchAreaRect = GetScratchAreaRect();

		// Everything that flips away when help is shown hangs under this node.
		m_RotateTicketLayerNode = UINode.Create(this, "rotate_ticket_layer_node", RectInLCS, false);

		m_PlayModeNode = UINode.Create(m_RotateTicketLayerNode, "play_node", RectInLCS, false);

		// The pivot sits at the horizontal centre of the win rect, so scaling it in x squeezes the
		// win box about its middle. The child node is offset by half the width to match.
		m_WinNodePivot = UINode.Create(m_RotateTicketLayerNode, "win_node_pivot",
					 new Rect(WinRect.x + 0.5F * WinRect.width, WinRect.y, WinRect.width, WinRect.height), false);
		m_WinModeNode = UINode.Create(m_WinNodePivot, "win_node", new Rect(-0.5F * WinRect.width, 0.0F, WinRect.width, WinRect.height), false);

		m_ScratchLayerRoot = UINode.Create(m_PlayModeNode, "root", scratchAreaRect, false);
		// The help node is parented to the window itself, not to the rotating layer. CrtHelpWindow
		// fills it only on the first help press.
		m_HelpWindowNode = UINode.Create(this, "help_root",
										 new Rect(0.0F, 0.0F, scratchAreaRect.width, scratchAreaRect.height), false);


		CrtScratchZone();

		UIStyle helpButtonStyle = UIRender.GetStyle("lottery_ticket_help");
		float borderScale = AppConfig.IS_HD ? 0.5F : 1.0F;
		Vector2 helpButtonExtender = new Vector2(20.0F, 20.0F);
		Rect helpButtonRect = new Rect(Rect.width - borderScale * WindowPadding.x - helpButtonStyle.SpriteSize.width,
									   WindowPadding.y,
									   helpButtonStyle.SpriteSize.width + helpButtonExtender.x,
									   helpButtonStyle.SpriteSize.height + helpButtonExtender.y);
		UIButton.Create(this, "help_button", helpButtonRect, string.Empty, helpButtonStyle, RevertHelpScreen);


		// Ticket counter at the top right, sized in design units. It is updated every frame
		// through m_Widgets.
		m_TicketWidget = new TicketsWidget(m_RotateTicketLayerNode, new Rect(Rect.width - 210.0F / StandardSize.x * Rect.width, -2.0F, 132.0F / StandardSize.x * Rect.width, 166.0F / StandardSize.y * Rect.height), this);
		m_Widgets.Add(m_TicketWidget);

		// Balance display; its callback plays the collect sound.
		UIFancyBalance.Create(m_RotateTicketLayerNode, "balance",
							  new Rect(WindowPadding.x, WindowPadding.y, 0.0F, 0.0F),
							  () => Account.instance.Info.Amount, () =>
		{
			if (m_SoundStore != null)
				m_SoundStore.PlaySfx2D("lottery_collect", 1.0F);
		}, "LOTTERY_TICKET_BALANCE", Scale);

		UIStyle titleLabelBgStyle = AppConfig.IS_HD ? UIRender.GetStyle("lottery_title_bg_hd") : UIRender.GetStyle("lottery_title_bg");
		m_TitleLabel = UILabel.Create(this, "title", TitleLabelRect,
									  Language.Get("LOTTERY_TICKET_TITLE"), titleLabelBgStyle, false);

		// Shares the win pivot with the win node so that both faces flip around the same centre.
		m_DescAndMaxWinRootNode = UINode.Create(m_WinNodePivot, "desc_and_win_label_root", m_WinModeNode.Rect, false);

		UIStyle maxWinLabelStyle = UIRender.GetStyle("lottery_ticket_max_win_label");
		// Label positions are given as design-unit y minus WinRect.y, because their parent starts
		// at the win box top.
		Rect maxWinLabelRect = new Rect(0.0F,
										94.0F / StandardSize.y * Rect.height - WinRect.y,
										WinRect.width,
										44.0F / StandardSize.y * Rect.height);
		m_MaxWinLabel = UIText.Create(m_DescAndMaxWinRootNode, "maxwin", maxWinLabelRect, string.Empty, maxWinLabelStyle, false);

		UIStyle howtoLabelStyle = UIRender.GetStyle("lottery_ticket_howto_label");
		Rect ticketDescLabelRect = new Rect(0.0F,
											136.0F / StandardSize.y * Rect.height - WinRect.y,
											WinRect.width,
											35.0F / StandardSize.y * Rect.height);
		m_TicketDescLabel = UIText.Create(m_DescAndMaxWinRootNode, "howto", ticketDescLabelRect, string.Empty, howtoLabelStyle, false);

		
		CrtBuyMore();
		CrtCollectButton();
		CrtWinWindow();
	    
		// The share slider is built only where screenshots are supported, so m_ScreenshotPanel may
		// stay null.
		if (UIScreenshot.IsSupport)
			CrtScreenshotSlider();

		Reset(_LotteryDesc);

		m_Scratch.OnScratchBegin += OnScratchBegin;
		m_Scratch.OnScratchFinish += OnScratchFinished;
		m_Scratch.OnBlockScratched += OnBlockScratched;
		m_Scratch.OnRenderTextureRecreated += OnScratchTextureRecreate;

		// The play layer is the front face. The help node is the back face and uses layer
		// visibility, not SetActive.
		m_PlayAreaRotator = new NodeRotator(m_RotateTicketLayerNode, m_HelpWindowNode,
											m_RotateDialogNode, this, false, true);
		m_DescRotator = new NodeRotator(m_DescAndMaxWinRootNode, m_WinModeNode,
										m_WinNodePivot, this, false, false);
		m_ScratchZoneRotator = new NodeRotator(null, null, m_ScratchPivot, this, false, false);

		InitProducts();

		// With zero tickets the window opens straight into the no-tickets view.
		if (Account.instance.Info.LotteryTicketsNum == 0)
			SetState(TicketState.NOTICKETS);
	}

	/// <summary>
	/// Unhooks the scratch and store events hooked in Create and InitProducts, so static EventSink
	/// does not call into a destroyed window.
	/// </summary>
	protected override void DoDestroy()
	{
		base.DoDestroy();
		m_Scratch.OnScratchBegin -= OnScratchBegin;
		m_Scratch.OnScratchFinish -= OnScratchFinished;
		m_Scratch.OnBlockScratched -= OnBlockScratched;

		EventSink.PurchaseSuccess -= ProductPurchaseSuccess;
		EventSink.PurchaseFailed -= ProductPurchaseFailed;

		m_Scratch.OnRenderTextureRecreated -= OnScratchTextureRecreate;
	}

	/// <summary>
	/// Builds the share slider at the left of the button row, 0.269 of the window wide and
	/// vertically centred in the row. The content callback builds the background, a camera icon at
	/// the right edge, a SHARE caption and a full-size invisible button.
	/// </summary>
	private void CrtScreenshotSlider()
	{
		UIStyle bgStyle = SliderBgStyle;
		UISize panelSize = new UISize(76.0F * XScale, 76.0F * YScale);

		Rect panelRect = new Rect(0.0F,
								  Rect.height + 0.5F * (ButtonsAreaHeight - panelSize.height) - ButtonsAreaHeight - WindowPadding.y,
								  0.26914895F * Rect.width, panelSize.height);
		float stickOut = 0.4F;

		m_ScreenshotPanel = UISlidingPanel.Create(m_RotateTicketLayerNode, "screenshot", panelRect, stickOut, (_Node) =>
		{
			UIImage.Create(_Node, "scr_bg", _Node.RectInLCS, bgStyle, false);

			m_ScreenshotAnimationNode = UINode.Create(_Node, "anim", _Node.RectInLCS, false);

			UIStyle camStyle = ScreenshotButtonStyle;
			UISize camSize = camStyle.GetSpriteSize(UIStyleStateType.Normal);
			Rect camRect = new Rect(_Node.Rect.width - camSize.width - bgStyle.Padding.right, 0.5F * (panelSize.height - camSize.height),
									camSize.width, camSize.height);
			m_ScreenshotCameraNode = UIImage.Create(m_ScreenshotAnimationNode, "cam", camRect, camStyle, false);

			UIStyle textStyle = UIRender.GetStyle("lottery_ticket_share_button");
			string shareText = Language.Get("MENU_BASE_SHARE").ToUpper();
			// The caption ends at the camera icon and is as wide as 60% of the panel minus its x.
			// For example, a 250 panel with the icon at 190 gives width 150, textX 40 and a
			// caption width of 110.
			float widthInStickOut = (1.0F - stickOut) * _Node.RectInLCS.width;
			float rightOfStickOut = camRect.xMin;
			float textX = rightOfStickOut - widthInStickOut;
			Rect textRect = new Rect(textX, 0.0F, widthInStickOut - textX, _Node.RectInLCS.height);
			UIText.Create(m_ScreenshotAnimationNode, "text", textRect, shareText, textStyle, false);

			Rect buttonRect = _Node.RectInLCS;

			m_ScreenshotButton = UIButton.Create(_Node, "btn", buttonRect, string.Empty, UIStyle.none,  () =>
			{
				ShowScreenshot();
			});
			// Clicks stay disabled until the panel reports it is open.
			m_ScreenshotButton.Condition = false;
		}, (_State) =>
		{
			// Open state toggles the button. On close the cached screenshot is dropped so a stale
			// image is never shown.
			m_ScreenshotButton.Condition = _State;
			if (!_State)
			{
				m_Screenshot = null;
			}
		}, SliderUpdate);
	}

	/// <summary>
	/// Fills the help node with the area below the title down to the window bottom, less padding
	/// and the frame border. It holds a background and an HTML view of the help page. It starts
	/// hidden; the play-area rotator reveals it.
	/// </summary>
	private void CrtHelpWindow()
	{
		UIStyle windowFrameStyle = UIUtils.GetWindowFrameStyle(m_Close != null);
		Rect helpWindowRect = new Rect(GetScratchAreaRect().x, 1.000F * TitleLabelRect.yMax + 1.000F * WindowPadding.y,
									GetScratchAreaRect().width, 0.0F);
		helpWindowRect.height = Rect.height - helpWindowRect.yMin - WindowPadding.y - windowFrameStyle.Border.bottom;
		m_HelpWindowNode.Rect = helpWindowRect;

		UIStyle helpBgStyle = UIRender.GetStyle("lottery_help_bg");
		UIImage.Create(m_HelpWindowNode, "bg", m_HelpWindowNode.RectInLCS, helpBgStyle, false);

		Rect helpHtmlRect = helpBgStyle.RemovePaddingFromRect(m_HelpWindowNode.RectInLCS, UIStyleStateType.Normal);
		UIHtmlView.Create(m_HelpWindowNode, "help_html", helpHtmlRect, GetUrl(), true);

		m_HelpWindowNode.SetLayerVisibility(false);
	}

	/// <summary>
	/// Builds the scratch hierarchy: a pivot for flip animation, an origin, and under it the active
	/// layer (value labels plus UIScratch) and the lose layer. The cover blocks are created after
	/// UIScratch because they live under its BlocksNode.
	/// </summary>
	private void CrtScratchZone()
	{
		m_ScratchPivot = UINode.Create(m_ScratchLayerRoot, "Scratch_pivot", m_ScratchLayerRoot.RectInLCS, true);

		m_ScratchOrigin = UINode.Create(m_ScratchPivot, "scratch_origin", m_ScratchPivot.RectInLCS, false);
		m_ScratchActiveLayer = UINode.Create(m_ScratchOrigin, "active", m_ScratchOrigin.RectInLCS, false);
		m_LoseActiveLayer = UINode.Create(m_ScratchOrigin, "lose", m_ScratchOrigin.RectInLCS, false);

		CrtNumberBlocks();
		m_Scratch = UIScratch.Create(m_ScratchActiveLayer, "LotteryScratch", m_ScratchOrigin.RectInLCS, Layers.RenderToTexture, m_SoundStore);
		CrtScratchBlocks();

		// Each cover cell's rect becomes a sound region of the scratch.
		foreach (UINode block in m_ScratchBlocksList)
		{
			m_Scratch.RegisterSoundGrid(block.Rect);
		}

		CrtLoseBlocks();
	}

	/// <summary>
	/// No-tickets face: the frame background, a background inset by Border on every side, and the
	/// "buy more" message.
	/// </summary>
	private void CrtLoseBlocks()
	{
		Rect activeAreaFrameRect = GetScratchAreaRect();
		activeAreaFrameRect.x = 0.0F;
		activeAreaFrameRect.y = 0.0F;
		UIImage.Create(m_LoseActiveLayer, "bg", activeAreaFrameRect, UIRender.GetStyle("lottery_scratch_layer_bg"), false);

		Rect activeAreaRect = GetScratchAreaRect();
		activeAreaRect.x = 0.0F;
		activeAreaRect.y = 0.0F;
		RectOffset loseAreaOffset = new RectOffset((int)Border, (int)Border, (int)Border, (int)Border);
		activeAreaRect = loseAreaOffset.Remove(activeAreaRect);
		UIImage.Create(m_LoseActiveLayer, "bg", activeAreaRect, UIRender.GetStyle("lottery_ticket_lose_bg"), false);

		UIStyle nomoreTicketStyle = AppConfig.IS_HD ? UIRender.GetStyle("lottery_ticket_lose_text_hd") : UIRender.GetStyle("lottery_ticket_lose_text");
		UIText.Create(m_LoseActiveLayer, "nomore", activeAreaRect,
					  Language.Get("LOTTERY_TICKET_NOTICKET_BUYMORE"),
					  nomoreTicketStyle, false);
	}

	/// <summary>
	/// Win box: background, pattern, rays, value label and lamps share the rect inside the black
	/// border padding, and the frame wraps it by adding that padding back. The node starts
	/// inactive; m_DescRotator shows it.
	/// </summary>
	private void CrtWinWindow()
	{
		UIStyle winWindowStyle = UIRender.GetStyle("lottery_ticket_win_bg");
		UIStyle winBoredrStyle = UIRender.GetStyle("lottery_ticket_win_border_black");
		Rect winWindowRect = WinRect;
		winWindowRect.x = 0.0F; winWindowRect.y = 0.0F;
		winWindowRect = winBoredrStyle.RemovePaddingFromRect(winWindowRect, UIStyleStateType.Normal);
		UIImage.Create(m_WinModeNode, "win_bg", winWindowRect, winWindowStyle, false);

		UIStyle winBgPattern = UIRender.GetStyle("lottery_ticket_win_bg_pattern");
		UIImage.Create(m_WinModeNode, "bg_pattern", winWindowRect, winBgPattern, false);

		UIRays.Create(m_WinModeNode, "rays", winWindowRect, true);

		UIStyle priceLabelStyle = UIRender.GetStyle("lottery_ticket_win_value_label");
		// ResetScratch overwrites this text with the ticket's result description.
		m_WinWindowValueLabel = UIText.Create(m_WinModeNode, "win_value",
											  winWindowRect,
											  "$1,000,000", priceLabelStyle, false);

		Rect winBorderRect = winBoredrStyle.AddPaddingToRect(winWindowRect, UIStyleStateType.Normal);
		UIImage.Create(m_WinModeNode, "frame", winBorderRect, winBoredrStyle, false);

		UIStyle lampsStyle = UIRender.GetStyle("lottery_ticket_win_light_border_offset");

		UILotteryWinLights.Create(m_WinModeNode, "lamps", lampsStyle.AddPaddingToRect(winWindowRect, UIStyleStateType.Normal));
		m_WinModeNode.gameObject.SetActive(false);
	}

	/// <summary>
	/// Collect button in the same rect as the buy-more button. TurnCollectButton fades between the
	/// two.
	/// </summary>
	private void CrtCollectButton()
	{
		UIStyle windowFrameStyle = UIUtils.GetWindowFrameStyle(m_Close != null);
		// Width is 366/940 of the window, right-aligned inside the frame border and padding, in
		// the bottom button row.
		Rect collectButtonRect = new Rect(Rect.width - windowFrameStyle.Border.right - windowFrameStyle.Padding.right - (CollectButtonWidth / 940 * Rect.width), 
						 Rect.height - ButtonsAreaHeight - WindowPadding.y,
						 CollectButtonWidth / 940 * Rect.width, ButtonsAreaHeight);

		m_CollectButtonNode = UINode.Create(m_RotateTicketLayerNode, "collect_node_root", collectButtonRect, false);

		UIStyle collectButtonBgStyle = CollectButtonBgStyle;
		UIImage.Create(m_CollectButtonNode, "bg", m_CollectButtonNode.RectInLCS, collectButtonBgStyle, false);

		UIStyle collectButtonStyle = UIRender.GetStyle("lottery_ticket_collect_button");
		Rect butonRect = collectButtonBgStyle.RemovePaddingFromRect(m_CollectButtonNode.RectInLCS, UIStyleStateType.Normal);
		m_CollectButton = UIButton.Create(m_CollectButtonNode, "collect_button", butonRect,
							 Language.Get("LOTTERY_TICKET_COLLECT_BUTTON"),
							 collectButtonStyle, delegate
		{
			// If help is showing, flip back first so the win is visible.
			if (!m_PlayAreaRotator.Front)
				RevertHelpScreen();
			// Disabled at once so repeated clicks cannot start several collects.
			SetClickable(m_CollectButton, false);
			// With the share panel open, a screenshot is taken silently before collecting, so the
			// win is captured before the ticket is replaced.
			if (ExtensionUINode.IsNotNULL(m_ScreenshotPanel) && m_ScreenshotPanel.Opened())
			{
				TakeScreenshot(false, Collect);
			}
			else
			{
				Collect();
			}
		}, UIButtonHoverModificator.BelowTextAppearingEffect);
	}

	/// <summary>
	/// Spends the ticket. If tickets remain, the next one is fetched with a flip animation;
	/// otherwise the view flips to no tickets.
	/// </summary>
	private void Collect()
	{
		UseTicket(delegate
		{
			if (Account.instance.Info.LotteryTicketsNum > 0)
			{
				SeeTicket(true);
			}
			else
			{
				GotoNoTicketsWithAnimation();
			}
		});
	}

	/// <summary>
	/// Buy-more button with a glow mask on top of its background, in the same rect as the collect
	/// button. The first glow burst is scheduled BLINK_DELAY seconds after creation.
	/// </summary>
	private void CrtBuyMore()
	{
		UIStyle windowFrameStyle = UIUtils.GetWindowFrameStyle(m_Close != null);
		Rect collectButtonRect = new Rect(Rect.width - windowFrameStyle.Border.right - windowFrameStyle.Padding.right - CollectButtonWidth / 940.0F * Rect.width,
					 Rect.height - ButtonsAreaHeight - WindowPadding.y,
					 CollectButtonWidth / 940.0F * Rect.width, ButtonsAreaHeight);

		m_BuyMoreButtonNode = UINode.Create(m_RotateTicketLayerNode, "buymore_root_node", collectButtonRect, false);

		UIStyle buyMoreButtonBgStyle = BuymoreButtonBgStyle;
		Rect spellRect = new Rect(0.0F, 0.0F, m_BuyMoreButtonNode.Rect.width, m_BuyMoreButtonNode.Rect.height);
		UIImage.Create(m_BuyMoreButtonNode, "bg", m_BuyMoreButtonNode.RectInLCS, buyMoreButtonBgStyle, false);

		UIStyle buymoreSpellStyle = BuymoreSpellStyle;
		m_BuyMoreSpellMask = UIImage.Create(m_BuyMoreButtonNode, "spell", spellRect, buymoreSpellStyle, false);

		UIStyle buymoreButtonStyle = UIRender.GetStyle("lottery_ticket_buymore_button");
		Rect buymoreButtonRect = buyMoreButtonBgStyle.RemovePaddingFromRect(m_BuyMoreButtonNode.RectInLCS, UIStyleStateType.Normal);
		m_BuyMoreButton = UIButton.Create(m_BuyMoreButtonNode, "buymore_button", buymoreButtonRect,
							 Language.Get("LOTTERY_TICKET_BUY_MORE").ToUpper(),
							 buymoreButtonStyle, BuyTickets, UIButtonHoverModificator.BelowTextAppearingEffect);

		m_NextBlinkTime = Time.time + BLINK_DELAY;
	}

	/// <summary>
	/// Runs every frame. It updates widgets, then handles at most one of: a queued purchase,
	/// tickets arriving while in no-tickets, or the buy-more glow. These are checked in that order.
	/// </summary>
	private void Update()
	{
		foreach (Widget widget in m_Widgets)
		{
			widget.Update();
		}

		if (m_BuyTicketRequest)
		{
			// The overlay from the first press is removed before BuyTickets creates a new one.
			if (m_TicketStoreItem != null)
			{
				UIProcessing.DestroyInstance();
				BuyTickets();
				m_BuyTicketRequest = false;
			}
		}
		else if (m_State == TicketState.NOTICKETS && Account.instance.Info.LotteryTicketsNum > 0)
		{
			// Tickets arrived, for example after a purchase. The overlay kept by
			// ProductPurchaseSuccess is removed, and the state goes to NONE with scratching
			// stopped while SeeTicket fetches the new ticket.
			if (m_RemoveProcessingAfterTicketsNumIncreased)
			{
				UIProcessing.DestroyInstance();
			}
			SetState(TicketState.NONE);
			SeeTicket();
		}
		else if (Time.time >= m_NextBlinkTime)
		{
			if (ExtensionUINode.IsNotNULL(m_BuyMoreSpellMask))
			{
				// Phase grows by 1.5 per second and wraps at 1, so one pulse lasts about 0.67 s. A
				// drop in the value means a pulse just ended. After BLINK_NUM pulses the next
				// burst waits BLINK_DELAY seconds.
				m_BuyMoreButtonSpellPhase += Time.deltaTime * BUY_MORE_SPELL_SPEED;
				float oldPhase = m_BuyMoreButtonSpellPhase;
				float step = 1.0F;
				m_BuyMoreButtonSpellPhase = Mathf.Repeat(m_BuyMoreButtonSpellPhase, step);

				if (oldPhase > m_BuyMoreButtonSpellPhase)
				{
					m_BlinkCounter = (m_BlinkCounter + 1) % BLINK_NUM;
					if (m_BlinkCounter == 0)
					{
						m_NextBlinkTime = Time.time + BLINK_DELAY;
					}
				}

				// Triangle wave: phase 0.25 and 0.75 both give alpha 0.5, and phase 0.5 gives full
				// alpha.
				float actualPhase = m_BuyMoreButtonSpellPhase <= 0.5F ? m_BuyMoreButtonSpellPhase : 1.0F - m_BuyMoreButtonSpellPhase;
				SetupBuyMoreButtonColor(Mathf.Clamp01(actualPhase / 0.5F));
			}
		}
		else
		{
			// Between bursts the phase resets, so each burst starts from zero alpha.
			m_BuyMoreButtonSpellPhase = 0.0F;
		}
	}

	/// <summary>
	/// Panel animation hook. While the flag is set, content alpha follows the phase from 0.35 to 1
	/// (phase 0.5 gives 0.675). Otherwise, once the phase reaches 1, a blink starts; running
	/// coroutines are stopped first so two blinks never overlap.
	/// </summary>
	private void SliderUpdate(float _Phase, bool _SrcState, UINode _ContentNode)
	{
		if (_SrcState)
		{
			_ContentNode.StopAllCoroutines();
			float alpha = MIN_ALPHA_SCREENSHOT + _Phase * (1.0F - MIN_ALPHA_SCREENSHOT);
			m_ScreenshotAnimationNode.SetAlpha(alpha);
		}
		else
		{
			if (_Phase >= 1.0F || Mathf.Approximately(_Phase, 1.0F))
			{
				_ContentNode.StopAllCoroutines();
				_ContentNode.StartCoroutine(Blink(m_ScreenshotAnimationNode));
			}
		}
	}

	/// <summary>
	/// Pulses alpha between MIN_ALPHA_SCREENSHOT and 1 in 0.5 s triangle loops. It runs for 1.5
	/// loops (0.75 s), then leaves the node fully opaque.
	/// </summary>
	private IEnumerator Blink(UINode _Node)
	{
		float start = Time.time;
		float loopsNum = BUY_MORE_SPELL_SPEED;
		float animPhase = 0.0F;

		do
		{
			float loopTimeLen = 0.5F;
			float loopTime = Mathf.Repeat(Time.time - start, loopTimeLen);
			float loopPhase = 2.0F * loopTime / loopTimeLen;

			if (loopPhase > 1.0F)
			{
				loopPhase = 2.0F - loopPhase;
			}

			float currAlpha = MIN_ALPHA_SCREENSHOT + loopPhase * (1.0F - MIN_ALPHA_SCREENSHOT);
			_Node.SetAlpha(currAlpha);

			animPhase = (Time.time - start) / (loopsNum * loopTimeLen);
			yield return null;
		} while (animPhase <= 1.0F);

		_Node.SetAlpha(1.0F);
	}

	/// <summary>
	/// Makes the glow burst start on the next frame, with a fresh pulse count.
	/// </summary>
	private void ImmidiateBlink()
	{
		m_BlinkCounter = 0;
		m_NextBlinkTime = Time.time;
	}

	private void SetupBuyMoreButtonColor(float _Phase)
	{
		m_BuyMoreSpellMask.SetAlpha(_Phase);
	}
	/// <summary>
	/// Asks the server for the current ticket and rebuilds the grid from it, flipping the scratch
	/// zone if requested. The counter is frozen meanwhile, and both callbacks do nothing if the
	/// window was destroyed.
	/// </summary>
	private void SeeTicket(bool _SwitchWithAnimation = false)
	{
		m_TicketWidget.Freeze(true);
		GameClient.instance.Send(new SeeLotteryTicket(delegate(LotteryDesc _Lottery)
		{
			if (ExtensionUINode.IsNULL(this))
				return;

			m_TicketWidget.Freeze(false);

			if (_SwitchWithAnimation)
			{
				ResetWithAnimation(_Lottery);
			}
			else
			{
				Reset(_Lottery);
			}
		}, delegate(string _Error)
		{
			if (ExtensionUINode.IsNULL(this))
				return;

			m_TicketWidget.Freeze(false);
			Print.LogError(string.Format("Error use lottery ticket: " + _Error));
		}));
	}

	/// <summary>
	/// Tells the server the ticket is spent. On success it stores the returned ticket count and
	/// calls back. On error it still marks the ticket used and reloads the ticket, so the view
	/// stays in step with the server.
	/// </summary>
	private void UseTicket(Action _OnSuccess)
	{
		if (m_UseInProgress)
			return;
		m_UseInProgress = true;
		m_TicketWidget.Freeze(true);
		GameClient.instance.Send(new UseLotteryTicket(delegate(int _TicketsNum)
		{
			if (ExtensionUINode.IsNULL(this))
				return;

			m_TicketWidget.Freeze(false);
			m_UseInProgress = false;
			if (m_Ticket != null)
				m_Ticket.Used = true;
			Account.instance.Info.LotteryTicketsNum = _TicketsNum;
			if (_OnSuccess != null)
			{
				_OnSuccess();
			}
		},
		delegate
		{
			if (ExtensionUINode.IsNULL(this))
				return;

			m_TicketWidget.Freeze(false);
			m_UseInProgress = false;
			if (m_Ticket != null)
				m_Ticket.Used = true;

			SeeTicket();
		}));
	}

	/// <summary>
	/// Rebuilds state and labels from a ticket without animation.
	/// </summary>
	private void Reset(LotteryDesc _Lottery)
	{
		SetNewTicketState(_Lottery);
		ResetScratch();
	}

	/// <summary>
	/// Flips the scratch zone away. At the edge-on moment it clears the grid and switches to no
	/// tickets, so the swap is hidden; scratching resumes when the flip ends.
	/// </summary>
	private void GotoNoTicketsWithAnimation()
	{
		bool prevStop = m_Scratch.Stop;
		m_Scratch.Stop = true;
		m_TicketWidget.Freeze(true);
		m_Scratch.Stop = true;

		// The description face is brought back if the win box was showing.
		if (!m_DescRotator.Front)
			m_DescRotator.Switch();

		m_ScratchZoneRotator.Switch(delegate()
		{
			m_Scratch.Stop = prevStop;
			ResetScratch();
			SetState(TicketState.NOTICKETS);
		}, delegate()
		{
			m_TicketWidget.Freeze(false);
			m_Scratch.Stop = false;
		});
	}

	/// <summary>
	/// Loads the new ticket state first, then flips the scratch zone and swaps the labels when it
	/// is edge-on. Scratch stopping and the counter are restored when the flip ends.
	/// </summary>
	private void ResetWithAnimation(LotteryDesc _Lottery)
	{
		SetNewTicketState(_Lottery);
		bool prevStop = m_Scratch.Stop;
		m_Scratch.Stop = true;
		m_TicketWidget.Freeze(true);

		if (!m_DescRotator.Front)
			m_DescRotator.Switch();

		m_ScratchZoneRotator.Switch(delegate()
		{
			ResetScratch();
		}, delegate()
		{
			m_TicketWidget.Freeze(false);
			m_Scratch.Stop = prevStop;
		});
	}

	/// <summary>
	/// The LOSED state is set before the ticket is spent, so the counter already shows one less.
	/// After the server confirms, the lose screen stays for 2 s.
	/// </summary>
	private void SetupLoseState()
	{
		SetState(TicketState.LOSED);

		UseTicket(delegate()
		{
			StartCoroutine(LoseAnimationCoroutine());
		});
	}

	private IEnumerator LoseAnimationCoroutine()
	{
		m_TicketWidget.Freeze(true);
		yield return new WaitForSeconds(2.0F);
		m_TicketWidget.Freeze(false);

		if (Account.instance.Info.LotteryTicketsNum == 0)
		{
			GotoNoTicketsWithAnimation();
		}
		else
		{
			SeeTicket(true);
		}
	}

	/// <summary>
	/// Stores the ticket source so a texture rebuild can reuse it. The state is ORIGIN only when
	/// there is a ticket and the account has tickets; otherwise it is NOTICKETS.
	/// </summary>
	private void SetNewTicketState(LotteryDesc _Lottery)
	{
		if (ExtensionUINode.IsNULL(this))
			return;

		m_Context = _Lottery;

		m_Ticket = new TicketDesc(_Lottery);
		if (_Lottery != null && Account.instance.Info.LotteryTicketsNum > 0)
		{
			SetState(TicketState.ORIGIN);
		}
		else
		{
			SetState(TicketState.NOTICKETS);
		}
	}

	/// <summary>
	/// Clears the scratch and replaces each of the eight value labels with one showing the new
	/// ticket's value, or empty when values are missing. Each label gets a scratch grid. A missing
	/// old label is logged and skipped, so the lists can end up shorter than eight.
	/// </summary>
	private void ResetScratch()
	{
		m_Scratch.Reset();

		List<TicketDesc.BlockDesc> desc = m_Ticket.GetBlocksValues();

		List<UIText> newLabels = new List<UIText>();
		m_Grids.Clear();

		for (int i = 0; i < RowNum * ColNum; i++)
		{
			UIText oldLabel = null;
			if (m_HiddenLabels != null && i < m_HiddenLabels.Count)
			{
				oldLabel = m_HiddenLabels[i];
			}

			if (ExtensionUINode.IsNULL(oldLabel))
			{
				Print.LogError("oldLabel = null, i: " + i);
				continue;
			}

			TicketDesc.BlockDesc blockDesc = null;
			if (desc != null && i < desc.Count)
				blockDesc = desc[i];

			UIStyle blockValueStyle = UIRender.GetStyle("lottery_ticket_block_number");
			string value = blockDesc == null ? string.Empty : blockDesc.GetLabelValue();
			UIText newLabel = UIText.Create(oldLabel.Parent, "label", oldLabel.Rect, value, blockValueStyle, false);
			newLabel.Text = value;

			oldLabel.Remove(-1.0F);

			newLabels.Add(newLabel);
			Rect scratchRect = new Rect(newLabel.Rect.x + newLabel.Bounding.x,
										newLabel.Rect.y + newLabel.Bounding.y, newLabel.Bounding.width, newLabel.Bounding.height);
			// Only the middle 60% of the label's height counts as scratch area. For example, a
			// bounds height of 50 moves y down 10 and leaves 30.
			float lrPaddingsPercent = 0.4F;
			scratchRect.y += 0.5F * lrPaddingsPercent * scratchRect.height;
			scratchRect.height *= 1.0F - lrPaddingsPercent;
			m_Grids.Add(m_Scratch.RegisterGrid(scratchRect));
		}

		m_HiddenLabels = newLabels;

		m_WinWindowValueLabel.Text = m_Ticket.GetResultDesc();
	}

	/// <summary>
	/// Central state switch. Leaving COLLECT_WIN first flips the win box back. Each case then sets
	/// visible layers, texts, button choice and whether scratching is stopped.
	/// </summary>
	private void SetState(TicketState _State)
	{
		if (m_State == TicketState.COLLECT_WIN && _State != TicketState.COLLECT_WIN)
			if (!m_DescRotator.Front)
				RevertWinWindowScreen();

		m_State = _State;

		switch (m_State)
		{
			case TicketState.NONE:
				OriginState();
				m_Scratch.Stop = true;
				SetupBuyMoreButtonColor(0.0F);
				break;
			case TicketState.ORIGIN:
				OriginState();
				m_Scratch.Stop = false;
				break;
			case TicketState.NOTICKETS:
				TurnCollectButton(false);
				m_LoseActiveLayer.gameObject.SetActive(true);
				m_ScratchActiveLayer.gameObject.SetActive(false);
				if (!m_WinModeNode.gameObject.activeSelf)
				{
					m_TicketDescLabel.Text = Language.Get("LOTTERY_NEED_TICKETS");
					m_MaxWinLabel.Text = Language.Format("LOTTERY_TICKET_MAX_WIN", Utility.ToDisplayCurrencyString(Account.instance.MaxLotteryWin, true, false, false, true));
				}
				// Scratching stays stopped unless the ticket on screen was already spent.
				m_Scratch.Stop = m_Ticket == null || !m_Ticket.Used;

				ImmidiateBlink();
				break;
			case TicketState.SCRATCHING_PRCOESS:
				OriginState();
				m_Scratch.Stop = false;
				break;
			case TicketState.COLLECT_WIN:
				// Win: show the win box with the collect button, restyle the labels to reveal
				// winners, flip the description to the win face and open the share panel.
				m_SoundStore.PlaySfx2D("lottery_win", -1.0F);

				m_WinModeNode.gameObject.SetActive(true);
				m_PlayModeNode.gameObject.SetActive(true);
				TurnCollectButton(true);
				SetClickable(m_CollectButton, true);
				m_TitleLabel.Text = Language.Get("LOTTERY_TICKET_YOU_WIN");
				SpellWinLabels();
				m_Scratch.Stop = false;

				SetupBuyMoreButtonColor(0.0F);
				RevertWinWindowScreen();
				OpenScreenshotPanel();
				break;
			case TicketState.LOSED:
				m_SoundStore.PlaySfx2D("lottery_lose", -1.0F);
				m_WinModeNode.gameObject.SetActive(false);
				m_PlayModeNode.gameObject.SetActive(true);
				TurnCollectButton(false);
				m_TicketDescLabel.Text = Language.Get("LOTTERY_TICKET_WIN_HOWTO");
				m_TitleLabel.Text = Language.Get("LOTTERY_TICKET_YOU_R_LOSER");
				m_Scratch.Stop = false;

				SetupBuyMoreButtonColor(0.0F);
				break;
		}
	}

	/// <summary>
	/// Fades to the collect or buy-more button. A request for the shown button is ignored, and the
	/// first call applies instantly.
	/// </summary>
	private void TurnCollectButton(bool _On)
	{
		if (m_PrevCollectButtonState.HasValue && _On == m_PrevCollectButtonState)
			return;

		if (_On)
		{
			SwitchButtons(m_CollectButtonNode, m_BuyMoreButtonNode, !m_PrevCollectButtonState.HasValue);
		}
		else
		{
			SwitchButtons(m_BuyMoreButtonNode, m_CollectButtonNode, !m_PrevCollectButtonState.HasValue);
		}

		m_PrevCollectButtonState = _On;
	}

	/// <summary>
	/// Each switch gets a new id, which makes any fade still running give up.
	/// </summary>
	private void SwitchButtons(UINode _Active, UINode _Unactive, bool _Immidiate)
	{
		++m_SwitchButtonCounter;
		StartCoroutine(SwitchButtonsCoroutine(_Active, _Unactive, m_SwitchButtonCounter, _Immidiate));
	}

	/// <summary>
	/// Cross-fades over 0.2 s with both nodes active, then hides the inactive one. It exits early
	/// if a newer switch took over.
	/// </summary>
	private IEnumerator SwitchButtonsCoroutine(UINode _Active, UINode _Unactive, int _Id, bool _Immidiate)
	{
		if (_Immidiate)
		{
			_Active.SetAlpha(1.0F);
			_Unactive.SetAlpha(0.0F);
			_Active.gameObject.SetActive(true);
			_Unactive.gameObject.SetActive(false);
			yield break;
		}

		_Active.gameObject.SetActive(true);
		_Unactive.gameObject.SetActive(true);

		float start = Time.time;
		float len = 0.2F;
		float phase = 0.0F;
		do
		{
			if (_Id != m_SwitchButtonCounter)
				yield break;
			phase = Mathf.Clamp01((Time.time - start) / len);
			_Active.SetAlpha(phase);
			_Unactive.SetAlpha(1.0F - phase);
			yield return null;
		} while (phase < 1.0F);

		if (_Id != m_SwitchButtonCounter)
			yield break;

		_Active.SetAlpha(1.0F);
		_Unactive.SetAlpha(0.0F);
		_Active.gameObject.SetActive(true);
		_Unactive.gameObject.SetActive(false);
	}

	/// <summary>
	/// Opens the share panel with no cached screenshot and cancels any pending auto-close.
	/// </summary>
	private void OpenScreenshotPanel()
	{
		m_Screenshot = null;
		if (ExtensionUINode.IsNotNULL(m_ScreenshotPanel))
		{
			m_ScreenshotPanel.Open();
		}

		m_CloseScreenshowRequest = false;
	}

	/// <summary>
	/// Schedules the panel to close SCREENSHOT_CLOSE_DELAY seconds from now.
	/// </summary>
	private void SetScreenshotCloseRequest()
	{
		m_CloseScreenshotTime = Time.time + SCREENSHOT_CLOSE_DELAY;
		m_CloseScreenshowRequest = true;
		StartCoroutine(CloseScreenshotCoroutine());
	}

	/// <summary>
	/// After waiting, closes only if the request is still set and its time has come. A later
	/// request pushed the time out, and an open cancelled it, so older coroutines do nothing.
	/// </summary>
	private IEnumerator CloseScreenshotCoroutine()
	{
		yield return new WaitForSeconds(m_CloseScreenshotTime - Time.time);
		if (m_CloseScreenshowRequest && (Time.time >= m_CloseScreenshotTime))
		{
			m_CloseScreenshowRequest = false;
			if (ExtensionUINode.IsNotNULL(m_ScreenshotPanel))
			{
				m_ScreenshotPanel.Close();
				m_Screenshot = null;
			}
		}
	}

	/// <summary>
	/// Replaces each value label with one styled as winning or merely scratched, so the result
	/// shows on every cell. Cells without a label are skipped.
	/// </summary>
	private void SpellWinLabels()
	{
		List<UIText> newLabels = new List<UIText>();

		List<TicketDesc.BlockDesc> desc = m_Ticket.GetBlocksValues();

		for (int i = 0; i < desc.Count; ++i)
		{
			TicketDesc.BlockDesc blockDesc = desc[i];
			if (m_HiddenLabels.Count - 1 < i)
				continue;

			UIText oldLabel = m_HiddenLabels[i];

			if (ExtensionUINode.IsNULL(oldLabel))
				continue;

			UIStyle blockWinnedValueStyle = blockDesc.Win ? UIRender.GetStyle("lottery_ticket_block_number_win") : UIRender.GetStyle("lottery_ticket_block_number_scratched");
			UIText newLabel = UIText.Create(oldLabel.Parent, "label", oldLabel.Rect, blockDesc.GetLabelValue(), blockWinnedValueStyle, false);
			newLabel.Text = blockDesc.GetLabelValue();

			oldLabel.Remove(-1.0F);

			newLabels.Add(newLabel);
		}

		m_HiddenLabels = newLabels;
	}

	/// <summary>
	/// Shared setup for the play states: scratch layer visible, buy-more button, default texts,
	/// glow off and the share panel scheduled to close.
	/// </summary>
	private void OriginState()
	{
		m_WinModeNode.gameObject.SetActive(false);
		m_PlayModeNode.gameObject.SetActive(true);
		TurnCollectButton(false);
		m_LoseActiveLayer.gameObject.SetActive(false);
		m_ScratchActiveLayer.gameObject.SetActive(true);
		m_MaxWinLabel.Text = Language.Format("LOTTERY_TICKET_MAX_WIN", Utility.ToDisplayCurrencyString(Account.instance.MaxLotteryWin, true, false, false, true));
		m_TicketDescLabel.Text = Language.Get("LOTTERY_TICKET_WIN_HOWTO");
		m_TitleLabel.Text = Language.Get("LOTTERY_TICKET_TITLE");
		SetupBuyMoreButtonColor(0.0F);

		SetScreenshotCloseRequest();
	}

	/// <summary>
	/// Back layer: the frame background plus one cell background and one empty value label per
	/// cell, added row by row to m_HiddenLabels.
	/// </summary>
	private void CrtNumberBlocks()
	{
		Rect activeAreaFrameRect = GetScratchAreaRect();
		activeAreaFrameRect.x = 0.0F;
		activeAreaFrameRect.y = 0.0F;
		UIImage.Create(m_ScratchActiveLayer, "bg", activeAreaFrameRect, UIRender.GetStyle("lottery_back_layer_bg"), false);

		UINode labelsLayer = UINode.Create(m_ScratchActiveLayer, "labelslayer", activeAreaFrameRect, false);

		m_HiddenLabels = new List<UIText>();
		for (int row = 0; row < RowNum; ++row)
		{
			for (int col = 0; col < ColNum; ++col)
			{
				CrtNumberBlock(labelsLayer, row, col);
			}
		}
	}

	private void CrtNumberBlock(UINode _Group, int _Row, int _Col)
	{
		float border = Border;
		// Cell x = col × width + (col + 1) × Border. For example, col 2 with 200-wide cells gives
		// 400 + 12 = 412.
		float activeAreaX = _Col * BlockSize.x + (_Col + 1) * border;
		float activeAreaY = _Row * BlockSize.y + (_Row + 1) * border;
		Rect activeAreaRect = new Rect(activeAreaX, activeAreaY,
									   BlockSize.x, BlockSize.y);
		UIStyle blockBgStyle = UIRender.GetStyle("lottery_back_layer_block_bg");
		UIImage.Create(_Group, "img", activeAreaRect, blockBgStyle, false);

		UIStyle blockValueStyle = UIRender.GetStyle("lottery_ticket_block_number");
		UIText label = UIText.Create(_Group, "number_label", activeAreaRect, string.Empty, blockValueStyle, false);
		m_HiddenLabels.Add(label);
	}

	/// <summary>
	/// Cover layer under the scratch's BlocksNode: a background, one cover image per cell, then a
	/// "scratch here" caption on each. The captions are added after all images so they lie above
	/// every cover.
	/// </summary>
	private void CrtScratchBlocks()
	{
		Rect activeAreaFrameRect = GetScratchAreaRect();
		activeAreaFrameRect.x = 0.0F;
		activeAreaFrameRect.y = 0.0F;
		m_ScratchBlocks = UINode.Create(m_Scratch.BlocksNode, "scratchlayer", activeAreaFrameRect, false);
		UIImage.Create(m_ScratchBlocks, "bg",
					   new Rect(0.0F, 0.0F, m_ScratchBlocks.Rect.width, m_ScratchBlocks.Rect.height),
					   UIRender.GetStyle("lottery_scratch_layer_bg"), false);

		m_ScratchBlocksList = new List<UINode>();
		List<Rect> rects = new List<Rect>();

		for (int row = 0; row < RowNum; ++row)
		{
			for (int col = 0; col < ColNum; ++col)
			{
				rects.Add(CrtScratchBlock(m_ScratchBlocks, row, col));
			}
		}

		foreach (Rect r in rects)
		{
			CrtScratchBlockLabel(m_ScratchBlocks, r);
		}
	}

	private Rect CrtScratchBlock(UINode _Group, int _Row, int _Col)
	{
		float border = Border;
		float activeAreaX = _Col * BlockSize.x + (_Col + 1) * border;
		float activeAreaY = _Row * BlockSize.y + (_Row + 1) * border;
		Rect activeAreaRect = new Rect(activeAreaX, activeAreaY,
									   BlockSize.x, BlockSize.y);
		m_ScratchBlocksList.Add(UIImage.Create(_Group, "img", activeAreaRect, ScratchLayerStyle, false));
		return activeAreaRect;
	}

	private void CrtScratchBlockLabel(UINode _Group, Rect _Rect)
	{
		UIStyle style = UIRender.GetStyle("lottery_ticket_scratch_here");
		// Caption moved down 4 px inside its cell.
		_Rect.y += 4.0F;
		UIText.Create(_Group, "scratch_label", _Rect, Language.Get("LOTTERY_TICKET_SCRATCH_HERE"), style, false);
	}

	/// <summary>
	/// Grid size is 4 cells plus 5 borders wide and 2 cells plus 3 borders high. For example,
	/// 200×150 cells give 820×312. It is centred horizontally at 172 design units from the top.
	/// </summary>
	private Rect GetScratchAreaRect()
	{
		float height = RowNum * BlockSize.y + (RowNum + 1) * Border;
		float y = 172.0F / StandardSize.y * Rect.height;
		float width = ColNum * BlockSize.x + (ColNum + 1) * Border;
		return new Rect(0.5F * (Rect.width - width), y, width, height);
	}

	/// <summary>
	/// Same grid size, but centred in the UI camera, with y shifted by 2.5% of the camera height.
	/// </summary>
	private Rect GetScratchAreaRectWCS()
	{
		Rect lcsRect = GetScratchAreaRect();
		float yOffset = lcsRect.y;
		float width = ColNum * BlockSize.x + (ColNum + 1) * Border;
		float height = RowNum * BlockSize.y + (RowNum + 1) * Border;
		return new Rect(0.5F * (UICamera.width - width), yOffset + 0.025F * UICamera.height, width, height);
	}

	/// <summary>
	/// Sets the button's Condition unless the button is gone.
	/// </summary>
	private void SetClickable(UIButton _Button, bool _Clickable)
	{
		if (ExtensionUINode.IsNULL(_Button))
			return;
		_Button.Condition = _Clickable;
	}

	/// <summary>
	/// Hooks purchase events and asks the store for data. Exactly one lottery item with a non-empty
	/// id is accepted; it sets m_TicketStoreItem and the button text with amount and price.
	/// </summary>
	private void InitProducts()
	{
		EventSink.PurchaseSuccess += ProductPurchaseSuccess;
		EventSink.PurchaseFailed += ProductPurchaseFailed;

		if (PaymentManager.Instance != null)
		{
			PaymentManager.Instance.Request(delegate(PaymentManager.StoreData _StoreData)
			{
				if (ExtensionUINode.IsNULL(this))
				{
					return;
				}

				List<StoreItem> tickets = _StoreData.GetStoreTiers<StoreItem>(StoreItem.ItemType.LOTTERY);
				if (tickets.Count == 1 && tickets[0] != null && !string.IsNullOrEmpty(tickets[0].ItemID))
				{
					Print.Log("Got lottery item id: " + tickets[0].ItemID);

					m_TicketStoreItem = tickets[0] as StoreTier;
					m_BuyMoreButton.Text = string.Format(Language.Get("LOTTERY_TICKET_BUY_MORE_SINGLE_BUTTON"), m_TicketStoreItem.Amount, m_TicketStoreItem.Price);
				}
				else
				{
					// No usable item: a waiting overlay is removed, the window may close, and
					// later buys are marked as failed.
					Print.LogError("No items for tickets");
					if (m_BuyTicketRequest)
					{
						UIProcessing.DestroyInstance();
					}
					if (m_CloseIfBuyingFailed && m_Close != null)
						m_Close();
					m_BuyTicketRequest = false;
					m_InitProductsFailed = true;
				}
			});
		}
	}

	/// <summary>
	/// Shows the connecting overlay and starts the purchase when the item is known. Otherwise it
	/// queues the request for Update, unless the store lookup failed.
	/// </summary>
	private void BuyTickets()
	{
		if (!m_InitProductsFailed)
		{
			UIProcessing.Instantiate(Language.Get("STORE_CONNECTING_TO_STORE"));
		}

		if (m_TicketStoreItem != null)
		{
			Print.Log(string.Format("Starting purchase of {0}", m_TicketStoreItem.ItemID));

			if (PaymentManager.Instance != null)
			{
				PaymentManager.Instance.Purchase(m_TicketStoreItem);
			}
		}
		else if (!m_InitProductsFailed)
		{
			m_BuyTicketRequest = true;
			Print.Log("Buy ticket request");
		}
	}

	/// <summary>
	/// Help page address built from the remote domain, the current language and the standard
	/// request parameters.
	/// </summary>
	private string GetUrl()
	{
		return string.Format("{0}/common/lottery/?lang={1}&{2}",
							 RemoteConfig.HelpFaqTermsDomain,
							 Language.Current,
							 Utility.GetRequestParams(false));
	}

	/// <summary>
	/// With a cached shot, opens the screenshot dialog and closes the panel. Otherwise it takes a
	/// shot, whose callback calls back in here to show it.
	/// </summary>
	private void ShowScreenshot()
	{
		if (m_ScreenshotBusy)
			return;

		if (ExtensionUINode.IsNotNULL(this))
		{
			if (m_Screenshot != null)
			{
				UIDialogScreenshot.Instantiate(m_Screenshot);
				m_Screenshot = null;
				m_ScreenshotPanel.Close();
			}
			else
			{
				TakeScreenshot(true, null);
			}
		}
	}

	/// <summary>
	/// Captures the viewport around the camera icon. The busy flag blocks overlapping captures
	/// until the callback arrives.
	/// </summary>
	private void TakeScreenshot(bool _ShowAfterTaken = true, Action _Callback = null)
	{
		if (m_ScreenshotBusy)
			return;

		m_ScreenshotBusy = true;
		ScreenshotManager.Instance.TakeRegionScreenshot(UICamera.viewPort, m_ScreenshotCameraNode.RectInWCS.center, true, _ShowAfterTaken, delegate(Texture2D _Screenshot)
		{
			// A null screenshot still clears m_ScreenshotBusy and runs the callback, but shows
			// nothing.
			if (ExtensionUINode.IsNULL(this))
				return;
			m_ScreenshotBusy = false;
			if (_Screenshot != null)
			{
				m_Screenshot = _Screenshot;
				if (_ShowAfterTaken)
					ShowScreenshot();
			}
			if (_Callback != null)
				_Callback();
		});
	}

	/// <summary>
	/// The first scratch on a fresh ticket moves ORIGIN to the scratching state.
	/// </summary>
	private void OnScratchBegin()
	{
		if (m_State == TicketState.ORIGIN)
			SetState(TicketState.SCRATCHING_PRCOESS);
	}

	/// <summary>
	/// When scratching finishes, the ticket's Win value picks the win or the lose path. Later
	/// finish events in other states are ignored.
	/// </summary>
	private void OnScratchFinished()
	{
		if (m_State == TicketState.SCRATCHING_PRCOESS)
		{
			if (m_Ticket.Win() > 0.0)
			{
				SetState(TicketState.COLLECT_WIN);
			}
			else
			{
				SetupLoseState();
			}
		}
	}

	/// <summary>
	/// Restyles one revealed label as scratched and plays a sound for each block except the last.
	/// </summary>
	private void OnBlockScratched(int _Index, bool _Last)
	{
		if (m_HiddenLabels.Count > _Index)
		{
			UIText oldLabel = m_HiddenLabels[_Index];
			if (ExtensionUINode.IsNotNULL(oldLabel))
			{
				UIStyle blockWinnedValueStyle = UIRender.GetStyle("lottery_ticket_block_number_scratched");
				UIText newLabel = UIText.Create(oldLabel.Parent, "label", oldLabel.Rect, oldLabel.Text, blockWinnedValueStyle, false);
				oldLabel.Remove(-1.0F);

				m_HiddenLabels[_Index] = newLabel;

				if (!_Last)
					m_SoundStore.PlaySfx2D("lottery_block_scratched", -1.0F);
			}
		}
	}

	/// <summary>
	/// Only the lottery item's purchase is handled. In no-tickets with result info pending, the
	/// overlay stays until Update sees the new tickets; otherwise it is removed now.
	/// </summary>
	private void ProductPurchaseSuccess(PurchaseEventArgs _Args)
	{
		if (ExtensionUINode.IsNULL(this))
		{
			return;
		}

		Print.LogWarning(string.Format("ProductPurchaseSuccess: {0}", _Args.ProductID));

		if (m_TicketStoreItem != null && m_TicketStoreItem.ItemID == _Args.ProductID)
		{
			m_CloseIfBuyingFailed = false;
			if (m_State == TicketState.NOTICKETS && PaymentManager.Instance != null && PaymentManager.Instance.HasResultInfo)
			{
				m_RemoveProcessingAfterTicketsNumIncreased = true;
			}
			else
			{
				UIProcessing.DestroyInstance();
			}
		}
	}

	/// <summary>
	/// A failed lottery purchase removes the overlay and may close the window.
	/// </summary>
	private void ProductPurchaseFailed(PurchaseEventArgs _Args)
	{
		if (ExtensionUINode.IsNULL(this))
		{
			return;
		}

		Print.LogWarning(string.Format("ProductPurchaseFailed: {0}", _Args.ProductID));

		if (m_TicketStoreItem != null && m_TicketStoreItem.ItemID == _Args.ProductID)
		{
			UIProcessing.DestroyInstance();
			if (m_CloseIfBuyingFailed && m_Close != null)
				m_Close();

			m_CloseIfBuyingFailed = false;
		}
	}

	/// <summary>
	/// The scratch texture was rebuilt, so the same ticket is laid out again. The block order
	/// repeats only when its seed parses.
	/// </summary>
	private void OnScratchTextureRecreate()
	{
		Reset(m_Context);
	}

	/// <summary>
	/// Builds the help page on first use, then flips between play and help.
	/// </summary>
	private void RevertHelpScreen()
	{
		if (m_HelpWindowNode.IsEmpty)
			CrtHelpWindow();

		m_PlayAreaRotator.Switch();
	}

	private void RevertWinWindowScreen()
	{
		m_DescRotator.Switch();
	}

	/// <summary>
	/// Waits the delay, then runs the callback.
	/// </summary>
	private IEnumerator MockDelay(float _Delay, Action _Callback)
	{
		yield return new WaitForSeconds(_Delay);
		_Callback();
	}

	/// <summary>
	/// Simulates a successful purchase of the store item after 3 s.
	/// </summary>
	private IEnumerator MockPurchaseProcessSuccess()
	{
		Print.LogWarning(string.Format("Starting purchase of {0}", m_TicketStoreItem.ItemID));
		yield return new WaitForSeconds(3F);
		ProductPurchaseSuccess(new PurchaseEventArgs(m_TicketStoreItem.ItemID));
	}

	/// <summary>
	/// Simulates a failed purchase of the store item after 3 s.
	/// </summary>
	private IEnumerator MockPurchaseProcessFail()
	{
		Print.LogWarning(string.Format("Starting purchase of {0}", m_TicketStoreItem.ItemID));
		yield return new WaitForSeconds(3F);
		ProductPurchaseFailed(new PurchaseEventArgs(m_TicketStoreItem.ItemID));
	}

	/// <summary>
	/// Adds one ticket to the account after 2 s.
	/// </summary>
	private IEnumerator MockProfileNotify()
	{
		yield return new WaitForSeconds(2F);
		Account.instance.Info.LotteryTicketsNum++;
	}
	#endregion
	#region Private types

	/// <summary>
	/// Card-flip animator. It scales a pivot's x with the cosine-like profile of an angle and shows
	/// the front node for angles outside 90–270 and the back node inside. Callbacks can run at the
	/// edge-on crossing and at the end.
	/// </summary>
	private class NodeRotator
	{
		private float m_Angle = 0.0F;
		private float m_Target = 0.0F;

		private UINode m_FrontNode = null;
		private UINode m_BackNode = null;
		private UINode m_Pivot = null;
		private MonoBehaviour m_MonoBehForCoroutine = null;
		private bool m_FronUseLayerVisibility = false;
		private bool m_BackUseLayerVisibility = false;

		/// <summary>
		/// Last face shown, so the edge callback fires only once per crossing.
		/// </summary>
		private bool m_PrevBack = false;

		private Action m_OnTheEdge = null;
		private Action m_OnStop = null;

		public NodeRotator(UINode _FrontNode, UINode _BackNode, UINode _Pivot, MonoBehaviour _MonoBehForCoroutine, bool _FrontUseLayerVisibility = false, bool _BackUseLayerVIsibility = false)
		{
			m_FrontNode = _FrontNode;
			m_BackNode = _BackNode;
			m_Pivot = _Pivot;
			m_MonoBehForCoroutine = _MonoBehForCoroutine;
			m_FronUseLayerVisibility = _FrontUseLayerVisibility;
			m_BackUseLayerVisibility = _BackUseLayerVIsibility;

			Front = true;
			m_PrevBack = !Front;
		}

		public bool Front
		{
			get;
			private set;
		}

		/// <summary>
		/// Toggles Front and the target between 0 and 180. A coroutine starts only if none is
		/// running; a running one simply takes the new target.
		/// </summary>
		public void Switch(Action _OnTheEdge = null, Action _Stop = null)
		{
			m_OnTheEdge = _OnTheEdge;
			m_OnStop = _Stop;

			Front = !Front;

			bool coroutineNeeded = !Mathf.Approximately(m_Angle, m_Target);

			if (Mathf.Approximately(0.0F, m_Target))
			{
				m_Target = 180.0F;
			}
			else
			{
				m_Target = 0.0F;
			}

			if (!coroutineNeeded)
			{
				m_MonoBehForCoroutine.StartCoroutine(RevertWindowCoroutine());
			}
		}

		/// <summary>
		/// Turns forward at ROTATE_WINDOW_SPEED without overshooting. Going back to 0 aims at 360,
		/// which wraps to 0, so the flip always turns the same way. It snaps to the target after
		/// one more frame.
		/// </summary>
		private IEnumerator RevertWindowCoroutine()
		{
			while (!Mathf.Approximately(m_Angle, m_Target))
			{
				float dAngle = ROTATE_WINDOW_SPEED * Time.deltaTime;
				float localTarget = m_Target < m_Angle ? m_Target + ROTATE_WINDOW_SPEED : m_Target;
				float rest = Mathf.Abs(localTarget - m_Angle);
				dAngle = Mathf.Min(rest, dAngle);
				m_Angle += dAngle;
				m_Angle = Mathf.Repeat(m_Angle, ROTATE_WINDOW_SPEED);
				UpdateView();
				yield return null;
			}

			yield return null;
			m_Angle = m_Target;
			UpdateView();

			if (m_OnStop != null)
				m_OnStop();
		}

		/// <summary>
		/// Scale is |(angle mod 180 − 90) / 90|: 0° gives 1, 45° and 135° give 0.5, and 90° gives
		/// the 0.001 floor. The face swap happens near zero width.
		/// </summary>
		private void UpdateView()
		{
			if (ExtensionUINode.IsNotNULL(m_Pivot))
			{
				bool back = m_Angle > 90.0F && m_Angle < 270.0F;
				float scale = Mathf.Abs((Mathf.Repeat(m_Angle, 180.0F) - 90.0F) / 90.0F);
				scale = Mathf.Max(0.001F, scale);
				m_Pivot.transform.localScale = new Vector3(scale, 1.0F, 1.0F);

				if (back != m_PrevBack)
				{
					m_PrevBack = back;
					if (m_OnTheEdge != null)
						m_OnTheEdge();
				}

				SetActiva(m_FrontNode, !back, m_FronUseLayerVisibility);
				SetActiva(m_BackNode, back, m_BackUseLayerVisibility);
			}
		}

		/// <summary>
		/// Hides either by deactivation or by layer visibility, as set per face.
		/// </summary>
		private void SetActiva(UINode _Node, bool _Active, bool _UseLayerVisibility)
		{
			if (ExtensionUINode.IsNULL(_Node))
				return;

			if (!_UseLayerVisibility)
			{
				_Node.gameObject.SetActive(_Active);
			}
			else
			{
				_Node.SetLayerVisibility(_Active);
			}
		}
	}

	/// <summary>
	/// Turns a server LotteryDesc into eight shuffled cell values plus the win amount. Parse errors
	/// leave it with no blocks and a zero win.
	/// </summary>
	public class TicketDesc
	{
		private double m_WinMultiplier = 0.0;
		private double m_WinCoefficient = 0.0;

		public TicketDesc(LotteryDesc _Lottery)
		{
			Blocks = new List<BlockDesc>();
			try
			{
				ParseLottery(_Lottery);
			}
			catch (Exception e)
			{
				Print.LogError(string.Format("Error parsing lottery: " + _Lottery + ", " + e.Message));
				Blocks = null;
			}
		}

		private List<BlockDesc> Blocks
		{
			get;
			set;
		}

		public bool Used
		{
			get;
			set;
		}

		/// <summary>
		/// A winning multiplier is the last with Happened and a value above 0; it fills three
		/// cells. A happened coefficient above 1 adds one cell, and non-winning multipliers fill
		/// the rest up to 8. For example, 1000 × 3 gives three 1000 cells, "x 3" and four fillers.
		/// </summary>
		private void ParseLottery(LotteryDesc _Lottery)
		{
			if (_Lottery == null)
				return;

			LotteryDesc.Element multiplierWinned = null;
			List<LotteryDesc.Element> fillupMultipliers = new List<LotteryDesc.Element>();

			foreach (LotteryDesc.Element m in _Lottery.Multipliers)
			{
				if (m.Happened && m.Value > 0)
				{
					multiplierWinned = m;
				}
				else
				{
					fillupMultipliers.Add(m);
				}
			}

			LotteryDesc.Element coeff = _Lottery.Coefficients.FirstOrDefault(_Element => _Element.Happened);

			if (multiplierWinned != null)
			{
				Blocks.Add(new BlockDesc(BlockDesc.BlockType.MULTIPLIER, true, multiplierWinned.Value));
				Blocks.Add(new BlockDesc(BlockDesc.BlockType.MULTIPLIER, true, multiplierWinned.Value));
				Blocks.Add(new BlockDesc(BlockDesc.BlockType.MULTIPLIER, true, multiplierWinned.Value));
			}

			if (coeff != null && coeff.Value > 1)
			{
				Blocks.Add(new BlockDesc(BlockDesc.BlockType.COEFFICIENT, true, coeff.Value));
			}

			int unwinnedMultiplierId = 0;
			while (Blocks.Count != 8)
			{
				Blocks.Add(new BlockDesc(BlockDesc.BlockType.MULTIPLIER, false, fillupMultipliers[unwinnedMultiplierId++].Value));
			}


			// Win stays zero unless both a winning multiplier and a happened coefficient exist.
			if (multiplierWinned == null)
			{
				m_WinMultiplier = m_WinCoefficient = 0.0;
			}
			else
			{
				if (multiplierWinned != null)
					m_WinMultiplier = multiplierWinned.Value;
				if (coeff != null)
					m_WinCoefficient = coeff.Value;
			}

			Shuffle(Blocks, _Lottery.Seed);
		}

		/// <summary>
		/// Fisher–Yates shuffle seeded by the last up to eight characters of the seed when they
		/// parse as an int, else by a random 0–99. This reseeds Unity's global Random.
		/// </summary>
		private void Shuffle(List<BlockDesc> list, string _Seed)
		{
			int seed = UnityEngine.Random.Range(0, 100);
			if (!string.IsNullOrEmpty(_Seed))
			{
				int countToParse = Mathf.Min(_Seed.Length, 8);
				string toParse = _Seed.Substring(_Seed.Length - countToParse, Mathf.Min(_Seed.Length, countToParse));
				if (!string.IsNullOrEmpty(toParse))
				{
					int theSeed;
					if (int.TryParse(toParse, out theSeed))
					{
						seed = theSeed;
						Print.Log("Lottery seed custom: " + seed);
					}
				}
			}

			Print.Log("Lottery seed final: " + seed);

			UnityEngine.Random.InitState(seed);
			int n = list.Count;
			while (n > 1)
			{
				n--;
				int k = UnityEngine.Random.Range(0, n + 1);
				BlockDesc value = list[k];
				list[k] = list[n];
				list[n] = value;
			}
		}

		/// <summary>
		/// Returns a copy, empty when parsing failed.
		/// </summary>
		public List<BlockDesc> GetBlocksValues()
		{
			List<BlockDesc> result = new List<BlockDesc>();

			if (Blocks != null)
			{
				foreach (BlockDesc b in Blocks)
				{
					result.Add(b);
				}
			}

			return result;
		}

		/// <summary>
		/// Multiplier × coefficient, for example 1000 × 3 = 3000.
		/// </summary>
		public double Win()
		{
			return m_WinCoefficient * m_WinMultiplier;
		}

		/// <summary>
		/// Loser text for zero. A coefficient of 1 uses the single-value text; otherwise the text
		/// shows multiplier, coefficient and total.
		/// </summary>
		public string GetResultDesc()
		{
			double winValue = Win();
			if (winValue == 0.0)
			{
				return Language.Get("LOTTERY_TICKET_YOU_R_LOSER");
			}

			if (m_WinCoefficient == 1)
			{
				return Language.Format("LOTTERY_TICKET_WIN_DESC_X1",
									   Utility.ToDisplayCurrencyString(m_WinMultiplier, false, false, false));
			}
			else
			{
				return Language.Format("LOTTERY_TICKET_WIN_DESC_XN",
									   Utility.ToDisplayCurrencyString(m_WinMultiplier, false, false, false),
									   m_WinCoefficient,
									   Utility.ToDisplayCurrencyString(winValue, false, false, false));
			}
		}

		public class BlockDesc
		{
			public BlockDesc(BlockType _Type, bool _Win, double _Value)
			{
				Type = _Type;
				Win = _Win;
				Value = _Value;
			}

			public BlockType Type
			{
				get;
				private set;
			}
			public bool Win
			{
				get;
				private set;
			}
			public double Value
			{
				get;
				private set;
			}

			/// <summary>
			/// Coefficient cells show "x" and the value; multiplier cells show currency.
			/// </summary>
			public string GetLabelValue()
			{
				switch (Type)
				{
					case BlockType.COEFFICIENT:
						return string.Format("x {0}", Value);
					case BlockType.MULTIPLIER:
						return Utility.ToDisplayCurrencyString(Value, true, false, false, true);
					default:
						return string.Empty;
				}
			}

			public enum BlockType
			{
				COEFFICIENT,
				MULTIPLIER,
			}
		}
	}

	/// <summary>
	/// Base for per-frame widgets updated from the window's Update.
	/// </summary>
	private abstract class Widget
	{
		protected Widget()
		{
		}

		public virtual void Update()
		{
		}
	}

	/// <summary>
	/// Ticket counter label. It shows one less than the account count while a ticket is being
	/// scratched or resolved, and stays frozen during server calls so it does not flicker.
	/// </summary>
	private class TicketsWidget : Widget
	{
		private UILabel m_Label = null;
		private UILottery m_Lottery = null;

		private bool m_Freeze = false;

		public TicketsWidget(UINode _Group, Rect _Rect, UILottery _Lottery)
		{
			UINode group = UINode.Create(_Group, "tickets_num_widget", _Rect, false);
			m_Lottery = _Lottery;
			UIStyle bgStyle = UIRender.GetStyle("lottery_tickets_bg");
			Rect bgRect = new Rect(0.0F, bgStyle.Padding.top, _Rect.width, _Rect.height);
			UINode bg = UIImage.Create(group, "tickets_bg", bgRect, bgStyle, false);

			UIStyle labelStyle = UIRender.GetStyle("lottery_tickets_num");
			Rect labelRect = new Rect(0.5F * (bg.Rect.width - 0.5151515F * _Rect.width), 0.32142857F * _Rect.height,
										0.5151515F * _Rect.width, 0.4047619F * _Rect.height);
			m_Label = UILabel.Create(group, "tickets_num", labelRect, Account.instance.Info.LotteryTicketsNum.ToString(), labelStyle, false);

			UIStyle titleStyle = UIRender.GetStyle("lottery_tickets_title");
			Rect titleRect = new Rect(0.0F, 0.0F, bg.Rect.width, m_Label.Rect.yMin);
			UIText.Create(group, "title", titleRect, Language.Get("LOTTERY_TICKET_TICKETS_NUM_TITLE"), titleStyle, false);

			UpdateTicketNum();
		}

		public void Freeze(bool _Freeze)
		{
			m_Freeze = _Freeze;
		}

		public override void Update()
		{
			UpdateTicketNum();
		}

		private void UpdateTicketNum()
		{
			if (!m_Freeze)
				m_Label.Text = GetTicketNum().ToString();
		}

		private int GetTicketNum()
		{
			// For example, 3 tickets while scratching shows 2.
			return ShowRealTicketNum() ? Account.instance.Info.LotteryTicketsNum : Account.instance.Info.LotteryTicketsNum - 1;
		}

		private bool ShowRealTicketNum()
		{
			switch (m_Lottery.CurrTicketState)
			{
				case TicketState.NONE:
				case TicketState.ORIGIN:
				case TicketState.NOTICKETS:
					return true;
				default:
					return false;
			}
		}
	}

	/// <summary>
	/// Balance label that counts up toward the account amount and plays a sound when the target
	/// changes.
	/// </summary>
	private class BalanceWidget : Widget
	{
		private UILabel m_Label = null;

		private double m_PrevAmount = 0.0;

		private SoundStore m_SoundStore = null;

		public BalanceWidget(UINode _Group, Rect _Rect, SoundStore _SoundStore)
		{
			UINode group = UINode.Create(_Group, "tickets_num_widget", _Rect, false);

			UIStyle bgStyle = UIRender.GetStyle("lottery_balance_bg");
			Rect bgRect = new Rect(0.0F, 0.0F, 0.19148937F * _Group.Rect.width, 0.1503268F * _Group.Rect.height);
			UIImage.Create(group, "bg", bgRect, bgStyle, false);

			UIStyle titleStyle = UIRender.GetStyle("lottery_balance_title");
			Rect titleRect = new Rect(0.0F, 0.0F, bgRect.width, 0.5F * bgRect.height);
			UIText.Create(group, "title_label", titleRect, Language.Get("LOTTERY_TICKET_BALANCE"), titleStyle, false);

			float labelHeight = 0.08169935F * _Group.Rect.height;
			UIStyle balanceLabelStyle = UIRender.GetStyle("lottery_balance_label");
			Rect balanceLabelRect = new Rect(0.0F, bgRect.height - labelHeight, bgRect.width, labelHeight);
			balanceLabelRect = bgStyle.RemovePaddingFromRect(balanceLabelRect, UIStyleStateType.Normal);
			m_Label = UILabel.Create(group, "balance_label", balanceLabelRect, Utility.ToDisplayCurrencyString(Account.instance.Info.Amount), balanceLabelStyle, false);

			m_PrevAmount = Account.instance.Info.Amount;
			m_PrevTarget = m_PrevAmount;

			m_SoundStore = _SoundStore;
		}

		public override void Update()
		{
			double target = Account.instance.Info.Amount;
			double delta = target - m_PrevAmount;
			// Gaps above 5 close by delta × 10 × dt each frame. For example, 100 at dt 0.016 moves
			// 16. Smaller gaps, or frames of 0.1 s or more, snap.
			if (delta > 5)
			{
				if (10.0F * Time.deltaTime < 1.0F)
				{
					delta = (long)delta * 10 * (double)Time.deltaTime;
				}
				m_PrevAmount += delta;
			}
			else
			{
				m_PrevAmount = target;
			}
			m_Label.Text = Utility.ToDisplayCurrencyString(m_PrevAmount);

			if (m_PrevTarget != target)
			{
				m_PrevTarget = target;
				if (m_SoundStore != null)
					m_SoundStore.PlaySfx2D("lottery_collect", 1.0F);
			}
		}

		/// <summary>
		/// Last target seen, used to detect balance changes for the sound.
		/// </summary>
		private double m_PrevTarget = 0.0;
	}

	#endregion
	#region Enums

	/// <summary>
	/// Ticket flow: ORIGIN → SCRATCHING_PRCOESS → COLLECT_WIN or LOSED, then either a new ticket
	/// (ORIGIN) or NOTICKETS. NONE is a stopped play view while the next ticket loads.
	/// </summary>
	public enum TicketState
	{
		NONE = 0,
		ORIGIN = 1,
		NOTICKETS = 2,
		SCRATCHING_PRCOESS = 3,
		LOSED = 4,
		COLLECT_WIN = 5,
	}

	#endregion
}
