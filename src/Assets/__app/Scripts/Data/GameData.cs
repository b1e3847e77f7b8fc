/*
 * A single shared instance keeps the puzzle link list and the time it was last changed.
 * StorePuzzleLink uses that time to age the other links. Lookups scan the list by puzzle id and
 * return the first match or null.
 */
using System;
using System.Collections.Generic;
using CommonLib;
using Messages;

	public class GameData
	{
		private static readonly GameData instance = new GameData();

		public static GameData Instance
		{
			get { return instance; }
		}


		public DateTime PuzzleReceivedTime { get; private set; } = DateTime.Now;

		private GameData()
		{

		}


		private List<PuzzleLink> puzzleLinkList = new List<PuzzleLink>();

		public void StorePuzzleLink(PuzzleLink puzzleLink)
		{
			if (puzzleLink != null)
			{
				// A tick is 100 ns, so a 2.5 s gap is 25,000,000 ticks, or 2500 ms.
				var timeDiff = DateTime.Now.Subtract(PuzzleReceivedTime).Ticks /10000; // To Convert to Milli Seconds
				PuzzleReceivedTime = DateTime.Now;
				var puzzleCount = puzzleLinkList.Count;
				PuzzleLink removeLink = null;
				// Links other than the incoming id gain the gap as elapsed time and lose it from
				// expiry. Only the last same-id match is removed.
				for (int i = 0; i < puzzleCount; i++)
				{
					if (puzzleLink.puzzle.puzzleId == puzzleLinkList[i].puzzle.puzzleId)
					{
						removeLink = puzzleLinkList[i];
					}
					else
					{
						puzzleLinkList[i].timeElapsed += timeDiff;
						puzzleLinkList[i].expiryTime -= timeDiff;
					}
				}

				if (removeLink != null)
				{
					puzzleLinkList.Remove(removeLink);
				}
				// The newest link goes first.
				puzzleLinkList.Insert(0,puzzleLink);
			}
		}

		public List<PuzzleLink> PuzzleLinkList
		{
			get { return puzzleLinkList; }
			// Copies the items into the existing list, so lists taken from the getter see the new
			// contents.
			set
			{
				PuzzleReceivedTime = DateTime.Now;
				puzzleLinkList.Clear();
				int listCount = value.Count;
				for (int index = 0; index < listCount; index++)
				{
					puzzleLinkList.Add(value[index]);
				}
			}
		}

		public int GetPuzzleRequestCount()
		{
			int puzzleRequestCount = 0;
			int listCount = puzzleLinkList.Count;
			for (int index = 0; index < listCount; index++)
			{
				// Counts status-1 links owned by someone other than the local player.
				if (puzzleLinkList[index].status == 1 && 
				    puzzleLinkList[index].puzzle.owner.playerId != PlayerInfo.Instance.playerId)
				{
					puzzleRequestCount++;
				}
			}

			return puzzleRequestCount;
		}

		public PuzzleLink GetPuzzleLink(long puzzleId)
		{
			int listCount = puzzleLinkList.Count;
			for (int index = 0; index < listCount; index++)
			{
				if (puzzleLinkList[index].puzzle.puzzleId == puzzleId)
				{
					return puzzleLinkList[index];
				}
			}
			return null;
		}
		public Puzzle GetPuzzle(long puzzleId)
		{
			int listCount = puzzleLinkList.Count;
			for (int index = 0; index < listCount; index++)
			{
				if (puzzleLinkList[index].puzzle.puzzleId==puzzleId)
				{
					return puzzleLinkList[index].puzzle;
				}
			}
			return null;
		}
		
		
		

		public PGNLinkData CurrentPGN { get; set; }
	}
