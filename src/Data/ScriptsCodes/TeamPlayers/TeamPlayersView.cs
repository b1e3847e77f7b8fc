/*
 * A team header that keeps the team's player list and, when tapped, opens the shared
 * TeamPlayersPopup just below itself. Start right-aligns the header with the game table's top
 * background, and volume updates reach the popup only while it is open.
 */
using UnityEngine;
using UnityEngine.UI;
using CommonLib;
using Messages;
using System.Collections.Generic;

public class TeamPlayersView : MonoBehaviour
{
	[SerializeField]
	Text teamNameText;

	private List<PlayerGame> players;

	public string TeamName
	{
		set { teamNameText.text = value;}
	}

	void Start()
	{
		var bg = GameTableController.Instance.TopBG;
		// In landscape the background's height is used as its half-extent instead of its width;
		// either way, x = background centre + half extent - own half width.
		float bgXDiff = bg.sizeDelta.x * 0.5f;
		if(GlobalData.Instance.IsLandscape)
		{
			bgXDiff = bg.sizeDelta.y * 0.5f;
		}
		ViewUtils.SetXPos(transform, bg.localPosition.x + bgXDiff - ((RectTransform)transform).sizeDelta.x * 0.5f);
	}

	public void SetTeamPlayers(List<PlayerGame> players)
	{
		// Only the reference is stored; the popup reads the list when ShowTeamPlayers runs.
		this.players = players;
	}

	public void UpdateAllPlayersVolume(float volume)
	{
		if(PrefabHandler.Instance.IsOpen<TeamPlayersPopup>())
		{
			// The open check keeps volume updates from going to a popup that isn't showing.
			PrefabHandler.Instance.getSingleTonPrefabs<TeamPlayersPopup>(null, true).UpdateAllPlayersVolume(volume);
		}
	}

	public void ShowTeamPlayers()
	{
		AudioObject.Instance.PlayButtonClick();
		var popup = PrefabHandler.Instance.getSingleTonPrefabs<TeamPlayersPopup>(PopupLayer.Instance.Layer1, true);
		popup.SetPlayers(players);
		// The padding is the distance from the TOP_END constant down to this header, so the popup
		// opens just beneath it.
		popup.SetPaddingTop((int)(GameConstants.TOP_END - transform.localPosition.y));
		popup.SlidePopup(2);
		popup.showPopup(0f);
	}
}
