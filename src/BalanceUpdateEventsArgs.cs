using System;

/// <summary>
/// The player's balance as the server reports it: Amount and the free (real) amount.
/// </summary>
public class BalanceUpdateEventsArgs : EventArgs
{
	public BalanceUpdateEventsArgs(double _Amount, double _FreeAmount)
	{
		Amount = _Amount;
		FreeAmount = _FreeAmount;
	}

	public double Amount { get; private set; }

	public double FreeAmount { get; private set; }
}
