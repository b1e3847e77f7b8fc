/*
 * Turns pointer presses and drags on a horizontal bar into a volume from 0 to 1. Each value is
 * clamped, sent to the video player's direct audio track 0 and to VolumeChangeCallback, and then
 * used to resize the fill image and move the thumb. SetVolume takes the same path but holds back
 * the callback, so only user input notifies listeners. Awake starts the bar at full volume.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;
using UnityEngine.EventSystems;
using CommonLib;

public class VolumeBar : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler, IPointerDownHandler {
	#region VideoPlayerProgress implementation
	[SerializeField] private bool SeekingEnabled;
	[SerializeField] private VideoPlayer videoPlayer;
	[SerializeField] private Image volumeProgress;
	[SerializeField] private Image thumb;
	[SerializeField] private Image muteIcon;
	#endregion

	private RectTransform rectTransform;

	public CommonUtils.GenericCallbackWithData VolumeChangeCallback { private get; set; }

	#region MonoBehaviourImplementation
	private void Awake() {
		rectTransform = GetComponent<RectTransform>();
		SetVolume(1f);
	}
	#endregion

	#region IPointerDownHandler implementation
	public void OnPointerDown(PointerEventData eventData) {
		Seek(Input.mousePosition);
	}
	#endregion

	#region IDragHandler implementation
	public void OnDrag(PointerEventData eventData) {
		Seek(Input.mousePosition);
	}
	#endregion

	#region IBeginDragHandler implementation
	public void OnBeginDrag(PointerEventData eventData) {
		
	}
	#endregion

	#region IEndDragHandler implementation
	public void OnEndDrag(PointerEventData eventData) {

	}
	#endregion

	private void Seek(Vector2 cursorPosition) {
		if(!SeekingEnabled) return;

		Vector2 localCursor;
		// Leaves the value unchanged when the screen point cannot be mapped into the bar's plane;
		// the null camera fits a screen-space overlay canvas.
		if (!RectTransformUtility.ScreenPointToLocalPointInRectangle(rectTransform, cursorPosition, null, out localCursor)) return;
		Rect rect = rectTransform.rect;

		// Subtracting half the thumb width from each end makes the thumb centre reach the bar's
		// edges at 0 and 1. For example, with rect.x -100, width 200 and a thumb 20 wide, a cursor
		// at local x 0 gives (0 + 100 - 10) / 180 = 0.5.
		float progress = (localCursor.x - rect.x - thumb.rectTransform.sizeDelta.x * 0.5f) / (rect.width - thumb.rectTransform.sizeDelta.x);
		setProgress(progress);
	}

	public void SetVolume(float volume) {
		
		// The callback is cleared for the duration of setProgress and then restored, so a
		// programmatic set does not report back as a user change.
		var temp = VolumeChangeCallback;
		VolumeChangeCallback = null;
		setProgress(volume);
		VolumeChangeCallback = temp;
	}

	private void setProgress(float progress) {
		if(progress < 0) {
			progress = 0;
		} else if (progress > 1f) {
			progress = 1;
		}

		if(videoPlayer != null) {
			videoPlayer.SetDirectAudioVolume(0, progress);
		}

		if(VolumeChangeCallback != null) {
			VolumeChangeCallback(progress);
		}

		float halfThumbWidth = thumb.rectTransform.sizeDelta.x * 0.5f;
		// The fill ends at the thumb centre. For example, with a bar 200 wide and a thumb 20 wide,
		// progress 0.5 gives 10 + 0.5 * 180 = 100.
		float width = halfThumbWidth + progress * (rectTransform.rect.width - halfThumbWidth * 2);
		if(volumeProgress != null) {
			volumeProgress.rectTransform.sizeDelta = new Vector2(width, volumeProgress.rectTransform.sizeDelta.y);
		}
		// Turns the fill width into an offset from the bar's centre, so a width of 100 on a
		// 200-wide bar puts the thumb at x 0.
		thumb.rectTransform.localPosition = new Vector3(width - rectTransform.rect.width * 0.5f, 0);
	}
}
