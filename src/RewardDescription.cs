/*
 * Plain data holder for reward amounts and property identifiers, with no behaviour of its own.
 */
using System;

public class RewardDescription {
	public Int64    Chips { get; set; }
	public Int64    Gold  { get; set; }
	public Int64    Tickets { get; set; }
	public Int64    WeeklyPoints  { get; set; }
	public String[] Properties    { get; set; }
}
