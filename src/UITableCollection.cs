/*
 * Base for lobby views that show tables in a draggable strip. It registers itself with the lobby
 * controller on Create and unregisters on destroy. UpdateTableView stamps each batch with a new
 * RequestID and hands it to the subclass's CreateTables. SelectTable centers the strip on a table,
 * and GetTableItem lets subclasses reuse an existing item from another request that shows the same
 * kind of table.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Базовый класс коллекции столов.
/// </summary>
public abstract class UITableCollection : UINode, IUITableCollection, IUITableDisplay
{
    protected virtual UILobbyController Controller { get; set; }

    /// <summary>
    /// Узел таблички постоянных столов.
    /// </summary>
    public UIDraggable TablesView { get; set; }
    /// <summary>
    /// Rises by one on each UpdateTableView. GetTableItem compares it with the RequestID stored on
    /// each item.
    /// </summary>
    protected long RequestID { get; private set; }

    #region Methods.
    public virtual void Create(Rect _Rect, UILobbyController _Controller)
    {
        base.Create(_Rect);
        Controller = _Controller;
        Controller.TableCollections.Add(this);
        Controller.TableDisplays.Add(this);
    } // Create

    public void UpdateTableView(TableInfo[] _Tables, bool _Reload)
    {
        if (ExtensionUINode.IsNULL(this) || gameObject == null)
            return;

        RequestID++;
        // A null array becomes an empty list. A new list is passed so the subclass can change it
        // freely.
        CreateTables(new List<TableInfo>(_Tables ?? new TableInfo[0]), _Reload);
    } // UpdateTableView

    public virtual void SelectTable(TableInfo _Table, bool _Immediate)
    {
        if (ExtensionUINode.IsNULL(TablesView) || ExtensionUINode.IsNULL(TablesView.Movable))
        {
            Print.LogWarning("TablesView.Movable is null!");
            return;
        }

        // While the strip is pressed, _Table is ignored and the controller is told to select the
        // item that GetClosestChild returns.
        if (TablesView.Pressed)
        {
            UITableItem tableItem = TablesView.GetClosestChild() as UITableItem;
            Controller.SelectTable(tableItem.TableInfo, false);
        }
        else if (Controller != null && Controller.CanLock == false || TablesView.Lock == false)
        {
            List<UINode> children = TablesView.Movable.GetChilds();
            foreach (UINode node in children)
            {
                UITableItem tableItem = node as UITableItem;
                // Hidden items are skipped, so only a visible item for the table is recentered.
                if (!tableItem.IsActiveSelf)
                    continue;
                if (_Table.ID == tableItem.TableInfo.ID)
                {
                    TablesView.Recenter(tableItem, _Immediate);
                    break;
                }
            }
        }
    } // SelectTable

    protected override void DoDestroy()
    {
        Controller.TableCollections.Remove(this);
        Controller.TableDisplays.Remove(this);
        base.DoDestroy();
    } // DoDestroy

    /// <summary>
    /// Returns the first item from a different request whose table matches VIP, pro and party
    /// flags, desk type and game ID. With _CheckID set, the table IDs must also match. Returns null
    /// if no item matches.
    /// </summary>
    protected UITableItem GetTableItem(long _RequestID, TableInfo _Table, bool _CheckID)
    {
        foreach (UINode node in TablesView.Movable.GetChilds())
        {
            if (node is UITableItem)
            {
                UITableItem item = node as UITableItem;
                if (ExtensionUINode.IsNotNULL(item) && item.RequestID != _RequestID && item.TableInfo != null &&
                    item.TableInfo.IsVip == _Table.IsVip && item.TableInfo.IsPro == _Table.IsPro && item.TableInfo.IsParty == _Table.IsParty &&
                    item.TableInfo.DeskType == _Table.DeskType && item.TableInfo.GameID == _Table.GameID)
                {
                    if (!_CheckID || item.TableInfo.ID == _Table.ID)
                        return item;
                }
            }
        }
        return null;
    } // GetTableItem

    #endregion

    #region Abstract.
    public abstract void RemoveTables();

    protected abstract void CreateTables(List<TableInfo> _Tables, bool _Reload);
    public abstract bool ShowFriends { get; set; }

    #endregion
}
