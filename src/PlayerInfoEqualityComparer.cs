using System.Collections.Generic;

/// <summary>
/// Two player infos stand for the same player when their ids match, whatever else they hold
/// (two replies about one friend give two objects).
/// </summary>
public class PlayerInfoEqualityComparer : IEqualityComparer<PlayerInfo>
{
	public bool Equals(PlayerInfo _A, PlayerInfo _B)
	{
		if (ReferenceEquals(_A, _B))
			return true;
		if (_A == null || _B == null)
			return false;
		return _A.ID == _B.ID;
	}

	public int GetHashCode(PlayerInfo _Player)
	{
		return _Player == null ? 0 : _Player.ID.GetHashCode();
	}
}
