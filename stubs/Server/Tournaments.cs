// Stand-in for the chess academy game server: tournaments (list, lobby, setup, arbiters, participants, teams, exclusions, pairings, results, cheat review), answered from the state
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace ServerStandIn
{
    public static partial class Ids
    {
        public const int TournamentListRequest = 1600001;
        public const int TournamentListResponse = 1600002;
        public const int TournamentGameTemplate = 1600003;
        public const int TournamentItem = 1600004;
        public const int TournamentInfo = 1600005;
        public const int TournamentLobbyRequest = 1600006;
        public const int TournamentLobbyResponse = 1600007;
        public const int TournamentPlayer = 1600008;
        public const int PairingListRequest = 1600010;
        public const int PairingListResponse = 1600011;
        public const int PairingItem = 1600012;
        public const int TournamentLeaderboardResponse = 1600016;
        public const int TournamentPrizeInfoList = 1600017;
        public const int PrizeCategory = 1600018;
        public const int PrizeItem = 1600019;
        public const int TournamentResultResponse = 1600024;
        public const int TournamentCategory = 1600025;
        public const int TournamentLeaderboardCategory = 1600026;
        public const int TournamentPairingCategory = 1600027;
        public const int TournamentOrganiser = 1600035;
        public const int LoadTournamentPlayers = 1600042;
        public const int TournamentSetup = 1600072;
        public const int TournamentType = 1600073;
        public const int UpdateTournamentSetup = 1600074;
        public const int TournamentSetupRequest = 1600076;
        public const int TournamentSetupResponse = 1600077;
        public const int TournamentArbiter = 1600081;
        public const int SetArbiterList = 1600082;
        public const int CreateTournamentRequest = 1600083;
        public const int CreateTournamentResponse = 1600084;
        public const int DeleteTournamentRequest = 1600085;
        public const int DeleteTournamentResponse = 1600086;
        public const int GetInitialTournamentSetup = 1600087;
        public const int InitialTournamentSetup = 1600088;
        public const int ExcludePlayerRequest = 1600089;
        public const int ExcludePlayerResponse = 1600090;
        public const int GetAllTournamenCategoriesRequest = 1600092;
        public const int GetAllTournamentCategoriesResponse = 1600093;
        public const int LoadPlayersAfterTheRoundStart = 1600094;
        public const int TournamentTeam = 1600013;
        public const int TournamentTeamList = 1600014;
        public const int TournamentRoundPairing = 1600030;
        public const int AllMyRoundsRequest = 1600031;
        public const int AllMyRoundsResponse = 1600032;
        public const int GetTournamentItem = 1600033;
        public const int TournamentResultUpdate = 1600034;
        public const int TournamentItemInfo = 1600038;
        public const int GetTournamentTeamList = 1600047;
        public const int RescheduleTableRequest = 1600062;
        public const int RescheduleTableResponse = 1600063;
        public const int RematchRequest = 1600064;
        public const int AvailableTimeSlotRequest = 1600020;
        public const int AvailableTimeSlotResponse = 1600021;
        public const int TimeSlotChangeRequest = 1600022;
        public const int TimeSlotChangeResponse = 1600023;
        public const int CancelTimeSlotRequest = 1600028;
        public const int GetTimeslotChangeRequestReasons = 1600078;
        public const int TimeslotChangeRequestReasonList = 1600079;
        public const int RematchResponse = 1600065;
        public const int GetNonPlayedPlayers = 1600066;
        public const int NonPlayedPlayersResponse = 1600067;
        public const int ChangeTableResultRequest = 1600068;
        public const int AnnounceTournamentResults = 1600075;
        public const int DoPairingRequest = 1600091;
        public const int AllMyTmtGamesRequest = 1500016;
        public const int AllMyTmtGamesResponse = 1500017;
        public const int AllTmtRoundGamesRequest = 1500018;
        public const int AllTmtRoundGamesResponse = 1500019;
        public const int AppSwitch = 1400026;
        public const int TournamentCheatDetection = 1500022;
        public const int RoundCheatDetection = 1500023;
        public const int PlayerRoundCheatDetection = 1500024;
        public const int AppSwitchData = 1500025;
        public const int PlayerGameCheatDetection = 1500027;
        public const int FullTournamentCheatRequest = 1500028;
        public const int FullTournamentCheatResponse = 1500029;
        public const int TournamentRoundCheatRequest = 1500030;
        public const int TournamentRoundCheatResponse = 1500031;
        public const int PlayerGameDetailedCheatRequest = 1500034;
        public const int PlayerGameDetailedCheatResponse = 1500035;
    }

    // One game of a round: the players by id, its table and its state (the app's PairingItem)
    public class Pairing
    {
        public long white;
        public long black;
        public int table;
        public int gameStatus; // 0 not played yet; 1 running; 2 white won, 3 black won, 4 draw (the app's scoring in ProfileViewPopUp)
        public int winType;
        public long boardId;
        public long startTime; // epoch ms
        public long requestedPlayer; // a player's open time-slot change request: who asked, the slots (minutes after the day's first slot) and why
        public List<int> requestedSlots = new List<int>();
        public string requestReason = "";
        public long whiteTime, blackTime; // an arbiter's replay: the clocks it starts with (ms; 0 the tournament's)
    }

    public class Tournament
    {
        public long tID;
        public int institutionId;
        public JObject setup; // the app's TournamentSetup, categories and prize categories in its tournamentType
        public JArray arbiters = new JArray(); // the app's TournamentArbiter list
        public bool completed;
        public bool canRegister;
        public string registerLink = "";
        public string registerLinkName = "";
        public int resultScoreType;
        public bool showWishingVideo, isStanyBDay; // the wishing video once round 1 starts, and the thank-you video after it
        // categoryID -> its players (ids in list order) and their excluded rounds
        public Dictionary<int, List<long>> players = new Dictionary<int, List<long>>();
        public Dictionary<long, List<int>> excluded = new Dictionary<long, List<int>>();
        // categoryID -> rounds -> games
        public Dictionary<int, List<List<Pairing>>> rounds = new Dictionary<int, List<List<Pairing>>>();
        public IEnumerable<Pairing> Games { get { return rounds.Values.SelectMany(r => r).SelectMany(g => g); } }
        // A team tournament's (tType 1) teams per category: teamID, teamName and players (ids, captain and vice-captain first)
        public Dictionary<int, List<JObject>> teams = new Dictionary<int, List<JObject>>();
        // boardId -> the players' app switch reports (AppSwitch messages, each with its playerId)
        public Dictionary<long, List<JObject>> appSwitches = new Dictionary<long, List<JObject>>();

        public IEnumerable<JObject> Categories { get { return setup["tournamentType"]["categoryList"].Cast<JObject>(); } }
    }

    public partial class State
    {
        private List<Tournament> tournaments;
        private long nextTournamentId = 600;

        // The seed's tournaments, their dates and round times counted from the server's start
        public List<Tournament> Tournaments
        {
            get
            {
                if (tournaments == null)
                {
                    tournaments = new List<Tournament>();
                    foreach (JObject seed in Seed["tournaments"].Cast<JObject>())
                    {
                        tournaments.Add(SeedTournament(seed));
                    }
                }
                return tournaments;
            }
        }

        public JArray TournamentCategories { get { return (JArray)Seed["tournamentCategories"]; } }

        public long NextTournamentId()
        {
            return ++nextTournamentId;
        }

        // India time, which the app reads its date strings and server milliseconds in (Utilities.GetDateTime adds +5:30)
        public static DateTime IndiaNow { get { return DateTime.UtcNow.AddHours(5.5); } }

        public static string JavaDate(DateTime indiaTime)
        {
            return indiaTime.ToString("yyyy-MM-dd HH:mm:ss") + ".0";
        }

        public static DateTime FromJavaDate(string javaDate)
        {
            return DateTime.ParseExact(javaDate.Split('.')[0], "yyyy-MM-dd HH:mm:ss", null);
        }

        public static long EpochMs(DateTime indiaTime)
        {
            return (long)(indiaTime.AddHours(-5.5) - DateTime.UnixEpoch).TotalMilliseconds;
        }

        private Tournament SeedTournament(JObject seed)
        {
            DateTime now = Started.AddHours(5.5);
            DateTime start = new DateTime(now.Year, now.Month, now.Day, now.Hour, now.Minute, 0).AddMinutes((int)seed["startInMinutes"]);
            int gap = (int)seed["roundGapMinutes"];
            Tournament t = new Tournament
            {
                tID = (long)seed["tID"],
                institutionId = (int)seed["institutionId"],
                completed = (bool?)seed["completed"] ?? false,
                canRegister = (bool?)seed["canRegister"] ?? false,
                registerLink = (string)seed["registerLink"] ?? "",
                registerLinkName = (string)seed["registerLinkName"] ?? "",
                resultScoreType = (int?)seed["resultScoreType"] ?? 0,
                showWishingVideo = (bool?)seed["showWishingVideo"] ?? false,
                isStanyBDay = (bool?)seed["isStanyBDay"] ?? false
            };
            JArray categories = new JArray();
            foreach (JObject c in seed["categories"].Cast<JObject>())
            {
                JObject category = Category((int)c["categoryID"]);
                int totalRounds = (int)c["totalRounds"];
                category["totalRounds"] = totalRounds;
                category["currentRound"] = c["currentRound"] ?? 0;
                category["defaultStartTime"] = 0;
                category["roundsTime"] = new JArray(Enumerable.Range(0, totalRounds).Select(i => EpochMs(start.AddMinutes(gap * i))));
                categories.Add(category);
            }
            JObject template = (JObject)seed["template"];
            template["messageId"] = Ids.TournamentGameTemplate;
            t.setup = Messages.Nested(Ids.TournamentSetup, -1);
            t.setup["tID"] = t.tID;
            t.setup["name"] = seed["name"];
            t.setup["startDate"] = JavaDate(start);
            t.setup["endDate"] = JavaDate(start.AddMinutes(gap * (categories.Max(c => (int)c["totalRounds"]))));
            t.setup["resultDate"] = JavaDate(start.AddMinutes(gap * (categories.Max(c => (int)c["totalRounds"])) + 60));
            t.setup["template"] = template;
            t.setup["tournamentType"] = TournamentType((int)seed["pairingType"], categories, (JArray)seed["prizeCategories"]);
            foreach (string flag in new[] { "allowDraw", "allowResign", "videoCallEnabled", "cheatDetectionEnabled", "isPrivate", "isArbiterCallEnabled" })
            {
                t.setup[flag] = seed[flag] ?? false;
            }
            t.setup["isEvteFenOrganiser"] = false;
            t.setup["tType"] = seed["tType"] ?? 0;
            foreach (JObject arbiter in seed["arbiters"].Cast<JObject>())
            {
                t.arbiters.Add(Arbiter(FindAccount((long)arbiter["playerId"]), (int)arbiter["arbiterType"]));
            }
            foreach (JProperty category in ((JObject)seed["players"]).Properties())
            {
                t.players[int.Parse(category.Name)] = category.Value.ToObject<List<long>>();
            }
            foreach (JProperty category in ((JObject)(seed["pairings"] ?? new JObject())).Properties())
            {
                int round = 0;
                t.rounds[int.Parse(category.Name)] = category.Value.Select(games =>
                {
                    round++;
                    return games.Select((g, i) => new Pairing
                    {
                        white = (long)g[0],
                        black = (long)g[1],
                        gameStatus = g.Count() > 2 ? (int)g[2] : 0,
                        table = i + 1,
                        boardId = g.Count() > 3 ? (long)g[3] : t.tID * 1000 + round * 100 + i + 1,
                        startTime = EpochMs(start.AddMinutes(gap * (round - 1) + (g.Count() > 4 ? (int)g[4] : 0)))
                    }).ToList();
                }).ToList();
            }
            foreach (JProperty category in ((JObject)(seed["teams"] ?? new JObject())).Properties())
            {
                t.teams[int.Parse(category.Name)] = category.Value.Cast<JObject>().ToList();
            }
            foreach (JProperty board in ((JObject)(seed["appSwitches"] ?? new JObject())).Properties())
            {
                t.appSwitches[long.Parse(board.Name)] = board.Value.Cast<JObject>().ToList();
            }
            return t;
        }

        public JObject Category(int categoryId)
        {
            JObject category = (JObject)TournamentCategories.First(c => (int)c["categoryID"] == categoryId).DeepClone();
            category["messageId"] = Ids.TournamentCategory;
            return category;
        }

        public static JObject TournamentType(int pairingType, JArray categories, JArray prizeCategories)
        {
            JObject type = Messages.Nested(Ids.TournamentType, -1);
            type["tType"] = pairingType;
            type["startRoundImmediately"] = false;
            type["automaticExcludePlayer"] = 0;
            type["categoryList"] = categories;
            type["allowBerserk"] = false;
            type["isDoubleRR"] = false;
            type["doubleRRPairingType"] = 0;
            type["prizeCategoryList"] = prizeCategories ?? new JArray();
            return type;
        }

        // A tournament arbiter: the Chief Arbiter (type 0) has every right, the others the pairing and reschedule rights to begin with
        public JObject Arbiter(Account account, int arbiterType)
        {
            JObject arbiter = Messages.BasePlayerOf(Messages.Nested(Ids.TournamentArbiter, account.playerId), account);
            arbiter["arbiterType"] = arbiterType;
            foreach (string right in new[] { "joinArbiterCall", "respondToUsers", "passwordReset", "playerDetailsAccess", "managePlayers", "manageArbiters", "pairing", "gameReschedule" })
            {
                arbiter[right] = arbiterType == 0;
            }
            arbiter["tablesToMonitor"] = new JArray();
            return arbiter;
        }

        public Tournament FindTournament(long tID)
        {
            return Tournaments.FirstOrDefault(t => t.tID == tID);
        }
    }

    public static partial class Messages
    {
        public static JObject BasePlayerOf(JObject player, Account account)
        {
            return BasePlayer(player, account);
        }
    }

    public partial class GameServer
    {
        // The tournament lobby each connection is in (set by its last TournamentLobbyRequest)
        private readonly Dictionary<Connection, long> lobbyOf = new Dictionary<Connection, long>();

        private IEnumerable<Connection> inLobby(long tID)
        {
            return connections.Where(c => c.Account != null && lobbyOf.TryGetValue(c, out long t) && t == tID).ToList();
        }

        private static DateTime startOf(Tournament t)
        {
            return State.FromJavaDate((string)t.setup["startDate"]);
        }

        private bool joined(Tournament t, long playerId)
        {
            return t.players.Values.Any(p => p.Contains(playerId));
        }

        private JObject tournamentItem(Tournament t, Account account)
        {
            DateTime now = State.IndiaNow;
            JObject item = Messages.Nested(Ids.TournamentItem, -1);
            item["tID"] = t.tID;
            item["name"] = t.setup["name"];
            item["startDate"] = t.setup["startDate"];
            item["endDate"] = t.setup["endDate"];
            item["startsIn"] = (long)(startOf(t) - now).TotalMilliseconds;
            item["endsIn"] = (long)(State.FromJavaDate((string)t.setup["endDate"]) - now).TotalMilliseconds;
            item["maxReg"] = 100;
            item["regCount"] = t.players.Values.Sum(p => p.Count);
            item["totalCategoryRounds"] = new JArray(t.Categories.Select(c => c["totalRounds"]));
            item["currentCategoryRound"] = new JArray(t.Categories.Select(c => c["currentRound"]));
            item["totalCashPrize"] = t.setup["tournamentType"]["prizeCategoryList"].SelectMany(p => p["prizeList"]).Sum(p => (int?)p["cashPrize"] ?? 0);
            item["joined"] = joined(t, account.playerId);
            item["template"] = t.setup["template"];
            item["canRegister"] = t.canRegister;
            item["isCompleted"] = t.completed;
            item["registerLink"] = t.registerLink;
            item["registerLinkName"] = t.registerLinkName;
            item["registerClosesAt"] = t.canRegister ? State.EpochMs(startOf(t)) : 0;
            item["isPrivate"] = t.setup["isPrivate"];
            item["isEvteFenOrganiser"] = false;
            item["tType"] = t.setup["tType"];
            item["arbiters"] = t.arbiters;
            item["pairingType"] = t.setup["tournamentType"]["tType"];
            return item;
        }

        private JObject tournamentInfo(Tournament t)
        {
            JObject institution = state.FindInstitution(t.institutionId);
            JObject organiser = Messages.Nested(Ids.TournamentOrganiser, -1);
            organiser["id"] = t.institutionId;
            organiser["name"] = institution?["institutionName"] ?? "";
            organiser["link"] = "";
            organiser["description"] = "";
            organiser["personName"] = institution?["headName"] ?? "";
            organiser["designation"] = institution?["headDesignation"] ?? "";
            organiser["extraInfo"] = "";
            JObject info = Messages.Nested(Ids.TournamentInfo, -1);
            info["tID"] = t.tID;
            info["categoryList"] = t.setup["tournamentType"]["categoryList"];
            info["numOfSelTimeSlot"] = 1;
            info["timeSlotChangeBefore"] = 60;
            info["timeSlotChangeAcceptBefore"] = 30;
            info["startTime"] = hhmm(startOf(t));
            info["endTime"] = hhmm(startOf(t).AddHours(SlotDayHours));
            info["slotDifference"] = 60;
            info["showWishingVideo"] = t.showWishingVideo;
            info["videoEnabled"] = t.setup["videoCallEnabled"];
            info["isStanyBDay"] = t.isStanyBDay;
            info["resultDate"] = t.setup["resultDate"];
            info["organiser"] = organiser;
            info["sponsorers"] = new JArray();
            info["santuName"] = "";
            info["stanyName"] = "";
            info["tieBreaks"] = new JArray();
            info["walkoverTime"] = t.setup["template"]["walkoverTime"];
            info["appealFees"] = 0;
            info["enableCheatDetection"] = t.setup["cheatDetectionEnabled"];
            info["pairingColourType"] = 0;
            info["resultScoreType"] = t.resultScoreType;
            info["isArbiterCallEnabled"] = t.setup["isArbiterCallEnabled"] ?? false;
            info["isDoubleRR"] = false;
            info["doubleRRPairingType"] = 0;
            return info;
        }

        // Points from the played games of a category: win 1, draw 1/2
        private float points(Tournament t, int categoryId, long playerId)
        {
            float total = 0;
            foreach (Pairing game in t.rounds.TryGetValue(categoryId, out List<List<Pairing>> rounds) ? rounds.SelectMany(r => r) : Enumerable.Empty<Pairing>())
            {
                if (game.gameStatus == 4 && (game.white == playerId || game.black == playerId)) total += 0.5f;
                else if ((game.gameStatus == 2 && game.white == playerId) || (game.gameStatus == 3 && game.black == playerId)) total += 1;
            }
            return total;
        }

        // A category's players in standings order: points, then list order
        private List<long> standings(Tournament t, int categoryId)
        {
            List<long> players = t.players.TryGetValue(categoryId, out List<long> p) ? p : new List<long>();
            return players.OrderByDescending(id => points(t, categoryId, id)).ThenBy(players.IndexOf).ToList();
        }

        private JObject tournamentPlayer(Tournament t, int categoryId, long playerId)
        {
            Account account = state.FindAccount(playerId);
            List<long> players = t.players.TryGetValue(categoryId, out List<long> p) ? p : new List<long>();
            JObject player = Messages.BasePlayerOf(Messages.Nested(Ids.TournamentPlayer, playerId), account);
            player["initialStanding"] = players.IndexOf(playerId) + 1;
            player["currentStanding"] = standings(t, categoryId).IndexOf(playerId) + 1;
            player["points"] = points(t, categoryId, playerId);
            player["tieBreakValues"] = new JArray();
            player["fideRating"] = 0;
            player["categoryName"] = t.Categories.First(c => (int)c["categoryID"] == categoryId);
            player["teamID"] = t.teams.TryGetValue(categoryId, out List<JObject> teams) ? (int?)teams.FirstOrDefault(x => x["players"].Any(id => (long)id == playerId))?["teamID"] ?? 0 : 0;
            player["excludedRounds"] = new JArray(t.excluded.TryGetValue(playerId, out List<int> rounds) ? rounds : new List<int>());
            player["isStreak"] = false;
            player["amIPaused"] = false;
            return player;
        }

        // A team's points are its players' points; teams stand by points, then list order
        private JArray teamList(Tournament t)
        {
            JArray list = new JArray();
            foreach (KeyValuePair<int, List<JObject>> category in t.teams)
            {
                Func<JObject, float> teamPoints = team => team["players"].Sum(id => points(t, category.Key, (long)id));
                List<JObject> order = category.Value.OrderByDescending(teamPoints).ThenBy(category.Value.IndexOf).ToList();
                foreach (JObject seed in category.Value)
                {
                    JObject team = Messages.Nested(Ids.TournamentTeam, -1);
                    team["teamID"] = seed["teamID"];
                    team["teamName"] = seed["teamName"];
                    team["initialStanding"] = category.Value.IndexOf(seed) + 1;
                    team["currentStanding"] = order.IndexOf(seed) + 1;
                    team["points"] = teamPoints(seed);
                    team["players"] = seed["players"];
                    team["c_vc"] = new JArray(seed["players"].Take(2));
                    team["categoryID"] = category.Key;
                    list.Add(team);
                }
            }
            return list;
        }

        private JObject leaderboard(Connection connection, Tournament t)
        {
            JObject response = frame(connection, Ids.TournamentLeaderboardResponse);
            response["tID"] = t.tID;
            response["categoryList"] = new JArray(t.Categories.Select(c =>
            {
                int id = (int)c["categoryID"];
                JObject category = Messages.Nested(Ids.TournamentLeaderboardCategory, -1);
                category["categoryID"] = id;
                category["currentRound"] = c["currentRound"];
                category["playerList"] = new JArray(standings(t, id).Select(p => tournamentPlayer(t, id, p)));
                return category;
            }));
            return response;
        }

        private JObject pairingItem(Tournament t, int categoryId, Pairing game)
        {
            JObject item = Messages.Nested(Ids.PairingItem, -1);
            item["boardId"] = game.boardId;
            item["teamAPlayers"] = new JArray(tournamentPlayer(t, categoryId, game.white));
            item["teamBPlayers"] = game.black > 0 ? new JArray(tournamentPlayer(t, categoryId, game.black)) : new JArray();
            item["tableNumber"] = game.table;
            item["gameStartsIn"] = game.startTime - State.EpochMs(State.IndiaNow);
            item["selectedTimeSlot"] = selectedTimeSlot(t, game);
            item["requestedPlayer"] = game.requestedPlayer;
            item["requestedTimeSlotList"] = new JArray(game.requestedSlots);
            item["requestReason"] = game.requestReason;
            item["gameStatus"] = game.gameStatus;
            item["winType"] = game.winType;
            item["categoryID"] = categoryId;
            item["boardNumber"] = game.table;
            item["callID"] = 0;
            return item;
        }

        // The pairings of the rounds asked per category (the current round when none is asked)
        private JObject pairingList(Connection connection, Tournament t, List<int> categoryIds = null, List<int> roundNumbers = null)
        {
            JObject response = frame(connection, Ids.PairingListResponse);
            response["tournamentId"] = t.tID;
            response["categoryList"] = new JArray(t.Categories.Where(c => categoryIds == null || categoryIds.Contains((int)c["categoryID"])).Select(c =>
            {
                int id = (int)c["categoryID"];
                int index = categoryIds == null ? -1 : categoryIds.IndexOf(id);
                int round = index >= 0 && roundNumbers != null && index < roundNumbers.Count ? roundNumbers[index] : (int)c["currentRound"];
                List<Pairing> games = t.rounds.TryGetValue(id, out List<List<Pairing>> rounds) && round > 0 && round <= rounds.Count ? rounds[round - 1] : new List<Pairing>();
                JObject category = Messages.Nested(Ids.TournamentPairingCategory, -1);
                category["categoryID"] = id;
                category["currentRound"] = round;
                category["pairingList"] = new JArray(games.Select(g => pairingItem(t, id, g)));
                return category;
            }));
            return response;
        }

        private JObject prizeInfo(Connection connection, Tournament t)
        {
            JObject response = frame(connection, Ids.TournamentPrizeInfoList);
            response["tID"] = t.tID;
            response["prizeCategoryList"] = t.setup["tournamentType"]["prizeCategoryList"];
            return response;
        }

        [Handles(Ids.TournamentListRequest)]
        private void onTournamentList(Connection connection, Account account, JObject request)
        {
            DateTime now = State.IndiaNow;
            int fromMonth = (int?)request["fromMonth"] ?? now.Month, fromYear = (int?)request["fromYear"] ?? now.Year;
            int toMonth = (int?)request["toMonth"] ?? now.Month, toYear = (int?)request["toYear"] ?? now.Year;
            DateTime from = new DateTime(fromYear, fromMonth, 1), to = new DateTime(toYear, toMonth, 1).AddMonths(1);
            JObject response = frame(connection, Ids.TournamentListResponse);
            // The academy's tournaments that run during the months asked, and, when the range reaches today, those not completed
            response["itemList"] = new JArray(state.Tournaments.Where(t => account.institutionIdList.Contains(t.institutionId)
                && ((startOf(t) < to && State.FromJavaDate((string)t.setup["endDate"]) >= from) || (!t.completed && to > now))).Select(t => tournamentItem(t, account)));
            response["fromMonth"] = fromMonth;
            response["fromYear"] = fromYear;
            response["toMonth"] = toMonth;
            response["toYear"] = toYear;
            connection.Send(response);
        }

        [Handles(Ids.TournamentLobbyRequest)]
        private void onTournamentLobby(Connection connection, Account account, JObject request)
        {
            Tournament t = state.FindTournament((long?)request["tID"] ?? 0);
            if (t == null)
            {
                Console.WriteLine("#" + connection.Number + " no tournament " + request["tID"]);
                return;
            }
            lobbyOf[connection] = t.tID;
            if (t.completed)
            {
                connection.Send(result(connection, t, account));
                return;
            }
            sendLobby(connection, t);
        }

        // What a lobby shows, in the order the app takes it: the lobby, the standings, the pairings, the prizes
        private void sendLobby(Connection connection, Tournament t)
        {
            JObject lobby = frame(connection, Ids.TournamentLobbyResponse);
            lobby["tournamentItem"] = tournamentItem(t, connection.Account);
            lobby["tournamentInfo"] = tournamentInfo(t);
            lobby["enableWatchAll"] = t.setup["videoCallEnabled"];
            lobby["showPlayerPersonalData"] = t.arbiters.Any(a => (long)a["playerId"] == connection.Account.playerId);
            connection.Send(lobby);
            if (t.teams.Count > 0) connection.Send(teams(connection, t));
            connection.Send(leaderboard(connection, t));
            connection.Send(pairingList(connection, t));
            connection.Send(prizeInfo(connection, t));
        }

        // The result of a completed tournament: each prize list's winners in standings order
        private JObject result(Connection connection, Tournament t, Account account)
        {
            JObject response = frame(connection, Ids.TournamentResultResponse);
            response["tID"] = t.tID;
            response["tournamentItem"] = tournamentItem(t, account);
            response["tournamentInfo"] = tournamentInfo(t);
            response["prizeCategoryList"] = new JArray(t.setup["tournamentType"]["prizeCategoryList"].Select(p =>
            {
                JObject prizeCategory = (JObject)p.DeepClone();
                int id = (int)prizeCategory["categoryID"];
                List<long> order = standings(t, id);
                foreach (JObject prize in prizeCategory["prizeList"].Cast<JObject>())
                {
                    int position = (int)prize["position"];
                    prize["player"] = position <= order.Count ? tournamentPlayer(t, id, order[position - 1]) : null;
                }
                return prizeCategory;
            }));
            response["teamList"] = teamList(t);
            return response;
        }

        [Handles(Ids.PairingListRequest)]
        private void onPairingList(Connection connection, Account account, JObject request)
        {
            Tournament t = state.FindTournament((long?)request["tournamentId"] ?? 0);
            if (t != null)
            {
                connection.Send(pairingList(connection, t, request["categoryList"]?.ToObject<List<int>>(), request["categoryCurrentRound"]?.ToObject<List<int>>()));
            }
        }

        // A new tournament's setup: a day ahead, the Open category, the requester as its Chief Arbiter
        [Handles(Ids.GetInitialTournamentSetup)]
        private void onInitialTournamentSetup(Connection connection, Account account, JObject request)
        {
            DateTime now = State.IndiaNow;
            DateTime start = new DateTime(now.Year, now.Month, now.Day, now.Hour, 0, 0).AddDays(1);
            JObject category = state.Category(1);
            category["totalRounds"] = 1;
            category["currentRound"] = 0;
            category["defaultStartTime"] = 0;
            category["roundsTime"] = new JArray(State.EpochMs(start));
            JObject template = Messages.Nested(Ids.TournamentGameTemplate, -1);
            template["gameType"] = 1;
            template["name"] = "";
            template["duration"] = 600000;
            template["incrementTime"] = 5000;
            template["isMoveTimeConsidered"] = false;
            template["computerLevel"] = 0;
            template["gameVariation"] = 1;
            template["gameSubVariation"] = 3;
            template["initialFen"] = "rnbqkbnr/pppppppp/8/8/8/8/PPPPPPPP/RNBQKBNR w KQkq - 0 1";
            template["walkoverTime"] = 300000;
            JObject setup = Messages.Nested(Ids.TournamentSetup, -1);
            setup["tID"] = 0;
            setup["name"] = "";
            setup["startDate"] = State.JavaDate(start);
            setup["endDate"] = State.JavaDate(start.AddMinutes(30));
            setup["resultDate"] = State.JavaDate(start.AddMinutes(30));
            setup["template"] = template;
            setup["tournamentType"] = State.TournamentType(2, new JArray(category), new JArray());
            setup["allowDraw"] = true;
            setup["allowResign"] = true;
            setup["videoCallEnabled"] = false;
            setup["cheatDetectionEnabled"] = false;
            setup["isPrivate"] = true;
            setup["isEvteFenOrganiser"] = false;
            setup["tType"] = 0;
            JObject response = frame(connection, Ids.InitialTournamentSetup);
            response["tournamentSetup"] = setup;
            response["arbiterList"] = new JArray(state.Arbiter(account, 0));
            connection.Send(response);
        }

        [Handles(Ids.GetAllTournamenCategoriesRequest)]
        private void onAllTournamentCategories(Connection connection, Account account, JObject request)
        {
            JObject response = frame(connection, Ids.GetAllTournamentCategoriesResponse);
            response["categoryList"] = new JArray(state.TournamentCategories.Select(c => state.Category((int)c["categoryID"])));
            connection.Send(response);
        }

        [Handles(Ids.CreateTournamentRequest)]
        private void onCreateTournament(Connection connection, Account account, JObject request)
        {
            Tournament t = new Tournament
            {
                tID = state.NextTournamentId(),
                institutionId = state.CurrentInstitution(account, 0)?.Value<int>("institutionId") ?? 0,
                setup = (JObject)request["setup"],
                arbiters = (JArray)request["arbiterList"] ?? new JArray()
            };
            t.setup["tID"] = t.tID;
            state.Tournaments.Add(t);
            Console.WriteLine("tournament " + t.tID + " '" + t.setup["name"] + "' created by " + account.playerId);
            JObject response = frame(connection, Ids.CreateTournamentResponse);
            response["tID"] = t.tID;
            response["success"] = true;
            connection.Send(response);
        }

        [Handles(Ids.TournamentSetupRequest)]
        private void onTournamentSetup(Connection connection, Account account, JObject request)
        {
            Tournament t = state.FindTournament((long?)request["tID"] ?? 0);
            if (t == null) return;
            JObject response = frame(connection, Ids.TournamentSetupResponse);
            response["setup"] = t.setup;
            connection.Send(response);
        }

        [Handles(Ids.UpdateTournamentSetup)]
        private void onUpdateTournamentSetup(Connection connection, Account account, JObject request)
        {
            JObject setup = (JObject)request["setup"];
            Tournament t = state.FindTournament((long?)setup?["tID"] ?? 0);
            if (t == null) return;
            t.setup = setup;
            foreach (Connection c in inLobby(t.tID))
            {
                sendLobby(c, t);
            }
        }

        [Handles(Ids.DeleteTournamentRequest)]
        private void onDeleteTournament(Connection connection, Account account, JObject request)
        {
            Tournament t = state.FindTournament((long?)request["tID"] ?? 0);
            if (t == null) return;
            List<Connection> lobby = inLobby(t.tID).Union(new[] { connection }).ToList();
            state.Tournaments.Remove(t);
            foreach (Connection c in lobby)
            {
                lobbyOf.Remove(c);
                JObject response = frame(c, Ids.DeleteTournamentResponse);
                response["tID"] = t.tID;
                response["deletedBy"] = account.name;
                response["success"] = true;
                c.Send(response);
            }
        }

        [Handles(Ids.SetArbiterList)]
        private void onSetArbiterList(Connection connection, Account account, JObject request)
        {
            Tournament t = state.FindTournament((long?)request["tID"] ?? 0);
            if (t == null) return;
            t.arbiters = (JArray)request["arbiterList"] ?? new JArray();
            foreach (Connection c in inLobby(t.tID))
            {
                sendLobby(c, t);
            }
        }

        // LoadTournamentPlayers replaces a category's players, LoadPlayersAfterTheRoundStart adds to them
        [Handles(Ids.LoadTournamentPlayers)]
        [Handles(Ids.LoadPlayersAfterTheRoundStart)]
        private void onLoadTournamentPlayers(Connection connection, Account account, JObject request)
        {
            Tournament t = state.FindTournament((long?)request["tID"] ?? 0);
            if (t == null) return;
            bool replace = (int)request["messageId"] == Ids.LoadTournamentPlayers;
            foreach (JObject list in (request["tournamentPlayerList"] ?? new JArray()).Cast<JObject>())
            {
                int categoryId = (int)list["categoryID"];
                List<long> ids = list["playerIDList"].ToObject<List<long>>().Where(id => state.FindAccount(id) != null).ToList();
                if (!t.players.ContainsKey(categoryId) || replace) t.players[categoryId] = new List<long>();
                t.players[categoryId].AddRange(ids.Where(id => !t.players[categoryId].Contains(id)));
            }
            foreach (Connection c in inLobby(t.tID).Union(new[] { connection }))
            {
                c.Send(leaderboard(c, t));
            }
        }

        [Handles(Ids.ExcludePlayerRequest)]
        private void onExcludePlayer(Connection connection, Account account, JObject request)
        {
            Tournament t = state.FindTournament((long?)request["tID"] ?? 0);
            JObject player = (JObject)request["player"];
            if (t == null || player == null) return;
            long playerId = (long)player["playerId"];
            t.excluded[playerId] = player["excludedRounds"]?.ToObject<List<int>>() ?? new List<int>();
            JObject response = frame(connection, Ids.ExcludePlayerResponse);
            response["tID"] = t.tID;
            response["player"] = tournamentPlayer(t, (int)player["categoryName"]["categoryID"], playerId);
            connection.Send(response);
        }
    
        // ---- Tournaments, running: the stand-in does the plainest working thing (src/ holds no pairing or ranking rule):
        // a round pairs a category's players in standings order (points, then list order) without those excluded, 1 v 2, 3 v 4, an odd one unpaired

        private Tournament tournamentOf(JObject request)
        {
            return state.FindTournament((long?)request["tID"] ?? (long?)request["tournamentId"] ?? 0);
        }

        private JObject category(Tournament t, int categoryId)
        {
            return t.Categories.FirstOrDefault(c => (int)c["categoryID"] == categoryId);
        }

        // Players of the category who had no game in that round
        [Handles(Ids.GetNonPlayedPlayers)]
        private void onNonPlayedPlayers(Connection connection, Account account, JObject request)
        {
            Tournament t = tournamentOf(request);
            if (t == null) return;
            int categoryId = (int?)request["categoryID"] ?? 0, round = (int?)request["roundNo"] ?? 0;
            List<Pairing> games = t.rounds.TryGetValue(categoryId, out List<List<Pairing>> rounds) && round > 0 && round <= rounds.Count ? rounds[round - 1] : new List<Pairing>();
            JObject response = frame(connection, Ids.NonPlayedPlayersResponse);
            response["tID"] = t.tID;
            response["categoryID"] = categoryId;
            response["roundNo"] = round;
            response["playerList"] = new JArray((t.players.TryGetValue(categoryId, out List<long> players) ? players : new List<long>())
                .Where(p => !games.Any(g => g.white == p || g.black == p)));
            connection.Send(response);
        }

        [Handles(Ids.DoPairingRequest)]
        private void onDoPairing(Connection connection, Account account, JObject request)
        {
            Tournament t = tournamentOf(request);
            if (t == null) return;
            List<int> categoryIds = request["categoryIdList"]?.ToObject<List<int>>() ?? new List<int>();
            List<int> roundNumbers = request["categoryCurrentRound"]?.ToObject<List<int>>() ?? new List<int>();
            List<int> minutes = request["timeInMinsList"]?.ToObject<List<int>>() ?? new List<int>();
            for (int i = 0; i < categoryIds.Count && i < roundNumbers.Count; i++)
            {
                JObject c = category(t, categoryIds[i]);
                int round = roundNumbers[i];
                if (c == null || round < 1) continue;
                long time = (long)c["roundsTime"][Math.Min(round, c["roundsTime"].Count()) - 1] + (i < minutes.Count ? minutes[i] : 0) * 60000L;
                List<long> order = standings(t, categoryIds[i]).Where(p => !(t.excluded.TryGetValue(p, out List<int> ex) && ex.Contains(round))).ToList();
                List<Pairing> games = new List<Pairing>();
                for (int k = 0; k + 1 < order.Count; k += 2)
                {
                    games.Add(new Pairing { white = order[k], black = order[k + 1], table = k / 2 + 1, boardId = t.tID * 1000 + round * 100 + k / 2 + 1, startTime = time });
                }
                if (!t.rounds.ContainsKey(categoryIds[i])) t.rounds[categoryIds[i]] = new List<List<Pairing>>();
                List<List<Pairing>> rounds = t.rounds[categoryIds[i]];
                while (rounds.Count < round) rounds.Add(new List<Pairing>());
                rounds[round - 1] = games;
                c["currentRound"] = round;
            }
            foreach (Connection c in inLobby(t.tID).Union(new[] { connection }))
            {
                sendLobby(c, t);
            }
        }

        private Pairing findGame(Tournament t, int categoryId, int round, int table)
        {
            return t.rounds.TryGetValue(categoryId, out List<List<Pairing>> rounds) && round > 0 && round <= rounds.Count
                ? rounds[round - 1].FirstOrDefault(g => g.table == table) : null;
        }

        private JObject roundPairing(Tournament t, int categoryId, int round, Pairing game)
        {
            JObject pairing = Messages.Nested(Ids.TournamentRoundPairing, -1);
            pairing["round"] = round;
            pairing["pairingItem"] = pairingItem(t, categoryId, game);
            return pairing;
        }

        // A player's record: each round's game, with the player's details
        [Handles(Ids.AllMyRoundsRequest)]
        private void onAllMyRounds(Connection connection, Account account, JObject request)
        {
            Tournament t = tournamentOf(request);
            long playerId = (long?)request["selectedPlayerID"] ?? 0;
            Account player = state.FindAccount(playerId);
            if (t == null || player == null) return;
            int categoryId = t.players.FirstOrDefault(p => p.Value.Contains(playerId)).Key;
            JObject response = frame(connection, Ids.AllMyRoundsResponse);
            response["dob"] = player.dob;
            response["description"] = "";
            response["country"] = player.country;
            response["state"] = player.state;
            response["city"] = player.city;
            response["selectedPlayer"] = tournamentPlayer(t, categoryId, playerId);
            response["gameList"] = new JArray((t.rounds.TryGetValue(categoryId, out List<List<Pairing>> rounds) ? rounds : new List<List<Pairing>>())
                .SelectMany((games, r) => games.Where(g => g.white == playerId || g.black == playerId).Select(g => roundPairing(t, categoryId, r + 1, g))));
            response["temporaryPassword"] = "";
            connection.Send(response);
        }

        // An arbiter's result change: each game's new state to the lobby, then the standings
        [Handles(Ids.ChangeTableResultRequest)]
        private void onChangeTableResult(Connection connection, Account account, JObject request)
        {
            Tournament t = tournamentOf(request);
            if (t == null) return;
            List<Connection> lobby = inLobby(t.tID).Union(new[] { connection }).ToList();
            foreach (JObject data in (request["dataList"] ?? new JArray()).Cast<JObject>())
            {
                int categoryId = (int?)data["categoryId"] ?? 0, round = (int?)data["roundNo"] ?? 0;
                Pairing game = findGame(t, categoryId, round, (int?)data["tableNo"] ?? 0);
                if (game == null) continue;
                game.gameStatus = (int?)data["gameStatus"] ?? game.gameStatus;
                foreach (Connection c in lobby)
                {
                    JObject update = frame(c, Ids.TournamentResultUpdate);
                    update["tID"] = t.tID;
                    update["pairing"] = roundPairing(t, categoryId, round, game);
                    c.Send(update);
                }
            }
            foreach (Connection c in lobby)
            {
                if (t.teams.Count > 0) c.Send(teams(c, t));
                c.Send(leaderboard(c, t));
            }
        }

        // An unplayed game moved to another time (the slot is minutes after the round's time)
        [Handles(Ids.RescheduleTableRequest)]
        private void onRescheduleTable(Connection connection, Account account, JObject request)
        {
            Tournament t = tournamentOf(request);
            if (t == null) return;
            int categoryId = (int?)request["categoryID"] ?? 0, round = (int?)request["roundNo"] ?? 0;
            Pairing game = findGame(t, categoryId, round, (int?)request["tableNo"] ?? 0);
            JObject c = category(t, categoryId);
            if (game != null && c != null)
            {
                game.startTime = (long)c["roundsTime"][round - 1] + ((long?)request["timeSlot"] ?? 0) * 60000L;
            }
            JObject response = frame(connection, Ids.RescheduleTableResponse);
            response["tID"] = t.tID;
            response["succeess"] = game != null;
            connection.Send(response);
            foreach (Connection l in inLobby(t.tID).Union(new[] { connection }))
            {
                l.Send(pairingList(l, t));
            }
        }

        [Handles(Ids.GetTournamentItem)]
        private void onGetTournamentItem(Connection connection, Account account, JObject request)
        {
            Tournament t = tournamentOf(request);
            if (t == null) return;
            JObject response = frame(connection, Ids.TournamentItemInfo);
            response["tournamentItem"] = tournamentItem(t, account);
            response["tournamentInfo"] = tournamentInfo(t);
            connection.Send(response);
        }

        [Handles(Ids.GetTournamentTeamList)]
        private void onTournamentTeamList(Connection connection, Account account, JObject request)
        {
            Tournament t = tournamentOf(request);
            if (t == null) return;
            connection.Send(teams(connection, t));
        }

        private JObject teams(Connection connection, Tournament t)
        {
            JObject response = frame(connection, Ids.TournamentTeamList);
            response["tID"] = t.tID;
            response["teamList"] = teamList(t);
            return response;
        }

        // The results: the tournament completes and every lobby gets its winners
        [Handles(Ids.AnnounceTournamentResults)]
        private void onAnnounceResults(Connection connection, Account account, JObject request)
        {
            Tournament t = tournamentOf(request);
            if (t == null) return;
            t.completed = true;
            foreach (Connection c in inLobby(t.tID).Union(new[] { connection }))
            {
                c.Send(result(c, t, c.Account));
            }
        }

        // Game exports: the stand-in keeps no moves of the seed's games, so it has games to export only from boards played on it
        [Handles(Ids.AllTmtRoundGamesRequest)]
        [Handles(Ids.AllMyTmtGamesRequest)]
        private void onTournamentGames(Connection connection, Account account, JObject request)
        {
            bool round = (int)request["messageId"] == Ids.AllTmtRoundGamesRequest;
            JObject response = frame(connection, round ? Ids.AllTmtRoundGamesResponse : Ids.AllMyTmtGamesResponse);
            response["tID"] = request["tID"];
            if (round) response["round"] = request["round"];
            response[round ? "gamesList" : "myGamesList"] = new JArray();
            connection.Send(response);
        }

        // Cheat review: the players' app switch reports are kept per board; the review counts the pauses (the app's switches away) per player, round and board
        [Handles(Ids.AppSwitch)]
        private void onAppSwitch(Connection connection, Account account, JObject report)
        {
            long boardId = (long)report["boardId"];
            Tournament t = state.Tournaments.FirstOrDefault(x => x.rounds.Values.Any(r => r.Any(g => g.Any(p => p.boardId == boardId))));
            if (t == null) return;
            report["playerId"] = account.playerId;
            if (!t.appSwitches.TryGetValue(boardId, out List<JObject> reports)) t.appSwitches[boardId] = reports = new List<JObject>();
            reports.Add(report);
        }

        // The boards a player played in a tournament with their reports: (category id, round, game, reports)
        private IEnumerable<(int category, int round, Pairing game, List<JObject> reports)> switchedBoards(Tournament t, long playerId)
        {
            foreach (KeyValuePair<int, List<List<Pairing>>> category in t.rounds)
                for (int r = 0; r < category.Value.Count; r++)
                    foreach (Pairing game in category.Value[r].Where(g => g.white == playerId || g.black == playerId))
                        if (t.appSwitches.TryGetValue(game.boardId, out List<JObject> all) && all.Any(a => (long)a["playerId"] == playerId))
                            yield return (category.Key, r + 1, game, all.Where(a => (long)a["playerId"] == playerId).ToList());
        }

        private IEnumerable<long> switchedPlayers(Tournament t)
        {
            return t.players.Values.SelectMany(p => p).Distinct().Where(p => switchedBoards(t, p).Any());
        }

        private static JArray openedApps(IEnumerable<JObject> reports)
        {
            return new JArray(reports.SelectMany(a => a["openedApps"] ?? new JArray()).Select(a => (string)a).Distinct());
        }

        // A board of the cheat review as the nested message of that id: which board, category and table
        private JObject cheatBoard(int id, (int category, int round, Pairing game, List<JObject> reports) b)
        {
            JObject board = Messages.Nested(id, -1);
            board["boardID"] = b.game.boardId;
            board["category"] = (string)state.Category(b.category)["categoryName"];
            board["tableNo"] = b.game.table;
            board["boardNo"] = b.game.table;
            return board;
        }

        [Handles(Ids.FullTournamentCheatRequest)]
        private void onFullTournamentCheat(Connection connection, Account account, JObject request)
        {
            Tournament t = tournamentOf(request);
            if (t == null) return;
            JObject response = frame(connection, Ids.FullTournamentCheatResponse);
            response["tID"] = t.tID;
            response["cheatDetectionList"] = new JArray(switchedPlayers(t).Select(p =>
            {
                var boards = switchedBoards(t, p).ToList();
                JObject row = Messages.BasePlayerOf(Messages.Nested(Ids.TournamentCheatDetection, p), state.FindAccount(p));
                row["noOfSwitch"] = boards.Sum(b => b.reports.Count(a => (bool)a["isPause"]));
                row["openedApps"] = openedApps(boards.SelectMany(b => b.reports));
                row["playingCategories"] = new JArray(t.players.Where(c => c.Value.Contains(p)).Select(c => c.Key));
                return row;
            }));
            connection.Send(response);
        }

        [Handles(Ids.TournamentRoundCheatRequest)]
        private void onRoundCheat(Connection connection, Account account, JObject request)
        {
            Tournament t = tournamentOf(request);
            if (t == null) return;
            int round = (int)request["roundNo"];
            JObject response = frame(connection, Ids.TournamentRoundCheatResponse);
            response["tID"] = t.tID;
            response["playerList"] = new JArray(switchedPlayers(t).Where(p => switchedBoards(t, p).Any(b => b.round == round)).Select(p =>
            {
                JObject row = Messages.BasePlayerOf(Messages.Nested(Ids.PlayerRoundCheatDetection, p), state.FindAccount(p));
                row["roundNo"] = round;
                row["isSinglePlayerList"] = false;
                row["roundCheatDetection"] = new JArray(switchedBoards(t, p).Where(b => b.round == round).Select(b =>
                {
                    JObject board = cheatBoard(Ids.RoundCheatDetection, b);
                    board["noOfSwitch"] = b.reports.Count(a => (bool)a["isPause"]);
                    board["openedApps"] = openedApps(b.reports);
                    return board;
                }));
                return row;
            }));
            connection.Send(response);
        }

        [Handles(Ids.PlayerGameDetailedCheatRequest)]
        private void onPlayerGameCheat(Connection connection, Account account, JObject request)
        {
            Tournament t = tournamentOf(request);
            if (t == null) return;
            long playerId = (long)request["selectedPlayerID"];
            int round = (int)request["roundNo"];
            JObject response = Messages.BasePlayerOf(frame(connection, Ids.PlayerGameDetailedCheatResponse), state.FindAccount(playerId));
            response["tID"] = t.tID;
            response["playerCategoryGameList"] = new JArray(switchedBoards(t, playerId).Where(b => b.round == round).Select(b =>
            {
                JObject game = cheatBoard(Ids.PlayerGameCheatDetection, b);
                game["roundNo"] = b.round;
                game["amIWhite"] = b.game.white == playerId;
                game["opponent"] = state.FindAccount(b.game.white == playerId ? b.game.black : b.game.white)?.name ?? "";
                game["result"] = b.game.gameStatus;
                game["moveTimeList"] = new JArray();
                game["appSwitchList"] = new JArray(b.reports.Select(a =>
                {
                    JObject data = Messages.Nested(Ids.AppSwitchData, -1);
                    foreach (string key in new[] { "isPause", "isMyMove", "moveNumber", "myTimeRemaining", "openedApps" }) data[key] = a[key];
                    return data;
                }));
                game["remoteAppList"] = new JArray();
                return game;
            }));
            connection.Send(response);
        }

        // A tournament board and where it stands: (tournament, category id, round, game), or null
        private (Tournament t, int category, int round, Pairing game)? tournamentBoard(long boardId)
        {
            foreach (Tournament t in state.Tournaments)
                foreach (KeyValuePair<int, List<List<Pairing>>> category in t.rounds)
                    for (int r = 0; r < category.Value.Count; r++)
                        foreach (Pairing game in category.Value[r].Where(g => g.boardId == boardId))
                            return (t, category.Key, r + 1, game);
            return null;
        }

        // A tournament game finished with a result but not played on the stand-in (the seed's): its board with no moves, from the start position
        private Board playedTournamentBoard(long boardId)
        {
            var found = tournamentBoard(boardId);
            if (found == null || found.Value.game.gameStatus <= 1) return null;
            Pairing game = found.Value.game;
            JObject template = (JObject)found.Value.t.setup["template"];
            Board board = new Board { boardId = boardId, white = new List<long> { game.white }, black = new List<long> { game.black }, template = template, initialFen = (string)template["initialFen"], ended = true,
                winnerWhite = game.gameStatus == 2 ? true : game.gameStatus == 3 ? (bool?)false : null, winType = game.winType };
            foreach (long player in board.Players) board.ratingBefore[player] = state.FindAccount(player).ratings.FirstOrDefault();
            return board;
        }

        // The tournament facts of a completed game's info (CompletedGameInfoResponse), when its board is a tournament's
        private void tournamentGameInfo(JObject response, long boardId)
        {
            var found = tournamentBoard(boardId);
            if (found == null) return;
            (Tournament t, int categoryId, int round, Pairing game) = found.Value;
            response["tID"] = t.tID;
            response["tName"] = t.setup["name"];
            response["tRoundNo"] = round;
            response["tTotalRounds"] = category(t, categoryId)["totalRounds"];
            response["tTableNo"] = game.table;
            response["tBoardNo"] = game.table;
            response["tCategoryName"] = state.Category(categoryId)["categoryName"];
            response["tStartDate"] = t.setup["startDate"];
            response["selectedTimeSlot"] = (int)((game.startTime - (long)category(t, categoryId)["roundsTime"][round - 1]) / 60000);
        }

        // A finished game played again (the arbiter at its table): unplayed again at the chosen time; the stand-in keeps no moves, so "from the same position" starts it afresh too
        [Handles(Ids.RematchRequest)]
        private void onRematch(Connection connection, Account account, JObject request)
        {
            Tournament t = tournamentOf(request);
            if (t == null) return;
            int categoryId = (int?)request["categoryID"] ?? 0, round = (int?)request["roundNo"] ?? 0;
            Pairing game = findGame(t, categoryId, round, (int?)request["tableNo"] ?? 0);
            JObject c = category(t, categoryId);
            if (game != null && c != null)
            {
                game.gameStatus = 0;
                game.startTime = (long)c["roundsTime"][round - 1] + ((long?)request["timeSlot"] ?? 0) * 60000L;
                game.whiteTime = (long?)request["whiteTime"] ?? 0;
                game.blackTime = (long?)request["blackTime"] ?? 0;
                Console.WriteLine("table " + game.table + " of round " + round + " rescheduled, clocks " + game.whiteTime / 1000 + " s and " + game.blackTime / 1000 + " s");
            }
            JObject response = frame(connection, Ids.RematchResponse);
            response["tID"] = t.tID;
            response["succeess"] = game != null;
            connection.Send(response);
            foreach (Connection l in inLobby(t.tID))
            {
                l.Send(pairingList(l, t));
                if (t.teams.Count > 0) l.Send(teams(l, t));
                l.Send(leaderboard(l, t));
            }
        }

        // Time slots: a game's slot is its minutes after its round's start (as the rows show it: PairingLink adds it to the round's time); the app counts
        // the slots' labels from TournamentInfo.startTime, so the slots' day starts at the tournament's time of day (its rounds' start) and lasts SlotDayHours
        private const int SlotDayHours = 12;

        private static int hhmm(DateTime time)
        {
            return time.Hour * 100 + time.Minute;
        }

        private long roundStart(Tournament t, Pairing game)
        {
            foreach (KeyValuePair<int, List<List<Pairing>>> c in t.rounds)
            {
                int round = c.Value.FindIndex(r => r.Contains(game));
                if (round >= 0) return (long)category(t, c.Key)["roundsTime"][round];
            }
            return game.startTime;
        }

        private int selectedTimeSlot(Tournament t, Pairing game)
        {
            return (int)((game.startTime - roundStart(t, game)) / 60000);
        }

        // The earliest slot a change may ask for: an hour from now (TournamentInfo.timeSlotChangeBefore) counted on the player's round start, as HHMM of the slots' day
        [Handles(Ids.AvailableTimeSlotRequest)]
        private void onAvailableTimeSlots(Connection connection, Account account, JObject request)
        {
            Tournament t = tournamentOf(request);
            if (t == null) return;
            Pairing game = t.Games.FirstOrDefault(g => g.gameStatus == 0 && (g.white == account.playerId || g.black == account.playerId));
            int minutes = game == null ? 0 : (int)Math.Max(0, (State.EpochMs(State.IndiaNow.AddMinutes(60)) - roundStart(t, game) + 59999) / 60000);
            JObject response = frame(connection, Ids.AvailableTimeSlotResponse);
            response["tID"] = t.tID;
            response["startTime"] = hhmm(startOf(t).AddMinutes(minutes));
            connection.Send(response);
        }

        [Handles(Ids.GetTimeslotChangeRequestReasons)]
        private void onTimeslotChangeReasons(Connection connection, Account account, JObject request)
        {
            JObject response = frame(connection, Ids.TimeslotChangeRequestReasonList);
            response["tID"] = request["tID"];
            response["reasonList"] = state.Seed["timeslotChangeReasons"].DeepClone();
            connection.Send(response);
        }

        // A player asks the opponent for other slots: kept on the game and relayed to the opponent
        [Handles(Ids.TimeSlotChangeRequest)]
        private void onTimeSlotChange(Connection connection, Account account, JObject request)
        {
            Tournament t = tournamentOf(request);
            Pairing game = t == null ? null : findGame(t, (int?)request["categoryID"] ?? 0, (int?)request["currentRound"] ?? 0, (int?)request["tableNumber"] ?? 0);
            if (game == null || (game.white != account.playerId && game.black != account.playerId)) return;
            game.requestedPlayer = account.playerId;
            game.requestedSlots = (request["requestedSlotList"] ?? new JArray()).Select(x => (int)x).ToList();
            game.requestReason = (string)request["requestReason"] ?? "";
            foreach (Connection c in connectionsOf(game.white == account.playerId ? game.black : game.white))
            {
                JObject relay = (JObject)request.DeepClone();
                relay["requestedPlayerID"] = account.playerId;
                c.Send(relay);
            }
        }

        // The opponent answers: an accepted slot becomes the game's time; the answer goes back to the one who asked
        [Handles(Ids.TimeSlotChangeResponse)]
        private void onTimeSlotChangeAnswer(Connection connection, Account account, JObject response)
        {
            Tournament t = tournamentOf(response);
            Pairing game = t == null ? null : findGame(t, (int?)response["categoryID"] ?? 0, (int?)response["currentRound"] ?? 0, (int?)response["tableNumber"] ?? 0);
            if (game == null || game.requestedPlayer == 0 || game.requestedPlayer == account.playerId) return;
            long asker = game.requestedPlayer;
            if ((bool?)response["accept"] ?? false)
            {
                game.startTime = roundStart(t, game) + ((int?)response["selectedSlot"] ?? 0) * 60000L;
            }
            game.requestedPlayer = 0;
            game.requestedSlots = new List<int>();
            game.requestReason = "";
            foreach (Connection c in connectionsOf(asker))
            {
                c.Send((JObject)response.DeepClone());
            }
            foreach (Connection l in inLobby(t.tID))
            {
                l.Send(pairingList(l, t));
            }
        }

        [Handles(Ids.CancelTimeSlotRequest)]
        private void onCancelTimeSlot(Connection connection, Account account, JObject request)
        {
            Tournament t = tournamentOf(request);
            Pairing game = t == null ? null : findGame(t, (int?)request["categoryID"] ?? 0, (int?)request["currentRound"] ?? 0, (int?)request["tableNumber"] ?? 0);
            if (game == null || game.requestedPlayer != account.playerId) return;
            game.requestedPlayer = 0;
            game.requestedSlots = new List<int>();
            game.requestReason = "";
            foreach (Connection l in inLobby(t.tID).Union(new[] { connection }))
            {
                l.Send(pairingList(l, t));
            }
        }
}
}
