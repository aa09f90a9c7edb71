public delegate void GameStartedEventHandler(GameStartedEventArgs _Args);

/// <summary>
/// Game start with the table's player capacity.
/// </summary>
public class GameStartedEventArgs : ServerEventArgs
{
	public int maxPlayers { get; private set; }

	public GameStartedEventArgs(int _MaxPlayers)
	{
		maxPlayers = _MaxPlayers;
	}
}
