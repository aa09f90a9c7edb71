/*
 * Builds a fixed panel at the right edge of the screen with two stacked buttons, leave on top and
 * stand up below. Each button is made twice, as an active and a disabled copy sharing one rect,
 * and only the copy matching CanQuit or CanStandUp is shown. Instantiate creates the node, assigns
 * the roulette, sizes it with GeneralRect and then builds the buttons. Handlers are attached to
 * the base class state-change callbacks in DoAwake and detached in DoDestroy, and they toggle the
 * matching pair.
 */
using UnityEngine;

public class GUIRouletteGameMenuHD : GUIRouletteGameMenu
{
    private static float ButtonsOffset { get { return 12; } }

    /// <summary>
    /// Scales with screen height; for a UICamera.height of 768 this gives 115.5 by 30 units.
    /// </summary>
    public static Vector2 MenuButtonSize { get { return new Vector2(0.150390625F * UICamera.height, 0.0390625F * UICamera.height); } }

    /// <summary>
    /// Right-aligned with a 7-unit margin, and tall enough for two buttons plus the gap; at height
    /// 768 it starts at y 103 and is 2 * 30 + 12 = 72 tall, which matches the button layout in
    /// CreateView.
    /// </summary>
    public static Rect GeneralRect { get { return new Rect(UICamera.width - MenuButtonSize.x - 7,
                                                      0.1263020833F * UICamera.height + 6,
                                                      MenuButtonSize.x,
                                                      2 * MenuButtonSize.y + ButtonsOffset); } }

    /// <summary>
    /// Each active and disabled pair occupies the same rect, and the Update methods keep exactly
    /// one of the two active.
    /// </summary>
    private UIButton m_StandUpButtonActive;
    private UIButton m_StandUpButtonDisabled;
    private UIButton m_QuitButtonActive;
    private UIButton m_QuitButtonDisabled;

    protected override void DoAwake()
    {
        base.DoAwake();
        // Subscribed after base.DoAwake, and removed again in DoDestroy, so the handlers only run
        // while this node is alive.
        m_OnCanStandUpStateChanged += OnCanStandUpStateChanged;
        m_OnCanQuitStateChanged += OnCanQuitStateChanged;
    }

    protected override void DoDestroy()
    {
        base.DoDestroy();
        m_OnCanStandUpStateChanged -= OnCanStandUpStateChanged;
        m_OnCanQuitStateChanged -= OnCanQuitStateChanged;
    }

    public static GUIRouletteGameMenuHD Instantiate(UINode _Group, Roulette _Roulette)
    {
        GUIRouletteGameMenuHD Result = UITools.CreateObject<GUIRouletteGameMenuHD>(_Group, "GUIGameMenuHD");
        // The roulette is assigned before Create and CreateView, so it is already set when
        // CreateView refreshes the stand-up pair.
        Result.m_Roulette = _Roulette;

        Result.Create(GeneralRect);
        Result.CreateView();

        return Result;
    }

    private void CreateView()
    {
        OptimizeStrategy = UIOptimizeStrategy.Parallel;

        string[] Titles = { Language.Get("GAME_MENU_LEAVE"), Language.Get("GAME_MENU_STANDUP") };
        UIStyle ActiveStyle = UIRender.GetStyle("game_menu_button_active_hd");
        // Both titles are fitted into the button's inner area, so the leave and stand-up labels
        // share one fitted style.
        ActiveStyle = ActiveStyle.GetFitStyle(Titles, MenuButtonSize.x - ActiveStyle.Padding.horizontal, MenuButtonSize.y - ActiveStyle.Padding.vertical);
        UIStyle DisabledStyle = UIRender.GetStyle("game_menu_button_disabled_hd");
        // The disabled style is fitted to the same inner size, computed from the active style's
        // padding.
        DisabledStyle = DisabledStyle.GetFitStyle(Titles, MenuButtonSize.x - ActiveStyle.Padding.horizontal, MenuButtonSize.y - ActiveStyle.Padding.vertical);

        Rect QuitButtonRect = new Rect(Vector2.zero, MenuButtonSize);
        m_QuitButtonActive = UIButton.Create(this, "lobby_play_button", QuitButtonRect, true, true, AppConfig.IS_HD, Titles[0]
            , null, ActiveStyle, Quit, UIButtonHoverModificator.AppearingEffect);
        m_QuitButtonDisabled = UIButton.Create(this, "lobby_play_button", QuitButtonRect, true, true, AppConfig.IS_HD, Titles[0]
            , null, DisabledStyle, Quit, UIButtonHoverModificator.AppearingEffect);

        // Placed below the quit button with a ButtonsOffset gap; with a 30-unit button height it
        // starts at y 42.
        Rect StandUpButtonRect = new Rect(new Vector2(0, m_QuitButtonActive.Rect.yMax + ButtonsOffset), MenuButtonSize);
        m_StandUpButtonActive = UIButton.Create(this, "lobby_play_button", StandUpButtonRect, true, true, AppConfig.IS_HD, Titles[1]
            , null, ActiveStyle, StandUp, UIButtonHoverModificator.AppearingEffect);
        m_StandUpButtonDisabled = UIButton.Create(this, "lobby_play_button", StandUpButtonRect, true, true, AppConfig.IS_HD, Titles[1]
            , null, DisabledStyle, StandUp, UIButtonHoverModificator.AppearingEffect);

        // Sets which stand-up copy is shown when the view is first built.
        UpdateStandUpButton();
    }

    private void UpdateQuitButton()
    {
        // Nothing is toggled until CreateView has created both copies.
        if (m_QuitButtonActive.IsNotNULL() && m_QuitButtonDisabled.IsNotNULL())
        {
            if (CanQuit())
            {
                m_QuitButtonActive.gameObject.SetActive(true);
                m_QuitButtonDisabled.gameObject.SetActive(false);
            }
            else
            {
                m_QuitButtonActive.gameObject.SetActive(false);
                m_QuitButtonDisabled.gameObject.SetActive(true);
            }
        }
    }

    private void UpdateStandUpButton()
    {
        if (m_StandUpButtonActive.IsNotNULL() && m_StandUpButtonDisabled.IsNotNULL())
        {
            if (CanStandUp())
            {
                m_StandUpButtonActive.gameObject.SetActive(true);
                m_StandUpButtonDisabled.gameObject.SetActive(false);
            }
            else
            {
                m_StandUpButtonActive.gameObject.SetActive(false);
                m_StandUpButtonDisabled.gameObject.SetActive(true);
            }
        }
    }

    #region Events Handling

    private void OnCanStandUpStateChanged()
    {
        UpdateStandUpButton();
    }

    private void OnCanQuitStateChanged()
    {
        UpdateQuitButton();
    }

    #endregion
}
