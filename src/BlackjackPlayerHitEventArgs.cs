public delegate void BlackjackPlayerHitEventHandler(BlackjackPlayerHitEventArgs _Args);

/// <summary>
/// Result of a hit: per-suit counts, the slot state after the card and its payoff.
/// </summary>
public class BlackjackPlayerHitEventArgs : ServerEventArgs
{
	public int PlayerID { get; set; } // Player ID
	public int opcError { get; set; } // Result code
	/// <summary>
	/// Four separate suit counts match the CardSuite order Clubs, Spades, Hearts, Diamonds.
	/// </summary>
	public int dwClubsCount { get; set; } // Count of clubs
	public int dwSpadesCount { get; set; } // Count of spades
	public int dwHeartsCount { get; set; } // Count of hearts
	public int dwDiamondsCount { get; set; } // Count of diamonds
	public int SlotIndex { get; set; } // Player card slot index
	public BlackjackHandState dwState { get; set; } // Player card slot state
	public int dwPayoff { get; set; } // Personal win rate

	/// <summary>
	/// NewError comes second here, after the player, unlike the double and split constructors.
	/// </summary>
	public BlackjackPlayerHitEventArgs(
		int NewPlayerID, int NewError, int NewClubsCount, int NewSpadesCount, int NewHeartsCount, int NewDiamondsCount,
		int NewSlotIndex, BlackjackHandState NewState, int NewPayoff)
	{
		PlayerID = NewPlayerID;
		opcError = NewError;
		dwClubsCount = NewClubsCount;
		dwSpadesCount = NewSpadesCount;
		dwHeartsCount = NewHeartsCount;
		dwDiamondsCount = NewDiamondsCount;
		SlotIndex = NewSlotIndex;
		dwState = NewState;
		dwPayoff = NewPayoff;
	}
}
