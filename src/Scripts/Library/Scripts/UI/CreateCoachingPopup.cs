/*
 * Drives a popup form for creating a coaching session, editing one, viewing one read-only, or
 * changing its members, depending on the PopupState passed to SetData. SetData resets the form to
 * create-mode defaults and stores the item and mode. It then builds the view only if the default
 * chat group is already in the local database; otherwise it only sends a request for that group,
 * and nothing is built until ContinueCreatingView is called. The start-time and duration pickers
 * write selectedTimeValue and durationValue, which the save handler reads. OnSaveSessionClicked
 * validates the form, then sends one of three messages chosen by the mode and by whether an item
 * was supplied.
 */
using System;
using System.Collections.Generic;
using Messages;
using UnityEngine;
using UnityEngine.UI;
using CommonLib;
using TMPro;

public class CreateCoachingPopup : BasePopup
{
    [SerializeField]
    GameObject topPanel;
    [SerializeField]
    InputField titleText;
    [SerializeField]
    TextMeshProUGUI plainTitleText;
    [SerializeField]
    Text startsDateText, durationText;
    [SerializeField]
    CoachingSelectedGroupView coachListView, optoutListView;
    [SerializeField]
    StudentsGroupSelectionListView studentsSelectionView;
    [SerializeField]
    RectTransform searchTransform, coachListTransform, attendantsTransform;
    [SerializeField]
    Text saveButtonText;
    [SerializeField]
    GameObject saveButton, cancelButton;

    /// <summary>
    /// The session being shown or edited, or null when creating a new one; the update and
    /// member-change paths overwrite its fields in place before sending.
    /// </summary>
    Messages.OnlineScheduleListItem savedData;

    /// <summary>
    /// Bottom offsets for the attendants panel: room for the opt-out list, plus room for the save
    /// and cancel buttons except in view-only mode.
    /// </summary>
    const int OPTOUT_HEIGHT = 200;
    const int BOTTOM_BUTTONS_HEIGHT = 100;

    /// <summary>
    /// Top positions for the search box, coach list and attendants panel. FULL_TOP values apply
    /// when topPanel is hidden, and AFTER_TITLE values apply when it is shown, as clearAll leaves
    /// it.
    /// </summary>
    const int SEARCH_FULL_TOP = -32;
    const int SEARCH_AFTER_TITLE = -280;
    const int COACHES_FULL_TOP = -150;
    const int COACHES_AFTER_TITLE = -400;
    const int STUDENTS_FULL_TOP = -245;
    const int STUDENTS_AFTER_TITLE = -490;

    /// <summary>
    /// Milliseconds; 60 * 60 * 1000 = 3,600,000, one hour, the same default clearAll restores.
    /// </summary>
    long durationValue = 60 * 60 * 1000;
    /// <summary>
    /// Empty means "Start Now"; otherwise it holds the date string from the picker or the saved
    /// item.
    /// </summary>
    string selectedTimeValue = "";
    ValueConstants.PopupState popupState;

    public void SetData(Messages.OnlineScheduleListItem listItem, ValueConstants.PopupState state)
    {
        // Resets everything, including savedData, before the new item and mode are stored.
        clearAll();
        popupState = state;
        savedData = listItem;
        {
            // If the group is missing, only a request is sent and this method ends without
            // building the view.
            ChatGroup defaultGroup = SQLConnection.Instance.GetChatGroup(GlobalData.Instance.DefaultChatGroupID);
            if (defaultGroup == null)
            {
                BaseController.Instance.SendChatGroupRequest(GlobalData.Instance.DefaultChatGroupID);
            }
            else
            {
                ContinueCreatingView();
            }
        }
        return;
    }

    public void ContinueCreatingView()
    {
        // View-only mode skips building the selectable coach and student lists.
        if (popupState != ValueConstants.PopupState.OnlyView)
            createBatchList();

        // With no saved item the form keeps the create defaults that clearAll set.
        if (savedData != null)
        {
            fillData();
        }
    }

    void createBatchList()
    {
        coachListView.SetCoachList(true);
        studentsSelectionView.CreateBatchList(false);
    }

