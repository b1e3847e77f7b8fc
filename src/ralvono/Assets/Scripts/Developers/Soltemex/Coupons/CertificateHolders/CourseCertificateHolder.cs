/*
 * Course certificate built on the tournament certificate. The displayed name gains the course
 * name, and SetData fills the organiser signature, logo, signature block and completion sentence
 * from fixed fields. It then applies the player name through UpdateName. The signature and logo
 * arrive through download callbacks, so they can appear after the text.
 */
using System;
using CommonLib;

public class CourseCertificateHolder : TournamentCertificateHolder {
    /// <summary>
    /// Reads the name text as currently set and appends " - " and the course name.
    /// </summary>
    public override string GetName => nameText.text + " - " + courseName;

    private string courseName = "Basic Coaching Camp";
    private string coachID { get; set; } = "RaviMenon";
    private string organiserName { get; set; } = "Ixritro Chess Academy";
    private string personName { get; set; } = "Ravi Menon";
    private string designation { get; set; } = "Founder and Dean";
    private string extraInfo { get; set; } = "Ixritro Chess Academy®";
    private string fromDate { get; set; } = "2020-07-15 00:00:00.0";
    private string toDate { get; set; } = "2020-08-15 00:00:00.0";

    public void SetData(string playerName) {
        // Each callback sets its sprite and then fits it to 200×70 for the signature or 150×140
        // for the logo. The logo object is only activated once its sprite arrives.
        ImageHandler.Instance.DownloadCoachProfile(coachID, ImageHandler.OrganiserImage.Signature, sprite => {
            organiserSign.sprite = sprite;
            ViewUtils.SetNativeSize(organiserSign, 200, 70);
        }, true);
        ImageHandler.Instance.DownloadCoachProfile(coachID, ImageHandler.OrganiserImage.Logo, sprite => {
            organiserLogo.sprite = sprite;
            organiserLogo.gameObject.SetActive(true);
            ViewUtils.SetNativeSize(organiserLogo, 150, 140);
        }, true);

        organiserSignName.text = "<color=#403E3A><b><size=22>" + personName + "</size></b></color>\n" +
                                 "<color=#661913><size=17>" + designation + "\n" + extraInfo + "</size></color>";

        DateTime fromTime = Utilities.ConvertJavaDateToDateTime(fromDate);
        DateTime toTime = Utilities.ConvertJavaDateToDateTime(toDate);
        certificationText.text = "has successfully completed the course <b>\"" + courseName + "\"</b>, organised by <b>"
                                 + organiserName + "</b> held ";
        // Only day and month are compared. Matching dates read "on dd MMMM, yyyy.", and otherwise
        // the text gives a from–to range.
        if (fromTime.Day == toTime.Day && fromTime.Month == toTime.Month) {
            certificationText.text += "on " + fromTime.ToString("dd MMMM, yyyy") + ".";
        } else {
            certificationText.text += "from " + fromTime.ToString("dd MMMM, yyyy") + " to " + toTime.ToString("dd MMMM, yyyy") + ".";
        }

        UpdateName(playerName);
    }
}
