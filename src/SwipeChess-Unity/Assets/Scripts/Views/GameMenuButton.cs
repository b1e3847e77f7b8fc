/*
 * Plays the click sound and asks GameTableController to open the game menu.
 */
using UnityEngine;

public class GameMenuButton : MonoBehaviour
{
    public void OnMenuClick()
    {
        AudioObject.Instance.PlayButtonClick();
        GameTableController.Instance.ShowGameMenu();
    }
}
