// What the prefab files hold that the blank-prefab builder can't read off the types, keyed by component type and field name:
// the component a row prototype carries, template lists, the state no code sets, and fields that point at one shared object.
// Only facts that a job of src/ needs, each traceable to the code that reads it; never what the code computes.
using UnityEngine;

public static class PrefabTable
{
    static void Fact<T>(string field, PrefabFact fact) { Resources.Facts[(typeof(T), field)] = fact; }

    public static void Declare()
    {
        // Account and app shell

        // Academy

        // Chat

        // Wars

        // Play: the game table, the board editor, the PGN list

        // Tournaments, setup

        // Tournaments, running

        // Arbiter calls

        // Puzzles
        // Row prototypes of the puzzle lists and the share list (PuzzleScrollPanel.cs:42, PuzzleParticipantsSelectionPopup.cs:39)
        Fact<PuzzleScrollPanel>("puzzleLinkPrefabReference", new PrefabFact { Carries = typeof(PuzzleLinkPrefab) });
        Fact<PuzzleParticipantsSelectionPopup>("itemPrototype", new PrefabFact { Carries = typeof(GroupSelectionRow) });
        // Template rows that the code fills and copies (PuzzleParticipantsPopup.SetDataCoroutine, ScoreCalculationDetailsPopup.setMoveSuggestion, BoardViewScroller.ClearAll)
        Fact<PuzzleParticipantsPopup>("puzzleParticipantList", new PrefabFact { Elements = 1 });
        Fact<PuzzleParticipantsPopup>("courseParticipantList", new PrefabFact { Elements = 1 });
        Fact<ScoreCalculationDetailsPopup>("wrongAttempts", new PrefabFact { Elements = 1 });
        Fact<ScoreCalculationDetailsPopup>("submittedVariations", new PrefabFact { Elements = 1 });
        Fact<BoardViewScroller>("boardList", new PrefabFact { Elements = 1 });
        // The submit button's caption (PuzzleSolver.SetAsPuzzleUploader/SetAsPuzzleSolver set it)
        Fact<PuzzleSolver>("submitButton", new PrefabFact { Label = "Submit" });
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
        // PGNListPopup's rows: WarsScrollPanel.Initialize(pgnLinkPrefabReference) copies it per game or question (WarsScrollPanel.cs:139)
        Fact<WarsScrollPanel>("pgnLinkPrefabReference", new PrefabFact { Carries = typeof(PGNLinkPrefab) });
        // Awake clones qTypeView beside itself, one per question type; SetSelected reads every sibling as a QuestionTypeView (CourseQuestionTypePopup.cs:100)
        Fact<CourseQuestionTypePopup>("qTypeView", new PrefabFact { Holder = "qTypeList" });
        // The first option of a multiple choice question; Awake sets it up and onAddClick copies it (MultipleChoiceQuestionWindow.cs:18)
        Fact<MultipleChoiceQuestionWindow>("answerInput", new PrefabFact { Elements = 1 });
        // The notation answers: AddAnswerList fills the first and copies it for more (NotationAnswerHolder.cs:89)
        Fact<NotationAnswerHolder>("notationAnswerList", new PrefabFact { Elements = 1 });

        // Courses, answering

        // Online coaching

        // Media
    }
}
