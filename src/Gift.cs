/*
 * Holds a gift record, built either from a type ID or from a gift XML node. It counts as the daily
 * bonus when its sender ID is 1.
 */
using System;
using System.Xml.Linq;

/*=========================================================================================================================*/
public class Gift
{
    //unique ID
    public string ID;

    //ID of type
    public string TypeID;

    //From who, 1 - system
    public ulong FromID;

    public Gift() { }

    public Gift(string _TypeID)
    {
        TypeID = _TypeID;
    }

    //Parse gift
    public Gift(XElement _Gift)
    {
        // A missing node throws. When FROMID is absent the sender defaults to 1, so the gift
        // counts as a daily bonus.
        if (_Gift == null)
            throw new Exception("Error in XML-response format: Node gift not found");

        ID = _Gift.GetStrAttr("ID");
        TypeID = _Gift.GetStrAttr("TYPEID");
        FromID = _Gift.GetULongAttr("FROMID", 1);
    }

    public bool IsDailyBonus
    {
        get { return FromID == 1; }
    }
}
