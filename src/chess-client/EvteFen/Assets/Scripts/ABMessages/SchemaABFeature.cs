/*
 * Defines serializable message classes: a feature-settings payload of lists, flags and counters,
 * an empty terms-accepted message, and a request/response pair for the institution list. Each
 * constructor passes -1, 1 and an empty string to BaseMessage, followed by a last number that is
 * different for each class here. The classes hold data only and contain no logic.
 */
using System.Collections.Generic;
using Messages;

namespace Messages {
	public class ABFeatures : BaseMessage
	{
		public List<int> menuList { get; set; }
		public List<string> puzzleDifficultyLevel { get; set; }
		public List<string> puzzleResult { get; set; }
		public List<string> gameFormatList { get; set; }
		public int availableGameTypeVersion { get; set; }
		public List<int> ratingRange { get; set; }
		public bool dailyGameEnabled { get; set; }
		public bool puzzleUploadEnabled { get; set; }
		public List<PuzzleRatingCalculation> puzzleRating { get; set; }
		public List<HomeworkStatisticsItemDetails> homeworkItemList { get; set; }
		public List<int> homeworkStatisticsDayRange { get; set; }
		public int hwDaysToEdit { get; set; }
		public int hwDaysToAdd { get; set; }
		public int imageRefreshDays { get; set; }
		public List<string> courseQuestionType { get; set; }
		public List<string> openedAppKeywords { get; set; }
		public List<string> remoteAppKeywords { get; set; }
		public int remoteCheckMove { get; set; }
		public int abFeatureVersion { get; set; }
		
		public ABFeatures() : base(-1, 1, "", 1100012) {}
	}
	
	/// <summary>
	/// Carries no fields of its own, so its constructor number is the only thing that sets it apart
	/// from other empty messages such as AllInstitutionRequest.
	/// </summary>
	public class AcceptedTermsAndConditions : BaseMessage
	{
		public AcceptedTermsAndConditions() : base(-1, 1, "", 1100083) {}
	}

    public class AllInstitutionRequest : BaseMessage
    {
        public AllInstitutionRequest() : base(-1, 1, "", 1100049) { }
    }

    
    public class AllInstitutionResponse : BaseMessage
    {
        public List<Institution> institutionList { get; set; }
        public AllInstitutionResponse() : base(-1, 1, "", 1100050) { }
    }

}
