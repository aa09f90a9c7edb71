using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

/// <summary>
/// A group of the shop catalogue (/R/P/GIFTS/GROUP): gifts or properties, with its items.
/// </summary>
public class ShopClass
{
    #region Properties
    public string ID { get; private set; }

    public string Name { get; private set; }

    public string Icon { get; private set; }

    public ShopClassType ClassType { get; private set; }

    public bool IsHidden { get; private set; }

    /// <summary>
    /// Sticky gifts can only be bought for oneself.
    /// </summary>
    public bool IsSticky { get; private set; }

    public ShopItem[] Items { get; private set; }

    public bool IsProperty
    {
        get { return ClassType == ShopClassType.Property; }
    }

    public int ItemsCount
    {
        get { return Items.Length; }
    }

    /// <summary>
    /// The most valuable item of the group, the one shown for it.
    /// </summary>
    public ShopItem TopItem
    {
        get { return Items.OrderByDescending(_Item => _Item.Index).FirstOrDefault(); }
    }

    public ShopItem PlatinumItem
    {
        get { return Items.FirstOrDefault(_Item => _Item.IsPlatinum); }
    }
    #endregion

    public ShopClass(XElement _Node)
    {
        ID = _Node.GetStrAttr("ID");
        Name = _Node.GetStrAttr("NAME", string.Empty);
        Icon = _Node.GetStrAttr("ICON", ID);
        ClassType = _Node.GetEnumAttr("TYPE", ShopClassType.Gift, true);
        IsHidden = _Node.GetBoolAttr("HIDDEN", false);
        IsSticky = _Node.GetBoolAttr("STICKY", false);
        int index = 0;
        Items = _Node.Elements("ITEM").Select(_Item => new ShopItem(_Item, this, index++)).ToArray();
    }

    public static ShopClass[] ParseAll(IEnumerable<XElement> _Nodes)
    {
        return _Nodes.Select(_Node => new ShopClass(_Node)).ToArray();
    }
}
