/*
 * Pops up a game menu with four equal rows: leave, stand up, invite and settings. Only one menu
 * exists at a time, because Instantiate removes any previous instance before creating a new one.
 * Update refreshes every frame whether the leave, stand-up and invite buttons are enabled, based
 * on CanQuit, CanStandUp and whether the session is single. A touch released outside the menu
 * closes it at the end of the frame. The invite, settings and stand-up actions also close it after
 * they act.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class GUIRouletteGameMenuSD : GUIRouletteGameMenu
{
    /// <summary>
    /// Cleared in DoDestroy, so a later Instantiate only removes a menu that still exists.
    /// </summary>
    private static GUIRouletteGameMenuSD instance;

    private UIButton m_StandupButton;
    private UIButton m_InviteButton;
    private UIButton m_QuitButton;

    public static GUIRouletteGameMenuSD Instantiate(Rect _Rect, Roulette _Roulette)
    {
        if (instance.IsNotNULL())
            instance.Remove();

        instance = UITools.CreateObject<GUIRouletteGameMenuSD>(_Roulette.UIRootForMenu, "game_menu");
        instance.Create(_Rect, _Roulette);

        return instance;
    }

    public override UIEventType SupportEvents
    {
        get
        {
            // TouchUp is added so that OnProcessEvent receives releases and can close the menu on
            // a tap outside it.
            return (base.SupportEvents | UIEventType.TouchUp);
        }
    }

    private void Update()
    {
        UpdateButtonsStates();
    }

    protected override void DoDestroy()
    {
        base.DoDestroy();

        instance = null;
    }

    public override void OnProcessEvent(UIEvent _Event)
    {
        if (_Event.Type == UIEventType.TouchUp)
        {
            if (!RectInWCS.Contains(_Event.Position))
            {
                // Removal is deferred to the end of the frame, so base.OnProcessEvent below still
                // runs on a live node.
                StartCoroutine(RemoveOnNextFrame());
            }
        }

        base.OnProcessEvent(_Event);
    }

    private void Create(Rect _Rect, Roulette _Roulette)
    {
        // The base Create sets the rect first, and RectInLCS, which the layout below relies on,
        // comes from it.
        Create(_Rect);
        m_Roulette = _Roulette;

        UIUtils.CreateDialogFrame(this, "frame", RectInLCS);

        // Each row takes a quarter of the height; for a height of 200 the rows are 50 tall, and
        // the 4-unit separators start at 48, 98 and 148, centered on the row borders.
        float Height = RectInLCS.height / 4.0f;

        UINode Content = UINode.Create(this, "content", RectInLCS);
        Content.OptimizeStrategy = UIOptimizeStrategy.Parallel;
        Thickness = 1;

        // create leave button
        m_QuitButton = UIButton.Create(Content, "button_leave", new Rect(RectInLCS.x, RectInLCS.y, RectInLCS.width, Height), Language.Get("GAME_MENU_LEAVE"), UIRender.GetStyle("game_menu_button_active"), Quit, UIButtonHoverModificator.AppearingEffect);
        // This initial state is overwritten by UpdateButtonsStates at the end of Create.
        m_QuitButton.State = UIStyleStateType.Active;

        UIImage.Create(Content, "separator_1", new Rect(RectInLCS.x, RectInLCS.y + Height - 2, RectInLCS.width, 4), UIRender.GetStyle("game_menu_separator"), false);

        // create StandUp button
        m_StandupButton = UIButton.Create(Content, "button_standup", new Rect(RectInLCS.x, RectInLCS.y + Height, RectInLCS.width, Height), Language.Get("GAME_MENU_STANDUP"), UIRender.GetStyle("game_menu_button_active"), StandUpAndRemove, UIButtonHoverModificator.AppearingEffect);

        UIImage.Create(Content, "separator_2", new Rect(RectInLCS.x, RectInLCS.y + Height * 2 - 2, RectInLCS.width, 4), UIRender.GetStyle("game_menu_separator"), false);

        // create Invite button
        m_InviteButton = UIButton.Create(Content, "button_invite", new Rect(RectInLCS.x, RectInLCS.y + Height * 2, RectInLCS.width, Height), Language.Get("GAME_MENU_INVITE"), UIRender.GetStyle("game_menu_button_active"),
                                               handleInviteOpen, UIButtonHoverModificator.AppearingEffect);
        UIImage.Create(Content, "separator_3", new Rect(RectInLCS.x, RectInLCS.y + Height * 3 - 2, RectInLCS.width, 4), UIRender.GetStyle("game_menu_separator"), false);

        // create Settings button
        UIButton ButtonSettings = UIButton.Create(Content, ".button_settings", new Rect(RectInLCS.x, RectInLCS.y + Height * 3, RectInLCS.width, Height), Language.Get("GAME_MENU_SETTINGS"), UIRender.GetStyle("game_menu_button_active"),
                                               handleSettingsOpen, UIButtonHoverModificator.AppearingEffect);
        // The settings button is kept in no field, so UpdateButtonsStates never changes it and it
        // stays Active.
        ButtonSettings.State = UIStyleStateType.Active;

        UpdateButtonsStates();
    }

    private void handleInviteOpen()
    {
        UIDialogTableInvite.Instantiate(m_Roulette);
        Remove();
    }

    private void handleSettingsOpen()
    {
        MenuSettingsHelp.Instantiate(GameID.ROULETTE, MenuSettingsHelp.Type.SETTINGS, null, false);
        Remove();
    }

    private void UpdateButtonsStates()
    {
        if (m_InviteButton.IsNotNULL())
        {
            // Invite is enabled only in a session that is not single. Condition gates the button
            // the same way State styles it.
            bool IsSingle = m_Roulette.Session.IsSingle;

            m_InviteButton.State = !IsSingle ? UIStyleStateType.Active : UIStyleStateType.Disabled;
            m_InviteButton.Condition = !IsSingle;
        }

        if (m_StandupButton.IsNotNULL())
        {
            bool CanStandUpV = CanStandUp();

            m_StandupButton.State = CanStandUpV ? UIStyleStateType.Active : UIStyleStateType.Disabled;
            m_StandupButton.Condition = CanStandUpV;
        }

        if (m_QuitButton.IsNotNULL())
        {
            bool CanQuitV = CanQuit();

            m_QuitButton.State = CanQuitV ? UIStyleStateType.Active : UIStyleStateType.Disabled;
            m_QuitButton.Condition = CanQuitV;
        }
    }

    /// <summary>
    /// Hides the processing indicator in every case. Only on success does it switch the session to
    /// spectating and reinitialize the table animation, if one exists.
    /// </summary>
    private void SwitchToSpectate(bool _Success)
    {
        UIProcessing.DestroyInstance();
        if (_Success)
        {
            m_Roulette.Session.Spectate = true;
            if (m_Roulette.TableAnimation != null)
                m_Roulette.TableAnimation.Init(m_Roulette);
        }
    }

    private System.Collections.IEnumerator RemoveOnNextFrame()
    {
        yield return new WaitForEndOfFrame();
        Remove();
    }

    private void StandUpAndRemove()
    {
        StandUp();
        Remove();
    }
}
