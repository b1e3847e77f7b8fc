/*
 * Holds the data behind one block of team pairings in a dynamic scroll view: the pairings, the
 * teams, tournament context and layout sizes. HasSearchMatch tests a filter string against the
 * block and stores it in searchString, and SetItemSize turns the pairing count and panel width
 * into the block's grid height.
 */
using System;
using System.Collections.Generic;
using CommonLib;
using Messages;
using Mosframe;

public class TeamPairingData : DynamicScrollViewData
{
	public string searchString { get; set; } = "";
	public const int LIST_HOLDER_TOP = 100;
	public const int GRID_LAYOUT_GAP_X = 10;
	public const int GRID_LAYOUT_GAP_Y = 10;
	public int panelWidth;
	public int pairingItemWidth;
	public int pairingItemHeight;
	public TournamentPairing myParent { get; set; }
	public List<TournamentTeam> teamList { get; set; }
	public TournamentItem tournamentItem { get; set; }
	public TournamentInfo tournamentInfo { get; set; }
	public List<int> currentRoundList { get; set; }
	public Dictionary<string, DateTime> categoryRoundStartTimeList { get; set; }
	public bool showRoundNo { get; set; }
	public bool isCurrentRound { get; set; }
	public bool isMyTeam { get; set; }
	public MessageDataConstants.ArbiterCallType arbiterCallType { get; set; }
	public CommonUtils.GenericCallbackWithData OnHistoryClickCallback { get; set; }
	public List<PairingItem> pairingList { get; set; }

	/// <summary>
	/// A null or empty search stores the string and returns true, so every block stays visible when
	/// no filter is set.
	/// </summary>
	public bool HasSearchMatch(string searchString)
	{
		if (searchString != null && searchString.Length > 0)
		{
			this.searchString = searchString;
			int tAId = 0;
			int tBId = 0;

			foreach (var pairing in pairingList)
			{
				// Any search text containing "time" matches once some pairing has a
				// requestedPlayer above zero.
				if (searchString.ToLower().Contains("time"))
				{
					if (pairing.requestedPlayer > 0)
					{
						return true;
					}
				}
				// Team IDs are captured from the first pairing that has players on either side,
				// and only those IDs are used for the team-name check below.
				if(tAId==0 && tBId == 0)
				{
					if (pairing.teamAPlayers != null && pairing.teamAPlayers.Count > 0)
					{
						tAId = pairing.teamAPlayers[0].teamID;
					}
					if (pairing.teamBPlayers != null && pairing.teamBPlayers.Count > 0)
					{
						tBId = pairing.teamBPlayers[0].teamID;
					}
				}
				// A table-number match returns true at once; otherwise the player names on both
				// sides are checked.
				if (!pairing.tableNumber.ToString().Contains(searchString))
				{
					if (pairing.teamAPlayers != null)
					{
						foreach (var player in pairing.teamAPlayers)
						{
							if (player.name.ToLower().Contains(searchString))
							{
								return true;
							}
						}
					}
					if (pairing.teamBPlayers != null)
					{
						foreach (var player in pairing.teamBPlayers)
						{
							if (player.name.ToLower().Contains(searchString))
							{
								return true;
							}
						}
					}
				}
				else
				{
					return true;
				}
			}
			foreach (var team in teamList)
			{
				if(team.teamID == tAId || team.teamID == tBId)
				{
					if(team.teamName.ToLower().Contains(searchString))
					{
						return true;
					}
				}
			}
			return false;
		}
		else
		{
			this.searchString = searchString;
			return true;
		}
	}

	public override void SetItemSize()
	{
		int column = (panelWidth) / (pairingItemWidth + TeamPairingData.GRID_LAYOUT_GAP_X);
		// Keeps at least one column when the panel is narrower than one item plus its gap, so the
		// division below never divides by zero.
		column = column <= 0 ? 1 : column;
		int totalPairings = pairingList.Count;
		int totalRow = totalPairings / column;
		if (column > 1 && totalPairings % column != 0)
		{
			totalRow++;
		}

		// Example: panelWidth 1000 and pairingItemWidth 240 give 1000/250 = 4 columns, so 10
		// pairings need 3 rows, making the height 100 + 10 + 3*pairingItemHeight + 10.
		itemSize = TeamPairingData.LIST_HOLDER_TOP + TeamPairingData.GRID_LAYOUT_GAP_Y + pairingItemHeight * totalRow + TeamPairingData.GRID_LAYOUT_GAP_Y * (totalRow - 2);
	}
}
