// Stand-in for the chess academy game server: games (start, moves relayed, clocks, draw, resign, chat, watchers, game end), judged with the app's ChessMoveUtils
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Newtonsoft.Json.Linq;

namespace ServerStandIn
{
    public static partial class Ids
    {
        public const int GameStart = 1400001;
        public const int BoardSetup = 1400002;
        public const int PlayerList = 1400003;
        public const int PlayerGame = 1400004;
        public const int CurrentBoardState = 1400005;
        public const int MakeMoveRequest = 1400006;
        public const int MakeMoveResponse = 1400007;
        public const int GameEndRequest = 1400008;
        public const int GameEndResponse = 1400009;
        public const int SendGameChat = 1400012;
        public const int GameChatList = 1400013;
        public const int GameChat = 1400014;
        public const int GameEnd = 1400017;
        public const int PlayerJoin = 1400018;
        public const int LobbyRequest = 1400019;
        public const int LobbyResponse = 1400020;
        public const int WatchWar = 1400022;
        public const int UnwatchWar = 1400023;
        public const int TimeSync = 1400025;
        public const int SendAvailabilityType = 1100037;
    }

    // A game on a board: two teams, the moves so far, the clocks, and who watches
    public class Board
    {
        public const long WhiteTeamId = 1, BlackTeamId = 2;
        public long boardId;
        public List<long> white, black;
        public JObject template;
        public string initialFen;
        public bool isRated;
        public War war;
        public List<string> moves = new List<string>();
        public List<long> moveTimes = new List<long>();
        public long whiteTime, blackTime;
        public long turnStarted;
        public List<long> watchers = new List<long>();
        public List<JObject> chats = new List<JObject>();
        public long drawOfferTeam;
        public bool ended;
        public bool paused; // an arbiter is called to the board (Arbiter.cs)
        public bool? winnerWhite;
        public int winType;
        public string endDate = "";
        public Dictionary<long, int> ratingBefore = new Dictionary<long, int>();
        public int ratingChange;

        public string Fen { get { return FenAfter(moves.Count); } }
        public bool WhiteToMove { get { return ChessMoveUtils.ParseFEN(Fen).whiteToMove; } }
        public long Increment { get { return (long?)template["incrementTime"] ?? 0; } }
        public int ComputerLevel { get { return (int?)template["computerLevel"] ?? 0; } }

        // The position after the first count moves
        public string FenAfter(int count)
        {
            string last = ChessMoveUtils.GetFenList(initialFen, string.Join(" ", moves.Take(count)), false).LastOrDefault();
            return last == null ? initialFen : ChessMoveUtils.GetFenAfter(last);
        }

        public IEnumerable<long> Players { get { return white.Concat(black); } }

        // The clock of the side to move runs from the start of its turn
        public long TimeLeft(bool ofWhite)
        {
            long time = ofWhite ? whiteTime : blackTime;
            return ended || paused || ofWhite != WhiteToMove ? time : time - (State.Now - turnStarted);
        }
    }

    public partial class State
    {
        public readonly List<Board> Boards = new List<Board>();
    }

    public static partial class Messages
    {
        public static JObject PlayerGame(Account account, long boardId)
        {
            JObject player = BasePlayer(Nested(Ids.PlayerGame, account.playerId), account);
            player["boardId"] = boardId;
            return player;
        }
    }

    public partial class GameServer
    {
        private Timer clockTimer;

        /// <summary>Starts a game between two teams of players on the template's time (wars, tournaments and coaching start theirs here).</summary>
        public Board StartGame(List<long> white, List<long> black, JObject template, string initialFen, bool isRated, War war = null)
        {
            Board board = new Board
            {
                boardId = state.Boards.Count + 1,
                white = white.ToList(),
                black = black.ToList(),
                template = template,
                initialFen = string.IsNullOrEmpty(initialFen) ? (string)template["initialFen"] : initialFen,
                isRated = isRated,
                war = war,
                whiteTime = (long?)template["duration"] ?? 0,
                blackTime = (long?)template["duration"] ?? 0,
                turnStarted = State.Now
            };
            if (string.IsNullOrEmpty(board.initialFen))
            {
                board.initialFen = ChessMoveUtils.ToFEN(ChessMoveUtils.ParseFEN(null));
            }
            state.Boards.Add(board);
            startClocks();
            foreach (long playerId in board.Players)
            {
                foreach (Connection connection in connectionsOf(playerId))
                {
                    sendGame(connection, board);
                }
            }
            playComputer(board);
            return board;
        }

