/*
 * Base control bar for a TCPoker table. It builds the betting and decision buttons, shows or hides
 * them by round and seated player, and passes clicks to the player object. Instantiate picks the
 * HD or SD subclass, which must supply the node, rects and styles the buttons are built from and
 * call CreateButtons and CreateCombinations from its Create override. The fields m_Player and
 * m_RoundType drive both visibility in UpdateButtons and the enabled state returned by each
 * button's resolver. ShowButtons, HideButtons and the round overload of UpdateButtons are the
 * calls that refresh the bar.
 */
using UnityEngine;

public abstract class GUIControlBarTCPoker : UINode
{
    public event System.Action OnCombinationsOpened;
    public event System.Action OnCombinationsClosed;

    public event System.Action OnButtonConfirmClicked;

    protected TCPoker m_TCPoker;
    private PlayerManualTCPoker m_Player;
    /// <summary>
    /// Current round. It stays Idle until the round overload of UpdateButtons sets it, and
    /// HideButtons resets it to Idle.
    /// </summary>
    private TCPokerRoundEventArgs.RoundType m_RoundType = TCPokerRoundEventArgs.RoundType.Idle;


    /// <summary>
    /// Picks the subclass by AppConfig.IS_HD, then calls Create right after CreateObject so the
    /// virtual override builds the subclass's controls before the bar is returned.
    /// </summary>
    public static GUIControlBarTCPoker Instantiate(TCPoker _TCPoker)
    {
	    GUIControlBarTCPoker controlbar;

        if(AppConfig.IS_HD)
        {
            controlbar = UITools.CreateObject<GUIControlBarTCPokerHD>(_TCPoker, "ControlBarHD");
        }
        else
        {
            controlbar = UITools.CreateObject<GUIControlBarTCPokerSD>(_TCPoker, "ControlBarSD");
        }

        controlbar.Create(_TCPoker);

        return controlbar;
    }

    /// <summary>
    /// Off in the base class; a subclass with an auto-repeat toggle overrides it.
    /// </summary>
    public virtual bool AutoRepeatBetsEnabled
    {
    	get
    	{ return false; }
    }

    public virtual bool IgnoreFreeChatNotification
    {
    	get
    	{ return false; }
    }

    public UINode ChatButton
    {
    	get;
		protected set;
    }

    public UINode CombinationButton
    {
    	get;
		protected set;
    }

	/// <summary>
	/// When true, UpdateButtons hides every bet and decision button unless the player is in the
	/// game. When false, spectators still see the buttons, and the resolvers keep them inactive.
	/// </summary>
	protected virtual bool HideButtonsIfSpectate
	{
		get
		{ return true; }
	}

	public UIControlBarButton2 PlayButton
	{
		get;
		private set;
	}

	public UIControlBarButton2 ConfirmButton
	{
		get;
		private set;
	}

	protected UIControlBarButton2 DoubleButton
	{
		get;
		private set;
	}

	protected UIControlBarButton2 CleanButton
	{
		get;
		private set;
	}

	protected UIControlBarButton2 RepeatButton
	{
		get;
		private set;
	}

	protected UIControlBarButton2 FoldButton
	{
		get;
		private set;
	}

	protected UIDialogTCPokerCardCombinations Combinations
	{
		get;
		private set;
	}

	protected PlayerManualTCPoker Player
	{
		get
		{ return m_Player; }
	}

	/// <summary>
	/// The parent node, the four rects and the two styles below are read once by CreateButtons, so
	/// a subclass must have them ready before it calls CreateButtons.
	/// </summary>
	protected abstract UINode BetButtonsNode
	{
		get;
	}

	protected abstract Rect CombinationsDialogRect
	{
		get;
	}

	protected abstract Rect LeftButtonRect1
	{
		get;
	}

	protected abstract Rect LeftButtonRect2
	{
		get;
	}

