/*
 * Turns a sequence of XML elements into winner records, reading player ID, place and reward from
 * each element's ID, PLACE and REWARD attributes.
 */
using System.Collections.Generic;
using System.Xml.Linq;

public class PlayerSitngoWinner
{
	public ulong PlayerID;
	public int Place;
	public long Reward;

	public PlayerSitngoWinner(ulong _PlayerID, int _Place, long _Reward)
	{
		this.PlayerID = _PlayerID;
		this.Place = _Place;
		this.Reward = _Reward;
	}

    public static PlayerSitngoWinner[] ParsePlayerSitngoWinners(IEnumerable<XElement> _Nodes)
    {
        if (_Nodes == null)
            return null;

        List<PlayerSitngoWinner> winners = new List<PlayerSitngoWinner>();
        foreach (XElement winnerNode in _Nodes)
            winners.Add(new PlayerSitngoWinner(winnerNode.GetULongAttr("ID"), winnerNode.GetIntAttr("PLACE"), winnerNode.GetLongAttr("REWARD")));

        return winners.ToArray();
    }
}
