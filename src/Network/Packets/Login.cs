/*
 * Builds the username and password login command and defines the two result types that every
 * LoginBase subclass reports through. ResponseArgs carries a parsed OK reply and ErrorArgs carries
 * an ERROR reply. The login name and password are URL-escaped, the email flag becomes -Y1 or -Y0,
 * and -s1 is always appended. LoginBase then adds its common parameters, and this verb passes
 * false for resend.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

namespace Network.Packets
{
    public class Login : LoginBase
    {
        public Login(string _Login,
                     string _Password,
                     bool _RecieveEmails,
                     Action<ResponseArgs> _Success,
                     Action<ErrorArgs> _Failed,
                     Action _Cancelled)
            : base(string.Format("LOGIN -u{0} -p{1} -Y{2} -s1",
                        WWW.EscapeURL(_Login),
                        WWW.EscapeURL(_Password),
                        _RecieveEmails ? 1 : 0),
                   _Success,
                   _Failed,
                   _Cancelled,
                   false)
        {
        }

        /// <summary>
        /// LoginBase.GetLoginResponseArgs fills these fields. QuestsTimeout, Quests and
        /// MarathonInfo are set only when their nodes are present, and otherwise keep their
        /// defaults of 0 or null.
        /// </summary>
        public class ResponseArgs
        {
            public double Lottery;
            public long FBBonus;

            public PlayerInfo Player;
            /// <summary>
            /// Holds the TABLES/TABLE entries first, followed by the DESKS/DESK entries.
            /// </summary>
            public TableInfo[] Tables;
            public List<Category> PokerCategories;
            public List<Category> PokerProCategories;
            /// <summary>
            /// Keyed only by GameID.POKER and GameID.ROULETTE.
            /// </summary>
            public Dictionary<GameID, List<Category>> SitnGoTournamentCategories;
            public SortedDictionary<DeskType, ShootoutTournamentDeskType> ShootoutTournamentDeskTypes;
            public PartyInfo[] PartiesInfo;
            public PartyData[] PartiesData;
            public List<Category> PartyCategories;
            public List<Category> BoostCategories;
            public List<Category> MTTCategories;
            public List<Category> OmahaCategories;
            public List<Category> RouletteCategories;
            public List<Category> BlackjackCategories;
            public List<Category> BaccaratCategories;
            public List<Category> ThreeCardPokerCategories;
            public List<Category> SBPokerCategories;
            public List<Category> SlotsCategories;
            public ShopClass[] ShopGroups;
            public float SellCoeff;
            public string AuthToken;
            public string SocNetworkAvatar;
            public bool SocialLinked;
            public bool FirstLogin;
            public List<GameInfo> Games;
            /// <summary>
            /// Read from the VALUE attribute of the CODE node, and 1 when that attribute is absent.
            /// </summary>
            public int Value;
            public string ServerID;

            public bool EssentialUpdate;
            public string UpdatePath;
            public double MaxLotteryWin;
            /// <summary>
            /// Null unless the reply has a DAILY_BONUS node and RemoteConfig.DailyBonusUnavailable
            /// is false.
            /// </summary>
            public MarathonInfo MarathonInfo;
            public ABTest ABTest;
            /// <summary>
            /// Stays 0, and Quests stays null, when the DAILY_QUESTS lookup finds nothing.
            /// </summary>
            public long QuestsTimeout;
            public QuestInfo[] Quests;
            public CollectionInfo[] Collections;
            public AchievementGroup[] AchievementGroups;

            public WeeklyTournamentInfo[] WeeklyTournaments;
            public BoostTournamentInfo[] BoostTournaments;
            public MTTTournamentInfo[] MTTTournaments;
            public RouletteSitNGoInfo[] RouletteSitNGoTournaments;

            public Dictionary<int, CupInfo> Cups;
            public Dictionary<int, CupPedestal> Pedestals;

            public bool HasFbRegBonus;

            /// <summary>
            /// Maps a level ID to its sticker scale, using 100 when STICKER_SCALE is missing.
            /// </summary>
            public Dictionary<int, int> VipLevels;

            public MTTData MTTData;
            public PurchaseBonus PurchaseBonus;
            public MarathonBonus MarathonBonus;
        }

        public class ErrorArgs
        {
            public ErrorArgs(ErrorType _Error, GameInfo _Required, string _AuthToken)
            {
                Error = _Error;
                Required = _Required;
                AuthToken = _AuthToken;
            }

            public ErrorType Error { get; private set; }
            /// <summary>
            /// Null unless the ERROR reply's GAMES list contains a game whose ID matches
            /// REQUIRED_GAME_ID.
            /// </summary>
            public GameInfo Required { get; private set; }
            public string AuthToken { get; private set; }

            /// <summary>
            /// True only when the code is WRONG_BUNDLE and a required game was matched, so
            /// WRONG_BUNDLE without a matching GAME gives false.
            /// </summary>
            public bool IsWrongBundle
            {
                get { return Error.Code == "WRONG_BUNDLE" && null != Required; }
            }
        }
    }
}
