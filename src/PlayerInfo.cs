/*
 * Builds one player's profile from a PLAYER XML element, and Parse picks a per-game subclass for
 * each element in a list. The constructor reads attributes and child nodes. It passes the
 * GAMESTATS node through PlayerStats.TryParseAll into UpdateStats, which derives totals across
 * games. Instances compare equal by ID, and CopyFrom overwrites one instance from another with the
 * same ID, which Clone relies on. Properties such as Location, InGame and GetState recompute
 * display values from the stored fields on every read.
 */
using System.Collections.Generic;
using System;
using System.Xml.Linq;
using System.Reflection;
using UnityEngine;
using System.Linq;
using System.Xml.Serialization;

/// <summary>
/// XmlInclude lets XmlSerializer write and read these subclasses through a PlayerInfo-typed member;
/// fields marked XmlIgnore are left out of that output.
/// </summary>
[XmlInclude(typeof(BaccaratPlayerInfo))]
[XmlInclude(typeof(BlackjackPlayerInfo))]
[XmlInclude(typeof(PokerPlayerInfo))]
[XmlInclude(typeof(RoulettePlayerInfo))]
[XmlInclude(typeof(SBPokerPlayerInfo))]
[XmlInclude(typeof(ThreeCardPokerPlayerInfo))]
[Subclass("EventManager")]
public class PlayerInfo
{
	/// <summary>
	/// InGameTableID returns this when the player sits at no table.
	/// </summary>
	public const ulong INVALID_ID = ulong.MaxValue;
	/// <summary>
	/// The constructor gives a player with this ID AppConfig.CLUB_NAME instead of the NICK
	/// attribute; this ID and VIP_SUPPORT_ID make UseSupportAvatar true.
	/// </summary>
	public const ulong SUPPORT_ID = 1;
	public const ulong VIP_SUPPORT_ID = 2;
	
	//for storing very short info about player.
	
	public ulong ID;
	
	public string Nick = null;
	
	public double Amount;
	
	/// <summary>
	/// The constructor passes Amount as the REALAMOUNT default, so Amount must be read first.
	/// </summary>
	public double RealAmount;
	
	public double DAmount;
	
	public string Avatar = string.Empty;
	
	public double Gold;
	
	public int Level;
	
	public float Progress;
	
	public ulong WeeklyTnPoints;
	
	public string Status;
	
	public string EMail;
	
	public bool Inviteable;
	
	public string Login;
	
	public int LotteryTicketsNum;
	
	public bool OfficialSupport;
	
	public long FreeAmount;
	
	public DeskType ShootOutRound;
	
	public PokerDeskSelectionType PokerDesksSelectionType;
	
	public DateTime LastLogin;

	public DateTime Registration;
	
	public bool Vip;
	
	public double VipExpires;
	
	public AccessLevel AccessLevel;
	
	public string City;
	
	public string Country;
	
	/// <summary>
	/// Starts at -1; neither the XML constructor nor CopyFrom assigns it.
	/// </summary>
	public int Place = -1;
	
	/// <summary>
	/// When true, Location returns the localized updating text instead of city and country.
	/// </summary>
	[XmlIgnore]
	public bool IsLocate = false;

	[XmlIgnore]
	public Gift Gift;

	public string TopPropertyTypeID;

	public ulong TopCollectionTypeID;

	public ulong TopAchievementID;

	public int TopCup;

	public int VipLevel;

	[XmlIgnore]
	public bool Online;

	[XmlIgnore]
	public TableInfo[] InGameTables;
	
	[XmlIgnore]
	public long TotalGamesPlayed;
	
	[XmlIgnore]
	public long GamesPlayedInApp;
	
	[XmlIgnore]
	public long BestWinInApp;

	[XmlIgnore]
	public bool AutoRebuyEnabled;

	[XmlIgnore]
	public GameID OnlineAppID = GameID.INVALID;

