/// <summary>
/// Base for all rounds of the three-card poker table; Type comes from the round's event args.
/// </summary>
public abstract class TCPokerRound : PVEPokerRound
{
	protected TCPokerRound(TCPokerRoundEventArgs _Args) : base(_Args)
	{
	}

	public TCPokerRoundEventArgs.RoundType Type
	{
		get { return (EventArgs as TCPokerRoundEventArgs).Type; }
	}
}
