/// <summary>
/// Shared enums for banners, chips, collections, poker desks and play, games, metrics and views.
/// Most count from 0 in declaration order; those given explicit values keep these numbers whatever
/// their place in the list.
/// </summary>
public enum BannerEventState
{
	NONE,
	PAST,
	ACTIVE,
	SOON
}

public enum BannerStatsEventType
{
	TIME_FINISHED,
	AREA_BTN_CLICKED,
	CLOSE_BTN_CLICKED
}

/// <summary>
/// Unknown is 0, so the colours run from 1 to 5; ChipStack.ChipToColor subtracts 1, which maps Red
/// to colour 0 and Purple to colour 4.
/// </summary>
public enum ChipType
{
	Unknown,
	Red,
	Green,
	Blue,
	Yellow,
	Purple,
	// The count of chip types, Unknown included.
	Num
}

public enum CollectionState
{
	Collecting,
	Collected,
	Building,
	Built,
	Claimed
}

public enum CollectionType
{
	INVALID,
	BRONZE,
	SILVER,
	GOLD
}

public enum DeferredAction
{
	None,
	Fold,
	CheckFold,
	Check,
	Call,
	CallAny
}

/// <summary>
/// The values are explicit and have gaps, so an int cast to this type can hold a value that has no
/// name.
/// </summary>
public enum DeskType
{
	REGULAR = 0,
	PRIVATE = 1,
	SITNGO = 2,
	SHOOTOUT_ROUND_1 = 3,
	SHOOTOUT_ROUND_2 = 4,
	SHOOTOUT_ROUND_3 = 5,
	NEWBIE = 9,
	BOOST = 10,
	MTT = 11
}

/// <summary>
/// Backed by uint so that the top bit fits: INVALID has all bits set, POKER is 0 and CASINO 6, and
/// the table games count up from ROULETTE at 0x80000000 to SLOTS at 0x80000007.
/// </summary>
public enum GameID : uint
{
	INVALID = 0xFFFFFFFF,
	POKER = 0x0,
	CASINO = 0x6,
	ROULETTE = 0x80000000,
	BLACKJACK = 0x80000001,
	BACCARAT = 0x80000002,
	OMAHA = 0x80000003,
	CRAPS = 0x80000004,
	TCPOKER = 0x80000005,
	SBPOKER = 0x80000006,
	SLOTS = 0x80000007
}

/// <summary>
/// UNDEFINED is -1, below the registration steps that start at 0.
/// </summary>
public enum MTTStatus
{
	UNDEFINED = -1,
	NOT_REGISTERED = 0,
	REGISTERED = 1,
	IN_TOURNAMENT = 2,
	FINISHED = 3
}

public enum MetricsEventType
{
	STORE_SUPPORTED,
	STORE_NOT_SUPPORTED,
	TIERS_NOT_SUPPORTED,
	TIERS_START_REQUEST,
	TIERS_REQUESTED,
	TIERS_RECEIVED,
	TIERS_RECV_ERROR,
	TIERS_VERIFY,
	TIERS_VERIFIED,
	TIERS_VERIFY_ERROR,
	CONNECTED,
	PRELOGIN,
	LOGIN,
	LOGIN_ERROR,
	DESKS_REQUEST,
	DESKS_LIST,
	DESKS_LIST_ERROR,
	BUY_ACTION,
	BUY_SUCCESS,
	BUY_ERROR,
	BUY_CANCEL,
	TRANS_VALIDATE_REQUEST,
	TRANS_VALIDATED,
	TRANS_VALIDATE_ERROR,
	PROMISE_VALIDATE_REQUEST,
	PROMISE_VALIDATE_ERROR,
	PROMISE_VALIDATED,
	EVENT_STORE_TRANSACTION,
	PLAYNOW_REQUEST,
	PLAYNOW_SUCCESS,
	PLAYNOW_FAILED,
	PLAYNOW_TN_SUCCESS,
	PLAYNOW_TIMEOUT,
	JOIN_REQUEST,
	JOIN_SUCCESS,
	JOIN_ERROR,
	OBSERVE_REQUEST,
	OBSERVE_SUCCESS,
	OBSERVE_ERROR,
	PING,
	NETWORK_ERROR,
	CM_REQUEST,
	CM_RECEIVED,
	CM_ERROR,
	VIDEO_REQUESTED,
	VIDEO_REQUEST_SUCCESS,
	VIDEO_REQUEST_FAIL,
	VIDEO_PLAY_START,
	VIDEO_PLAY_FINISH,
	VIDEO_PLAY_FAILS,
	CHECK_GOOGLE_AVAILABILITY,
	UNRESOLVED_EXCEPTION,
	INVALID_ROULETTE_RESULT,
	PRIMISE_REQUESTED,
	PRIMISE_RECV,
	PRIMISE_RECV_ERROR
}

/// <summary>
/// NONE is -1, so ALL is 0 and the four corners are 1 to 4.
/// </summary>
public enum MultiviewSlot
{
	NONE = -1,
	ALL,
	TOP_LEFT,
	TOP_RIGHT,
	BOTTOM_LEFT,
	BOTTOM_RIGHT
}

public enum PlayerType
{
	Manual,
	Host,
	Tutorial,
	None
}

public enum PlayerViewCardsOrientation
{
	LEFT,
	MIDDLE,
	RIGHT
}

public enum PlayerViewOrientation
{
	LEFT,
	RIGHT
}

/// <summary>
/// Buyin and Category are aliases of Inserts and are all 0, so a switch can have a case for only
/// one of them, and ToString of 0 may give any of the three names.
/// </summary>
public enum PokerDeskSelectionType
{
	Inserts,
	Simple,
	Difficulty,
	Buyin = Inserts,
	Category = Inserts
}

public enum PokerPartyType
{
	None,
	Regular,
	Joker,
	ThreeCard,
	TenToAce,
	UTurn,
	Swap,
	Pair,
	Hearts,
	PocketPair,
	Numbers
}

public enum PokerPlayerPhase
{
	None,
	BeforeFirstGame,
	NotInGame,
	StandBy,
	DoingStake,
	Sitout
}

public enum PokerSpeedType
{
	NORMAL,
	FAST
}

public enum PokerStage
{
	Flop,
	Turn,
	River
}
