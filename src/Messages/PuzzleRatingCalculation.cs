/*
 * Holds puzzle figures: difficulty, correct variation, the wrontAttempt count, a list of long
 * times and a list of int time bonuses.
 */
using System.Collections.Generic;

namespace Messages
{
	public class PuzzleRatingCalculation : BaseMessage
	{
		public PuzzleRatingCalculation()
			: base(-1, 1, "", 1100055)
		{
		}

		public int difficultyLevel { get; set; }

		public int correctVariation { get; set; }

		public int wrontAttempt { get; set; }

		public List<long> timeList { get; set; }

		public List<int> timeBonusList { get; set; }
	}
}
