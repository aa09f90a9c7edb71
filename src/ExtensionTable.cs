using Network;

/// <summary>
/// Event checks shared by the tables.
/// </summary>
public static class ExtensionTable
{
	/// <summary>
	/// An event belongs to a table when it comes from the table's desk, is a replayed event
	/// exactly when the table is a replay, and passes the table's own check.
	/// </summary>
	public static bool CheckEvent(this Table _Table, GameEventArgs _Args)
	{
		if (_Args == null || _Table.IsNULL() || _Table.Session == null || _Table.Session.Table == null)
			return false;

		return _Args.TableID == _Table.Session.Table.ID && _Args.Replay == _Table.Replay && _Table.CheckEventArgs(_Args);
	}
}
