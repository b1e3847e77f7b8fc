/*
 * Clones this rating range row into the same parent. The original then swaps its add button for
 * remove, and delete destroys the row.
 */
using UnityEngine;

public class RatingRange : MonoBehaviour {
    [SerializeField] private GameObject addButton = null;
    [SerializeField] private GameObject removeButton = null;

    public void onClickAdd()
    {
        Instantiate(this, transform.parent, false);
        addButton.SetActive(false);
        removeButton.SetActive(true);
    }

    public void onClickDelete()
    {
        Destroy(gameObject);
    }
}
