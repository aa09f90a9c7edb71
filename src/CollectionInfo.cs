/*
 * Describes one collection type as read from XML: its type, card value, required count, reward and
 * build time. ParseAll turns a sequence of such elements into an array.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using System.Linq;

public class CollectionInfo
{
    public ulong ID;
    public CollectionType Type;
    public CardValue Value;
    public int Required;
    public double Reward;
    public long BuildTime;

    public CollectionInfo()
    {
    }

    public CollectionInfo(XElement _CollectionInfo)
    {
        if (_CollectionInfo == null)
        {
            throw new Exception("Error in XML-response format: COLLECTIONTYPE not found");
        }

        ID = _CollectionInfo.GetULongAttr("ID");
        Type = _CollectionInfo.GetEnumAttr<CollectionType>("TYPE", CollectionType.INVALID, true);
        // VALUE has no default and is cast directly to CardValue.
        Value = (CardValue)_CollectionInfo.GetIntAttr("VALUE");
        Required = _CollectionInfo.GetIntAttr("REQUIRED", 0);
        this.Reward = _CollectionInfo.GetDoubleAttr("REWARD", 0);
        BuildTime = _CollectionInfo.GetLongAttr("BUILDTIME", 0);
    }

    public static CollectionInfo[] ParseAll(IEnumerable<XElement> _CollectionInfoNode)
    {
        // A null or empty sequence gives an empty array. Otherwise elements are parsed in order,
        // and one that throws aborts the whole call.
        if (_CollectionInfoNode == null || !_CollectionInfoNode.Any())
        {
            return new CollectionInfo[0];
        }

        List<CollectionInfo> _result = new List<CollectionInfo>();
        foreach (var _element in _CollectionInfoNode)
        {
            _result.Add(new CollectionInfo(_element));
        }
        return _result.ToArray();
    }
}
