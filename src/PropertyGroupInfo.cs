/// <summary>
/// One property group: ID, name, count, maximum and its top shop item.
/// </summary>
public struct PropertyGroupInfo
{
    public string ID;
    public string Name;
    public int Count;
    public int Max;
    public ShopItem TopItem;
}
