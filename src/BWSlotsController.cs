/// <summary>
/// Handler types for slots bet, bonus round, free-spin round and jackpot events, plus the bonus
/// kinds.
/// </summary>
public delegate void SlotsBetEventHandler(SlotsBetEventArgs _Args);
public delegate void SlotsBonusRoundEventHandler(SlotsBonusRoundEventArgs _Args);
/// <summary>
/// INVALID is 0, the value any unset field of this type holds.
/// </summary>
public enum SlotsBonusType { INVALID, GENIE_WISH, GENIE_LAMPS, CLEOPATRA_TILES, UNICORN_BONUS, DIAMOND_BONUS }
public delegate void SlotsFreeSpinRoundEventHandler(SlotsFreeSpinRoundEventArgs _Args);
public delegate void SlotsJackpotGotEventHandler(SlotsJackpotGotEventArgs _Args);
public delegate void SlotsJackpotWinnersEventHandler(SlotsJackpotWinnersEventArgs _Args);
