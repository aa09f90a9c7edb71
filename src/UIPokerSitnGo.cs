/*
 * Poker sit-and-go screen that fixes its game to POKER with three award places, and stores the
 * weekly schedule's current tournament in m_Tournament before handing creation to the base screen.
 */
using System;

public class UIPokerSitnGo : UISitnGo
{
    protected override GameID GameID
    {
        get
        {
            return GameID.POKER;
        }
    }

    protected override int MaxAwardPlaces
    {
        get
        {
            return 3;
        }
    }
    
    public override void Create(UnityEngine.Rect _Rect, Action _Close)
    {

        this.m_Tournament = TournamentManager.Instance.WeeklySchedule.Current;
        // The GameID property is always POKER, so this read never runs here.
        if (this.GameID == GameID.INVALID)
        {
            TournamentManager.Instance.WeeklySchedule.Read();
        }
        base.Create(_Rect, _Close);
    }
}
