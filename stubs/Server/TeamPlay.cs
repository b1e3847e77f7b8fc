// Stand-in for the chess academy game server: team games (a team's own chat, move suggestions, draw and resign proposals, the team's votes: a majority acts)
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace ServerStandIn
{
    public static partial class Ids
    {
        public const int SendMoveSuggestion = 1400010;
        public const int SendGameEndSuggestion = 1400011;
        public const int ChatVoteRequest = 1400015;
        public const int ChatVoteResponse = 1400016;
    }

    // The app's MessageDataConstants.GameChatType
    public enum GameChatType
    {
        SimpleChat,
        CustomChat,
        Suggestion,
        MoveDisplay,
        Draw,
        DrawAccept,
        Resign,
        Available,
        OnVacation
    }

    public partial class GameServer
    {
        private static long teamIdOf(Board board, long playerId)
        {
            return board.white.Contains(playerId) ? Board.WhiteTeamId : Board.BlackTeamId;
        }

        private static List<long> team(Board board, long teamId)
        {
            return teamId == Board.WhiteTeamId ? board.white : board.black;
        }

        // A team's own lines stay within it; the lines to all (custom chat, availability) have no team or are custom chats
        private static bool seesChat(Board board, JObject chat, long playerId)
        {
            long teamId = (long?)chat["teamId"] ?? 0;
            return teamId == 0 || (int?)chat["chatType"] == (int)GameChatType.CustomChat || team(board, teamId).Contains(playerId);
        }

        // A line for one team's players only
        private JObject addTeamChat(Board board, Account owner, long teamId, GameChatType chatType, string text, Action<JObject> fill = null)
        {
            return addGameChat(board, owner, (int)chatType, text, teamId, 0, chat =>
            {
                chat["canVote"] = false;
                fill?.Invoke(chat);
            }, team(board, teamId));
        }

        // A proposal the team votes on
        private JObject addVoteChat(Board board, Account owner, long teamId, GameChatType chatType, string text, Action<JObject> fill = null)
        {
            return addTeamChat(board, owner, teamId, chatType, text, chat =>
            {
                chat["canVote"] = true;
                fill?.Invoke(chat);
            });
        }

        [Handles(Ids.SendMoveSuggestion)]
        private void onSendMoveSuggestion(Connection connection, Account account, JObject message)
        {
            Board board = playingBoard(connection, account, message);
            if (board == null)
            {
                return;
            }
            addVoteChat(board, account, teamIdOf(board, account.playerId), GameChatType.Suggestion, "", chat =>
            {
                chat["moveNames"] = message["moveNames"] ?? "";
                chat["moveNotations"] = message["moveNotations"] ?? "";
                chat["startingMoveNumber"] = message["startingMoveNumber"] ?? 0;
                chat["isWhiteMove"] = message["isWhiteMove"] ?? true;
                chat["replyChatId"] = message["replyChatId"] ?? 0;
                chat["canVote"] = (bool?)message["canVote"] ?? true;
            });
        }

        // endType as GameEndRequest's requestType: 1 a draw, 2 resign
        [Handles(Ids.SendGameEndSuggestion)]
        private void onSendGameEndSuggestion(Connection connection, Account account, JObject message)
        {
            Board board = playingBoard(connection, account, message);
            if (board == null)
            {
                return;
            }
            bool resign = ((int?)message["endType"] ?? 0) == 2;
            addVoteChat(board, account, teamIdOf(board, account.playerId), resign ? GameChatType.Resign : GameChatType.Draw,
                resign ? "Let us resign this game." : "Let us offer a draw.");
        }

        [Handles(Ids.ChatVoteRequest)]
        private void onChatVote(Connection connection, Account account, JObject message)
        {
            Board board = playingBoard(connection, account, message);
            long teamId = board == null ? 0 : teamIdOf(board, account.playerId);
            int chatId = (int?)message["chatId"] ?? 0;
            JObject chat = board?.chats.FirstOrDefault(c => (int)c["chatId"] == chatId && (long)c["teamId"] == teamId && ((bool?)c["canVote"] ?? false));
            if (chat == null)
            {
                Console.WriteLine("#" + connection.Number + " no open vote " + chatId + " for player " + account.playerId);
                return;
            }
            JArray voted = (JArray)chat["votedPlayers"];
            voted.Where(p => (long)p == account.playerId).ToList().ForEach(p => p.Remove());
            if ((bool?)message["vote"] ?? false)
            {
                voted.Add(account.playerId);
            }
            sendToBoard(board, c =>
            {
                JObject response = frame(c, Ids.ChatVoteResponse);
                response["boardId"] = board.boardId;
                response["chatId"] = chatId;
                response["votedPlayers"] = voted.DeepClone();
                return response;
            }, team(board, teamId));
            if (voted.Count * 2 > team(board, teamId).Count)
            {
                carryOut(board, teamId, chat);
            }
        }

        // What the team's majority chose
        private void carryOut(Board board, long teamId, JObject chat)
        {
            bool white = teamId == Board.WhiteTeamId;
            switch ((GameChatType)(int)chat["chatType"])
            {
                case GameChatType.Suggestion:
                    string first = ((string)chat["moveNames"] ?? "").Split(' ')[0];
                    string moveName = board.WhiteToMove == white ? ChessMoveUtils.FindMoveName(ChessMoveUtils.ParseFEN(board.Fen), first) : null;
                    if (moveName != null && ChessMoveUtils.GetLegalMoves(board.Fen).Contains(moveName))
                    {
                        playMove(board, moveName);
                    }
                    break;
                case GameChatType.Resign:
                    endGame(board, !white, 2);
                    break;
                case GameChatType.DrawAccept:
                    if (board.drawOfferTeam == (white ? Board.BlackTeamId : Board.WhiteTeamId))
                    {
                        endGame(board, null, 5); // agreed
                    }
                    break;
                case GameChatType.Draw:
                    chat["canVote"] = false;
                    offerDraw(board, white);
                    break;
            }
        }

        // A draw offered to a team of several players: they vote on it
        private void offerTeamDraw(Board board, bool byWhite)
        {
            board.drawOfferTeam = byWhite ? Board.WhiteTeamId : Board.BlackTeamId;
            long otherTeamId = byWhite ? Board.BlackTeamId : Board.WhiteTeamId;
            addVoteChat(board, state.FindAccount(team(board, board.drawOfferTeam)[0]), otherTeamId, GameChatType.DrawAccept, "offers a draw. Accept it?");
        }

        // After each move: the open votes lapse, and each team of several players gets the move as a line of its chat
        private void teamMovePlayed(Board board)
        {
            foreach (JObject chat in board.chats)
            {
                chat["canVote"] = false;
            }
            int before = board.moves.Count - 1;
            string fen = board.FenAfter(before);
            ChessMoveUtils.Position position = ChessMoveUtils.ParseFEN(fen);
            string moveName = board.moves[before];
            foreach (long teamId in new[] { Board.WhiteTeamId, Board.BlackTeamId }.Where(t => team(board, t).Count > 1))
            {
                addTeamChat(board, state.FindAccount(team(board, teamId)[0]), teamId, GameChatType.MoveDisplay, "", chat =>
                {
                    chat["moveNames"] = moveName;
                    chat["moveNotations"] = ChessMoveUtils.GetNotation(position, moveName);
                    chat["startingMoveNumber"] = (before + 1) / 2;
                    chat["isWhiteMove"] = position.whiteToMove;
                });
            }
        }
    }
}