	protected abstract Rect RightButtonRect1
	{
		get;
	}

	protected abstract Rect RightButtonRect2
	{
		get;
	}

	protected abstract UIStyle ControlButtonActiveStyle
	{
		get;
	}

	protected abstract UIStyle ControlButtonInactiveStyle
	{
		get;
	}


	/// <summary>
	/// Stores the player whose actions the buttons drive and leaves the round unchanged.
	/// </summary>
	public void ShowButtons(PlayerManualTCPoker _Player)
	{
		m_Player = _Player;
		UpdateButtons();
	}

	public void UpdateButtons(TCPokerRoundEventArgs.RoundType _RoundType)
	{
		m_RoundType = _RoundType;
		UpdateButtons();
	}

	/// <summary>
	/// Clears both the player and the round. With the spectate rule on, every button is hidden.
	/// With it off, the Idle round shows the bet set, and it stays inactive.
	/// </summary>
	public void HideButtons()
	{
		m_Player = null;
		m_RoundType = TCPokerRoundEventArgs.RoundType.Idle;
		UpdateButtons();
	}

	public virtual void UpdateCombination(CardCombination _Combination)
	{}

	/// <summary>
	/// Returns early when the dialog was never created. Otherwise it closes the dialog and raises
	/// OnCombinationsClosed, whether or not the dialog was open.
	/// </summary>
	public void CloseCombinations()
	{
		if(ExtensionUINode.IsNULL(Combinations) == true)
		{ return; }

		Combinations.Close(false);

		if(OnCombinationsClosed != null)
		{ OnCombinationsClosed(); }
	}


	/// <summary>
	/// Attaches the bar to the camera viewport and stores the table. Overrides must call this first
	/// because later steps read m_TCPoker.
	/// </summary>
	protected virtual void Create(TCPoker _TCPoker)
	{
		Create(UICamera.viewPort);

		OptimizeStrategy = UIOptimizeStrategy.Follow;

		m_TCPoker = _TCPoker;
	}

	/// <summary>
	/// Needs m_TCPoker and the subclass's CombinationsDialogRect, so it belongs late in the
	/// subclass Create.
	/// </summary>
	protected void CreateCombinations()
	{
		Combinations = UIDialogTCPokerCardCombinations.Instantiate(this, CombinationsDialogRect, m_TCPoker);
	}

	protected void OpenCombinations()
	{
		if(ExtensionUINode.IsNULL(Combinations) == true)
		{ return; }

		Combinations.Show(false);

		if(OnCombinationsOpened != null)
		{ OnCombinationsOpened(); }
	}

