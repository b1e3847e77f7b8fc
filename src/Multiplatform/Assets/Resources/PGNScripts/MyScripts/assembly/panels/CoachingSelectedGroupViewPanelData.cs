/*
 * Item data for one chat-group row in a dynamic scroll view where users are selected. It holds the
 * group, selection state and search state, and sizes the row from how many members pass the
 * eligibility filter. OnPlayerSelectionChange keeps selectedIdList in step for group members only
 * and raises flags when anything changed. SearchFound does a case-insensitive name match.
 * IsPlayerEligible filters by the exclusion list, the coach flag and an optional tournament
 * category covering gender, then open, age or FIDE rating.
 */
using System.Collections.Generic;
using Messages;
using CommonLib;

public class CoachingSelectedGroupViewPanelData : Mosframe.DynamicScrollViewData {
	public ChatGroup chatGroup;
	public CoachingSelectingUserView userView;
	public bool addCoach;
	public TournamentCategory currentCategory;
	public bool isSelected, isStringtobeSearched, GetSelectedId;
	public CoachingSelectingUserView.UserSelectCallback selectionCallBack;
	public bool onPlayerSelectionChange, handleCheckBox;
	private int panelSize = GameConstants.TOTAL_SCREEN_WIDTH - 100;

	private string _searchString = "";

	public string searchString {
		get {
			return _searchString;
		}
		set {
			_searchString = value;
		}
	}
	public bool tobeDisplayed = true;
	public List<long> selectedIdList = new List<long>();
	public List<long> excludedPlayerList = new List<long>();
	public bool displayCoachList = true;
	public float displayWidth = 615;


	/// <summary>
	/// IDs that are not group members are ignored, and IDs are never added twice. Both flags are
	/// set to false when nothing changed, which also clears any earlier true value.
	/// </summary>
	public void OnPlayerSelectionChange (List<long> playerList, bool isSelect) {
		bool isSelectionChanged = false;
		for (int i=0; i < playerList.Count; i++) {
			for (int j=0; j < chatGroup.membersList.Count; j++) {
				if (playerList [i] == chatGroup.membersList [j].playerId) {
					if (isSelect) {
						if (!selectedIdList.Contains (playerList [i])) {
							selectedIdList.Add (playerList [i]);
							isSelectionChanged = true;
						}
					} else {
						if (selectedIdList.Contains (playerList [i])) {
							selectedIdList.Remove (playerList [i]);
							isSelectionChanged = true;
						}
					}
				}
			}
		}
		onPlayerSelectionChange = isSelectionChanged;
		handleCheckBox = isSelectionChanged;
	}
	public bool SearchFound (string stringTobeSearched) {
		// The query is lowercased and trimmed, but member names are only lowercased. Empty names
		// are skipped, and an empty query matches any member with a non-empty name.
		stringTobeSearched = stringTobeSearched.ToLower ().Trim ();
		foreach (PlayerChat player in chatGroup.membersList) {
			if (player.name.Length > 0) {
				if (player.name.ToLower ().Contains (stringTobeSearched)) {
					return true;
				}
			}
		}
		return false;
	}
	public bool IsPlayerEligible (PlayerChat player) {
		bool isEligible = false;
		// A null exclusion list excludes nobody. Coaches pass only when addCoach is set.
		if (excludedPlayerList == null || !excludedPlayerList.Contains (player.playerId)) {
			if (addCoach || !player.isCoach) {
				if (currentCategory != null) {
					// A category gender of 0 admits everyone. Otherwise the category's gender code
					// must match the player's gender string, compared by enum name.
					if (currentCategory.gender == 0 || (currentCategory.gender == MessageDataConstants.CategoryGender.Female.GetHashCode () &&
						player.gender == MessageDataConstants.CategoryGender.Female.ToString ()) ||
						(currentCategory.gender == MessageDataConstants.CategoryGender.Male.GetHashCode () && player.gender == MessageDataConstants.CategoryGender.Male.ToString ())) {
						if (currentCategory.type == MessageDataConstants.CategoryType.Open.GetHashCode ()) {
							isEligible = true;
						} else if (currentCategory.type == MessageDataConstants.CategoryType.Age.GetHashCode ()) {
							// Age is the current year minus the birth year, ignoring the birthday,
							// so it can be one more than the player's real age.
							int age = System.DateTime.Now.Year - player.birthYear;
							if ((currentCategory.condition == MessageDataConstants.ConditionType.LowerThanEqualTo.GetHashCode () &&
								age <= currentCategory.value) ||
								(currentCategory.condition == MessageDataConstants.ConditionType.EqualToOrHigherThan.GetHashCode () &&
								age >= currentCategory.value) || (currentCategory.condition == MessageDataConstants.ConditionType.EitherCanPlay.GetHashCode ())) {
								isEligible = true;
							}
						} else if (currentCategory.type == MessageDataConstants.CategoryType.Fide.GetHashCode ()) {
							// Starts from fide[0], then uses fide[2] for blitz or rapid and
							// fide[1] for standard when those are above 0. For example, {1500,
							// 1600, 0} gives 1600 for standard and 1500 for blitz.
							int fide = player.fide [0];
							int subVariation = BaseController.Instance.GetTournamentItem ().template.gameSubVariation;
							if ((subVariation == MessageDataConstants.GameSubVariation.BlitzChess.GetHashCode () || subVariation == MessageDataConstants.GameSubVariation.RapidChess.GetHashCode ()) && player.fide [2] > 0) {
								fide = player.fide [2];
							} else if (subVariation == MessageDataConstants.GameSubVariation.StandardChess.GetHashCode () && player.fide [1] > 0) {
								fide = player.fide [1];
							}
							if ((currentCategory.condition == MessageDataConstants.ConditionType.LowerThanEqualTo.GetHashCode () &&
								fide <= currentCategory.value) ||
								(currentCategory.condition == MessageDataConstants.ConditionType.EqualToOrHigherThan.GetHashCode () &&
								fide >= currentCategory.value) || (currentCategory.condition == MessageDataConstants.ConditionType.EitherCanPlay.GetHashCode ())) {
								isEligible = true;
							}
						}
					}
				} else {
					// With no category, a player who passes the exclusion and coach checks is
					// eligible.
					isEligible = true;
				}
			}
		}
		return isEligible;
	}

	public override void SetItemSize () {
		int eligibleCount = 0;
		foreach (PlayerChat player in chatGroup.membersList) {
			if (IsPlayerEligible (player)) {
				eligibleCount++;
			}
		}
		// Each player tile takes 190 units across after a 10-unit margin. For a panelSize of 710,
		// three fit per line, so 7 eligible players need 2 full lines plus 1 partial line, giving
		// 75 + 3 × 150 = 525.
		int numberOfPlayerInOneLine = (panelSize - 10) / 190;
		int displayLines = eligibleCount / numberOfPlayerInOneLine;
		if (eligibleCount % numberOfPlayerInOneLine != 0) {
			displayLines++;
		}
		// A group with no eligible members gets height 0.
		int dynamicSize = eligibleCount > 0 ? 75 + displayLines * 150 : 0;
		itemSize = dynamicSize;
	}
}
