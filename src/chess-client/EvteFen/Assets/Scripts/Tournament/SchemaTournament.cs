/*
 * Declares the tournament message schema: requests, responses and the nested records they carry.
 * Larger payloads are built from smaller ones. A lobby or result response embeds TournamentItem
 * and TournamentInfo, pairing and leaderboard responses group PairingItem or TournamentPlayer
 * lists by category, and setup messages nest TournamentType with its categories and prizes. Every
 * constructor passes -1, 1 and an empty string to its base class, followed by a last number that
 * is different for each class. TournamentInfo adds the only computed property and TournamentType
 * the only constant; every other member is a plain auto-property.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Messages
{
    /// <summary>
    /// One tournament as shown in listings, and also embedded in lobby, result and item-info
    /// messages. startDate and endDate are plain strings, while startsIn, endsIn and
    /// registerClosesAt are longs; nothing here converts between the two forms.
    /// </summary>
    public class TournamentItem : BaseMessage
    {
        public long tID { get; set; }
        public string name { get; set; }
        public string startDate { get; set; }
        public string endDate { get; set; }
        public long startsIn { get; set; }
        public long endsIn { get; set; }
        public int maxReg { get; set; }
        public int regCount { get; set; }
        /// <summary>
        /// These are two separate lists. Nothing in this class ties an entry to a particular
        /// category or checks that both lists have the same length.
        /// </summary>
        public List<int> totalCategoryRounds { get; set; }
        public List<int> currentCategoryRound { get; set; }
        public int totalCashPrize { get; set; }
        public bool joined { get; set; }
        public TournamentGameTemplate template { get; set; }
        public bool canRegister { get; set; }
        public bool isCompleted { get; set; }
        public string registerLink { get; set; }
        public string registerLinkName { get; set; }
        public long registerClosesAt { get; set; }
        public bool isPrivate { get; set; }
        public bool isEvteFenOrganiser { get; set; }
        public int tType { get; set; }
        public List<TournamentArbiter> arbiters { get; set; }
        public int pairingType { get; set; }
        public TournamentItem() : base(-1, 1, "", 1600004) { }
    }

    /// <summary>
    /// Declares no members of its own. It reuses the fields of BaseGameTemplate and only supplies
    /// its own constructor number.
    /// </summary>
    public class TournamentGameTemplate : BaseGameTemplate
    {
        public TournamentGameTemplate() : base(-1, 1, "", 1600003) { }
    }

    /// <summary>
    /// Asks for tournaments in a month/year window. The four ints are stored as given, with no
    /// check that the from-pair comes before the to-pair.
    /// </summary>
    public class TournamentListRequest : BaseMessage
    {
        public int fromMonth { get; set; }
        public int fromYear { get; set; }
        public int toMonth { get; set; }
        public int toYear { get; set; }
        public TournamentListRequest() : base(-1, 1, "", 1600001) { }
    }

    /// <summary>
    /// Repeats the same four window fields as the request, so the window that the list covers
    /// travels with the list itself.
    /// </summary>
    public class TournamentListResponse : BaseMessage
    {
        public List<TournamentItem> itemList { get; set; }
        public int fromMonth { get; set; }
        public int fromYear { get; set; }
        public int toMonth { get; set; }
        public int toYear { get; set; }
        public TournamentListResponse() : base(-1, 1, "", 1600002) { }
    }

    public class TournamentLobbyRequest : BaseMessage
    {
        public long tID { get; set; }
        public TournamentLobbyRequest() : base(-1, 1, "", 1600006) { }
    }


    /// <summary>
    /// Combines the summary record and the detail record for one tournament in a single reply. Each
    /// of the two carries its own tID.
    /// </summary>
    public class TournamentLobbyResponse : BaseMessage
    {
        public TournamentItem tournamentItem { get; set; }
        public TournamentInfo tournamentInfo { get; set; }
        public bool enableWatchAll { get; set; }
        public bool showPlayerPersonalData { get; set; }
        public TournamentLobbyResponse() : base(-1, 1, "", 1600007) { }
    }

    /// <summary>
    /// Detail record for one tournament, sent next to TournamentItem in the lobby, result and
    /// item-info messages. startTime, endTime and slotDifference are plain ints; the class does not
    /// derive time slots from them.
    /// </summary>
    public class TournamentInfo : BaseMessage
    {
        public long tID { get; set; }
        public List<TournamentCategory> categoryList { get; set; }
        public int numOfSelTimeSlot { get; set; }
        public int timeSlotChangeBefore { get; set; }
        public int timeSlotChangeAcceptBefore { get; set; }
        public int startTime { get; set; }
        public int endTime { get; set; }
        public int slotDifference { get; set; }
        public bool showWishingVideo { get; set; }
        public bool videoEnabled { get; set; }
        public bool isStanyBDay { get; set; }
        public string resultDate { get; set; }
        public TournamentOrganiser organiser { get; set; }
        public List<TournamentOrganiser> sponsorers { get; set; }
        public string santuName { get; set; }
        /// <summary>
        /// A read-only alias that returns santuName. JsonIgnore keeps Newtonsoft.Json from writing
        /// it as a second key holding the same value. Because it has no setter, it cannot be filled
        /// from a payload either.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore] public string garreviaName { get { return santuName; } }
        public string stanyName { get; set; }
        /// <summary>
        /// Tie-break names are kept as strings here, while each TournamentPlayer carries
        /// tieBreakValues as floats. Nothing in these classes links an entry in one list to an
        /// entry in the other.
        /// </summary>
        public List<string> tieBreaks { get; set; }
        public long walkoverTime { get; set; }
        public int appealFees { get; set; }
        public bool enableCheatDetection { get; set; }
        public int pairingColourType { get; set; }
        public int resultScoreType { get; set; }
        public bool isArbiterCallEnabled { get; set; }
        public bool isDoubleRR { get; set; }
        public int doubleRRPairingType { get; set; }
        public TournamentInfo() : base(-1, 1, "", 1600005) { }
    }

    /// <summary>
    /// Category record reused in TournamentInfo, TournamentType, the categories response and
    /// TournamentPlayer.
    /// </summary>
    public class TournamentCategory : BaseMessage
    {
        public int categoryID { get; set; }
        public string categoryName { get; set; }
        public int defaultStartTime { get; set; }
        /// <summary>
        /// Nothing checks that the number of entries in roundsTime equals totalRounds, or that
        /// currentRound stays within that count.
        /// </summary>
        public List<long> roundsTime { get; set; }
        public int totalRounds { get; set; }
        public int currentRound { get; set; }
        public int type { get; set; }
        public int condition { get; set; }
        public int value { get; set; }
        public int gender { get; set; }
        public TournamentCategory() : base(-1, 1, "", 1600025) { }
    }

    /// <summary>
    /// The same record shape serves both as the single organiser and as each entry in sponsorers.
    /// </summary>
    public class TournamentOrganiser : BaseMessage
    {
        public int id { get; set; }
        public string name { get; set; }
        public string link { get; set; }
        public string description { get; set; }
        public string personName { get; set; }
        public string designation { get; set; }
        public string extraInfo { get; set; }
        public TournamentOrganiser() : base(-1, 1, "", 1600035) { }
    }

    public class TournamentLeaderboardRequest : BaseMessage
    {
        public long tID { get; set; }
        /// <summary>
        /// A list of ints alongside the single tID. The class does not define how the entries map
        /// to categories.
        /// </summary>
        public List<int> categoryRoundNumber { get; set; }
        public TournamentLeaderboardRequest() : base(-1, 1, "", 1600015) { }
    }

    /// <summary>
    /// Groups leaderboard players by category. Each TournamentLeaderboardCategory carries its own
    /// categoryID and currentRound.
    /// </summary>
    public class TournamentLeaderboardResponse : BaseMessage
    {
        public long tID { get; set; }
        public List<TournamentLeaderboardCategory> categoryList { get; set; }
        public TournamentLeaderboardResponse() : base(-1, 1, "", 1600016) { }
    }

    public class TournamentLeaderboardCategory : BaseMessage
    {
        public int categoryID { get; set; }
        public int currentRound { get; set; }
        public List<TournamentPlayer> playerList { get; set; }

        public TournamentLeaderboardCategory() : base(-1, 1, "", 1600026) { }
    }


    /// <summary>
    /// Derives from BaseGameMessage rather than BaseMessage, so each pairing also carries whatever
    /// game fields that base class declares. It appears in pairing lists, round pairings and
    /// pairing uploads.
    /// </summary>
    public class PairingItem : BaseGameMessage
    {
        /// <summary>
        /// Both sides are lists of players, so a pairing can hold more than one player per side.
        /// Nothing here checks that the two lists have equal lengths.
        /// </summary>
        public List<TournamentPlayer> teamAPlayers { get; set; }
        public List<TournamentPlayer> teamBPlayers { get; set; }
        public int tableNumber { get; set; }
        public long gameStartsIn { get; set; }

    	/// <summary>
    	/// These time-slot fields mirror TimeSlotChangeRequest: a single chosen slot, the
    	/// requesting player's ID, the list of requested slots and a free-text reason.
    	/// </summary>
    	public int selectedTimeSlot { get; set; }
    	public long requestedPlayer { get; set; }
        public List<int> requestedTimeSlotList { get; set; }
        public string requestReason { get; set; }
        public int gameStatus { get; set; }
        public int winType { get; set; }

		/// <summary>
		/// Category and board number locate this pairing alongside tableNumber, the same keys used
		/// by the time-slot, reschedule and rematch messages.
		/// </summary>
		public int categoryID { get; set; }
		public int boardNumber { get; set; }
		public int callID { get; set; }

        public PairingItem() : base(-1, 1, "", 1600012) {}

    }

    /// <summary>
    /// Names the tournament tournamentId instead of the tID used by most other messages in this
    /// file. With no JsonProperty attribute, Newtonsoft.Json uses the property name as the key, so
    /// the two names are not interchangeable.
    /// </summary>
    public class PairingListRequest : BaseMessage
    {
        public long tournamentId { get; set; }
        /// <summary>
        /// categoryCurrentRound and categoryList are separate lists. Any matching of their entries
        /// by index is left to the sender and the receiver.
        /// </summary>
        public List<int> categoryCurrentRound { get; set; }
        public List<int> categoryList { get; set; }

        public PairingListRequest() : base(-1, 1, "", 1600010) { }
    }

    public class PairingListResponse : BaseMessage
    {
        public List<TournamentPairingCategory> categoryList { get; set; }
        public long tournamentId { get; set; }

        public PairingListResponse() : base(-1, 1, "", 1600011) { }
    }
	
    /// <summary>
    /// Pairings for one category and round, grouped inside PairingListResponse.
    /// </summary>
    public class TournamentPairingCategory : BaseMessage
    {
        public int categoryID { get; set; }
        public int currentRound { get; set; }
        public List<PairingItem> pairingList { get; set; }

        public TournamentPairingCategory() : base(-1, 1, "", 1600027) { }
    }

	/// <summary>
	/// Answers a TimeSlotChangeRequest using the same tID, table, round, category and board keys.
	/// The reply picks one slot through selectedSlot, whereas the request offers a list.
	/// </summary>
	public class TimeSlotChangeResponse : BaseMessage
	{
		public long tID { get; set; }
		public int tableNumber { get; set; }
		public int currentRound { get; set; }
		public int selectedSlot { get; set; }
		public long respondedPlayerID { get; set; }
		public bool accept { get; set; }
		public int categoryID { get; set; }
		public int boardNumber { get; set; }
        public string rejectReason { get; set; }
        public TimeSlotChangeResponse() : base(-1, 1, "", 1600023) { }
	}

	/// <summary>
	/// Prize table for one tournament, split into one PrizeCategory per categoryID.
	/// </summary>
	public class TournamentPrizeInfoList : BaseMessage
	{
		public long tID { get; set; }
		public List<PrizeCategory> prizeCategoryList { get; set; }
		public TournamentPrizeInfoList() : base(-1, 1, "", 1600017) { }
	}
	
	public class PrizeCategory : BaseMessage
	{
		public int categoryID { get; set; }
		public string prizeListName { get; set; }
		public List<PrizeItem> prizeList { get; set; }
		public PrizeCategory() : base(-1, 1, "", 1600018) { }
	}
	
	/// <summary>
	/// One prize position. A cash amount, trophy and certificate flags and goodies can all be set
	/// at once, and player holds the winner when known.
	/// </summary>
	public class PrizeItem : BaseMessage
	{
		public int position { get; set; }
		public int cashPrize { get; set; }
		public bool trophy { get; set; }
		public bool certificate { get; set; }
		public string goodiesName { get; set; }
		public string goodiesImage { get; set; }
		public TournamentPlayer player { get; set; }
		public PrizeItem() : base(-1, 1, "", 1600019) { }
	}


	public class TimeSlot : BaseMessage
	{
		public int slotID { get; set; }
		public string slotName { get; set; }
		public TimeSlot() : base(-1, 1, "", 1600009) { }
	}

	/// <summary>
	/// Proposes several candidate slots through requestedSlotList, together with a free-text
	/// reason. The table, round, category and board fields identify which game is meant.
	/// </summary>
	public class TimeSlotChangeRequest : BaseMessage
	{
		public long tID { get; set; }
		public int tableNumber { get; set; }
		public int currentRound { get; set; }
		public List<int> requestedSlotList { get; set; }
		public long requestedPlayerID { get; set; }
		public int categoryID { get; set; }
		public int boardNumber { get; set; }
        public string requestReason { get; set; }
		public TimeSlotChangeRequest() : base(-1, 1, "", 1600022) { }
	}
	
	/// <summary>
	/// A full result bundle: tID appears at the top level and again inside tournamentItem and
	/// tournamentInfo, and nothing keeps these copies equal.
	/// </summary>
	public class TournamentResultResponse : BaseMessage
	{
		public long tID { get; set; }
		public TournamentItem tournamentItem { get; set; }
		public TournamentInfo tournamentInfo { get; set; }
		public List<PrizeCategory> prizeCategoryList { get; set; }
		public List<TournamentTeam> teamList { get; set; }
		public TournamentResultResponse() : base(-1, 1, "", 1600024) { }
	}
	
	/// <summary>
	/// Player record extended with standings, score, tie-break values and pause state. It derives
	/// from BasePlayer, so identity fields come from that base class.
	/// </summary>
	public class TournamentPlayer : BasePlayer
	{
		public int initialStanding { get; set; }
		public int currentStanding { get; set; }
		/// <summary>
		/// Stored as a float, so fractional scores such as 2.5 fit without rounding.
		/// </summary>
		public float points { get; set; }
		public List<float> tieBreakValues { get; set; }
		public int fideRating { get; set; }
		/// <summary>
		/// Holds a full TournamentCategory object, not a string.
		/// </summary>
		public TournamentCategory categoryName { get; set; }
		public int teamID { get; set; }
        public List<int> excludedRounds { get; set; }
        public bool isStreak { get; set; }
        public bool amIPaused { get; set; }
        public TournamentPlayer() : base(-1, 1, "", 1600008) { }
	}
	
	/// <summary>
	/// Team standing record. Its players are referenced by long IDs rather than embedded as player
	/// objects.
	/// </summary>
	public class TournamentTeam : BaseMessage
	{
		public int teamID { get; set; }
		public string teamName { get; set; }
		public int initialStanding { get; set; }
		public int currentStanding { get; set; }
		public float points { get; set; }
		/// <summary>
		/// Only IDs are kept here, so turning them into player records needs another source, such
		/// as the player lists in LoadTournamentPlayers or TmtPlayerRoundsResponse.
		/// </summary>
		public List<long> players { get; set; }
		public List<long> c_vc { get; set; }
		public int categoryID { get; set; }
		public TournamentTeam() : base(-1, 1, "", 1600013) { }
	}

	public class TournamentTeamList : BaseMessage
	{
		public long tID { get; set; }
		public List<TournamentTeam> teamList { get; set; }
		public TournamentTeamList() : base(-1, 1, "", 1600014) { }
	}

	/// <summary>
	/// Pushes one changed pairing as a TournamentRoundPairing, which wraps a PairingItem together
	/// with its round number.
	/// </summary>
	public class TournamentResultUpdate : BaseMessage
	{
		public long tID { get; set; }
		public TournamentRoundPairing pairing { get; set; }
		public TournamentResultUpdate() : base(-1, 1, "", 1600034) { }
	}

	public class TournamentRoundPairing : BaseMessage
	{
		public int round { get; set; }
		public PairingItem pairingItem { get; set; }
		public TournamentRoundPairing() : base(-1, 1, "", 1600030) { }
	}
	
	/// <summary>
	/// This message and the next two each carry only a tID. Only their constructor numbers tell
	/// them apart.
	/// </summary>
	public class TournamentOrder : BaseMessage
	{
		public long tID { get; set; }
		public TournamentOrder() : base(-1, 1, "", 1600031) { }
	}
	
	public class TournamentInvitationList : BaseMessage
	{
		public long tID { get; set; }
		public TournamentInvitationList() : base(-1, 1, "", 1600032) { }
	}

	public class GetTournamentItem : BaseMessage
	{
		public long tID { get; set; }
		public GetTournamentItem() : base(-1, 1, "", 1600033) { }
	}
	
	/// <summary>
	/// Request and response share the keys tID, categoryID and roundNo. The response adds the
	/// matching player IDs.
	/// </summary>
	public class GetNonPlayedPlayers : BaseMessage
	{
		public long tID { get; set; }
		public int categoryID { get; set; }
		public int roundNo { get; set; }
		public GetNonPlayedPlayers() : base(-1, 1, "", 1600066) { }
	}

	public class NonPlayedPlayersResponse : BaseMessage
	{
		public long tID { get; set; }
		public int categoryID { get; set; }
		public int roundNo { get; set; }
		public List<long> playerList { get; set; }
		public NonPlayedPlayersResponse() : base(-1, 1, "", 1600067) { }
	}

	/// <summary>
	/// Asks for the rounds of one selected player. The response returns player records, round
	/// pairings and teams as three independent lists.
	/// </summary>
	public class TmtPlayerRoundsRequest : BaseMessage
	{
		public long tID { get; set; }
		public long selectedPlayerID { get; set; }
		public TmtPlayerRoundsRequest() : base(-1, 1, "", 1600036) { }
	}

	/// <summary>
	/// isPause sets the pause state in both directions: true asks to pause and false to resume, for
	/// the given category. The response echoes the state without the category.
	/// </summary>
	public class PauseMyGamesRequest : BaseMessage
	{
		public long tID { get; set; }
		public int categoryId { get; set; }
		public bool isPause { get; set; }
		public PauseMyGamesRequest() : base(-1, 1, "", 1600070) { }
	}

	public class PauseMyGamesResponse : BaseMessage
	{
		public long tID { get; set; }
		public bool isPause { get; set; }
		public PauseMyGamesResponse() : base(-1, 1, "", 1600071) { }
	}

	public class TmtPlayerRoundsResponse : BaseMessage
	{
		public List<TournamentPlayer> selectedPlayerList { get; set; }
		public List<TournamentRoundPairing> gameList { get; set; }
		public List<TournamentTeam> teamList { get; set; }
		public TmtPlayerRoundsResponse() : base(-1, 1, "", 1600037) { }
		
	}

	/// <summary>
	/// Pairs the summary and the detail records of one tournament. It is used as the element type
	/// of PlayersTournamentListResponse.
	/// </summary>
	public class TournamentItemInfo : BaseMessage
	{
		public TournamentItem tournamentItem { get; set; }
		public TournamentInfo tournamentInfo { get; set; }
		public TournamentItemInfo() : base(-1, 1, "", 1600038) { }
	}

	/// <summary>
	/// The same month/year window as TournamentListRequest, narrowed to one selected player.
	/// </summary>
	public class PlayersTournamentListRequest : BaseMessage
	{
		public long selectedPlayerID { get; set; }
		public int fromMonth { get; set; }
		public int fromYear { get; set; }
		public int toMonth { get; set; }
		public int toYear { get; set; }
		public PlayersTournamentListRequest() : base(-1, 1, "", 1600039) { }
	}

	public class PlayersTournamentListResponse : BaseMessage
	{
		public List<TournamentItemInfo> itemList { get; set; }
		public PlayersTournamentListResponse() : base(-1, 1, "", 1600040) { }
	}
	
	/// <summary>
	/// Groups player IDs under one category. The two load messages below carry a list of these
	/// groups.
	/// </summary>
	public class TournamentPlayerCategoryList : BaseMessage
	{
		public List<long> playerIDList { get; set; }
		public int categoryID { get; set; }
		public TournamentPlayerCategoryList() : base(-1, 1, "", 1600041) { }
		
	}
	
	public class LoadTournamentPlayers : BaseMessage
	{
		public long tID { get; set; }
		public List<TournamentPlayerCategoryList> tournamentPlayerList { get; set; }
		public LoadTournamentPlayers() : base(-1, 1, "", 1600042) { }
		
	}

	/// <summary>
	/// Same shape as LoadTournamentPlayers; only the constructor number differs.
	/// </summary>
	public class LoadPlayersAfterTheRoundStart : BaseMessage
	{
		public long tID { get; set; }
		public List<TournamentPlayerCategoryList> tournamentPlayerList { get; set; }
		public LoadPlayersAfterTheRoundStart() : base(-1, 1, "", 1600094) { }
		
	}

	
	public class LoadTournamentTeams : BaseMessage
	{
		public long tID { get; set; }
		public List<TournamentTeam> tournamentTeamList { get; set; }
		public LoadTournamentTeams() : base(-1, 1, "", 1600043) { }
	}
	
	public class GetArbiterCallPredefinedMessages : BaseMessage
	{
		public long tID { get; set; }
		public GetArbiterCallPredefinedMessages() : base(-1, 1, "", 1600045) { }
	}
	
	/// <summary>
	/// One canned arbiter question with an optional automatic reply. The int fields, such as
	/// showInMove, autoReplyToPlayer and displayType, are passed through without interpretation
	/// here.
	/// </summary>
	public class PredefinedArbiterQuestion : BaseMessage
	{
		public int index { get; set; }
		public string question { get; set; }
		public int showInMove { get; set; }
		public string autoReply { get; set; }
		public int autoReplyToPlayer { get; set; }
        public int displayType { get; set; }
		public PredefinedArbiterQuestion() : base(-1, 1, "", 1600044) { }
		
	}

	public class GetTournamentTeamList : BaseMessage
	{
		public long tID { get; set; }
		public GetTournamentTeamList() : base(-1, 1, "", 1600047) { }
	}
	
	/// <summary>
	/// timeInSecs gives a duration in seconds, and isMute chooses between muting and unmuting the
	/// player named by mutePlayer.
	/// </summary>
	public class MuteTournamentPlayer : BaseMessage
	{
		public long tID { get; set; }
		
		public long mutePlayer { get; set; }
		public int timeInSecs { get; set; }
		public bool isMute { get; set; }
		public MuteTournamentPlayer() : base(-1, 1, "", 1600048) { }
	}
	
	/// <summary>
	/// Sends one category's leaderboard for a round. messageIndex is an int carried along with the
	/// data, and its meaning is not defined in this class.
	/// </summary>
	public class UploadTournamentLeaderboard : BaseMessage
	{
		public long tID { get; set; }
		public int currentRound { get; set; }
		public int categoryID { get; set; }
		public List<TournamentPlayer> playerList { get; set; }
		public int messageIndex { get; set; }
		public UploadTournamentLeaderboard() : base(-1, 1, "", 1600049) { }
	}

	/// <summary>
	/// success is an int here and in the other upload, round, result and end responses, while the
	/// reschedule and rematch responses use a bool.
	/// </summary>
	public class TournamentLeaderboardUploadResponse : BaseMessage
	{
		public long tID { get; set; }
		public int success { get; set; }
		public TournamentLeaderboardUploadResponse() : base(-1, 1, "", 1600050) { }
	}

	
	/// <summary>
	/// Same layout as UploadTournamentLeaderboard, but it carries PairingItem entries instead of
	/// players.
	/// </summary>
	public class UploadTournamentPairing : BaseMessage
	{
		public long tID { get; set; }
		public int currentRound { get; set; }
		public int categoryID { get; set; }
		public List<PairingItem> pairingList { get; set; }
		public int messageIndex { get; set; }
		public UploadTournamentPairing() : base(-1, 1, "", 1600051) { }
	}

	public class TournamentPairingUploadResponse : BaseMessage
	{
		public long tID { get; set; }
		public int success { get; set; }
		public TournamentPairingUploadResponse() : base(-1, 1, "", 1600052) { }
	}
	
	
	/// <summary>
	/// Uses the same pair of category lists as PairingListRequest.
	/// </summary>
	public class SetTournamentRound : BaseMessage
	{
		public long tID { get; set; }
		public List<int> categoryCurrentRound { get; set; }
		public List<int> categoryList { get; set; }
		public SetTournamentRound() : base(-1, 1, "", 1600053) { }
	}
	
	public class TournamentRoundSetResponse : BaseMessage
	{
		public long tID { get; set; }
		public int success { get; set; }
		public TournamentRoundSetResponse() : base(-1, 1, "", 1600054) { }
	}
	
	public class RemoveLatestTournamentRound : BaseMessage
	{
		public long tID { get; set; }
		public RemoveLatestTournamentRound() : base(-1, 1, "", 1600055) { }
	}
	
	public class LatestTournamentRoundRemoveResponse : BaseMessage
	{
		public long tID { get; set; }
		public int success { get; set; }
		public LatestTournamentRoundRemoveResponse() : base(-1, 1, "", 1600056) { }
	}
	
	/// <summary>
	/// Prizes here use CategoryPrizeList, a different type from the PrizeCategory used by
	/// TournamentPrizeInfoList and TournamentResultResponse.
	/// </summary>
	public class SetTournamentResults : BaseMessage
	{
		public long tID { get; set; }
		public int categoryID { get; set; }
		public List<CategoryPrizeList> prizeCategoryList { get; set; }
		public SetTournamentResults() : base(-1, 1, "", 1600057) { }
	}
	
	public class TournamentResultSetResponse : BaseMessage
	{
		public long tID { get; set; }
		public int categoryID { get; set; }
		public int success { get; set; }
		public TournamentResultSetResponse() : base(-1, 1, "", 1600058) { }
	}
	
	public class EndTournamentWithResults : BaseMessage
	{
		public long tID { get; set; }
		public EndTournamentWithResults() : base(-1, 1, "", 1600059) { }
	}
	
	public class EndTournamentResponse : BaseMessage
	{
		public long tID { get; set; }
		public int success { get; set; }
		public EndTournamentResponse() : base(-1, 1, "", 1600060) { }
	}
	
	/// <summary>
	/// Locates one game by category, round, table and board, and gives the new slot as an int.
	/// </summary>
	public class RescheduleTableRequest : BaseMessage
	{
		public long tID { get; set; }
		public int categoryID { get; set; }
		public int roundNo { get; set; }
		public int tableNo { get; set; }
		public int boardNo { get; set; }
		public int timeSlot { get; set; }
		public RescheduleTableRequest() : base(-1, 1, "", 1600062) { }
	}

	
	/// <summary>
	/// The outcome is a bool under this exact property name. Newtonsoft.Json matches keys by name,
	/// so renaming it changes the payload.
	/// </summary>
	public class RescheduleTableResponse : BaseMessage
	{
		public long tID { get; set; }
		public bool succeess { get; set; }
		public RescheduleTableResponse() : base(-1, 1, "", 1600063) { }
	}
	

	/// <summary>
	/// In addition to the reschedule keys, this carries a boardID, a flag choosing whether to
	/// restart from the same position, and separate clock values for white and black as longs.
	/// </summary>
	public class RematchRequest : BaseMessage
	{
		public long tID { get; set; }
		public int categoryID { get; set; }
		public int roundNo { get; set; }
		public int tableNo { get; set; }
		public int boardNo { get; set; }
		public long boardID { get; set; }
		public int timeSlot { get; set; }
		public bool fromSamePosition { get; set; }
		public long whiteTime { get; set; }
		public long blackTime { get; set; }
		public RematchRequest() : base(-1, 1, "", 1600064) { }
	}

	
	public class RematchResponse : BaseMessage
	{
		public long tID { get; set; }
		public bool succeess { get; set; }
		public RematchResponse() : base(-1, 1, "", 1600065) { }
	}
	
	public class GetTimeslotChangeRequestReasons : BaseMessage
	{
		public long tID { get; set; }
		public GetTimeslotChangeRequestReasons() : base(-1, 1, "", 1600078) { }
	}
	
	public class TimeslotChangeRequestReasonList : BaseMessage
	{
		public long tID { get; set; }
		public List<string> reasonList { get; set; }
		public TimeslotChangeRequestReasonList() : base(-1, 1, "", 1600079) { }
	}
	
	/// <summary>
	/// An inclusive or exclusive range of tables cannot be told from these two ints alone. No
	/// ordering between tablesFrom and tablesTo is enforced.
	/// </summary>
	public class TablesToMonitor : BaseMessage
    {
        public int categoryId { get; set; }
        public int tablesFrom { get; set; }
        public int tablesTo { get; set; }
        public TablesToMonitor() : base(-1, 1, "", 1600080) { }
    }

    /// <summary>
    /// An arbiter is a BasePlayer with one int type, a set of independent permission flags and a
    /// list of table ranges per category. Nothing here makes one flag depend on another.
    /// </summary>
    public class TournamentArbiter : BasePlayer
    {
        public int arbiterType { get; set; }
        public bool joinArbiterCall { get; set; }
        public bool respondToUsers { get; set; }
        public bool passwordReset { get; set; }
        public bool playerDetailsAccess { get; set; }
        public bool managePlayers { get; set; }
        public bool manageArbiters { get; set; }
        public bool pairing { get; set; }
        public bool gameReschedule { get; set; }
        public List<TablesToMonitor> tablesToMonitor { get; set; }
        public TournamentArbiter() : base(-1, 1, "", 1600081) { }

    }

    public class SetArbiterList : BaseMessage
    {
        public long tID { get; set; }
        public List<TournamentArbiter> arbiterList { get; set; }
        public SetArbiterList() : base(-1, 1, "", 1600082) { }

    }
	
    public class TournamentSetupRequest : BaseMessage
    {
    	public long tID { get; set; }

        public TournamentSetupRequest() : base(-1, 1, "", 1600076) { }
    }
	
    public class TournamentSetupResponse : BaseMessage
    {
        public TournamentSetup setup { get; set; }

        public TournamentSetupResponse() : base(-1, 1, "", 1600077) { }
    }
	
	
    /// <summary>
    /// Editable tournament configuration, fetched through TournamentSetupRequest/Response and sent
    /// back through UpdateTournamentSetup.
    /// </summary>
    public class TournamentSetup : BaseMessage
    {
        public long tID { get; set; }
        public string name { get; set; }
        public string startDate { get; set; }
        public string endDate { get; set; }
        public string resultDate { get; set; }
        public TournamentGameTemplate template { get; set; }
        public TournamentType tournamentType { get; set; }
        public bool allowDraw { get; set; }
        public bool allowResign { get; set; }
        public bool videoCallEnabled { get; set; }
        public bool cheatDetectionEnabled { get; set; }
        public bool isPrivate { get; set; }
        public bool isEvteFenOrganiser { get; set; }
        /// <summary>
        /// tType appears both here and inside tournamentType, and nothing keeps the two values in
        /// step.
        /// </summary>
        public int tType { get; set; }
        public TournamentSetup() : base(-1, 1, "", 1600072) { }
    }

    /// <summary>
    /// Format settings nested in TournamentSetup, including the category and prize lists that the
    /// setup carries.
    /// </summary>
    public class TournamentType: BaseMessage
    {
        public int tType { get; set; }
        public bool startRoundImmediately { get; set; }
        public int automaticExcludePlayer { get; set; }
        public List<TournamentCategory> categoryList { get; set; }
        public bool allowBerserk { get; set; }
        public bool isDoubleRR { get; set; }
        public int doubleRRPairingType { get; set; }
        
        public List<PrizeCategory> prizeCategoryList { get; set; }
        
        public TournamentType() : base(-1, 1, "", 1600073) { }
        /// <summary>
        /// An int copy of MessageDataConstants.TournamentType.TEAM, so code can compare it directly
        /// with the int tType fields without casting.
        /// </summary>
        public const int TeamTournament = (int)MessageDataConstants.TournamentType.TEAM;
    }

    public class UpdateTournamentSetup : BaseMessage
    {
        public TournamentSetup setup { get; set; }
        public UpdateTournamentSetup() : base(-1, 1, "", 1600074) { }
    }

    public class GetInitialTournamentSetup : BaseMessage
    {
        public GetInitialTournamentSetup() : base(-1, 1, "", 1600087) { }
    }

    /// <summary>
    /// Reply to GetInitialTournamentSetup. It bundles a starting setup with the arbiter list.
    /// </summary>
    public class InitialTournamentSetup : BaseMessage
    {
        public TournamentSetup tournamentSetup { get; set; }
        public List<TournamentArbiter> arbiterList { get; set; }

        public InitialTournamentSetup() : base(-1, 1, "", 1600088) { }
    }

	
	
	/// <summary>
	/// Request and response have identical fields. The response returns the player record for the
	/// tID.
	/// </summary>
	public class ExcludePlayerRequest : BaseMessage
	{
		public long tID { get; set; }
		public TournamentPlayer player { get; set; }
		public ExcludePlayerRequest() : base(-1, 1, "", 1600089) { }
	}
	
	
	public class ExcludePlayerResponse : BaseMessage
	{
		public long tID { get; set; }
		public TournamentPlayer player { get; set; }
		public ExcludePlayerResponse() : base(-1, 1, "", 1600090) { }
	}
	
	/// <summary>
	/// categoryCurrentRound, categoryIdList and timeInMinsList are three separate lists. Any
	/// matching by index is up to the sender and the receiver, and no length check exists here.
	/// </summary>
	public class DoPairingRequest : BaseMessage
	{
		public long tID { get; set; }
		public List<int> categoryCurrentRound { get; set; }
		public List<int> categoryIdList { get; set; }
		public List<int> timeInMinsList { get; set; }
		public DoPairingRequest() : base(-1, 1, "", 1600091) { }
	}

	
	/// <summary>
	/// Takes no parameters. The reply is GetAllTournamentCategoriesResponse, which lists
	/// TournamentCategory records.
	/// </summary>
	public class GetAllTournamenCategoriesRequest : BaseMessage
	{
		public GetAllTournamenCategoriesRequest() : base(-1, 1, "", 1600092) { }
	}
	
	
	public class GetAllTournamentCategoriesResponse : BaseMessage
	{
		public List<TournamentCategory> categoryList { get; set; }
		public GetAllTournamentCategoriesResponse() : base(-1, 1, "", 1600093) { }
	}
}
