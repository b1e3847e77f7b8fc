/*
 * Shows a course game question's notation in a panel that slides between a hidden and a shown
 * position, with a switch button toggling between them. SetSize and SetData both run their layout
 * work after a 0.2 second delay through Scene0Controller, then place the panel through
 * setGameQuestionView. The toggle lives in local storage under "GameAnalysisQuestionPanel":
 * SetData resets it to false, OnSwitchButtonClick flips it, and IsGameAnalysisQuestionPanel reads
 * it.
 */
using CommonLib;
using DG.Tweening;
using Messages;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class GameAnalysisQuestionPanel : MonoBehaviour
{
    [SerializeField] Mask panelBG;

    [SerializeField] RectTransform gamePGNPanel;
    [SerializeField] PGNHolder pgnHolder;

    [SerializeField] RectTransform buttonBG;
    [SerializeField] TextMeshProUGUI buttonText;
    [SerializeField] List<Image> arrowList;

    [SerializeField] GameObject bottomButtonHolder;
    [SerializeField] RectTransform analysisPGNParent;

    float panelWidth;
    bool isHistory;
    /// <summary>
    /// Cast from the question's puzzleResult in SetData; Learn keeps the panel shown and hides the
    /// bottom buttons.
    /// </summary>
    MessageDataConstants.GameQuestionType gameType;

    public void SetSize(float panelWidth, bool isHistory)
    {
        this.panelWidth = panelWidth;
        this.isHistory = isHistory;
        Scene0Controller.Instance.CallAfterDelay(0.2f, new CommonUtils.GenericCallback(() =>
        {
            // Rect sizes are read only when the delayed callback runs; the button background's
            // height is set to its parent's width.
            ViewUtils.SetHeight(buttonBG, ((RectTransform)buttonBG.parent.transform).rect.width);
            ViewUtils.SetSize(gamePGNPanel, this.panelWidth, analysisPGNParent.rect.height);

            setGameQuestionView(false);
        }));
    }

    public void SetData(BaseQuestion question, CommonUtils.GenericCallback onPgnNotationChange = null)
    {
        gameType = (MessageDataConstants.GameQuestionType)question.puzzleResult;

        if (gameType == MessageDataConstants.GameQuestionType.Learn)
        {
            bottomButtonHolder.SetActive(false);
            // Learn drops the bottom inset to 0 since no bottom buttons show; other types reserve
            // 60 units at the bottom and zero the left offset.
            analysisPGNParent.offsetMin = new Vector2(analysisPGNParent.offsetMin.x, 0);
        }
        else
        {
            bottomButtonHolder.SetActive(true);
            analysisPGNParent.offsetMin = new Vector2(0, 60);
        }

        Scene0Controller.Instance.CallAfterDelay(0.2f, new CommonUtils.GenericCallback(() =>
        {
            gameObject.SetActive(true);
            PGNLinkData pgndata = new PGNLinkData();
            pgndata.SetData(question);
            // Only a puzzleResult of 12 builds the extra move list before the data is handed to
            // the holder.
            if (12 == question.puzzleResult)
            {
                pgndata.CreateMoveListForGameAnalyze();
            }
            pgnHolder.SetAsCourseGameAnswer(true, MessageDataConstants.GameQuestionType.Analyze);
            pgnHolder.SetPGNData(pgndata,  false, PGNHolder.SelectionType.SelectNone, onPgnNotationChange);

            // Resetting the toggle makes each newly set question open hidden, unless its type is
            // Learn.
            LocalStorageUtils.storeLocally("GameAnalysisQuestionPanel", false);

            setGameQuestionView(false);
            ViewUtils.SetHeight(gamePGNPanel, analysisPGNParent.rect.height);
            ViewUtils.SetPosition(gamePGNPanel, 0, 0);
        }));
    }

    public void SelectNotation(string notationLink)
    {
        pgnHolder.SelectNotation(notationLink, false);
    }

    public void OnSwitchButtonClick()
    {
        AudioObject.Instance.PlayButtonClick();
        // The stored value is flipped before redrawing, so setGameQuestionView reads the new state
        // through IsGameAnalysisQuestionPanel.
        LocalStorageUtils.storeLocally("GameAnalysisQuestionPanel", !LocalStorageUtils.getBooleanValue("GameAnalysisQuestionPanel"));
        GameTableController.Instance.AutoStopMovePlay();
        setGameQuestionView(true);
    }

    void setGameQuestionView(bool animate)
    {
        float buttonYPos = 0;
        float arrowAngle = -90;
        string buttonStr = "QUESTION";
        // The default is hidden: a panel 400 tall moves to y -400 with the mask graphic off; Learn
        // or a true toggle moves it to 0, shows the mask graphic and labels the button ANSWERS.
        float y = -gamePGNPanel.rect.height;
        panelBG.showMaskGraphic = false;
        if(gameType == MessageDataConstants.GameQuestionType.Learn || IsGameAnalysisQuestionPanel)
        {
            y = 0;
            buttonYPos = -2;
            arrowAngle = 90;
            panelBG.showMaskGraphic = true;
            buttonStr = "ANSWERS";
        }
        buttonText.text = buttonStr;
        foreach (Image img in arrowList)
        {
            ViewUtils.SetYPos(img.transform, buttonYPos);
            img.rectTransform.localRotation = Quaternion.Euler(0, 0, arrowAngle);
        }
        // Button clicks tween local y over 0.2 seconds; setup calls jump straight there.
        if (animate)
        {
            gamePGNPanel.DOLocalMoveY(y, 0.2f);
        }
        else
        {
            ViewUtils.SetYPos(gamePGNPanel, y);
        }
    }

    public bool IsGameAnalysisQuestionPanel
    {
        get
        {
            // An inactive panel reports false whatever the stored toggle holds.
            return gameObject.activeSelf && LocalStorageUtils.getBooleanValue("GameAnalysisQuestionPanel");
        }
    }

    public void AutoStopMove()
    {
        pgnHolder.AutoStopMovePlay();
    }
}
