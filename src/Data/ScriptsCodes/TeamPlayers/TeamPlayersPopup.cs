/*
 * A popup that shows up to four team members side by side across the full screen width. Awake
 * creates four PlayerViewGame instances once. SetPlayers fills and spaces the first N of them and
 * hides the rest, and volume changes go to every created view.
 */
using UnityEngine;
using CommonLib;
using Messages;
using System.Collections.Generic;

public class TeamPlayersPopup : BasePopup
{
	[SerializeField]
	GameObject playersHolder;

	List<PlayerViewGame> players = new List<PlayerViewGame>();

	protected override void Awake()
	{
		// The pool is fixed at four views, so SetPlayers shows at most four players; popupSize.x
		// is widened before base.Awake runs.
		for (int i = 0; i < 4; i++)
		{
			players.Add(PrefabHandler.Instance.getNewPrefab<PlayerViewGame>(playersHolder.transform, false));
		}
		popupSize.x = GameConstants.TOTAL_SCREEN_WIDTH;
		base.Awake();
	}

	public void SetPlayers(List<PlayerGame> playersData)
	{
		int playerCount = playersData.Count;
		float xDistenceBetweenTwoPlayers = popupSize.x / playerCount;
		float initialX = popupSize.x * 0.5f;
		for (int i = 0; i < 4; i++)
		{
			var playerView = players[i];
			if (i < playerCount)
			{
				playerView.gameObject.SetActive(true);
				playerView.SetPlayerData(playersData[i], "", true, false);
				// Centres each view in its slot, measured from the popup's centre. With a width of
				// 1000 and 2 players, each slot is 500 wide, giving x = 500-500-250 = -250 and x =
				// 1000-500-250 = 250.
				ViewUtils.SetXPos(playerView.transform, (xDistenceBetweenTwoPlayers * (i+1)) - initialX - (xDistenceBetweenTwoPlayers * 0.5f));
			}
			else
			{
				playerView.gameObject.SetActive(false);
			}
		}
	}

	public void UpdateAllPlayersVolume(float volume)
	{
		if(players != null)
		{
			foreach (var view in players)
			{
				view.SetVolume(volume);
			}
		}
	}

	public void SetPaddingTop(int paddingTop)
    {
        // Turns a distance from the top into a padding value by subtracting half the popup's
        // height.
        setPadding(0, 0, (int)(paddingTop - (popupSize.y * 0.5f)), 0);
    }

	void OnDestroy()
	{
		players.Clear();
	}
}
