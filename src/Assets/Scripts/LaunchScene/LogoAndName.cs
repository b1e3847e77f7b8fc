/*
 * Fills the launch scene's academy header once at start: the current institution's name, or empty
 * text when there is none, and the shared academy logo.
 */
using UnityEngine;
using UnityEngine.UI;

public class LogoAndName : MonoBehaviour
{
    [SerializeField] private Image academyLogo;
    [SerializeField] private Text academyName;

    private void Start()
    {
        academyName.text = GlobalData.Instance.CurrentInstitution != null ? GlobalData.Instance.CurrentInstitution.institutionName : "";
        // The logo object is hidden until CommonSprites reports the logo downloaded, so a missing
        // logo never shows a stale or empty sprite.
        academyLogo.gameObject.SetActive(CommonSprites.Instance.LogoDownloaded);
        if (CommonSprites.Instance.LogoDownloaded)
        {
            academyLogo.sprite = CommonSprites.Instance.AcademyLogo;
        }
    }
}
