/*
 * Holds a FEN board position with its puzzle result, score text and answer variations.
 */
using System.Collections.Generic;
using Messages;

public class EngineQuestionData
	{
		public string FEN { get; set; }
		public int PuzzleResult { get; set; }
		public string PositionScore { get; set; }
		public List<BasePuzzleVariation> AnswerList { get; set; }
	}
