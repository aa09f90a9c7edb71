/*
 * Pairs a player ID with a place ID and reads reserved places from XML nodes.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

public class ReservedPlace
{
    public ulong PlayerID;
    public int PlaceID;

    public ReservedPlace()
    {
    }

    public ReservedPlace(ulong _PlayerID, int _PlaceID)
    {
        PlayerID = _PlayerID;
        PlaceID = _PlaceID;
    }

    /// <summary>
    /// Copies both fields into a new instance.
    /// </summary>
    public ReservedPlace Clone()
    {
        return new ReservedPlace(PlayerID, PlaceID);
    }

    /// <summary>
    /// Returns null for null input. Only nodes whose RESERVED is 1 are kept, and a missing D_PLACE
    /// gives place -1.
    /// </summary>
    public static ReservedPlace[] Parse(IEnumerable<XElement> _Nodes)
    {
        if (_Nodes == null)
        {
            return null;
        }
        List<ReservedPlace> places = new List<ReservedPlace>();
        foreach (XElement node in _Nodes)
        {
            if (node.GetIntAttr("RESERVED", 0) == 1)
            {
                places.Add(new ReservedPlace(node.GetULongAttr("ID"), node.GetIntAttr("D_PLACE", -1)));
            }
        }
        return places.ToArray();
    }
}