	/// <summary>
	/// UpdateStats replaces this dictionary as a whole rather than merging into it.
	/// </summary>
	[XmlIgnore]
	public Dictionary<GameID, PlayerStats> Stats = new Dictionary<GameID, PlayerStats>();

	/// <summary>
	/// The XML constructor replaces this list, putting AppConfig.APP_ID first.
	/// </summary>
	[XmlIgnore]
	public List<GameID> LaunchedApps = new List<GameID>();

	/// <summary>
	/// Values are single bits and can be combined, e.g. Nick | Level gives 9.
	/// </summary>
	[Flags]
	public enum PropertyFlag
	{
		None = 0,
		Nick = 1,
		Amount = 2,
		Coins = 4,
		Level = 8,
		Online = 16,
		Id = 32,
		Location = 64,
		Status = 128,
		LastMessageDate = 512,
	}

	public enum State
	{
		InGame,
		Lobby,
		Offline
	}

	public PlayerInfo() { }

	/// <summary>
	/// Throws at once on a null element. Stats go through UpdateStats first; when GAMESTATS is
	/// missing or fails to parse, UpdateStats gets null and Stats keeps its empty dictionary.
	/// </summary>
	public PlayerInfo(XElement _Player)
	{
		if (_Player == null)
			throw new Exception("Error in XML-response format: Node PLAYER not found");

		ID = _Player.GetULongAttr("ID");

		if (ID != SUPPORT_ID)
			Nick = _Player.GetStrAttr("NICK");
		else
			Nick = AppConfig.CLUB_NAME;

		UpdateStats(PlayerStats.TryParseAll(_Player.SelectSingleElement("GAMESTATS")));

		// The current app always comes first; GAME entries add other ids, skipping GameID.INVALID
		// and any id already listed.
		LaunchedApps = new List<GameID> { AppConfig.APP_ID };
		IEnumerable<XElement> games = _Player.SelectElements("GAMES/GAME");
		if (games != null)
		{
			foreach (var g in games)
			{
				var gid = (GameID)g.GetULongAttr("GID", uint.MaxValue);
				if (gid != GameID.INVALID && !LaunchedApps.Contains(gid))
					LaunchedApps.Add(gid);
			}
		}

		XElement topItems = _Player.SelectSingleElement("TOPITEMS");
		if (topItems != null)
		{
			TopPropertyTypeID = topItems.GetStrAttr("PROPERTY");
			TopCup = topItems.GetIntAttr("CUP");
			TopCollectionTypeID = topItems.GetULongAttr("COLLECTION");
			TopAchievementID = topItems.GetULongAttr("ACHIEVEMENT");
		}

		Amount = _Player.GetDoubleAttr("AMOUNT", 0);
		RealAmount = _Player.GetDoubleAttr("REALAMOUNT", Amount);
		DAmount = _Player.GetDoubleAttr("D_AMOUNT", 0);
		Avatar = _Player.GetStrAttr("AVATAR");
		Level = _Player.GetIntAttr("LEVEL");
		Progress = _Player.GetFloatAttr("TNL");
		
		City = _Player.GetStrAttr("CITY");
		Country = _Player.GetStrAttr("COUNTRY");
		Status = _Player.GetStrAttr("STATUS");
		EMail = _Player.GetStrAttr("EMAIL");
		// A long attribute stored in a double field.
		Gold = _Player.GetLongAttr("GOLD_AMOUNT");
		Online = _Player.GetBoolAttr("ONLINE");
		// Registration defaults to now, and LastLogin below defaults to Registration, so this line
		// must run before that one.
		Registration = _Player.GetDateTimeAttr("REGDATE", DateTime.Now);
		OnlineAppID = (GameID)_Player.GetULongAttr("GID", uint.MaxValue);
		Inviteable = _Player.GetBoolAttr("INVITABLE");
		Login = _Player.GetStrAttr("REAL_LOGIN");
		Vip = _Player.GetBoolAttr("VIP");
		VipExpires = _Player.GetDoubleAttr("VIPEXPIRES");
		
		LotteryTicketsNum = _Player.GetIntAttr("LOTTERY_TICKETS");
		
		AccessLevel = (AccessLevel)_Player.GetIntAttr("MODERATOR", 1);

		LastLogin = _Player.GetDateTimeAttr("LASTLOGIN", Registration);
	
		OfficialSupport = _Player.GetBoolAttr("OFFICIAL_SUPPORT");

		WeeklyTnPoints = _Player.GetULongAttr("WEEKLY_POINTS_AMOUNT");

		AutoRebuyEnabled = _Player.GetBoolAttr("AUTOREBUY");

		FreeAmount = _Player.GetLongAttr("FREEAMOUNT");

		ShootOutRound = (DeskType)_Player.GetIntAttr("SHOOTOUTLEVEL", 3);

		PokerDesksSelectionType = (PokerDeskSelectionType)_Player.GetIntAttr("DESK_SELECTION_TYPE", 0);
		
		VipLevel = _Player.GetIntAttr("VIP_LEVEL");

		XElement gift = _Player.SelectSingleElement("GIFTS");
		// Gift stays null when there is no GIFTS node.
		Gift = (gift != null) ? new Gift(gift.GetStrAttr("ACTIVE")) : null;
		
		InGameTables = TableInfo.ParseAll(_Player.SelectElements("DESKS/DESK"));
	}

