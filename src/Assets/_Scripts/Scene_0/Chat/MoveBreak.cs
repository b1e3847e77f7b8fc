/*
 * Displays the move label text for one move separator row.
 */
using UnityEngine;
using UnityEngine.UI;
public class MoveBreak : MonoBehaviour {

    [SerializeField]
    private Text moveName;

    public void SetMoveName (string moveName) {
        this.moveName.text = moveName;
    }

}
