/*
 * Lets the user pick one tournament category and a from/to table range to watch, and stores the
 * choice in the TablesToMonitor object handed to SetData. SetData fills the category buttons,
 * reselects the category whose ID matches the stored categoryId, then normalises the stored range.
 * Picking a category sets selectedCategory and selectedPairingList, and validateFromAndTo uses
 * that pairing list's size as the upper bound for the range. The input fields and the edit popup
 * both feed their values back through validateFromAndTo, so the fields and tablesToMonitor always
 * end up holding the same numbers.
 */
using System.Collections.Generic;
using System.Linq;
using CommonLib;
using Messages;
using UnityEngine;
using UnityEngine.UI;

public class TableSelectionPanel : MonoBehaviour
{
	[SerializeField]
	private GameObject headerPanel;

	[SerializeField]
	private List<WatchAllCategoryButton> categoryButtonList;

	[SerializeField]
	private InputField fromInput;
	[SerializeField]
	private RectTransform fromText;

	[SerializeField]
	private InputField toInput;
	[SerializeField]
	private RectTransform toText;

	[SerializeField]
	private GameObject addButton;

	[SerializeField]
	private GameObject editButton;

	[SerializeField]
	private GameObject deleteButton;

	CommonUtils.GenericCallback addClickCallback;
	CommonUtils.GenericCallback deleteClickCallback;

	TournamentInfo tournamentInfo;
	//used to show current number of tables
	List<TournamentPairingCategory> pairingCategoryList;

	TournamentCategory selectedCategory;
	TournamentPairingCategory selectedPairingList;

	private const int HEIGHT_WITH_HEADER = 200;
	private const int HEIGHT_WITHOUT_HEADER = 150;
	
	private const int FROM_X_POS_WITH_EDIT = -200;
	private const int FROM_X_POS_WITHOUT_EDIT = -150;
	
	private const int TO_X_POS_WITH_EDIT = 20;
	private const int TO_X_POS_WITHOUT_EDIT = 100;

	private TablesToMonitor tablesToMonitor;

	/// <summary>
	/// The category must be selected before validateFromAndTo runs, because the range is clamped
	/// against the selected category's pairing count.
	/// </summary>
	public void SetData(TournamentInfo tournament, List<TournamentPairingCategory> pairingCategoryList,TablesToMonitor tablesToMonitor,
		CommonUtils.GenericCallback addCallback, CommonUtils.GenericCallback deleteCallback)
	{
		gameObject.SetActive(true);
		tournamentInfo = tournament;
		this.pairingCategoryList = pairingCategoryList;
		this.tablesToMonitor = tablesToMonitor;

		addClickCallback = addCallback;
		deleteClickCallback = deleteCallback;

		int len1 = tournament.categoryList.Count;
		int len2 = categoryButtonList.Count;

		// Only the shared prefix is filled here. With 3 categories and 5 buttons, buttons 0 to 2
		// are set and 3 to 4 are hidden below. With 5 categories and 3 buttons, 2 clones of button
		// 0 are added.
		int len = len1 < len2 ? len1 : len2;
		WatchAllCategoryButton selectedButtonByDefault = null;
		for (int i = 0; i < len; ++i)
		{
			categoryButtonList[i].SetData(tournament.categoryList[i].categoryID, tournament.categoryList[i].categoryName,
				onCategoryButtonSelect);
			if (tournament.categoryList[i].categoryID == tablesToMonitor.categoryId)
			{
				selectedButtonByDefault = categoryButtonList[i];
			}
		}

		// Cloning uses categoryButtonList[0], so at least one button must be assigned in the
		// inspector whenever categories outnumber buttons.
		for (int i = len2; i < len1; ++i)
		{
			//instantiate new 
			WatchAllCategoryButton newButton = Instantiate(categoryButtonList[0], categoryButtonList[0].transform.parent, false);
			newButton.SetData(tournament.categoryList[i].categoryID, tournament.categoryList[i].categoryName, onCategoryButtonSelect);
			if (tournament.categoryList[i].categoryID == tablesToMonitor.categoryId)
			{
				selectedButtonByDefault = newButton;
			}

			categoryButtonList.Add(newButton);
		}

		for (int i = len1; i < len2; ++i)
		{
			//hide unaccounted buttons
			categoryButtonList[i].gameObject.SetActive(false);
		}

		// If no category matches the stored categoryId, nothing is selected and the range is
		// checked against whatever pairing list was selected before.
		if (selectedButtonByDefault != null)
		{
			onCategoryButtonSelect(selectedButtonByDefault);
		}

		validateFromAndTo(this.tablesToMonitor.tablesFrom, this.tablesToMonitor.tablesTo);

		// A single category needs no category header, so the panel shrinks.
		if (len1 <= 1)
		{
			//less space ......
			transform.SetHeight(HEIGHT_WITHOUT_HEADER);
			headerPanel.SetActive(false);
		}
		else
		{
			transform.SetHeight(HEIGHT_WITH_HEADER);
			headerPanel.SetActive(true);
		}

		// Without pairing data there is no table count to edit, so the edit button is hidden and
		// the from/to fields move into its space.
		if (this.pairingCategoryList == null)
		{
			//edit button is not to be shown.............
			editButton.SetActive(false);
			fromText.SetXPos(FROM_X_POS_WITHOUT_EDIT);
			fromInput.transform.SetXPos(FROM_X_POS_WITHOUT_EDIT);

			toText.SetXPos(TO_X_POS_WITHOUT_EDIT);
			toInput.transform.SetXPos(TO_X_POS_WITHOUT_EDIT);
		}
		else
		{
			editButton.SetActive(true);
			fromText.SetXPos(FROM_X_POS_WITH_EDIT);
			fromInput.transform.SetXPos(FROM_X_POS_WITH_EDIT);

			toText.SetXPos(TO_X_POS_WITH_EDIT);
			toInput.transform.SetXPos(TO_X_POS_WITH_EDIT);
		}
	}

