/*
 * Describes a game table on the client and builds it from server XML or from a name/value
 * collection. The static XML Parse reads GID and creates a game-specific subclass; roulette and
 * POKER tables also pick a tournament class from DESKTYPE. ParseAll drops every table for which
 * Parse returns null. The instance properties derive table state from shared fields: tournament
 * kinds come from DeskType, seat checks compare Places with Players, and the account's own seat is
 * found through PlayerInfo.IsAccount. The XmlInclude list lets XML serialization handle the listed
 * subclasses through this base type.
 */
using System;
using System.Xml.Linq;
using System.Linq;
using System.Collections.Generic;
using System.Collections.Specialized;

/// <summary>
/// Provides common API for implementing info about various types of tables.
/// </summary>
[System.Xml.Serialization.XmlInclude(typeof(BaccaratTableInfo))]
[System.Xml.Serialization.XmlInclude(typeof(BlackjackTableInfo))]
[System.Xml.Serialization.XmlInclude(typeof(PokerTableInfo))]
[System.Xml.Serialization.XmlInclude(typeof(PokerTournamentTableInfo))]
[System.Xml.Serialization.XmlInclude(typeof(RouletteTableInfo))]
[System.Xml.Serialization.XmlInclude(typeof(RouletteTournamentTableInfo))]
[System.Xml.Serialization.XmlInclude(typeof(SlotsTableInfo))]
[System.Xml.Serialization.XmlInclude(typeof(SBPokerTableInfo))]
[System.Xml.Serialization.XmlInclude(typeof(ThreeCardPokerTableInfo))]
[Subclass("EventManager")]
public class TableInfo
{
    /// <summary>
    /// Invalid table ID.
    /// </summary>
    public const ulong INVALID_TABLE_ID = ulong.MaxValue;

    /// <summary>
    /// Default constructor.
    /// </summary>
    public TableInfo() { }

    /// <summary>
    /// Constructor from XML table node.
    /// </summary>
    /// <param name="_Table">XML table node.</param>
    public TableInfo(GameID _GameID, XElement _Table)
    {
        // Check is table creditals received.
        if (_Table == null)
            throw new Exception("Error in XML-response format: Node TABLE not found");

        // Missing SERVERID and CATEGORY fall back to empty strings and DESKTYPE to 0. Places,
        // Buyin and the Is* flags are not read here and keep their field defaults.
        GameID = _GameID;
        ID = _Table.GetULongAttr("ID");
        Players = PlayerInfo.ParseAll(_Table.SelectElements("PLAYERS/PLAYER"), _GameID, true);
        ServerID = _Table.GetStrAttr("SERVERID", string.Empty);
        DeskType = (DeskType)_Table.GetIntAttr("DESKTYPE", 0);
        CategoryID = _Table.GetStrAttr("CATEGORY", string.Empty);
    }

    #region Properties

    /// <summary>
    /// Table ID.
    /// </summary>
    public ulong ID = INVALID_TABLE_ID;

    /// <summary>
    /// This table server ID.
    /// </summary>
    public string ServerID = string.Empty;

    /// <summary>
    /// Seat count. A value of 0 makes IsFree true and 1 makes IsSingle true; Available compares it
    /// with the number of seated players.
    /// </summary>
    public int Places;

    /// <summary>
    /// Players at table.
    /// </summary>
    public PlayerInfo[] Players = new PlayerInfo[0];

    /// <summary>
    /// Holds seats reserved for players; HasPlayerReserve searches it by PlayerID.
    /// </summary>
    public ReservedPlace[] ReservedPlaces = new ReservedPlace[0];

    public double YourBuyIn;

    /// <summary>
    /// This field is skipped by XML serialization, so a deserialized instance keeps true from the
    /// initializer.
    /// </summary>
    [System.Xml.Serialization.XmlIgnore]
    public bool CanAutoRebuy = true;

    /// <summary>
    /// Table inside category
    /// </summary>
    public string CategoryID = string.Empty;

    /// <summary>
    /// Table is private (has password).
    /// </summary>
    public bool Private;

    /// <summary>
    /// Game identifier.
    /// </summary>
    public GameID GameID = GameID.INVALID;

    public bool IsVip;

    public bool IsPro;

    public bool IsParty;

    public bool IsFinalDesk;

