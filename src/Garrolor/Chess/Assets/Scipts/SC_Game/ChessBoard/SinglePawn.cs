/*
 * Represents one chess piece, kept linked both ways with its Square and placed on it, and turns
 * mouse input on the piece into board actions. Input runs as MouseDown, MouseDrag, MouseUp.
 * MouseDown decides whether the piece can be picked up and records the press point, MouseDrag
 * starts a drag once the pointer moves far enough, and MouseUp drops, moves or snaps back before
 * clearing the press state. Behaviour depends on the Board mode: square marking, free movement
 * with off-board palette pieces, or normal play with selection and premoves, all sharing
 * SelectedPawn, PreMovePawn and PreMoveEndSquare on Board.Instance.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class SinglePawn : MonoBehaviour {

	[SerializeField]
	private Image pawnImage;

	private string pawnName = "";
	private Square mySquare;

	private bool isWhitePawn;
	private bool moveAnimate;
	private bool selectedMe;
	private bool isDragging;
	private Square dragOnSquare;
	private bool puzzlePawn;
	private Vector2 initialMousePosition;

	public Square MySquare {
		get {
			return mySquare;
		}
		// The value must not be null, because the back link is written at once; the position
		// update reads moveAnimate, so set that first to get a tweened move.
		set { 
			mySquare = value;
			mySquare.CurrentPawn = this;

			setPawnPosition (moveAnimate);
		}
	}

	public bool PuzzlePawn {
		get {
			return puzzlePawn;
		}
		set {
			puzzlePawn = value;
		}
	}

	public string PawnName {
		get {
			return pawnName;
		}
		set {
			pawnName = value;
			pawnImage.sprite = PawnSprites.Instance.getPawnSprite(pawnName);

			// The piece is white when its name contains any uppercase letter: "Q" is white and "q"
			// is black.
			isWhitePawn = System.Text.RegularExpressions.Regex.IsMatch(pawnName, "[A-Z]");
		}
	}

	public bool IsWhitePawn { // Getter only
		get {
			return isWhitePawn;
		}
	}

	public string PawnColor { // Getter only
		get {
			if (isWhitePawn) {
				return "w";
			} else {
				return "b";
			}
		}
	}

	#region FUNCTIONALITY_FUNCTIONS

	/// <summary>
	/// Captures by deactivating a piece already standing on a different target square. moveAnimate
	/// is set before MySquare because that setter reads it. The old square is unlinked only when
	/// the target differs, so a move onto its own square keeps the link.
	/// </summary>
	public void moveTo (Square newSquare, bool animate) { 
		if (newSquare != null) {
			bool differentSquare = !newSquare.Equals(mySquare);
			if (differentSquare && newSquare.CurrentPawn != null) {
				newSquare.CurrentPawn.remove ();
			}
			Board.Instance.ClearAllMoveHighlights ();
			if (Board.Instance.FreeMovement == false) { 
				mySquare.HighlightMove ();
				newSquare.HighlightMove ();
			}
			moveAnimate = animate;
			if (differentSquare && mySquare != null) { 
				mySquare.CurrentPawn = null;
			}
			MySquare = newSquare;
			Board.Instance.SelectedPawn = null;

			if (Board.Instance.FreeMovement) {
				if (Board.Instance.FreeMovementBoardChangeCallback != null) {
					Board.Instance.FreeMovementBoardChangeCallback ();
				}
			}
		}
	}

	/// <summary>
	/// Unlinks both sides and deactivates the object rather than destroying it.
	/// </summary>
	public void remove () { 
		if (mySquare != null) { 
			mySquare.CurrentPawn = null;
			mySquare = null;
		}
		gameObject.SetActive(false);
	}

	/// <summary>
	/// A tweened move also scales the piece back to 1 from its enlarged drag size. A piece without
	/// a square is removed unless it is a puzzle pawn, so palette pieces stay put; moveAnimate is
	/// reset so that later moves are instant.
	/// </summary>
	public void setPawnPosition (bool animate) {
		if (mySquare != null) {
			if (animate) {
				transform.DOLocalMove (mySquare.transform.localPosition, 0.2f);
				transform.DOScale (1, 0.2f);
			} else { 
				ViewUtils.SetPosition (transform, (Vector2)mySquare.transform.localPosition);
				transform.localScale = new Vector3 (1, 1, 1);
			}
		} else if (puzzlePawn == false){ 
			remove ();
		}
		moveAnimate = false;
	}

	/// <summary>
	/// Stops any running tween and snaps the piece onto its square at full size.
	/// </summary>
	public void KillAnimation () {
		if (DOTween.IsTweening (transform)) {
			transform.DOKill ();
			setPawnPosition(false);
		}
	}

	#endregion

	#region MOUSE_EVENT_FUNCTIONS

	public void MouseDown() {
		if (Input.GetMouseButton (0)) {
			Board.Instance.OnMouseLeftClick ();
			ProcessMouseDown ();
		} else if (Input.GetMouseButtonDown (1)) {
			Board.Instance.OnMouseRightDown ();
		}
	}
	public void ProcessMouseDown () {
		// In marking mode, a click on a placed piece marks its square instead of selecting the
		// piece.
		if (Board.Instance.IsBoardSquareSelection && mySquare != null) {
			mySquare.ProcessPointerClick ();
			return;
		}

		if (Board.Instance.FreeMovement) { 
			// Pressing with nothing selected, or on the selected piece itself, only records the
			// press point so a drag can start.
			if (Board.Instance.SelectedPawn == null || Board.Instance.SelectedPawn.Equals(this)) {
				initialMousePosition = transform.parent.InverseTransformPoint (Input.mousePosition);
				selectedMe = true;
			}
			else if (Board.Instance.SelectedPawn.PawnName.Equals(PawnName)) { 
				// Pressing a piece with the same name as the selected palette piece erases it from
				// its square.
				if (mySquare != null) { 
					AudioObject.Instance.PlayButtonClick ();
					remove ();
					if (Board.Instance.FreeMovementBoardChangeCallback != null) {
						Board.Instance.FreeMovementBoardChangeCallback ();
					}
				}
			}
			else {
				AudioObject.Instance.PlayButtonClick ();
				// Any other press places the selected palette piece here. A fresh copy takes its
				// palette slot, the original becomes a normal piece and moves onto this square,
				// capturing this piece, and the copy becomes the new selection.
				SinglePawn newPawn = Board.Instance.AddPuzzlePawn(Board.Instance.SelectedPawn.PawnName, Board.Instance.SelectedPawn.transform.localPosition);
				Board.Instance.SelectedPawn.PuzzlePawn = false;
				Board.Instance.SelectedPawn.moveTo(mySquare, false);
				Board.Instance.SelectedPawn = newPawn;
			}
			return;//stop here if we are in free Movement.
		}

		if (Board.Instance.IsPlayingMove) {
			return;
		}

		string moveColor = Board.Instance.MoveColor;
		bool amIWhite = Board.Instance.AmIWhite;
		bool isRecording = Board.Instance.IsRecording;
		bool isAnalysis = Board.Instance.IsAnalysis;

		// When this piece's square is highlighted, pressing the piece sends a move request for
		// that square.
		if (MySquare.IsHighlighted) {
			Board.Instance.MovePawnRequest (mySquare);
		} else { 
			/* unselect choice  */
			if (Equals(Board.Instance.SelectedPawn)) { 
				// Pressing the selected piece again unselects it.
				Board.Instance.SelectedPawn = null;
				return;
			} else if (Board.Instance.PreMovePawn != null) { 
				// With a premove pending, pressing the premoved piece cancels it, pressing its
				// target square again clears the target, and pressing any other piece makes that
				// piece's square the target.
				if (Equals(Board.Instance.PreMovePawn)) { 
					Board.Instance.PreMovePawn = null;
				} else if (mySquare.Equals(Board.Instance.PreMoveEndSquare)) { // unselect
					Board.Instance.PreMoveEndSquare = null;
				} else {
					Board.Instance.PreMoveEndSquare = mySquare;
				}
				return;
			}

			/* SELECTION OF PAWN */
			if ((isWhitePawn && moveColor.Equals("w") && (amIWhite || (!GameTableController.Instance.IsPuzzleSolving && (isRecording || isAnalysis)))) ||
				(isWhitePawn == false && moveColor.Equals("b") && (!amIWhite || (!GameTableController.Instance.IsPuzzleSolving && (isRecording || isAnalysis))))) { 
				// Reached when the piece belongs to the side to move and is either the player's
				// colour or, outside puzzle solving, movable because of recording or analysis. For
				// example, in analysis a black player can select a white piece while "w" is to
				// move. The controller can still refuse, in which case a toast asks the player to
				// edit a variation.
				if (GameTableController.Instance.IsNonGameAnswerOrCanMakeAMove) { 
					Board.Instance.PreMovePawn = null;
					selectedMe = true;
					Board.Instance.SelectedPawn = this;
					initialMousePosition = transform.parent.InverseTransformPoint (Input.mousePosition);
				} else {
					Toast.Instance.ShowToast ("Edit a Variation to make the move.", 2f, Toast.DisplayPosition.Bottom);
				}
			} else if (GameTableController.Instance.BoardID > 0) { 
				// The piece cannot move now; with a positive board ID, a premove is armed only
				// when the stored board setup allows premoves, neither analysis nor recording is
				// on, and the piece is the player's own.
				Messages.BoardSetup boardSetupPacket = GlobalData.Instance.GetStoredSocketMessage<Messages.BoardSetup> ();
				if (boardSetupPacket.isPremoveEnabled &&  isAnalysis == false && isRecording == false && 
					((isWhitePawn && amIWhite) || (isWhitePawn == false && amIWhite == false))) {
					Board.Instance.PreMovePawn = this;
					selectedMe = true;
					initialMousePosition = transform.parent.InverseTransformPoint (Input.mousePosition);
				} else {
					Board.Instance.SelectedPawn = null;
				}
			} else {
				Board.Instance.SelectedPawn = null;
			}
		}
	}

	public void MouseDrag() {
		if (Input.GetMouseButton (1)) { 
			Board.Instance.OnMouseRightDrag ();

		} else if (selectedMe) {
			// While dragging, the piece follows the pointer and grows to 1.35 once; the below-1.1
			// check keeps the scale tween from restarting every frame.
			if (isDragging) {
				transform.localPosition = transform.parent.InverseTransformPoint (Input.mousePosition);
				if (transform.localScale.x < 1.1f) { 
					transform.DOScale (1.35f, 0.2f);
				}
				Board.Instance.ClearAllDragHighlights ();
				dragOnSquare = Board.Instance.GetSquareByPosition(transform.localPosition);
				if (dragOnSquare != null) {
					// Only highlighted squares take a drag highlight, except that free movement
					// and premoves accept any square; otherwise dragOnSquare is cleared, so the
					// drop snaps back.
					if (dragOnSquare.IsHighlighted || Board.Instance.FreeMovement || Board.Instance.PreMovePawn != null) {
						dragOnSquare.HighlightDrag ();
					} else {
						dragOnSquare = null;
					}
				}
			} else if (initialMousePosition.magnitude > 0f && Vector2.Distance(
				initialMousePosition, 
				transform.parent.InverseTransformPoint (Input.mousePosition)) > 0.25f) {
				// Dragging starts once the pointer is more than 0.25 local units from the press
				// point; a zero press point counts as no press, since MouseUp resets it. Dragging
				// a palette piece leaves a fresh copy in its place.
				if (mySquare == null) { 
					puzzlePawn = false; // this makes the prefab automatically removed on move.
					Board.Instance.AddPuzzlePawn (pawnName, transform.localPosition);
				}
				isDragging = true;
				transform.SetAsLastSibling ();
			}
		}
	}

	public void MouseUp() {
		if (Input.GetMouseButtonUp (1)) {
			Board.Instance.OnMouseRightUp ();
			return;
		}

		if (Board.Instance.IsBoardSquareSelection && mySquare != null) {
			return;
		}

		if (selectedMe && isDragging) {
			isDragging = false;
			Board.Instance.ClearAllDragHighlights ();
			if (Board.Instance.FreeMovement) { 
				// In free movement, dropping on a square moves the piece there, and dropping off
				// the board deletes it and reports the change.
				if (dragOnSquare != null) { 
					moveTo (dragOnSquare, true);
				} else {
					remove ();
					if (Board.Instance.FreeMovementBoardChangeCallback != null) {
						Board.Instance.FreeMovementBoardChangeCallback ();
					}
				}
			} else if (dragOnSquare != null && dragOnSquare.Equals (mySquare) == false) {
				// A premove drop only records the target and snaps the piece back; a normal drop
				// asks the board to make the move.
				if (Board.Instance.PreMovePawn != null) {
					Board.Instance.PreMoveEndSquare = dragOnSquare;
					setPawnPosition (true);
				} else {
					Board.Instance.MovePawnRequest (dragOnSquare);
					dragOnSquare = null;
				}
			} else { 
				// Dropped on its own square or with no valid target, the piece animates back and
				// the selection clears.
				setPawnPosition(true);
				Board.Instance.SelectedPawn = null;
			}
		} else if (Board.Instance.FreeMovement && mySquare == null) {
			AudioObject.Instance.PlayButtonClick ();
			// A click without a drag on a palette piece toggles it as the free-movement selection.
			if (Board.Instance.SelectedPawn == null || Board.Instance.SelectedPawn.Equals(this) == false) {
				Board.Instance.SelectedPawn = this;
			} else { 
				Board.Instance.SelectedPawn = null;
			}
		}
		// Reset so the next MouseDrag cannot start a drag before a fresh MouseDown.
		initialMousePosition.x = 0f;
		initialMousePosition.y = 0f;
		selectedMe = false;
	}

	#endregion
}
