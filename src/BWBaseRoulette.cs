/*
 * Declares roulette play modes, roulette variants and the handler type for RouletteSitngoResult
 * events.
 */
using Network;
public enum RouletteGameMode
{
    MultiPlay = 0,
    SinglePlay,
}
public delegate void RouletteSitngoResultEventHandler(RouletteSitngoResultEventArgs _Args);
public enum RouletteType
{
    French,
    American,
    European
}
