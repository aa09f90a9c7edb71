/// <summary>
/// Base for this table's rounds; it exposes the round type taken from its event args.
/// </summary>
public abstract class SBPokerRound : PVEPokerRound
{
    protected SBPokerRound(SBPokerRoundEventArgs _Args) : base(_Args)
    {

    }

    public SBPokerRoundEventArgs.RoundType Type
    {
        get { return (EventArgs as SBPokerRoundEventArgs).Type; }
    }
}
