/*
 * Renders one horizontal bar with a label and value, both shown in inside and outside text. The
 * bar's width is the value's share of a maximum, scaled to 600 units, and its colour comes from a
 * colon-separated string.
 */
using UnityEngine;
using UnityEngine.UI;

public class Bar : MonoBehaviour
{
    [SerializeField]
    private Image barImage;

    [SerializeField]
    private Text barDataTextInside;

    [SerializeField]
    private Text barDataTextOutside;

    private const int BAR_MAX_WIDTH = 600;

    public void SetData(string barName, long currentValue, long maxValue, string color, bool isTextWhite, bool isTime)
    {
        gameObject.SetActive(true);
        barDataTextInside.text = barName + " : " + (isTime ? Utilities.GetTimeDisplayInHoursAndMins(currentValue) : currentValue.ToString());
        barDataTextOutside.text = barDataTextInside.text;
        barDataTextInside.color = isTextWhite ? Color.white : Color.black;
        // A zero maximum gives an empty bar instead of dividing by zero; for example, 30 of 120
        // gives 0.25, so the width is 150.
        float value = maxValue == 0 ? 0f : currentValue * 1.0f / maxValue;
        ViewUtils.SetWidth(barImage.transform, value * BAR_MAX_WIDTH);
        ViewUtils.SetXPos(barDataTextInside.transform, 10);
        ViewUtils.SetXPos(barDataTextOutside.transform, 10);

        // The colour string must hold at least three colon-separated numbers for red, green and
        // blue. The three-argument Unity constructor leaves alpha at 1.
        string[] values = color.Split(':');
        barImage.color = new Color(float.Parse(values[0]), float.Parse(values[1]), float.Parse(values[2]));
    }
}