        // What a player or a watcher gets on joining the board: GameStart, BoardSetup, PlayerList, CurrentBoardState, GameChatList
        private void sendGame(Connection connection, Board board)
        {
            long playerId = connection.Account.playerId;
            bool isWhite = !board.black.Contains(playerId);
            List<long> myTeam = isWhite ? board.white : board.black;

            JObject start = frame(connection, Ids.GameStart);
            start["boardId"] = board.boardId;
            start["gameType"] = board.template["gameType"];
            start["computerLevel"] = board.ComputerLevel;
            start["maxPlayersInMyTeam"] = Math.Max(1, myTeam.Contains(playerId) ? myTeam.Count : 1);
            start["name"] = board.template["name"] ?? "";
            connection.Send(start);

            JObject setup = frame(connection, Ids.BoardSetup);
            setup["boardId"] = board.boardId;
            setup["initialFen"] = board.initialFen;
            setup["gameVariation"] = board.template["gameVariation"] ?? 1;
            setup["gameSubVariation"] = board.template["gameSubVariation"];
            setup["gameTime"] = board.template["duration"];
            setup["incrementTime"] = board.Increment;
            setup["isMyColorWhite"] = isWhite;
            setup["amIActive"] = board.Players.Contains(playerId);
            setup["isMoveTimeConsidered"] = board.template["isMoveTimeConsidered"] ?? false;
            setup["isPremoveEnabled"] = true;
            connection.Send(setup);
            sendTournamentGameInfo(connection, board);

            JObject players = frame(connection, Ids.PlayerList);
            players["boardId"] = board.boardId;
            players["whiteTeamId"] = Board.WhiteTeamId;
            players["whiteTeamPlayers"] = new JArray(board.white.Select(state.FindAccount).Select(a => Messages.PlayerGame(a, board.boardId)));
            players["blackTeamId"] = Board.BlackTeamId;
            players["blackTeamPlayers"] = new JArray(board.black.Select(state.FindAccount).Select(a => Messages.PlayerGame(a, board.boardId)));
            players["showPlayerPersonalData"] = true;
            connection.Send(players);

            JObject current = frame(connection, Ids.CurrentBoardState);
            current["boardId"] = board.boardId;
            current["moveList"] = string.Join(" ", board.moves);
            current["whiteTimeRemaining"] = board.TimeLeft(true);
            current["blackTimeRemaining"] = board.TimeLeft(false);
            connection.Send(current);

            JObject chats = frame(connection, Ids.GameChatList);
            chats["boardId"] = board.boardId;
            chats["chatList"] = new JArray(board.chats.Where(c => seesChat(board, c, playerId)));
            connection.Send(chats);
            sendTournamentGame(connection, board);
        }

        // The board's players and watchers online, each message framed for them
        private void sendToBoard(Board board, Func<Connection, JObject> message, IEnumerable<long> only = null)
        {
            foreach (Connection connection in (only ?? board.Players.Concat(board.watchers)).Distinct().SelectMany(connectionsOf))
            {
                connection.Send(message(connection));
            }
        }

        // A copy of the message for one connection: its player and session
        private static JObject framed(JObject message, Connection connection)
        {
            JObject copy = (JObject)message.DeepClone();
            copy["playerId"] = connection.Account.playerId;
            copy["sessionId"] = connection.SessionId;
            return copy;
        }

        private Board playingBoard(Connection connection, Account account, JObject message)
        {
            long boardId = (long?)message["boardId"] ?? 0;
            Board board = state.Boards.FirstOrDefault(b => b.boardId == boardId && !b.ended && b.Players.Contains(account.playerId));
            if (board == null)
            {
                Console.WriteLine("#" + connection.Number + " player " + account.playerId + " plays no running game on board " + boardId);
            }
            return board;
        }

        [Handles(Ids.MakeMoveRequest)]
        private void onMakeMove(Connection connection, Account account, JObject message)
        {
            Board board = playingBoard(connection, account, message);
            if (board == null)
            {
                return;
            }
            bool myTurn = (board.WhiteToMove ? board.white : board.black).Contains(account.playerId);
            string moveName = myTurn ? ChessMoveUtils.FindMoveName(ChessMoveUtils.ParseFEN(board.Fen), (string)message["moveName"]) : null;
            if (moveName == null || !ChessMoveUtils.GetLegalMoves(board.Fen).Contains(moveName))
            {
                JObject invalid = frame(connection, Ids.MakeMoveResponse);
                invalid["boardId"] = board.boardId;
                invalid["teamId"] = message["teamId"] ?? 0;
                invalid["moveName"] = "INVALID";
                invalid["whiteTimeRemaining"] = board.TimeLeft(true);
                invalid["blackTimeRemaining"] = board.TimeLeft(false);
                connection.Send(invalid);
                return;
            }
            playMove(board, moveName);
        }

