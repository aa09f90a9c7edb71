using System;
using System.Xml.Linq;

/// <summary>
/// A gift or property of the shop catalogue: one ITEM of a /R/P/GIFTS/GROUP of the login reply.
/// It costs chips, or gold when its CURRENCY is GOLD; VIP items need a VIP status, platinum items
/// unlock a property group.
/// </summary>
public class ShopItem
{
    #region Properties
    public string TypeID { get; private set; }

    public string ClassID { get; private set; }

    public ShopClass ShopClass { get; private set; }

    public string Name { get; private set; }

    public string Descr { get; private set; }

    public string Icon { get; private set; }

    public int Index { get; private set; }

    public double Cost { get; private set; }

    public bool IsGold { get; private set; }

    /// <summary>
    /// Hours the gift lasts; 0 when it does not expire.
    /// </summary>
    public int Expiration { get; private set; }

    public bool IsVIP { get; private set; }

    public bool IsPlatinum { get; private set; }

    /// <summary>
    /// Whether the gift's picture is mirrored on the seats of the other side of the table.
    /// </summary>
    public bool Flippable { get; private set; }

    public bool IsProperty
    {
        get { return ShopClass != null && ShopClass.IsProperty; }
    }
    #endregion

    public ShopItem(XElement _Node, ShopClass _Class, int _Index)
    {
        ShopClass = _Class;
        ClassID = _Class.ID;
        TypeID = _Node.GetStrAttr("TYPEID");
        Name = _Node.GetStrAttr("NAME", string.Empty);
        Descr = _Node.GetStrAttr("DESCR", string.Empty);
        Icon = _Node.GetStrAttr("ICON", TypeID);
        Index = _Node.GetIntAttr("INDEX", _Index);
        Cost = _Node.GetDoubleAttr("COST", 0.0);
        IsGold = _Node.GetStrAttr("CURRENCY", string.Empty).Equals("GOLD", StringComparison.OrdinalIgnoreCase);
        Expiration = _Node.GetIntAttr("EXPIRATION", 0);
        IsVIP = _Node.GetBoolAttr("VIP", false);
        IsPlatinum = _Node.GetBoolAttr("PLATINUM", false);
        Flippable = _Node.GetBoolAttr("FLIPPABLE", true);
    }

    public double GetTotalCost(int _Count)
    {
        return Cost * _Count;
    }

    public string GetCost(int _Count = 1)
    {
        return GetTotalCost(_Count).ToDisplayCurrencyString(false, true);
    }

    /// <summary>
    /// What the item sells back for: its cost times the shop's sell coefficient.
    /// </summary>
    public string GetSellCost()
    {
        return (Cost * ShopManager.instance.SellCoeff).ToDisplayCurrencyString(false, true);
    }

    public bool IsEnoughMoney(Action _NotEnough)
    {
        return IsEnoughMoney(1, _NotEnough);
    }

    /// <summary>
    /// Whether the account can pay for _Count items; when it cannot, _NotEnough runs.
    /// </summary>
    public bool IsEnoughMoney(int _Count, Action _NotEnough)
    {
        PlayerInfo info = Account.instance.Info;
        double balance = IsGold ? info.Gold : info.RealAmount;
        if (balance >= GetTotalCost(_Count))
            return true;
        if (_NotEnough != null)
            _NotEnough();
        return false;
    }
}
