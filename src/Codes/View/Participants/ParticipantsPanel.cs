/*
 * Runs a slide-in side panel listing the players who submitted an answer to a puzzle, course or
 * task. Each update method looks up the submitted player ids in GameTableController's participants
 * and sorts them. It then hands the answer to moveSuggestion, builds the rows in a coroutine, and
 * tweens the panel from x = myWidth to 0 over 0.2 seconds. Closing tweens it back out and
 * deactivates it. SetSize must run first: until then myWidth is 0, so the panel neither slides nor
 * sits off screen.
 */
using System.Collections;
using System.Collections.Generic;
using CommonLib;
using DG.Tweening;
using Messages;
using UnityEngine;

public class ParticipantsPanel : MonoBehaviour {
    [SerializeField]
    private MoveSuggestion moveSuggestion;
    [SerializeField]
    private Transform listHolder;
    [SerializeField]
    private ParticipantView participantView;

    /// <summary>
    /// Pool of row views. It starts with the template row, is reused on every refresh and only ever
    /// grows.
    /// </summary>
    List<ParticipantView> playerList = new List<ParticipantView>();
    /// <summary>
    /// Bumped by each CreatePlayerList call. A running coroutine whose saved version no longer
    /// matches stops, so only the newest list finishes filling.
    /// </summary>
    int listVersion;

    float myWidth;

    bool isWhiteToPlay = true;

    /// <summary>
    /// Kept, together with isWhiteToPlay and ratingCalculation, so RefreshCourseParticipants can
    /// run again later with a different batch.
    /// </summary>
    SubmittedCourseAnswer courseAnswer;
    PuzzleRatingCalculation ratingCalculation;

    void Awake() {
        playerList.Add(participantView);
        hideMe();
    }

    public void SetSize(Vector2 size) {
        ViewUtils.SetSize(transform, size);
        myWidth = size.x;
    }

    public void UpdatePuzzleParticipants(SubmittedPuzzleVariation puzzleVariation, bool isWhiteMove, PuzzleRatingCalculation ratingCalculation) {
        List<PlayerPuzzle> players = new List<PlayerPuzzle>();
        int total = puzzleVariation.submittedPlayers.Count;
        Dictionary<long, BasePlayer> allParticipants = GameTableController.Instance.Participants;
        for (int i = 0; i < total; i++) {
            // An id missing from the participants throws, and so does a participant that is not a
            // PlayerPuzzle.
            players.Add((PlayerPuzzle)allParticipants[puzzleVariation.submittedPlayers[i]]);
        }

        //UpdateView
        ViewUtils.SetXPos(transform, myWidth);
        // The object must be active before StartCoroutine, which fails on an inactive GameObject.
        gameObject.SetActive(true);
        sortPlayers(players);
        moveSuggestion.SetData(puzzleVariation, isWhiteMove, onMovePlayClick);
        StartCoroutine(CreatePlayerList(players, ratingCalculation));
        ViewUtils.SetXPos(transform, myWidth);
        transform.DOLocalMoveX(0, .2f);
    }

    

    public void UpdateCourseParticipants(SubmittedCourseAnswer courseAnswer, ChatGroup selectedBatch, bool isWhiteMove, PuzzleRatingCalculation ratingCalculation) {
        this.courseAnswer = courseAnswer;
        this.isWhiteToPlay = isWhiteMove;
        this.ratingCalculation = ratingCalculation;
        RefreshCourseParticipants(selectedBatch);
        
    }

    public void UpdateTaskParticipants(SubmittedTaskAnswer answerVariation, bool isWhiteMove, PuzzleRatingCalculation ratingCalculation) {
        List<OnlineCoachingPlayer> players = new List<OnlineCoachingPlayer>();
        int total = answerVariation.submittedPlayers.Count;
        Dictionary<long, BasePlayer> allParticipants = GameTableController.Instance.Participants;
        for (int i = 0; i < total; i++) {
            players.Add((OnlineCoachingPlayer)allParticipants[answerVariation.submittedPlayers[i]]);
        }

        //UpdateView
        ViewUtils.SetXPos(transform, myWidth);
        gameObject.SetActive(true);
        players.Sort(ViewUtils.SortSolvePlayer);
        moveSuggestion.SetData(answerVariation, isWhiteMove, onMovePlayClick);
        StartCoroutine(CreatePlayerList(players, ratingCalculation));
        ViewUtils.SetXPos(transform, myWidth);
        transform.DOLocalMoveX(0, .2f);
    }

