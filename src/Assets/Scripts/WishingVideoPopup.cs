/*
 * Plays a wishing video in the embedded player and loads a second, thank-you clip ahead of time.
 * When the first video ends, the player is hidden. If IsCysafenBDay is set, a text and a button
 * are shown; otherwise the popup closes. The button's handler shows the raw image with the
 * thank-you player's texture, plays that clip, and closes the popup when it reaches its end.
 */
using UnityEngine;
using UnityEngine.Video;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using CommonLib;

public class WishingVideoPopup : BasePopup
{
	[SerializeField] private CustomVideoPlayer customVideo;
	[SerializeField] private VideoPlayer thankYouVideo;
	[SerializeField] private RawImage videoHolder;
	[SerializeField] private GameObject wishCysafenText;
	[SerializeField] private GameObject wishCysafenButton;

	public bool IsCysafenBDay { private get; set; }
	
	protected override void Awake() {
		base.Awake();

		wishCysafenText.SetActive(false);
		wishCysafenButton.SetActive(false);
		videoHolder.gameObject.SetActive(false);
	}

	void Start()
	{
		customVideo.URL = "https://www.youtube.com/watch?v=YB32XYVBvao";
		customVideo.SetView(650, false, false, 0);
		customVideo.SetOnVideoCallback(null, wishingVideoFinished);
		customVideo.PlayVideo();

		// The thank-you clip is prepared while the first video runs, before the button that plays
		// it is shown.
		thankYouVideo.Prepare();
	}

	void wishingVideoFinished() {
		customVideo.gameObject.SetActive(false);
		videoHolder.gameObject.SetActive(false);
		// IsCysafenBDay must be set before the first video finishes, since it is read only here.
		if(IsCysafenBDay) {
			wishCysafenText.SetActive(true);
			wishCysafenButton.SetActive(true);
		} else {
			hidePopup();
		}
	}

	public void PlayThankYouVideo() {
		AudioObject.Instance.PlayButtonClick();
		wishCysafenText.SetActive(false);
		wishCysafenButton.SetActive(false);
		videoHolder.gameObject.SetActive(true);
		videoHolder.texture = thankYouVideo.texture;
		thankYouVideo.loopPointReached += allVideoFinished;
		thankYouVideo.Play();
	}

	void allVideoFinished(VideoPlayer player) {
		player.Stop();
		hidePopup();
	}
}
