/*
 * Base for every login verb. It appends the common parameters to the verb's command, parses the
 * login reply and routes the outcome to the caller. On an OK reply ResponseParser calls
 * GetLoginResponseArgs, which fills a Login.ResponseArgs into m_Response. On an ERROR reply it
 * records Error, the required game and the auth token. The Success and Failed delegates read those
 * fields, so they carry data only after ResponseParser has run. Parsing also stores the server's
 * SID in StatisticManager, and the next login command built here sends it back as -X.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using System.Linq;
using System;

namespace Network.Packets
{
    public partial class LoginBase : Packet
    {
        /// <summary>
        /// Assigned only as the last step of GetLoginResponseArgs, so a parse that throws partway
        /// leaves it unchanged.
        /// </summary>
        private Login.ResponseArgs m_Response;
        /// <summary>
        /// Set only by an ERROR reply. It is the first GAMES entry matching REQUIRED_GAME_ID, or
        /// null.
        /// </summary>
        private GameInfo m_Required;
        /// <summary>
        /// Set only by an ERROR reply, and null when that reply has no AUTH_TOKEN attribute.
        /// </summary>
        private string m_AuthToken;

        /// <summary>
        /// Every login verb carries the A/B tests, the statistics session, the protocol-log flag and
        /// the Google Play flag; the reply goes to _Success as the parsed login or to _Failed with the
        /// error, the required game and the token of an error reply.
        /// </summary>
        protected LoginBase(string _Command, Action<Login.ResponseArgs> _Success, Action<Login.ErrorArgs> _Failed, Action _Cancelled, bool _Resend)
            : base(_Command + GetABTestParams() + GetClientSessionID() + GetServerProtocolLogs() + GetGooglePlayEnabled(), true, _Resend)
        {
            // Hands over whatever m_Response holds, so it depends on an OK reply having been
            // parsed first.
            Success = delegate
            {
                if (_Success != null)
                    _Success(m_Response);
            };
            // A new ErrorArgs is built on each call from the current Error and the two fields
            // filled by the ERROR branch.
            Failed = delegate
            {
                if (_Failed != null)
                    _Failed(new Login.ErrorArgs(Error, m_Required, m_AuthToken));
            };
            // The cancel action is passed through unchanged, and null is allowed.
            Cancel = _Cancelled;
        }

        /// <summary>
        /// Adds " -T" with a comma-separated list of supported tests, e.g. tests X and Y give "
        /// -TX,Y". A null or empty list adds nothing.
        /// </summary>
        private static string GetABTestParams()
        {
            List<string> supportedTests = ABTest.SupportedTests;
            if (null == supportedTests || 0 == supportedTests.Count)
                return string.Empty;

            return string.Format(" -T{0}", string.Join(",", supportedTests.ToArray()));
        }

        /// <summary>
        /// Adds " -X" with the session id when StatisticManager holds one, and nothing otherwise.
        /// The id comes from the SID of an earlier login reply, stored near the end of
        /// GetLoginResponseArgs.
        /// </summary>
        private static string GetClientSessionID()
        {
            if (!string.IsNullOrEmpty(StatisticManager.instance.ClientSessionID))
                return (" -X" + StatisticManager.instance.ClientSessionID);

            return string.Empty;
        }

        /// <summary>
        /// Always adds the flag, as " -W1" or " -W0". For example, LOGINTOKEN with token T, no A/B
        /// tests, no session id, logging off and Google Play on becomes "LOGINTOKEN -tT -W0 -G1".
        /// </summary>
        private static string GetServerProtocolLogs()
        {
            return (" -W" + (RemoteConfig.ProtocolLog ? "1" : "0"));
        }
        
        /// <summary>
        /// Always adds " -G1" or " -G0", so the Google Play flag is the last parameter of every
        /// login command.
        /// </summary>
        private static string GetGooglePlayEnabled()
        {
            return " -G" + (GPPaymentManager.IsGooglePlayEnabled ? "1" : "0");
        }

        /// <summary>
        /// Returns the command up to its first space, e.g. "LOGIN -ua -pb" gives "LOGIN". A string
        /// without a space comes back whole, and null or empty comes back as given.
        /// </summary>
        private static string GetCommandName(string _Data)
        {
            if (string.IsNullOrEmpty(_Data))
                return _Data;

            int space = _Data.IndexOf(' ');
            return space < 0 ? _Data : _Data.Substring(0, space);
        }

        private void GetLoginResponseArgs(XContainer _Packet)
        {
            var response = new Login.ResponseArgs();

            // Scalar login values below are read from this CODE node, and the avatar and link
            // state from the SOCIAL node.
            XElement LOGIN = _Packet.SelectSingleElement("/R/P/CODE");
            XElement SOCIAL = _Packet.SelectSingleElement("/R/P/SOCIAL");

            response.RouletteCategories = Category.ParseAll<RouletteCategory>(_Packet.SelectElements("/R/P/ROULETTE_LOBBY/TABLE_CATEGORIES/CATEGORY"));
            response.BlackjackCategories = Category.ParseAll<BlackjackCategory>(_Packet.SelectElements("/R/P/BLACKJACK_LOBBY/TABLE_CATEGORIES/CATEGORY"));
            response.PokerProCategories = Category.ParseAll<PokerCategory>(_Packet.SelectElements("/R/P/PRO_DESKTYPES/DESKTYPE"));
            response.PokerCategories = Category.ParseAll<PokerCategory>(_Packet.SelectElements("/R/P/DESKTYPES/DESKTYPE"));
            response.BaccaratCategories = Category.ParseAll<BaccaratCategory>(_Packet.SelectElements("/R/P/BACCARAT_LOBBY/TABLE_CATEGORIES/CATEGORY"));
            response.OmahaCategories = Category.ParseAll<PokerCategory>(_Packet.SelectElements("/R/P/OMAHA/DESKTYPES/DESKTYPE"));
            response.ThreeCardPokerCategories = Category.ParseAll<ThreeCardPokerCategory>(_Packet.SelectElements("/R/P/SET_POKER_LOBBY/TABLE_CATEGORIES/CATEGORY"));
            response.SBPokerCategories = Category.ParseAll<SBPokerCategory>(_Packet.SelectElements("/R/P/SPLIT_BET_POKER_LOBBY/TABLE_CATEGORIES/CATEGORY"));
            response.SlotsCategories = Category.ParseAll<SlotsCategory>(_Packet.SelectElements("/R/P/SLOTS_LOBBY/TABLE_CATEGORIES/CATEGORY"));
            // GameID.INVALID is passed to PlayerInfo.Parse as its game argument.
            response.Player = PlayerInfo.Parse(_Packet.SelectSingleElement("/R/P/PLAYER"), GameID.INVALID);
            response.SitnGoTournamentCategories = new Dictionary<GameID, List<Category>>
            {
                { GameID.POKER, Category.ParseAll<PokerSitNGoCategory>(_Packet.SelectElements("/R/P/TN_SNG_DESKTYPES/DESKTYPE")) },
                {
                    GameID.ROULETTE,
                    Category.ParseAll<RouletteSitNGoCategory>(
                        _Packet.SelectElements("/R/P/ROULETTE_LOBBY/TOURNAMENT_CATEGORIES/CATEGORY"))
                }
            };
            // Tournament lists are parsed per kind from their own node paths, each through
            // TournamentInfo.ParseAll with the matching type.
            response.ShootoutTournamentDeskTypes = ShootoutTournamentDeskType.ParseAll(_Packet.SelectElements("/R/P/TN_SO_DESKTYPES/TN_SO_DESKTYPEGROUP/DESKTYPE"));
            response.WeeklyTournaments = TournamentInfo.ParseAll<WeeklyTournamentInfo>(_Packet.SelectElements("/R/P/WEEKLY_TNS/WEEKLY_TN"));
            response.BoostTournaments = TournamentInfo.ParseAll<BoostTournamentInfo>(_Packet.SelectElements("/R/P/BOOST_TNS/TN_BOOST"));
            response.RouletteSitNGoTournaments = TournamentInfo.ParseAll<RouletteSitNGoInfo>(_Packet.SelectElements("/R/P/ROULETTE_TN_SCHEDULE/ROULETTE_TN"));
            response.MTTTournaments = TournamentInfo.ParseAll<MTTTournamentInfo>(_Packet.SelectElements("/R/P/MTT/MT_TNS/TN_MT"));

            // Payout tables are always set, while the player's status is set only when an
            // MTT_PLAYER_STATUS node exists.
            MTTData mttData = new MTTData();
            mttData.SetPayouts(MTTData.PayoutTable.ParseAll(_Packet.SelectElements("/R/P/MTT_PAYOUT_TABLES/TABLE")));
            XElement mttStatus = _Packet.SelectSingleElement("/R/P/MTT/MTT_PLAYER_STATUS");
            if (null != mttStatus)
            {
                // STATUS defaults to 0 before the cast to MTTStatus, and CATEGORY_ID defaults to
                // an empty string.
                mttData.SetStatus((MTTStatus)mttStatus.GetIntAttr("STATUS", 0), mttStatus.GetStrAttr("CATEGORY_ID", string.Empty));
            }
            response.MTTData = mttData;

            response.BoostCategories = Category.ParseAll<PokerBoostCategory>(_Packet.SelectElements("/R/P/TN_BOOST_DESKTYPES/DESKTYPE"));
            response.MTTCategories = Category.ParseAll<PokerMTTCategory>(_Packet.SelectElements("/R/P/MTT_DESKTYPES/DESKTYPE"));

            // Both table sources go into one array, with TABLES entries first and DESKS entries
            // after them.
            List<TableInfo> tablesInfo = new List<TableInfo>();
            tablesInfo.AddRange(TableInfo.ParseAll(_Packet.SelectElements("/R/P/TABLES/TABLE")));
            tablesInfo.AddRange(TableInfo.ParseAll(_Packet.SelectElements("/R/P/DESKS/DESK")));
            response.Tables = tablesInfo.ToArray();
            response.ShopGroups = ShopClass.ParseAll(_Packet.SelectElements("/R/P/GIFTS/GROUP"));
            response.SellCoeff = _Packet.SelectSingleElement("/R/P/GIFTS").GetFloatAttr("SELL_COEFF");
            response.Lottery = LOGIN.GetDoubleAttr("LOTPRIZE");
            response.FBBonus = LOGIN.GetLongAttr("FBPRIZE");
            response.AuthToken = LOGIN.GetStrAttr("AUTH_TOKEN", string.Empty);
            // Only the value 1 counts as true, so a missing or any other value gives false.
            // ESSENTIAL below follows the same rule.
            response.HasFbRegBonus = LOGIN.GetIntAttr("HAS_FB_REG_BONUS") == 1;
            response.SocNetworkAvatar = SOCIAL.GetStrAttr("BIGAVATAR", string.Empty);
            response.SocialLinked = SOCIAL.GetBoolAttr("CREATED");
            response.FirstLogin = LOGIN.GetBoolAttr("FIRSTLOGIN");
            response.Value = LOGIN.GetIntAttr("VALUE", 1);
            response.ServerID = LOGIN.GetStrAttr("SERVERID", string.Empty);
            response.EssentialUpdate = LOGIN.GetIntAttr("ESSENTIAL") == 1;
            response.UpdatePath = LOGIN.GetStrAttr("UPDATE_URL", string.Empty);
            response.Games = GameInfo.ParseAll(_Packet.SelectElements("/R/P/GAMES/GAME"));
            response.PartiesInfo = TournamentInfo.ParseAll<PartyInfo>(_Packet.SelectElements("/R/P/BRAWLS/BRAWL"));
            response.PartiesData = PartyData.ParseAll(_Packet.SelectElements("/R/P/BRAWL_TYPES/BRAWL_TYPE"));
            response.PartyCategories = Category.ParseAll<PokerCategory>(_Packet.SelectElements("/R/P/BRAWL_DESKTYPES/DESKTYPE"));            
            response.MaxLotteryWin = LOGIN.GetDoubleAttr("MAX_LOTTERY_VALUE");

            // Both quest fields are filled together and only when this lookup finds a node.
            XElement QUESTS = LOGIN.SelectSingleElement("/DAILY_QUESTS");
            if (null != QUESTS)
            {
                response.QuestsTimeout = QUESTS.GetLongAttr("MILLIS_TILL_UPDATE");
                response.Quests = QuestInfo.ParseAll(QUESTS.SelectElements("QUEST"));
            }

            XElement DAILY_BONUS = LOGIN.SelectSingleElement("DAILY_BONUS");
            // The remote switch wins over the reply, so when DailyBonusUnavailable is true
            // MarathonInfo stays null even if DAILY_BONUS is present.
            if (!RemoteConfig.DailyBonusUnavailable && null != DAILY_BONUS)
            {
                response.MarathonInfo = new MarathonInfo(DAILY_BONUS);
            }

            response.ABTest = ABTest.Parse(_Packet.SelectElements("/R/P/AB/TEST"));

            response.Cups = CupInfo.ParseAll(_Packet.SelectElements("/R/P/CUPS/CUP_TYPE"));
            response.Pedestals = CupPedestal.ParseAll(_Packet.SelectElements("/R/P/PEDESTALS/PEDESTAL_TYPE"));
            
            response.Collections = CollectionInfo.ParseAll(_Packet.SelectElements("/R/P/COLLECTIONS/COLLECTIONTYPE"));

            response.AchievementGroups = AchievementGroup.ParseAll(_Packet.SelectElements("/R/P/ACHIEVEMENT_TYPES/GROUP"));

            response.VipLevels = new Dictionary<int, int>();
            foreach (var vipLevelNode in _Packet.SelectElements("/R/P/VIP_LEVELS/LEVEL"))
            {
                // The indexer overwrites, so a repeated ID keeps the last level's scale. A level
                // with ID 3 and no STICKER_SCALE stores 3 → 100.
                response.VipLevels[vipLevelNode.GetIntAttr("ID", 0)] = vipLevelNode.GetIntAttr("STICKER_SCALE", 100);
            }

            // Setting new ClientSessionID (sid value can be NULL, so we need to check it)
            string sid = LOGIN.GetStrAttr("SID", string.Empty);
            if (!string.IsNullOrEmpty(sid))
            {
                // From here on, GetClientSessionID sends this id as -X on every later login
                // command.
                StatisticManager.instance.ClientSessionID = sid;
            }

            response.PurchaseBonus = PurchaseBonus.Parse(_Packet.SelectSingleElement("/R/P/REFILL_CAMP"));
            response.MarathonBonus = MarathonBonus.Parse(_Packet.SelectSingleElement("/R/P/MARATHON_CAMP"));
            // Assigned last, so Success never receives a half-filled response from a parse that
            // failed.
            m_Response = response;
        }

        /// <summary>
        /// Runs the base send handling first, then logs a PRELOGIN metric with the last account
        /// UID.
        /// </summary>
        public override void OnSendPacket()
        {
            base.OnSendPacket();
            // Only the verb from GetCommandName is logged, never the arguments that follow it,
            // such as the password or the tokens.
            MetricsManager.LogMetric(MetricsEventType.PRELOGIN,
                                     new Dictionary<string, object>
                                     {
                                         { "desired_uid", Account.LastUID.ToString() },
                                         { "command", GetCommandName(Convert.ToString(Data)) }                            
                                     });
        }

        public override void ResponseParser(XContainer _Packet)
        {
            try
            {
                XElement responseElem = _Packet.SelectSingleElement("/R/R");
                if (null != responseElem)
                {
                    XAttribute responseCode = responseElem.Attribute("CODE");
                    if (null != responseCode)
                    {
                        if (responseCode.Value == "ERROR")
                        {
                            // A missing ERROR_ID becomes an empty string, which gives the
                            // localization key "LOGIN_ERROR_" with no suffix.
                            string errorID = responseElem.GetStrAttr("ERROR_ID", string.Empty);
                            // The key is LOGIN_ERROR_ plus the ID, e.g. an ERROR_ID of X looks up
                            // LOGIN_ERROR_X. The server's MSG text is passed to Language.Get as
                            // well.
                            Error = new ErrorType(errorID, Language.Get("LOGIN_ERROR_" + errorID, true, responseElem.GetStrAttr("MSG", string.Empty)));
                            // Without REQUIRED_GAME_ID the default uint.MaxValue is cast, and it
                            // matches a game only if some GameInfo ID carries that value.
                            GameID reqiredGameID = (GameID) responseElem.GetULongAttr("REQUIRED_GAME_ID", uint.MaxValue);
                            // The GAMES list of the error reply is parsed just to find this one
                            // game, and null results when none matches.
                            m_Required = GameInfo.ParseAll(_Packet.SelectElements("/R/P/GAMES/GAME"))
                                .FirstOrDefault(_GameInfo => _GameInfo.ID == reqiredGameID);

                            m_AuthToken = responseElem.GetStrAttr("AUTH_TOKEN", null);
                        }
                        else if (responseCode.Value == "OK")
                        {
                            GetLoginResponseArgs(_Packet);
                            IsOK = true;
                        }
                    }
                    else
                    {
                        // Caught just below, so the caller sees the generic format message and not
                        // this text.
                        throw new System.Exception("Error in LOGIN response format: Cant find 'CODE' attribute in R node");
                    }
                }
            }
            catch (System.Exception e)
            {
                // This path fills only ErrorMSG. Error, m_Required and m_AuthToken are left as
                // they were, and IsOK is not set.
                Print.LogException(e);
                ErrorMSG = Language.Get("ERROR_INVALID_RESPONSE_FORMAT");
            }
        }
    }
}
