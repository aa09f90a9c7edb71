/*
 * Base for UI nodes bound to a TableInfo with a request id.
 */
using System;

public abstract class UITableItem : UINode
{
    public abstract TableInfo TableInfo { set; get; }

    protected UITableItem()
    {
    }

    public Int64 RequestID { get; set; }
}