        private void playMove(Board board, string moveName)
        {
            bool white = board.WhiteToMove;
            long spent = State.Now - board.turnStarted;
            if (white)
            {
                board.whiteTime = board.whiteTime - spent + board.Increment;
            }
            else
            {
                board.blackTime = board.blackTime - spent + board.Increment;
            }
            board.moves.Add(moveName);
            board.moveTimes.Add(spent);
            board.turnStarted = State.Now;
            board.drawOfferTeam = 0;
            sendToBoard(board, c =>
            {
                JObject response = frame(c, Ids.MakeMoveResponse);
                response["boardId"] = board.boardId;
                response["teamId"] = white ? Board.WhiteTeamId : Board.BlackTeamId;
                response["moveName"] = moveName;
                response["whiteTimeRemaining"] = board.whiteTime;
                response["blackTimeRemaining"] = board.blackTime;
                return response;
            });
            teamMovePlayed(board);

            // No legal move left: mate if the side to move is in check, else stalemate
            ChessMoveUtils.Position position = ChessMoveUtils.ParseFEN(board.Fen);
            if (ChessMoveUtils.GetLegalMoves(position).Count == 0)
            {
                bool mate = ChessMoveUtils.IsInCheck(position, position.whiteToMove);
                endGame(board, mate ? (bool?)white : null, mate ? 1 : 4);
                return;
            }
            playComputer(board);
        }

        // The computer plays its side's first legal move, a little after the player's
        private void playComputer(Board board)
        {
            bool computerToMove = board.ComputerLevel > 0 && !board.ended && (board.WhiteToMove ? board.white : board.black).Count == 0;
            if (computerToMove)
            {
                int moveCount = board.moves.Count;
                new Timer(_ =>
                {
                    lock (state)
                    {
                        if (!board.ended && board.moves.Count == moveCount)
                        {
                            playMove(board, ChessMoveUtils.GetLegalMoves(board.Fen)[0]);
                        }
                    }
                }, null, 500, Timeout.Infinite);
            }
        }

        // The clocks of all boards tick once a second, from the first game on
        private void startClocks()
        {
            if (clockTimer == null)
            {
                clockTimer = new Timer(_ => { lock (state) { tickClocks(); } }, null, 1000, 1000);
            }
        }

        // Each second: a flag that fell ends its game; every ten, the clocks go out to the players
        private void tickClocks()
        {
            foreach (Board board in state.Boards.Where(b => !b.ended).ToList())
            {
                bool white = board.WhiteToMove;
                if (board.TimeLeft(white) <= 0)
                {
                    (white ? ref board.whiteTime : ref board.blackTime) = 0;
                    endGame(board, !white, 3);
                }
                else if ((State.Now - board.turnStarted) / 1000 % 10 == 9)
                {
                    sendTimeSync(board);
                }
            }
        }

        // The clocks as they stand, to the board
        private void sendTimeSync(Board board)
        {
            sendToBoard(board, c =>
            {
                JObject sync = frame(c, Ids.TimeSync);
                sync["boardId"] = board.boardId;
                sync["isWhiteToPlay"] = board.WhiteToMove;
                sync["whiteTimeRemaining"] = board.TimeLeft(true);
                sync["blackTimeRemaining"] = board.TimeLeft(false);
                return sync;
            });
        }

        [Handles(Ids.GameEndRequest)]
        private void onGameEndRequest(Connection connection, Account account, JObject message)
        {
            Board board = playingBoard(connection, account, message);
            if (board == null)
            {
                return;
            }
            bool white = board.white.Contains(account.playerId);
            if (((int?)message["requestType"] ?? 0) == 2)
            {
                endGame(board, !white, 2); // resigned
                return;
            }
            offerDraw(board, white);
        }

        // A draw offered to the other side: a player alone answers it, a team votes on it (TeamPlay.cs)
        private void offerDraw(Board board, bool white)
        {
            if ((white ? board.black : board.white).Count > 1)
            {
                offerTeamDraw(board, white);
                return;
            }
            board.drawOfferTeam = white ? Board.WhiteTeamId : Board.BlackTeamId;
            sendToBoard(board, c =>
            {
                JObject request = frame(c, Ids.GameEndRequest);
                request["boardId"] = board.boardId;
                request["teamId"] = board.drawOfferTeam;
                request["requestType"] = 1;
                return request;
            }, white ? board.black : board.white);
        }