    void fillData()
    {
        titleText.text = savedData.topic;

        // An empty scheduled time shows as "Start Now".
        setCurrentStartDate(savedData.scheduledTime);

        setDuration(savedData.timeDuration);

        studentsSelectionView.FillData(savedData.invitedPlayers, popupState);

        if (popupState == ValueConstants.PopupState.OnlyView)
        {
            // View-only: coaches are shown with false as the second argument, the editable title
            // is swapped for plain text, and both buttons are hidden.
            coachListView.SetUserData(savedData.coachList, false);
            titleText.gameObject.SetActive(false);
            plainTitleText.gameObject.SetActive(true);
            plainTitleText.text = titleText.text;

            saveButton.SetActive(false);
            cancelButton.SetActive(false);
        }
        else
        {
            coachListView.SelectUsers(savedData.coachList);
            if (popupState == ValueConstants.PopupState.EditSession)
            {
                cancelButton.SetActive(true);
                saveButtonText.text = "Save Session";
            }
            else
            {
                // Reached for any mode other than view-only and EditSession when an item exists.
                // The top panel is hidden and the search box moves from -280 to -32, the coaches
                // from -400 to -150, and the attendants top from -490 to -245.
                topPanel.SetActive(false);
                searchTransform.anchoredPosition = new Vector2(searchTransform.anchoredPosition.x, SEARCH_FULL_TOP);
                coachListTransform.anchoredPosition = new Vector2(coachListTransform.anchoredPosition.x, COACHES_FULL_TOP);

                attendantsTransform.offsetMax = new Vector2(attendantsTransform.offsetMax.x, STUDENTS_FULL_TOP);

                saveButtonText.text = "Update Members";
            }
        }

        // With opt-outs, the attendants bottom edge rises to 200 in view-only mode or 300
        // otherwise, leaving room for the opt-out list.
        if (savedData.optOutPlayers.Count > 0)
        {
            attendantsTransform.offsetMin = new Vector2(attendantsTransform.offsetMin.x, OPTOUT_HEIGHT + (popupState == ValueConstants.PopupState.OnlyView ? 0 : BOTTOM_BUTTONS_HEIGHT));
            optoutListView.SelectUsers(savedData.optOutPlayers);
        }
        else
        {
            clearOptoutList();
        }
    }

    void clearAll()
    {
        // Restores create-mode defaults: the default title, "Start Now", a one-hour duration, the
        // top panel shown, only the save button visible, and the AFTER_TITLE positions.
        savedData = null;
        titleText.text = "Coaching Session";
        plainTitleText.text = titleText.text;
        plainTitleText.gameObject.SetActive(false);
        titleText.gameObject.SetActive(true);

        setCurrentStartDate("");
        setDuration(3600000);

        clearOptoutList();

        topPanel.SetActive(true);
        saveButton.SetActive(true);
        cancelButton.SetActive(false);
        saveButtonText.text = "Create Session";

        searchTransform.anchoredPosition = new Vector2(searchTransform.anchoredPosition.x, SEARCH_AFTER_TITLE);
        coachListTransform.anchoredPosition = new Vector2(coachListTransform.anchoredPosition.x, COACHES_AFTER_TITLE);

        attendantsTransform.offsetMax = new Vector2(attendantsTransform.offsetMax.x, STUDENTS_AFTER_TITLE);
    }

    void clearOptoutList()
    {
        // The attendants bottom edge sits at 0 in view-only mode and at 100 otherwise, above the
        // buttons, and the opt-out list is hidden.
        attendantsTransform.offsetMin = new Vector2(attendantsTransform.offsetMin.x, (popupState == ValueConstants.PopupState.OnlyView ? 0 : BOTTOM_BUTTONS_HEIGHT));
        optoutListView.gameObject.SetActive(false);
    }

    void setCurrentStartDate(string startTime)
    {
        // Null or empty input is normalised to "", so the save handler can test
        // selectedTimeValue.Length without a null check.
        selectedTimeValue = startTime;
        if (startTime == null || startTime.Length == 0)
        {
            startsDateText.text = "Start Now";
            selectedTimeValue = "";
        }
        else
        {
            // Shown as day, abbreviated month, year and 12-hour time with AM/PM.
            startsDateText.text = Utilities.ConvertJavaDateToDateTime(startTime).ToString("dd MMM, yyyy hh:mm tt");
        }
    }

    void setDuration(long duration)
    {
        durationValue = duration;
        // durationValue stays in milliseconds; only the label is formatted.
        durationText.text = Utilities.GetTimeDisplay(durationValue, false, false, true);
    }

