/// <summary>
/// Server event carrying a player's updated collection, set once by the constructor.
/// </summary>
public delegate void CollectionUpdatedEventHandler(CollectionUpdatedEventArgs _Args);

public class CollectionUpdatedEventArgs : ServerEventArgs
{
	public PlayerCollection Collection
	{
		get;
		private set;
	}

	public CollectionUpdatedEventArgs(PlayerCollection _Collection)
	{
		Collection = _Collection;
	}
}