	/// <summary>
	/// Builds six buttons. Repeat and fold share RightButtonRect1, confirm and play share
	/// RightButtonRect2, and double and clean each get their own left rect. Each button gets a
	/// resolver for its enabled state and a click handler, and double and repeat also get a text
	/// callback for the amount shown under the label. UpdateButtons runs last because it
	/// dereferences all six properties.
	/// </summary>
	protected void CreateButtons()
	{
		DoubleButton = UIControlBarButton2.Create(BetButtonsNode, "double",
		                                          LeftButtonRect2,
		                                          Language.Get("BLACKJACK_BET_DOUBLE"),
		                                          UIStyle.none,
		                                          ControlButtonActiveStyle,
		                                          ControlButtonInactiveStyle,
		                                          DoubleButtonResolver,
		                                          null,
		                                          OnDoubleClicked,
		                                          UIButtonHoverModificator.BelowTextAppearingEffect,
		                                          DoubleBetTextValue);
		CleanButton = UIControlBarButton2.Create(BetButtonsNode, "clean", 
		                                         LeftButtonRect1,
		                                         Language.Get("BLACKJACK_BET_CLEAN"),
		                                         UIStyle.none,
		                                         ControlButtonActiveStyle,
		                                         ControlButtonInactiveStyle,
		                                         CleanButtonResolver,
		                                         null,
		                                         OnCleanClicked,
		                                         UIButtonHoverModificator.BelowTextAppearingEffect);
		RepeatButton = UIControlBarButton2.Create(BetButtonsNode, "repeat",
		                                          RightButtonRect1,
		                                          Language.Get("BLACKJACK_BET_REPEAT"),
		                                          UIStyle.none,
		                                          ControlButtonActiveStyle,
		                                          ControlButtonInactiveStyle,
		                                          RepeatButtonResolver,
		                                          null,
		                                          OnRepeatClicked,
		                                          UIButtonHoverModificator.BelowTextAppearingEffect,
		                                          RepeatBetTextValue);
		FoldButton = UIControlBarButton2.Create(BetButtonsNode, "fold",
		                                        RightButtonRect1,
		                                        Language.Get("TCPOKER_CONTROL_BUTTON_FOLD"),
		                                        UIStyle.none,
		                                        ControlButtonActiveStyle,
		                                        ControlButtonInactiveStyle,
		                                        FoldButtonResolver,
		                                        null,
		                                        OnFoldClicked,
		                                        UIButtonHoverModificator.BelowTextAppearingEffect);
		ConfirmButton = UIControlBarButton2.Create(BetButtonsNode, "confirm",
		                                           RightButtonRect2,
		                                           Language.Get("BACCARAT_CONTROL_BUTTON_DEAL"),
		                                           UIStyle.none,
		                                           ControlButtonActiveStyle,
		                                           ControlButtonInactiveStyle,
		                                           ConfirmButtonResolver,
		                                           null,
		                                           OnConfirmClicked,
		                                           UIButtonHoverModificator.BelowTextAppearingEffect);
		PlayButton = UIControlBarButton2.Create(BetButtonsNode, "play",
		                                        RightButtonRect2,
		                                        Language.Get("TCPOKER_CONTROL_BUTTON_PLAY"),
		                                        UIStyle.none,
		                                        ControlButtonActiveStyle,
		                                        ControlButtonInactiveStyle,
		                                        PlayButtonResolver,
		                                        null,
		                                        OnPlayClicked,
		                                        UIButtonHoverModificator.BelowTextAppearingEffect);
		UpdateButtons();
	}

	/// <summary>
	/// Captures the table node around the pivot the caller passes, such as the screenshot button's
	/// centre.
	/// </summary>
	protected void TakeScreenshot(Vector2 _Pivot)
    {
    	ScreenshotManager.Instance.TakeNodeScreenshot(m_TCPoker, _Pivot);
    }


	private bool RoundResolver(TCPokerRoundEventArgs.RoundType _Round)
	{
		return m_RoundType == _Round;
	}

	/// <summary>
	/// The Decision round shows fold and play, and any other round, Idle included, shows repeat and
	/// confirm. Double and clean show in both. Example: in the Bets round with a seated player,
	/// showBetButtons is true and showDecisionButtons is false, so double, clean, repeat and
	/// confirm are active.
	/// </summary>
	private void UpdateButtons()
	{
		bool showBetButtons = RoundResolver(TCPokerRoundEventArgs.RoundType.Decision) == false;
		bool showDecisionButtons = RoundResolver(TCPokerRoundEventArgs.RoundType.Decision) == true;

		// HideButtons sets m_Player to null and then calls UpdateButtons. InGame counts a null
		// m_Player as not in game, so the spectate rule clears both flags.
		if(HideButtonsIfSpectate == true)
		{
			showBetButtons &= m_Player.InGame();
			showDecisionButtons &= m_Player.InGame();
		}

		DoubleButton.gameObject.SetActive(showBetButtons || showDecisionButtons);
		CleanButton.gameObject.SetActive(showBetButtons || showDecisionButtons);

		// Repeat and fold share RightButtonRect1, and confirm and play share RightButtonRect2.
		// Only one button of each pair is active at a time, because showBetButtons and
		// showDecisionButtons never both hold.
		RepeatButton.gameObject.SetActive(showBetButtons);
		FoldButton.gameObject.SetActive(showDecisionButtons);

		ConfirmButton.gameObject.SetActive(showBetButtons);
		PlayButton.gameObject.SetActive(showDecisionButtons);
	}

