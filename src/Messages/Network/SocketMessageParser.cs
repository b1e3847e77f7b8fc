/*
 * Turns each JSON frame from the socket into a call on the right receiver. handleMessage reads
 * messageId, stores a non-empty sessionId in GlobalData, and looks up the handler that the
 * constructor put in a table keyed by MessageIDConstants. Each handler deserializes the same text
 * again into its own message type and passes it to LoginHandler, HeartbeatHandler, GlobalData, a
 * popup, local storage or the current BaseController. While SceneChangeUnderProcess is set,
 * messageReceiver queues frames instead. HandleWaitingMessages replays them in order, and
 * MessageHandler calls both methods on the main thread.
 */
using System;
using System.Collections.Generic;
using CommonLib;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Messages
{
	public class SocketMessageParser
	{
		/// <summary>
		/// Created on first use of Instance. The constructor is private, so the handler table is
		/// built once and reused.
		/// </summary>
		private static SocketMessageParser instance;

		// Frames that came while a scene was loading, handled in order once it has loaded.
		private readonly Queue<string> waitingMessages = new Queue<string>();
		/// <summary>
		/// Maps a messageId to an action that takes the raw JSON. It is filled in the constructor
		/// and not changed anywhere else in this class.
		/// </summary>
		private readonly Dictionary<int, Action<string>> messageHandlers;

		public static SocketMessageParser Instance
		{
			get
			{
				if (instance == null)
				{
					// Creation is not locked; MessageHandler reaches it only from Update and
					// onFrame, both on the main thread.
					instance = new SocketMessageParser();
				}
				return instance;
			}
		}

		/// <summary>
		/// Nothing in this class sets it. While it is true, messageReceiver queues frames; once it
		/// is false, HandleWaitingMessages replays them on the next frame.
		/// </summary>
		public bool SceneChangeUnderProcess { get; set; }

		/// <summary>
		/// Plain Json.NET deserialization with default settings: unknown JSON properties are
		/// skipped, missing ones keep the type's defaults, and the text null returns null. The
		/// handlers below use it, as do MessageUtils.GetMessage and HeartbeatHandler.SetHeartbeat.
		/// </summary>
		public static T GetMessage<T>(string json)
		{
			return JsonConvert.DeserializeObject<T>(json);
		}

		/// <summary>
		/// Targets by group: HEARTBEAT goes to HeartbeatHandler.OnHeartbeat. VALIDATESESSION,
		/// MULTIPLELOGIN, LOGINRESPONSE, SOCIALREGISTRATIONCONFIRM, APPUPGRADE and CURRENTGAMEINFO
		/// go to LoginHandler. SEASONDETAILS, ONLINEUSERLIST and ONLINESTATUSCHANGE update
		/// GlobalData. DOWNTIME and AVAILABLEGAMETYPESRESPONSE go to the two helpers at the end.
		/// Every other id goes to BaseController.Instance, some only when it is a LobbyController,
		/// GameTableController or TournamentLobbyController.
		/// </summary>
		private SocketMessageParser()
		{
			// The dictionary initializer calls Add, which throws ArgumentException on a repeated
			// key. Two MessageIDConstants with the same value would therefore make this
			// constructor, and so the first Instance access, fail. Handlers that cast with as and
			// ?. do nothing when the current controller is another type, so, for example, a
			// GameTableController message that arrives while a LobbyController is active is
			// dropped. Handlers that call BaseController.Instance directly need a controller to
			// exist, or they throw NullReferenceException. RAISEHAND passes an extra true to its
			// handler.
			messageHandlers = new Dictionary<int, Action<string>>
			{
				{ MessageIDConstants.HEARTBEAT, json => HeartbeatHandler.Instance.OnHeartbeat() },
				{ MessageIDConstants.VALIDATESESSION, json => LoginHandler.Instance.OnValidateSession() },
				{ MessageIDConstants.DOWNTIME, json => showDowntime(GetMessage<Downtime>(json)) },
				{ MessageIDConstants.SEASONDETAILS, json => GlobalData.Instance.CurrentSeason = GetMessage<SeasonDetails>(json) },
				{ MessageIDConstants.ONLINEUSERLIST, json => GlobalData.Instance.StoreSocketMessage(GetMessage<OnlineUserList>(json)) },
				{ MessageIDConstants.AVAILABLEGAMETYPESRESPONSE, json => storeAvailableGameTypes(json) },
				{ MessageIDConstants.MULTIPLELOGIN, json => LoginHandler.Instance.OnMultipleLogin(GetMessage<MultipleLogin>(json)) },
				{ MessageIDConstants.LOGINRESPONSE, json => LoginHandler.Instance.OnLoginResponse(GetMessage<LoginResponse>(json)) },
				{ MessageIDConstants.SOCIALREGISTRATIONCONFIRM, json => LoginHandler.Instance.OnSocialRegistration(GetMessage<SocialRegistrationConfirm>(json)) },
				{ MessageIDConstants.APPUPGRADE, json => LoginHandler.Instance.OnAppUpgrade(GetMessage<AppUpgrade>(json)) },
				{ MessageIDConstants.CURRENTGAMEINFO, json => LoginHandler.Instance.OnCurrentGameInfo(GetMessage<CurrentGameInfo>(json)) },
				{ MessageIDConstants.MYINSTITUTIONSRESPONSE, json => BaseController.Instance.OnMyInstitutionsList(GetMessage<MyInstitutionsResponse>(json)) },
				{ MessageIDConstants.UPDATEPASSWORDRESPONSE, json => BaseController.Instance.OnUpdatePasswordResponse(GetMessage<UpdatePasswordResponse>(json)) },
				{ MessageIDConstants.ABFEATURES, json => BaseController.Instance.OnABFeatures(GetMessage<ABFeatures>(json)) },
				{ MessageIDConstants.PROFILEINFORESPONSE, json => BaseController.Instance.OnProfileInfoResponse(GetMessage<ProfileInfoResponse>(json)) },
				{ MessageIDConstants.UPDATEPROFILERESPONSE, json => BaseController.Instance.OnUpdateProfileResponse(GetMessage<UpdateProfileResponse>(json)) },
				{ MessageIDConstants.LEADERBOARDRESPONSE, json => BaseController.Instance.OnLeaderboardResponse(GetMessage<LeaderboardResponse>(json)) },
				{ MessageIDConstants.SINGLEPLAYERPROFILE, json => BaseController.Instance.OnSinglePlayerProfile(GetMessage<SinglePlayerProfile>(json)) },
				{ MessageIDConstants.FETCHUSERRESPONSE, json => (BaseController.Instance as LobbyController)?.OnFetchUserResponse(GetMessage<FetchUserResponse>(json)) },
				{ MessageIDConstants.PLAYERLISTRESPONSE, json => (BaseController.Instance as LobbyController)?.OnPlayerList(GetMessage<PlayerListResponse>(json)) },
				{ MessageIDConstants.CREATEUSERRESPONSE, json => (BaseController.Instance as LobbyController)?.OnCreateUserResponse(GetMessage<CreateUserResponse>(json)) },
				{ MessageIDConstants.DELETEUSERRESPONSE, json => (BaseController.Instance as LobbyController)?.OnDeleteUserResponse(GetMessage<DeleteUserResponse>(json)) },
				{ MessageIDConstants.ALLINSTITUTIONRESPONSE, json => (BaseController.Instance as LobbyController)?.OnAllInstitutionResponse(GetMessage<AllInstitutionResponse>(json)) },
				{ MessageIDConstants.SEASONENDRESPONSE, json => (BaseController.Instance as LobbyController)?.OnSeasonEndResponse(GetMessage<SeasonEndResponse>(json)) },
				{ MessageIDConstants.UPDATEMYHOMEWORKDATARESPONSE, json => BaseController.Instance.OnUpdateMyHomeworkDataResponse(GetMessage<UpdateMyHomeworkDataResponse>(json)) },
				{ MessageIDConstants.MYHOMEWORKDETAILSRESPONSE, json => BaseController.Instance.OnMyHomeworkDetailsResponse(GetMessage<MyHomeworkDetailsResponse>(json)) },
				{ MessageIDConstants.HOMEWORKSTATISTICSRESPONSE, json => BaseController.Instance.OnHomeworkStatisticsResponse(GetMessage<HomeworkStatisticsResponse>(json)) },
				{ MessageIDConstants.ONLINESTATUSCHANGE, json => GlobalData.Instance.SetUserOnlineStatusChange(GetMessage<OnlineStatusChange>(json)) },
				{ MessageIDConstants.STATELISTRESPONSE, json => BaseController.Instance.OnStateListResponse(GetMessage<StateListResponse>(json)) },
				{ MessageIDConstants.MYRATINGRESPONSE, json => (BaseController.Instance as LobbyController)?.OnRateUsResponse(GetMessage<MyRatingResponse>(json)) },
				{ MessageIDConstants.RESETPASSWORDRESPONSE, json => BaseController.Instance.OnPasswordResetResponse(GetMessage<ResetPasswordResponse>(json)) },
				{ MessageIDConstants.VIDEOOPTIONRESPONSE, json => BaseController.Instance.OnVideoOptionResponse(GetMessage<VideoOptionResponse>(json)) },
				{ MessageIDConstants.DELETEACCOUNTRESPONSE, json => BaseController.Instance.OnDeleteAccountResponse(GetMessage<DeleteAccountResponse>(json)) },
				{ MessageIDConstants.UPDATEMYINSTITUTION, json => BaseController.Instance.OnUpdateMyAcademy(GetMessage<UpdateMyInstitution>(json)) },
				{ MessageIDConstants.SINGLECHAT, json => BaseController.Instance.OnSingleChat(GetMessage<SingleChat>(json)) },
				{ MessageIDConstants.CHATLIST, json => BaseController.Instance.OnChatList(GetMessage<ChatList>(json)) },
				{ MessageIDConstants.CHATGROUPLIST, json => BaseController.Instance.OnChatGroupList(GetMessage<ChatGroupList>(json)) },
				{ MessageIDConstants.CHATGROUP, json => BaseController.Instance.OnChatGroup(GetMessage<ChatGroup>(json)) },
				{ MessageIDConstants.GOTALLMYACADEMYGROUPS, json => BaseController.Instance.OnGotAllMyAcademyGroupsResponse(GetMessage<GotAllMyAcademyGroups>(json)) },
				{ MessageIDConstants.DISSOLVECHATGROUPRES, json => BaseController.Instance.OnDissolveChatGroup(GetMessage<DissolveChatGroupRes>(json)) },
				{ MessageIDConstants.PUZZLELINK, json => BaseController.Instance.OnPuzzleLink(GetMessage<PuzzleLink>(json)) },
				{ MessageIDConstants.PUZZLELISTRESPONSE, json => BaseController.Instance.ReceivedPuzzleList(GetMessage<PuzzleListResponse>(json)) },
				{ MessageIDConstants.SOLVEPUZZLERESPONSE, json => (BaseController.Instance as LobbyController)?.OnPuzzleStart(GetMessage<SolvePuzzleResponse>(json)) },
				{ MessageIDConstants.PUZZLEVARIATIONSUBMITRESPONSE, json => BaseController.Instance.OnPuzzleVariationSubmitResponse(GetMessage<PuzzleVariationSubmitResponse>(json)) },
				{ MessageIDConstants.POSTPUZZLERESPONSE, json => BaseController.Instance.OnPostPuzzleResponse(GetMessage<PostPuzzleResponse>(json)) },
				{ MessageIDConstants.DISCUSSPUZZLERESPONSE, json => BaseController.Instance.OnDiscussPuzzleResponse(GetMessage<DiscussPuzzleResponse>(json)) },
				{ MessageIDConstants.PUZZLEPARTICIPANTS, json => (BaseController.Instance as GameTableController)?.OnPuzzleParticipants(GetMessage<PuzzleParticipants>(json)) },
				{ MessageIDConstants.PUZZLECHAT, json => (BaseController.Instance as GameTableController)?.OnPuzzleChat(GetMessage<PuzzleChat>(json)) },
				{ MessageIDConstants.PUZZLECHATLIST, json => (BaseController.Instance as GameTableController)?.OnPuzzleChatList(GetMessage<PuzzleChatList>(json)) },
				{ MessageIDConstants.ENDDISCUSSIONRESPONSE, json => (BaseController.Instance as GameTableController)?.OnPuzzleDiscussionEnd(GetMessage<EndDiscussionResponse>(json)) },
				{ MessageIDConstants.NEWPUZZLESUBMISSION, json => (BaseController.Instance as GameTableController)?.OnNewPuzzleSubmission(GetMessage<NewPuzzleSubmission>(json)) },
				{ MessageIDConstants.VALIDATEPUZZLEMOVERESPONSE, json => (BaseController.Instance as GameTableController)?.OnValidatePuzzleMoveResponse(GetMessage<ValidatePuzzleMoveResponse>(json)) },
				{ MessageIDConstants.GAMESTART, json => BaseController.Instance.GameStartMessage(GetMessage<GameStart>(json)) },
				{ MessageIDConstants.BOARDSETUP, json => (BaseController.Instance as GameTableController)?.OnBoardSetup(GetMessage<BoardSetup>(json)) },
				{ MessageIDConstants.PLAYERLIST, json => (BaseController.Instance as GameTableController)?.OnPlayerList(GetMessage<PlayerList>(json)) },
				{ MessageIDConstants.CURRENTBOARDSTATE, json => (BaseController.Instance as GameTableController)?.OnCurrentBoardState(GetMessage<CurrentBoardState>(json)) },
				{ MessageIDConstants.MAKEMOVERESPONSE, json => (BaseController.Instance as GameTableController)?.OnMakeMoveResponse(GetMessage<MakeMoveResponse>(json)) },
				{ MessageIDConstants.GAMEENDREQUEST, json => (BaseController.Instance as GameTableController)?.OnGameEndRequest(GetMessage<GameEndRequest>(json)) },
				{ MessageIDConstants.GAMEENDRESPONSE, json => (BaseController.Instance as GameTableController)?.OnGameEndResponse(GetMessage<GameEndResponse>(json)) },
				{ MessageIDConstants.GAMECHATLIST, json => (BaseController.Instance as GameTableController)?.OnGameChatList(GetMessage<GameChatList>(json)) },
				{ MessageIDConstants.GAMECHAT, json => (BaseController.Instance as GameTableController)?.OnGameChat(GetMessage<GameChat>(json)) },
				{ MessageIDConstants.CHATVOTERESPONSE, json => (BaseController.Instance as GameTableController)?.OnChatVoteResponse(GetMessage<ChatVoteResponse>(json)) },
				{ MessageIDConstants.GAMEEND, json => (BaseController.Instance as GameTableController)?.OnGameEnd(GetMessage<GameEnd>(json)) },
				{ MessageIDConstants.LOBBYRESPONSE, json => (BaseController.Instance as GameTableController)?.OnLobbyResponse(GetMessage<LobbyResponse>(json)) },
				{ MessageIDConstants.TOURNAMENTGAMEINFO, json => (BaseController.Instance as GameTableController)?.OnTournamentGameInfo(GetMessage<TournamentGameInfo>(json)) },
				{ MessageIDConstants.TIMESYNC, json => (BaseController.Instance as GameTableController)?.OnTimeSync(GetMessage<TimeSync>(json)) },
				{ MessageIDConstants.ARBITERCALLRESPONSE, json => BaseController.Instance.OnArbiterCallResponse(GetMessage<ArbiterCallResponse>(json)) },
				{ MessageIDConstants.ONGOINGARBITERCALL, json => BaseController.Instance.OnOnGoingArbiterCall(GetMessage<OnGoingArbiterCall>(json)) },
				{ MessageIDConstants.ARBITERCALLBOARDHISTORY, json => BaseController.Instance.OnArbiterCallBoardHistory(GetMessage<ArbiterCallBoardHistory>(json)) },
				{ MessageIDConstants.ARBITERMESSAGERESPOND, json => (BaseController.Instance as GameTableController)?.OnArbiterMessageRespond(GetMessage<ArbiterMessageRespond>(json)) },
				{ MessageIDConstants.ARBITERCALLJOINFAILURE, json => BaseController.Instance.OnArbiterCallJoinFailure(GetMessage<ArbiterCallJoinFailure>(json)) },
				{ MessageIDConstants.ARBITERCALLPOPUP, json => (BaseController.Instance as GameTableController)?.OnArbiterCallPopup(GetMessage<ArbiterCallPopup>(json)) },
				{ MessageIDConstants.ARBITERMOVESELECT, json => (BaseController.Instance as GameTableController)?.OnArbiterMoveSelect(GetMessage<ArbiterMoveSelect>(json)) },
				{ MessageIDConstants.ARBITERRESOLUTIONSELECTION, json => (BaseController.Instance as GameTableController)?.OnArbiterResolutionSelection(GetMessage<ArbiterResolutionSelection>(json)) },
				{ MessageIDConstants.ARBITERMUTE, json => (BaseController.Instance as GameTableController)?.OnArbiterMute(GetMessage<ArbiterMute>(json)) },
				{ MessageIDConstants.ARBITERENDCALL, json => BaseController.Instance.OnArbiterEndCall(GetMessage<ArbiterEndCall>(json)) },
				{ MessageIDConstants.CURRENTARBITERCALLSTATE, json => BaseController.Instance.OnCurrentArbiterCallState(GetMessage<CurrentArbiterCallState>(json)) },
				{ MessageIDConstants.COMPLETEDCALLIDLIST, json => BaseController.Instance.OnCompletedArbiterCallIDList(GetMessage<CompletedCallIDList>(json)) },
				{ MessageIDConstants.ARBITERCALLHISTORYRESPONSE, json => BaseController.Instance.OnArbiterCallHistoryResponse(GetMessage<ArbiterCallHistoryResponse>(json)) },
				{ MessageIDConstants.CANCELARBITERCALLRESPONSE, json => BaseController.Instance.OnArbiterCallCancel(GetMessage<CancelArbiterCallResponse>(json)) },
				{ MessageIDConstants.MYWARSRESPONSE, json => BaseController.Instance.ReceivedMyWarsResponse(GetMessage<MyWarsResponse>(json)) },
				{ MessageIDConstants.NEWGAMECREATIONRESPONSE, json => BaseController.Instance.OnNewGameCreationResponse(GetMessage<NewGameCreationResponse>(json)) },
				{ MessageIDConstants.ACCEPTGAMERESPONSE, json => BaseController.Instance.OnAcceptGameResponse(GetMessage<AcceptGameResponse>(json)) },
				{ MessageIDConstants.CANCELNEWGAMERESPONSE, json => BaseController.Instance.OnCancelNewGameResponse(GetMessage<CancelNewGameResponse>(json)) },
				{ MessageIDConstants.WITHDRAWGAMEJOINRESPONSE, json => BaseController.Instance.OnWithdrawFromGameResponse(GetMessage<WithdrawGameJoinResponse>(json)) },
				{ MessageIDConstants.COMPLETEDGAMEINFORESPONSE, json => BaseController.Instance.OnCompletedGameInfo(GetMessage<CompletedGameInfoResponse>(json)) },
				{ MessageIDConstants.ALLMYTMTGAMESRESPONSE, json => BaseController.Instance.OnAllMyTmntGamesResponse(GetMessage<AllMyTmtGamesResponse>(json)) },
				{ MessageIDConstants.ALLTMTROUNDGAMESRESPONSE, json => BaseController.Instance.OnAllTmntRoundGamesResponse(GetMessage<AllTmtRoundGamesResponse>(json)) },
				{ MessageIDConstants.PRACTICEGAMERESPONSE, json => BaseController.Instance.OnPracticeGameResponse(GetMessage<PracticeGameResponse>(json)) },
				{ MessageIDConstants.FULLTOURNAMENTCHEATRESPONSE, json => BaseController.Instance.OnFullTournamentAppDataResponse(GetMessage<FullTournamentCheatResponse>(json)) },
				{ MessageIDConstants.TOURNAMENTROUNDCHEATRESPONSE, json => BaseController.Instance.OnTournamentRoundsAppDataResponse(GetMessage<TournamentRoundCheatResponse>(json)) },
				{ MessageIDConstants.TOURNAMENTPLAYERCHEATRESPONSE, json => BaseController.Instance.OnTournamentPlayerCheatResponse(GetMessage<TournamentPlayerCheatResponse>(json)) },
				{ MessageIDConstants.PLAYERGAMEDETAILEDCHEATRESPONSE, json => BaseController.Instance.OnPlayerGameDetailedCheatResponse(GetMessage<PlayerGameDetailedCheatResponse>(json)) },
				{ MessageIDConstants.TOURNAMENTLISTRESPONSE, json => BaseController.Instance.OnTournamentListResponse(GetMessage<TournamentListResponse>(json)) },
				{ MessageIDConstants.TOURNAMENTLOBBYRESPONSE, json => BaseController.Instance.OnTournamentLobbyResponse(GetMessage<TournamentLobbyResponse>(json)) },
				{ MessageIDConstants.PAIRINGLISTRESPONSE, json => BaseController.Instance.OnPairingListResponse(GetMessage<PairingListResponse>(json)) },
				{ MessageIDConstants.TOURNAMENTTEAMLIST, json => BaseController.Instance.OnTournamentTeamList(GetMessage<TournamentTeamList>(json)) },
				{ MessageIDConstants.TOURNAMENTLEADERBOARDRESPONSE, json => (BaseController.Instance as TournamentLobbyController)?.OnTournamentLeaderboardResponse(GetMessage<TournamentLeaderboardResponse>(json)) },
				{ MessageIDConstants.TOURNAMENTPRIZEINFOLIST, json => (BaseController.Instance as TournamentLobbyController)?.OnTournamentPrizeInfoList(GetMessage<TournamentPrizeInfoList>(json)) },
				{ MessageIDConstants.AVAILABLETIMESLOTRESPONSE, json => (BaseController.Instance as TournamentLobbyController)?.OnAvailableTimeSlots(GetMessage<AvailableTimeSlotResponse>(json)) },
				{ MessageIDConstants.TIMESLOTCHANGEREQUEST, json => (BaseController.Instance as TournamentLobbyController)?.OnTimeSlotChangeRequest(GetMessage<TimeSlotChangeRequest>(json)) },
				{ MessageIDConstants.TIMESLOTCHANGERESPONSE, json => (BaseController.Instance as TournamentLobbyController)?.OnTimeSlotChangeResponse(GetMessage<TimeSlotChangeResponse>(json)) },
				{ MessageIDConstants.TOURNAMENTRESULTRESPONSE, json => BaseController.Instance.OnTournamentResultResponse(GetMessage<TournamentResultResponse>(json)) },
				{ MessageIDConstants.ALLMYROUNDSRESPONSE, json => BaseController.Instance.OnAllMyRoundsResponse(GetMessage<AllMyRoundsResponse>(json)) },
				{ MessageIDConstants.TOURNAMENTRESULTUPDATE, json => (BaseController.Instance as TournamentLobbyController)?.OnTournamentResultUpdate(GetMessage<TournamentResultUpdate>(json)) },
				{ MessageIDConstants.TMTPLAYERROUNDSRESPONSE, json => BaseController.Instance.TmtPlayerRoundsResponse(GetMessage<TmtPlayerRoundsResponse>(json)) },
				{ MessageIDConstants.TOURNAMENTITEMINFO, json => BaseController.Instance.OnTournamentItemInfo(GetMessage<TournamentItemInfo>(json)) },
				{ MessageIDConstants.PLAYERSTOURNAMENTLISTRESPONSE, json => BaseController.Instance.PlayersTournamentListResponse(GetMessage<PlayersTournamentListResponse>(json)) },
				{ MessageIDConstants.ARBITERCALLPREDEFINEDMESSAGES, json => BaseController.Instance.OnArbiterCallPredefinedMessages(GetMessage<ArbiterCallPredefinedMessages>(json)) },
				{ MessageIDConstants.MUTETOURNAMENTPLAYER, json => BaseController.Instance.OnMuteTournamentPlayer(GetMessage<MuteTournamentPlayer>(json)) },
				{ MessageIDConstants.RESCHEDULETABLERESPONSE, json => (BaseController.Instance as TournamentLobbyController)?.OnGameRescheduleResponse(GetMessage<RescheduleTableResponse>(json)) },
				{ MessageIDConstants.REMATCHRESPONSE, json => (BaseController.Instance as GameTableController)?.OnRematchResponse(GetMessage<RematchResponse>(json)) },
				{ MessageIDConstants.NONPLAYEDPLAYERSRESPONSE, json => (BaseController.Instance as TournamentLobbyController)?.OnNonPlayedPlayersListResponse(GetMessage<NonPlayedPlayersResponse>(json)) },
				{ MessageIDConstants.PAUSEMYGAMESRESPONSE, json => (BaseController.Instance as TournamentLobbyController)?.OnPauseMyGamesResponse(GetMessage<PauseMyGamesResponse>(json)) },
				{ MessageIDConstants.TOURNAMENTSETUPRESPONSE, json => (BaseController.Instance as TournamentLobbyController)?.OnTournamentSetupResponse(GetMessage<TournamentSetupResponse>(json)) },
				{ MessageIDConstants.TIMESLOTCHANGEREQUESTREASONLIST, json => (BaseController.Instance as TournamentLobbyController)?.OnTimeslotChangeRequestReasonList(GetMessage<TimeslotChangeRequestReasonList>(json)) },
				{ MessageIDConstants.CREATETOURNAMENTRESPONSE, json => BaseController.Instance.OnTournamentCreateResponse(GetMessage<CreateTournamentResponse>(json)) },
				{ MessageIDConstants.DELETETOURNAMENTRESPONSE, json => BaseController.Instance.OnDeleteTournamentResponse(GetMessage<DeleteTournamentResponse>(json)) },
				{ MessageIDConstants.INITIALTOURNAMENTSETUP, json => BaseController.Instance.OnInitialTournamentSetup(GetMessage<InitialTournamentSetup>(json)) },
				{ MessageIDConstants.EXCLUDEPLAYERRESPONSE, json => (BaseController.Instance as TournamentLobbyController)?.OnExcludePlayerResponse(GetMessage<ExcludePlayerResponse>(json)) },
				{ MessageIDConstants.GETALLTOURNAMENTCATEGORIESRESPONSE, json => BaseController.Instance.OnGetAllTournamentCategoriesResponse(GetMessage<GetAllTournamentCategoriesResponse>(json)) },
				{ MessageIDConstants.MYDBSTRUCTURERESPONSE, json => BaseController.Instance.OnMyDBStructureResponse(GetMessage<MyDBStructureResponse>(json)) },
				{ MessageIDConstants.ADDNEWNODERESPONSE, json => BaseController.Instance.OnAddNewNodeResponse(GetMessage<AddNewNodeResponse>(json)) },
				{ MessageIDConstants.UPDATENODERESPONSE, json => BaseController.Instance.OnUpdateNodeResponse(GetMessage<UpdateNodeResponse>(json)) },
				{ MessageIDConstants.DELETENODERESPONSE, json => BaseController.Instance.OnDeleteNodeResponse(GetMessage<DeleteNodeResponse>(json)) },
				{ MessageIDConstants.COACHCOURSEQUESTIONLISTRESPONSE, json => BaseController.Instance.OnCoachCourseQuestionListResponse(GetMessage<CoachCourseQuestionListResponse>(json)) },
				{ MessageIDConstants.UPDATECOURSEQUESTIONLISTRESPONSE, json => BaseController.Instance.OnUpdateCourseQuestionListResponse(GetMessage<UpdateCourseQuestionListResponse>(json)) },
				{ MessageIDConstants.APPENDCOURSEQUESTIONRESPONSE, json => BaseController.Instance.OnAppendCourseQuestionResponse(GetMessage<AppendCourseQuestionResponse>(json)) },
				{ MessageIDConstants.EDITCOURSEQUESTIONRESPONSE, json => (BaseController.Instance as GameTableController)?.OnEditCourseQuestionResponse(GetMessage<EditCourseQuestionResponse>(json)) },
				{ MessageIDConstants.UNLOCKCOURSEQUESTIONRESPONSE, json => BaseController.Instance.OnUnlockCourseQuestionResponse(GetMessage<UnlockCourseQuestionResponse>(json)) },
				{ MessageIDConstants.STUDENTCOURSEQUESTIONLISTRESPONSE, json => BaseController.Instance.OnStudentCourseQuestionListResponse(GetMessage<StudentCourseQuestionListResponse>(json)) },
				{ MessageIDConstants.SOLVECOURSEQUESTIONRESPONSE, json => BaseController.Instance.OnSolveCourseQuestionResponse(GetMessage<SolveCourseQuestionResponse>(json)) },
				{ MessageIDConstants.DISCUSSCOURSEQUESTIONRESPONSE, json => BaseController.Instance.OnDiscussCourseQuestionResponse(GetMessage<DiscussCourseQuestionResponse>(json)) },
				{ MessageIDConstants.SUBMITCOURSEANSWERRESPONSE, json => BaseController.Instance.OnSubmitCourseAnswerResponse(GetMessage<SubmitCourseAnswerResponse>(json)) },
				{ MessageIDConstants.COURSESCORECALCULATION, json => BaseController.Instance.OnCourseScoreCalculation(GetMessage<CourseScoreCalculation>(json)) },
				{ MessageIDConstants.COURSECHAT, json => (BaseController.Instance as GameTableController)?.OnCourseChat(GetMessage<CourseChat>(json)) },
				{ MessageIDConstants.COURSECHATLIST, json => (BaseController.Instance as GameTableController)?.OnCourseChatList(GetMessage<CourseChatList>(json)) },
				{ MessageIDConstants.TRYINGCOURSEANSWERRESPONSE, json => (BaseController.Instance as GameTableController)?.OnTryingCourseAnswerResponse(GetMessage<TryingCourseAnswerResponse>(json)) },
				{ MessageIDConstants.ASSIGNCOURSEQUESTIONRESPONSE, json => BaseController.Instance.OnAssignCourseQuestionResponse(GetMessage<AssignCourseQuestionResponse>(json)) },
				{ MessageIDConstants.UNASSIGNCOURSEQUESTIONRESPONSE, json => BaseController.Instance.OnUnassignCourseQuestionResponse(GetMessage<UnassignCourseQuestionResponse>(json)) },
				{ MessageIDConstants.FILEDASHBOARDRESPONSE, json => BaseController.Instance.OnFileDashboardResponse(GetMessage<FileDashboardResponse>(json)) },
				{ MessageIDConstants.FOLDERDASHBOARDRESPONSE, json => BaseController.Instance.OnFolderDashboardResponse(GetMessage<FolderDashboardResponse>(json)) },
				{ MessageIDConstants.DELETEQUESTIONSRESPONSE, json => BaseController.Instance.OnDeleteQuestionsResponse(GetMessage<DeleteQuestionsResponse>(json)) },
				{ MessageIDConstants.MYONLINECOACHINGRESPONSE, json => BaseController.Instance.OnMyOnlineCoachingResponse(GetMessage<MyOnlineCoachingResponse>(json)) },
				{ MessageIDConstants.CREATECOACHINGSESSIONRESPONSE, json => BaseController.Instance.OnCreateCoachinSessionResponse(GetMessage<CreateCoachingSessionResponse>(json)) },
				{ MessageIDConstants.UPDATECOACHINGRESPONSE, json => BaseController.Instance.OnUpdateCoachingResponse(GetMessage<UpdateCoachingResponse>(json)) },
				{ MessageIDConstants.DELETECOACHINGRESPONSE, json => BaseController.Instance.OnDeleteCoachingResponse(GetMessage<DeleteCoachingResponse>(json)) },
				{ MessageIDConstants.STARTONLINECOACHING, json => BaseController.Instance.OnStartOnlineCoaching(GetMessage<StartOnlineCoaching>(json)) },
				{ MessageIDConstants.SETUPFEN, json => (BaseController.Instance as GameTableController)?.OnSetupFen(GetMessage<SetupFen>(json)) },
				{ MessageIDConstants.MAKECOACHMOVE, json => (BaseController.Instance as GameTableController)?.OnMakeCoachMove(GetMessage<MakeCoachMove>(json)) },
				{ MessageIDConstants.DELETECOACHMOVE, json => (BaseController.Instance as GameTableController)?.OnDeleteCoachMove(GetMessage<DeleteCoachMove>(json)) },
				{ MessageIDConstants.SELECTAMOVE, json => (BaseController.Instance as GameTableController)?.OnSelectAMove(GetMessage<SelectAMove>(json)) },
				{ MessageIDConstants.MOVENAG, json => (BaseController.Instance as GameTableController)?.OnMoveNAG(GetMessage<MoveNAG>(json)) },
				{ MessageIDConstants.MOVEANNOTATION, json => (BaseController.Instance as GameTableController)?.OnMoveAnnotation(GetMessage<MoveAnnotation>(json)) },
				{ MessageIDConstants.STUDENTPGNSOFAR, json => (BaseController.Instance as GameTableController)?.OnStudentPgnSoFar(GetMessage<StudentPgnSoFar>(json)) },
				{ MessageIDConstants.DRAWARROW, json => (BaseController.Instance as GameTableController)?.OnDrawArrow(GetMessage<DrawArrow>(json)) },
				{ MessageIDConstants.DELETEARROW, json => (BaseController.Instance as GameTableController)?.OnDeleteArrow(GetMessage<DeleteArrow>(json)) },
				{ MessageIDConstants.FLIPBOARD, json => (BaseController.Instance as GameTableController)?.OnFlipBoard(GetMessage<FlipBoard>(json)) },
				{ MessageIDConstants.COACHINGSELECTEDSQUARES, json => (BaseController.Instance as GameTableController)?.OnSelectedSquares(GetMessage<CoachingSelectedSquares>(json)) },
				{ MessageIDConstants.MUTEALLUSERS, json => (BaseController.Instance as GameTableController)?.OnMuteAllUsers(GetMessage<MuteAllUsers>(json)) },
				{ MessageIDConstants.SWITCHOFFALLSTUDENTSVIDEO, json => (BaseController.Instance as GameTableController)?.OnSwitchOffAllVideos(GetMessage<SwitchOffAllStudentsVideo>(json)) },
				{ MessageIDConstants.UNMUTEUSER, json => (BaseController.Instance as GameTableController)?.OnUnmuteUser(GetMessage<UnmuteUser>(json)) },
				{ MessageIDConstants.RAISEHAND, json => (BaseController.Instance as GameTableController)?.OnRaiseHand(GetMessage<RaiseHand>(json), true) },
				{ MessageIDConstants.ASSIGNCOACHINGTASK, json => (BaseController.Instance as GameTableController)?.OnAssignCoachingTask(GetMessage<AssignCoachingTask>(json)) },
				{ MessageIDConstants.APPENDCOACHINGTASK, json => (BaseController.Instance as GameTableController)?.OnAppendCoachingTask(GetMessage<AppendCoachingTask>(json)) },
				{ MessageIDConstants.TRYINGTASKANSWERREQUEST, json => (BaseController.Instance as GameTableController)?.OnTryingTaskAnswerRequest(GetMessage<TryingTaskAnswerRequest>(json)) },
				{ MessageIDConstants.TRYINGTASKANSWERRESPONSE, json => (BaseController.Instance as GameTableController)?.OnTryingTaskAnswerResponse(GetMessage<TryingTaskAnswerResponse>(json)) },
				{ MessageIDConstants.STUDENTSUBMITTEDTASK, json => (BaseController.Instance as GameTableController)?.OnStudentSubmittedTask(GetMessage<StudentSubmittedTask>(json)) },
				{ MessageIDConstants.SUBMITTASKANSWERRESPONSE, json => (BaseController.Instance as GameTableController)?.OnSubmitTaskAnswerResponse(GetMessage<SubmitTaskAnswerResponse>(json)) },
				{ MessageIDConstants.PICKTASK, json => (BaseController.Instance as GameTableController)?.OnPickTask(GetMessage<PickTask>(json)) },
				{ MessageIDConstants.ENDTASKRESPONSE, json => (BaseController.Instance as GameTableController)?.OnEndTaskResponse(GetMessage<EndTaskResponse>(json)) },
				{ MessageIDConstants.DELETETASK, json => (BaseController.Instance as GameTableController)?.OnDeleteTaskResponse(GetMessage<DeleteTask>(json)) },
				{ MessageIDConstants.EXITTASKSESSION, json => (BaseController.Instance as GameTableController)?.OnExitTaskSession(GetMessage<ExitTaskSession>(json)) },
				{ MessageIDConstants.ONLINECOACHINGTASKCHAT, json => (BaseController.Instance as GameTableController)?.OnTaskChat(GetMessage<OnlineCoachingTaskChat>(json)) },
				{ MessageIDConstants.TASKDISCUSSION, json => (BaseController.Instance as GameTableController)?.OnTaskDiscussion(GetMessage<TaskDiscussion>(json)) },
				{ MessageIDConstants.TASKDISCUSSIONVARIATION, json => (BaseController.Instance as GameTableController)?.OnTaskDiscussionVariation(GetMessage<TaskDiscussionVariation>(json)) },
				{ MessageIDConstants.TASKHISTORYRESPONSE, json => (BaseController.Instance as GameTableController)?.OnTaskHistoryResponse(GetMessage<TaskHistoryResponse>(json)) },
				{ MessageIDConstants.ADDORREMOVEPARTICIPANT, json => (BaseController.Instance as GameTableController)?.OnAddOrRemoveParticipants(GetMessage<AddOrRemoveParticipant>(json)) },
				{ MessageIDConstants.JOINSESSION, json => (BaseController.Instance as GameTableController)?.OnJoinSession(GetMessage<JoinSession>(json)) },
				{ MessageIDConstants.LEAVESESSION, json => (BaseController.Instance as GameTableController)?.OnLeaveSession(GetMessage<LeaveSession>(json)) },
				{ MessageIDConstants.ONLINECOACHINGCHAT, json => (BaseController.Instance as GameTableController)?.OnOnlineCoachingChat(GetMessage<OnlineCoachingChat>(json)) },
				{ MessageIDConstants.ENDCOACHINGSESSION, json => (BaseController.Instance as GameTableController)?.OnCoachingSessionEnd(GetMessage<EndCoachingSession>(json)) },
				{ MessageIDConstants.TAKECONTROL, json => (BaseController.Instance as GameTableController)?.OnTakeControl(GetMessage<TakeControl>(json)) },
				{ MessageIDConstants.GOLIVE, json => (BaseController.Instance as GameTableController)?.OnGoLive(GetMessage<GoLive>(json)) },
				{ MessageIDConstants.COACHINGTOPICCHANGE, json => (BaseController.Instance as GameTableController)?.OnCoachingTopicChange(GetMessage<CoachingTopicChange>(json)) },
				{ MessageIDConstants.COACHMUTE, json => (BaseController.Instance as GameTableController)?.OnCoachMute(GetMessage<CoachMute>(json)) },
				{ MessageIDConstants.COACHVIDEOOFF, json => (BaseController.Instance as GameTableController)?.OnCoachVideoOff(GetMessage<CoachVideoOff>(json)) },
				{ MessageIDConstants.PRESENTBOARDSTATE, json => (BaseController.Instance as GameTableController)?.OnPresentBoardState(GetMessage<PresentBoardState>(json)) },
				{ MessageIDConstants.ONCOACHINGRECONNECTION, json => BaseController.Instance.OnCoachingReconnection(GetMessage<OnCoachingReconnection>(json)) },
				{ MessageIDConstants.RUNNINGTASKOFAPLAYER, json => (BaseController.Instance as GameTableController)?.OnRunningTaskOfAPlayer(GetMessage<RunningTaskOfAPlayer>(json)) },
				{ MessageIDConstants.COACHINGHISTORYVIEWRESPONSE, json => BaseController.Instance.OnCoachingHistoryResponse(GetMessage<CoachingHistoryViewResponse>(json)) },
				{ MessageIDConstants.ASSIGNCOACHINGTASKRESPONSE, json => (BaseController.Instance as GameTableController)?.OnAssignCoachingTaskResponse(GetMessage<AssignCoachingTaskResponse>(json)) },
			};
		}

		/// <summary>
		/// Entry point for one frame. The frame is parsed only in handleMessage, so a malformed
		/// frame is queued without error during a scene change.
		/// </summary>
		public void messageReceiver(string json)
		{
			if (SceneChangeUnderProcess)
			{
				// Queued as raw text, so its sessionId is not stored until the frame is replayed.
				waitingMessages.Enqueue(json);
			}
			else
			{
				// Handled at once, inside the caller's Update.
				handleMessage(json);
			}
		}

		// Called each frame by MessageHandler: hands on what waited for the scene, till a handler starts another scene change.
		public void HandleWaitingMessages()
		{
			while (!SceneChangeUnderProcess && waitingMessages.Count > 0)
			{
				// Dequeued before it is handled, so a frame whose handler throws is not retried.
				handleMessage(waitingMessages.Dequeue());
			}
		}

		private void handleMessage(string json)
		{
			// JObject.Parse throws JsonReaderException on text that is not a JSON object, and the
			// exception goes back to the caller.
			JObject message = JObject.Parse(json);
			string sessionId = (string)message["sessionId"];
			// Stored before the handler runs, so a handler that sends a reply through
			// MessageHandler.SendMessage already gets the new SessionID. An empty or absent value
			// keeps the old one.
			if (!string.IsNullOrEmpty(sessionId))
			{
				GlobalData.Instance.SessionID = sessionId;
			}

			Action<string> handler;
			// A missing or null messageId makes the int cast throw. An id with no table entry is
			// ignored.
			if (messageHandlers.TryGetValue((int)message["messageId"], out handler))
			{
				// The handler gets the original text rather than the parsed JObject. Any exception
				// it raises, including a failed deserialize, goes back to the caller unchanged.
				handler(json);
			}
		}

		/// <summary>
		/// Keeps the raw response text and its currentVersion in local storage under two keys; the
		/// text is stored as received, not reserialized.
		/// </summary>
		private static void storeAvailableGameTypes(string json)
		{
			// Parsed only to read currentVersion.
			AvailableGameTypesResponse response = GetMessage<AvailableGameTypesResponse>(json);
			LocalStorageUtils.storeLocally(NameConstants.AVAILABLE_GAME_TYPE_DATA, json);
			LocalStorageUtils.storeLocally(NameConstants.AVAILABLE_GAME_TYPE_VERSION, response.currentVersion);
		}

		/// <summary>
		/// Shows the server's downtime header and message, with one button labelled Okay, in the
		/// InformationPopup that PrefabHandler returns for PopupLayer's Layer2.
		/// </summary>
		private static void showDowntime(Downtime downtime)
		{
			InformationPopup popup = PrefabHandler.Instance.getSingleTonPrefabs<InformationPopup>(PopupLayer.Instance.Layer2);
			popup.SetMessage(downtime.header, downtime.message, "Okay");
			popup.showPopup();
		}
	}
}
