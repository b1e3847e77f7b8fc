/*
 * Shows a puzzle description in an input field behind a mask whose width animates between 0 and
 * 720. animateAction holds the state: 0 closed, 1 opening, 2 closing, 3 open. Info and close
 * clicks set the start width and the state, and Update moves the width until it passes a bound. In
 * the two resting states, any width that has drifted is snapped back. An empty description shows a
 * placeholder text unless the holder is editable.
 */
using UnityEngine;
using UnityEngine.UI;

public class PuzzleDescriptionDisplayHolder : MonoBehaviour
{
	[SerializeField] private RectTransform descriptionMasker;
	[SerializeField] private InputField descriptionInput;

	const int TOTAL_WIDTH = 720;
	const float ANIMATE_DURATION = 0.2f;
	/// <summary>
	/// 720 / 0.2 = 3600 units per second, so at 60 frames per second the mask moves about 60 units
	/// per frame and takes about 12 frames.
	/// </summary>
	const float ANIMATE_RATE = TOTAL_WIDTH / ANIMATE_DURATION;
	int animateAction = 0;

	Vector2 descriptionMaskerSize;

	public bool Editable { private get; set; }

	void Awake() {
		descriptionMaskerSize = descriptionMasker.sizeDelta;
	}

	public string Description { 
		get {
			return descriptionInput.text;
		}

		set {
			if(value == null || value.Length == 0) {
				// Editable is read only at assignment time, so it must be set before Description.
				descriptionInput.text = Editable ? "" : "There is no additional information about the puzzle.";
			} else {
				descriptionInput.text = value;
			}
		}
	}

	public void OnInfoClick() {
		AudioObject.Instance.PlayButtonClick();
		descriptionMaskerSize.x = 0;
		descriptionMasker.sizeDelta = descriptionMaskerSize;
		animateAction = 1;
	}

	public void OnCloseButton() {
		AudioObject.Instance.PlayButtonClick();
		descriptionMaskerSize.x = TOTAL_WIDTH;
		descriptionMasker.sizeDelta = descriptionMaskerSize;
		animateAction = 2;
	}

	void Update() {
		if(animateAction == 1 || animateAction == 2) {
			float delta = Time.deltaTime * ANIMATE_RATE;
			if(animateAction == 2) delta = -delta;
			
			descriptionMaskerSize.x += delta;
			descriptionMasker.sizeDelta = descriptionMaskerSize;
			// The last step can overshoot, for example 700 + 60 = 760, so the width is clamped to
			// the bound as the state changes to open or closed.
			if(descriptionMaskerSize.x > TOTAL_WIDTH) {
				animateAction = 3;
				descriptionMaskerSize.x = TOTAL_WIDTH;
				descriptionMasker.sizeDelta = descriptionMaskerSize;
			} else if(descriptionMaskerSize.x < 0) {
				animateAction = 0;
				descriptionMaskerSize.x = 0;
				descriptionMasker.sizeDelta = descriptionMaskerSize;
			}
        } else {
			if(animateAction == 0 && descriptionMaskerSize.x > 0) {
				descriptionMaskerSize.x = 0;
				descriptionMasker.sizeDelta = descriptionMaskerSize;
			} else if(animateAction == 3 && descriptionMaskerSize.x < TOTAL_WIDTH) {
				descriptionMaskerSize.x = TOTAL_WIDTH;
                descriptionMasker.sizeDelta = descriptionMaskerSize;
            }
		}
	}
}
