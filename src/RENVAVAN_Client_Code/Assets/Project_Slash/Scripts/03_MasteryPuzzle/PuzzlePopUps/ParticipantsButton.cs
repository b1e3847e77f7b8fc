/*
 * Places the participants button during Awake near the top edge of the screen. In landscape it
 * sits just left of the table's bottom background; in portrait it sits at the right edge. For
 * online coaching it is shrunk to 70%, and a click opens the puzzle participants popup.
 */
using DG.Tweening;
using UnityEngine;
using CommonLib.InspectorButtons;
using CommonLib;

public class ParticipantsButton : MonoBehaviour
{
    Vector2 buttonSize;

    private void Awake()
    {
        Vector2 position = new Vector2();
        buttonSize = ((RectTransform)gameObject.transform).sizeDelta;
        float bottomModifier = 0.5f;
        if (GameTableController.Instance.IsOnlineCoaching)
        {
            bottomModifier = 0.6f;
            // buttonSize is scaled along with the transform, so the offsets below use the button's
            // visible size rather than its unscaled sizeDelta.
            buttonSize.x  *= 0.7f;
            buttonSize.y *= 0.7f;
            gameObject.transform.localScale = new Vector3(0.7f, 0.7f);
        }

        position.y = GameConstants.TOP_END - buttonSize.y * bottomModifier;
        if (GlobalData.Instance.IsLandscape)
        {
            position.x = GameTableController.Instance.BottomBG.localPosition.x - GameTableController.Instance.BottomBG.sizeDelta.x * 0.5f - buttonSize.x * 0.5f;
        }
        else
        {
            position.x = GameConstants.RIGHT_END - buttonSize.x * 0.5f;
        }
        ViewUtils.SetPosition(gameObject.transform, position);
    }

    public void SetButtonAtTopRight()
    {
        // Relies on the buttonSize stored in Awake and insets the button by three quarters of that
        // size from the top-right corner.
        ViewUtils.SetPosition(gameObject.transform, GameConstants.RIGHT_END - buttonSize.x * 0.75f, GameConstants.TOP_END - buttonSize.y * 0.75f);
    }

    public void OnClick()
    {
        AudioObject.Instance.PlayButtonClick();
        GameTableController.Instance.ShowPuzzleParticipantsPopup();
    }
}
