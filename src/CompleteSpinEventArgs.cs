/*
 * Holds two read-only flags, Spectate and Winner, that are set once when the object is
 * constructed.
 */
using System;

public class CompleteSpinEventArgs : EventArgs
{
	public CompleteSpinEventArgs(bool _Spectate, bool _Winner)
	{
		this.Spectate = _Spectate;
		this.Winner = _Winner;
	}

	public bool Spectate { get; private set; }

	public bool Winner { get; private set; }
}
