using System;

/// <summary>
/// Names the games a table loader serves; SupportedGamesPrebuild holds the same map, prebuilt, so
/// no reflection runs at start.
/// </summary>
[AttributeUsage(AttributeTargets.Class, Inherited = false)]
public class SupportGameAttribute : Attribute
{
	public SupportGameAttribute(params GameID[] _Games)
	{
		Games = _Games;
	}

	public GameID[] Games { get; private set; }
}
