/*
 * Game view handler for answering a course question. The board uses the individual background,
 * sits at y 0 in landscape, and has no notation panel. A CourseAnswerWindow created when the board
 * is ready, from the scene's SolveCourseQuestion data, receives recorded moves, answer responses
 * and square changes, and supplies the question state the base class asks for.
 */
using System.Collections.Generic;
using Messages;
using UnityEngine;

public class CourseAnswerViewHandler : BaseGameViewHandler {
    CourseAnswerWindow window;
    public override void CreateBackground(GameObject teamGameBG, GameObject individualGameBG)
    {
        teamGameBG.SetActive(false);
        individualGameBG.SetActive(true);
    }

    /// <summary>
    /// Needs sceneLoadData to hold a SolveCourseQuestionResponse under "SolveCourseQuestion"; a
    /// missing key throws KeyNotFoundException. Until this runs, window is null, so every
    /// window-backed member except HasAnalysisMove and HasSelectedAboveFirstMove would throw.
    /// </summary>
    public override void BoardIsReady()
    {
        base.BoardIsReady();
        window = PrefabHandler.Instance.getNewPrefab<CourseAnswerWindow>(layer2.transform);
        window.BoardIsReady(((SolveCourseQuestionResponse)sceneLoadData["SolveCourseQuestion"]).question);
    }
    public override void CreateBoardView()
    {
        // The base places the board at y 25 in landscape; this moves it to y 0.
        base.CreateBoardView();
        if (GlobalData.Instance.IsLandscape)
        {   
            Board.Instance.SetBoardPosition(topBG.localPosition.x, 0);   
        }
    }

    /// <summary>
    /// Left empty so no move notation panel is created on this screen.
    /// </summary>
    public override void CreateNotationsView()
    {
    }

    public override void OnSelectedSquareChange(Square square){
        window.OnSelectedSquareChange(square);
    }

    /// <summary>
    /// Returns to the CoachingZone and asks it to open the course list for the file being solved.
    /// </summary>
    public override void OnBackButtonClicked(){
        Dictionary<string, object> dataToSend = new Dictionary<string, object>();
        dataToSend.Add("CourseListPopup", this.CurrentlySolvingFileID);
        Scene0Controller.SwitchScene(Scene0Controller.SceneViewType.CoachingZone, dataToSend);
    }

    /// <summary>
    /// Analysis moves go to the window's RecordMove, the same as ordinary recorded moves.
    /// </summary>
    public override void AddAnalysisMove(List<string[]> moveList)
    {
        window.RecordMove(moveList);
    }

    public override void RecordMove(List<string[]> recordList)
    {
        window.RecordMove(recordList);
    }

    public override void AutoCallRemoveLastMove()
    {
        window.AutoCallRemoveLastMove();
    }

    public override void AutoStopMovePlay()
    {
        window.AutoStopMovePlay();
    }

    public override MessageDataConstants.CourseQuestionType GetCourseQuestionType{
        get { return window.GetCourseQuestionType; }
    }

    public override MessageDataConstants.GameQuestionType GetGameQuestionType {
        get {
            return window.GetGameQuestionType;
        }
    }

    public override bool HasAnyUnsavedVariation {
        get {
            return window.HasAnyUnsavedVariation;
        }
    }

    public override bool IsInGameVariationAnalysis {
        get {
            return window.IsInGameVariationAnalysis;
        }
    }

    public override void SaveAllVariations() {
        window.SaveAllVariations();
    }

    public override void OnTryingCourseAnswerResponse(TryingCourseAnswerResponse moveResponse)
    {
        window.OnTryingAnswerResponse(moveResponse.bestMove, moveResponse.isValid);
    }

    public override long CurrentlySolvingFileID{
        get {
            return window.CurrentlySolvingFileID;
        }
    }

    public override bool HasAnalysisMove {
        get {
            if (window == null) return false;
            return window.HasAnalysisMove;
        }
    }

    public override bool HasSelectedAboveFirstMove{
        get {
            if (window == null) return false;
            return window.HasSelectedAboveFirstMove;
        }
    }
}