        [Handles(Ids.GameEndResponse)]
        private void onGameEndResponse(Connection connection, Account account, JObject message)
        {
            Board board = playingBoard(connection, account, message);
            bool white = board != null && board.white.Contains(account.playerId);
            if (board == null || board.drawOfferTeam != (white ? Board.BlackTeamId : Board.WhiteTeamId))
            {
                return;
            }
            board.drawOfferTeam = 0;
            if ((bool?)message["acceptType"] ?? false)
            {
                endGame(board, null, 5); // agreed
                return;
            }
            sendToBoard(board, c =>
            {
                JObject response = frame(c, Ids.GameEndResponse);
                response["boardId"] = board.boardId;
                response["teamId"] = white ? Board.WhiteTeamId : Board.BlackTeamId;
                response["acceptType"] = false;
                return response;
            }, white ? board.black : board.white);
        }

        // The end of a game: a plain ±10 to each player of a rated game, GameEnd to the board, the war's link completed
        private void endGame(Board board, bool? winnerWhite, int winType)
        {
            board.ended = true;
            board.winnerWhite = winnerWhite;
            board.winType = winType;
            board.endDate = DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss");
            board.ratingChange = board.isRated && winnerWhite != null ? 10 : 0;
            foreach (Account player in board.Players.Select(state.FindAccount))
            {
                board.ratingBefore[player.playerId] = player.ratings.FirstOrDefault();
                if (board.ratingChange > 0 && player.ratings.Count > 0)
                {
                    player.ratings[0] += board.white.Contains(player.playerId) == winnerWhite ? board.ratingChange : -board.ratingChange;
                }
            }
            sendToBoard(board, c => gameEnd(frame(c, Ids.GameEnd), board));
            if (board.war != null)
            {
                endWar(board.war, board);
            }
        }

        private static JObject gameEnd(JObject message, Board board)
        {
            message["boardId"] = board.boardId;
            message["winnerId"] = board.winnerWhite == null ? 0 : board.winnerWhite.Value ? Board.WhiteTeamId : Board.BlackTeamId;
            message["winState"] = board.winnerWhite == null ? 2 : 1;
            message["gameStatus"] = board.winnerWhite == null ? 4 : board.winnerWhite.Value ? 2 : 3;
            message["winType"] = board.winType;
            message["winnerTeamRating"] = board.ratingChange;
            message["loserTeamRating"] = -board.ratingChange;
            message["gameEndDate"] = board.endDate;
            message["moveTimeList"] = new JArray(board.moveTimes);
            return message;
        }

        [Handles(Ids.SendGameChat)]
        private void onSendGameChat(Connection connection, Account account, JObject message)
        {
            long boardId = (long?)message["boardId"] ?? 0;
            Board board = state.Boards.FirstOrDefault(b => b.boardId == boardId && b.Players.Concat(b.watchers).Contains(account.playerId));
            string text = (string)message["chatMessage"] ?? "";
            if (board == null || text.Trim().Length == 0)
            {
                return;
            }
            if (((long?)message["teamId"] ?? 0) != 0 && board.Players.Contains(account.playerId))
            {
                addTeamChat(board, account, teamIdOf(board, account.playerId), GameChatType.SimpleChat, text); // a line to my team (TeamPlay.cs)
            }
            else
            {
                addGameChat(board, account, 1, text, message["teamId"] ?? 0, message["replyChatId"] ?? 0);
            }
        }

        // Away (on vacation for a number of seconds) or back: a line of that type on each running game of the player
        [Handles(Ids.SendAvailabilityType)]
        private void onSendAvailabilityType(Connection connection, Account account, JObject message)
        {
            bool back = ((int?)message["availabilityType"] ?? 1) == 1;
            foreach (Board board in state.Boards.Where(b => !b.ended && b.Players.Contains(account.playerId)).ToList())
            {
                addGameChat(board, account, back ? 7 : 8, back ? "I am back" : "On vacation for " + ((long?)message["duration"] ?? 0) / 86400 + " days", 0, 0);
            }
        }

