/*
 * Passes a MarathonBonus to event handlers; it is set once in the constructor.
 */
using System;

public class MarathonCampUpdatedEventArgs : EventArgs
{
	public MarathonCampUpdatedEventArgs(MarathonBonus _MarathonBonus)
	{
		this.MarathonBonus = _MarathonBonus;
	}

	public MarathonBonus MarathonBonus { get; private set; }
}
