/*
 * Fills a popup listing one question file's questions. SetData sets the header and prepares the
 * dynamic scroll view with the row prototype. LoadQuestionList then turns each question into row
 * data tagged with the file ID, sizes it, and hands the whole list to the scroll view.
 */
using UnityEngine;
using System.Collections.Generic;
using Messages;
using CommonLib;

public class HomeWorkPopup : BasePopup {

	[SerializeField]
	List<StudentQuestionRow> questionList;

	public List<StudentQuestionRowData> dynamicScrollViewList = new List<StudentQuestionRowData>();
	public Mosframe.DynamicScrollView dynamicScrollView;

	[SerializeField]
	GameObject itemProtoype;

	public void SetData(StudentCourseQuestionListResponse listResponse){
		HeaderText = listResponse.file.nodeName;
		dynamicScrollView.Initialize(itemProtoype.transform as RectTransform);
		LoadQuestionList (listResponse);
	}

	public void LoadQuestionList (StudentCourseQuestionListResponse listResponse){
		// Clearing first makes each load replace the rows instead of adding to them.
		dynamicScrollViewList.Clear();
		for(int i=0; i<listResponse.questionList.Count; i++) {
			StudentQuestionRowData data = new StudentQuestionRowData ();
			data.courseQuestionListItem = listResponse.questionList [i];
			data.fileID = listResponse.file.fileID;
			dynamicScrollViewList.Add (data);
		}

		dynamicScrollView.DataList = getDataList(dynamicScrollViewList);

	}

	private List<Mosframe.DynamicScrollViewData> getDataList(List<StudentQuestionRowData> dynamicScrollViewList){
		List<Mosframe.DynamicScrollViewData> dsvDataList = new List<Mosframe.DynamicScrollViewData>();
		foreach(var item in dynamicScrollViewList) {
			item.SetItemSize();
			dsvDataList.Add (item);
		}
		return dsvDataList;
	}
}
