/*
 * Drives the board's square-marking tool: a collapsible panel of five colour swatches, with one
 * swatch active at a time. Opening the panel, by button or by Ctrl+Shift shortcut, flips the arrow
 * icons, swaps the closed and opened panels, slides the watermark and puts the Board into
 * square-selection mode. Closing the panel reverses each of these steps. While the panel is open,
 * OnSquareSelect finds the square under the mouse and toggles a mark in the stored colour. The
 * ClearAllMarkedSquares overloads remove marks, then run a shared post-process that tells the game
 * controller only when a mark actually changed.
 */
using CommonLib;
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MarkSquaresButton : MonoBehaviour {

	[SerializeField]
	private Transform arrowUp;
	[SerializeField]
	private Transform arrowDown;
	[SerializeField]
	private GameObject closedPanel;
	[SerializeField]
	private GameObject openedPanel;
	[SerializeField]
	private RectTransform watermark;

	[SerializeField]
	private GameObject greenSelected;
	[SerializeField]
	private GameObject blueSelected;
	[SerializeField]
	private GameObject yellowSelected;
	[SerializeField]
	private GameObject redSelected;
	[SerializeField]
	private GameObject magentaSelected;

	[SerializeField]
	private Image greenSquare;
	[SerializeField]
	private Image blueSquare;
	[SerializeField]
	private Image yellowSquare;
	[SerializeField]
	private Image redSquare;
	[SerializeField]
	private Image magentaSquare;

	[SerializeField]
	private CanvasGroup canvasGroup;

	private const float DULL_ALPHA = 0.5f;
	private const float SELECTED_ALPHA = 1f;

	/// <summary>
	/// Colour used by the no-argument OnSquareSelect; Start replaces this white default with green.
	/// </summary>
	private Color markColor = Color.white;

	/// <summary>
	/// Order matters: unselectAllMarks deactivates the green indicator first, so OnGreenClick's
	/// already-selected guard passes and green becomes the starting colour without a click sound.
	/// </summary>
	private void Start () {
		ShowMarkSquarePanel = false;
		unselectAllMarks ();
		OnGreenClick (false);
	}

	/// <summary>
	/// Each shortcut opens the panel before choosing a colour, so one key press both enters marking
	/// mode and switches colour; passing false suppresses the click sound. The keys are Ctrl+Shift
	/// with G, B, Y or R, and P selects magenta.
	/// </summary>
	public void AddShortcuts() {
		List<ShortcutsLayer.ShortcutCallback> callbacks = new List<ShortcutsLayer.ShortcutCallback> () {
			new ShortcutsLayer.ShortcutCallback () {
				callback = new CommonUtils.GenericCallback(() => {
					ShowMarkSquarePanel = true;
					OnGreenClick(false);
				}),
				keyCombinations = new List<KeyCode>() {KeyCode.LeftControl, KeyCode.LeftShift, KeyCode.G},
				description = "Green Board Marking"
			},
			new ShortcutsLayer.ShortcutCallback () {
				callback = new CommonUtils.GenericCallback(() => {
					ShowMarkSquarePanel = true;
					OnBlueClick(false);
				}),
				keyCombinations = new List<KeyCode>() {KeyCode.LeftControl, KeyCode.LeftShift, KeyCode.B}, 
				description = "Blue Board Marking"
			},
			new ShortcutsLayer.ShortcutCallback () {
				callback = new CommonUtils.GenericCallback(() => {
					ShowMarkSquarePanel = true;
					OnYellowClick(false);
				}),
				keyCombinations = new List<KeyCode>() {KeyCode.LeftControl, KeyCode.LeftShift, KeyCode.Y}, 
				description = "Yellow Board Marking"
			},
			new ShortcutsLayer.ShortcutCallback () {
				callback = new CommonUtils.GenericCallback(() => {
					ShowMarkSquarePanel = true;
					OnRedClick(false);
				}),
				keyCombinations = new List<KeyCode>() {KeyCode.LeftControl, KeyCode.LeftShift, KeyCode.R}, 
				description = "Red Board Marking"
			},
			new ShortcutsLayer.ShortcutCallback () {
				callback = new CommonUtils.GenericCallback(() => {
					ShowMarkSquarePanel = true;
					OnMagentaClick(false);
				}),
				keyCombinations = new List<KeyCode>() {KeyCode.LeftControl, KeyCode.LeftShift, KeyCode.P}, 
				description = "Pink Board Marking"
			}
		};

		ShortcutsLayer.Instance.AddShortcutCallback (callbacks);
	}

	/// <summary>
	/// A key list has to match a combination registered in AddShortcuts for that entry to be
	/// removed; the whole list goes to ShortcutsLayer in one call.
	/// </summary>
	public void RemoveShortcuts() {
		List<List<KeyCode>> shortcutKeys = new List<List<KeyCode>> () {
			new List<KeyCode>() {KeyCode.LeftControl, KeyCode.LeftShift, KeyCode.G},
			new List<KeyCode>() {KeyCode.LeftControl, KeyCode.LeftShift, KeyCode.B},
			new List<KeyCode>() {KeyCode.LeftControl, KeyCode.LeftShift, KeyCode.Y},
			new List<KeyCode>() {KeyCode.LeftControl, KeyCode.LeftShift, KeyCode.R},
			new List<KeyCode>() {KeyCode.LeftControl, KeyCode.LeftShift, KeyCode.P},
			new List<KeyCode>() {KeyCode.LeftControl, KeyCode.LeftShift, KeyCode.D}
		};
		ShortcutsLayer.Instance.RemoveShortcutCallback (shortcutKeys);
	}
		
	/// <summary>
	/// Does nothing, not even the sound, when green is already the active swatch. Otherwise it dims
	/// every swatch, then lights green and makes it the mark colour; the other four colour handlers
	/// follow the same pattern.
	/// </summary>
	public void OnGreenClick(bool playSound) { 
		if (greenSelected.activeSelf == false) { 
			if (playSound)
				AudioObject.Instance.PlayButtonClick ();
			unselectAllMarks ();
			greenSelected.SetActive (true);

			ViewUtils.SetAlpha (greenSquare, SELECTED_ALPHA);
			markColor = ValueConstants.SQUARE_COLOR_GREEN;
		}
	}

	public void OnBlueClick(bool playSound) { 
		if (blueSelected.activeSelf == false) { 
			if (playSound)
				AudioObject.Instance.PlayButtonClick ();
			unselectAllMarks ();
			blueSelected.SetActive (true);

			ViewUtils.SetAlpha (blueSquare, SELECTED_ALPHA);
			markColor = ValueConstants.SQUARE_COLOR_BLUE;
		}
	}

	public void OnYellowClick(bool playSound) { 
		if (yellowSelected.activeSelf == false) { 
			if (playSound)
				AudioObject.Instance.PlayButtonClick ();
			unselectAllMarks ();
			yellowSelected.SetActive (true);

			ViewUtils.SetAlpha (yellowSquare, SELECTED_ALPHA);
			markColor = ValueConstants.SQUARE_COLOR_YELLOW;
		}
	}

	public void OnRedClick(bool playSound) { 
		if (redSelected.activeSelf == false) { 
			if (playSound)
				AudioObject.Instance.PlayButtonClick ();
			unselectAllMarks ();
			redSelected.SetActive (true);

			ViewUtils.SetAlpha (redSquare, SELECTED_ALPHA);
			markColor = ValueConstants.COLOR_RED;
		}
	}

	public void OnMagentaClick(bool playSound) { 
		if (magentaSelected.activeSelf == false) { 
			if (playSound)
				AudioObject.Instance.PlayButtonClick ();
			unselectAllMarks ();
			magentaSelected.SetActive (true);

			ViewUtils.SetAlpha (magentaSquare, SELECTED_ALPHA);
			markColor = ValueConstants.COLOR_MAGENTA;
		}
	}

	public void DeleteSquareMarksClick () { 
		AudioObject.Instance.PlayButtonClick ();
		Board.Instance.ShowDeleteArrowsHighlightsPopup ();
	}

	#region HELPER_FUNCTIONS

	/// <summary>
	/// Leaves no swatch selected, so a caller must activate one straight after to keep markColor
	/// and the lit swatch in step.
	/// </summary>
	private void unselectAllMarks() { 
		greenSelected.SetActive (false);
		blueSelected.SetActive (false);
		yellowSelected.SetActive (false);
		redSelected.SetActive (false);
		magentaSelected.SetActive (false);

		ViewUtils.SetAlpha (greenSquare, DULL_ALPHA);
		ViewUtils.SetAlpha (blueSquare, DULL_ALPHA);
		ViewUtils.SetAlpha (yellowSquare, DULL_ALPHA);
		ViewUtils.SetAlpha (redSquare, DULL_ALPHA);
		ViewUtils.SetAlpha (magentaSquare, DULL_ALPHA);
	}

	#endregion

	/// <summary>
	/// Toggles through the arrow's scale: a closed panel leaves arrowUp at x = 1, so 1 &gt; 0 opens
	/// it, while an open panel has x = -1, so the test is false and the panel closes.
	/// </summary>
	public void OnButtonClick() {
		AudioObject.Instance.PlayButtonClick ();
		ShowMarkSquarePanel = arrowUp.localScale.x > 0;
	}

	/// <summary>
	/// Only the canvas group's alpha changes; the object and its panels stay active.
	/// </summary>
	public void HideWithAlpha () {
		canvasGroup.alpha = 0;
	}

	/// <summary>
	/// Strips marks from every square in the list, whatever their colour. hasChanges turns true
	/// only if at least one square was selected, so an already clean board does not notify the
	/// controller; a null list still runs the board post-process.
	/// </summary>
	public void ClearAllMarkedSquares (List<Square> squaresList) {
		bool hasChanges = false;
		if (squaresList != null) {
			for (int i = 0, count = squaresList.Count; i < count; i++) {
				if (squaresList [i].IsSquareSelected) {
					hasChanges = true;
				}
				squaresList [i].RemoveMarkedSquare ();
			}
		}

		deletePostProcess (hasChanges);
	}

	/// <summary>
	/// Removes only marks whose colour equals the given one exactly; for example, clearing green
	/// leaves red and blue marks in place.
	/// </summary>
	public void ClearAllMarkedSquares (List<Square> squaresList, Color color) {
		bool hasChanges = false;
		if (squaresList != null) {
			for (int i = 0, count = squaresList.Count; i < count; i++) {
				if (squaresList[i].SelectedSquareColor.Equals(color)) {
					squaresList [i].RemoveMarkedSquare ();
					hasChanges = true;
				}
			}
		}

		deletePostProcess (hasChanges);
	}

	/// <summary>
	/// The controller's selected-square change is raised with null, and only when a mark was
	/// removed; the board post-process runs every time.
	/// </summary>
	private void deletePostProcess (bool hasChanges) { 
		if (hasChanges) {
			GameTableController.Instance.OnSelectedSquareChange (null);
		}
		Board.Instance.OnArrowAndHighlightDeletePostProcess ();
	}

	#region GETTER_SETTER

	/// <summary>
	/// Reads as open when the opened panel is active. Setting it mirrors both arrows horizontally,
	/// swaps the panels and switches the board's square-selection mode to match.
	/// </summary>
	public bool ShowMarkSquarePanel {
		get {
			return openedPanel.activeSelf;
		}
		set {
			float posX = 0;
			if (value) {
				arrowUp.localScale = new Vector3(-1, 1, 1);
				arrowDown.localScale = new Vector3(-1, 1, 1);
				closedPanel.SetActive (false);
				openedPanel.SetActive (true);
			} else {
				arrowUp.localScale = new Vector3(1, 1, 1);
				arrowDown.localScale = new Vector3(1, 1, 1);
				closedPanel.SetActive (true);
				openedPanel.SetActive (false);
				// When closing, the watermark slides right by its own width over 0.2 s; when
				// opening, it slides back to x = 0.
				posX = watermark.sizeDelta.x;
			}
			watermark.DOLocalMoveX (posX, 0.2f);
			Board.Instance.IsBoardSquareSelection = value;
		}
	}

	#endregion

	/// <summary>
	/// Button entry point: plays the click, then marks with the currently chosen colour.
	/// </summary>
	public void OnSquareSelect() {
		AudioObject.Instance.PlayButtonClick ();
		OnSquareSelect (markColor);
	}

	public void OnSquareSelect(Color selectColor) { 
		// The mouse's screen position is converted into the parent's local space before the board
		// lookup; when no square is returned, nothing happens.
		Square square = Board.Instance.GetSquareByPosition(transform.parent.InverseTransformPoint (Input.mousePosition));
		if (square != null) {
			square.ToggleSquareSelection (selectColor);
		}
	}
}
