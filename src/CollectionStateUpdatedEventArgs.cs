using System;


public delegate void CollectionStateUpdatedEventHandler(CollectionStateUpdatedEventArgs _Args);

/// <summary>
/// Event: Collection state updated
/// </summary>
public class CollectionStateUpdatedEventArgs : ServerEventArgs
{
	/// <summary>
	/// Which collection tier changed.
	/// </summary>
	public CollectionType Type
	{
		get;
		set;
	}

	public CollectionState State
	{
		get;
		set;
	}

	/// <summary>
	/// Timestamp and duration as longs; the unit is not set here.
	/// </summary>
	public long LastUpdateTimestamp
	{
		get;
		set;
	}

	public long Duration
	{
		get;
		set;
	}

	/// <summary>
	/// The update comes from an instant build, whose reply the collection manager applies itself.
	/// </summary>
	public bool Instant
	{
		get;
		set;
	}

	public CollectionStateUpdatedEventArgs()
	{
	}

	public CollectionStateUpdatedEventArgs(CollectionType _Type, CollectionState _State, long _LastUpdateTimestamp, long _Duration)
	{
		Type = _Type;
		State = _State;
		LastUpdateTimestamp = _LastUpdateTimestamp;
		Duration = _Duration;
	}
}