	/// <summary>
	/// Enabled only for an in-game player during the Bets round who can double. Double and clean
	/// stay visible in Decision, but this check keeps them inactive there.
	/// </summary>
	private bool DoubleButtonResolver()
	{
		return m_Player.InGame()						&&
			   RoundResolver(TCPokerRoundEventArgs.RoundType.Bets)	&&
			   m_Player.CanDoubleBets	== true;
	}

	private bool CleanButtonResolver()
	{
		return m_Player.InGame()						&&
			   RoundResolver(TCPokerRoundEventArgs.RoundType.Bets)	&&
			   m_Player.CanCleanBets	== true;
	}

	private bool RepeatButtonResolver()
	{
		return m_Player.InGame()						&&
			   RoundResolver(TCPokerRoundEventArgs.RoundType.Bets)	&&
			   m_Player.CanRepeatBets	== true;
	}

	private bool ConfirmButtonResolver()
	{
		return m_Player.InGame()						&&
			   RoundResolver(TCPokerRoundEventArgs.RoundType.Bets)	&&
			   m_Player.CanConfirmBets	== true;
	}

	/// <summary>
	/// Play and fold share this test and have no per-player flag: any in-game player may choose
	/// either in the Decision round.
	/// </summary>
	private bool PlayButtonResolver()
	{
		return m_Player.InGame() 								&&
			   RoundResolver(TCPokerRoundEventArgs.RoundType.Decision);
	}

	private bool FoldButtonResolver()
	{
		return m_Player.InGame() 								&&
			   RoundResolver(TCPokerRoundEventArgs.RoundType.Decision);
	}

	/// <summary>
	/// Text under the double button. It is empty when there is no player, when the button is
	/// disabled, or when the amount is zero or less. Otherwise it is the amount formatted as
	/// currency. Example: an amount of 0 gives an empty label even when doubling is allowed.
	/// </summary>
	private string DoubleBetTextValue()
	{
		if(m_Player == null || DoubleButtonResolver() == false)
		{ return string.Empty; }

		long amount = m_Player.GetDoubleBetAmount();

		return amount > 0L ? ((double)amount).ToDisplayCurrencyString() : string.Empty;
	}

	private string RepeatBetTextValue()
	{
		if(m_Player == null || RepeatButtonResolver() == false)
		{ return string.Empty; }

		long amount = m_Player.GetRepeatBetAmount();

		return amount > 0L ? ((double)amount).ToDisplayCurrencyString() : string.Empty;
	}


    /// <summary>
    /// Each click handler ignores the click when no player is set, as after HideButtons.
    /// </summary>
    private void OnDoubleClicked()
    {
	    if(m_Player != null)
		{ m_Player.DoubleBets(); }
    }

    private void OnCleanClicked()
    {
	    if(m_Player != null)
		{ m_Player.CleanBets(); }
    }

    private void OnRepeatClicked()
    {
	    if(m_Player != null)
		{ m_Player.RepeatBets(); }
    }

    /// <summary>
    /// OnButtonConfirmClicked is raised even when no player is set.
    /// </summary>
    private void OnConfirmClicked()
    {
	    if(m_Player != null)
		{ m_Player.ConfirmBets(); }

		if(OnButtonConfirmClicked != null)
		{ OnButtonConfirmClicked(); }
    }

    private void OnPlayClicked()
    {
	    if(m_Player != null)
		{ m_Player.DecisionPlay(); }
    }

    private void OnFoldClicked()
    {
	    if(m_Player != null)
		{ m_Player.DecisionFold(); }
    }
}
