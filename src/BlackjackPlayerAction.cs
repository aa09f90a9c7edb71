/*
 * Actions open to a blackjack player, each a single bit so several can combine.
 */
using System;

[Flags]
public enum BlackjackPlayerAction : uint
{
	None = 0x000,
	Bet = 0x001,
	Surrender = 0x002,
	Stand = 0x004,
	Hit = 0x008,
	Double = 0x010,
	Split = 0x020,
	Insurance = 0x40,
	Waiting = 0x100
}
