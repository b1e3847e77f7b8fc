/*
 * Rebuilds the academy rows every time the popup opens, then shows it. Rows come from the stored
 * MyInstitutionsResponse or, when none is stored, from the current institution alone. The
 * serialized academyView is both template and first row, and the clones made for later rows are
 * kept in addedItems so the next showing can destroy them.
 */
using System.Collections.Generic;
using Messages;
using UnityEngine;

public class MyAcademyListPopup : BasePopup
{
    [SerializeField] private AcademyView academyView;

    private List<AcademyView> addedItems = new List<AcademyView>();

    public override void showPopup(float autoCloseInSeconds = 0)
    {
        // The list is rebuilt before the base show, so the popup never appears with rows from an
        // earlier showing.
        setAcademyList();
        base.showPopup(autoCloseInSeconds);
    }

    // One AcademyView row per academy of the player; a row's switch button asks to switch to it
    private void setAcademyList()
    {
        // Only the clones are destroyed; the template stays and is reused as row 0.
        foreach (AcademyView item in addedItems)
        {
            Destroy(item.gameObject);
        }
        addedItems.Clear();

        List<Institution> institutionList = new List<Institution>();
        MyInstitutionsResponse myInstitutions = GlobalData.Instance.GetStoredSocketMessage<MyInstitutionsResponse>();
        if (myInstitutions != null && myInstitutions.institutionList != null)
        {
            institutionList.AddRange(myInstitutions.institutionList);
        }
        else if (GlobalData.Instance.CurrentInstitution != null)
        {
            institutionList.Add(GlobalData.Instance.CurrentInstitution);
        }

        // With no academies at all, the template row is hidden instead of left showing old data.
        academyView.gameObject.SetActive(institutionList.Count > 0);
        for (int i = 0; i < institutionList.Count; i++)
        {
            // Row 0 reuses the template; each later row is a clone under the same parent, with
            // worldPositionStays false keeping its local layout. For example, three academies give
            // the template plus two clones.
            AcademyView item = academyView;
            if (i > 0)
            {
                item = Instantiate(academyView);
                item.name = academyView.name;
                item.transform.SetParent(academyView.transform.parent, false);
                addedItems.Add(item);
            }
            item.SetData(institutionList[i]);
        }
    }
}
