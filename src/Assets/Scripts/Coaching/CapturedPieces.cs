/*
 * Shows one side's captured material as a row of pawns, a row of other pieces, and a signed
 * relative-value label. SetCapturedPieces splits the incoming names into pawns and pieces, then
 * picks vertical offsets for the two rows and the label from which of the three are present.
 * rearrangePieces then lays each row out left to right in pieceOrder. Sprites come from a per-row
 * pool of Images: getCapturedPiece reuses an inactive one or clones the capturedPiece template, so
 * hiding an Image frees it for reuse. Awake must run first because pawnSize drives all spacing.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class CapturedPieces : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI relativeValueText;
    [SerializeField] private Image capturedPiece;

    /// <summary>
    /// Pooled Images for each row. An inactive entry is a free slot that getCapturedPiece can hand
    /// out again.
    /// </summary>
    private List<Image> capturedPieceList = new List<Image>();
    private List<Image> capturedPawnsList = new List<Image>();

    private List<string> currentCapturedPieces = new List<string>();
    private List<string> currentCapturedPawns = new List<string>();

    /// <summary>
    /// Display order for each row. A name whose uppercase form is not in this list is never placed.
    /// </summary>
    private List<string> pieceOrder = new List<string> { "P", "R", "N", "B", "Q", "K" };

    private Vector2 pawnSize;

    void Awake()
    {
        // The template's size sets the row height used for vertical offsets and the horizontal
        // step between sprites.
        pawnSize = capturedPiece.rectTransform.sizeDelta;
    }

    //pieceNameList can be lowercase or uppercase
    public void SetCapturedPieces(List<string> pieceNameList, int relativeValue)
    {
        currentCapturedPawns.Clear();
        currentCapturedPieces.Clear();

        // For example, 3 becomes "+3", -2 stays "-2", and 0 leaves the label empty.
        relativeValueText.text = relativeValue == 0 ? "" : (relativeValue > 0 ? "+" : "") + relativeValue.ToString();

        for (int i = 0, count = pieceNameList.Count; i < count; i++)
        {
            // The comparison ignores case, so "p" and "P" both count as pawns. The original name
            // is stored unchanged, so the sprite lookup still receives it as given.
            if ("P".Equals(pieceNameList[i].ToUpper()))
            {
                currentCapturedPawns.Add(pieceNameList[i]);
            }
            else
            {
                currentCapturedPieces.Add(pieceNameList[i]);
            }
        }

        float piecesYpos = 0, pawnsYpos = 0, relativeValueYPos = 0;

        // With all three present the layout uses three lines. With pawnSize.y 40, pieces sit at
        // 40, pawns at 0 and the value text at -40.
        if (currentCapturedPawns.Count > 0 && currentCapturedPieces.Count > 0 && relativeValue != 0)
        {
            piecesYpos = pawnSize.y;
            pawnsYpos = 0;
            relativeValueYPos = -pawnSize.y;
        }
        else if (relativeValue != 0)
        {
            // With a value and only one kind of capture, that row goes half a height up and the
            // text half a height down. With height 40 that is 20 and -20. If there are no captures
            // at all, the piece row still gets the offset but stays empty.
            if (currentCapturedPawns.Count > 0)
            {
                pawnsYpos = pawnSize.y * 0.5f;
            }
            else
            {
                piecesYpos = pawnSize.y * 0.5f;
            }
            relativeValueYPos = -pawnSize.y * 0.5f;
        }
        else if (currentCapturedPawns.Count > 0 && currentCapturedPieces.Count > 0)
        {
            pawnsYpos = pawnSize.y * 0.5f;
            piecesYpos = -pawnSize.y * 0.5f;
        }

        ViewUtils.SetYPos(relativeValueText.transform, relativeValueYPos);
        rearrangePieces(capturedPawnsList, currentCapturedPawns, pawnsYpos);
        rearrangePieces(capturedPieceList, currentCapturedPieces, piecesYpos);
    }

    //Rearrange the pieces based on the order, so it would look synchronised with all other players
    private void rearrangePieces(List<Image> capturedList, List<string> currentCapturedList, float yPos)
    {
        // Every pooled Image is hidden first, so getCapturedPiece sees them all as free and
        // leftovers from the previous call disappear.
        for (int i = 0, count = capturedList.Count; i < count; i++)
        {
            capturedList[i].gameObject.SetActive(false);
        }

        int pieceCount = pieceOrder.Count;
        int capturedCount = currentCapturedList.Count;
        float xPos = 0;

        for (int i = 0; i < pieceCount; i++)
        {
            string piece = pieceOrder[i];
            // An 8-unit gap is added before each later type once anything has been placed. This
            // happens even for types with no captures, so each empty type after the first sprite
            // widens the gap.
            if(xPos > 0)
            {
                xPos += 8;
            }
            for (int j = 0; j < capturedCount; j++)
            {
                // The inner scan keeps the input order among captures of the same type.
                if (piece.Equals(currentCapturedList[j].ToUpper()))
                {
                    Image capturedPieceObject = getCapturedPiece(capturedList);
                    capturedPieceObject.sprite = PawnSprites.Instance.getCapturedPawnSprite(currentCapturedList[j]);
                    capturedPieceObject.gameObject.SetActive(true);
                    ViewUtils.SetPosition(capturedPieceObject.transform, xPos, yPos);
                    // Sprites overlap by 8 units. With a width of 30, three pawns land at x 0, 22
                    // and 44.
                    xPos+= (pawnSize.x-8);
                }
            }
        }
    }

    //Reset the entire pieces
    public void Clear()
    {
        // Images are only hidden, not destroyed, so the pool survives for the next
        // SetCapturedPieces. The relative-value label is left unchanged.
        for (int i = 0, count = capturedPieceList.Count; i < count; i++)
        {
            capturedPieceList[i].gameObject.SetActive(false);
        }
        for (int i = 0, count = capturedPawnsList.Count; i < count; i++)
        {
            capturedPawnsList[i].gameObject.SetActive(false);
        }

        currentCapturedPieces.Clear();
        currentCapturedPawns.Clear();
    }

    /// <summary>
    /// Returns the first inactive pooled Image. The caller activates it right away, so the next
    /// call in the same pass gets a different one.
    /// </summary>
    private Image getCapturedPiece(List<Image> capturedList)
    {
        Image capturedPieceObject = null;

        for (int i = 0, count = capturedList.Count; i < count; i ++)
        {
            if (!capturedList[i].gameObject.activeSelf)
            {
                return capturedList[i];
            }
        }

        // When the pool has no free slot, a clone of the template is created and added to this
        // row's list, so the pool only grows.
        capturedPieceObject = Instantiate(capturedPiece);
        // Passing false keeps the clone's local layout values under this object instead of
        // preserving its world position.
        capturedPieceObject.transform.SetParent(this.transform,false);
        capturedList.Add(capturedPieceObject);
        return capturedPieceObject;
    }
}
