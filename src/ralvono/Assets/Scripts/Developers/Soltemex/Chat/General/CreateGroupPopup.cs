/*
 * Form for creating a chat group with a name, an optional icon and an academy or global scope.
 * GlobalSelected and AcademySelected treat the two toggles as a pair: turning one on makes it
 * non-interactable and turns the other off. Start selects academy and hides the academy panel when
 * no institution is current. OnCreateClick checks the name and sends a CreateGroup message, and
 * closing the popup hides the busy cursor.
 */
using UnityEngine;
using UnityEngine.UI;

public class CreateGroupPopup : BasePopup {
    [SerializeField] private RectTransform groupIconHolder;
    [SerializeField] private Image groupIcon;
    [SerializeField] private Text groupName;
    [SerializeField] private Toggle academyButton;
    [SerializeField] private Toggle globalButton;
    [SerializeField] private Text academyNameText;
    [SerializeField] private GameObject academySelectionPanel;
    [SerializeField] private Transform groupNameInput;
    [SerializeField] private Transform createButton;

    private void Start() {
        // Called directly so academy starts selected and locked.
        AcademySelected(true);
        if (GlobalData.Instance.CurrentInstitutionID > 0) {
            academyNameText.text = GlobalData.Instance.CurrentInstitution.institutionName;
        }
        else {
            academySelectionPanel.SetActive(false);
            // Without an institution, the name input and create button are moved up into the space
            // left by the hidden panel.
            ViewUtils.SetYPos(groupNameInput, -170);
            ViewUtils.SetYPos(createButton, -300);            
        }
        groupIconHolder.gameObject.SetActive(false);
    }

    public void OnGroupIconClicked() {
        AudioObject.Instance.PlayButtonClick();
        // A null image restores the default big icon. Otherwise the whole texture becomes a sprite
        // pivoted at its bottom left.
        BaseController.Instance.OnChangeChatGroupIconClick(0, uploadedImage =>
        {
            if (uploadedImage==null) groupIcon.sprite = CommonSprites.Instance.GroupIconBig;
         else groupIcon.sprite = Sprite.Create(uploadedImage, new Rect(0, 0, uploadedImage.width, uploadedImage.height), new Vector2(0, 0));
            adjustGroupIcon();
        });
    }

    private void adjustGroupIcon() {
        // Fits the icon inside the holder with a 20 px margin on each side.
        ViewUtils.SetNativeSize(groupIcon, (int)(groupIconHolder.rect.width - 40), (int)(groupIconHolder.rect.height - 40));
    }

    public void OnCreateClick() {
        string name = groupName.text;
        // Names shorter than 5 characters are rejected: "Chess" is sent, while "Club" shows an
        // information popup.
        if (name.Length >= 5) {
            // Academy scope sends the current institution id as institutionId, and global sends 0.
            int groupId = academyButton.isOn ? GlobalData.Instance.CurrentInstitutionID : 0;
            Messages.CreateGroup msg = new Messages.CreateGroup();
            msg.groupName = name;
            msg.institutionId = groupId;
            Messages.MessageHandler.Instance.SendMessage(msg, true, 1f);
        }
        else {
            InformationPopup infoPopup = PrefabHandler.Instance.getSingleTonPrefabs<InformationPopup>(PopupLayer.Instance.Layer2, true);
            infoPopup.SetMessage("Invalid Group Name", "Group name should be at least 5 letters in length.", "Okay");
            infoPopup.showPopup(0f);
        }
    }

    public void GlobalSelected(bool isOn) {
        // The interactable check makes this a no-op for the toggle that is already selected,
        // including when isOn is set from code.
        if (isOn && globalButton.interactable) {
            globalButton.interactable = false;
            academyButton.interactable = true;
            academyButton.isOn = false;
        }
    }

    public void AcademySelected(bool isOn) {
        if (isOn && academyButton.interactable) {
            academyButton.interactable = false;
            globalButton.interactable = true;
            globalButton.isOn = false;
        }
    }

    protected override void onCloseComplete() {
        base.onCloseComplete();
        PopupLayer.Instance.HideBusyCursor(0L);
    }
    
}