    /// <summary>
    /// Needs UpdateCourseParticipants to have run first, because courseAnswer is read here. With a
    /// batch, only submitters who are batch members are kept, and a batch whose membersList is null
    /// shows no rows. With no batch, every submitter is shown.
    /// </summary>
    public void RefreshCourseParticipants(ChatGroup selectedBatch) {
        List<PlayerCourse> players = new List<PlayerCourse>();
        int total = courseAnswer.submittedPlayers.Count;
        Dictionary<long, BasePlayer> allParticipants = GameTableController.Instance.Participants;
        List<long> batchFilteredUsers = null;
        if (selectedBatch != null) {
            batchFilteredUsers = new List<long>();

            if (selectedBatch.membersList != null) {
                foreach (var user in selectedBatch.membersList) {
                    batchFilteredUsers.Add(user.playerId);
                }
            }
        } else
            batchFilteredUsers = courseAnswer.submittedPlayers;
        for (int i = 0; i < total; i++) {
            if (batchFilteredUsers.Contains(courseAnswer.submittedPlayers[i]))
                players.Add((PlayerCourse)allParticipants[courseAnswer.submittedPlayers[i]]);
        }

        //UpdateView
        ViewUtils.SetXPos(transform, myWidth);
        gameObject.SetActive(true);
        players.Sort(ViewUtils.SortSolvePlayer);
        moveSuggestion.SetData(courseAnswer, isWhiteToPlay, onMovePlayClick);
        StartCoroutine(CreatePlayerList(players, ratingCalculation));
        ViewUtils.SetXPos(transform, myWidth);
        transform.DOLocalMoveX(0, .2f);
    }

    /// <summary>
    /// Moves the first player with timeTaken &lt;= 0 to the front and sorts the rest. For times
    /// [30, 0, 12], the 0 player is pulled out, [30, 12] is ordered by SortSolvePlayer, and the 0
    /// player is inserted at index 0. Any later player with timeTaken &lt;= 0 is sorted normally.
    /// </summary>
    void sortPlayers(List<PlayerPuzzle> submittedPlayers) {
        PlayerPuzzle ownerPlayer = null;
        for (int i = 0, total = submittedPlayers.Count; i < total; i++) {
            if (submittedPlayers[i].timeTaken <= 0) {
                ownerPlayer = submittedPlayers[i];
                submittedPlayers.Remove(ownerPlayer);
                i--; total--;
                break;
            }
        }
        submittedPlayers.Sort(ViewUtils.SortSolvePlayer);
        if (ownerPlayer != null) {
            submittedPlayers.Insert(0, ownerPlayer);
        }
    }

    /// <summary>
    /// Hides every pooled row, then shows one row per frame. Existing rows are reused first and
    /// clones of the template are added for the rest. With 3 pooled rows and 5 players, rows 0–2
    /// are refilled over 3 frames and 2 clones follow. With 5 pooled rows and 2 players, rows 2–4
    /// stay hidden.
    /// </summary>
    IEnumerator CreatePlayerList<T>(List<T> playersData, PuzzleRatingCalculation ratingCalculation) where T : BaseSolvePlayer {
        int version = ++listVersion;
        int totalData = playersData.Count;
        int totalParticipants = playerList.Count;
        int min = totalData < totalParticipants ? totalData : totalParticipants;
        for (int i = 0; i < totalParticipants; i++) {
            playerList[i].gameObject.SetActive(false);
        }
        for (int i = 0; i < min; i++) {
            yield return null;
            if (version != listVersion) yield break;
            playerList[i].SetPlayerData(playersData[i], ratingCalculation);
            playerList[i].gameObject.SetActive(true);
        }
        for (int i = totalParticipants; i < totalData; i++) {
            yield return null;
            if (version != listVersion) yield break;
            ParticipantView pInfo = Instantiate(participantView);
            // Passing false keeps the clone's local layout under the list parent instead of its
            // world position.
            pInfo.transform.SetParent(participantView.transform.parent, false);
            pInfo.gameObject.SetActive(true);
            pInfo.SetPlayerData(playersData[i], ratingCalculation);
            playerList.Add(pInfo);
        }
    }

    public void ClosePanel() {
        AudioObject.Instance.PlayButtonClick();
        AutoStopMovePlay();
        animateClose();
    }

   
    /// <summary>
    /// Only closes when the panel is open or nearly open (x below 10). Unlike ClosePanel, it plays
    /// no click sound and does not stop move play.
    /// </summary>
    public void CloseFromOutside() {
        if (transform.localPosition.x < 10) {
            animateClose();
        }
    }

    /// <summary>
    /// Snaps to the open position before tweening out, so the slide always starts from 0. The panel
    /// is deactivated once the tween completes.
    /// </summary>
    void animateClose() {
        ViewUtils.SetXPos(transform, 0);
        transform.DOLocalMoveX(myWidth, .2f).OnComplete(() => { hideMe(); });
    }

    void hideMe() {
        ViewUtils.SetXPos(transform, myWidth);
        gameObject.SetActive(false);
    }

    /// <summary>
    /// The FEN argument from moveSuggestion is ignored; a click only stops any running move play.
    /// </summary>
    void onMovePlayClick(object initialFenObj) {
        AutoStopMovePlay();

    }

    public void AutoStopMovePlay() {
        moveSuggestion.StopMovePlay();
    }
}
