/*
 * Lets the player pick a game variation and whether the new game is rated, and writes both into
 * the game creation request. SetData selects the first offered variation, or Standard when none is
 * offered. Every selection reports the variation's name through the callback. Rating stays off
 * whenever the game is against the computer, whatever the toggle shows.
 */
using System.Collections.Generic;
using CommonLib;
using Messages;
using UnityEngine;
using UnityEngine.UI;

public class OtherOptionsPanel : MonoBehaviour
{
    [SerializeField] private Text variationText;
    [SerializeField] private Toggle ratedToggle;

    private List<int> gameVariationList = new List<int>();
    private NewGameCreationRequest gameCreationRequest;
    private CommonUtils.GenericCallbackWithData variationChangeCallback;
    private bool vsComputer;

    public void SetData(List<int> gameVariationList, NewGameCreationRequest gameCreationRequest, CommonUtils.GenericCallbackWithData variationChangeCallback)
    {
        this.gameVariationList = gameVariationList ?? new List<int>();
        this.gameCreationRequest = gameCreationRequest;
        this.variationChangeCallback = variationChangeCallback;
        selectVariation(this.gameVariationList.Count > 0 ? this.gameVariationList[0] : (int)MessageDataConstants.GameVariation.Standard);
        // Rated defaults to on unless vs computer was set earlier, and the toggle is made to
        // match.
        gameCreationRequest.isRated = !vsComputer;
        ratedToggle.isOn = gameCreationRequest.isRated;
    }

    /// <summary>
    /// May run before SetData, in which case SetData itself applies the computer rule to the
    /// request.
    /// </summary>
    public bool VsComputer
    {
        set
        {
            vsComputer = value;
            ratedToggle.gameObject.SetActive(!value);
            if (gameCreationRequest != null)
            {
                gameCreationRequest.isRated = !value && ratedToggle.isOn;
            }
        }
    }

    public void ShowingView()
    {
        if (gameCreationRequest != null)
        {
            variationChangeCallback?.Invoke(getVariationName(gameCreationRequest.gameTemplate.gameVariation));
        }
    }

    public void OnVariationClick()
    {
        AudioObject.Instance.PlayButtonClick();
        List<string> variationNames = new List<string>();
        foreach (int variation in gameVariationList)
        {
            variationNames.Add(getVariationName(variation));
        }
        RangeSelectionPopup popup = PrefabHandler.Instance.getSingleTonPrefabs<RangeSelectionPopup>(PopupLayer.Instance.Layer2);
        popup.SetData("Game Variation", variationText.text, variationNames, (selectedName, selectedIndex) =>
        {
            // The popup index maps back into gameVariationList because the names were built from
            // it in the same order.
            selectVariation(gameVariationList[selectedIndex]);
        });
        popup.showPopup();
    }

    public void OnRatedToggle(bool isRated)
    {
        gameCreationRequest.isRated = isRated && !vsComputer;
    }

    private void selectVariation(int variation)
    {
        gameCreationRequest.gameTemplate.gameVariation = variation;
        variationText.text = getVariationName(variation);
        variationChangeCallback?.Invoke(variationText.text);
    }

    private string getVariationName(int variation)
    {
        // Gives the enum member's name; a number with no GameVariation member comes back as its
        // digits.
        return ((MessageDataConstants.GameVariation)variation).ToString();
    }
}
