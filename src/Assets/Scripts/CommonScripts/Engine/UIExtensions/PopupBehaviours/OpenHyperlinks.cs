/*
 * Reacts to clicks on link tags inside the attached TextMeshPro text. On a click it finds the link
 * under the pointer. If a callback is set and that link differs from the last selected one, it
 * plays a click sound, records the link ID and invokes the callback. Text is assigned through
 * SetData, which waits until Start has cached the text component before writing. A private helper
 * recolors one link's characters and returns snapshots of the colors it overwrote.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using System;
using System.Linq;

/// <summary>
/// Invokes a callback when a link contained within the attached text object is clicked
/// </summary>
[RequireComponent(typeof(TextMeshProUGUI))]
public class OpenHyperlinks : MonoBehaviour, IPointerClickHandler
{
    /// <summary>
    /// Receives the TMP link record of the clicked link, from which its ID can be read with
    /// GetLinkID.
    /// </summary>
    public delegate void OnLinkClick(TMP_LinkInfo linkInfo);

    private TextMeshProUGUI pTextMeshPro;
    private Canvas pCanvas;
    private Camera pCamera;
    public bool doesColorChangeOnHover = true;
    public Color hoverColor = new Color(60f / 255f, 120f / 255f, 1);
    public bool isLinkHighlighted { get { return pCurrentLink != -1; } }

    public OnLinkClick OnLinkClickCallback { get; set; }
    /// <summary>
    /// ID of the last link whose click invoked the callback; a later click on a link with the same
    /// ID is ignored, so repeated clicks on one link fire only once.
    /// </summary>
    public string SelectedLinkID { get; set; } = "";
    /// <summary>
    /// -1 means no link is highlighted, which is what isLinkHighlighted checks.
    /// </summary>
    private int pCurrentLink = -1;
    private List<Color32[]> pOriginalVertexColors = new List<Color32[]>();

    protected virtual void Start()
    {
        this.pTextMeshPro = GetComponent<TextMeshProUGUI>();
        this.pCanvas = GetComponentInParent<Canvas>();

        // Overlay canvases need a null camera for TMP hit-testing; other render modes use the
        // canvas's world camera.
        if (pCanvas.renderMode == RenderMode.ScreenSpaceOverlay)
            pCamera = null;
        else
            pCamera = pCanvas.worldCamera;
    }

    public void SetData(string text, OnLinkClick onLinkClick)
    {
        OnLinkClickCallback = onLinkClick;
       SetData(text);
    }


    public void SetData(string text)
    {
        // SetData may run before Start has cached the component, so the write is retried every
        // 0.05 s through Scene0Controller until the component is set.
        if(pTextMeshPro!=null)
        {
            pTextMeshPro.text = text;
        }
        else
        {
            Scene0Controller.Instance.CallAfterDelay(0.05f, () => {
                SetData(text);
            });
        }
        
    }


    public void OnPointerClick(PointerEventData eventData)
    {
        // Hit-tests the current mouse position against the text's link regions; -1 means the click
        // landed outside every link.
        int linkIndex = TMP_TextUtilities.FindIntersectingLink(pTextMeshPro, Input.mousePosition, pCamera);
        if (linkIndex != -1)
        { // was a link clicked?
            TMP_LinkInfo linkInfo = pTextMeshPro.textInfo.linkInfo[linkIndex];

            if (OnLinkClickCallback != null && !linkInfo.GetLinkID().Equals(SelectedLinkID))
            {
                AudioObject.Instance.PlayButtonClick();
                SelectedLinkID = linkInfo.GetLinkID();
                OnLinkClickCallback.Invoke(linkInfo);
            }
        }
    }

    public int TotalLinkCount
    {
        get
        {
            return pTextMeshPro.textInfo.linkCount;
        }
    }

    public TMP_LinkInfo[] TotalLinks
    {
        get
        {
            return pTextMeshPro.textInfo.linkInfo;
        }
    }


    /// <summary>
    /// Applies colorForLinkAndVert to the four vertices of each visible character in the link,
    /// passing the character's position within the link and its absolute vertex index, then pushes
    /// the changed colors to the mesh. Before changing each character it stores a copy of that
    /// character's whole mesh color array, so entry i holds colors after characters 0..i-1 were
    /// changed when they share a mesh.
    /// </summary>
    private List<Color32[]> SetLinkToColor(int linkIndex, Func<int, int, Color32> colorForLinkAndVert)
    {
        var tLinkInfo = pTextMeshPro.textInfo.linkInfo[linkIndex];
        List<Color32[]> finalVertextColors = new List<Color32[]>();
        for (int i = 0; i < tLinkInfo.linkTextLength; i++)
        { // for each character in the link string
            int characterIndex = tLinkInfo.linkTextfirstCharacterIndex + i; // the character index into the entire text

            var charInfo = pTextMeshPro.textInfo.characterInfo[characterIndex];
            int meshIndex = charInfo.materialReferenceIndex; // Get the index of the material / sub text object used by this character.
            int vertexIndex = charInfo.vertexIndex; // Get the index of the first vertex of this character.

            Color32[] vertexColors = pTextMeshPro.textInfo.meshInfo[meshIndex].colors32;
            finalVertextColors.Add(vertexColors.ToArray());
            // Invisible characters such as spaces have no quad, so their vertex colors are left as
            // they are.
            if (charInfo.isVisible)
            {
                vertexColors[vertexIndex + 0] = colorForLinkAndVert(i, vertexIndex + 0);

                vertexColors[vertexIndex + 1] = colorForLinkAndVert(i, vertexIndex + 1);

                vertexColors[vertexIndex + 2] = colorForLinkAndVert(i, vertexIndex + 2);

                vertexColors[vertexIndex + 3] = colorForLinkAndVert(i, vertexIndex + 3);
            }
        }

        // Update Geometry
        pTextMeshPro.UpdateVertexData(TMP_VertexDataUpdateFlags.All);

        return finalVertextColors;
    }

}
