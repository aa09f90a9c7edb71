using System;


public delegate void BlackjackPlayerDoubleEventHandler(BlackjackPlayerDoubleEventArgs _Args);

/// <summary>
/// Result of a double request; the opcError code tells handlers whether the stack and bet values
/// apply.
/// </summary>
public class BlackjackPlayerDoubleEventArgs : ServerEventArgs
{
	public int PlayerID { get; set; } // Player id
	public int opcError { get; set; } // Result code
	public int SlotIndex { get; set; } // Player card slot index
	public int Stack { get; set; } // Player chips stack
	public int ActualBet { get; set; } // Actual bet size

	/// <summary>
	/// Player Double event args
	/// </summary>
	/// <param name="NewSlotIndex">Player card slot index</param>
	/// <param name="NewStack">Player chips stack</param>
	/// <param name="NewError">Result code</param>
	public BlackjackPlayerDoubleEventArgs(int NewPlayerID, int NewSlotIndex, int NewStack, int NewActualBet, int NewError)
	{
		PlayerID = NewPlayerID;
		SlotIndex = NewSlotIndex;
		Stack = NewStack;
		ActualBet = NewActualBet;
		opcError = NewError;
	}
}
