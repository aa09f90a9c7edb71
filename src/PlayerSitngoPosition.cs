/*
 * Turns a sequence of XML elements into seat-position records, reading player ID, amount and
 * position from each element's ID, AMOUNT and POSITION attributes.
 */
using System.Collections.Generic;
using System.Xml.Linq;

public class PlayerSitngoPosition
{
	public ulong PlayerID;
	public long Amount;
	public int Position;

	public PlayerSitngoPosition(ulong _PlayerID, long _Amount, int _Position)
	{
		PlayerID = _PlayerID;
		Amount = _Amount;
		Position = _Position;
	}

    public static PlayerSitngoPosition[] ParsePlayerSitngoPositions(IEnumerable<XElement> _Nodes)
    {
        // A null sequence gives null, while an empty one gives an empty array.
        if (_Nodes == null)
            return null;

        List<PlayerSitngoPosition> positions = new List<PlayerSitngoPosition>();
        foreach (XElement positionNode in _Nodes)
            positions.Add(new PlayerSitngoPosition(positionNode.GetULongAttr("ID"), positionNode.GetLongAttr("AMOUNT"), positionNode.GetIntAttr("POSITION")));

        return positions.ToArray();
    }
}