    public void OnStartsDateClick()
    {
        // In view-only mode the date field ignores clicks.
        if (popupState == ValueConstants.PopupState.OnlyView)
            return;

        AudioObject.Instance.PlayButtonClick();
        var startDataSelection = PrefabHandler.Instance.getSingleTonPrefabs<DateSelectionPanel>(PopupLayer.Instance.Layer2, true);
        startDataSelection.SetSelectionType(DateSelectionPanel.SelectionType.DateAndTime);
        startDataSelection.SetYearRange(DateTime.Now.Year, DateTime.Now.Year + 5);
        startDataSelection.SetMiscellaneousData(
            "Select Session Start Time",
            "Select",
            () =>
            {
                // A past time leaves the picker open with an error popup on top; only a present or
                // future time is stored.
                if (startDataSelection.GetSelectedInDateTime < DateTime.Now)
                {
                    InformationPopup infopopup = PrefabHandler.Instance.getSingleTonPrefabs<InformationPopup>(PopupLayer.Instance.Layer2, true);
                    infopopup.SetMessage("Error", "You cannot select old Date/Time.", "Okay");
                    infopopup.showPopup();
                }
                else
                {
                    setCurrentStartDate(startDataSelection.GetSelectedInString);
                    startDataSelection.hidePopup();
                }
            },
            "Start Now",
            () =>
            {
                // "Start Now" clears the stored time back to "".
                setCurrentStartDate("");
                startDataSelection.hidePopup();
            });
        // Opens the picker on the current choice, which is "" when starting now.
        startDataSelection.SelectDateTime(selectedTimeValue);
        startDataSelection.showPopup();
    }

    public void OnSearchInput(string searchText)
    {
        // The text is lower-cased and trimmed once, then passed to both the coach and student
        // lists.
        searchText = searchText.ToLower().Trim();

        coachListView.OnSearchInput(searchText);
        studentsSelectionView.OnSearch(searchText);
    }

    /// <summary>
    /// Returns the passed player chats as a list of objects
    /// </summary>
    List<object> getDataList(List<PlayerChat> filteredPlayerChats)
    {
        // A null input gives an empty list rather than null.
        List<object> dataList = new List<object>();
        if (filteredPlayerChats != null)
        {
            foreach (PlayerChat playerChat in filteredPlayerChats)
            {
                dataList.Add(playerChat);
            }
        }
        return dataList;
    }

    public void OnDurationClick()
    {
        // In view-only mode the duration field ignores clicks.
        if (popupState == ValueConstants.PopupState.OnlyView)
            return;
        AudioObject.Instance.PlayButtonClick();
        var durationSelection = PrefabHandler.Instance.getSingleTonPrefabs<DateSelectionPanel>(PopupLayer.Instance.Layer2, true);
        durationSelection.SetSelectionType(DateSelectionPanel.SelectionType.OnlyTime);
        durationSelection.Set24HourFormat();
        durationSelection.SetMiscellaneousData("Select Session Duration", "Select", () =>
        {
            // Ticks count 100-nanosecond units, so dividing by 10,000 gives milliseconds. For
            // example, 01:30 on the first day is 54,000,000,000 ticks, which becomes 5,400,000 ms.
            setDuration(durationSelection.GetSelectedInDateTime.Ticks / 10000L);
            durationSelection.hidePopup();
        });
        // new DateTime() is midnight on day one, so adding the duration encodes it as a time of
        // day; 3,600,000 ms opens the picker at 01:00.
        durationSelection.SelectDateTime(new DateTime().AddMilliseconds(durationValue));

        durationSelection.showPopup();
    }


    public void OnCancelSessionClicked()
    {
        AudioObject.Instance.PlayButtonClick();
        ConfirmationPopup confirmation = PrefabHandler.Instance.getSingleTonPrefabs<ConfirmationPopup>(PopupLayer.Instance.Layer2, true);
        confirmation.SetMessage("Cancel Session?", "Are you sure you want to Cancel the Session of " + titleText.text + "?");
        confirmation.SetCallback(() =>
        {
            // Confirming sends the delete request for the saved item's ID and closes both the
            // confirmation and this popup. Declining only closes the confirmation.
            Messages.DeleteCoachingRequest request = new Messages.DeleteCoachingRequest();
            request.coachingID = savedData.coachingID;
            Messages.MessageHandler.Instance.SendMessage(request);
            confirmation.hidePopup();
            hidePopup();
        }, confirmation.hidePopup);
        confirmation.showPopup();
    }

