/*
 * Keeps a pool of BoardArrow objects over the board and lets the user pick a colour and drag an
 * arrow from one square to another. New arrows reuse any pooled arrow whose GameObject is
 * inactive, or else clone arrowList[0]. While drawing, currentArrow is the only shared state:
 * MouseDown claims an arrow and sets its start square, Update moves its tip while the mouse moves,
 * and MouseUp commits or clears it. Drawing and deleting arrows can also send DrawArrow and
 * DeleteArrow messages when the GameTableController's coaching flag allows it.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Messages;
using DG.Tweening;

public class ArrowDrawPanel : MonoBehaviour
{
    #region Inspector Variables

	[SerializeField]
	Transform		arrowUp;

	[SerializeField]
	Transform		arrowDown;

	[SerializeField]
	GameObject		closedPanel;

	[SerializeField]
	GameObject		openedPanel;

	[SerializeField]
	RectTransform	watermark;

	[SerializeField]
	GameObject		greenSelected;

	[SerializeField]
	GameObject		blueSelected;

	[SerializeField]
	GameObject		yellowSelected;

	[SerializeField]
	GameObject		redSelected;

    [SerializeField]
    GameObject      whiteSelected;

    [SerializeField]
    CanvasGroup     canvasGroup;

	[SerializeField]
	List<BoardArrow> arrowList;

	#endregion Inspector Variables


	#region Private Variables

	/// <summary>
	/// Colour given to arrows started by the parameterless MouseDown. Start replaces this white
	/// default with the green constant.
	/// </summary>
	private Color	arrowColor = Color.white;
	/// <summary>
	/// Arrow being drawn between a MouseDown and the MouseUp that completes it; null when no
	/// drawing is under way.
	/// </summary>
	private BoardArrow currentArrow;
    /// <summary>
    /// Set on each MouseDown and read by MouseUp to decide whether releasing on the start square
    /// discards the arrow.
    /// </summary>
    private bool    deleteArrowOnSameSquare = false;

    #endregion Private Variables


    #region Event Functions

    /// <summary>
    /// unselectAllArrows runs first so that greenSelected is inactive and OnGreenClick does not
    /// skip its body, which leaves green as the starting colour with no click sound.
    /// </summary>
    void Start()
	{
		ShowDrawArrowPanel = false;
        unselectAllArrows();
		OnGreenClick(false);
	}

    #endregion Event Functions


    #region Public Functions

    /// <summary>
    /// Registers six Ctrl chords. Each colour chord opens the panel before it selects the colour
    /// silently, and Ctrl+D opens the same delete popup as DeleteArrowsClick.
    /// </summary>
    public void AddShortcuts()
    {
        List<ShortcutsLayer.ShortcutCallback> shortcutList = new List<ShortcutsLayer.ShortcutCallback>();

        ShortcutsLayer.ShortcutCallback shortcutGroupGreen = new ShortcutsLayer.ShortcutCallback();
        shortcutGroupGreen.callback = () =>
        {
            ShowDrawArrowPanel = true;
            OnGreenClick(false);
        };
        shortcutGroupGreen.keyCombinations = new List<KeyCode>() { KeyCode.LeftControl, KeyCode.G};
        shortcutGroupGreen.description = "Draw Green Arrow";
        shortcutList.Add(shortcutGroupGreen);
     
        ShortcutsLayer.ShortcutCallback shortcutGroupBlue = new ShortcutsLayer.ShortcutCallback();
        shortcutGroupBlue.callback = () =>
        {
            ShowDrawArrowPanel = true;
            OnBlueClick(false);
        };
        shortcutGroupBlue.keyCombinations = new List<KeyCode>() { KeyCode.LeftControl, KeyCode.B };
        shortcutGroupBlue.description = "Draw Blue Arrow";
        shortcutList.Add(shortcutGroupBlue);

        ShortcutsLayer.ShortcutCallback shortcutGroupYellow = new ShortcutsLayer.ShortcutCallback();
        shortcutGroupYellow.callback = () =>
        {
            ShowDrawArrowPanel = true;
            OnYellowClick(false);
        };
        shortcutGroupYellow.keyCombinations = new List<KeyCode>() { KeyCode.LeftControl, KeyCode.Y };
        shortcutGroupYellow.description = "Draw Yellow Arrow";
        shortcutList.Add(shortcutGroupYellow);

      
        ShortcutsLayer.ShortcutCallback shortcutGroupRed = new ShortcutsLayer.ShortcutCallback();
        shortcutGroupRed.callback = () =>
        {
            ShowDrawArrowPanel = true;
            OnRedClick(false);
        };
        shortcutGroupRed.keyCombinations = new List<KeyCode>() { KeyCode.LeftControl, KeyCode.R };
        shortcutGroupRed.description = "Draw Red Arrow";
        shortcutList.Add(shortcutGroupRed);

        ShortcutsLayer.ShortcutCallback shortcutGroupWhite = new ShortcutsLayer.ShortcutCallback();
        shortcutGroupWhite.callback = () =>
        {
            ShowDrawArrowPanel = true;
            OnWhiteClick(false);
        };
        shortcutGroupWhite.keyCombinations = new List<KeyCode>() { KeyCode.LeftControl, KeyCode.W };
        shortcutGroupWhite.description = "Draw White Arrow";
        shortcutList.Add(shortcutGroupWhite);



        ShortcutsLayer.ShortcutCallback shortcutGroupLeftControlD = new ShortcutsLayer.ShortcutCallback();
        shortcutGroupLeftControlD.callback = () => Board.Instance.ShowDeleteArrowsHighlightsPopup();
        shortcutGroupLeftControlD.keyCombinations = new List<KeyCode>() { KeyCode.LeftControl, KeyCode.D };
        shortcutGroupLeftControlD.description = "Delete Arrows or Highlights";
        shortcutList.Add(shortcutGroupLeftControlD);

        ShortcutsLayer.Instance.AddShortcutCallback(shortcutList);

    }

    /// <summary>
    /// These key lists must match the combinations registered in AddShortcuts, or the shortcuts
    /// stay bound.
    /// </summary>
    public void RemoveShortcuts()
    {
        List<List<KeyCode>> removeShortcuts = new List<List<KeyCode>>();
        removeShortcuts.Add(new List<KeyCode>() { KeyCode.LeftControl, KeyCode.G });
        removeShortcuts.Add(new List<KeyCode>() { KeyCode.LeftControl, KeyCode.B });
        removeShortcuts.Add(new List<KeyCode>() { KeyCode.LeftControl, KeyCode.Y });
        removeShortcuts.Add(new List<KeyCode>() { KeyCode.LeftControl, KeyCode.R });
        removeShortcuts.Add(new List<KeyCode>() { KeyCode.LeftControl, KeyCode.W });
        removeShortcuts.Add(new List<KeyCode>() { KeyCode.LeftControl, KeyCode.D });
        ShortcutsLayer.Instance.RemoveShortcutCallback(removeShortcuts);

    }


    /// <summary>
    /// The active state of a marker such as greenSelected is the only record of the selected
    /// colour. The guard makes a repeat click on the current colour do nothing, so it plays no
    /// sound.
    /// </summary>
    public void OnGreenClick(bool playSound)
	{
		if(!greenSelected.activeSelf)
		{
			if(playSound)
			{
				AudioObject.Instance.PlayButtonClick();
			}
			unselectAllArrows();
			greenSelected.SetActive(true);
			arrowColor = ValueConstants.ARROW_COLOR_GREEN;
		}
	}

	public void OnBlueClick(bool playSound)
	{
		if(!blueSelected.activeSelf)
		{
			if(playSound)
			{
				AudioObject.Instance.PlayButtonClick();
			}
			unselectAllArrows();
			blueSelected.SetActive(true);
			arrowColor = ValueConstants.ARROW_COLOR_BLUE;
		}
	}
	
	public void OnYellowClick(bool playSound)
	{
		if(!yellowSelected.activeSelf)
		{
			if(playSound)
			{
				AudioObject.Instance.PlayButtonClick();
			}
			unselectAllArrows();
			yellowSelected.SetActive(true);
			arrowColor = ValueConstants.ARROW_COLOR_YELLOW;
		}
	}
	
	public void OnRedClick(bool playSound)
	{
		if(!redSelected.activeSelf)
		{
			if(playSound)
			{
				AudioObject.Instance.PlayButtonClick();
			}
			unselectAllArrows();
			redSelected.SetActive(true);
			arrowColor = ValueConstants.COLOR_RED;
		}
	}

    public void OnWhiteClick(bool playSound)
    {
        if (!whiteSelected.activeSelf)
        {
            if (playSound)
            {
                AudioObject.Instance.PlayButtonClick();
            }
            unselectAllArrows();
            whiteSelected.SetActive(true);
            arrowColor = ValueConstants.COLOR_WHITE;
        }
    }


	/// <summary>
	/// Makes the pool show exactly the given arrows. With 3 pooled and 5 given, slots 0 to 2 are
	/// filled and 2 clones are added. With 5 pooled and 2 given, slots 0 and 1 are filled and 2 to
	/// 4 are cleared.
	/// </summary>
	public void DrawArrows<T>(List<T> arrows) where T : BaseArrow
	{
		var arrowCount = arrows.Count;
		var pieceCount = arrowList.Count;
		
		int smallerCount = arrowCount < pieceCount ? arrowCount : pieceCount;
		
		for(int i = 0;i < smallerCount;i++)
		{
			arrowList[i].gameObject.SetActive(true);
			arrowList[i].ArrowColor = arrows[i].arrowColor;
			arrowList[i].SquareNames = arrows[i].squareNames;
		}
		
		for(int i = pieceCount;i < arrowCount;i++)
		{
			// Clones are built from arrowList[0] under the same parent, so the serialized list
			// must hold at least one template arrow.
			BoardArrow piece = Instantiate(arrowList[0], arrowList[0].transform.parent, false);
			piece.gameObject.SetActive(true);
			piece.ArrowColor = arrows[i].arrowColor;
			piece.SquareNames = arrows[i].squareNames;
			arrowList.Add(piece);
		}
		
		for(int i = arrowCount;i < pieceCount;i++)
		{
			arrowList[i].ClearArrow();
		}
	}

	public void RedrawArrows()
	{
		if(arrowList != null)
		{
			foreach(var arrow in arrowList)
			{
				arrow.RedrawArrow();
			}
		}
	}

	/// <summary>
	/// Returns active arrows as new T data objects holding only colour and square names, the form
	/// DrawArrows takes back.
	/// </summary>
	public List<T> GetAllArrows<T>() where T : BaseArrow, new()
	{
		List<T> retVal = new List<T>();
		if(arrowList != null)
		{
			foreach(var arrow in arrowList)
			{
				if(arrow.gameObject.activeSelf)
				{
					retVal.Add(new T{arrowColor = arrow.ArrowColor, squareNames = arrow.SquareNames});
				}
			}
		}
		return retVal;
	}

    public void DeleteArrowsClick()
    {
        AudioObject.Instance.PlayButtonClick();
        Board.Instance.ShowDeleteArrowsHighlightsPopup();
    }

    /// <summary>
    /// Unlike GetAllArrows, returns the live BoardArrow components, so changes made by callers
    /// affect what is on the board.
    /// </summary>
    public List<BoardArrow> GetActiveArrows()
    {
        List<BoardArrow> retVal = new List<BoardArrow>();
        if (arrowList != null)
        {
            foreach (var arrow in arrowList)
            {
                if (arrow.gameObject.activeSelf)
                {
                    retVal.Add(arrow);
                }
            }
        }
        return retVal;
    }

    private void unselectAllArrows()
    {
		greenSelected.SetActive(false);
		blueSelected.SetActive(false);
		yellowSelected.SetActive(false);
		redSelected.SetActive(false);
        whiteSelected.SetActive(false);
	}

	/// <summary>
	/// Shows an arrow built from data without a drag. It takes a free pooled arrow, fills it, and
	/// then sets currentArrow back to null so Update and MouseUp do not treat it as in progress.
	/// </summary>
	public void OnDrawArrow(BaseArrow arrow)
	{
		setArrowToDraw();
		currentArrow.SquareNames = arrow.squareNames;
		currentArrow.ArrowColor = arrow.arrowColor;
		currentArrow = null;
	}

	public void MouseDown()
	{
        // Screen position is converted into the parent's local space, the space
        // GetSquareByPosition is given here and in MouseUp.
        Square startSquare = Board.Instance.GetSquareByPosition(transform.parent.InverseTransformPoint(Input.mousePosition));
        MouseDown(arrowColor, startSquare, false, false);
    }

	/// <summary>
	/// The click sound plays even when startSquare is null. With no arrow in progress a press
	/// starts one. A press on the in-progress arrow's own start square cancels it. A press on any
	/// other square is ignored.
	/// </summary>
	public void MouseDown(Color currentArrowColor, Square startSquare, bool deleteArrowOnSameSquare, bool hideArrow)
	{
        AudioObject.Instance.PlayButtonClick();

        this.deleteArrowOnSameSquare = deleteArrowOnSameSquare;
        if (startSquare != null)
        {
            if (currentArrow == null)
            {
                setArrowToDraw();

                currentArrow.SetColor(currentArrowColor, hideArrow);

                currentArrow.StartSquare = startSquare;
            }
            else if (startSquare.Equals(currentArrow.StartSquare))
            {
                currentArrow.ClearArrow();
                currentArrow = null;
            }
        }
    }

    public void ShowArrow()
    {
        if(currentArrow != null)
        {
            currentArrow.ShowArrow();
        }
    }

	/// <summary>
	/// Picks the first pooled arrow whose GameObject is inactive, or clones arrowList[0] and adds
	/// it to the pool when none is free.
	/// </summary>
	private void setArrowToDraw()
	{
		//assign the existing arrow to draw
		if(arrowList != null)
		{
			foreach(var arrow in arrowList)
			{
				if(!arrow.gameObject.activeSelf)
				{
					currentArrow = arrow;
					break;
				}
			}
		}
		
		//if no empty arrow found create a new one
		if(currentArrow == null)
		{
			currentArrow = Instantiate(arrowList[0], arrowList[0].transform.parent, false);
			arrowList.Add(currentArrow);
		}
	}

	/// <summary>
	/// Releasing on a different square commits the arrow and ends drawing, and releasing off the
	/// board clears it. Releasing on the start square with deleteArrowOnSameSquare false keeps the
	/// arrow in progress, so it keeps following the mouse until a later release on another square
	/// commits it.
	/// </summary>
	public void MouseUp()
	{
        if (currentArrow != null)
        {
            Square endSquare = Board.Instance.GetSquareByPosition(transform.parent.InverseTransformPoint(Input.mousePosition));

            if (endSquare != null)
            {
                if (!currentArrow.StartSquare.Equals(endSquare))
                {
                    currentArrow.EndSquare = endSquare;

                    // The message carries the colour and the square names read back from the arrow
                    // after EndSquare is set.
                    if (GameTableController.Instance.SendCoachingChangesMessage)
					{
						DrawArrow drawArrow = new DrawArrow();
						
						drawArrow.arrow = new CoachingArrow();
						drawArrow.arrow.arrowColor = currentArrow.ArrowColor;
						drawArrow.arrow.squareNames = currentArrow.SquareNames;
						
						drawArrow.coachingID = GameTableController.Instance.CoachingID;

						MessageHandler.Instance.SendMessage(drawArrow);
					}

                    currentArrow = null;

                }
                else if (deleteArrowOnSameSquare)
                {
                    currentArrow.ClearArrow();
                    currentArrow = null;
                }
            }
            else
            {
                currentArrow.ClearArrow();
                currentArrow = null;
            }
        }
    }

	/// <summary>
	/// A null or empty list clears every pooled arrow. Otherwise each name clears only the first
	/// active arrow whose SquareNames matches, ignoring case, so a name listed twice removes two
	/// matching arrows. This method sends no message.
	/// </summary>
	public void OnDeleteArrow(DeleteArrow deleteArrow)
	{
		if(deleteArrow.squareNameList == null || deleteArrow.squareNameList.Count == 0)
		{
			foreach(var arrow in arrowList)
			{
				arrow.ClearArrow();
			}
		}
		else if(deleteArrow.squareNameList != null)
		{

			foreach(var arrowSquareName in deleteArrow.squareNameList)
			{
				if(arrowList != null)
				{
					foreach(var arrow in arrowList)
					{
						if(arrow.gameObject.activeSelf && arrow.SquareNames.Equals(arrowSquareName, StringComparison.OrdinalIgnoreCase))
						{
							arrow.ClearArrow();
                            
							break;
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// hasChanges is true if any arrow had a start square. The empty list sent here is the form
	/// that OnDeleteArrow reads as delete all.
	/// </summary>
	public void ClearAllArrows()
    {
        bool hasChanges = false;
        if (arrowList != null)
        {
            foreach (var arrow in arrowList)
            {
                if (arrow.StartSquare != null)
                    hasChanges = true;

                arrow.ClearArrow();
            }
        }
        sendArrowDeleteMessage(new List<string>(), hasChanges);

        Board.Instance.OnArrowAndHighlightDeletePostProcess();
    }

	/// <summary>
	/// ClearArrow(color) returns the square names of the arrow it cleared. A null or empty result
	/// counts as no change, and only the returned names go into the message.
	/// </summary>
	public void ClearAllArrows(Color color)
	{
        bool hasChanges = false;
        List<string> arrowSquareNames = new List<string>();
        if (arrowList != null)
		{
			foreach(var arrow in arrowList)
			{
				string arrowSquareName = arrow.ClearArrow(color);
                if(arrowSquareName != null && arrowSquareName.Length > 0)
                {
                    hasChanges = true;
                    arrowSquareNames.Add(arrowSquareName);
                }
			}
		}
        sendArrowDeleteMessage(arrowSquareNames, hasChanges);

        Board.Instance.OnArrowAndHighlightDeletePostProcess();
    }

    /// <summary>
    /// SquareNames is captured and the message is sent before ClearArrow runs on the arrow.
    /// </summary>
    public void ClearArrow(BoardArrow arrow)
    {
        List<string> arrowSquareNames = new List<string>();
        arrowSquareNames.Add(arrow.SquareNames);
        sendArrowDeleteMessage(arrowSquareNames, true);

        arrow.ClearArrow();

        Board.Instance.OnArrowAndHighlightDeletePostProcess();

    }

    /// <summary>
    /// The left operand checks that the controller is a GameTableController before
    /// GameTableController.Instance is read. A message goes out only when coaching changes are
    /// enabled and hasChanges is true.
    /// </summary>
    private void sendArrowDeleteMessage(List<string> arrowSquareNames,bool hasChanges)
    {
        if ((BaseController.Instance is GameTableController && GameTableController.Instance.SendCoachingChangesMessage) & hasChanges)
        {
            DeleteArrow deleteArrow = new DeleteArrow();
            deleteArrow.coachingID = GameTableController.Instance.CoachingID;
            deleteArrow.squareNameList = arrowSquareNames;
            MessageHandler.Instance.SendMessage(deleteArrow);
        }

    }

	#endregion Public Functions




	#region Event Functions

    /// <summary>
    /// The tip of the arrow in progress is updated only on frames where the mouse moved on either
    /// axis.
    /// </summary>
    void Update()
	{
		if(currentArrow != null)
		{
			if(Input.GetAxis("Mouse X") != 0 || Input.GetAxis("Mouse Y") != 0)
			{
				currentArrow.SetEndPoint(transform.parent.InverseTransformPoint(Input.mousePosition));
			}
		}
	}

	public void OnButtonClick()
    {
        AudioObject.Instance.PlayButtonClick();
        // arrowUp has positive x scale only while the panel is closed (see the setter), so each
        // click toggles the panel.
        ShowDrawArrowPanel = arrowUp.localScale.x > 0;
    }

    /// <summary>
    /// Only transparency changes here; active state and the other CanvasGroup settings are left as
    /// they are.
    /// </summary>
    public void HideWithAlpha()
    {
        canvasGroup.alpha = 0;

    }

	#endregion Event Functions




	#region Public Properties

	/// <summary>
	/// Reading this gives openedPanel's active state. Setting it flips both arrow icons, swaps the
	/// closed and opened panels and notifies Board. It then tweens the watermark over 0.2 seconds
	/// to x = 0 when open or to minus its width when closed. Closing also discards any arrow in
	/// progress.
	/// </summary>
	public bool ShowDrawArrowPanel
	{
		get{return openedPanel.activeSelf;}
		set
		{
			float watermarkxPosition = 0;

			if(value)
			{
				arrowUp.localScale = new Vector3(-1f, 1f, 1f);
				arrowDown.localScale = new Vector3(-1f, 1f, 1f);
				closedPanel.SetActive(false);
				openedPanel.SetActive(true);
			}
			else
			{
				arrowUp.localScale = new Vector3(1f, 1f, 1f);
				arrowDown.localScale = new Vector3(1f, 1f, 1f);
				closedPanel.SetActive(true);
				openedPanel.SetActive(false);

				watermarkxPosition = -watermark.sizeDelta.x;

				if(currentArrow != null)
				{
					currentArrow.ClearArrow();
					currentArrow = null;
				}
			}

            Board.Instance.ArrowDrawToggle(value);

            watermark.DOLocalMoveX(watermarkxPosition, 0.2f);
        }
    }

    /// <summary>
    /// Returns an empty string when no arrow is being drawn or it has no start square yet.
    /// </summary>
    public string GetCurrentArrowStartSquare
    { 
        get
        {
            if(currentArrow != null && currentArrow.StartSquare != null)
            {
                return currentArrow.StartSquare.SquareName;
            }
            return "";
        }
    }
	#endregion Public Properties
}
