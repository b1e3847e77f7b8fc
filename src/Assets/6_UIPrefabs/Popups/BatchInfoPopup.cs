/*
 * Shows a batch popup built from a chat group. The group name is used as both header and title,
 * and the member count is shown. Members are split by their coach flag into two comma-separated
 * name lists. The icon starts as the shared group picture and is handed to ImageHandler to
 * download the group's own picture.
 */
using Messages;
using UnityEngine;
using UnityEngine.UI;

public class BatchInfoPopup : BasePopup {
	[SerializeField] private Image batchIcon;
	[SerializeField] private Text batchNameText, membersCountText, coachesText, studentsText;

	public void SetData (ChatGroup chatGroup) {
		HeaderText = chatGroup.groupName;
		batchNameText.text = chatGroup.groupName;
		string coaches = "", students = "";
		// A missing member list counts as zero members, so the count reads "0 Members" and the
		// students line shows the empty-batch text.
		int memberCount = chatGroup.membersList != null ? chatGroup.membersList.Count : 0;
		for (int i = 0; i < memberCount; i++) {
			PlayerChat member = chatGroup.membersList [i];
			if (member.isCoach) {
				coaches += (coaches.Length > 0 ? ", " : "") + member.name;
			} else {
				students += (students.Length > 0 ? ", " : "") + member.name;
			}
		}
		membersCountText.text = memberCount + (memberCount == 1 ? " Member" : " Members");
		coachesText.text = coaches;
		studentsText.text = students.Length > 0 ? students : "The Batch is EMPTY";
		batchIcon.sprite = CommonSprites.Instance.GroupProfilePic;
		ImageHandler.Instance.DownloadGroupPics (chatGroup.groupId, batchIcon);
	}
}
