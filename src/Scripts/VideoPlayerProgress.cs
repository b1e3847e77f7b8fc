/*
 * Drives a video progress bar whose thumb and fill mask track playback time as a fraction of
 * VideoPlayerLength while the video plays. Pointer presses and drags turn the pointer's horizontal
 * position into a fraction and seek to it. A drag pauses playback while it lasts and resumes it
 * when it ends.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;
using UnityEngine.EventSystems;

[RequireComponent(typeof(Image), typeof(RectTransform))]
public class VideoPlayerProgress : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler, IPointerDownHandler {
	#region VideoPlayerProgress implementation
	[SerializeField] private bool SeekingEnabled;
	[SerializeField] private VideoPlayer videoPlayer;
	[SerializeField] private RectTransform progressMaskRectTransform;
	[SerializeField] private RectTransform progressRectTransform;
	[SerializeField] private RectTransform thumb;
	[SerializeField] private RectTransform myRectTransform;
	#endregion

	/// <summary>
	/// Set from outside; while it stays zero, Update keeps the bar at the start.
	/// </summary>
	public double VideoPlayerLength { get; set; }

	#region MonoBehaviourImplementation
	/// <summary>
	/// Cached once in Start for drawing, while Seek reads the thumb width live.
	/// </summary>
	private float thumbHalfWidth;

	// Use this for initialization
	void Start () {
		float width = thumb.sizeDelta.x;
		thumbHalfWidth = width * 0.5f;
	}
	
	// Update is called once per frame
	void Update () {
		if(videoPlayer.isPlaying) {
			float progress = (float)(VideoPlayerLength > 0 ? (videoPlayer.time * 1.0 / VideoPlayerLength) : 0);
			showProgress(progress);
		}
	}
	#endregion

	#region IPointerDownHandler implementation
	public void OnPointerDown(PointerEventData eventData) 
	{
		// Uses Input.mousePosition rather than the event's pointer position.
		Seek(Input.mousePosition);
	}
	#endregion

	#region IDragHandler implementation
	public void OnDrag(PointerEventData eventData) 
	{
		Seek(Input.mousePosition);
	}
	#endregion

	#region IBeginDragHandler implementation
	public void OnBeginDrag(PointerEventData eventData) 
	{
		videoPlayer.Pause();
	}
	#endregion

	#region IEndDragHandler implementation
	public void OnEndDrag(PointerEventData eventData) 
	{
		videoPlayer.Play();
	}
	#endregion

	private void Seek(Vector2 cursorPosition) {
		if(!SeekingEnabled || !videoPlayer.canSetTime) return;

		Vector2 localCursor;
		// A null camera means screen points map directly, as on an overlay canvas; unmappable
		// points are ignored.
		if (!RectTransformUtility.ScreenPointToLocalPointInRectangle(myRectTransform, cursorPosition, null, out localCursor)) return;
		Rect rect = myRectTransform.rect;

		// Measures from the thumb's centre over the usable track: with rect x -100, width 200 and
		// thumb 20, local x 0 gives (0+100-10)/180 = 0.5.
		float progress = Mathf.Clamp01((localCursor.x - rect.x - thumb.sizeDelta.x * 0.5f) / (rect.width - thumb.sizeDelta.x));
		videoPlayer.time = VideoPlayerLength * progress;
		showProgress(progress);
	}

	private void showProgress(float progress) {
		// With bar width 200, half thumb 10 and progress 0.5: 10 + 0.5*180 = 100, so the thumb
		// sits at 100-100 = 0 and the mask is 100 wide.
		float width = thumbHalfWidth + progress * (myRectTransform.rect.width - thumbHalfWidth * 2);
		thumb.localPosition = new Vector3(width - myRectTransform.rect.width * 0.5f, 0);
		progressMaskRectTransform.sizeDelta = new Vector2(width, progressMaskRectTransform.sizeDelta.y);
		// The fill stays full width so only the mask's width controls how much shows.
		progressRectTransform.sizeDelta = new Vector2(myRectTransform.rect.width, progressRectTransform.sizeDelta.y);
	}
}
