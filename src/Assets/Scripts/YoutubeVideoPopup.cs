/*
 * Plays the given URL in the embedded player, sized to the popup's width and height, with optional
 * header and footer, and closes with a click sound.
 */
using UnityEngine;
using UnityEngine.UI;
using CommonLib;
using TMPro;

public class YoutubeVideoPopup : BasePopup
{
	[SerializeField] private CustomVideoPlayer videoPlayer;
	[SerializeField] private GameObject closeButton;

	public void SetData(string url, bool showHeader, bool showFooter) {
		videoPlayer.URL = url;
		videoPlayer.SetView(popupSize.x, popupSize.y, showHeader, showFooter, 0);
		videoPlayer.PlayVideo();
	}

	public void OnCloseButtonClick() {
		AudioObject.Instance.PlayButtonClick();
		hidePopup();
    }
}
