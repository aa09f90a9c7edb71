using System.Xml.Linq;

/// <summary>
/// A player at a hold'em or omaha desk: the seat, the chips at the desk and the hand state.
/// </summary>
public class PokerPlayerInfo : PlayerInfo
{
	/// <summary>
	/// Chips in front of the player in the current betting round.
	/// </summary>
	public double Stake;

	/// <summary>
	/// The player folded the current hand.
	/// </summary>
	public bool Folded;

	/// <summary>
	/// The player sits out.
	/// </summary>
	public bool SitOut;

	public PokerPlayerInfo()
	{
	}

	/// <summary>
	/// The server counts places from 1 (D_PLACE); Place counts from 0, so a missing D_PLACE gives
	/// -1. The desk chips come in D_AMOUNT, read by the base.
	/// </summary>
	public PokerPlayerInfo(XElement _Player) : base(_Player)
	{
		Place = _Player.GetIntAttr("D_PLACE", 0) - 1;
		Stake = _Player.GetDoubleAttr("STAKE", 0d);
		Folded = _Player.GetBoolAttr("FOLDED", false);
		SitOut = _Player.GetBoolAttr("SITOUT", false);
	}

	public override bool CopyFrom(PlayerInfo _From)
	{
		if (!base.CopyFrom(_From))
			return false;

		PokerPlayerInfo from = _From as PokerPlayerInfo;
		if (from != null)
		{
			Place = from.Place;
			Stake = from.Stake;
			Folded = from.Folded;
			SitOut = from.SitOut;
		}
		return true;
	}
}