    /// <summary>
    /// Buyin may stay null; ToString, BuyinToString and Available each check for null before using
    /// it.
    /// </summary>
    public Buyin Buyin;

    /// <summary>
    /// Type of desk (with prize or simple).
    /// </summary>
    public DeskType DeskType;

    public virtual string BetsStringKey
    {
        get { return "NOTIFICATION_MESSAGE_TABLE_BETS"; }
    }

    public bool IsTournament
    {
        get { return DeskType.IsTournament(); }
    }

    public bool IsBoost
    {
        get { return DeskType.IsBoost(); }
    }


    public bool IsMTT
    {
        get { return DeskType.IsMTT(); }
    }

    public bool IsSitngo
    {
        get { return DeskType.IsSitnGo(); }
    }

    public bool IsShootout
    {
        get { return DeskType.IsShootout(); }
    }

    /// <summary>
    /// A table counts as temporary when it is a tournament or a party table.
    /// </summary>
    public bool IsTemporal
    {
        get { return IsTournament || IsParty; }
    }

    public bool IsSingle
    {
        get { return Places == 1; }
    }

    public bool IsFree
    {
        get { return Places == 0; }
    }

    /// <summary>
    /// Checks in order: false when no account info is loaded, true at once if the account is
    /// already seated, false when seats are full, and otherwise true only if RealAmount covers
    /// Buyin.MinBuyin. With Places 6 and 6 players, the result is false unless one of those players
    /// is the account.
    /// </summary>
    public bool Available
    {
        get
        {
            if(Account.instance.Info == null)
                return false;

            PlayerInfo p = Players.FirstOrDefault(x => x.IsAccount);
            if(p != null)
                return true;

            // Using <= means a Places value below the player count also counts as full.
            if(Places <= Players.Length)
                return false;

            return (Buyin != null && Account.instance.Info.RealAmount >= Buyin.MinBuyin);
        }
    }

    /// <summary>
    /// Returns autorebuy property or null if autorebuy is not allowed on current table.
    /// </summary>
    public bool? AutoRebuyEnabled
    {
        get
        {
            // There are three results: null when CanAutoRebuy is false; false when there are no
            // players or the account is not seated; otherwise the seated account's own setting.
            if(!CanAutoRebuy)
                return null;

            if(Players == null)
                return false;

            PlayerInfo acc = Players.FirstOrDefault(_Player => _Player.IsAccount);

            return acc != null && acc.AutoRebuyEnabled;
        }
    }

    public bool IsSameServerID
    {
        // An empty ServerID counts as matching whichever server is connected.
        get { return string.IsNullOrEmpty(ServerID) || (GameClient.ConnectedServerID == ServerID); }
    }

    #endregion // Public Properties

    /// <summary>
    /// Returns table instance by XML node.
    /// </summary>
    /// <param name="_Table">Table data.</param>
    /// <param name="_ParseUnknownType">Should parse unknown games as TableInfo instance.</param>
    public static TableInfo Parse(XElement _Table, bool _ParseUnknownType = false)
    {
        // Check is table creditals received.
        if (_Table == null)
            throw new Exception("Error in XML-response format: Node TABLE not found");

        // GID is read as ulong with uint.MaxValue as the default, then narrowed to uint before the
        // enum cast. A missing GID therefore reaches the default branch unless GameID defines that
        // value.
        GameID gid = (GameID)(uint)_Table.GetULongAttr("GID", uint.MaxValue);
        switch(gid)
        {
            case GameID.ROULETTE: // Roulette
                DeskType rDeskType;
                rDeskType = (DeskType)_Table.GetIntAttr("DESKTYPE", 0);
                // Only ROULETTE and POKER choose a tournament subclass from DESKTYPE; OMAHA always
                // gets a plain PokerTableInfo.
                if(rDeskType.IsTournament())
                    return new RouletteTournamentTableInfo(_Table);
                else
                    return new RouletteTableInfo(_Table);

            case GameID.POKER: // Texas Holdem
                DeskType deskType;
                deskType = (DeskType)_Table.GetIntAttr("DESKTYPE", 0);
                if(deskType.IsTournament())
                    return new PokerTournamentTableInfo(_Table, GameID.POKER);
                else
                    return new PokerTableInfo(_Table, GameID.POKER);
			
            case GameID.BLACKJACK: // Blackjack
                return new BlackjackTableInfo(_Table);

            case GameID.BACCARAT: // Baccarat
                return new BaccaratTableInfo(_Table);

            case GameID.OMAHA: // Omaha
                return new PokerTableInfo(_Table, GameID.OMAHA);

            case GameID.TCPOKER: // 3 card poker
                return new ThreeCardPokerTableInfo(_Table);

            case GameID.SLOTS: // Slots
                SlotsTableInfo t = new SlotsTableInfo(_Table);

                // Slots tables with INVALID or an undefined slots type are dropped by returning null,
                // so ParseAll skips them.
                return ((t.SlotsType == SlotsType.INVALID || !Enum.IsDefined(typeof(SlotsType), t.SlotsType)) ? null : t);

            case GameID.SBPOKER: // Space Poker
                return new SBPokerTableInfo(_Table);
            // Unknown games are always logged, but they become a base TableInfo only when
            // _ParseUnknownType is set. ParseAll never sets it, so such tables are dropped there.
            default:
                Print.LogWarning("Invalid GID while table parsing: " + gid);
                if(_ParseUnknownType)
                    return new TableInfo(gid, _Table);

                return null;
        }
    }

