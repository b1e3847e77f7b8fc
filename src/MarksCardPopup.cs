/*
 * Exports one image per non-coach member of each chat group loaded for the current institution.
 * GenerateMarksCards loads the groups and resets groupIndex and memberIndex. saveNextMarksCard
 * steps through the members, downloads each one's picture and requests the full profile.
 * OnSinglePlayerProfile fills the card and starts takeScreenShot, which captures the card, stores
 * the PNG and advances to the next member. The chain continues only through OnSinglePlayerProfile,
 * and once the last group is passed all stored files go to a single save prompt.
 */
using CommonLib;
using Messages;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static CommonLib.CommonUtils;

public class MarksCardPopup : BasePopup
{
	[SerializeField] private RectTransform fullMarksCard;
	[SerializeField] private TextMeshProUGUI waterMark;
	[SerializeField] private TextMeshProUGUI playerName;
	[SerializeField] private GameObject parentNameHolder;
	[SerializeField] private TextMeshProUGUI parentNameHeader;
	[SerializeField] private TextMeshProUGUI parentName;
	[SerializeField] private TextMeshProUGUI dateOfBirth;
	[SerializeField] private TextMeshProUGUI batch;
	[SerializeField] private TextMeshProUGUI yearMonth;
	[SerializeField] private GameObject profilePicHolder;
	[SerializeField] private Image profilePic;
	List<ChatGroup> chatGroupList;
	int groupIndex;
	int memberIndex;
	/// <summary>
	/// Parallel lists: the file name and the PNG bytes at the same index belong to one card.
	/// </summary>
	private List<string> fileNameList = new List<string>();
	private List<byte[]> fileDataList = new List<byte[]>();

	void Start()
	{
		waterMark.text = "";
		string[] str = { "Chess Era", GlobalData.Instance.CurrentInstitution.institutionName };
		// Builds 40 rows of 15 entries that alternate the two strings, with each row shifted by
		// one: row 0 starts with the first string and row 1 with the second.
		for (int i = 0; i < 40; i++)
		{
			for (int j = 0; j < 15; j++)
			{
				waterMark.text += str[(i + j) % 2] + "      ";
			}
			waterMark.text += "\n";
		}
	}

	public void GenerateMarksCards()
	{
		AudioObject.Instance.PlayButtonClick();
		chatGroupList = SQLConnection.Instance.GetChatGroupList(SQLiteConstants.UserGroupType.OnlyNonSingleUserGroup,
			GlobalData.Instance.CurrentInstitutionID, -1);
		groupIndex = 0;
		memberIndex = 0;

		// Clearing here stops a repeated export from carrying over cards from the previous run.
		fileNameList.Clear();
		fileDataList.Clear();
		saveNextMarksCard();
	}

	private void saveNextMarksCard()
	{
		// Expects at least one group, since index 0 is read without a count check on the first
		// call.
		ChatGroup chatGroup = chatGroupList[groupIndex];
		if (memberIndex < chatGroup.membersList.Count)
		{
			PlayerChat player = chatGroup.membersList[memberIndex];
			// Coaches get no card; the index moves on and the walk continues by recursion inside
			// the same call.
			if (player.isCoach)
			{
				memberIndex++;
				saveNextMarksCard();
				return;
			}

			ImageHandler.Instance.DownloadProfilePic(player.playerId, player.fbId, player.profilePicType, delegate (Sprite downloadedSprite)
			{
				profilePic.sprite = downloadedSprite;
				// The picture frame is hidden when the downloaded sprite is one of the shared
				// default profile sprites.
				profilePicHolder.SetActive(!downloadedSprite.Equals(CommonSprites.Instance.SingleProfilePicBig) &&
					!downloadedSprite.Equals(CommonSprites.Instance.SingleProfilePic));
				BaseController.Instance.SendGetSinglePlayerProfile(player.playerId);
			},
			true, true);
		}
		else
		{
			// Moving to the next group resets memberIndex so that group starts from its first
			// member.
			groupIndex++;
			memberIndex = 0;
			if (groupIndex < chatGroupList.Count)
				saveNextMarksCard();
			else // all done
				UtilsLayer.Instance.ShowSaveFilePrompt(fileNameList, fileDataList, delegate (object path)
				{
					hidePopup();
					Toast.Instance.ShowToast("All the Marks Cards exported successfully.",
						2, Toast.DisplayPosition.Bottom);
				});
		}
	}