        // A line of the board's chat, to the players and watchers online (or only to those given)
        private JObject addGameChat(Board board, Account account, int chatType, string text, JToken teamId, JToken replyChatId, Action<JObject> fill = null, IEnumerable<long> only = null)
        {
            JObject chat = Messages.Nested(Ids.GameChat, -1);
            chat["boardId"] = board.boardId;
            chat["chatId"] = board.chats.Count + 1;
            chat["teamId"] = teamId;
            chat["chatType"] = chatType;
            chat["chatOwner"] = Messages.PlayerGame(account, board.boardId);
            chat["chatMessage"] = text;
            chat["votedPlayers"] = new JArray();
            chat["replyChatId"] = replyChatId;
            chat["sentTime"] = State.Now;
            fill?.Invoke(chat);
            board.chats.Add(chat);
            sendToBoard(board, c => framed(chat, c), only);
            return chat;
        }

        [Handles(Ids.PlayerJoin)]
        private void onPlayerJoin(Connection connection, Account account, JObject message)
        {
            long boardId = (long?)message["boardId"] ?? 0;
            Board board = state.Boards.FirstOrDefault(b => b.boardId == boardId && b.Players.Contains(account.playerId));
            if (board != null)
            {
                sendGame(connection, board);
            }
        }

        [Handles(Ids.WatchWar)]
        private void onWatchWar(Connection connection, Account account, JObject message)
        {
            long boardId = (long?)message["boardId"] ?? 0;
            Board board = state.Boards.FirstOrDefault(b => b.boardId == boardId);
            if (board == null)
            {
                return;
            }
            if (!board.watchers.Contains(account.playerId) && !board.Players.Contains(account.playerId))
            {
                board.watchers.Add(account.playerId);
            }
            sendGame(connection, board);
        }

        [Handles(Ids.UnwatchWar)]
        [Handles(Ids.LobbyRequest)]
        private void onLeaveBoard(Connection connection, Account account, JObject message)
        {
            long boardId = (long?)message["boardId"] ?? 0;
            Board board = state.Boards.FirstOrDefault(b => b.boardId == boardId);
            if (board != null && !board.ended && board.Players.Contains(account.playerId))
            {
                endGame(board, !board.white.Contains(account.playerId), 2); // leaving a running game resigns it
            }
            board?.watchers.Remove(account.playerId);
            JObject response = frame(connection, Ids.LobbyResponse);
            response["boardId"] = boardId;
            response["success"] = true;
            connection.Send(response);
        }

        [Handles(Ids.CompletedGameInfoRequest)]
        private void onCompletedGameInfo(Connection connection, Account account, JObject message)
        {
            long boardId = (long?)message["boardId"] ?? 0;
            Board board = state.Boards.FirstOrDefault(b => b.boardId == boardId && b.ended) ?? playedTournamentBoard(boardId);
            if (board == null)
            {
                Console.WriteLine("#" + connection.Number + " no completed game on board " + boardId);
                return;
            }
            JObject response = gameEnd(frame(connection, Ids.CompletedGameInfoResponse), board);
            response["moveList"] = string.Join(" ", board.moves);
            response["whiteTeamId"] = Board.WhiteTeamId;
            response["whiteTeamPlayers"] = new JArray(board.white.Select(state.FindAccount).Select(Messages.PlayerGameLobby));
            response["blackTeamId"] = Board.BlackTeamId;
            response["blackTeamPlayers"] = new JArray(board.black.Select(state.FindAccount).Select(Messages.PlayerGameLobby));
            foreach (JObject player in ((JArray)response["whiteTeamPlayers"]).Concat((JArray)response["blackTeamPlayers"]))
            {
                player["rating"] = board.ratingBefore[(long)player["playerId"]];
            }
            response["gameTime"] = board.template["duration"];
            response["incrementTime"] = board.Increment;
            response["isMoveTimeConsidered"] = board.template["isMoveTimeConsidered"] ?? false;
            response["gameType"] = board.template["gameType"];
            response["gameVariation"] = board.template["gameVariation"] ?? 1;
            response["gameSubVariation"] = board.template["gameSubVariation"];
            response["maxPlayersInMyTeam"] = Math.Max(board.white.Count, board.black.Count);
            response["isMyColorWhite"] = !board.black.Contains(account.playerId);
            response["initialFen"] = board.initialFen;
            response["chatList"] = new JArray(board.chats).ToString(Newtonsoft.Json.Formatting.None);
            response["computerLevel"] = board.ComputerLevel;
            tournamentGameInfo(response, boardId);
            connection.Send(response);
        }
    }
}

// The square names of the app's GameConstants, which its ChessMoveUtils reads
internal static class GameConstants
{
    public static readonly string[] ROW_NAMES = { "1", "2", "3", "4", "5", "6", "7", "8" };
    public static readonly string[] COLUMN_NAMES = { "a", "b", "c", "d", "e", "f", "g", "h" };
}
