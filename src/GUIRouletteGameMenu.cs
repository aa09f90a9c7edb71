/*
 * Base for the roulette game menu: it holds the rules for when the local player may stand up or
 * quit, and each frame it raises an event when either permission flips. The remembered flags start
 * false, so an event fires on the first frame in which a permission is true. Quit and StandUp
 * re-check their permission before acting.
 */
using UnityEngine;

public class GUIRouletteGameMenu : UINode {

    protected Roulette m_Roulette;

    protected event System.Action m_OnCanStandUpStateChanged;
    protected event System.Action m_OnCanQuitStateChanged;
    private bool m_PrevCanStandUp;
    private bool m_PrevCanQuit;

    private void Update()
    {
        if (m_PrevCanStandUp != CanStandUp()) 
        {
            // Flipping the stored flag is enough, since it just differed from the current value.
            m_PrevCanStandUp = !m_PrevCanStandUp;
            if (m_OnCanStandUpStateChanged != null) m_OnCanStandUpStateChanged();
        }

        if (m_PrevCanQuit != CanQuit()) 
        {
            m_PrevCanQuit = !m_PrevCanQuit;
            if (m_OnCanQuitStateChanged != null) m_OnCanQuitStateChanged();
        }
    }

    protected void Quit()
    {
        if (!CanQuit()) return;

        // The second QuitToMenu flag is true only for a session that is not spectating.
        if (!m_Roulette.TutorialMode)
        {
            m_Roulette.QuitToMenu(
                true
                , m_Roulette.IsNotNULL() && m_Roulette.Session != null && !m_Roulette.Session.Spectate
                , null, null, null, null
                , true);
        }
    }

    protected void StandUp()
    {
        if (!CanStandUp()) return;

        // The processing indicator stays up until one of the three Standup callbacks runs. The
        // first two switch the table to spectating; the third only removes the indicator.
        UIProcessing.Instantiate();

        GameClient.instance.Send(new Network.Packets.Standup(m_Roulette.Session.Table.ID,
            delegate() { SwitchToSpectate(true); },
            delegate(string s) { SwitchToSpectate(true); },
            delegate() { SwitchToSpectate(false); }));
    }

    private void SwitchToSpectate(bool _Success)
    {
        UIProcessing.DestroyInstance();
        if (_Success)
        {
            m_Roulette.SwitchToSpectate();
        }
    }

    protected bool CanStandUp()
    {
        // Standing up is blocked in tutorial, spectate, single-player and tournament play.
        return m_Roulette.IsNotNULL()
            && !m_Roulette.TutorialMode
            && m_Roulette.Session != null
            && !m_Roulette.Session.Spectate
            && !m_Roulette.Session.IsSingle
            && !m_Roulette.IsTournament;
    }

    protected bool CanQuit()
    {
        return m_Roulette.IsNotNULL()
            && !m_Roulette.TutorialMode;
    }
}
