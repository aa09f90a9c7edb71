/// <summary>
/// Declares the reel states, the round, spin and slot machine kinds, and the slots round event
/// handler types.
/// </summary>
public enum SlotsReelState
{
    DEFAULT,
    SHIFT,
    FX,
    START,
    PROCESS,
    SYNC,
    ACCELERATE,
    FILL,
    STOP,
    COMPLETE
}
public delegate void SlotsResultRoundEventHandler(SlotsResultRoundEventArgs _Args);
public delegate void SlotsRoundEventHandler(SlotsRoundEventArgs _Args);
public enum SlotsRoundType
{
    IDLE,
    SPIN,
    FREE_SPIN,
    PAUSE,
    RESULT,
    BONUS,
    SECOND_CHANCE_SPIN,
}
public delegate void SlotsSecondChanceRoundEventHandler(SlotsSecondChanceRoundEventArgs _Args);
public enum SlotsSpinType
{
    NONE,
    REGULAR_SPIN,
    AUTO_SPIN,
    FREE_SPIN,
    SECOND_CHANCE_SPIN,
}
/// <summary>
/// GRAND_FINAL is set to 11 while DIAMOND_RUSH is 6, so an int from 7 to 10 cast to this type names
/// no member.
/// </summary>
public enum SlotsType { INVALID, GENIES, CLEOPATRA, BUFFALO, UNICORN_KINGDOM, MAYAN_JUNGLE, DIAMOND_RUSH, GRAND_FINAL = 11 }
