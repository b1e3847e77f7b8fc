/*
 * Shows and edits one player profile in a popup: SetData fills the input fields from a MyProfile,
 * locks some of them, and keeps a snapshot of what was shown. Saving reads the fields back into a
 * new MyProfile and sends it as an UpdateProfile message; in the add mode it is sent as a
 * CreateUserRequest instead. Closing compares the fields with the snapshot and asks whether to
 * save or discard any difference. Date of birth, state and photo are chosen through separate
 * popups whose callbacks write back into this popup's fields. Tab and Enter are handled by hand in
 * Update.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using CommonLib;
using Messages;

public class PlayerProfilePopup : BasePopup
{
    /// <summary>
    /// Tab order for Update, in list order. Entries that canSelect rejects are skipped, and the
    /// walk wraps around at both ends.
    /// </summary>
    [SerializeField] List<Selectable> selectableObjects = new List<Selectable>();

    [SerializeField] Image profileImage;
    [SerializeField] Text dobHeader;
    [SerializeField] InputField playerName;
    [SerializeField] InputField DOByear;
    [SerializeField] InputField DOBmonth;
    [SerializeField] InputField DOBday;
    [SerializeField] Button DOBbutton;
    [SerializeField] InputField fatherName;
    [SerializeField] InputField motherName;
    [SerializeField] InputField mobile1;
    [SerializeField] InputField mobile2;
    [SerializeField] InputField email;
    [SerializeField] Text countryIDName;
    [SerializeField] InputField countryPlayerID;
    [SerializeField] InputField fideId;
    [SerializeField] InputField state;
    [SerializeField] Text stateIDName;
    [SerializeField] InputField statePlayerID;
    [SerializeField] InputField language;
    [SerializeField] InputField city;
    [SerializeField] InputField description;
    [SerializeField] Toggle contactMeButton;

    [SerializeField] Toggle maleButton;
    [SerializeField] Toggle femaleButton;
    [SerializeField] Text maleText;
    [SerializeField] Text femaleText;

    /// <summary>
    /// Overlay objects placed over locked fields. blockFields shows them and disables the field
    /// underneath, and the On...Blocker handlers respond when one is clicked.
    /// </summary>
    [SerializeField] GameObject nameBlocker;
    [SerializeField] GameObject dobBlocker;
    [SerializeField] GameObject genderBlocker;
    [SerializeField] GameObject fatherNameBlocker;
    [SerializeField] GameObject motherNameBlocker;
    [SerializeField] GameObject mobile1Blocker;
    [SerializeField] GameObject mobile2Blocker;
    [SerializeField] GameObject emailBlocker;
    [SerializeField] GameObject countryPlayerIDBlocker;
    [SerializeField] GameObject fideIDBlocker;
    [SerializeField] GameObject stateBlocker;
    [SerializeField] GameObject stateIDBlocker;
    [SerializeField] GameObject cityBlocker;

    [SerializeField] GameObject saveButton;
    [SerializeField] GameObject removeUserButton;
    [SerializeField] GameObject deleteAccountButton;
    [SerializeField] GameObject resetPasswordButton;
    [SerializeField] Text resetPasswordText;

    [SerializeField] GameObject addStudentButton;
    [SerializeField] GameObject addCoachButton;
    [SerializeField] GameObject addCoachOnlyButton;

    /// <summary>
    /// Texture picked in the photo popup and held until the next save. It is uploaded and cleared
    /// only in createNewProfile, and cleared on Discard.
    /// </summary>
    private Texture2D uploadedPic = null;
    /// <summary>
    /// Baseline built by collectData at the end of SetData and replaced after each save. hidePopup
    /// compares the live fields against it to detect unsaved edits.
    /// </summary>
    private MyProfile myOldProfile;
    /// <summary>
    /// Profile built by the most recent save. It stays null until the first save, which
    /// OnPlayerProfileUpdate relies on.
    /// </summary>
    private MyProfile newProfile;
    private StateDetails selectedState;
    /// <summary>
    /// Stays -1 until SetData copies the profile's value. The photo popup callback changes it, and
    /// hidePopup treats a difference from the baseline as an unsaved change.
    /// </summary>
    private int profileImageType = -1;

    /// <summary>
    /// Rich-text suffix that SetData appends to the date-of-birth header on the player's own
    /// profile.
    /// </summary>
    private string starDisplay = " <b><color=#FF0000>*</color></b>";
    private EventSystem eventSystem;

    void Start()
    {
        // Cached here because Update reads the current selection every frame that Tab is pressed.
        eventSystem = EventSystem.current;
    }

    public void Update()
    {
        if (Input.GetKeyDown(KeyCode.Tab))
        {
            // current stays null when nothing is selected or the selected object is inactive.
            // IndexOf then gives -1 unless the list holds a null entry.
            Selectable next = null, current = null;
            if (eventSystem.currentSelectedGameObject != null && eventSystem.currentSelectedGameObject.activeInHierarchy)
            {
                current = eventSystem.currentSelectedGameObject.GetComponent<Selectable>();
            }

            // Shift+Tab steps back and Tab steps forward from the current index. If the current
            // selection is not in the list, the walk starts at index 0.
            int nextIndex = selectableObjects.IndexOf(current);
            if (selectableObjects.Contains(current))
            {
                if (current != null)
                {
                    if (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift))
                    {
                        nextIndex--;
                    }
                    else
                    {
                        nextIndex++;
                    }
                }
                else
                {
                    nextIndex = 0;
                }
            }
            else
            {
                nextIndex = 0;
            }

            for (int i = 0; i < selectableObjects.Count; i++)
            {
                // Adding Count before the modulo keeps the index non-negative. With 5 entries, Tab
                // on index 4 gives nextIndex 5 and (0+5+5)%5 = 0; Shift+Tab on index 0 gives -1
                // and (0-1+5)%5 = 4. Later i values move forward past entries that cannot be
                // selected.
                int iterationIndex = (i + nextIndex + selectableObjects.Count) % (selectableObjects.Count);
                if (canSelect(selectableObjects[iterationIndex]))
                {
                    next = selectableObjects[iterationIndex];
                    break;
                }
            }
            if (next != null)
            {
                next.Select();
                // The date and state fields are filled through popups, so landing on them with Tab
                // opens the same popup that a click would.
                if (next.Equals(DOBbutton))
                {
                    onDOBSelection();
                }
                if (next.Equals(state))
                {
                    OnStateSelection();
                }
            }
        }
        // Enter saves only while the save button is visible, which leaves out the add-user mode.
        // It is also ignored while an InformationPopup is open, so dismissing a validation error
        // with Enter does not save again.
        if (!PrefabHandler.Instance.IsOpen<InformationPopup>() && saveButton.activeSelf)
        {
            if (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter))
            {
                OnSaveClick();
            }
        }
    }

    /// <summary>
    /// Locked input fields and toggles are disabled as components by blockFields, so they are
    /// checked through enabled. Buttons are hidden instead, as DOBbutton is, so they are checked
    /// through activeSelf. Any other Selectable type always counts as selectable.
    /// </summary>
    public static bool canSelect(Selectable selectableObject)
    {
        bool selectable = true;
        if (selectableObject is InputField || selectableObject is Toggle)
        {
            selectable = selectableObject.enabled;
        }
        else if (selectableObject is Button)
        {
            selectable = selectableObject.gameObject.activeSelf;
        }
        return selectable;
    }

    protected override void Awake()
    {
        base.Awake();

        // Every action button starts hidden, and SetData turns on only the ones that belong to the
        // chosen ProfilePopupType.
        saveButton.SetActive(false);
        removeUserButton.SetActive(false);
        deleteAccountButton.SetActive(false);
        resetPasswordButton.SetActive(false);

        addStudentButton.SetActive(false);
        addCoachButton.SetActive(false);
        addCoachOnlyButton.SetActive(false);

        // Set the contactMe option visibility as per user type
        contactMeButton.gameObject.SetActive(PlayerInfo.Instance.userType > 1 ||
            GlobalData.Instance.TournamentUpdatesOption);
    }

    SinglePlayerProfile singlePlayerProfile;
    /// <summary>
    /// Keeps the wrapper so that the ProfileToAdd branch, UserType, StorePackageName and the
    /// add-user flow can read it. It has to be assigned before the overload below runs, because
    /// that overload checks singlePlayerProfile.
    /// </summary>
    public void SetData(SinglePlayerProfile playerProfile, ProfilePopupType popupType)
    {
        singlePlayerProfile = playerProfile;
        SetData(singlePlayerProfile.profile, popupType);
    }

    /// <summary>
    /// The order below matters. The state, toggles and text fields must all be filled before
    /// collectData takes the baseline, and blockFields then reads that baseline to decide which
    /// fields to lock.
    /// </summary>
    public void SetData(MyProfile myprofileresponse, ProfilePopupType popupType)
    {
        // A negative fideID is clamped to 0 on the caller's object itself, so the field shows "0"
        // and the baseline compares against 0.
        if (myprofileresponse.fideID < 0)
        {
            myprofileresponse.fideID = 0;
        }

        dobHeader.text = "Date of Birth";
        if (myprofileresponse.playerId == PlayerInfo.Instance.playerId)
        {
            dobHeader.text += starDisplay;
        }

        switch (popupType)
        {
            case ProfilePopupType.EditingProfile:
                // Delete is offered only when the current institution ID is 0 or below and the
                // profile already has a gender set.
                deleteAccountButton.SetActive(GlobalData.Instance.CurrentInstitutionID <= 0 && myprofileresponse.gender != null && myprofileresponse.gender.Length > 0);
                saveButton.SetActive(true);
                break;

            case ProfilePopupType.MembersProfile:
                UpdateTemporaryPassword(myprofileresponse.temporaryPassword);

                // Remove and reset-password appear only for someone else's profile, and only when
                // that player is the viewer's student or the tournament check allows a password
                // reset. Save is shown in this mode either way.
                bool showControls = myprofileresponse.playerId != PlayerInfo.Instance.playerId &&
                    (Utilities.IsMyStudent(myprofileresponse.institutionIdList) || Utilities.CanIResetPlayersPassword(BaseController.Instance.GetTournamentItem()));
                saveButton.SetActive(true);
                removeUserButton.SetActive(showControls);
                resetPasswordButton.SetActive(showControls);
                break;

            case ProfilePopupType.ProfileToAdd:
                // A profile whose userType is already above 1 gets only the coach button. Any
                // other profile gets both the student and the coach buttons.
                bool promoteToCoach = (singlePlayerProfile != null && singlePlayerProfile.profile != null &&
                    singlePlayerProfile.profile.userType > 1);

                saveButton.SetActive(false);
                addStudentButton.SetActive(!promoteToCoach);
                addCoachButton.SetActive(!promoteToCoach);
                addCoachOnlyButton.SetActive(promoteToCoach);
                break;
        }

        // The state is looked up by the stored state ID within the fixed country. It goes through
        // the SelectedState setter so that the state name and the ID label update with it.
        SelectedState = GlobalData.Instance.GetStateDetails(ValueConstants.COUNTRY_INDIA, myprofileresponse.state);
        bool isContactMeSelected = myprofileresponse.contactMe;
        if (popupType == ProfilePopupType.ProfileToAdd) // Marking contactMe by default
        {
            // In add mode, an unnamed profile starts with contact-me ticked, while a named one
            // keeps its stored value.
            isContactMeSelected = isContactMeSelected || string.IsNullOrEmpty(myprofileresponse.name);
        }

        playerName.text = myprofileresponse.name;
        fatherName.text = myprofileresponse.fatherName;
        motherName.text = myprofileresponse.motherName;
        mobile1.text = myprofileresponse.mobile1;
        mobile2.text = myprofileresponse.mobile2;
        email.text = myprofileresponse.email;
        countryPlayerID.text = myprofileresponse.countryID;
        fideId.text = myprofileresponse.fideID.ToString();
        statePlayerID.text = myprofileresponse.stateID;
        language.text = myprofileresponse.language;
        city.text = myprofileresponse.city;
        description.text = myprofileresponse.description;
        contactMeButton.isOn = isContactMeSelected;

        profileImageType = myprofileresponse.profileImageType;
        // An empty gender leaves both toggles off and clickable. A stored value is matched against
        // the toggle labels, and any value that matches neither label falls back to male.
        if (myprofileresponse.gender == null || myprofileresponse.gender.Length <= 0)
        {
            maleButton.isOn = false;
            femaleButton.isOn = false;
            maleButton.interactable = true;
            femaleButton.interactable = true;

        }
        else
        {
            if (myprofileresponse.gender.Equals(maleText.text))
            {
                genderSelected(maleButton);
            }
            else if (myprofileresponse.gender.Equals(femaleText.text))
            {
                genderSelected(femaleButton);
            }
            else
            {
                genderSelected(maleButton);
            }
        }

        if (myprofileresponse.dob != null && myprofileresponse.dob.Length > 0)
        {
            // Only the date part before the first space is used. For example "2001-07-15
            // 00:00:00.0" gives ["2001","07","15"], month 7 maps to MONTH_LIST[6], and the day
            // keeps its leading zero.
            string[] dobParts = myprofileresponse.dob.Split(new char[] { ' ' })[0].Split(new char[] { '-' });
            DOBday.text = dobParts[2];
            DOBmonth.text = ValueConstants.MONTH_LIST[(int.Parse(dobParts[1]) - 1)];
            DOByear.text = dobParts[0];
        }
        else
        {
            DOBday.text = "";
            DOBmonth.text = "";
            DOByear.text = "";
        }

        ImageHandler.Instance.DownloadProfilePic(myprofileresponse.playerId, myprofileresponse.fbID, profileImageType, profileImage, true, true);

        // The baseline is read back from the widgets rather than copied from the response.
        // Unsaved-change detection therefore compares like with like, for example the month after
        // it has passed through MONTH_LIST.
        myOldProfile = collectData(myprofileresponse);
        blockFields(myOldProfile, popupType);
        // While name, date of birth or gender is missing, every way of closing is turned off, so
        // the popup stays open until it is saved.
        if (myprofileresponse.dob == null || myprofileresponse.dob.Trim().Length == 0 || myprofileresponse.name == null ||
            myprofileresponse.name.Trim().Length == 0 || myprofileresponse.gender == null || myprofileresponse.gender.Trim().Length == 0)
        {
            ShowCloseButton = false;
            CloseWithBackButton = false;
            CloseWithOutsideClick = false;
        }
    }

    private void blockFields(MyProfile myProfile, ProfilePopupType popupType)
    {
        string playerName = myProfile.name;

        // A viewer whose userType is above 1 can edit everything. Otherwise any field that already
        // holds a value is locked with its blocker.
        bool isEvtefenUser = PlayerInfo.Instance.userType > 1;
        bool isProfileCreation = popupType == ProfilePopupType.ProfileToAdd;

        dobBlocker.SetActive(!isEvtefenUser && myProfile.dob != null && myProfile.dob.Length > 0);
        DOBbutton.gameObject.SetActive(!dobBlocker.activeSelf);

        genderBlocker.SetActive(!isEvtefenUser && myProfile.gender != null && myProfile.gender.Length > 0);
        maleButton.enabled = !genderBlocker.activeSelf;
        femaleButton.enabled = !genderBlocker.activeSelf;

        fatherNameBlocker.SetActive(!isEvtefenUser && myProfile.fatherName != null && myProfile.fatherName.Length > 0);
        fatherName.enabled = !fatherNameBlocker.activeSelf;

        motherNameBlocker.SetActive(!isEvtefenUser && myProfile.motherName != null && myProfile.motherName.Length > 0);
        motherName.enabled = !motherNameBlocker.activeSelf;

        // Mobiles and email are locked in add mode even for a viewer above userType 1, as long as
        // they hold a value.
        mobile1Blocker.SetActive((isProfileCreation || !isEvtefenUser) && myProfile.mobile1 != null && myProfile.mobile1.Length > 0);
        mobile1.enabled = !mobile1Blocker.activeSelf;

        mobile2Blocker.SetActive((isProfileCreation || !isEvtefenUser) && myProfile.mobile2 != null && myProfile.mobile2.Length > 0);
        mobile2.enabled = !mobile2Blocker.activeSelf;

        emailBlocker.SetActive((isProfileCreation || !isEvtefenUser) && myProfile.email != null && myProfile.email.Length > 0);
        email.enabled = !emailBlocker.activeSelf;

        // The country ID is never locked.
        countryPlayerIDBlocker.SetActive(false);
        countryPlayerID.enabled = !countryPlayerIDBlocker.activeSelf;

        fideIDBlocker.SetActive(!isEvtefenUser && myProfile.fideID > 0);
        fideId.enabled = !fideIDBlocker.activeSelf;

        stateBlocker.SetActive(!isEvtefenUser && myProfile.state != null && myProfile.state.Length > 0);
        state.enabled = !stateBlocker.activeSelf;

        stateIDBlocker.SetActive(!isEvtefenUser && myProfile.stateID != null && myProfile.stateID.Length > 0);
        statePlayerID.enabled = !stateIDBlocker.activeSelf;

        cityBlocker.SetActive(!isEvtefenUser && myProfile.city != null && myProfile.city.Length > 0);
        city.enabled = !cityBlocker.activeSelf;

        nameBlocker.SetActive(true);
        // The name starts locked. It is unlocked for a viewer above userType 1, when it is empty,
        // or when it equals a locked value's prefix: the first 5 characters of a mobile (mobile
        // "1234567890" with name "12345"), or the email text before "@" compared without case.
        if (isEvtefenUser || (playerName == null || playerName.Length <= 0))
        {
            nameBlocker.SetActive(false);
        }
        else if ((mobile1Blocker.activeSelf && playerName.Equals(myProfile.mobile1.Substring(0, 5))) ||
            (mobile2Blocker.activeSelf && playerName.Equals(myProfile.mobile2.Substring(0, 5))) ||
            (emailBlocker.activeSelf && playerName.Equals(myProfile.email.Substring(0, myProfile.email.IndexOf("@", System.StringComparison.Ordinal)), System.StringComparison.OrdinalIgnoreCase)))
        {
            nameBlocker.SetActive(false);
        }
        // this. is needed because the local playerName above shadows the field.
        this.playerName.enabled = !nameBlocker.activeSelf;
    }

    private MyProfile collectData(MyProfile currentData)
    {
        // The stored date string is rebuilt from the three fields. Day "15", month text at
        // MONTH_LIST index 2 and year "2001" give monthIndex 3, then "03", then "2001-03-15
        // 00:00:00.0". A month text not in the list gives index -1, so the month becomes "00". An
        // empty day gives an empty dob whatever the other two fields hold.
        int monthIndex = ValueConstants.MONTH_LIST.IndexOf(DOBmonth.text) + 1;
        string currentDay = DOBday.text;
        string monthText = (monthIndex < 10 ? "0" : "") + monthIndex;
        string currentYear = DOByear.text;
        string dob = currentDay.Length == 0 ? "" : currentYear + "-" + monthText + "-" + currentDay + " 00:00:00.0";

        // Only playerId and fbID are copied from currentData. Every other value comes from the
        // widgets, and members not listed here keep their defaults.
        MyProfile newProfile = new MyProfile()
        {
            playerId = currentData.playerId,
            fbID = currentData.fbID,

            name = playerName.text.Trim(),
            dob = dob,
            gender = maleButton.isOn ? maleText.text : (femaleButton.isOn ? femaleText.text : ""),
            fatherName = fatherName.text.Trim(),
            motherName = motherName.text.Trim(),

            mobile1 = mobile1.text.Trim(),
            mobile2 = mobile2.text.Trim(),
            email = email.text.Trim(),

            country = ValueConstants.COUNTRY_INDIA,
            countryID = countryPlayerID.text.Trim(),
            fideID = int.Parse(((fideId.text.Length > 0) ? fideId.text.Trim() : "0")),
            state = (selectedState != null) ? selectedState.stateID : "",
            stateID = statePlayerID.text,

            language = language.text.Trim(),
            city = city.text.Trim(),
            description = description.text.Trim(),
            contactMe = contactMeButton.isOn,

            profileImageType = this.profileImageType
        };
        return newProfile;
    }

    private bool validateInputs()
    {
        // Date of birth is required only on the player's own profile. The remaining checks run one
        // after another, and the first failure stops the chain.
        string error = (myOldProfile.playerId == PlayerInfo.Instance.playerId ? evaluateDOB(DOByear.text) : "");
        if (error.Length == 0)
        {
            if (playerName.text.Trim().Length == 0)
            {
                error = "Please enter Player's name";
            }
            else
            {
                string mobile1Result = Utilities.ValidateMobile(mobile1.text);
                // The validators return either text containing "Error", where the message follows
                // a leading "Error", or a normalized value. The normalized values are written back
                // into the fields before the next check.
                if (mobile1Result.Contains("Error"))
                {
                    error = mobile1Result.Substring("Error".Length);
                }
                else
                {
                    string mobile2Result = Utilities.ValidateMobile(mobile2.text);
                    if (mobile2Result.Contains("Error"))
                    {
                        error = mobile2Result.Substring("Error".Length);
                    }
                    else
                    {
                        mobile1.text = mobile1Result;
                        mobile2.text = mobile2Result;
                        // Two identical non-empty numbers are rejected. Two empty mobiles pass
                        // this check.
                        if (mobile1Result.Length > 0 && mobile1Result.Equals(mobile2Result))
                        {
                            error = "Same mobile number in both the fields. Please provide different numbers.";
                        }
                        else
                        {
                            string emailResult = Utilities.ValidateEmail(email.text);
                            if (emailResult.Contains("Error"))
                            {
                                error = emailResult.Substring("Error".Length);
                            }
                            else
                            {
                                email.text = emailResult;
                                if (!(maleButton.isOn || femaleButton.isOn))
                                {
                                    error = "Please select the gender";
                                }
                            }
                        }
                    }
                }
            }
        }

        // A failed check shows its message on Layer2 and leaves every field as the user typed it.
        if (error.Length > 0)
        {
            InformationPopup informationPopup = PrefabHandler.Instance.getSingleTonPrefabs<InformationPopup>(PopupLayer.Instance.Layer2);
            informationPopup.SetMessage("Error", error, "Okay");
            informationPopup.showPopup();
            return false;
        }
        return true;
    }

    private string evaluateDOB(string year)
    {
        string error = "";
        if (year.Length == 0)
        {
            error = "Date of Birth cannot be left empty";
        }
        else
        {
            // A year later than three before the current year is rejected. With current year Y,
            // Y-2 fails and Y-3 passes. Only the year is checked.
            if (int.Parse(year) > System.DateTime.Now.Year - 3)
            {
                error = "Please enter a valid Date of Birth";
            }
        }
        return error;
    }

    public void ShowProfilePicUploadIfValid()
    {
        // Forwards to onProfileImageClicked, where the waiting-time check happens.
        onProfileImageClicked();
    }

    public void onProfileImageClicked()
    {
        AudioObject.Instance.PlayButtonClick();
        long timeElapsed = CommonLib.Utilities.GetTimeDifference("PhotoChangeTime");
        // A photo change is allowed once the elapsed value since the stored PhotoChangeTime
        // exceeds the fixed limit 604800000. A user above userType 1 skips the wait entirely.
        if (timeElapsed > 604800000L || CommonLib.PlayerInfo.Instance.userType > 1)
        {
            UploadImagePopUp uploadImagePopup = PrefabHandler.Instance.getSingleTonPrefabs<UploadImagePopUp>(PopupLayer.Instance.Layer2);
            uploadImagePopup.SetData(profileImageType, myOldProfile.fbID, delegate (int profilePicType, Texture2D uploadedImage)
            {
                profileImageType = profilePicType;
                // Type 0 reloads the picture from ImageHandler and drops any pending upload. Any
                // other type keeps the chosen texture for upload on save. A null texture means the
                // photo was removed, so the default sprite is shown and the stored image is
                // deleted straight away.
                if (profilePicType == 0)
                {
                    ImageHandler.Instance.DownloadProfilePic(myOldProfile.playerId, myOldProfile.fbID, profileImageType, profileImage, true, false);
                    this.uploadedPic = null;
                }
                else
                {
                    this.uploadedPic = uploadedImage;
                    if (this.uploadedPic == null)
                    {
                        profileImage.sprite = CommonSprites.Instance.SingleProfilePicBig;
                        ImageHandler.Instance.DeleteImage(myOldProfile.playerId, false);
                    }
                    else
                    {
                        // The sprite covers the whole texture, and its pivot is at the bottom-left
                        // corner.
                        profileImage.sprite = Sprite.Create(this.uploadedPic, new Rect(0f, 0f, this.uploadedPic.width, this.uploadedPic.height), new Vector2());
                    }
                }
            }
            );
            uploadImagePopup.showPopup();
        }
        else
        {
            // The remaining wait is the limit minus the elapsed value. The popup's Support button
            // sends a support mail and then closes.
            string message = Utilities.GetLeftOverTimeDisplay((604800000L - timeElapsed), false, false, true);
            InformationPopup informationPopup = PrefabHandler.Instance.getSingleTonPrefabs<InformationPopup>(PopupLayer.Instance.Layer2);
            informationPopup.SetMessage("Error", "You cannot change your photo for <0>.\nContact your Coach or write us at support@helpdesk.example for more information.".Replace("<0>", message), "Support");
            informationPopup.SetCallback(delegate ()
            {
                Utilities.SendSupportMail("I want to change my photo");
                informationPopup.hidePopup();
            });
            informationPopup.showPopup();
        }
    }

    /// <summary>
    /// Valid only after SetData has built the baseline. After a save it reports the saved profile's
    /// playerId.
    /// </summary>
    public long PlayerID
    {
        get { return myOldProfile.playerId; }
    }

    /// <summary>
    /// 0 when no wrapper profile was given, as happens when SetData was called with a plain
    /// MyProfile.
    /// </summary>
    public int UserType
    {
        get
        {
            if (singlePlayerProfile == null || singlePlayerProfile.profile == null)
            {
                return 0;
            }
            return singlePlayerProfile.profile.userType;
        }
    }

    public string StorePackageName
    {
        get
        {
            if (singlePlayerProfile == null)
            {
                return "";
            }
            return singlePlayerProfile.storePackage.packageName;
        }
    }

    public void onDOBSelection()
    {
        AudioObject.Instance.PlayButtonClick();
        // A new panel is created on each open, unlike the singleton popups used elsewhere. An
        // empty year field starts the picker at 2000.
        DateSelectionPanel dob = PrefabHandler.Instance.getNewPrefab<DateSelectionPanel>(PopupLayer.Instance.Layer2);
        string day = DOBday.text;
        string month = DOBmonth.text;
        string year = DOByear.text;
        if (year == null || year.Length <= 0)
        {
            year = "2000";
        }
        dob.SetSelectionType(DateSelectionPanel.SelectionType.OnlyDate);
        dob.SetMiscellaneousData("Select Your Date of Birth", "Get Date",
            delegate ()
            {
                // The confirm callback closes the panel only when the year passes evaluateDOB. An
                // invalid year leaves the panel open behind the error popup.
                string error = evaluateDOB(dob.GetYear1);
                if (error.Length > 0)
                {
                    InformationPopup informationPopup = PrefabHandler.Instance.getSingleTonPrefabs<InformationPopup>(PopupLayer.Instance.Layer2);
                    informationPopup.SetMessage("Error", error, "Okay");
                    informationPopup.showPopup();
                }
                else
                {
                    DOByear.text = dob.GetYear1;
                    DOBmonth.text = dob.GetMonth1;
                    DOBday.text = dob.GetDay1;
                    dob.hidePopup();
                }
            }
        );
        dob.SetDateData1(day, month, year);
        dob.showPopup();
    }

    public void OnStateSelection()
    {
        AudioObject.Instance.PlayButtonClick();
        List<StateDetails> stateDetails = GlobalData.Instance.GetStateDetails(ValueConstants.COUNTRY_INDIA);

        ListSelectionPopup listSelectionPopup = PrefabHandler.Instance.getSingleTonPrefabs<ListSelectionPopup>(PopupLayer.Instance.Layer2);
        // The list opens with the current selection highlighted, and the pick is routed through
        // SelectedState.
        listSelectionPopup.SetData(stateDetails, selectedState, delegate (object selectedItem)
        {
            SelectedState = ((StateDetails)selectedItem);
        }, "Select Your State");
        listSelectionPopup.showPopup();
    }

    /// <summary>
    /// Also relabels the ID field: a state with a stateAssociationID such as "XYZ" gives "XYZ ID",
    /// and a state without one gives "State ID". Null resets the label but leaves the state text as
    /// it was.
    /// </summary>
    private StateDetails SelectedState
    {
        set
        {
            selectedState = value;
            string idName = "State ID";
            if (selectedState != null)
            {
                if (selectedState.stateAssociationID != null && selectedState.stateAssociationID.Length > 0)
                {
                    idName = selectedState.stateAssociationID + " ID";
                }
                state.text = selectedState.stateName;
            }
            // The label and the ID field's placeholder are given the same text, and
            // OnStateIDBlocker reads that label back.
            stateIDName.text = statePlayerID.placeholder.GetComponent<Text>().text = idName;
        }
    }

    /// <summary>
    /// Click handlers for the blocker overlays. Each one names its field in the toast, and the
    /// country and state ID handlers use whatever their labels currently show.
    /// </summary>
    public void OnNameBlocker()
    {
        showToast("Name");
    }

    public void OnDOBBlocker()
    {
        showToast("Date of Birth");
    }

    public void OnGenderBlocker()
    {
        showToast("Gender");
    }

    public void OnFatherNameBlocker()
    {
        showToast("Father's Name");
    }

    public void OnMotherNameBlocker()
    {
        showToast("Mother's Name");
    }

    public void OnMobileBlocker()
    {
        showToast("Mobile Number");
    }

    public void OnEmailBlocker()
    {
        showToast("Email ID");
    }

    public void OnCountryIDBlocker()
    {
        showToast(countryIDName.text);
    }

    public void OnFideIDBlocker()
    {
        showToast("FIDE ID");
    }

    public void OnStateBlocker()
    {
        showToast("State");
    }

    public void OnStateIDBlocker()
    {
        showToast(stateIDName.text);
    }

    public void OnCityBlocker()
    {
        showToast("City");
    }

    private void showToast(string fieldName)
    {
        AudioObject.Instance.PlayButtonClick();
        // The toast stays for 5 seconds at the bottom of the screen.
        Toast.Instance.ShowToast("Contact support@helpdesk.example\nto change " + fieldName + ".", 5f, Toast.DisplayPosition.Bottom);
    }

    public void OnMaleSelected(bool playButtonClick = false)
    {
        // Ignored unless the toggle is on and still interactable. This lets genderSelected set
        // isOn without the change being handled a second time.
        if (maleButton.isOn && maleButton.interactable)
        {
            if (playButtonClick)
            {
                AudioObject.Instance.PlayButtonClick();
            }
            genderSelected(maleButton);
        }
    }

    public void OnFemalSelected(bool playButtonClick = false)
    {
        if (femaleButton.isOn && femaleButton.interactable)
        {
            if (playButtonClick)
            {
                AudioObject.Instance.PlayButtonClick();
            }
            genderSelected(femaleButton);
        }
    }

    /// <summary>
    /// Works as a two-way radio group. Both toggles are cleared, then the chosen one is made
    /// non-interactable before being switched on, so it cannot be clicked off and the On...Selected
    /// guards skip it. The other toggle stays clickable.
    /// </summary>
    private void genderSelected(Toggle selected)
    {
        maleButton.isOn = false;
        femaleButton.isOn = false;
        maleButton.interactable = true;
        femaleButton.interactable = true;

        selected.interactable = false;
        selected.isOn = true;
    }

    public MyProfile OnPlayerProfileUpdate(UpdateProfileResponse updateProfileResponse)
    {
        // Copies the server's ratings and name into the last saved profile and shows the name.
        // Before any save, newProfile is null and null is returned.
        if (newProfile != null)
        {
            newProfile.fideRating = updateProfileResponse.fideRating;
            newProfile.rapidRating = updateProfileResponse.rapidRating;
            newProfile.blitzRating = updateProfileResponse.blitzRating;
            newProfile.name = playerName.text = updateProfileResponse.playerName;
        }
        return newProfile;
    }

    public override void hidePopup()
    {
        // Builds the date string exactly as collectData does, so that it can be compared with the
        // baseline's dob.
        int monthIndex = ValueConstants.MONTH_LIST.IndexOf(DOBmonth.text) + 1;
        string currentDay = DOBday.text;
        string monthText = (monthIndex < 10 ? "0" : "") + monthIndex;
        string currentYear = DOByear.text;
        string dob = currentDay.Length == 0 ? "" : currentYear + "-" + monthText + "-" + currentDay + " 00:00:00.0";

        // Any difference from the baseline, or a pending photo, counts as unsaved. A missing state
        // selection counts as a change when the baseline had one.
        if (uploadedPic != null ||
            !playerName.text.Trim().Equals(myOldProfile.name) ||
            !dob.Equals(myOldProfile.dob) ||
            !(maleButton.isOn ? maleText.text : (femaleButton.isOn ? femaleText.text : "")).Equals(myOldProfile.gender) ||
            !fatherName.text.Equals(myOldProfile.fatherName) ||
            !motherName.text.Equals(myOldProfile.motherName) ||
            !mobile1.text.Equals(myOldProfile.mobile1) ||
            !mobile2.text.Equals(myOldProfile.mobile2) ||
            !email.text.Equals(myOldProfile.email) ||
            !countryPlayerID.text.Equals(myOldProfile.countryID) ||
            int.Parse((fideId.text.Length > 0) ? fideId.text.Trim() : "0") != myOldProfile.fideID ||
            (selectedState == null && myOldProfile.state.Length > 0) || (selectedState != null && (!selectedState.stateID.Equals(myOldProfile.state))) ||
            !statePlayerID.text.Equals(myOldProfile.stateID) ||
            !language.text.Equals(myOldProfile.language) ||
            !city.text.Equals(myOldProfile.city) ||
            !description.text.Equals(myOldProfile.description) ||
            contactMeButton.isOn != myOldProfile.contactMe ||
            profileImageType != myOldProfile.profileImageType)
        {
            ConfirmationPopup confirmationPopup = PrefabHandler.Instance.getSingleTonPrefabs<ConfirmationPopup>(PopupLayer.Instance.Layer2);
            confirmationPopup.SetMessage("Unsaved Changes", "There are unsaved changes.\nDo you want to save it?");
            confirmationPopup.SetYesNoButtonText("Save", "Discard", 40);
            // Save runs OnSaveClick, which validates and sends but does not close the popup.
            // Discard drops the pending photo and closes without saving.
            confirmationPopup.SetCallback(
                delegate ()
                {
                    confirmationPopup.hidePopup();
                    OnSaveClick();
                },
                delegate ()
                {
                    AudioObject.Instance.PlayButtonClick();
                    confirmationPopup.hidePopup();
                    uploadedPic = null;
                    base.hidePopup();
                }
            );
            confirmationPopup.showPopup();
        }
        else
        {
            base.hidePopup();
        }
    }

    public void OnSaveClick()
    {
        AudioObject.Instance.PlayButtonClick();
        if (validateInputs())
        {
            // Adding contactMe on first chance for any user
            if (contactMeButton.gameObject.activeSelf && !contactMeButton.isOn &&
                myOldProfile != null && myOldProfile.playerId == CommonLib.PlayerInfo.Instance.playerId &&
                !CommonLib.LocalStorageUtils.getBooleanValue("AskedTournamentUpdates"))
            {
                ConfirmationPopup confirmation = PrefabHandler.Instance.getSingleTonPrefabs<ConfirmationPopup>(PopupLayer.Instance.Layer2);
                confirmation.SetMessage("Tournament Updates", "Receive any future Tournament Updates happening in Chess Era?");
                confirmation.SetCallback( /*YES*/ delegate ()
                {
                    contactMeButton.isOn = true;
                    continueSave();
                    confirmation.hidePopup();
                },
                /*NO*/ delegate ()
                {
                    contactMeButton.isOn = false;
                    continueSave();
                    confirmation.hidePopup();
                }
                );
                confirmation.showPopup();
                // The flag is stored as soon as the question is shown, so the question is not
                // asked again whichever answer is given. Both answers continue the save.
                LocalStorageUtils.storeLocally("AskedTournamentUpdates", true);
                return;
            }
            continueSave();
        }
    }

    private void continueSave()
    {
        // createNewProfile has to run first, because it fills newProfile and moves the baseline
        // before the message is built.
        createNewProfile();

        UpdateProfile message = new UpdateProfile();
        message.profile = newProfile;

        MessageHandler.Instance.SendMessage(message);
    }

    private void createNewProfile()
    {
        // The upload starts together with the profile save. The time is stored in ticks under the
        // same PhotoChangeTime key that onProfileImageClicked checks.
        if (uploadedPic != null)
        {
            ImageHandler.Instance.UploadImage(uploadedPic, myOldProfile.playerId);
            InformationPopup informationPopup = PrefabHandler.Instance.getSingleTonPrefabs<InformationPopup>(PopupLayer.Instance.Layer2);
            informationPopup.SetMessage("Photo Validation", "Your photo will be validated and will be visible to all within 24hrs.", "Okay");
            informationPopup.showPopup();
            LocalStorageUtils.storeLocally("PhotoChangeTime", System.DateTime.Now.Ticks);
        }
        uploadedPic = null;
        // The image cache is cleared only when the type changes to 0 from some other type.
        if (profileImageType == 0 && myOldProfile.profileImageType != profileImageType)
        {
            ImageHandler.Instance.ClearCache();
        }

        newProfile = collectData(myOldProfile);
        // The saved profile becomes the new baseline, the same object as newProfile, so hidePopup
        // reports no changes right after a save.
        myOldProfile = newProfile;
    }

    public void OnDeleteAccountClick()
    {
        AudioObject.Instance.PlayButtonClick();
        AccountDeleteConfirmationPopup accountDeleteConfirmationPopup = PrefabHandler.Instance.getSingleTonPrefabs<AccountDeleteConfirmationPopup>(PopupLayer.Instance.Layer2);
        accountDeleteConfirmationPopup.showPopup();
    }

    public void OnResetPasswordClick()
    {
        AudioObject.Instance.PlayButtonClick();
        // The label's text decides what happens. "Reset\nPassword" asks the controller to reset,
        // while "Password\n<temp>" passes the second line on as a local ResetPasswordResponse
        // without a new request. UpdateTemporaryPassword writes both formats.
        if (resetPasswordText.text.Contains("Reset"))
        {
            BaseController.Instance.ResetPassword(myOldProfile.playerId, playerName.text.Trim());
        }
        else
        {
            BaseController.Instance.OnPasswordResetResponse(new ResetPasswordResponse()
            {
                temporaryPassword = resetPasswordText.text.Split(new char[] { '\n' }, System.StringSplitOptions.RemoveEmptyEntries)[1]
            });
        }
    }

    public string PlayerName
    {
        get { return playerName.text.Trim(); }
    }

    /// <summary>
    /// Null or empty gives the reset label. Anything else shows the temporary password on the
    /// second line, where OnResetPasswordClick reads it back.
    /// </summary>
    public void UpdateTemporaryPassword(string temporaryPassword)
    {
        if (temporaryPassword != null && temporaryPassword.Length > 0)
        {
            resetPasswordText.text = "Password\n" + temporaryPassword;
        }
        else
        {
            resetPasswordText.text = "Reset\nPassword";
        }
    }

    public void OnRemoveUserClick()
    {
        AudioObject.Instance.PlayButtonClick();
        // <0> is replaced with the baseline name and <1> with the current institution's name. Only
        // the confirm button sends the DeleteUserRequest.
        string message = "Remove '<0>' from '<1>'?";
        message = message.Replace("<0>", myOldProfile.name);
        message = message.Replace("<1>", GlobalData.Instance.CurrentInstitution.institutionName);
        ConfirmationPopup confirmationPopup = PrefabHandler.Instance.getSingleTonPrefabs<ConfirmationPopup>(PopupLayer.Instance.Layer2);
        confirmationPopup.SetMessage("Are you sure?", message);
        confirmationPopup.SetCallback(
            delegate ()
            {
                DeleteUserRequest request = new DeleteUserRequest();
                request.userId = myOldProfile.playerId;
                Messages.MessageHandler.Instance.SendMessage(request);
                confirmationPopup.hidePopup();
            },
            confirmationPopup.hidePopup
        );
        confirmationPopup.showPopup();
    }

    #region Profile Creation

    public void OnAddStudentClick()
    {
        addUser(1);
    }

    public void OnAddCoachClick()
    {
        // Keeps a userType that is already above 1 and raises 0 or 1 to 2. For example 1 becomes 2
        // and 3 stays 3.
        int userType = singlePlayerProfile.profile.userType;
        if (userType <= 1)
        {
            userType = 2;
        }
        addUser(userType);
    }

    private void addUser(int userType)
    {
        AudioObject.Instance.PlayButtonClick();
        if (validateInputs())
        {
            // The profile is built, any photo uploaded, and the baseline moved before the coach
            // confirmation. Answering No leaves those steps done.
            createNewProfile();
            if (userType > 1)
            {
                string message = "Do you want to add '<0>' as a Coach?";
                // The name comes from the profile given to SetData, not from the edited field.
                message = message.Replace("<0>", singlePlayerProfile.profile.name);
                ConfirmationPopup confirmationPopup = PrefabHandler.Instance.getSingleTonPrefabs<ConfirmationPopup>(PopupLayer.Instance.Layer2);
                confirmationPopup.SetMessage("Are you sure?", message);
                confirmationPopup.SetCallback(/*YES*/ delegate ()
                {
                    continueUserAdd(userType);
                    confirmationPopup.hidePopup();
                },
                /*NO*/ confirmationPopup.hidePopup
                );
                confirmationPopup.showPopup();
            }
            else
            {
                continueUserAdd(userType);
            }
        }
    }

    private void continueUserAdd(int userType)
    {
        // The wrapper's profile is replaced by the built one. The userType is then written onto
        // that same object, which is also the baseline.
        singlePlayerProfile.profile = newProfile;
        singlePlayerProfile.profile.userType = userType;

        CreateUserRequest request = new CreateUserRequest();
        request.playerProfile = singlePlayerProfile;

        MessageHandler.Instance.SendMessage(request);
    }

    #endregion

    /// <summary>
    /// Chooses which action buttons SetData shows and how some fields lock: editing, viewing
    /// another member, or adding a new user.
    /// </summary>
    public enum ProfilePopupType
    {
        EditingProfile,
        MembersProfile,
        ProfileToAdd
    }
}