	public void OnSinglePlayerProfile(SinglePlayerProfile playerProfile)
	{
		string name = "";

		string[] parts = playerProfile.profile.name.Split(ValueConstants.SPACE_SPLIT_OPTION,
			System.StringSplitOptions.RemoveEmptyEntries);
		if (parts != null)
		{
			foreach (string n in parts)
			{
				// Each word becomes a size-40 capital initial followed by the rest in size-30
				// upper case; "ab cd" gives two such tag pairs, each followed by a space.
				name += "<size=40>" + n.Substring(0, 1).ToUpper() + "</size><size=30>" +
					n.Substring(1).ToUpper() + "</size> "; // "FIRST NAME LAST NAME"
			}
		}
		// Drops the trailing space; a name with no words would make the length argument -1, which
		// Substring rejects.
		playerName.text = name.Substring(0, name.Length - 1);

		string fatherName = playerProfile.profile.fatherName;
		string motherName = playerProfile.profile.motherName;
		parentNameHolder.SetActive(true);
		// The father's name takes priority, the mother's is used only when the father's is null or
		// empty, and the row is hidden when both are.
		if (fatherName != null && fatherName.Length > 0)
		{
			parentNameHeader.text = "Father's Name";
			parentName.text = getCamelCase(fatherName);
		}
		else if (motherName != null && motherName.Length > 0)
		{
			parentNameHeader.text = "Mother's Name";
			parentName.text = getCamelCase(motherName);
		}
		else
		{
			parentNameHolder.SetActive(false);
		}

		var dob = Utilities.ConvertJavaDateToDateTime(playerProfile.profile.dob);
		// Two-digit day, full month name and four-digit year.
		dateOfBirth.text = dob.ToString("dd MMMM, yyyy");

		// groupIndex still points at this member's group, because it advances only after the card
		// is captured.
		batch.text = chatGroupList[groupIndex].groupName;

		yearMonth.text = System.DateTime.Now.ToString("MMMM, yyyy");

		StartCoroutine(takeScreenShot(playerProfile.profile.name + ".png"));
	}

	private string getCamelCase(string name)
	{
		string[] parts = name.Split(ValueConstants.SPACE_SPLIT_OPTION,
			System.StringSplitOptions.RemoveEmptyEntries);
		name = "";
		if (parts != null)
		{
			foreach (string n in parts)
			{
				// Each word gets an upper-case first letter and a lower-case rest, so "hELLO
				// wORLD" becomes "Hello World".
				name += n.Substring(0, 1).ToUpper() + n.Substring(1).ToLower() + " "; // Camel Case
			}
		}
		// remove the last space
		return name.Substring(0, name.Length - 1);
	}

	private IEnumerator takeScreenShot(string fileName)
	{
		// Waits until the frame has rendered so that ReadPixels sees the newly set texts and
		// picture.
		yield return new WaitForEndOfFrame();
		Vector3[] corners = new Vector3[4];
		fullMarksCard.GetWorldCorners(corners);
		Vector2 size = corners[2] - corners[0];
		// Assumes the card is centred on screen: a 900x1200 card on a 1080x1920 screen is read
		// from (90, 360).
		Vector2 position = new Vector2((Screen.width - size.x) / 2, (Screen.height - size.y) / 2);

		Texture2D texture = new Texture2D((int)size.x, (int)size.y, TextureFormat.RGB24, false);
		texture.ReadPixels(new Rect(position.x, position.y, size.x, size.y), 0, 0);
		texture.Apply();

		byte[] bytes = texture.EncodeToPNG();
		// The texture is needed only for encoding, so it is destroyed right away.
		Destroy(texture);

		fileNameList.Add(fileName);
		fileDataList.Add(bytes);

		// One more frame passes before the next member is processed.
		yield return new WaitForEndOfFrame();
		memberIndex++;
		saveNextMarksCard();
	}
}
