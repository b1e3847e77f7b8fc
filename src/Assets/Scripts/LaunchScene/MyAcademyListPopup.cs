using System.Collections.Generic;
using CommonLib;
using Messages;
using UnityEngine;

public class MyAcademyListPopup : BasePopup
{
    [SerializeField] private ListSelectionItem listItem;

    private List<ListSelectionItem> addedItems = new List<ListSelectionItem>();

    public override void showPopup(float autoCloseInSeconds = 0)
    {
        setAcademyList();
        base.showPopup(autoCloseInSeconds);
    }

    private void setAcademyList()
    {
        foreach (ListSelectionItem item in addedItems)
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

        listItem.gameObject.SetActive(institutionList.Count > 0);
        for (int i = 0; i < institutionList.Count; i++)
        {
            ListSelectionItem item = listItem;
            if (i > 0)
            {
                item = Instantiate(listItem);
                item.transform.SetParent(listItem.transform.parent, false);
                addedItems.Add(item);
            }
            item.SetData(institutionList[i].institutionName, institutionList[i], onAcademySelect);
            item.Selected = institutionList[i].institutionId == GlobalData.Instance.CurrentInstitutionID;
        }
    }

    private void onAcademySelect(object academyName)
    {
        Institution selected = null;
        foreach (ListSelectionItem item in getAllItems())
        {
            if (item.Key.Equals(academyName))
            {
                selected = (Institution)item.DataValue;
            }
        }
        hidePopup();
        if (selected != null && selected.institutionId != GlobalData.Instance.CurrentInstitutionID)
        {
            GlobalData.Instance.CurrentInstitution = selected;
            LocalStorageUtils.storeLocally("currentInstitution", selected.toJSON());
            LoginHandler.Instance.StartLogin(true);
        }
    }

    private List<ListSelectionItem> getAllItems()
    {
        List<ListSelectionItem> items = new List<ListSelectionItem>(addedItems);
        items.Insert(0, listItem);
        return items;
    }
}