	/// <summary>
	/// Every button's IsSelected is set, so exactly the clicked one shows as selected. Its category
	/// is then looked up by ID, and its pairing list is found by the same ID, or left null.
	/// </summary>
	private void onCategoryButtonSelect(object selectedButton)
	{
		foreach (WatchAllCategoryButton button in categoryButtonList)
		{
			bool equality = button.Equals(selectedButton);
			button.IsSelected = equality;
			if (equality)
			{
				int len = tournamentInfo.categoryList.Count;
				for (int i = 0; i < len; ++i)
				{
					if (tournamentInfo.categoryList[i].categoryID == button.CategoryID)
					{
						selectedCategory = tournamentInfo.categoryList[i];
						tablesToMonitor.categoryId = selectedCategory.categoryID;
						selectedPairingList = null;
						if (pairingCategoryList != null)
						{
							int len2 = pairingCategoryList.Count;
							for (int j = 0; j < len2; j++)
							{
								if (pairingCategoryList[j].categoryID == tournamentInfo.categoryList[i].categoryID)
								{
									selectedPairingList = pairingCategoryList[j];
									break;
								}
							}
						}

						break;
					}
				}
			}
		}
	}

	/// <summary>
	/// Empty fields become "0", which validateFromAndTo turns into the defaults of 1 and 15.
	/// </summary>
	public void OnInputFocusOut()
	{
		if (fromInput.text.Length == 0)
		{
			fromInput.text = "0";
		}

		if (toInput.text.Length == 0)
		{
			toInput.text = "0";
		}

		validateFromAndTo(int.Parse(fromInput.text), int.Parse(toInput.text));
	}

	/// <summary>
	/// From 0 becomes 1, and to 0 becomes 15. To is raised to from if smaller, then both are capped
	/// at the pairing count. For example, with 10 pairings, 0 and 0 become 1 and 15, and then to
	/// becomes 10. With 8 pairings, 12 and 5 become 8 and 8.
	/// </summary>
	private void validateFromAndTo(int tablesFrom, int tablesTo)
    {
        if (tablesFrom == 0)
        {
            tablesFrom = 1;
        }
        else if (selectedPairingList != null && tablesFrom > selectedPairingList.pairingList.Count)
        {
            tablesFrom = selectedPairingList.pairingList.Count;//set the maximum table count at game tables
        }

        if (tablesTo == 0)
        {
            tablesTo = 15;
        }

        if (tablesTo < tablesFrom)
        {
            tablesTo = tablesFrom;
        }

        if (selectedPairingList != null && tablesTo > selectedPairingList.pairingList.Count)
        {
            tablesTo = selectedPairingList.pairingList.Count;//set the maximum table count at game tables
        }


        // The corrected numbers are written back so the fields show what was actually stored.
        fromInput.text = tablesFrom + "";
        toInput.text = tablesTo + "";

		tablesToMonitor.tablesFrom = tablesFrom;
		tablesToMonitor.tablesTo = tablesTo;
	}

	public bool ShowAddButton
	{
		set
		{
			addButton.SetActive(value);
		}
	}

	public bool ShowDeleteButton
	{
		set
		{
			deleteButton.SetActive(value);
		}
	}

	public TablesToMonitor TablesToMonitor
	{
		get
		{
			return tablesToMonitor;
		}
	}

	public void OnAddClick()
	{
		AudioObject.Instance.PlayButtonClick();
		addClickCallback?.Invoke();
	}

	/// <summary>
	/// The panel is hidden before the callback runs, so the callback sees it inactive.
	/// </summary>
	public void OnDeleteClick()
	{
		AudioObject.Instance.PlayButtonClick();
		ClearSelection();
		deleteClickCallback?.Invoke();
	}

	public void OnEditTablesClick()
	{
		AudioObject.Instance.PlayButtonClick();
		TournamentWatchAllTableButtonsPopup tableButtonsPopup = PrefabHandler.Instance.getSingleTonPrefabs<TournamentWatchAllTableButtonsPopup>(PopupLayer.Instance.Layer2, true);
		// With no pairing list, the popup is told there are 0 tables. Its chosen range goes
		// through the same clamping as typed input.
		tableButtonsPopup.SetData(selectedCategory.categoryName, selectedPairingList != null ? selectedPairingList.pairingList.Count : 0, tablesToMonitor.tablesFrom,
			tablesToMonitor.tablesTo, () =>
			{
				validateFromAndTo(tableButtonsPopup.SelectedFrom, tableButtonsPopup.SelectedTo);
			});
		tableButtonsPopup.showPopup(0);
	}

	/// <summary>
	/// This only deactivates the panel. The stored category and range are kept until the next
	/// SetData.
	/// </summary>
	public void ClearSelection()
	{
		gameObject.SetActive(false);
	}
}
