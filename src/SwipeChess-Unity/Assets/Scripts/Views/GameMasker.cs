/*
 * Destroys its own GameObject, with its children, when the mask is clicked.
 */
using UnityEngine;

public class GameMasker : MonoBehaviour
{
    public void OnMaskClick()
    {
        Destroy(gameObject);
    }
}
