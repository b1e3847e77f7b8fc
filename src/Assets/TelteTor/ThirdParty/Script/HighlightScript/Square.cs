/*
 * Represents one board square: it holds its name, its colour and the SinglePawn on it, turns eight
 * overlay Images on and off, and turns pointer events into calls on Board.Instance. Whether a
 * square is a move target is read back from the active state of its highlight or board-setup
 * Image, so the activation state of those GameObjects also serves as game state. A left click does
 * one of three things: it toggles the square's marker in square-selection mode, places or moves
 * the selected pawn onto a highlighted square, or sets or clears a premove target. Right-button
 * events go to the Board unchanged.
 */
using UnityEngine;
using UnityEngine.UI;

public class Square : MonoBehaviour {

	//--------------------------------------------------------------//
	#region UI View elements
	//--------------------------------------------------------------//

	/// <summary>
	/// The highlight.
	/// </summary>
	[SerializeField]
	Image highlight;

	/// <summary>
	/// The move highlight.
	/// </summary>
	[SerializeField]
	Image moveHighlight;

	/// <summary>
	/// The check highlight.
	/// </summary>
	[SerializeField]
	Image checkHighlight;

	/// <summary>
	/// The drag highlight.
	/// </summary>
	[SerializeField]
	Image dragHighlight;

	/// <summary>
	/// The selection highlight.
	/// </summary>
	[SerializeField]
	Image selectionHighlight;

	/// <summary>
	/// The board setup highlight.
	/// </summary>
	[SerializeField]
	Image boardSetupHighlight;

	/// <summary>
	/// The square selection highlight.
	/// </summary>
	[SerializeField]
	Image squareSelectionHighlight;

	/// <summary>
	/// The premove highlight.
	/// </summary>
	[SerializeField]
	Image premoveHighlight;

	#endregion

	//--------------------------------------------------------------//
	#region private properties
	//--------------------------------------------------------------//
	string squareName = "";
	/// <summary>
	/// Square colour, read by ValidateBoardSetup to tell whether bishops stand on the same colour;
	/// it stays true until something sets it.
	/// </summary>
	bool isWhiteSquare = true;
	//--------------------------------------------------------------//
	#endregion

	//--------------------------------------------------------------//
	#region Getter/Setter
	//--------------------------------------------------------------//

	public string SquareName
	{
		// ValidateBoardSetup parses everything after the first character as the rank, so a name
		// such as "e4" yields rank 4.
		get { return squareName; }
		set { squareName = value; }
	}

	public bool IsWhiteSquare
	{
		get { return isWhiteSquare; }
		set { isWhiteSquare = value; }
	}

	/// <summary>
	/// Gets the current pawn.
	/// </summary>
	/// <value>The current pawn.</value>
	public SinglePawn CurrentPawn
    {
        get { return currentPawn; }
        set { currentPawn = value; }
    }

	private SinglePawn currentPawn;

	//--------------------------------------------------------------//
	#endregion

	//--------------------------------------------------------------//
	#region essential methods
	//--------------------------------------------------------------//
	void Awake()
	{
		//Let's make sure that all highlights are disabled at first
		RemoveHighlight();
		RemoveMoveHighlight();
		RemoveDragHighlight();
		RemoveCheckHighlight();
		RemoveMarkedSquare();
		RemovePremoveHighlight();
	}

	/// <summary>
	/// If the square is highlighted or not
	/// </summary>
	public bool IsHighlighted
	{
		get
		{
			// True for either a normal move-target highlight or a board-setup highlight;
			// ProcessPointerClick relies on this to treat a click as a move onto this square.
			return highlight.gameObject.activeSelf || boardSetupHighlight.gameObject.activeSelf;
		}
	}
	#endregion

	//--------------------------------------------------------------//
	#region Highlighting methods
	//--------------------------------------------------------------//

	public void ToggleSquareSelection(Color color)
    {
        // Flips the marker from its current active state, and applies the colour whether it is
        // turned on or off.
        SelectSquare(!IsSquareSelected, color);
    }

	public void SelectSquare(bool select, string colorName = "Green")
    {
        // Resolves the colour name through Utilities, then defers to the Color overload.
        SelectSquare(select, Utilities.GetColorFromString(colorName, false));
    }

	public void SelectSquare(bool select, Color color)
    {
        squareSelectionHighlight.gameObject.SetActive(select);
        // Only the RGB channels come from the argument; the Image's own alpha is kept, so its
        // transparency survives colour changes.
        squareSelectionHighlight.color = new Color(color.r, color.g, color.b, squareSelectionHighlight.color.a);
        // The Board is notified on both select and deselect, because this runs whatever the flag
        // is.
        Board.Instance.OnSquareSelectAsSelection(this);
    }

	public bool IsSquareSelected
    {
        get
        {
            return squareSelectionHighlight.gameObject.activeSelf;
        }
    }

	public Color SelectedSquareColor
    {
        get
        {
            var temp = squareSelectionHighlight.color;
            // Rebuilding the colour from RGB alone drops the Image's alpha, so the returned colour
            // has alpha 1.
            return new Color(temp.r, temp.g, temp.b);
        }
    }

