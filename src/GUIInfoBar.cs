/*
 * Draws the roulette info bar: balance, total bet, last win, a bet-timer progress bar and menu
 * controls, in an HD or SD layout chosen by AppConfig.IS_HD. The shared base keeps the player
 * link, eases the displayed money and last-win values toward the player's real values every frame,
 * and sizes and colours the progress image from the roulette timer. The subclasses build their
 * nodes in Create and refresh them in DoUpdate overrides, which always call the base first. Init
 * must run before the first Update, because DoUpdate and the Player setter both read m_Roulette,
 * which only Create assigns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;



#region GUIInfoBar

/// <summary>
/// Base info bar. It holds the roulette, the player link and the easing state, and exposes virtual
/// hooks (win panel, tournament place, panel enabling) that the HD and SD subclasses fill in.
/// </summary>
public class GUIInfoBar : UINode {
    protected Roulette  m_Roulette;

    /// <summary>
    /// Displayed balance. It is eased toward the player's money each frame by UpdateCounter; in
    /// tournaments it also includes the current total bet.
    /// </summary>
    double              m_Money;
    /// <summary>
    /// Displayed last win, eased the same way as m_Money.
    /// </summary>
    double              m_LastWin;

    PlayerRoulette      m_Player;
    /// <summary>
    /// Last tutorial state that was seen. DoUpdate compares it with the roulette's TutorialMode so
    /// that EnablePanel runs only when the mode flips.
    /// </summary>
    bool                m_PrevTutorialMode;

    // progress style and progress image
    UIStyle             m_ProgressStyle;
    /// <summary>
    /// Lazily created image that shows the elapsed timer fraction. UpdateProgress adds it under
    /// m_ProgressImageHolder and removes it when it gets too narrow.
    /// </summary>
    UIImage             m_ProgressImage;
    /// <summary>
    /// Parent node for the progress image; each subclass assigns it in its Create.
    /// </summary>
    protected UINode    m_ProgressImageHolder;
    /// <summary>
    /// Rect of a fully filled progress bar, local to m_ProgressImageHolder. UpdateProgress scales
    /// only its width.
    /// </summary>
    protected Rect      m_ProgressFullRect;



    public GUIInfoBar() {
    }

    /// <summary>
    /// Creates the HD or SD variant through the roulette's CreateObject under the name "InfoBar".
    /// The caller still has to call Init so that Create runs.
    /// </summary>
    public static GUIInfoBar                  Instantiate(Roulette _Roulette) {
        GUIInfoBar result;
            if (AppConfig.IS_HD)
                result = _Roulette.CreateObject<GUIInfoBarHD>("InfoBar");
            else
                result = _Roulette.CreateObject<GUIInfoBarSD>("InfoBar");
        return result;
    }



    /// <summary>
    /// The getter is protected; outside code can only assign.
    /// </summary>
    public PlayerRoulette Player {
        protected get {
            return m_Player;
        } set {
            // Assigning seeds m_Money and m_LastWin straight from the player, so the counters do
            // not animate up from a previous value. It then lets the subclass refresh through
            // UpdatePlayer, which also runs when the new value is null.
            m_Player = value;
            if (m_Player != null) {
                double money = m_Player.Money;

                // In tournaments the money on the bar also counts chips currently on the table,
                // matching what DoUpdate computes every frame.
                money += m_Roulette.IsTournament ? GetTotalBet() : 0.0;

                m_Money = money;
                m_LastWin = m_Player.LastWin;
            }

            UpdatePlayer();
        }
    }



    #region Virtual

    /// <summary>
    /// Screen point near the balance display, used as an anchor by other code; the base has no
    /// layout and returns zero.
    /// </summary>
    public virtual Vector2  BalancePointer              {
        get {
            return Vector2.zero;
        }
    }

    /// <summary>
    /// Screen point near the total-bet display; zero in the base.
    /// </summary>
    public virtual Vector2  TotalBetPointer             {
        get {
            return Vector2.zero;
        }
    }



    public static int       ViewHeight                  {
        get {
            return AppConfig.IS_HD ? 62 : 62;
        }
    }

    #endregion



    /// <summary>
    /// Unity-style per-frame entry. All per-frame work goes through the virtual DoUpdate so
    /// subclasses can extend it.
    /// </summary>
    void                    Update()                    {
        DoUpdate();
    }


    /// <summary>
    /// Public entry that builds the bar by running the virtual Create chain.
    /// </summary>
    public void                   Init(Roulette _Roulette) {
        Create(_Roulette);
    }


    #region Virtual

    /// <summary>
    /// Hook for showing a win result; empty in the base.
    /// </summary>
    public virtual void           EnableWinPanel(double _Result) {
    }

    public virtual void           DisableWinPanel()   {
    }


    /// <summary>
    /// Hook for showing the player's tournament rank; empty in the base.
    /// </summary>
    public virtual void           SetPlayerTournamentPosition(int _Position) {
    }


    /// <summary>
    /// Sizes this node to the roulette's local rect, stores the roulette and copies the progress
    /// style so that UpdateProgress can change its padding without touching the shared style from
    /// UIRender.
    /// </summary>
    protected virtual void        Create(Roulette _Roulette) {
        base.Create(_Roulette.RectInLCS);

        m_Roulette = _Roulette;

        // progress panel style
        m_ProgressStyle = new UIStyle(UIRender.GetStyle("game_panel_bet_proegess"));
    }

    /// <summary>
    /// Called from the Player setter after the counters are seeded; empty in the base.
    /// </summary>
    protected virtual void        UpdatePlayer()        {
    }

    #endregion



    /// <summary>
    /// Prefers the bound player's name and falls back to the account nick, then to an empty string,
    /// so a label built before a player is assigned still has text.
    /// </summary>
    protected string          GetName()             {
        if (Player != null)
            return Player.Name;
        if (Account.instance.Info != null)
            return Account.instance.Info.Nick;
        return string.Empty;
    }

    /// <summary>
    /// With a player it returns the eased m_Money rather than the raw value; without one it falls
    /// back to the account amount, or 0 if there is no account info.
    /// </summary>
    protected double          GetMoney()            {
        if (Player != null)
            return m_Money;

        return Account.instance.Info != null ? Account.instance.Info.Amount : 0;
    }

    /// <summary>
    /// Returns zero when no player is bound.
    /// </summary>
    protected double          GetTotalBet()         {
        return Player != null ? Player.TotalBet : 0.0;
    }


    /// <summary>
    /// Moves _Current one frame toward _Result. Only a gap above 5 is animated: the gap is
    /// truncated to a whole number and scaled by 10 * deltaTime. Example: result 1000, current 0,
    /// deltaTime 0.016 gives 1000 * 10 * 0.016 = 160, so 160 is returned this frame. A gap of 5 or
    /// less, or any drop in value, snaps straight to _Result.
    /// </summary>
    double                    UpdateCounter(double _Result, double _Current) {
        var delta = _Result - _Current;
        if (delta > 5) {
            // When a frame lasts 0.1 s or more, 10 * deltaTime would be 1 or more; the gap is then
            // left unscaled and the value jumps to the target.
            if (10f * Time.deltaTime < 1f)
                delta = (long) delta * 10 * (double) Time.deltaTime;

            return _Current + delta;
        }

        return _Result;
    }



    #region Updates

    /// <summary>
    /// Per-frame base update: eases the counters, reacts to tutorial-mode changes and refreshes the
    /// progress bar. Subclass overrides call this first.
    /// </summary>
    protected virtual void DoUpdate() {
        if (m_Player != null) {
            double money = m_Player.Money;

            // Same tournament adjustment as in the Player setter, so the eased target and the
            // seeded start value agree.
            money += m_Roulette.IsTournament ? GetTotalBet() : 0.0;

            m_Money   = UpdateCounter(money,               m_Money);
            m_LastWin = UpdateCounter(m_Player.LastWin, m_LastWin);
        }

        // m_PrevTutorialMode differs from the current mode here, so negating it makes it equal
        // again. EnablePanel(false) therefore runs when the tutorial starts and EnablePanel(true)
        // when it ends, each once per change.
        if (m_Roulette.IsNotNULL() && m_PrevTutorialMode != m_Roulette.TutorialMode) {
            m_PrevTutorialMode = !m_PrevTutorialMode;
            EnablePanel(!m_PrevTutorialMode);
        }

        UpdateProgress();
    }

    /// <summary>
    /// Hook for enabling or disabling controls during the tutorial; empty in the base.
    /// </summary>
    protected virtual void EnablePanel(bool _Enable) {
    }

    #endregion



    #region Progress
    /// <summary>
    /// Redraws the timer bar. It is skipped when the progress style is missing or the timer
    /// duration is about zero, which also avoids dividing by zero.
    /// </summary>
    void                    UpdateProgress() {
        // get progress value and calc rect
        if (m_ProgressStyle != null && !Mathf.Approximately(m_Roulette.Timer.Duration, 0f)) {
            // rel is the elapsed fraction, 1 minus timeout / duration clamped to 0..1. Example:
            // duration 20 and timeout 15 give 1 - 0.75 = 0.25.
            var rel = 1f - Mathf.Clamp01(m_Roulette.Timer.Timeout / m_Roulette.Timer.Duration);

            // For a nearly empty bar (rel below 0.1) the horizontal padding of the copied style is
            // set to zero.
            if (rel < 0.1f) {
                m_ProgressStyle.Padding.left  = 0;
                m_ProgressStyle.Padding.right = 0;
            }

            // Only the width scales with rel; x, y and height come from m_ProgressFullRect. Below,
            // the tint has red = min(1, 2 - 2*rel) and green = min(1, 2*rel): rel 0.25 gives (1,
            // 0.5, 0) and rel 0.75 gives (0.5, 1, 0). A bar 2 px wide or less is removed instead
            // of drawn.
            var fullWidth    = m_ProgressFullRect.width;
            var progressRect = new Rect(m_ProgressFullRect.x,
                                        m_ProgressFullRect.y,
                                        rel * fullWidth,
                                        m_ProgressFullRect.height);


            // draw rect
            if (progressRect.width > 2f) {
                // create progress image
                if (m_ProgressImage.IsNULL())
                    m_ProgressImage = UIImage.Create(m_ProgressImageHolder,
                                                      "progress",
                                                      progressRect,
                                                      m_ProgressStyle);

                // update color
                m_ProgressImage.Color = new Color(Mathf.Min(1f,       2.0f - rel / 0.5f),
                                                   Mathf.Max(0f, Mathf.Min(1f, rel  / 0.5f)),
                                                   0f, 1f);

                // update rect
                m_ProgressImage.Rect  = progressRect;
            } else if (m_ProgressImage.IsNotNULL())
                m_ProgressImage.Remove();
        }
    }
    #endregion
}
#endregion



#region GUIInfoBarHD

/// <summary>
/// HD layout: a frame across the top below MenuBarHD, with four text labels left and right of a
/// centred timer bar. Labels are rebuilt with a new fitted font size when their text no longer
/// fits.
/// </summary>
public class GUIInfoBarHD : GUIInfoBar {
    #region Constants
    /// <summary>
    /// Alpha used both for the frame image and for MenuBarHD while this bar exists.
    /// </summary>
    const float FRAME_OPACITY = 0.75f;
    #endregion



    #region Private fields
    /// <summary>
    /// Root node of the HD bar; DoUpdate does nothing until it exists.
    /// </summary>
    UINode          m_InfoBar;

    // nodes
    LabelDesc       m_TotalBetDesc;
    /// <summary>
    /// Each LabelDesc pairs a UIText with the delegate that produces its string.
    /// </summary>
    LabelDesc       m_TotalWinDesc;
    LabelDesc       m_BalanceDesc;
    LabelDesc       m_MinMaxDesc;

    // progress bar
    UIImage         m_ProgressFrame;

    /// <summary>
    /// Unfitted copy of TextStyle. Every refit starts from it, so font sizes can grow again as well
    /// as shrink.
    /// </summary>
    UIStyle         m_DefaultLabelStyle;

    /// <summary>
    /// The Prev value and string pairs cache the last formatted label text, so formatting only runs
    /// when the number changes.
    /// </summary>
    double          m_TotalBetPrevValue;
    double          m_MoneyPrevValue;
    double          m_LastWinPrevValue;
    string          m_TotalBetPrevString;
    string          m_MoneyPrevString;
    string          m_LastWinPrevString;
    string          m_MinMaxPrevString;

    double          m_LastWin;

    /// <summary>
    /// Language codes for which TextStyle uses the simple-font label style.
    /// </summary>
    readonly List<string> SIMPLE_FONT = new List<string>(new[] {"ar", "he", "hi", "ja", "ko", "th", "zh-chs", "zh-cht"});

    /// <summary>
    /// While true, the next EnableWinPanel sends the dealer "YouWin" message; DisableWinPanel sets
    /// it back.
    /// </summary>
    bool m_YouWinAnonce = true;
    #endregion



    #region Private properties
    /// <summary>
    /// Bar rect placed just under MenuBarHD, inset by the border padding on the left and top.
    /// </summary>
    Rect    GeneralRect     {
        get {
            return new Rect(ScreenBordersPadding, MenuBarHD.ViewHeight + ScreenBordersPadding, Width, Height);
        }
    }

    float   Width           {
        get {
            // Full camera width minus the padding on both sides.
            return UICamera.width - 2*ScreenBordersPadding;
        }
    }

    float   Height          {
        get {
              // Height is a fixed fraction of the camera height; for example, 1080 px gives about
              // 39.4 px.
              return 0.036458332f * UICamera.height;
        }
    }

    float   ScreenBordersPadding {
        get {
            return 2;
        }
    }



    /// <summary>
    /// The timer bar takes a fifth of the bar width and is centred horizontally (ProgressRect) and
    /// vertically.
    /// </summary>
    float   ProgressWidth   {
        get {
            return 0.20f * Width;
        }
    }

    float   ProgressHeight  {
        get {
            return 0.70f * Height;
        }
    }

    Rect    ProgressRect    {
        get {
            return new Rect(0.5f * Width - 0.5f * ProgressWidth, 0.5f * (Height - ProgressHeight), ProgressWidth, ProgressHeight);
        }
    }

    /// <summary>
    /// The right-hand labels start where the timer bar ends; the left-hand labels fill the space
    /// from 0 up to where it starts.
    /// </summary>
    float   RightDockOffset {
        get {
            return ProgressRect.xMax;
        }
    }

    float   LeftDockOffset  {
        get {
            return 0.0f;
        }
    }

    float   LeftDockWidth    {
        get {
            // Example at camera width 1920: Width 1916, ProgressWidth 383.2, so the bar spans
            // 766.4 to 1149.6 and LeftDockWidth is 766.4. CreateLabels halves this to 383.2 per
            // label, so the two right labels end exactly at 1916.
            return ProgressRect.xMin - LeftDockOffset;
        }
    }
    #endregion



    #region Override properties
    public override Vector2 BalancePointer              {
        get {
            // Centre of the balance label, lifted 25 units.
            return new Vector2(m_BalanceDesc.Label.RectInWCS.center.x, m_BalanceDesc.Label.RectInWCS.center.y-25);
        }
    }

    public override Vector2 TotalBetPointer             {
        get {
            return new Vector2(m_TotalBetDesc.Label.RectInWCS.center.x, m_TotalBetDesc.Label.RectInWCS.center.y-25);
        }
    }

    public override UIEventType SupportEvents {
        get {
            // Adds input events to the base set.
            return base.SupportEvents | UIEventType.Input;
        }
    }

    /// <summary>
    /// Chooses the label style from the current language, using the simple-font style for the codes
    /// in SIMPLE_FONT.
    /// </summary>
    UIStyle TextStyle {
        get {
            if (SIMPLE_FONT.Contains(Language.Current))
                return UIRender.GetStyle("game_panel_info_label_hd_simple_font");
                
            return UIRender.GetStyle("game_panel_info_label_hd");
        }
    }
    #endregion



    #region Overrides
    /// <summary>
    /// After the base update, the labels are either rebuilt when a text change needs a different
    /// fitted font size, or have their text refreshed from their delegates.
    /// </summary>
    protected override void DoUpdate() {
        base.DoUpdate();

        if (m_InfoBar.IsNULL())
            return;

        // NeedToRecreateLabels short-circuits, so the labels after the first changed one keep
        // their old PrevVal this frame; CreateLabels then rebuilds all four, and each new
        // LabelDesc seeds PrevVal from its label text.
        if (NeedToRecreateLabels())
            CreateLabels();
        else {
            m_TotalBetDesc.Update();
            m_TotalWinDesc.Update();
            m_BalanceDesc.Update();

            m_MinMaxDesc.Update();
        }
    }

    /// <summary>
    /// Undoes the MenuBarHD changes made in Create and EnablePanel: it sets opacity to 0.5 and
    /// re-enables its controls.
    /// </summary>
    protected override void   DoDestroy()                                {
        base.DoDestroy();

        if (MenuBarHD.Instance.IsNotNULL()) {
            MenuBarHD.Instance.Opacity = 0.5f;
            MenuBarHD.Instance.EnableControls(true);
        }
    }

    /// <summary>
    /// The HD bar shows no win panel; it only sends the dealer announcement once per win cycle.
    /// </summary>
    public override void      EnableWinPanel(double _Result)             {
        if (m_YouWinAnonce) {
            m_Roulette.SendDealerMessage("YouWin");
            m_YouWinAnonce = false;
        }
    }

    public override void      DisableWinPanel()                          {
        m_YouWinAnonce = true;
    }

    /// <summary>
    /// Build order: root node, menu-bar opacity, background frame, default label style, then
    /// labels, timer bar and game menu. CreateLabels needs m_InfoBar and m_DefaultLabelStyle to
    /// exist first.
    /// </summary>
    protected override void   Create(Roulette _Roulette)                 {
        base.Create(_Roulette);

        m_InfoBar = UINode.Create(this, "info_bar", GeneralRect);

        if (MenuBarHD.Instance.IsNotNULL())
            MenuBarHD.Instance.Opacity = FRAME_OPACITY;

        var image = UIImage.Create(_Group: m_InfoBar, _ID: "frame", _Rect: new Rect(0.0f, 0.0f, Width, Height), _Style: UIRender.GetStyle("mainmenu_frame_blank"));
        image.SetAlpha(FRAME_OPACITY);

        m_DefaultLabelStyle = new UIStyle(TextStyle);

        CreateLabels();
        CreateProgressBar();
        CreateGameMenu();
    }

    /// <summary>
    /// In HD the tutorial toggle acts on MenuBarHD's controls instead of on buttons of this bar.
    /// </summary>
    protected override void EnablePanel(bool _Enable) {
        if (MenuBarHD.Instance.IsNotNULL())
            MenuBarHD.Instance.EnableControls(_Enable);
    }
    #endregion



    void CreateGameMenu() {
        GUIRouletteGameMenuHD.Instantiate(this, m_Roulette);
    }

    /// <summary>
    /// The frame image is itself the progress holder. The fill rect is inset 2 px from its left and
    /// top, and shrunk by 6 px in width and 4 px in height.
    /// </summary>
    void CreateProgressBar() {
        m_ProgressImageHolder = UIImage.Create(m_InfoBar,
                                                "game_panel_total_bet_amount_frame",
                                                ProgressRect,
                                                UIRender.GetStyle("game_panel_bet_progress_frame_hd"));

        m_ProgressFullRect = new Rect(2.0f, 2.0f, ProgressWidth - 6, ProgressHeight - 4);
    }

    /// <summary>
    /// Removes any existing labels, lays out four equal slots (two on each side of the timer bar)
    /// and finds one font size that fits all four current strings, so the labels always share a
    /// size.
    /// </summary>
    void CreateLabels() {
        // These truth tests use LabelDesc's true and false operators, which check both the
        // reference and the underlying label.
        if (m_TotalWinDesc)
            m_TotalWinDesc.Label.Remove();
        if (m_TotalBetDesc)
            m_TotalBetDesc.Label.Remove();
        if (m_BalanceDesc)
            m_BalanceDesc.Label.Remove();
        if (m_MinMaxDesc)
            m_MinMaxDesc.Label.Remove();

        float dockWidth = 1.0f * LeftDockWidth;
        dockWidth /= 2.0f;

        float height = Height;

        Rect balanceLabelRect   = new Rect(LeftDockOffset, 0.0f, dockWidth, height);
        Rect totalBetLabelRect  = new Rect(balanceLabelRect.xMax, 0.0f, dockWidth, height);
        Rect totalWinLabelRect  = new Rect(RightDockOffset, 0.0f, dockWidth, height);
        Rect minBetLabelRect = new Rect(totalWinLabelRect.xMax, 0.0f, dockWidth, height);

        UIStyle labelStyle = new UIStyle(m_DefaultLabelStyle);
        // The fit is measured against the slot size minus the style padding, using the current
        // text of all four labels.
        labelStyle = labelStyle.GetFitStyle(new[]{GetBalanceString(),
                                                    GetTotalBetString(),
                                                    GetTotalWinString(),
                                                    GetMinMaxString()},
                                                    dockWidth - labelStyle.Padding.horizontal,
                                                    height    - labelStyle.Padding.vertical);

        m_BalanceDesc  = new LabelDesc(_Group: m_InfoBar, _ID: "Balance",  _String: GetBalanceString,  _Rect: balanceLabelRect,  _Style: labelStyle, _Alignment: TextAnchor.MiddleLeft);
        m_TotalBetDesc = new LabelDesc(_Group: m_InfoBar, _ID: "TotalBet", _String: GetTotalBetString, _Rect: totalBetLabelRect, _Style: labelStyle, _Alignment: TextAnchor.MiddleCenter);
        m_TotalWinDesc = new LabelDesc(_Group: m_InfoBar, _ID: "TotalWin", _String: GetTotalWinString, _Rect: totalWinLabelRect, _Style: labelStyle, _Alignment: TextAnchor.MiddleCenter);
        m_MinMaxDesc   = new LabelDesc(_Group: m_InfoBar, _ID: "MinMax",   _String: GetMinMaxString,    _Rect: minBetLabelRect,  _Style: labelStyle, _Alignment: TextAnchor.MiddleRight);
    }

    /// <summary>
    /// The total-bet text is reformatted as currency only when the bet changes or nothing is cached
    /// yet.
    /// </summary>
    string  GetTotalBetString() {
        var totalBet =  GetTotalBet();
        if (totalBet != m_TotalBetPrevValue || m_TotalBetPrevString == null)
            m_TotalBetPrevString = Language.Format("GAME_TOTAL_BET", totalBet.ToString("C", Utility.CurrencyFormatInfo)).ToUpper();

        m_TotalBetPrevValue = totalBet;
        return m_TotalBetPrevString;
    }

    string  GetBalanceString() {
        double money = GetMoney();
        // IsNullOrEmpty is used here, so while no player is bound the empty cached string causes
        // this branch to run on every call.
        if (money != m_MoneyPrevValue || string.IsNullOrEmpty(m_MoneyPrevString)) {
            if (Player.IsNotNULL())
                m_MoneyPrevString = Language.Format("GAME_BALANCE",  money.ToString("C", Utility.CurrencyFormatInfo)).ToUpper();
            else
                m_MoneyPrevString = string.Empty;
        }

        m_MoneyPrevValue = money;
        return m_MoneyPrevString;
    }

    string  GetTotalWinString() {
        // Last win is 0 without a player, and it is passed to Language.Format without currency
        // formatting.
        var lastWin = Player.IsNULL() ? 0.0 : Player.LastWin;
        if (lastWin != m_LastWinPrevValue || m_LastWinPrevString == null)
            m_LastWinPrevString =  Language.Format("GAME_TOTAL_WIN",  lastWin).ToUpper();

        m_LastWinPrevValue = lastWin;
        return m_LastWinPrevString;
    }

    /// <summary>
    /// Unlike the other getters, this one formats on every call. A max bet for which
    /// Utility.IsInfinity is true is shown as "∞".
    /// </summary>
    string GetMinMaxString()
    {
        double currentMin, currentMax;
        m_Roulette.GetMinMaxBets(out currentMin, out currentMax);
        string minString = Utility.CashToCompactString(currentMin);
        string maxString = !Utility.IsInfinity(currentMax) ? Utility.CashToCompactString(currentMax) : "∞";
        m_MinMaxPrevString = Language.Format("GAME_MINMAX", minString, maxString).ToUpper();

        return m_MinMaxPrevString;
    }

    bool NeedToRecreateLabels() {
        return CheckFontSizeWasChanged(m_TotalBetDesc) || CheckFontSizeWasChanged(m_TotalWinDesc) || CheckFontSizeWasChanged(m_BalanceDesc) || CheckFontSizeWasChanged(m_MinMaxDesc);
    }

    /// <summary>
    /// A text change alone does not trigger a rebuild. A rebuild happens only when refitting the
    /// new text into this label's rect, starting from the default style, gives a font size
    /// different from the one in use.
    /// </summary>
    bool CheckFontSizeWasChanged(LabelDesc _Desc) {
        if (!CheckTextWasChanged(_Desc))
            return false;

        return m_DefaultLabelStyle.GetFitStyle(_Desc.String.Invoke(), _Desc.Rect.width, _Desc.Rect.height).FontSize != _Desc.Style.FontSize;
    }

    /// <summary>
    /// Has a side effect: it stores the current text as PrevVal, so a second call in the same frame
    /// reports no change.
    /// </summary>
    bool CheckTextWasChanged(LabelDesc _Desc) {
        string currentVal = _Desc.String.Invoke();
        bool textWasChanged = _Desc.PrevVal != currentVal;
        _Desc.PrevVal = currentVal;

        return textWasChanged;
    }

    #region LabelDesc implementation
    /// <summary>
    /// Holds one info label: its text delegate, rect, private style copy with the alignment
    /// applied, the created UIText, and the last text seen by CheckTextWasChanged.
    /// </summary>
    class LabelDesc {
        public delegate string LabelStringDelegate();



        public LabelDesc(UINode _Group, string _ID, LabelStringDelegate _String, Rect _Rect, UIStyle _Style, TextAnchor _Alignment) {
            String = _String;
            ID     = _ID;
            Rect   = _Rect;
            // The style is copied so that setting the alignment does not affect the other labels
            // that share labelStyle.
            Style  = new UIStyle(_Style) { Alignment = _Alignment };

            Label  = UIText.Create(_Group: _Group, _ID: ID, _Rect: Rect, _Text: String(), _Style: Style);
            PrevVal = Label.Text;
        }



        public string            PrevVal {
            get;
            set;
        }

        public LabelStringDelegate      String  {
            get;
            private set;
        }

        public UIStyle     Style   {
            get;
            private set;
        }

        public UIText           Label   {
            get;
            private set;
        }

        public Rect        Rect    {
            get;
            private set;
        }

        string            ID      {
            get;
            set;
        }
    

        public void              Update() {
            Label.Text = String();
        }


        /// <summary>
        /// The true and false operators let `if (desc)` mean "desc exists and its label is still
        /// alive".
        /// </summary>
        public static bool operator true(LabelDesc _Desc) {
            return _Desc != null && _Desc.Label.IsNotNULL();
        }

        public static bool operator false(LabelDesc _Desc) {
            return _Desc == null || _Desc.Label.IsNULL();
        }
    }
    #endregion
}
#endregion



#region GUIInfoBarSD
/// <summary>
/// SD layout: a fixed-pixel panel with avatar, name and balance on the left, and total bet, timer
/// bar, store, menu and optional multiview buttons in a cluster shifted right by m_XOffset.
/// </summary>
public class GUIInfoBarSD : GUIInfoBar {
    #region Constants
    const float PANEL_PADDING = 2;
    #endregion



    #region Private fields
    double                  m_LastWin;

    /// <summary>
    /// X of the separator between the player area and the total-bet frame; it also limits the width
    /// of the win panel.
    /// </summary>
    float                   m_BetsSeparatorX;

    // menu
    GUIRouletteGameMenu     m_GameMenu;

    UINode                  m_InfoBar;

    // labels
    UINode                  m_ProgressLabelHolder;
    UIText                  m_TotalBetLabel;
    UIText                  m_TotalBetAmountLabel;
    UIText                  m_MoneyLabel;
    UIText                  m_PlaceLabel;                    //tournaments

    UIImage                 m_DailyQuestIconActive;
    Coroutine               m_DailyQuestButtonBlinkCoroutine;

    // pointers
    Vector2                 m_TotalBetPointer;
    Vector2                 m_BalancePointer;

    GUIWinPanel             m_WinPanel;
    /// <summary>
    /// Horizontal shift applied to the right-hand controls so that they stay aligned with the right
    /// edge of the screen.
    /// </summary>
    float                   m_XOffset;

    /// <summary>
    /// Buttons that the tutorial switches off. The bool is the enabled state each button gets back
    /// once the tutorial ends.
    /// </summary>
    readonly Dictionary<UIButton, bool> m_TutorialDisableButtonsList = new Dictionary<UIButton, bool>();
    UIStyle                m_MenuPanelStyle;

    private bool m_YouWinAnonce = true;
    #endregion



    #region Override properties
    public override Vector2 BalancePointer         {
        get {
            return m_BalancePointer;
        }
    }

    public override Vector2 TotalBetPointer        {
        get {
            return m_TotalBetPointer;
        }
    }

    public override UIEventType SupportEvents       {
        get {
            return base.SupportEvents | UIEventType.Input;
        }
    }
    #endregion



    #region Overrides

    /// <summary>
    /// Skips work until a session and the root exist. It then refreshes the balance text and
    /// handles the total-bet labels.
    /// </summary>
    protected override void   DoUpdate()                                  {
        base.DoUpdate();

        if (m_Roulette.IsNULL() || m_Roulette.Session == null)
            return;

        // no root
        if (m_InfoBar.IsNULL())
            return;

        if (Player != null) {
            if (m_MoneyLabel.IsNotNULL())
                m_MoneyLabel.Text = GetMoney().ToString("C", Utility.CurrencyFormatInfo);
        } else if (m_MoneyLabel.IsNotNULL())
            m_MoneyLabel.Text = string.Empty;

        // update labels
        if (!m_Roulette.Session.Spectate) {
            // The two total-bet labels are created on separate frames: the caption first, the
            // amount on the next frame, and after that only the amount text changes. While
            // spectating both are removed.
            if (m_TotalBetLabel.IsNULL())
                m_TotalBetLabel = UIText.Create(m_ProgressLabelHolder,
                                                "total_bet_label",
                                                new Rect(526 + m_XOffset, 16, 90, 27),
                                                Language.Format("GAME_TOTAL_BET", string.Empty),
                                                UIRender.GetStyle("game_panel_totalbet_label"));
             else if (m_TotalBetAmountLabel.IsNULL())
                 m_TotalBetAmountLabel = UIText.Create(m_ProgressLabelHolder,
                                                       "game_panel_total_bet_amount_label",
                                                       new Rect(615 + m_XOffset, 14, 113, 27),
                                                       GetTotalBet ().ToString("C", Utility.CurrencyFormatInfo),
                                                       UIRender.GetStyle("game_panel_totalbet_amount"));
             else
                m_TotalBetAmountLabel.Text = GetTotalBet().ToString("C", Utility.CurrencyFormatInfo);
        } else {
            if (m_TotalBetLabel.IsNotNULL())
                m_TotalBetLabel.Remove();

            if(m_TotalBetAmountLabel.IsNotNULL())
                m_TotalBetAmountLabel.Remove();
        }
    }
    #endregion



    #region Win panel

    /// <summary>
    /// Shows the win panel if one exists and sends "YouWin" to the dealer only once, until
    /// DisableWinPanel clears the flag.
    /// </summary>
    public override void           EnableWinPanel(double _Result) {
        if (m_WinPanel.IsNotNULL())
            m_WinPanel.Enable(_Result);

        if (m_YouWinAnonce) {
            m_Roulette.SendDealerMessage("YouWin");
            m_YouWinAnonce = false;
        }
    }

    public override void           DisableWinPanel()   {
        if (m_WinPanel.IsNotNULL())
            m_WinPanel.Disable();
        m_YouWinAnonce = true;
    }
    #endregion



    #region Tournament
    /// <summary>
    /// Shows the rank as an uppercase Roman numeral, and only when a place label exists
    /// (tournaments) and a player is bound.
    /// </summary>
    public override void           SetPlayerTournamentPosition(int _Position) {
        base.SetPlayerTournamentPosition(_Position);

        if (m_PlaceLabel.IsNotNULL() && Player.IsNotNULL())
            m_PlaceLabel.Text = Utility.ToRoman(_Position).ToUpperInvariant();

    }
    #endregion


    #region Controls
    /// <summary>
    /// Escape opens the game menu only while no menu is open. The event is then consumed, and it
    /// still reaches the base handler afterwards.
    /// </summary>
    public override void           OnProcessEvent(UIEvent _Event)        {
        if (m_GameMenu.IsNULL() && _Event.Type == UIEventType.Input && _Event.KeyCode == KeyCode.Escape) {
            ToogleMenu();
            UseEvent(_Event);
        }

        base.OnProcessEvent(_Event);
    }
    #endregion



    /// <summary>
    /// Builds the whole SD panel from hard-coded pixel coordinates. Creation order sets the draw
    /// order, and the shift from m_XOffset pins the right-hand controls to the screen edge.
    /// </summary>
    protected override void Create(Roulette _Roulette) {
        base.Create(_Roulette);

        Rect rectForInfoBar = new Rect(PANEL_PADDING, 
                                       PANEL_PADDING * 2,
                                       UICamera.width - PANEL_PADDING * 2, RectInLCS.height - PANEL_PADDING * 2);

        m_InfoBar         = UINode.Create(this, "info_bar", rectForInfoBar);
        Rect relrect = new Rect(0.0f, 0.0f, rectForInfoBar.width, ViewHeight);

        List<float>      separators = new List<float>();
        UIStyle nameStyle        = UIRender.GetStyle("game_panel_player_name");
        UIStyle amountStyle      = UIRender.GetStyle("game_panel_player_amount");
        UIStyle progressStyle    = UIRender.GetStyle("game_panel_bet_progress_frame");

        m_MenuPanelStyle  = UIRender.GetStyle("game_control_panel");
        UIStyle menuTileStyle = UIRender.GetStyle("game_panel_tile");


        // Background panel 64 px tall. The tile fill is inset 8 px on the sides and starts 7 px
        // down.
        Rect menuPanelRect = new Rect(0, 0, relrect.width, 64);
        var menuFillRect   = new Rect(8, menuPanelRect.y + 7,
                                      menuPanelRect.width - (2 * 8), menuPanelRect.height - 2 * 8);

        UIImage.Create(m_InfoBar, "menu_panel_bg_fill", menuFillRect, menuTileStyle);

        // Example: camera width 1280 without multiview gives 1280 - 946 = 334, so the bets
        // separator lands at 842; multiview takes another 73 px.
        m_XOffset = UICamera.width - 550 - 396 - (Account.instance.EnableMultiview ? 73 : 0);

        // first sep, 508
        m_BetsSeparatorX = 508 + m_XOffset;
        var minBetSep    = m_BetsSeparatorX;
        var totalBetFrame = new Rect(515 + m_XOffset, 10, 212, 38);

        UIImage.Create(m_InfoBar, "game_panel_total_bet_amount_frame", totalBetFrame, progressStyle);
        // The pointer sits at the frame's centre x and at y = 20.
        m_TotalBetPointer = new Vector2(totalBetFrame.center.x, PANEL_PADDING * 10);


        // progress
        m_ProgressImageHolder = UINode.Create(m_InfoBar, "progress_holder", relrect);
        // Holder for the total-bet labels created later in DoUpdate; it uses the same rect as the
        // progress holder.
        m_ProgressLabelHolder = UINode.Create(m_InfoBar, "progress_holder", relrect);
        // Full timer fill, inset 2 px inside the 212×38 total-bet frame.
        m_ProgressFullRect    = new Rect(517 + m_XOffset, 12, 206, 34);

        // separator
        separators.Add(732 + m_XOffset);

        // shop store
        var buyButtonStyle = UIRender.GetStyle("game_shop_text");
        var buyButton = new Rect(736 + m_XOffset, 2, 57, menuPanelRect.height - 8);
        // Store button: logs the click and opens the chips page. It is registered with the
        // tutorial-disabled buttons.
        var buyProc = UIStoreButton.Create(m_InfoBar, "side_button_store", buyButton, string.Empty, buyButtonStyle,
            () =>
            {
                StatisticManager.LogUIButtonClick("side_button_store");
                MenuStore.Instantiate(UIStore.PageType.Chips);
            },
            UIButtonHoverModificator.AppearingEffect
        );
        m_TutorialDisableButtonsList.Add(buyProc, true);

        // menu button
        separators.Add(793 + m_XOffset);
        // Menu button wired to ToogleMenu. Its condition argument is true only if no game menu
        // exists at creation.
        m_TutorialDisableButtonsList.Add(UIButton.Create(m_InfoBar, "game_button_menu", new Rect(789 + m_XOffset + 8, 2, 137, 53), Language.Get("GAME_BUTTON_MENU"), m_GameMenu.IsNULL(),
                                UIRender.GetStyle("game_panel_menu_button"), ToogleMenu,
                                UIButtonHoverModificator.AppearingEffect), true);

        // split view button
        if (Account.instance.EnableMultiview) {
            // Multiview adds a separator and a screens button. This button is not in the tutorial
            // list.
            separators.Add(934 + m_XOffset);

            UIMultiviewButton.Create(m_InfoBar, "menu_panel_button_screens", new Rect(936 + m_XOffset, 2, 71, menuPanelRect.height - 8),
                UIRender.GetStyle("screens_button"), UIButtonHoverModificator.AppearingEffect, false);
        }

        CreateFaceButton();

        // player info
        UINode playerInfo = UINode.Create(m_InfoBar, "main_profile_avatar_node", new Rect(15 + 46, 0,
            m_InfoBar.RectInLCS.width, m_InfoBar.RectInLCS.height));
        // The profile container ignores events so that clicks reach the face button created under
        // it.
        playerInfo.IgnoreEvents = true;

        var playerNameRect   = new Rect(61, 10, 323, 20);
        var playerAmountRect = new Rect(61, 30, 323, 20);
        var playerFaceRect   = new Rect(15, 9, 41, 41);

        // tournament state
        if (_Roulette.IsTournament) {
            UIStyle rankBgStyle = UIRender.GetStyle("game_panel_player_avatar_bg");
            // Tournament-only rank badge, sized to its sprite. The place label fills the gap
            // between the avatar's right edge and the badge's right edge.
            var rankRect = new Rect(8,
                                    7,
                                    rankBgStyle.SpriteSize.width,
                                    rankBgStyle.SpriteSize.height);

            UIStyle placeStyle = UIRender.GetStyle("game_panel_player_place");
            var placeRect = new Rect(playerFaceRect.xMax,
                                     rankRect.yMin,
                                     rankRect.xMax - playerFaceRect.xMax,
                                     rankRect.height);

            // create ui
            UIImage.Create(playerInfo, "background", rankRect, rankBgStyle);
            m_PlaceLabel = UIText.Create(playerInfo, "game_panel_player_place_label", placeRect, string.Empty,placeStyle);

            // reset pos
            playerNameRect.x   += placeRect.width;
            // The name and amount move right by the place label's width to make room for it.
            playerAmountRect.x += placeRect.width;
        }

        // face
        UIPlayerAvatar.Create(playerInfo, "game_panel_player_face", playerFaceRect, Account.instance.Info);

        // name and amount
        UIText.Create(playerInfo, "game_panel_player_name_label",   playerNameRect, GetName (), nameStyle);
        // The balance text is set in DoUpdate, so the label starts empty.
        m_MoneyLabel = UIText.Create(playerInfo, "game_panel_player_amount_label", playerAmountRect, string.Empty, amountStyle);

        // name and amount
        UIText.Create(playerInfo, "game_panel_player_name_label",   playerNameRect, GetName (), nameStyle);
        m_MoneyLabel = UIText.Create(playerInfo, "game_panel_player_amount_label", playerAmountRect, string.Empty, amountStyle);



        // create vertical separators
        foreach (var sep in separators)
            UIUtils.CreateVertButtonSeparator(m_InfoBar, new Rect(sep, 7, 0, menuPanelRect.height - 18));

        //creating win pannel
        m_WinPanel = GUIWinPanel.Create(m_InfoBar, "win_result", new Rect(63, 6, m_BetsSeparatorX - 60, 47), m_Roulette);

        // bottom separator
        UIFrame.Create(m_InfoBar, "menu_panel_bg", menuPanelRect, m_MenuPanelStyle);

        // vertical separators
        UIImage.Create(m_InfoBar, "border_separator_v", new Rect(61, 5, 6, 50), UIRender.GetStyle("lobby_border_separator_v_2"));
        UIImage.Create(m_InfoBar, "border_separator_v", new Rect(minBetSep, 5, 6, 50), UIRender.GetStyle("lobby_border_separator_v_2"));

        // Popup buttons with a main button and an animated icon. The badge below reads their total
        // count and picks MINOR or MAJOR from IsMinorBadge.
        UIPopupButtons popupButtons = UIPopupButtons.Create(m_InfoBar, "popup_buttons",
                                                          _CreateMainButtonDelegate: (_Group, _Action) => UIButton.Create(_Group, "main_button",
                                                                                                                    new Rect(8, 6, 53, menuPanelRect.height - 16), string.Empty,
                                                                                                                    UIRender.GetStyle("game_panel_popup_buttons"),
                                                                                                                    _Action, UIButtonHoverModificator.AppearingEffect),
                                                          _CreateMainButtonAnimDelegate: _Group => {
                                                              UINode icon = UIImage.Create(_Group, "icon", new Rect(8, 26, 53, menuPanelRect.height - 16),
                                                                                           UIRender.GetStyle("game_menu_icon"), false);
                                                              icon.IgnoreEvents = true;
                                                              return icon;
                                                          },
                                                          _Slot: _Roulette.Slot);

        // store button state
         UIBadge.Create(m_InfoBar, "panel_count_store", new Vector2(62, 21), popupButtons.GetFullBadgeCount,
                        () => popupButtons.IsMinorBadge() ? UIBadge.StateType.MINOR : UIBadge.StateType.MAJOR);
    }

    /// <summary>
    /// A wide transparent button over the player area opens the profile dialog. Its centre also
    /// becomes the balance pointer at y = 20.
    /// </summary>
    void                          CreateFaceButton()                    {
        var avatarRect = new Rect(67, 6, 440 + m_XOffset, 46);
        UIButton.Create(m_InfoBar, "game_panel_face_button",
                        avatarRect, string.Empty,
                        UIRender.GetStyle("game_panel_face_button"),
                        () => UIDialogProfile.Instantiate(m_Roulette, Account.instance.Info),
                        UIButtonHoverModificator.AppearingEffect);

        m_BalancePointer = new Vector2(avatarRect.center.x, PANEL_PADDING * 10);
    }

    /// <summary>
    /// Opens the SD game menu right-aligned under the panel when none exists, and otherwise removes
    /// the open one.
    /// </summary>
    void ToogleMenu() {
        if (m_GameMenu.IsNULL())
            m_GameMenu = GUIRouletteGameMenuSD.Instantiate(new Rect(UICamera.width - 283 - UIRender.GetStyle("game_control_panel").Padding.left - PANEL_PADDING + 9, 64, 265, 318), m_Roulette);
        else
            m_GameMenu.Remove();
    }

    /// <summary>
    /// Sets each listed button's condition and visual state: enabled only outside the tutorial and
    /// when its stored flag is true.
    /// </summary>
    protected override void EnablePanel(bool _Enable) {
        base.EnablePanel(_Enable);

        foreach (var disableButton in m_TutorialDisableButtonsList) {
            if (disableButton.Key.IsNotNULL()) {
                disableButton.Key.Condition = _Enable && disableButton.Value;
                disableButton.Key.State     = _Enable && disableButton.Value
                                               ? UIStyleStateType.Normal
                                               : UIStyleStateType.Disable;
            }
        }
    }

    /// <summary>
    /// When a player is assigned, the place label is set to rank 1 if it exists.
    /// </summary>
    protected override void UpdatePlayer() {
        base.UpdatePlayer();

        if (m_PlaceLabel.IsNotNULL() && Player.IsNotNULL())
            m_PlaceLabel.Text = Utility.ToRoman(1);
    }
}
#endregion
