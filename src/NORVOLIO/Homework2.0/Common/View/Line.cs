/*
 * Draws one chart segment: a stretched and rotated image from the start point to the end point, a
 * dot and a value label at the end, and an optional vertical mark at the end's x.
 */
using UnityEngine;
using UnityEngine.UI;

public class Line : MonoBehaviour
{
    [SerializeField]
    private Image lineImage;

    [SerializeField]
    private Image lineDot;

    [SerializeField]
    private Transform graphMark;

    [SerializeField]
    private Text lineDataText;

    /// <summary>
    /// The colour string is expected to be "r:g:b" with 0 to 1 floats, for example "1:0.5:0". Alpha
    /// defaults to 1. Fewer than three parts, or text that does not parse as a float in the current
    /// culture, throws.
    /// </summary>
    public void SetData(string lineName, Vector2 startPos, Vector2 endPos, string colorString)
    {
        string[] values = colorString.Split(':');
        Color color = new Color(float.Parse(values[0]), float.Parse(values[1]), float.Parse(values[2]));
        SetData(lineName, startPos, endPos, color);
    }
    
    /// <summary>
    /// The segment image sits at the start point, so it relies on a pivot at its left end. Its
    /// width becomes the distance to the end point and its z rotation becomes the direction angle.
    /// For example, start (0,0) and end (30,40) give a width of 50 and a rotation of about 53.13
    /// degrees. The label is placed 25 units above the end point.
    /// </summary>
    public void SetData(string lineName, Vector2 startPos, Vector2 endPos, Color color, bool showGraphLine = true)
    {
        gameObject.SetActive(true);

        lineDataText.text = lineName;
        ViewUtils.SetPosition(lineImage.transform, startPos);
        ViewUtils.SetPosition(lineDot.transform, endPos);
        ViewUtils.SetXPos(graphMark, endPos.x);
        graphMark.gameObject.SetActive(showGraphLine);
        ViewUtils.SetPosition(lineDataText.transform, endPos.x, endPos.y + 25);
        
        float length = Mathf.Sqrt(Mathf.Pow(endPos.x - startPos.x, 2) + Mathf.Pow(endPos.y - startPos.y, 2));
        float rotation = Mathf.Atan2(endPos.y - startPos.y, endPos.x - startPos.x) * Mathf.Rad2Deg;
        ViewUtils.SetWidth(lineImage.transform, length);
        lineImage.transform.localRotation = Quaternion.Euler(0, 0, rotation);
        lineImage.color = color;
        lineDot.color = color;
    }
}
