/*
 * Keeps three toggles as a one-of-three choice between academy, global and both, and lays them out
 * centred on one row. Awake deactivates all three toggle objects, and HideSelectionOfBoth hides
 * the both toggle and recentres the other two. Each Selected method acts only when its toggle is
 * on and still interactable. It then makes that toggle the only one on and locks it, and reports
 * the choice to the receiver given to SetCallback, if there is one.
 */
using CommonLib;
using UnityEngine;
using UnityEngine.UI;

public class AcademyGlobalSwitch : MonoBehaviour
{
    [SerializeField] private Toggle bothSwitch;
    [SerializeField] private Toggle globalSwitch;
    [SerializeField] private Toggle acadmeySwitch;
    private SwitchChanged switchChanged;

    private void Awake()
    {
        bothSwitch.gameObject.SetActive(false);
        globalSwitch.gameObject.SetActive(false);
        acadmeySwitch.gameObject.SetActive(false);
    }

    private void Start()
    {
        // If all three start on, "both" wins and the other two are cleared.
        if (bothSwitch.isOn && acadmeySwitch.isOn && globalSwitch.isOn)
        {
            buttonSelected(bothSwitch);
        }

        positionButtons();
    }

    public void HideSelectionOfBoth()
    {
        bothSwitch.gameObject.SetActive(false);
        positionButtons();
    }

    private void positionButtons()
    {
        // Positions are set on toggle centres, so totalWidth is the span from the first centre to
        // the last. With every width 100 and both shown: 50+10+100+10+50 = 220, giving academy
        // -110, global 0, both 110. With both hidden: 50+10+100-50 = 110, giving academy -55,
        // global 55.
        float acadmeyButtonWidth = ((RectTransform) acadmeySwitch.transform).sizeDelta.x;
        float globalButtonWidth = ((RectTransform) globalSwitch.transform).sizeDelta.x;
        float bothButtonWidth = ((RectTransform) bothSwitch.transform).sizeDelta.x;
        //in between space
        float space = 10;

        //total width
        float totalWidth = acadmeyButtonWidth * 0.5f + space + globalButtonWidth +
                           (bothSwitch.gameObject.activeSelf ? space + bothButtonWidth * 0.5f : -globalButtonWidth * 0.5f);
        //add for first button centre
        float pos = -totalWidth * 0.5f;
        ViewUtils.SetXPos(acadmeySwitch.transform, pos);
        pos += space + acadmeyButtonWidth;
        ViewUtils.SetXPos(globalSwitch.transform, pos);

        if (bothSwitch.gameObject.activeSelf)
        {
            ViewUtils.SetXPos(bothSwitch.transform, totalWidth * 0.5f);
        }
    }

    public void SetCallback(SwitchChanged changed)
    {
        switchChanged = changed;
    }

    public void BothSelected()
    {
        if (bothSwitch.isOn && bothSwitch.interactable)
        {
            buttonSelected(bothSwitch);

            if (switchChanged != null)
            {
                switchChanged.BothSelected();
            }
        }
    }


    public void GlobalSelected()
    {
        if (globalSwitch.isOn && globalSwitch.interactable)
        {
            buttonSelected(globalSwitch);

            if (switchChanged != null)
            {
                switchChanged.GlobalSelected();
            }
        }
    }

    public void AcademySelected()
    {
        if (acadmeySwitch.isOn && acadmeySwitch.interactable)
        {
            buttonSelected(acadmeySwitch);

            if (switchChanged != null)
            {
                switchChanged.AcademySelected();
            }
        }
    }

    private void buttonSelected(Toggle selected)
    {
        bothSwitch.isOn = false;
        globalSwitch.isOn = false;
        acadmeySwitch.isOn = false;
        bothSwitch.interactable = true;
        globalSwitch.interactable = true;
        acadmeySwitch.interactable = true;

        // The selected toggle is locked before it is switched on, so the Selected methods ignore
        // that change and don't report it a second time.
        selected.interactable = false;
        selected.isOn = true;
    }

    public interface SwitchChanged
    {
        void AcademySelected();

        void GlobalSelected();

        void BothSelected();
    }
}
