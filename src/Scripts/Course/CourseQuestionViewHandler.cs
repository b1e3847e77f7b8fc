/*
 * Runs the screen for writing a course question. When the board is ready, it creates a
 * CourseQuestionCreationWindow and passes board events to it: recorded moves, square selection,
 * auto-stop, and append requests and replies. The "AddCourseQuestion" scene load value chooses how
 * the screen starts. A PGNLinkData loads an existing question, a FileStructureNode sets the file
 * to save into, and anything else opens a blank question. In portrait, the window's panel height
 * is recomputed each time free movement is toggled.
 */
using UnityEngine;
using System.Collections.Generic;
using Messages;
using CommonLib;
using static Messages.MessageDataConstants;
using static CommonLib.CommonUtils;

public class CourseQuestionViewHandler : BaseGameViewHandler
{
    CourseQuestionCreationWindow courseWindow;

    public override void CreateBackground(GameObject teamGameBG, GameObject individualGameBG)
    {
        // In portrait the base background setup is skipped, and only the individual background is
        // shown.
        if(GlobalData.Instance.IsLandscape){
            base.CreateBackground(teamGameBG, individualGameBG);
        }
        else
        {
            teamGameBG.SetActive(false);
            individualGameBG.SetActive(true);
        }
    }

    public override void CreateBoardView()
    {
        base.CreateBoardView();
        if(GlobalData.Instance.IsLandscape){
            // Keeps the top background's horizontal position and moves the board to y = 25.
            Board.Instance.SetBoardPosition(topBG.localPosition.x, 25f);
        }
    }

    public override void BoardIsReady()
    {
        base.BoardIsReady();
        Board.Instance.HideBothTimers();
        Board.Instance.IsRecording = true;
        // The window only exists from here on, so members that call courseWindow without a null
        // check need BoardIsReady to have run first.
        courseWindow = PrefabHandler.Instance.getNewPrefab<CourseQuestionCreationWindow>(layer2.transform, true);
        
        if(sceneLoadData["AddCourseQuestion"] is PGNLinkData data){
            LoadQuestionData(data);
        }else if(sceneLoadData["AddCourseQuestion"] is FileStructureNode fileNode){
            courseWindow.SavingInAFile(fileNode);
            courseWindow.OnQuestionTypeClick(false);
        }
        else{
            courseWindow.OnQuestionTypeClick(false);
        }
        if(!GlobalData.Instance.IsLandscape)
        {
            // The callback resizes the panel on every free-movement toggle, and the call right
            // after sizes it once for the first layout.
            Board.Instance.FreeMovementToggleCallback = delegate()
            {
                setPanelSize();
            };
            setPanelSize();
        }
    }
    public override void LoadQuestionFromPGN(PGNLinkData data)
    {
        courseWindow.LoadQuestionFromPGN(data);
    }

    public void LoadQuestionData(PGNLinkData question){
        courseWindow.LoadQuestionData(question);
    }

    private void setPanelSize()
    {
        if(!GlobalData.Instance.IsLandscape)
        {
            // With free movement on, the panel loses 75 units, and with it off it gains 75. For
            // example, with total height 1000 and a top bar of 200, the height is 725 or 875.
            float height = GameConstants.TOTAL_SCREEN_HEIGHT + (Board.Instance.FreeMovement ? -75 : 75) - GameTableController.Instance.TopBG.sizeDelta.y;
            courseWindow.SetPanelSize(height);
        }
    }

    /// <summary>
    /// Empty override that does not call the base implementation.
    /// </summary>
    public override void CreateNotationsView()
    {
    }

    public override void AppendCourseQuestion(long fileID)
    {
        base.AppendCourseQuestion(fileID);
        courseWindow.AppendCourseQuestion(fileID);
    }

    public override void OnAppendCourseQuestionResponse(AppendCourseQuestionResponse response)
    {
        base.OnAppendCourseQuestionResponse(response);
        courseWindow.OnAppendCourseQuestionResponse(response);
    }

    public override void OnBackButtonClicked(){
        Dictionary<string, object> newLoadData = new Dictionary<string, object>();
        // The window's current file ID is passed to scene 3 under the "CourseListPopup" key.
        newLoadData.Add("CourseListPopup", courseWindow.CurrentFileID);
        Scene0Controller.SwitchScene(3, newLoadData);
    }

    public override bool HasAnalysisMove{
        get{
            if(courseWindow == null){ return false; }
            return courseWindow.HasAnalysisMove;
        }
    }

    public override bool HasSelectedAboveFirstMove{
        get{
            if(courseWindow == null){ return false; }
            return courseWindow.HasSelectedAboveFirstMove;
        }
    }
    public override void AddAnalysisMove(List<string[]> moveList)
    {
        // Analysis moves go to the same RecordMove path as ordinary recorded moves.
        courseWindow.RecordMove(moveList);
    }

    public override void RecordMove(List<string[]> recordList)
    {
        courseWindow.RecordMove(recordList);
    } 

    public override void AutoStopMovePlay()
    {
        courseWindow.AutoStopMovePlay();
    }

    public override void OnSelectedSquareChange(Square square)
    {
        if(courseWindow != null){
            courseWindow.OnSelectedSquareChange(square);
        }
    }
}