	public bool IsFriend 
	{ 
		get { return FriendManager.instance.IsFriend(ID); }
	}

	public bool IsAccount
	{
		get
		{
			// False whenever the account has no Info yet, even if the IDs match.
			return Account.instance.Info != null && ID == Account.instance.ID;
		}
	}

	public bool UseSupportAvatar
	{
		get { return (ID == SUPPORT_ID) || (ID == VIP_SUPPORT_ID); }
	}
	
	public bool UseSupportStatus
	{
		get { return OfficialSupport; }
	}
	
	/// <summary>
	/// With City "Paris" and Country "France" the result is "Paris, France"; with only one of them
	/// set, just that one; with neither, an empty string.
	/// </summary>
	public string Location
	{
		get
		{
			string location = string.Empty;
			if (!IsLocate)
			{
				if (!string.IsNullOrEmpty(City))
					location += City;

				if (!string.IsNullOrEmpty(Country))
				{
					if (!string.IsNullOrEmpty(location))
						location += ", ";

					location += Country;
				}
			}
			else
				location = Language.Get("PROFILE_LOCATION_UPDATING");

			return location;
		}
	}

	public bool IsModerator { get { return AccessLevel >= AccessLevel.Moderator; } }

	/// <summary>
	/// False both when the table array is null and when it is empty.
	/// </summary>
	public bool InGame { get { return (InGameTables != null) ? InGameTables.Any() : false; } }

	public TableInfo InGameTable { get { return (InGameTables != null) ? InGameTables.FirstOrDefault() : null; } }

	/// <summary>
	/// Reads InGameTable twice; both reads take the first table of the same array.
	/// </summary>
	public ulong InGameTableID { get { return (InGameTable != null) ? InGameTable.ID : PlayerInfo.INVALID_ID; } }

	/// <summary>
	/// Gives an empty array for a null input. Skips elements whose RESERVED attribute is 1 unless
	/// _ExceptReserved is false, and builds each of the rest through Parse.
	/// </summary>
	public static PlayerInfo[] ParseAll(IEnumerable<XElement> _Players, GameID _GameID, bool _ExceptReserved = true)
	{
		List<PlayerInfo> results = new List<PlayerInfo>();
		
		if (_Players != null)
			foreach (XElement player in _Players)
			{
				if (_ExceptReserved && player.GetIntAttr("RESERVED") == 1) continue;
				results.Add(Parse(player, _GameID));
			}

		return results.ToArray();
	}

