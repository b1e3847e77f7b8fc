/*
 * Serves as the shared base for puzzle screens. It leaves the notations view empty. When a reply
 * to a course-question append arrives, it closes an open course list, then reports success or the
 * server's error in a layer-2 information popup. On success it also clears and hides the PGN list
 * popup if one has been instantiated.
 */
using System;
using CommonLib;
using Messages;
using UnityEngine;

public class BasePuzzleViewHandler : BaseGameViewHandler
{
    public override void CreateNotationsView()
    {

    }

    public override void OnAppendCourseQuestionResponse(AppendCourseQuestionResponse response)
    {
        base.OnAppendCourseQuestionResponse(response);

        if (PrefabHandler.Instance.IsOpen<CourseListPopup>())
        {
            CourseListPopup courseListPopup = PrefabHandler.Instance.getSingleTonPrefabs<CourseListPopup>();
            courseListPopup.OnAppendCourseQuestionResponse(response);
            courseListPopup.hidePopup();
        }
        var information = PrefabHandler.Instance.getSingleTonPrefabs<InformationPopup>(PopupLayer.Instance.Layer2);
        // A null, empty or whitespace-only errorMessage counts as success; any other text is shown
        // word for word as the failure message.
        if (response.errorMessage == null || response.errorMessage.Trim().Length == 0)
        {
            information.SetMessage("Success", "Data Saved Successfully.", "Okay");
            if (PrefabHandler.Instance.HasInstantiatedPrefab<PGNListPopup>())
            {
                PGNListPopup pGNListPopup = PrefabHandler.Instance.getSingleTonPrefabs<PGNListPopup>();
                pGNListPopup.ClearData();
                pGNListPopup.hidePopup();
            }
        }
        else
        {
            information.SetMessage("Failure", response.errorMessage, "Okay");
        }
        information.showPopup();
    }
}
