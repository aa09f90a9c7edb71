/*
 * Poker seat for the tutorial: Initialize copies place, gift and amount from the PokerPlayerInfo
 * and clears stake and state, with no table link, event subscriptions or views, and Unitialize
 * only marks the player as leaving.
 */
using System;

public class PlayerTutorialPoker : PlayerPoker
{
    PokerPlayerInfo m_Info = null; // private

    public override PlayerType Type { get { return PlayerType.Tutorial; } }
    public override PlayerInfo Info { get { return m_Info; } }

    public override double Money { get; set; }
    public override double LastWin { get; set; }
    public override int PlaceIndex { get; set; }
    public override bool Leave { get; set; }
    public override Gift Gift { get; set; }
    public bool DisplayWin { get; set; }
    public override double Stake { get; set; }
    public override string State { get; set; }

    public override void Initialize(Table _Table, PlayerInfo _Info, bool _Created = false)
    {
        base.Initialize(_Table, _Info, _Created);

        // If _Info is not a PokerPlayerInfo the cast yields null and reading Place on the next
        // lines throws.
        m_Info = _Info as PokerPlayerInfo;

        Leave = false;
        PlaceIndex = m_Info.Place;

        Gift = _Info.Gift;
        DisplayWin = false;
        Stake = 0.0;
        State = string.Empty;
        Money = m_Info.DAmount;
    }

    public override void Unitialize()
    {
        Leave = true;
    }
}