	/// <summary>
	/// POKER and OMAHA share PokerPlayerInfo. Any other id builds the base class.
	/// </summary>
	public static PlayerInfo Parse(XElement _Player, GameID _GID)
	{
		switch (_GID) 
		{
		case GameID.ROULETTE: return new RoulettePlayerInfo(_Player);
		case GameID.POKER:
		case GameID.OMAHA: return new PokerPlayerInfo(_Player);
		case GameID.BLACKJACK: return new BlackjackPlayerInfo(_Player);
		case GameID.BACCARAT: return new BaccaratPlayerInfo(_Player);
		case GameID.TCPOKER: return new ThreeCardPokerPlayerInfo(_Player);
		case GameID.SBPOKER: return new SBPokerPlayerInfo(_Player);
		default: return new PlayerInfo(_Player);
		}
	}

	/// <summary>
	/// Equality depends only on ID, so two snapshots of the same player taken at different times
	/// are equal.
	/// </summary>
	public override bool Equals(object obj)
	{
		if (!(obj is PlayerInfo))
			return false;
		return ID == ((PlayerInfo)obj).ID;
	}

	/// <summary>
	/// object.Equals handles nulls before calling the overridden Equals: two nulls are equal, and
	/// one null is never equal to an instance.
	/// </summary>
	public static bool operator ==(PlayerInfo _PlayerInfo1, PlayerInfo _PlayerInfo2)
	{
		return object.Equals(_PlayerInfo1, _PlayerInfo2);
	}

	public static bool operator !=(PlayerInfo _PlayerInfo1, PlayerInfo _PlayerInfo2)
	{
		return !object.Equals(_PlayerInfo1, _PlayerInfo2);
	}

	public override int GetHashCode()
	{
		return base.GetHashCode();
	}

