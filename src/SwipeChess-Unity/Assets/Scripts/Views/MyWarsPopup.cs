/*
 * Lists the player's finished wars. Awake creates a WarsScrollPanel of the history type inside
 * warsListHolder before base setup. SetData clears the search and requests the full list. Typed
 * search text is passed straight to the panel.
 */
using Messages;
using UnityEngine;
using UnityEngine.UI;

public class MyWarsPopup : BasePopup
{
    [SerializeField] private Transform warsListHolder;
    [SerializeField] private InputField searchInput;

    private WarsScrollPanel completedWarsList;

    protected override void Awake()
    {
        completedWarsList = PrefabHandler.Instance.getNewPrefab<WarsScrollPanel>(warsListHolder);
        completedWarsList.SetPanelType(MessageDataConstants.WarsListType.MyWarsHistory);
        base.Awake();
    }

    public void SetData()
    {
        searchInput.text = "";
        completedWarsList.SendWarRequest(searchInput.text);
    }

    public void OnSearchInput(string searchString)
    {
        completedWarsList.OnSearchInput(searchString);
    }
}
