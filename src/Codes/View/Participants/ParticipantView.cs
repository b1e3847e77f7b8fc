/*
 * Shows a solve participant's score, or an owner label when no solve time was recorded, and routes
 * profile picture taps. Owner taps fall back to the base behaviour, and other taps open a score
 * details popup built with the stored rating calculation.
 */
using Messages;
using UnityEngine;

public class ParticipantView : BasePlayerView {
    PuzzleRatingCalculation ratingCalculation;

    public void SetPlayerData(BaseSolvePlayer player, PuzzleRatingCalculation ratingCalculation) {
        // Kept only for the score details popup opened on tap.
        this.ratingCalculation = ratingCalculation;
        string score = "Score : " + player.myScore;
        // A time of zero or less marks the puzzle owner, so a player with timeTaken 0 sees "Puzzle
        // Owner" instead of a score.
        if (player.timeTaken <= 0) {
            score = "Puzzle Owner";
        }
        base.SetPlayerData(player, score);
    }

    public override void ProfilePicClicked() {
        if (playerData != null) {
            // Matches the same owner string set above, so the two must stay identical.
            if(ratingChangeText.text.Equals("Puzzle Owner")) {
                base.ProfilePicClicked();
            } else {
                AudioObject.Instance.PlayButtonClick();
                GameTableController.Instance.ShowPuzzleScoreDetailsPopup((BaseSolvePlayer)(object)playerData, ratingCalculation, null);
            }
        }
    }

}
