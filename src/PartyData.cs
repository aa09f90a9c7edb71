using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

/// <summary>
/// The description of one party kind (/R/P/BRAWL_TYPES/BRAWL_TYPE of the login reply): its
/// titles, rules text and picture.
/// </summary>
public class PartyData
{
    public PokerPartyType Type;
    public string ShortTitle;
    public string FullTitle;
    public string ShortDescription;
    public string FullDescription;
    public int PicID;
    /// <summary>
    /// Cards dealt to the board and to each player in this party kind (hold'em's 5 and 2 when the
    /// reply leaves them out).
    /// </summary>
    public int CommonCardsCount;
    public int PrivateCardsCount;

    public PartyData(XElement _Node)
    {
        Type = _Node.GetEnumAttr("TYPE", PokerPartyType.None, true);
        ShortTitle = _Node.GetStrAttr("SHORT_TITLE", string.Empty);
        FullTitle = _Node.GetStrAttr("TITLE", ShortTitle);
        ShortDescription = _Node.GetStrAttr("SHORT_DESCR", string.Empty);
        FullDescription = _Node.GetStrAttr("DESCR", ShortDescription);
        PicID = _Node.GetIntAttr("PIC_ID", (int)Type);
        CommonCardsCount = _Node.GetIntAttr("COMMON_CARDS", 5);
        PrivateCardsCount = _Node.GetIntAttr("PRIVATE_CARDS", 2);
    }

    public static PartyData[] ParseAll(IEnumerable<XElement> _Nodes)
    {
        return _Nodes == null ? new PartyData[0] : _Nodes.Select(_Node => new PartyData(_Node)).ToArray();
    }
}
