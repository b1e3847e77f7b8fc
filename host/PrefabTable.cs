// What the prefab files hold that the blank-prefab builder can't read off the types, keyed by component type and field name:
// the component a row prototype carries, template lists, the state no code sets, and fields that point at one shared object.
// Only facts that a job of src/ needs, each traceable to the code that reads it; never what the code computes.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public static class PrefabTable
{
    static void Fact<T>(string field, PrefabFact fact) { Resources.Facts[(typeof(T), field)] = fact; }

    public static void Declare()
    {
        // The board: its squares and pieces take a press, a drag and a release through the EventTrigger their prefabs wire
        // (Square.MouseDown/MouseDrag/MouseUp/PointerClick, SinglePawn.MouseDown/MouseDrag/MouseUp read the mouse buttons and position)
        Fact<Square>("", new PrefabFact { Triggers = new Dictionary<EventTriggerType, string> {
            [EventTriggerType.PointerDown] = "MouseDown", [EventTriggerType.Drag] = "MouseDrag", [EventTriggerType.PointerUp] = "MouseUp", [EventTriggerType.PointerClick] = "PointerClick" } });
        Fact<SinglePawn>("", new PrefabFact { Triggers = new Dictionary<EventTriggerType, string> {
            [EventTriggerType.PointerDown] = "MouseDown", [EventTriggerType.Drag] = "MouseDrag", [EventTriggerType.PointerUp] = "MouseUp" } });

        // Account and app shell
        // ProfileViewPopUp.Awake and SetData copy their first row
        Fact<ProfileViewPopUp>("tournamentGamesList", new PrefabFact { Elements = 1 });
        Fact<ProfileViewPopUp>("categoryButtonList", new PrefabFact { Elements = 1 });
        // PlayerProfilePopup compares the stored gender with these labels and sends them
        Fact<PlayerProfilePopup>("maleText", new PrefabFact { Text = "Male" });
        Fact<PlayerProfilePopup>("femaleText", new PrefabFact { Text = "Female" });
        // SetData shows the stored gender through OnMaleSelected/OnFemalSelected, which act only on a toggle that is on: both start on
        Fact<PlayerProfilePopup>("maleButton", new PrefabFact { On = true });
        Fact<PlayerProfilePopup>("femaleButton", new PrefabFact { On = true });
        // OnOffSwitch reads its state off the sign of the knob's x: it starts off, to the left
        Fact<OnOffSwitch>("onoffhider", new PrefabFact { Position = new Vector3(-20, 0, 0) });
        // RatingPopup: the rating is the count of the chosen row's stars
        Fact<RatingPopup>("excellentStars", new PrefabFact { Elements = 5 });
        Fact<RatingPopup>("veryGoodStars", new PrefabFact { Elements = 4 });
        Fact<RatingPopup>("goodStars", new PrefabFact { Elements = 3 });
        Fact<RatingPopup>("okayStars", new PrefabFact { Elements = 2 });
        Fact<RatingPopup>("notBadStars", new PrefabFact { Elements = 1 });

        // Academy
        Fact<UsersScrollPanel>("itemPrototype", new PrefabFact { Carries = typeof(UserLinkPrefab) });
        // BatchesScrollList.Initialize gives its list view no prototype: the list view's own is the row
        Fact<BatchesScrollList>("dynamicScrolLView", new PrefabFact { Inner = new Dictionary<string, PrefabFact> { ["itemPrototype"] = new PrefabFact { Carries = typeof(GroupSelectionRow) } } });
        // AcademyDetailsPopup's tabs slide among its four panels; a tab's mark shows once it is picked
        Fact<AcademyDetailsPopup>("panelList", new PrefabFact { Holds = new[] { "infoPanel", "membersList", "coachesList", "batchesList" } });
        foreach (string selected in new[] { "infoSelectedImage", "membersSelectedImage", "coachesSelectedImage", "batchesSelectedImage" })
            Fact<AcademyDetailsPopup>(selected, new PrefabFact { Hidden = true });
        // MarksCardPopup takes each card's picture at the card's size
        Fact<MarksCardPopup>("fullMarksCard", new PrefabFact { Size = new Vector2(1000, 1400) });
        // ProgressViewPopup's chart tabs: a mark shows once a tab is picked
        foreach (string selected in new[] { "timeSpentSelectedImage", "ratingProgressSelectedImage", "playCountSelectedImage" })
            Fact<ProgressViewPopup>(selected, new PrefabFact { Hidden = true });
        Fact<LeaderboardPopup>("itemPrototype", new PrefabFact { Carries = typeof(LeaderBoardPrototype) });
        // SetSeasonEndResponse fills the list view with no Initialize: the list view's own prototype is the row
        Fact<LeaderboardPopup>("dynamicScrollView", new PrefabFact { Inner = new Dictionary<string, PrefabFact> { ["itemPrototype"] = new PrefabFact { Carries = typeof(LeaderBoardPrototype) } } });
        // rearrangeLeaderboard writes the three buttons' labels
        Fact<LeaderboardPopup>("groupButton", new PrefabFact { Text = "" });
        Fact<LeaderboardPopup>("durationButton", new PrefabFact { Text = "" });
        Fact<LeaderboardPopup>("formatButton", new PrefabFact { Text = "" });
        // StudentWarPopup: its two tabs slide between the practice and tournament panels; it opens on practice games, whose mark shows
        // (both panels wake as the popup opens, so each has its dates when the first student's lists are asked); the other tab's mark shows once picked
        Fact<StudentWarPopup>("warListPanels", new PrefabFact { Holds = new[] { "practiceGames", "tournamentGames" } });
        Fact<StudentWarPopup>("tournamentGamesSelectedImage", new PrefabFact { Hidden = true });
        Fact<StudentTournamentGames>("studentTournamentList", new PrefabFact { Elements = 1 });
        Fact<StudentTournamentGames>("tournamentPairingList", new PrefabFact { Elements = 1 });
        Fact<StudentTournamentGames>("tournamentPairingTransformList", new PrefabFact { Holds = new[] { "tournamentPairingList[0]" } });
        Fact<StudentTournamentGames>("categoryButtonList", new PrefabFact { Elements = 1 });
        // A changed date asks again through the popup that holds both panels (StudentPracticeGames.OnClickFrom)
        Fact<StudentPracticeGames>("studentWarPopup", new PrefabFact { Shared = true });
        Fact<StudentTournamentGames>("studentWarPopup", new PrefabFact { Shared = true });

        // Chat
        // SingleChatListWindow copies these templates per message (addMyChatView, addOpponentsChatView, addGroupInfoView)
        Fact<SingleChatListWindow>("myChatView", new PrefabFact { Hidden = true });
        Fact<SingleChatListWindow>("opponentsChatView", new PrefabFact { Hidden = true });
        Fact<SingleChatListWindow>("groupInfoMessageView", new PrefabFact { Hidden = true });
        // CreateGroupPopup.OnCreateClick reads the typed name from this label; handleChatGroup's HasInstantiatedPrefab<CreateGroupPopup> tests need it gone once closed
        Fact<CreateGroupPopup>("groupName", new PrefabFact { Input = true });
        Fact<CreateGroupPopup>("destroyOnClose", new PrefabFact { Value = true });

        // Wars
        Fact<TeamSelectionPanel>("itemPrototype", new PrefabFact { Carries = typeof(GroupSelectionRow) });
        Fact<WarsScrollPanel>("gameLinkPrefabReference", new PrefabFact { Carries = typeof(GameLinkPrefab) });
        Fact<WarsScrollPanel>("pgnLinkPrefabReference", new PrefabFact { Carries = typeof(PGNLinkPrefab) });
        // The code sets only the empty message's text and shows or hides its holder (WarsScrollPanel.cs:135, :343)
        Fact<WarsScrollPanel>("emptyMessage", new PrefabFact { Under = "emptyListHolder" });
        // OpponentsSearchPopup.SetData shows one or four players a team
        Fact<OpponentsSearchPopup>("teamAList", new PrefabFact { Elements = 4 });
        Fact<OpponentsSearchPopup>("teamBList", new PrefabFact { Elements = 4 });
        // The tab marks start hidden: each tab method opens its tab only while its mark is hidden
        foreach (string mark in new[] { "myWarsSelectedImage", "warRequestSelectedImage", "watchWarSelectedImage", "completedWarSelectedImage" })
            Fact<WarZonePopup>(mark, new PrefabFact { Hidden = true });
        foreach (string mark in new[] { "teamGroupSelectedImage", "challengeAcademySelectedImage", "fightInAGroupSelectedImage", "fightAFriendSelectedImage", "fightACoachSelectedImage", "fightAComputerSelectedImage" })
            Fact<OpponentsSelectionPanel>(mark, new PrefabFact { Hidden = true });

        // Play: the game table, the board editor, the PGN list
        // The game end popups show each player of a team (four at most) with the rating change
        Fact<BaseGameEndPopup>("winnerProfileList", new PrefabFact { Elements = 4, Carries = typeof(PlayerViewNonGame) });
        Fact<DrawPopup>("opponentProfileList", new PrefabFact { Elements = 4, Carries = typeof(PlayerViewNonGame) });
        // The board editor: the en passant row that the popup copies for each square (its submit button's caption is under Puzzles)
        Fact<EnPassantOptionsPopup>("enPassantList", new PrefabFact { Elements = 1 });

        // Tournaments, setup
        // TournamentListPopup: three tab panels, each tab with its My Academy and Global lists (Awake, SetData, selectTopButton index them)
        Fact<TournamentListPopup>("mainPanelList", new PrefabFact { Elements = 3 });
        foreach (string tab in new[] { "running", "upcoming", "completed" })
        {
            Resources.Facts[(typeof(TournamentListPopup), tab + "TournamentList")] = new PrefabFact { Elements = 2 };
            Resources.Facts[(typeof(TournamentListPopup), tab + "TournamentTransformList")] = new PrefabFact { SameAs = tab + "TournamentList" };
            Resources.Facts[(typeof(TournamentListPopup), tab + "SelectedImage")] = new PrefabFact { Hidden = true };
        }
        Fact<TournamentItemListView>("tournamentListItems", new PrefabFact { Carries = typeof(TournamentItemView) });
        // The lobby: the pairing's first TeamPairing alone in its holder (TournamentPairing.Awake takes its siblings),
        // each TeamPairing's sample among PairingLinks only (TeamPairing.Awake), the row prototypes of its lists
        Fact<TournamentPairing>("teamPairingList", new PrefabFact { Elements = 1, Under = "normalScrollContent" });
        Fact<TournamentPairing>("referencePairingLink", new PrefabFact { Carries = typeof(PairingLink) });
        Fact<TeamPairing>("pairingLinkSample", new PrefabFact { Under = "listHolder" });
        Fact<TournamentLeaderboard>("referenceRank", new PrefabFact { Carries = typeof(RankRow) });
        Fact<TournamentLeaderboard>("referenceTeam", new PrefabFact { Carries = typeof(TeamLeaderboard) });
        Fact<TeamLeaderboard>("rankList", new PrefabFact { Elements = 1, Under = "listHolder" }); // a team's player rows: onUpdateItem copies the first
        Fact<TournamentPrizeInfoView>("itemPrototype", new PrefabFact { Carries = typeof(PrizeCategoryView) });
        foreach (string tab in new[] { "leaderboard", "pairing", "prizes" })
            Resources.Facts[(typeof(TournamentBottomBar), tab + "SelectedImage")] = new PrefabFact { Hidden = true };
        // RankRow colours its three labels' Outline and Shadow (an Outline is a Shadow)
        foreach (string label in new[] { "rankText", "nameText", "ratingText" })
            Resources.Facts[(typeof(RankRow), label)] = new PrefabFact { With = typeof(UnityEngine.UI.Outline) };
        // Adding participants: a batch list per category, a group view per batch, a row per student
        Fact<TournamentAddParticipantsPopup>("selectionViewList", new PrefabFact { Elements = 1 });
        Fact<StudentsGroupSelectionListView>("viewPrototype", new PrefabFact { Carries = typeof(CoachingSelectedGroupView) });
        Fact<StudentsGroupSelectionListView>("addingStudentsList", new PrefabFact { Elements = 1 });
        Fact<CoachingSelectedGroupView>("playersList", new PrefabFact { Elements = 1 });
        // Creating and editing: one template row in each list that the popups copy (list[0])
        Fact<ArbiterListEditPanel>("arbiterViewList", new PrefabFact { Elements = 1 });
        Fact<HorizontalButtonScroller>("buttonList", new PrefabFact { Elements = 1 });
        Fact<TournamentPairingTypePopup>("categoryPanelList", new PrefabFact { Elements = 1 });
        Fact<TournamentPairingTypePopup>("categoryPanelTransformList", new PrefabFact { SameAs = "categoryPanelList" });
        Fact<CategoryRoundTimingPanel>("roundTimingList", new PrefabFact { Elements = 1 });
        Fact<AddTournamentPrizesPopup>("prizePanelList", new PrefabFact { Elements = 1 });
        Fact<CreatePrizePanel>("prizeRowList", new PrefabFact { Elements = 1 });
        Fact<SinglePlayerExcludePopup>("roundButtonList", new PrefabFact { Elements = 1 });
        Fact<ExcludePlayerListPanel>("dynamicScroll", new PrefabFact { Inner = new Dictionary<string, PrefabFact> { ["itemPrototype"] = new PrefabFact { Carries = typeof(RankRow) } } });
        // A bottom bar of tabs: a button and a panel per tab (the categories popup and the rules popup have three)
        Fact<BottomBarButtonsLayout>("buttonList", new PrefabFact { Elements = 3 });
        Fact<BottomBarButtonsLayout>("panelList", new PrefabFact { Elements = 3 });
        // The categories popup: the male and female age buttons are children 0 and 1 of each age row (setAgeCategoryButton)
        Fact<TournamentCategoriesDisplayPopup>("ageCategoryButtonsHolderList", new PrefabFact { Elements = 1 });
        foreach (string list in new[] { "maleAgeCategoryButtonList", "femaleAgeCategoryButtonList" })
            Resources.Facts[(typeof(TournamentCategoriesDisplayPopup), list)] = new PrefabFact { Elements = 1, Under = "ageCategoryButtonsHolderList" };
        foreach (string list in new[] { "ratingCategoryButtonList", "generalCategoryButtonList" })
            Resources.Facts[(typeof(TournamentCategoriesDisplayPopup), list)] = new PrefabFact { Elements = 1 };

        // Tournaments, running
        // The result popup: a prize list button per winners display (refreshView copies the first)
        Fact<TournamentResultPopup>("prizeButtonList", new PrefabFact { Elements = 1 });
        Fact<TournamentCategoryWinners>("winnerList", new PrefabFact { Elements = 1 });
        // Certificates: the popup's holder is the tournament kind (SetData casts it), one certificate panel to copy
        Fact<BaseCertificatePopup>("certificateHolder", new PrefabFact { Carries = typeof(TournamentCertificateHolder) });
        Fact<TournamentCertificatePopup>("allCertificateList", new PrefabFact { Elements = 1 });
        Fact<BaseCertificateHolder>("trophies", new PrefabFact { Elements = 3 }); // gold, silver, bronze (by prize position)
        // Changing a player's results: one pairing list whose rows are the result-changing kind of PairingLink, a category button
        Fact<ChangeTournamentGameResultsPopup>("tournamentGamesList", new PrefabFact { Elements = 1, Inner = new Dictionary<string, PrefabFact> {
            ["teamPairingList"] = new PrefabFact { Elements = 1, Under = "normalScrollContent", Inner = new Dictionary<string, PrefabFact> {
                ["changeResultPairingLink"] = new PrefabFact { Value = true },
                ["pairingLinkSample"] = new PrefabFact { Carries = typeof(PairingLinkForGameResultUpdate) } } } } });
        Fact<ChangeTournamentGameResultsPopup>("categoryButtonList", new PrefabFact { Elements = 1 });
        foreach (string mark in new[] { "whiteWin", "draw", "blackWin", "blackForfeit", "bothForfeit", "whiteForfeit" })
            Resources.Facts[(typeof(PairingLinkForGameResultUpdate), mark + "SelectedBG")] = new PrefabFact { Hidden = true };
        // The pairing announcement: three tab panels, a player list per tab and a pairing time panel per category (Awake, SetLeaderboardData)
        Fact<PairingAnnouncementPopup>("mainPanelList", new PrefabFact { Elements = 3 });
        foreach (string list in new[] { "allPlayerList", "nonPlayedPlayerList", "excludedPlayerList", "pairingTimePanelList" })
            Resources.Facts[(typeof(PairingAnnouncementPopup), list)] = new PrefabFact { Elements = 1 };
        Fact<RoundRobinPairingPopup>("categoryPairingList", new PrefabFact { Elements = 1 }); // a category's panel (SetData fills the first, copies it for more)

        // Cheat review: the two tab panels (showPopup places them), the rows of its lists, a category row per board and a round button to copy
        Fact<TournamentCheatDetectionPopup>("mainPanelList", new PrefabFact { Elements = 2 });
        Fact<SinglePlayerCheatDetectionPopup>("mainPanelList", new PrefabFact { Elements = 2 });
        Fact<SinglePlayerCheatDetectionPopup>("roundsButtonList", new PrefabFact { Elements = 1, Text = "1" }); // its label in a child (setupRoundButtons)
        Fact<CheatDetectionScroller>("fullTournamentRowReference", new PrefabFact { Carries = typeof(FullTournamentCheatDetectionDataRow) });
        Fact<CheatDetectionScroller>("playerRoundReference", new PrefabFact { Carries = typeof(RoundCheatDetectionDataRow) });
        Fact<CheatDetectionScroller>("playerDetailedReference", new PrefabFact { Carries = typeof(PlayerGameDetailedCheatDataRow) });
        Fact<CheatDetectionScroller>("remoteAccessRowReference", new PrefabFact { Carries = typeof(CheatDetailedDataRow) });
        Fact<RoundCheatDetectionDataRow>("cheatCategoryRowList", new PrefabFact { Elements = 1 });

        // Time-slot change: a slot and a reason to copy in each popup (setTimeSlotData, setReasonList, SetData)
        Fact<TimeslotChangeRequestPopup>("leftTimeSlot", new PrefabFact { Elements = 1 });
        Fact<TimeslotChangeRequestPopup>("rightTimeSlot", new PrefabFact { Elements = 1 });
        Fact<TimeslotChangeRequestPopup>("predefinedMessageList", new PrefabFact { Elements = 1 });
        Fact<TimeslotChangeResponsePopup>("timeSlotList", new PrefabFact { Elements = 1 });
        Fact<RequestedTimeSlotDisplayPopup>("timeSlotList", new PrefabFact { Elements = 1 });
        Fact<TimeslotChangeReasonPopup>("predefinedMessageList", new PrefabFact { Elements = 1 }); // a reject's reasons (SetData copies the first)

        // Watch all: a table selection panel with a category button to copy (getNewPanel, TableSelectionPanel's category buttons)
        Fact<TournamentWatchAllTableSelectionPopup>("tableSelectionPanelList", new PrefabFact { Elements = 1 });
        Fact<TableSelectionPanel>("categoryButtonList", new PrefabFact { Elements = 1 });
        Fact<TournamentWatchAllPlayersPopup>("selectedCategoryTablesList", new PrefabFact { Elements = 1 });

        // Arbiter calls: the monitor, board history, inviting arbiters
        // The monitor's History tab slides between the boards' list and one board's history (ArbiterCallStatusListPopup.onDetailedHistoryClick)
        Fact<ArbiterCallStatusListPopup>("historyPanelList", new PrefabFact { Holds = new[] { "completedCallsList", "detailedHistoryView" } });
        // A board's history: its call rows from a prototype that carries ArbiterCallHistoryPanel (ArbiterCallBoardHistoryView.setHistoryList)
        Fact<ArbiterCallBoardHistoryView>("historyPanelReference", new PrefabFact { Carries = typeof(ArbiterCallHistoryPanel) });
        // The invitation list fills its first arbiter row and copies it for more (ArbiterListPopup.getArbiterView)
        Fact<ArbiterListPopup>("arbiterViewList", new PrefabFact { Elements = 1 });

        // Arbiter calls
        // The predefined messages popup copies its first row for each message (ArbiterCallPredefinedMessagePopup.createNewViewList)
        Fact<ArbiterCallPredefinedMessagePopup>("predefinedMessageList", new PrefabFact { Elements = 1 });
        // The arbiter's popup of calls at the board copies its first panel for each call (ArbiterCallRequestInGameTablePopup.SetData)
        Fact<ArbiterCallRequestInGameTablePopup>("requestPanelList", new PrefabFact { Elements = 1 });
        // The call panel copies its first arbiter view for each arbiter in the call (OnGoingArbiterCallPanel.getArbiterView)
        Fact<OnGoingArbiterCallPanel>("arbiterViewList", new PrefabFact { Elements = 1 });

        // Puzzles
        // Row prototypes of the puzzle lists and the share list (PuzzleScrollPanel.cs:42, PuzzleParticipantsSelectionPopup.cs:39)
        Fact<PuzzleScrollPanel>("puzzleLinkPrefabReference", new PrefabFact { Carries = typeof(PuzzleLinkPrefab) });
        Fact<PuzzleParticipantsSelectionPopup>("itemPrototype", new PrefabFact { Carries = typeof(GroupSelectionRow) });
        // Template rows that the code fills and copies (PuzzleParticipantsPopup.SetDataCoroutine, ScoreCalculationDetailsPopup.setMoveSuggestion, BoardViewScroller.ClearAll,
        // PuzzleRatingDetailsPopup.setPuzzleScoreDetailsPanel)
        Fact<PuzzleParticipantsPopup>("puzzleParticipantList", new PrefabFact { Elements = 1 });
        Fact<PuzzleParticipantsPopup>("courseParticipantList", new PrefabFact { Elements = 1 });
        // A row hides its score and its parts by hiding scoreHolder (PuzzleParticipantRow.cs:214)
        foreach (string score in new[] { "totalScore", "variationCount", "variationScore", "wrongAttemptCount", "wrongAttemptScore", "timeCount", "timeScore", "timeTakenSign", "pickTimeCount", "pickTimeScore", "pickTimeSign" })
            Fact<PuzzleParticipantRow>(score, new PrefabFact { Under = "scoreHolder" });
        Fact<ScoreCalculationDetailsPopup>("wrongAttempts", new PrefabFact { Elements = 1 });
        Fact<ScoreCalculationDetailsPopup>("submittedVariations", new PrefabFact { Elements = 1 });
        Fact<BoardViewScroller>("boardList", new PrefabFact { Elements = 1 });
        Fact<PuzzleRatingDetailsPopup>("puzzleScoreList", new PrefabFact { Elements = 1 });
        // The submit button's caption (PuzzleSolver.SetAsPuzzleUploader/SetAsPuzzleSolver set it)
        Fact<PuzzleSolver>("submitButton", new PrefabFact { Text = "Submit" });
        // The scroll view moves itemsContainer and tells SnapScroller.OnValueChange, which hands on the choice
        Fact<SnapScroller>("itemsContainer", new PrefabFact { Path = "scrollRect/m_Content" });
        Fact<SnapScroller>("scrollRect", new PrefabFact { Calls = "OnValueChange" });
        // One tab shows selected at a time: the selection images start hidden (PuzzlePopup.SelectedMyPuzzles)
        Fact<PuzzlePopup>("myPuzzlesSelectedImage", new PrefabFact { Hidden = true });
        Fact<PuzzlePopup>("puzzleRequestsSelectedImage", new PrefabFact { Hidden = true });

        // Courses, the library
        // createView fills the one template row of each list, and clones folderList[0] / fileList[0] for more (CourseListPopup.cs:387, :406)
        Fact<CourseListPopup>("folderList", new PrefabFact { Elements = 1 });
        Fact<CourseListPopup>("fileList", new PrefabFact { Elements = 1 });
        // PGNListPopup's rows: WarsScrollPanel.pgnLinkPrefabReference carries PGNLinkPrefab (under Wars)
        // Awake clones qTypeView beside itself, one per question type; SetSelected reads every sibling as a QuestionTypeView (CourseQuestionTypePopup.cs:100)
        Fact<CourseQuestionTypePopup>("qTypeView", new PrefabFact { Holder = "qTypeList" });
        // The first option of a multiple choice question; Awake sets it up and onAddClick copies it (MultipleChoiceQuestionWindow.cs:18)
        Fact<MultipleChoiceQuestionWindow>("answerInput", new PrefabFact { Elements = 1 });
        // The notation answers: AddAnswerList fills the first and copies it for more (NotationAnswerHolder.cs:89)
        Fact<NotationAnswerHolder>("notationAnswerList", new PrefabFact { Elements = 1 });

        // Courses, answering
        // HomeWorkPopup.SetData gives its list view this row (HomeWorkPopup.cs:19)
        Fact<HomeWorkPopup>("itemProtoype", new PrefabFact { Carries = typeof(StudentQuestionRow) });
        // Template rows that the answer windows fill and copy (MultipleChoiceAnswerWindow.Awake, NotationButtonHolder.SetNotationList)
        Fact<MultipleChoiceAnswerWindow>("answerInput", new PrefabFact { Elements = 1 });
        Fact<NotationButtonHolder>("buttonList", new PrefabFact { Elements = 1 });
        // The dashboard's student rows, question columns and answer cells: it fills the first of each and copies it for more
        Fact<CourseDashboardPopup>("studentsListView", new PrefabFact { Elements = 1 });
        Fact<CourseDashboardPopup>("questionsListView", new PrefabFact { Elements = 1 });
        Fact<CourseDashboardPopup>("answerListView", new PrefabFact { Elements = 1 });
        // A question column's small board: ViewUtils.PrepareBoard sizes and copies the first pawn and mark (ViewUtils.cs:458)
        Fact<DashboardQuestionView>("questionPawnList", new PrefabFact { Elements = 1 });
        Fact<DashboardQuestionView>("questionMarkSquareList", new PrefabFact { Elements = 1 });
        Fact<DashboardQuestionView>("givenAnswers", new PrefabFact { Elements = 1 }); // setMoveSuggestion copies the first (DashboardQuestionView.cs:138)
        Fact<DashboardAnswerView>("wrongAttempts", new PrefabFact { Elements = 1 });
        Fact<DashboardAnswerView>("submittedVariations", new PrefabFact { Elements = 1 });
        // The homework popup's two tabs slide between the panels of its two item views (AddProgressPopup.SelectedOtherHomework)
        Fact<AddProgressPopup>("panelList", new PrefabFact { Holds = new[] { "otherHomeworkItemView", "chessEraHomeworkItemView" } });
        Fact<AddProgressPopup>("chessEraHomeworkItemView", new PrefabFact { Inner = new Dictionary<string, PrefabFact> { ["isChessEraItem"] = new PrefabFact { Value = true } } });
        // The course certificate's holder: CourseCertificatePopup.SetData fills it as a CourseCertificateHolder (CourseCertificatePopup.cs:28)
        Fact<CourseCertificatePopup>("certificateHolder", new PrefabFact { Carries = typeof(CourseCertificateHolder) });
        // HomeworkItemView.enableInputField shows or hides each field's background image (HomeworkItemView.cs:82)
        foreach (string field in new[] { "description", "ratingProgress", "playCount" })
            Fact<HomeworkItemView>(field, new PrefabFact { Inner = new Dictionary<string, PrefabFact> { ["m_TargetGraphic"] = new PrefabFact { Carries = typeof(UnityEngine.UI.Image) } } });

        // Online coaching
        // CoachingListPopup: the Running and Completed tabs slide between two panels, each with one template row that createCoachingList fills and copies;
        // a tab's mark shows once it is picked (SelectedRunningSession); the search field calls OnSearchInput
        Fact<CoachingListPopup>("courseListPanels", new PrefabFact { Elements = 2 });
        Fact<CoachingListPopup>("runningCoachingItemList", new PrefabFact { Elements = 1, Under = "courseListPanels[0]" });
        Fact<CoachingListPopup>("completedCoachingItemList", new PrefabFact { Elements = 1, Under = "courseListPanels[1]" });
        Fact<CoachingListPopup>("runningSessionSelectedImage", new PrefabFact { Hidden = true });
        Fact<CoachingListPopup>("completedSessionSelectedImage", new PrefabFact { Hidden = true });
        Fact<CoachingListPopup>("searchInputField", new PrefabFact { Calls = "OnSearchInput" });
        // The save button's caption sits on it, hidden with it for a student's view (CreateCoachingPopup.fillData)
        Fact<CreateCoachingPopup>("saveButtonText", new PrefabFact { Under = "saveButton" });
        // A student's raised-hand mark starts off: continueRaiseHand flips it and sends its state
        Fact<CoachingPanel>("raiseHandSelected", new PrefabFact { Hidden = true });
        // Template rows that the code fills and copies ([0]): the task buttons (TaskQuestionListView.setHistoryViewList), the students' live answers
        // (LiveTaskSolutionsPanel) and each one's moves (StudentLiveTaskPanel)
        Fact<TaskQuestionListView>("questionButtonList", new PrefabFact { Elements = 1 });
        Fact<LiveTaskSolutionsPanel>("studentPanelList", new PrefabFact { Elements = 1 });
        Fact<StudentLiveTaskPanel>("movesList", new PrefabFact { Elements = 1 });
        // A task button's small board: ViewUtils.PrepareBoard sizes and copies the first pawn and mark
        Fact<TaskQuestionButton>("pawnList", new PrefabFact { Elements = 1 });
        Fact<TaskQuestionButton>("markSquareList", new PrefabFact { Elements = 1 });
        // The board's arrows: one hidden template that setArrowToDraw / DrawArrows take and copy; they lie on the board, where a student sees them
        // without the drawing panel (Board.EnableMarkSquaresButton hides it)
        Fact<ArrowDrawPanel>("arrowList", new PrefabFact { Elements = 1, Hidden = true, Under = ".." });

        // Media
        // CustomVideoPlayer plays, seeks and sets the volume of its youtubePlayer's VideoPlayer (PlayVideo, setPlayPause, the bars' Seek)
        Fact<CustomVideoPlayer>("videoPlayer", new PrefabFact { Shared = true });
        Fact<VideoPlayerProgress>("videoPlayer", new PrefabFact { Shared = true });
        Fact<VolumeBar>("videoPlayer", new PrefabFact { Shared = true });
        // A press on either bar seeks (Seek returns while SeekingEnabled is off); the thumb is narrower than its bar (Seek divides by their difference)
        Fact<VideoPlayerProgress>("SeekingEnabled", new PrefabFact { Value = true });
        Fact<VolumeBar>("SeekingEnabled", new PrefabFact { Value = true });
        Fact<VideoPlayerProgress>("thumb", new PrefabFact { Size = new Vector2(20, 20) });
        Fact<VolumeBar>("thumb", new PrefabFact { Size = new Vector2(20, 20) });
    }
}
