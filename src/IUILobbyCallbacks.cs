using UnityEngine;

/// <summary>
/// Interface for table display (lobby, setup etc)
/// </summary>
public interface IUITableDisplay
{
	/// <summary>
	/// _Immediate skips the transition.
	/// </summary>
	void SelectTable(TableInfo _Table, bool _Immediate = false);
}
/// <summary>
/// Interface for table collection (list, map etc)
/// </summary>
public interface IUITableCollection
{

	/// <summary>
	/// _Reload rebuilds the whole view instead of updating it in place.
	/// </summary>
	void UpdateTableView(TableInfo[] _Tables, bool _Reload);
	void RemoveTables();
	bool ShowFriends { get; set; }
}
/// <summary>
/// Interface for table loader (status overlays)
/// </summary>
public interface IUITablesLoader
{
	void CreateLoader();
	void RemoveLoader();
}
/// <summary>
/// Interface for lobby filter objects
/// </summary>
public interface IUIPokerTableFilter
{
	/// <summary>
	/// _Instant applies the change without animation.
	/// </summary>
	void UpdateDifficulty(PokerTableDifficulty _Difficulty, bool _Instant);
	void UpdateCategory(string _CategoryID, bool _Instant);
	void UpdateEmptyFlag(bool _Value);
}
/// <summary>
/// Info: filter is supported on main lobby view
/// </summary>
public interface IUILobbyView
{
	/// <summary>
	/// Gives access to the lobby controller.
	/// </summary>
	UILobbyController Controller { get; }
}
public interface IUIBlackjackTableFilter
{
	void UpdateCategory(string _CategoryID, bool _Instant);
}
public interface IUIBaccaratTableFilter
{
	void UpdateCategory(string _CategoryID, bool _Instant);
}
public interface IUIRouletteTableFilter
{
	void UpdateType(RouletteType _RouletteType);
	void UpdateGameType(RouletteGameMode _GameType);
	void UpdateCategory(string _CategoryID, bool _Instant);
}
public interface IUISBPokerTableFilter
{
	void UpdateCategory(string _CategoryID, bool _Instant);
}
public interface IUISlotsTableFilter
{
	void UpdateCategory(string _CategoryID, bool _Instant);
}
public interface IUIThreeCardPokerTableFilter
{
	void UpdateCategory(string _CategoryID, bool _Instant);
}
/// <summary>
/// Interface for friend info update callbacks
/// </summary>
public interface IUIFriendsFilter
{
	/// <summary>
	/// _SelectedFriend marks which of the listed friends is highlighted.
	/// </summary>
	void DisplayFriends(PlayerInfo[] _Friends, PlayerInfo _SelectedFriend);
	void SwitchDisplayFriend(bool _Value, bool _UpdateCategory);
}
