/// <summary>
/// Poker table filter choices: access, difficulty, seat count, speed and VIP display.
/// </summary>
public enum PokerTableAccess { Public, Private }
public enum PokerTableDifficulty { Easy, Normal, Hard }
public enum PokerTableSeats { Any, Five, Nine }
public enum PokerTableSpeed { Any, Normal, Fast }
public enum PokerTableVIP { DoNotShowVIP, OnlyVIP, All }