	/// <summary>
	/// Appends every public instance field of the runtime type, subclass fields included, one per
	/// line after the type name.
	/// </summary>
	public override string ToString()
	{
		string result = base.ToString();
		result += string.Join("\n", new List<FieldInfo>(this.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public)).Select(f => f.Name + " : " + f.GetValue(this)).ToArray());
		return result;
	}

	/// <summary>
	/// Needs a parameterless constructor on the runtime type. The ID is set before CopyFrom because
	/// CopyFrom refuses a mismatched ID.
	/// </summary>
	public PlayerInfo Clone()
	{
		PlayerInfo clone = Activator.CreateInstance(GetType()) as PlayerInfo;
		clone.ID = ID;
		clone.CopyFrom(this);
		return clone;
	}

	/// <summary>
	/// Returns false and changes nothing when the IDs differ. Stats, LaunchedApps, InGameTables and
	/// Gift are assigned by reference, so both instances then share those objects.
	/// </summary>
	public virtual bool CopyFrom(PlayerInfo _From)
	{
		if (ID != _From.ID) return false;

		Nick = _From.Nick;
		Amount = _From.Amount;
		RealAmount = _From.RealAmount;
		DAmount = _From.DAmount;
		Avatar = _From.Avatar;
		Gold = _From.Gold;
		Level = _From.Level;
		Progress = _From.Progress;
		WeeklyTnPoints = _From.WeeklyTnPoints;
		Status = _From.Status;
		EMail = _From.EMail;
		Inviteable = _From.Inviteable;
		Login = _From.Login;
		LotteryTicketsNum = _From.LotteryTicketsNum;
		OfficialSupport = _From.OfficialSupport;
		LastLogin = _From.LastLogin;
		Registration = _From.Registration;
		Vip = _From.Vip;
		VipExpires = _From.VipExpires;
		AccessLevel = _From.AccessLevel;
		City = _From.City;
		Country = _From.Country;
		IsLocate = _From.IsLocate;
		Gift = _From.Gift;
		TopPropertyTypeID = _From.TopPropertyTypeID;
		TopCollectionTypeID = _From.TopCollectionTypeID;
		TopAchievementID = _From.TopAchievementID;
		TopCup = _From.TopCup;
		Online = _From.Online;
		OnlineAppID = _From.OnlineAppID;
		InGameTables = _From.InGameTables;
		TotalGamesPlayed = _From.TotalGamesPlayed;
		GamesPlayedInApp = _From.GamesPlayedInApp;
		BestWinInApp = _From.BestWinInApp;
		AutoRebuyEnabled = _From.AutoRebuyEnabled;
		Stats = _From.Stats;
		LaunchedApps = _From.LaunchedApps;
		FreeAmount = _From.FreeAmount;
		ShootOutRound = _From.ShootOutRound;
		PokerDesksSelectionType = _From.PokerDesksSelectionType;

		return true;
	}

	/// <summary>
	/// Returns null when Stats is null or has no entry for the game.
	/// </summary>
	public PlayerStats GetStatsByGameID(GameID _GameID)
	{
		PlayerStats stat = null;
		if (Stats != null)
			Stats.TryGetValue(_GameID, out stat);
		return stat;
	}

	/// <summary>
	/// True only when stats exist for the game and record at least one game.
	/// </summary>
	public bool WasPlayInGame(GameID _GameID)
	{
		PlayerStats stat = GetStatsByGameID(_GameID);
		return stat != null && stat.Games > 0;
	}
	
	/// <summary>
	/// A player who is offline reports Offline even when InGameTables holds tables; an online
	/// player with no tables reports Lobby.
	/// </summary>
	public State GetState()
	{
		if (Online)
		{
			if (InGame)
				return State.InGame;
			else
				return State.Lobby;
		}
		else
			return State.Offline;
	}
	
	/// <summary>
	/// Gives an empty string for any value outside the three states.
	/// </summary>
	public static string StateToString(State _State)
	{
		switch (_State)
		{
		case State.InGame:	return Language.Get("PROFILE_PLAYER_STATUS_INGAME");
		case State.Lobby:	return Language.Get("PROFILE_PLAYER_STATUS_LOBBY");
		case State.Offline:	return Language.Get("PROFILE_PLAYER_STATUS_OFFLINE");
		default:			return string.Empty;
		}
	}

	public static string LastLoginToString(DateTime _LastLogin)
	{
		return _LastLogin.ToLastActionString();
	}

	public static Color StateToColor(State _State)
	{
		switch (_State)
		{
		case State.InGame:	return Utility.CreateColor(108, 164, 73);
		case State.Lobby:	return Utility.CreateColor(200, 202, 209);
		case State.Offline:	return Utility.CreateColor(255, 255, 255, 128);
		default:			return Color.white;
		}
	}

	public bool HasComplaint(ComplaintManager.ComplaintType _Complaint)
	{
		return ComplaintManager.instance.HasComplaint(ID, _Complaint);
	}

	/// <summary>
	/// A null argument leaves Stats and the totals unchanged. Example: POKER with 10 games and best
	/// win 500 plus another game with 4 games and best win 900, where only POKER is in
	/// AppConfig.GAMES_ID, gives TotalGamesPlayed 14, GamesPlayedInApp 10 and BestWinInApp 500.
	/// </summary>
	public void UpdateStats(Dictionary<GameID, PlayerStats> _Stats)
	{
		if (_Stats == null) return;

		Stats = _Stats;
		TotalGamesPlayed = GamesPlayedInApp = BestWinInApp = 0;
		foreach (KeyValuePair<GameID, PlayerStats> pair in _Stats)
		{
			TotalGamesPlayed += pair.Value.Games;
			if (AppConfig.GAMES_ID.Contains(pair.Key))
			{
				GamesPlayedInApp += pair.Value.Games;
				if (pair.Value.BestWin > BestWinInApp)
					BestWinInApp = pair.Value.BestWin;
			}
		}
	}
}
