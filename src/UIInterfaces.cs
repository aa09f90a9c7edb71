/*
 * UI contracts: images and texts that expose their sprites, layout measurement, news feed views
 * and event presenters, splash screens with progress, table controls for input and bets, table
 * loading for each game mode, and optional stored player preferences.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public interface IImage
{
	bool ImageIsValid { get; }
	bool SpriteOnScreen { get; set; }
	UIStyle ImageStyle { get; set; }

	event Action OnSpriteStateChanged;
}

public interface IText
{
	/// <summary>
	/// Returns the quads the text is drawn with, alongside its rendered string and bounding rect.
	/// </summary>
	List<UIQuad> GetSprites();

	string Text { get; set; }
	UIString RenderedText { get; set; }
	Rect Bounding { get; }
	UIStyle TextStyle { get; }
}

public interface IMeasurable
{
	Vector2 DesiredSize { get; }

	void Measure(Vector2 _MaxSize);
	void InvalidateLayout();
}

public interface INodeObservable
{
	void OnDestroyObserver();
}

/// <summary>
/// News feed items also follow the group item contract of UIGrouppedEventsList, and build one view
/// per content style and list index.
/// </summary>
public interface INewsFeedView : UIGrouppedEventsList.IGroupItem
{
	bool HasValidView(UIContentStyle _Type);
	UINode CreateView(UINode _Group, Rect _SuggestedRect, UIContentStyle _Type, int _IndexInList);
}

public interface IEventPresenter
{
	/// <summary>
	/// An event presenter reports whether it is enabled and which server events it supports, and
	/// presents a given event.
	/// </summary>
	bool PresenterIsEnabled { get; }

	bool SupportsEvent(ServerEventArgs _Args);
	void PresentEvent(ServerEventArgs _Args);
}

public interface IPlayerColor
{
	Color GetBetColor(Color _DefaultColor);
}

public interface IUISplash
{
	/// <summary>
	/// Progress and OnCancel can only be set; Destroy takes an optional callback for when it has
	/// finished.
	/// </summary>
	float Progress { set; }
	Action OnCancel { set; }

	void Destroy(Action _Finished = null);
}

public interface IUISplashFactory
{
	/// <summary>
	/// Builds a splash for the text and hands it to _Success rather than returning it.
	/// </summary>
	void Instantiate(string _Text, Action<IUISplash> _Success);
}

/// <summary>
/// A slots bonus item is reset by index, shown after an optional delay, and claimed or opened with
/// a reward info.
/// </summary>
public interface IUISlotsBonusItem
{
	void Reset(int _Index);
	void Show(float _Delay = 0f);
	void Claim(SlotsRewardInfo _RewardInfo);
	void Open(SlotsRewardInfo _RewardInfo);
}

/// <summary>
/// Input and betting commands of a table: select, drag and swipe input, choosing a chip type,
/// clearing and repeating bets, repeating given cells, and spinning.
/// </summary>
public interface IControl
{
	void Select(UIEvent _Event);
	void Drag(UIEvent _Event);
	void Swipe(Vector2 _StartPoint, Vector2 _EndPoint);
	void Process();
	void SelectChip(ChipType _Type, bool _RepeatSelection = true);
	void ClearAllBets();
	void ClearLastBet();
	void RepeatAllBets();
	void EnlargeTable();
	/// <summary>
	/// Takes the roulette CellType values of the cells to bet on again.
	/// </summary>
	void RepeatCells(List<CellType> _Cells);
	void DoSpin();
}

/// <summary>
/// Opens, observes, leaves and queries tables, and starts each tournament and party mode; Init
/// takes the game and a lock counter.
/// </summary>
public interface ITableLoader
{
	void Init(GameID _GameID, LockCounter _Lock);
	void Create(TableInfo _Join, Action _Return, bool _ChipsDialog = false, IUISplashFactory _SplashFactory = null);
	/// <summary>
	/// _Place is nullable, so a seat need not be given.
	/// </summary>
	void Play(TableInfo _Join, int? _Place = null, Action _Return = null, bool _ChipsDialog = false, IUISplashFactory _SplashFactory = null);
	void Observe(TableInfo _Join, Action _Return, IUISplashFactory _SplashFactory = null);
	void Leave(TableInfo _Table, Action _Success);
	void RequestInfo(TableInfo _Info, Action<TableInfo> _Success, Action<string> _Failed);
	void PlayNow(TableInfo _TableInfo, Action _Return, bool _SwitchToTableIfAvaiale);
	void PlaySitnGo(ITournamentCategory _Category, Action _Close);
	void PlayBoost(ITournamentCategory _Category, Action _Close);
	void PlayMTT(Action _Close, IUISplashFactory _SplashFactory = null);
	void PlayShootout(DeskType _Round, Action _Close);
	void PlayParty(PokerCategory _Category, bool _AutoRebuy, Action _Close);
	void StopLoading();
}

/// <summary>
/// The numbers are nullable, so a preference can be absent rather than 0.
/// </summary>
public interface IMutualPlayerPrefs
{
	int? BonusEarned { get; }
	string AuthToken { get; }
	string Login { get; }
	string Password { get; }
	float? Volume { get; }
	int? PokerTableSeats { get; }
	int? PokerTableSpeed { get; }
	int? PokerTableFull { get; }
	int? PokerTableDifficulty { get; }
	int? PokerDeskCategory { get; }
	int? PokerTableVIP { get; }
	int? LoginType { get; }
	string VRSpeechLanguage { get; }
	int? VREnabled { get; }
	int? EnableMultiview { get; }
	int? EnableCardHints { get; }
	int? EnableGifts { get; }
	int? EnableFriendsOnlineStatuses { get; }
	int? EnableVibration { get; }
}