    /// <summary>
    /// Parses all tables described in _Tables array.
    /// </summary>
    public static TableInfo[] ParseAll(IEnumerable<XElement> _Tables)
    {
        // A null sequence gives an empty array rather than null.
        List<TableInfo> tables = new List<TableInfo>();

        if(_Tables != null)
            foreach(XElement table in _Tables)
            {
                TableInfo info = Parse(table, false);
                if(info != null)
                    tables.Add(info);
            }

        return tables.ToArray();
    }

    /// <summary>
    /// Builds only two shapes. Slots gets GameID and slots_type, and every other game gets a base
    /// TableInfo with desk_id, server_id and GameID. int.Parse and ulong.Parse throw when the value
    /// is missing or not numeric.
    /// </summary>
    public static TableInfo Parse(GameID _GameID, NameValueCollection _Values)
    {       
        switch(_GameID)
        {
            case GameID.SLOTS:
                return new SlotsTableInfo
                       {
                        GameID = _GameID,
                        SlotsType = (SlotsType)int.Parse(_Values["slots_type"]),
                        };
            default:
                return new TableInfo
                       {
                        ID = ulong.Parse(_Values["desk_id"]),
                        ServerID = _Values["server_id"],
                        GameID = _GameID
                       };


        }
    }

    #region Query functions

    /// <summary>
    /// Both membership checks return false rather than throwing when their array is null.
    /// </summary>
    public bool HasPlayer(ulong _PlayerID)
    {
        if (Players != null)
            return Array.Exists(Players, _Player => _PlayerID == _Player.ID);

        return false;
    }

    public bool HasPlayerReserve(ulong _PlayerID)
    {
        if (ReservedPlaces != null)
            return ReservedPlaces.Any(_Place => _PlayerID == _Place.PlayerID);

        return false;
    }
	
    public override string ToString()
    {
        // Fills TABLE_INFO with the buy-in text (empty when Buyin is null), the seated player
        // count (0 when Players is null) and Places, in that order.
        return Language.Format("TABLE_INFO", Buyin != null ? Buyin.ToString() : string.Empty,
            Players != null ? Players.Length : 0,
            Places);
    }

    public virtual string BlindsToString()
    {
        return string.Empty;
    }

    public virtual string BuyinToString()
    {
        return Buyin != null ? Buyin.ToString() : string.Empty;
    }

    /// <summary>
    /// Each call returns a new empty dictionary; subclasses can override this to add entries.
    /// </summary>
    public virtual Dictionary<string, string> GetDescription()
    {
        Dictionary<string, string> retval = new Dictionary<string, string>();

        return retval;
    }

    /// <summary>
    /// Returns player info instances by player ID.
    /// </summary>
    /// <param name="_ID">Player ID.</param>
    public T GetPlayerByID<T>(ulong _ID)
        where T : PlayerInfo
    {
        if(Players != null)
        {
            foreach(PlayerInfo player in Players)
            {
                // Both the ID and the type must match. A player with the right ID but a different
                // PlayerInfo subtype is skipped and the search goes on, ending in null if nothing
                // fits.
                if(player.ID == _ID && player is T)
                    return player as T;
            }
        }

        return null;
    }

    #endregion
}
