/*
 * Keeps one shared list of open popups in the order they were registered, and treats the last
 * entry as the top one. SetNewPopup adds a popup and then notifies every listed popup, the new one
 * included. RemovePopupEntry drops a popup from the list. The list also drives resume
 * notifications, closing all popups, and back-button closing.
 */
using System.Collections.Generic;

class PopupUtils
{
    static readonly PopupUtils instance = new PopupUtils();

    private List<BasePopup> openedPopups = new List<BasePopup>();
    public static PopupUtils Instance
    {
        get { return instance; }
    }

    private PopupUtils() { }

    public void SetNewPopup(BasePopup popup)
    {
        if(!openedPopups.Contains(popup))
        {
            openedPopups.Add(popup);
            NewPopupAddedCallback(popup);
        }

       
    }

    public void OnAppResume()
    {
        for (int i = 0; i < openedPopups.Count; i++)
        {
            openedPopups[i].OnAppResume();
        }
    }

    public void CloseAllPopups()
    {
        // The count is read once, so the loop runs that many times even if removal shrinks the
        // list; each pass targets whatever is at index 0, and the list is cleared afterwards
        // regardless.
        for (int i = openedPopups.Count, j = 0; j < i; j++)
        {
            openedPopups[0].OpenClosePoint = null;
            openedPopups[0].RemoveFromOutside(true);
        }
        openedPopups.Clear();
    }

    public bool CloseTopPopup(bool fromBackButton)
    {
        if (!HasClosedAllPopups)
        {
            // Walks from the newest popup down. Without the back button the newest one is closed
            // at once. With it, the first popup that allows back-button closing is notified and
            // closed. Returns false when the list is empty or no popup allows it.
            for (int i = openedPopups.Count - 1; i >= 0; i--)
            {
                BasePopup tBase = openedPopups[i];
                if(!fromBackButton)
                {
                    tBase.RemoveFromOutside();
                    return true;
                }
                else
                {
                    if (tBase.CloseWithBackButton)
                    {
                        tBase.removingFromBackKey();
                        tBase.RemoveFromOutside();
                        return true;
                    }
                }
            }
        }
        return false;
    }

    public void RemovePopupEntry(BasePopup popup)
    {
        if (openedPopups.Contains(popup))
        {
            openedPopups.Remove(popup);
        }
    }

    public void NewPopupAddedCallback(BasePopup popup)
    {
        for (int i = 0; i < openedPopups.Count; i++)
        {
            openedPopups[i].OnNewPopupAdded(popup);
        }
    }

    public bool HasClosedAllPopups
    {
        get
        {
            return openedPopups.Count <= 0;
        }
    }
}
