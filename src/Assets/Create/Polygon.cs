/*
 * Drives a UIPolygon chart. SetData writes a label and a distance for each vertex text, taking
 * either current-to-maximum ratios or raw values. A short delay after Start nudges the outer width
 * and then restores it.
 */
using System.Collections.Generic;
using UnityEngine;
using CommonLib;
using UnityEngine.UI;
using DG.Tweening;
using Messages;
using UnityEngine.UI.Extensions;

public class Polygon : MonoBehaviour
{
    [SerializeField]
    RectTransform outerPolygon;
    [SerializeField]
    UIPolygon polygon;
    [SerializeField]
    List<Text> vertexTextList;

    void Start()
    {
        // Runs 0.01 s after Start. The width drops by 0.5 and comes back, so the net sizeDelta is
        // unchanged but the RectTransform still goes through a size change.
        Scene0Controller.Instance.CallAfterDelay(0.01f, ()=>{
            Vector2 size = outerPolygon.sizeDelta;
            size.x -= 0.5f;
            outerPolygon.sizeDelta = size;//"Fixing weird bug of UIPolygon"
            size.x += 0.5f;
            outerPolygon.sizeDelta = size;
        });
    }

    public void SetData(List<string>vertexNames, List<float> vertexMaxValue,  List<float> vertexCurrValue)
    {
        int vertexTextCount = vertexTextList.Count;
        // The loop count comes from vertexTextList, so both value lists need at least that many
        // entries. For example, a current value of 30 against a maximum of 60 gives a distance of
        // 0.5, and a zero maximum gives an infinite or NaN distance.
        for (int i = 0; i < vertexTextCount; i++)
        {
            vertexTextList[i].text = vertexNames[i];
            polygon.VerticesDistances[i] = vertexCurrValue[i] / vertexMaxValue[i];
        }
    }

     public void SetData(List<string>vertexNames, List<float> vertexValues)
        {
            int vertexTextCount = vertexTextList.Count;
            for (int i = 0; i < vertexTextCount; i++)
            {
                vertexTextList[i].text = vertexNames[i];
                // Values are written as given, so the caller supplies distances already on the
                // polygon's scale.
                polygon.VerticesDistances[i] = vertexValues[i];
            }
        }

    public int GetDisplayCount
    {
        get
        {
            // Returns one less than the number of stored vertex distances.
            return polygon.VerticesDistances.Length - 1;
        }
    }
}