	public void HighlightDrag()
	{
		dragHighlight.gameObject.SetActive(true);
	}

	public void HighlightMove()
	{
		moveHighlight.gameObject.SetActive(true);
	}

	public void HighlightCheck()
	{
		checkHighlight.gameObject.SetActive(true);
	}

	/// <summary>
	/// Highlights the square.
	/// </summary>
	public void HighlightSquare()
	{
		// The alpha is 0 when the Board moves only one side's chessmen, so the square still counts
		// for IsHighlighted but draws nothing; otherwise it is 0.6.
		ViewUtils.SetAlpha(highlight, (Board.Instance.MoveSingleSideChessmen? 0f : 0.6f));

		highlight.gameObject.SetActive(true);
	}

	public void HighlightBoardSetup()
	{
		boardSetupHighlight.gameObject.SetActive(true);
	}

	public void SelectionHighlight()
	{
		selectionHighlight.gameObject.SetActive(true);
	}

	public void HighlightPreMove()
	{
		premoveHighlight.gameObject.SetActive(true);
	}

	public void RemoveDragHighlight()
	{
		dragHighlight.gameObject.SetActive(false);
	}

	public void RemoveMoveHighlight()
	{
		moveHighlight.gameObject.SetActive(false);
	}

	public void RemoveMarkedSquare()
	{
		squareSelectionHighlight.gameObject.SetActive(false);
	}

	public void RemovePremoveHighlight()
	{
		premoveHighlight.gameObject.SetActive(false);
	}

	/// <summary>
	/// Removes the highlight.
	/// </summary>
	public void RemoveHighlight()
	{
		// Clears the target, board-setup and selection overlays together; the move, drag, check,
		// premove and square-selection overlays each have their own remove method.
		highlight.gameObject.SetActive(false);
		boardSetupHighlight.gameObject.SetActive(false);
		selectionHighlight.gameObject.SetActive(false);
	}

	public void RemoveCheckHighlight()
	{
		checkHighlight.gameObject.SetActive(false);
	}

	#endregion

	//--------------------------------------------------------------//
	#region button actions
	//--------------------------------------------------------------//

	public void MouseDown()
	{
        // GetMouseButtonDown is true only on the frame the right button went down, so only a fresh
        // press is forwarded.
        if (Input.GetMouseButtonDown(1))
        {
            Board.Instance.OnMouseRightDown();
        }
	}

	public void MouseDrag()
	{
        if (Input.GetMouseButton(1))
        {
            Board.Instance.OnMouseRightDrag();
        }
	}

	public void MouseUp()
	{
        if (Input.GetMouseButtonUp(1))
        {
            Board.Instance.OnMouseRightUp();
        }
	}

    public void PointerClick()
    {
        // Only a left button released this frame counts as a click; the Board hears of it first,
        // then the square runs its own handling.
        if (Input.GetMouseButtonUp(0))
        {
            Board.Instance.OnMouseLeftClick();
            ProcessPointerClick();
        }
    }

    public void ProcessPointerClick()
    {
        // Square-selection mode takes priority and only toggles this square's green marker.
        if (Board.Instance.IsBoardSquareSelection)
        {
            AudioObject.Instance.PlayButtonClick();
            SelectSquare(!squareSelectionHighlight.gameObject.activeSelf, ValueConstants.SQUARE_COLOR_GREEN);
        }
        else if (!Board.Instance.IsPlayingMove)
        {
            // Clicks are ignored while a move is being played; otherwise a highlighted square is
            // treated as a destination.
            if (IsHighlighted)
            {
                // In free movement with a selected pawn, that pawn is placed here, and a new copy
                // at its old local position becomes the selected pawn, so repeated clicks keep
                // placing pieces of the same kind.
                if (Board.Instance.FreeMovement && Board.Instance.SelectedPawn != null)
                {
                    AudioObject.Instance.PlayButtonClick();
                    var newPawn = Board.Instance.AddPuzzlePawn(Board.Instance.SelectedPawn.PawnName, Board.Instance.SelectedPawn.transform.localPosition);
                    Board.Instance.SelectedPawn.PuzzlePawn = false; // placed on the board, as a dragged piece is (SinglePawn.MouseDrag)
                    Board.Instance.SelectedPawn.moveTo(this, false);
                    Board.Instance.SelectedPawn = newPawn;
                }
                else
                {
                    // Any other click on a highlighted square goes to the Board as a move request
                    // to this square.
                    Board.Instance.MovePawnRequest(this);
                }
            }
            else
            {
                // On a square that is not highlighted, a pending premove's end square is toggled:
                // clicking the current end square clears it, and clicking another square replaces
                // it.
                if (Board.Instance.PreMovePawn != null)
                {
                    if (this.Equals(Board.Instance.PreMoveEndSquare))
                    {
                        Board.Instance.PreMoveEndSquare = null;
                    }
                    else
                    {
                        Board.Instance.PreMoveEndSquare = this;
                    }
                }
            }
        }
    }

    //--------------------------------------------------------------//
    #endregion
}
