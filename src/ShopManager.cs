/*
 * Keeps the shop catalogue in a singleton made on first access. Init replaces the group list and
 * rebuilds a lookup from item TypeID to item, which GetItemByTypeID reads; GetClassByID searches
 * the group list instead. AddToPopular keeps a count per TypeID, and purchase event handler types
 * are declared beside it.
 */
using System.Collections.Generic;
using System.Linq;
using Network;
public delegate void PurchaseBonusRankCompletedHandler(PurchaseBonusRankCompletedEventArgs _Args);
public delegate void PurchaseBonusUpdatedHandler(PurchaseBonusUpdatedEventArgs _Args);
public delegate void PurchaseFailedEventHandler(PurchaseEventArgs _Args);
public delegate void PurchaseSuccessEventHandler(PurchaseEventArgs _Args);

/// <summary>
/// The shop catalogue of gifts and properties, set from the login reply. Items bought as gifts
/// are counted so the most given ones can be shown first.
/// </summary>
public class ShopManager
{
    private static ShopManager m_Instance;

    private readonly Dictionary<string, ShopItem> m_Items = new Dictionary<string, ShopItem>();

    /// <summary>
    /// Counts of AddToPopular calls per TypeID; Init leaves them as they are.
    /// </summary>
    private readonly Dictionary<string, int> m_Popular = new Dictionary<string, int>();

    public static ShopManager instance
    {
        get { return m_Instance ?? (m_Instance = new ShopManager()); }
    }

    public List<ShopClass> Groups { get; private set; }

    public float SellCoeff { get; private set; }

    private ShopManager()
    {
        Groups = new List<ShopClass>();
    }

    public void Init(ShopClass[] _Groups, float _SellCoeff)
    {
        Groups = new List<ShopClass>(_Groups ?? new ShopClass[0]);
        SellCoeff = _SellCoeff;
        // Cleared first so items of an earlier Init do not remain; a TypeID repeated across groups
        // keeps the last item seen.
        m_Items.Clear();
        foreach (ShopItem item in Groups.SelectMany(_Group => _Group.Items))
            m_Items[item.TypeID] = item;
    }

    public ShopItem GetItemByTypeID(string _TypeID)
    {
        ShopItem item;
        // A null TypeID returns null before the lookup, since a Dictionary throws on a null key.
        return _TypeID != null && m_Items.TryGetValue(_TypeID, out item) ? item : null;
    }

    public ShopClass GetClassByID(string _ID)
    {
        return Groups.FirstOrDefault(_Group => _Group.ID == _ID);
    }

    public void AddToPopular(string _TypeID)
    {
        int count;
        // An unseen TypeID leaves count at 0, so the first call stores 1.
        m_Popular.TryGetValue(_TypeID, out count);
        m_Popular[_TypeID] = count + 1;
    }
}