    public void OnSaveSessionClicked()
    {
        AudioObject.Instance.PlayButtonClick();
        string error = "";

        // The checks run in order and each later check runs only while error is still empty, so
        // only the first problem is reported.
        if (titleText.text.Length == 0)
        {
            error = "Please enter the title of the Session.";
        }
        else if (popupState != ValueConstants.PopupState.AddOrRemoveMembers && selectedTimeValue.Length > 0 && (Utilities.ConvertJavaDateToDateTime(selectedTimeValue) < DateTime.Now))
        {
            // The start time is checked only outside member-change mode and only when a specific
            // time, not "Start Now", is chosen.
            error = "You cannot select old Date/Time.";
        }

        List<long> selectedCoachList = null;
        List<long> selectedPlayersList = null;

        if (error.Length == 0)
        {
            // Collects the selected coach IDs into a fresh list; an empty result blocks saving.
            selectedCoachList = coachListView.GetSelectedIDs(new List<long>());
            if (selectedCoachList.Count <= 0)
                error = "Please select at least one Coach for the Session.";
        }

        if (error.Length == 0)
        {
            selectedPlayersList = studentsSelectionView.GetSelectedStudentsList();

            if (selectedPlayersList.Count == 0)
                error = "Please select at least one student for the Session.";
        }

        // Member-change mode sends the add/remove delta, a null item means create, and anything
        // else is a full update. The popup closes only after a message is sent.
        if (error.Length == 0)
        {
            if (popupState == ValueConstants.PopupState.AddOrRemoveMembers)
            {
                sendAddRemoveParticipants(selectedCoachList, selectedPlayersList);
            }
            else if (savedData == null)
            {
                sendCreateSessionRequest(selectedCoachList, selectedPlayersList);
            }
            else
            {
                sendUpdateSessionRequest(selectedCoachList, selectedPlayersList);
            }
            hidePopup();
            
        }

        // On any validation error the form stays open and the message is shown in a popup.
        if (error.Length > 0)
        {
            InformationPopup infopopup = PrefabHandler.Instance.getSingleTonPrefabs<InformationPopup>(PopupLayer.Instance.Layer2, true);
            infopopup.SetMessage("Error", error, "Okay");
            infopopup.showPopup();
        }
    }

    void sendAddRemoveParticipants(List<long> selectedCoachList, List<long> selectedPlayersList)
    {
        // newMembersList starts as all selected coaches plus all selected players, then is cut
        // down to only the IDs not already in the session.
        List<long> removingList = new List<long>();
        List<long> newMembersList = new List<long>();
        foreach (var coachId in selectedCoachList)
        {
            newMembersList.Add(coachId);
        }

        foreach (var playerId in selectedPlayersList)
        {
            newMembersList.Add(playerId);
        }

        // Example: saved coaches [1,2] and players [5], selected coaches [2,3] and players [5,6].
        // Adding starts as [2,3,5,6]; the coach pass drops 2 and records 1 for removal; the player
        // pass drops 5. The result is adding [3,6] and removing [1].
        separateRemovingAddingList(savedData.coachList, newMembersList, removingList);
        separateRemovingAddingList(savedData.invitedPlayers, newMembersList, removingList);

        // The stored item now mirrors the new selection, so a later change is diffed against it.
        savedData.coachList = selectedCoachList;
        savedData.invitedPlayers = selectedPlayersList;

        AddOrRemoveParticipant request = new AddOrRemoveParticipant();
        // The session ID comes from GameTableController, not from savedData.
        request.coachingID = GameTableController.Instance.CoachingID;
        request.addingList = newMembersList;  
        request.removingList = removingList;
        MessageHandler.Instance.SendMessage(request);

    }

    /// <summary>
    /// Mutates both output lists. Each current ID found in the new list is removed from it, once
    /// per occurrence, so only additions remain; each ID not found is appended to the removal list.
    /// </summary>
    void separateRemovingAddingList(List<long>currentDataList, List<long>newDataList, List<long>removingDataList)
    {
        foreach (var currentData in currentDataList)
        {
            if (newDataList.Contains(currentData))
            {
                newDataList.Remove(currentData);
            }
            else
            {
                removingDataList.Add(currentData);
            }
        }

    }

    /// <summary>
    /// Builds a new-session request from the form; scheduledTime is "" when "Start Now" was chosen.
    /// </summary>
    void sendCreateSessionRequest(List<long> selectedCoachList, List<long> selectedPlayersList)
    {
        Messages.CreateCoachingSessionRequest request = new Messages.CreateCoachingSessionRequest();

        request.topic = titleText.text;
        request.scheduledTime = selectedTimeValue;
        request.timeDuration = durationValue;

        request.invitedPlayers = selectedPlayersList;
        request.coachList = selectedCoachList;

        Messages.MessageHandler.Instance.SendMessage(request);
    }

    void sendUpdateSessionRequest(List<long> selectedCoachList, List<long> selectedPlayersList)
    {
        // Writes the form values into the saved item itself, then sends that whole item as the
        // update.
        savedData.topic = titleText.text;
        savedData.scheduledTime = selectedTimeValue;
        savedData.timeDuration = durationValue;

        savedData.invitedPlayers = selectedPlayersList;
        savedData.coachList = selectedCoachList;

        Messages.UpdateCoachingRequest request = new Messages.UpdateCoachingRequest();

        request.coachingItem = savedData;

        Messages.MessageHandler.Instance.SendMessage(request);
    }
}
