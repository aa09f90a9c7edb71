/*
 * Represents the local host player at a poker table, keeping its money, stake, place and state in
 * properties. It links itself to the table's player animator and creates its own chat view.
 * Initialize must run before Unitialize, since Unitialize uses the table and chat view set up
 * there.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// Локальный игрок(хост) для покера
/// </summary>
public class PlayerHostPoker : PlayerPoker
{
    #region Private data
    private PokerPlayerInfo m_Info;
    private PokerEventBased m_Poker;
    /// <summary>
    /// Public backing field for PlaceIndex; writing it directly skips the log in the setter.
    /// </summary>
    public int m_PlaceIndex;
    #endregion

    public PlayerHostPoker()
    {
    }

    #region PlayerPoker

    public override PlayerType Type
    {
        get { return PlayerType.Host; }
    }

    public override PlayerInfo Info
    {
        get { return m_Info; }
    }

    public override double Money { get; set; }
    public override double LastWin { get; set; }
    public override int PlaceIndex
    {
        get { return m_PlaceIndex; }
        set
        {
            Print.Log("PlayerHostPoker place from " + m_PlaceIndex + " to " + value);
            m_PlaceIndex = value;
        }
    }

    public override bool Leave { get; set; }

    public override Gift Gift { get; set; }

    public bool DisplayWin { get; set; }
    public override double Stake { get; set; }
    public override string State { get; set; }

    /// <summary>
    /// Calls the base first, then checks both argument types. On a wrong type it logs and returns
    /// before any property is reset or the player is registered.
    /// </summary>
    public override void Initialize(Table _Table, PlayerInfo _Info, bool _Created)
    {
        base.Initialize(_Table, _Info, _Created);

        if ((_Info is PokerPlayerInfo) == false)
        {
            Print.LogError("PlayerHostPoker was expecting _Info as PokerPlayerInfo!");
            return;
        }
        m_Info = (PokerPlayerInfo)_Info;

        if ((_Table is PokerEventBased) == false)
        {
            Print.LogError("PlayerHostPoker was expecting _Table as PokerEventBased!");
            return;
        }
        m_Poker = (PokerEventBased)_Table;

        Leave = false;
        // Assigned through the property setter, so the place change is logged.
        PlaceIndex = m_Info.Place;
        Gift = _Info.Gift;
        DisplayWin = false;
        Stake = 0;
        State = String.Empty;

        Money = m_Info.DAmount;

        // Registration happens before the chat view is created, and Unitialize undoes both.
        m_Poker.PlayersAnimator.RegisterPlayer(this, _Created);
        ChatView = GUIPlayerChatView.Instantiate(m_Poker.UIRootForPlayerChat, m_Poker, this);
    }

    public override void Unitialize()
    {
        Leave = true;
        m_Poker.PlayersAnimator.UnregisterPlayer(this);
        ChatView.Remove();
    }
    #endregion
}
