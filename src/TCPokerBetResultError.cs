/// <summary>
/// Bet error description that carries a three-card poker ErrorType along with the base message.
/// </summary>
public class TCPokerBetResultError : ChipsSystem.AvailableBet.ErrorDescr
{
    public enum ErrorType
    {
        NONE,
        ANTE_REQUIRED,
        LIMIT_REACHED,
        NOT_ENOUGHT_MONEY,
        PLAY_RESERVE_REQUIRED,
        IS_AUTO_BET
    }

    /// <summary>
    /// Set only by the constructor.
    /// </summary>
    public ErrorType BetErrorType
    {
        get;
        private set;
    }

    public TCPokerBetResultError(ErrorType _ErrorType, string _Message)
        : base(_Message)
    {
        BetErrorType = _ErrorType;
    }
}
