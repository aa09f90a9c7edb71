using System.Xml.Linq;

/// <summary>
/// Player state at a roulette table: the seat and whether the player's bets of the running spin
/// are confirmed.
/// </summary>
public class RoulettePlayerInfo : PlayerInfo
{
	public bool Confirmed;

	public RoulettePlayerInfo()
	{
	}

	public RoulettePlayerInfo(XElement _Player) : base(_Player)
	{
		// The server counts places from 1, the client from 0.
		Place = _Player.GetIntAttr("D_PLACE") - 1;
		Confirmed = _Player.GetBoolAttr("CONFIRMED");
	}
}
