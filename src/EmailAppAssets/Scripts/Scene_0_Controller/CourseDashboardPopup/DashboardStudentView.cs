/*
 * Fills one student's dashboard row with name, score and progress toward assigned questions, and
 * sizes the row for the chosen dashboard view.
 */
using CommonLib;
using Messages;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class DashboardStudentView : MonoBehaviour
{
    [SerializeField] GameObject isMyBG;
    [SerializeField] TextMeshProUGUI studentName;
    [SerializeField] TextMeshProUGUI scoreText;
    [SerializeField] TextMeshProUGUI percentCoveredText;
    [SerializeField] Image percentCoveredImage;

    DashboardPlayerCourse playerData;

    public void SetData(DashboardPlayerCourse playerData, int questionsAssigned)
    {
        this.playerData = playerData;
        // The highlight background shows only on the row whose player id matches the local
        // player's.
        isMyBG.SetActive(this.playerData.playerId == PlayerInfo.Instance.playerId);
        studentName.text = this.playerData.name; 
        scoreText.text = "Score : " + this.playerData.myScore.ToString();
        // Progress is solved over assigned, e.g. 7 of 20 gives 0.35, shown as 35% after
        // truncation; zero assigned yields 0 instead of dividing.
        float finalProgress = questionsAssigned > 0 ? ((float)this.playerData.questionsSolved) / (questionsAssigned * 1f) : 0;
        percentCoveredImage.fillAmount = finalProgress;
        percentCoveredText.text = ((int)(finalProgress * 100f)).ToString() + "%";
        gameObject.SetActive(true);
    }

    public void SetDashboardView(CourseDashboardPopup.DashboardView view)
    {
        // FileDetailedDashboard rows are 580 wide; every other view gets 300.
        ViewUtils.SetWidth(transform, view == CourseDashboardPopup.DashboardView.FileDetailedDashboard ? 580 : 300);
    }
}
