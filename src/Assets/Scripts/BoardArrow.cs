/*
 * Draws an arrow between two board squares by placing a UI image at the start square, then
 * stretching and rotating it toward an end point, in a semi-transparent colour. Setting
 * StartSquare places the arrow and shows it; setting EndSquare or calling SetEndPoint stretches
 * and rotates it; SquareNames reads or writes the pair as four characters. Right-button events are
 * passed on to Board.Instance, and two right-clicks within the timer window ask the board to clear
 * this arrow.
 */
using System;
using System.Timers;
using UnityEngine;
using UnityEngine.UI;

public class BoardArrow : MonoBehaviour
{
    public Square StartSquare
    {
        get { return startSquare; }
        set {
            startSquare = value;
            transform.localPosition = value.transform.localPosition;
            gameObject.SetActive(true);
            // Until an end is set, the width is half the arrowhead's width, so only a short stub
            // shows.
            ViewUtils.SetWidth(transform, arrowHead.rectTransform.rect.width * 0.5f);

            // Raycasts stay off while the end is unset; the EndSquare setter turns them back on.
            arrowLine.raycastTarget = false;
            arrowHead.raycastTarget = false;
        }
    }

    public Square EndSquare
    {
        get { return endSquare; }
        set {
            // A null end keeps the previous end square and geometry.
            if (value != null) {
                endSquare = value;
                SetEndPoint(value.transform.localPosition);

                arrowLine.raycastTarget = true;
                arrowHead.raycastTarget = true;
            }
        }
    }

    public void SetEndPoint(Vector2 endPoint)
    {
        Vector2 startPosition = transform.localPosition;

        float distance = Vector2.Distance(startPosition, endPoint);
        // The angle is in degrees: from (0,0) to (0,10), Atan2(10,0) = π/2, which gives 90°, and
        // the width becomes 10.
        float angle = Mathf.Atan2(endPoint.y - startPosition.y, endPoint.x - startPosition.x) * 180.0f / Mathf.PI;

        ViewUtils.SetWidth(transform, distance);
        transform.localRotation = Quaternion.Euler(0.0f, 0.0f, angle);
    }

    public void SetColor(Color color, bool hideArrow = false)
    {
        // Hiding sets alpha to 0 but keeps the hue, so ShowArrow can restore the opacity later.
        color.a = hideArrow ? 0.0f : ARROW_OPACITY;

        arrowHead.color = color;
        arrowLine.color = color;
    }

    public void ShowArrow()
    {
        Color color = arrowHead.color;
        color.a = ARROW_OPACITY;
        arrowHead.color = color;
        arrowLine.color = color;
    }

    public void ClearArrow()
    {
        startSquare = null;
        endSquare = null;
        gameObject.SetActive(false);
    }

    public string ClearArrow(Color color)
    {
        string clearedArrow = "";

        color.a = ARROW_OPACITY;
        // The comparison includes alpha, so only an active arrow of that colour at ARROW_OPACITY
        // matches; any other case returns an empty string.
        if (color.Equals(arrowHead.color) && gameObject.activeSelf) {
            clearedArrow = SquareNames;
            ClearArrow();
        }

        color.a = 1.0f;
        return clearedArrow;
    }

    public void RedrawArrow()
    {
        if (gameObject.activeSelf) {
            // Assigning each square to itself re-runs its setter, which recomputes position, width
            // and rotation from the squares' current positions.
            StartSquare = StartSquare;
            EndSquare = EndSquare;
        }
    }

    public string ArrowColor
    {
        get { return Utilities.GetColorName(arrowHead.color); }
        set {
            SetColor(Utilities.GetColorFromString(value, true));
        }
    }

    public string SquareNames
    {
        get { return startSquare.SquareName + endSquare.SquareName; }
        set {
            // The string must have at least four characters, read as two-character square names,
            // e.g. "e2e4".
            StartSquare = Board.Instance.GetSquareByName(value.Substring(0, 2));
            EndSquare = Board.Instance.GetSquareByName(value.Substring(2, 2));
        }
    }

    public void OnMouseClick()
    {
        if (Input.GetMouseButtonUp(1)) {
            rightClickCount++;

            if (rightClickTimer == null)
            {
                rightClickTimer = new System.Timers.Timer();
                rightClickTimer.Interval = 600;
                // Each right-click series lasts 600 ms; when the timer fires, the count returns to
                // zero.
                rightClickTimer.Elapsed += (sender, e) => {
                    rightClickCount = 0;
                    rightClickTimer.Stop();
                };
            }

            if (rightClickCount == 1)
            {
                rightClickTimer.Start();
            }
            else if (rightClickCount == 2)
            {
                // A second click within the window resets the count and stops the timer before the
                // board clears this arrow.
                rightClickCount = 0;
                if (rightClickTimer != null)
                    rightClickTimer.Stop();
                Board.Instance.ClearArrow(this);
            }
        }
    }

    public void OnMouseDown()
    {
        if (Input.GetMouseButtonDown(1)) {
            Board.Instance.OnMouseRightDown();
        }
    }

    public void OnMouseMove()
    {
        if (Input.GetMouseButton(1)) {
            Board.Instance.OnMouseRightDrag();
        }
    }

    public void OnMouseUp()
    {
        if (Input.GetMouseButtonUp(1)) {
            Board.Instance.OnMouseRightUp();
        }
    }

    [SerializeField]
    private Image arrowLine;
    [SerializeField]
    private Image arrowHead;
    private float ARROW_OPACITY = 0.6f;
    private Square startSquare;
    private Square endSquare;

    private int rightClickCount;
    private System.Timers.Timer rightClickTimer;
}
