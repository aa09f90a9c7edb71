/*
 * Blackjack states: deferred actions as combinable flags, and the states a hand passes through or
 * ends in.
 */
using System;

[Flags]
public enum BlackjackDeferedAction
{
	NONE = 0x0,
	SPLIT = 0x1,
	INSURANCE = 0x2,
	REPEAT = 0x4
}

public enum BlackjackHandState
{
	NONE,
	PLAYING,
	DEAL,
	DRAW,
	BUST,
	WIN,
	LOSE,
	BJ,
	SEVENS,
	BJ_ROYAL
}
