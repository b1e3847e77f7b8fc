/*
 * Static helpers for the game's Unity UI, mostly extensions on Transform, RectTransform and Image.
 * Layout helpers set local position or size, fit images into a box, and slide a list of panels
 * with DOTween so the selected one ends centered. Chess helpers fill two text columns with move
 * notation from the Board singleton and lay out pieces, file and rank labels and marked squares
 * from a FEN string, growing each pool by cloning its first element. Others order players for
 * leaderboards, run the camera permission loop, extract a YouTube id and open a category picker.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using static CommonLib.CommonUtils;
using Messages;

public static class ViewUtils
{
    /// <summary>
    /// One flag shared by every caller in the app domain; the property below only stores and
    /// returns it.
    /// </summary>
    static bool applicationInPause;
    public static bool ApplicationInPause
    {
        set { applicationInPause = value; }
        get { return applicationInPause; }
    }

    public static void SetXPos(this Transform transform, float xPos)
    {
        // Assigning localPosition to a Vector2 drops z, and writing it back through SetPosition
        // sets z to 0; the same holds for SetYPos and the two-float SetPosition.
        Vector2 position = transform.localPosition;
        position.x = xPos;
        SetPosition(transform, position);
    }

    public static void SetYPos(this Transform transform, float yPos)
    {
        Vector2 position = transform.localPosition;
        position.y = yPos;
        SetPosition(transform, position);
    }

    public static void SetPosition(this Transform transform, float xPos, float yPos)
    {
        Vector2 position = transform.localPosition;
        position.x = xPos;
        position.y = yPos;
        SetPosition(transform, position);
    }

    public static void SetPosition(this Transform transform, Vector2 position)
    {
        transform.localPosition = position;
    }

    public static void SetWidth(this Transform transform, float width)
    {
        // The cast throws InvalidCastException unless the transform is a RectTransform; every size
        // helper here casts the same way.
        Vector2 size = ((RectTransform)transform).sizeDelta;
        size.x = width;
        SetSize(transform, size);
    }

    public static void SetHeight(this Transform transform, float height)
    {
        Vector2 size = ((RectTransform)transform).sizeDelta;
        size.y = height;
        SetSize(transform, size);
    }

    public static void SetSize(this Transform transform, float width, float height)
    {
        ((RectTransform)transform).sizeDelta = new Vector2(width, height);
    }

    public static void SetSize(this Transform transform, Vector2 size)
    {
        ((RectTransform)transform).sizeDelta = size;
    }

    /// <summary>
    /// A plain cast; rectTransform below is a lowercase alias that calls this.
    /// </summary>
    public static RectTransform GetRectTransform(this Transform transform)
    {
        return (RectTransform)transform;
    }

    public static RectTransform rectTransform(this Transform transform)
    {
        return GetRectTransform(transform);
    }

    /// <summary>
    /// Offsets are set as given: offsetMax is measured from the upper anchors, so an inward inset
    /// from the right or top is passed as a negative number.
    /// </summary>
    public static void setOffset(this RectTransform rectTransform, float left, float bottom, float right, float top)
    {
        rectTransform.offsetMin = new Vector2(left, bottom);
        rectTransform.offsetMax = new Vector2(right, top);
    }

    public static void SetStretchSize(Transform transform, int maxWidth, int maxHeight)
    {
        RectTransform rectTransform = (RectTransform)transform;
        rectTransform.sizeDelta = GetStretchSize(rectTransform.sizeDelta, maxWidth, maxHeight);
    }

    /// <summary>
    /// Scales to maxWidth keeping the aspect ratio, then scales down again if the height exceeds
    /// maxHeight, so smaller sizes are enlarged too. Example: 200x100 with limits 400x150 first
    /// becomes 400x200, which is too tall, so x = 150/200*400 = 300 and the result is 300x150.
    /// </summary>
    public static Vector2 GetStretchSize(Vector2 currentSize, int maxWidth, int maxHeight)
    {
        // maxWidth is divided by a float, so this is float division and keeps fractions.
        currentSize.y = (maxWidth / currentSize.x) * currentSize.y;
        currentSize.x = maxWidth;
        if (currentSize.y > maxHeight)
        {
            currentSize.x = (maxHeight / currentSize.y) * currentSize.x;
            currentSize.y = maxHeight;
        }
        return currentSize;
    }

    public static void SetFullScreen(Transform transform, float screenCoverInPercentage = 100f)
    {
        // The percentage applies to both axes: 50 gives half the total screen width and half its
        // height.
        Vector2 size = new Vector2(GameConstants.TOTAL_SCREEN_WIDTH, GameConstants.TOTAL_SCREEN_HEIGHT);
        size.x *= screenCoverInPercentage / 100f;
        size.y *= screenCoverInPercentage / 100f;
        ((RectTransform)transform).sizeDelta = size;
    }
    public static void SetAlpha(Image image, float alpha)
    {
        // Color is a struct, so the changed copy must be written back for the new alpha to take
        // effect.
        Color color = image.color;
        color.a = alpha;
        image.color = color;
    }

    public static void SetAlpha(Text text, float alpha)
    {
        Color color = text.color;
        color.a = alpha;
        text.color = color;
    }

    /// <summary>
    /// Unlike GetStretchSize this only shrinks: it starts from the sprite's native size and caps
    /// width, then height. Example: native 800x400 with limits 400x400 gives height 400/800*400 =
    /// 200 and width 400; the height check then passes, leaving 400x200.
    /// </summary>
    public static void SetNativeSize(this Image image, int maxWidth, int maxHeight)
    {
        image.SetNativeSize();

        float width = image.rectTransform.sizeDelta.x;
        float height = image.rectTransform.sizeDelta.y;
        if (width > maxWidth)
        {
            height = (maxWidth / width) * height;
            width = maxWidth;
        }

        if (height > maxHeight)
        {
            width = (maxHeight / height) * width;
            height = maxHeight;
        }

        image.rectTransform.sizeDelta = new Vector2(width, height);
    }

    public static void SetWhiteAndBlackMoves(List<string> moveNotationList, Text whiteNotationText, Text blackNotationText)
    {
        // Reads the side to move, the move count and single-side mode from the Board singleton and
        // hands them to the overload below.
        bool isWhiteMove = "w".Equals(Board.Instance.NextMoveColor);
        int MoveCount = Board.Instance.MoveCount;
        SetWhiteAndBlackMoves(moveNotationList, isWhiteMove, MoveCount, whiteNotationText, blackNotationText, Board.Instance.MoveSingleSideChessmen);
    }

    public static void SetWhiteAndBlackMoves(List<string> moveNotationList, bool isWhiteMove, int moveCount, Text whiteNotationText, Text blackNotationText, bool isMoveSingleSide = false)
    {
        // Both columns are cleared first, so a null list leaves them empty.
        whiteNotationText.text = "";
        blackNotationText.text = "";

        if (moveNotationList == null)
        {
            return;
        }

        int moveNotationCount = moveNotationList.Count;
        // In single-side mode entries simply alternate between the columns, starting with white,
        // with no move numbers and regardless of who is to move.
        if (isMoveSingleSide)
        {
            bool bIsWhite = true;
            for (int i = 0; i < moveNotationCount; i++)
            {
                if (bIsWhite)
                {
                    whiteNotationText.text = whiteNotationText.text + moveNotationList[i] + '\n';
                    bIsWhite = false;
                }
                else
                {
                    blackNotationText.text = blackNotationText.text + moveNotationList[i] + '\n';
                    bIsWhite = true;
                }
            }
        }
        else
        {
            // type 0 means the next entry goes to the white column, 1 means the black column.
            int type = (isWhiteMove ? 0 : 1);
            moveCount++;
            // When black is to move, the white column gets a numbered placeholder so the first
            // black move lines up with it. Example: moveCount 5 becomes 6 and then 5, writing "5.
            // ...", and the first listed move goes to black; with white to move and moveCount 5
            // the first line is "6. " plus the move.
            if (type == 1)
            {
                if (moveCount > 1)
                {
                    moveCount--;
                }
                whiteNotationText.text = whiteNotationText.text + moveCount.ToString() + ".   ..." + '\n';
            }
            for (int i = 0; i < moveNotationCount; i++)
            {
                if (type == 0)
                {
                    whiteNotationText.text = whiteNotationText.text + moveCount.ToString() + ". " + moveNotationList[i] + '\n';
                    type = 1;
                }
                else
                {
                    blackNotationText.text = blackNotationText.text + moveNotationList[i] + '\n';
                    type = 0;
                    // The number advances only after a black entry, so each white and black pair
                    // shares one number.
                    moveCount++;
                }
            }
        }

        // Fixed width of 150 with height from preferredHeight, so each column grows to fit all its
        // lines.
        whiteNotationText.rectTransform.sizeDelta = new Vector2(150, whiteNotationText.preferredHeight);
        blackNotationText.rectTransform.sizeDelta = new Vector2(150, blackNotationText.preferredHeight);
    }

    /// <summary>
    /// Passes changePosition as animate; the non-generic overload's remaining parameters take their
    /// defaults.
    /// </summary>
    public static void SlidePanels<T>(List<Transform> panels, T selectedPanel, bool changePosition, bool setButtonChange = false, bool snapToPosition = true) where T : Transform => SlidePanels(panels, (Transform)selectedPanel, changePosition);
    /// <summary>
    /// The first non-selected panel whose x lies strictly between LEFT_END and RIGHT_END counts as
    /// the one on screen; every other non-selected panel is parked one screen width to the left and
    /// set active per keepScreenActive. The on-screen panel leaves and the selected one enters in a
    /// direction set by their list order, over 0.3 s when animated.
    /// </summary>
    public static void SlidePanels(List<Transform> panels, Transform selectedPanel, bool animate = true, bool keepScreenActive = false, bool takeOutOfFullScreen = true)
    {
        Vector2 TempPosition = selectedPanel.localPosition;
        int currentPageIndex = 0;
        int selectedPageIndex = 0;
        Transform currentPanel = null;
        int totalPanels = panels.Count;
        for (int i = 0; i < totalPanels; i++)
        {
            // Running tweens are killed on every panel, the selected one included, so an earlier
            // slide cannot keep moving a panel after this call places it.
            panels[i].DOKill();
            if (panels[i].Equals(selectedPanel))
            {
                selectedPageIndex = i;
                continue;
            }

            Vector2 panelPosition = panels[i].localPosition;
            if (currentPanel == null && panelPosition.x > GameConstants.LEFT_END && panelPosition.x < GameConstants.RIGHT_END)
            {
                currentPanel = panels[i];
                currentPageIndex = i;
            }
            else
            {
                panelPosition.x = -GameConstants.TOTAL_SCREEN_WIDTH;
                panels[i].localPosition = panelPosition;
                panels[i].gameObject.SetActive(keepScreenActive);
            }
        }

        float currentPanelMoveToX = 0f;
        float selectedPanelXPosition = 0f;
        // With takeOutOfFullScreen the fixed screen width is the slide distance; otherwise the
        // width of the selected panel's parent RectTransform is used.
        float screenWidth = takeOutOfFullScreen ? GameConstants.TOTAL_SCREEN_WIDTH : ((RectTransform)selectedPanel.parent.transform).rect.width;
        // Moving to a later panel sends the current one left and brings the selected one in from
        // the right; otherwise the reverse. With no panel on screen currentPageIndex stays 0, so
        // only selecting index 0 enters from the left.
        if (currentPageIndex < selectedPageIndex)
        {
            currentPanelMoveToX = -screenWidth;
            selectedPanelXPosition = screenWidth;
        }
        else
        {
            currentPanelMoveToX = screenWidth;
            selectedPanelXPosition = -screenWidth;
        }

        // Activated before moving so the tween or jump is visible.
        selectedPanel.gameObject.SetActive(true);
        if (animate)
        {
            // The selected panel is first placed off screen on the entry side, keeping its y, then
            // tweened to x 0.
            TempPosition.x = selectedPanelXPosition;
            selectedPanel.localPosition = TempPosition;

            if (currentPanel != null)
            {
                currentPanel.DOLocalMoveX(currentPanelMoveToX, 0.3f).OnComplete(() =>
                {
                    // Deactivation waits for the tween to finish so the outgoing panel stays
                    // visible while it slides out.
                    currentPanel.gameObject.SetActive(keepScreenActive);
                });
            }

            selectedPanel.DOLocalMoveX(0f, 0.3f);
        }
        else
        {
            if (currentPanel != null)
            {
                SetXPos(currentPanel, currentPanelMoveToX);
                currentPanel.gameObject.SetActive(keepScreenActive);
            }

            SetXPos(selectedPanel, 0f);
        }
    }

    /// <summary>
    /// Vertical counterpart of SlidePanels using BOTTOM_END and TOP_END, the screen height as
    /// distance, and always deactivating panels that leave or are parked. A later index slides the
    /// current panel down and brings the selected one in from above.
    /// </summary>
    public static void SlidePanelsVertically(List<Transform> panels, Transform selectedPanel, bool animate = true)
    {
        Vector2 TempPosition = selectedPanel.localPosition;
        int currentPageIndex = 0;
        int selectedPageIndex = 0;
        Transform currentPanel = null;
        int totalPanels = panels.Count;
        for (int i = 0; i < totalPanels; i++)
        {
            if (panels[i].Equals(selectedPanel))
            {
                selectedPageIndex = i;
                continue;
            }

            Vector2 panelPosition = panels[i].localPosition;
            if (currentPanel == null && panelPosition.y > GameConstants.BOTTOM_END && panelPosition.y < GameConstants.TOP_END)
            {
                currentPanel = panels[i];
                currentPageIndex = i;
            }
            else
            {
                panelPosition.y = -GameConstants.TOTAL_SCREEN_HEIGHT;
                panels[i].localPosition = panelPosition;
                panels[i].gameObject.SetActive(false);
            }
        }

        float currentPanelMoveToY = 0f;
        float selectedPanelYPosition = 0f;

        if (currentPageIndex < selectedPageIndex)
        {
            currentPanelMoveToY = -GameConstants.TOTAL_SCREEN_HEIGHT;
            selectedPanelYPosition = GameConstants.TOTAL_SCREEN_HEIGHT;
        }
        else
        {
            currentPanelMoveToY = GameConstants.TOTAL_SCREEN_HEIGHT;
            selectedPanelYPosition = -GameConstants.TOTAL_SCREEN_HEIGHT;
        }

        selectedPanel.gameObject.SetActive(true);
        if (animate)
        {
            TempPosition.y = selectedPanelYPosition;
            selectedPanel.localPosition = TempPosition;

            if (currentPanel != null)
            {
                currentPanel.DOLocalMoveY(currentPanelMoveToY, 0.3f).OnComplete(() =>
                {
                    currentPanel.gameObject.SetActive(false);
                });
            }

            selectedPanel.DOLocalMoveY(0f, 0.3f);
        }
        else
        {
            if (currentPanel != null)
            {
                SetYPos(currentPanel, currentPanelMoveToY);
                currentPanel.gameObject.SetActive(false);
            }

            SetYPos(selectedPanel, 0f);
        }
    }

    /// <summary>
    /// Comparison for List.Sort: higher status first, then higher myScore, then smaller timeTaken,
    /// then earlier publishTime for PlayerCourse, then name ordinal ignoring case.
    /// </summary>
    public static int SortSolvePlayer(BaseSolvePlayer player1, BaseSolvePlayer player2)
    {
        if (player1.status != player2.status)
        {
            return player2.status.CompareTo(player1.status);
        }
        else if (player1.myScore != player2.myScore)
        {
            return player2.myScore.CompareTo(player1.myScore);
        }

        long time1 = player1.timeTaken;
        long time2 = player2.timeTaken;
        if (player1.status == 2 && player1 is OnlineCoachingPlayer)
        {
            // we need to do this as the time is in sync and the timer is stuck, all time need to incremented with difference of received time with current time
            long currentTime = DateTime.UtcNow.Ticks;
            // Elapsed ticks since receivedTime become milliseconds added to both times. Example: a
            // value received 2 s ago adds 20,000,000 ticks / 10,000 = 2000.
            time1 += (currentTime - ((OnlineCoachingPlayer)player1).receivedTime) / TimeSpan.TicksPerMillisecond;
            time2 += (currentTime - ((OnlineCoachingPlayer)player2).receivedTime) / TimeSpan.TicksPerMillisecond;
        }

        if (time1 != time2)
        {
            return time1.CompareTo(time2);
        }

        if (player1 is PlayerCourse)
        {
            PlayerCourse playerCourse1 = (PlayerCourse)player1;
            PlayerCourse playerCourse2 = (PlayerCourse)player2;
            if (playerCourse1.publishTime != playerCourse2.publishTime)
            {
                return playerCourse1.publishTime.CompareTo(playerCourse2.publishTime);
            }
        }

        return string.Compare(player1.name, player2.name, StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// Key order differs from SortSolvePlayer: a status of 0 on either side decides first, putting
    /// status 0 after any non-zero status, and two status-0 players compare equal with no further
    /// tie-break. Otherwise higher myScore comes before higher status, then the same time,
    /// publish-time and name keys apply.
    /// </summary>
    public static int SortCoachingSolvePlayer(BaseSolvePlayer player1, BaseSolvePlayer player2)
    {
        if (player1.status == 0 || player2.status == 0)
        {
            return player2.status.CompareTo(player1.status);
        }
        else if (player1.myScore != player2.myScore)
        {
            return player2.myScore.CompareTo(player1.myScore);
        }
        else if (player1.status != player2.status)
        {
            return player2.status.CompareTo(player1.status);
        }

        long time1 = player1.timeTaken;
        long time2 = player2.timeTaken;
        if (player1.status == 2 && player1 is OnlineCoachingPlayer)
        {
            // we need to do this as the time is in sync and the timer is stuck, all time need to incremented with difference of received time with current time
            long currentTime = DateTime.UtcNow.Ticks;
            time1 += (currentTime - ((OnlineCoachingPlayer)player1).receivedTime) / TimeSpan.TicksPerMillisecond;
            time2 += (currentTime - ((OnlineCoachingPlayer)player2).receivedTime) / TimeSpan.TicksPerMillisecond;
        }

        if (time1 != time2)
        {
            return time1.CompareTo(time2);
        }

        if (player1 is PlayerCourse)
        {
            PlayerCourse playerCourse1 = (PlayerCourse)player1;
            PlayerCourse playerCourse2 = (PlayerCourse)player2;
            if (playerCourse1.publishTime != playerCourse2.publishTime)
            {
                return playerCourse1.publishTime.CompareTo(playerCourse2.publishTime);
            }
        }

        return string.Compare(player1.name, player2.name, StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// Name order only, ordinal and case-insensitive.
    /// </summary>
    public static int SortUsers(BasePlayer player1, BasePlayer player2)
    {
        return string.Compare(player1.name, player2.name, StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// Draws a position from a FEN string: pieces go into pawnList images, optional file and rank
    /// labels into notationTextList, optional highlights into markSquareList. Coordinates are
    /// local, centered on the board and measured in the first pawn image's size; isWhiteSide false
    /// rotates everything by 180 degrees.
    /// </summary>
    public static void PrepareBoard(List<Image> pawnList, string fen, List<Image> markSquareList = null, BaseSelectedSquares selectedSquares = null, bool isWhiteSide = true, List<Text> notationTextList = null)
    {
        // Every pooled piece is hidden first, so only pieces placed below stay visible; an empty
        // fen leaves the board blank.
        int totalPawns = pawnList.Count;
        for (int i = 0; i < totalPawns; i++)
        {
            pawnList[i].gameObject.SetActive(false);
        }

        if (fen.Length <= 0)
        {
            return;
        }

        // Keeps only the piece-placement field, the text before the first space, and splits it
        // into ranks, top rank first.
        string[] firstSectionOfFENRow = fen.Split(' ')[0].Split('/');
        // The square size comes from the first pawn image, so pawnList needs at least one entry.
        Vector2 size = pawnList[0].rectTransform.sizeDelta;
        if (notationTextList != null && notationTextList.Count > 0)
        {
            // File labels sit half a square below the board at y -4.5 squares, starting at the
            // first column's center x -3.5; rank labels below sit at x -4.5, from y -3.5 upward.
            float positionX = -size.x * 3.5f;
            float positionY = -size.y * 4.5f;
            for (int col = 0; col < GameConstants.TOTAL_COLUMNS; col++)
            {
                Text notationTextObject;
                if(notationTextList.Count > col)
                {
                    notationTextObject = notationTextList[col];
                }
                else
                {
                    // The pool grows by cloning the first label into the same parent; entries 0 to
                    // TOTAL_COLUMNS-1 are file labels and the next TOTAL_ROWS entries are rank
                    // labels.
                    notationTextObject = UnityEngine.Object.Instantiate(notationTextList[0]);
                    notationTextObject.transform.SetParent(notationTextList[0].transform.parent, false);
                    notationTextList.Add(notationTextObject);
                }

                SetPosition(notationTextObject.transform, positionX, positionY);
                // On the black side the names are taken in reverse so they match the rotated
                // board.
                notationTextObject.text = GameConstants.COLUMN_NAMES[isWhiteSide ? col : GameConstants.TOTAL_COLUMNS - col - 1];

                positionX += size.x;
            }

            positionX = -size.x * 4.5f;
            positionY = -size.y * 3.5f;
            for (int row = 0; row < GameConstants.TOTAL_ROWS; row++)
            {
                Text notationTextObject;
                if (notationTextList.Count > row + GameConstants.TOTAL_COLUMNS)
                {
                    notationTextObject = notationTextList[row + GameConstants.TOTAL_COLUMNS];
                }
                else
                {
                    notationTextObject = UnityEngine.Object.Instantiate(notationTextList[0]);
                    notationTextObject.transform.SetParent(notationTextList[0].transform.parent, false);
                    notationTextList.Add(notationTextObject);
                }    

                SetPosition(notationTextObject.transform, positionX, positionY);
                notationTextObject.text = GameConstants.ROW_NAMES[isWhiteSide ? row : GameConstants.TOTAL_ROWS - row - 1];

                positionY += size.y;
            }
        }

        float row_xPosition = -size.x * 3.5f;
        // White side starts at the top-left square (-3.5, 3.5) and walks right and down; black
        // side starts at (3.5, -3.5) and walks left and up.
        float row_yPosition = (isWhiteSide ? size.y : -size.y) * 3.5f;
        int k = 0;
        //Row level
        for (int row = 0; row < GameConstants.TOTAL_ROWS; row++)
        {
            row_xPosition = (isWhiteSide ? -size.x : size.x) * 3.5f;
            //Column level
            char[] chars = firstSectionOfFENRow[row].ToCharArray();
            int charsLength = chars.Length;
            for (int col = 0; col < charsLength; col++)
            {
                string pawnName = chars[col].ToString();
                // A letter is a piece and a digit is a run of empty squares. Example on the white
                // side: rank "4P3" skips 4 squares, places P at x -3.5+4 = 0.5 squares, then skips
                // 3.
                if (Regex.IsMatch(pawnName, "[a-zA-Z]"))
                {
                    Image pawnImage;
                    // k counts pieces placed so far across all ranks; pooled images are reused in
                    // order and extra ones are cloned from the first.
                    if(pawnList.Count > k)
                    {
                        pawnImage = pawnList[k];
                    }
                    else
                    {
                        pawnImage = UnityEngine.Object.Instantiate(pawnList[0]);
                        pawnImage.transform.SetParent(pawnList[0].transform.parent, false);
                        pawnList.Add(pawnImage);
                    }

                    pawnImage.sprite = PawnSprites.Instance.getPawnSprite(pawnName);
                    SetPosition(pawnImage.transform, row_xPosition, row_yPosition);
                    row_xPosition += isWhiteSide ? size.x : -size.x;
                    k++;
                    pawnImage.gameObject.SetActive(true);
                }
                else
                {
                    row_xPosition += int.Parse(pawnName) * (isWhiteSide ? size.x : -size.x);
                }
            }

            if (isWhiteSide)
            {
                row_yPosition -= size.y;
            }
            else
            {
                row_yPosition += size.y;
            }
        }

        // Highlights need the square list and at least one template image; images are reused up to
        // the smaller count, extras are cloned, and surplus images are hidden. A square with no
        // colour entry gets "Green".
        if (selectedSquares != null && selectedSquares.squareNameList != null && markSquareList != null && markSquareList.Count > 0)
        {
            Vector2 markSquareSize = markSquareList[0].rectTransform.sizeDelta;
            int squareCount = selectedSquares.squareNameList.Count;
            int markSquareListCount = markSquareList.Count;
            int minCount = squareCount < markSquareListCount ? squareCount : markSquareListCount;
            List<string> columnNames = new List<string>(GameConstants.COLUMN_NAMES);
            for (int i = 0; i < minCount; i++)
            {
                markTheSquare(markSquareList[i], selectedSquares.squareNameList[i], i < selectedSquares.markColorList.Count ? selectedSquares.markColorList[i] : "Green", columnNames, markSquareSize, isWhiteSide);
            }

            for (int i = minCount; i < squareCount; i++)
            {
                // Cloned under the template's parent without keeping world position, so local
                // coordinates from markTheSquare apply directly.
                Image markSquareImage = UnityEngine.Object.Instantiate(markSquareList[0], markSquareList[0].transform.parent, false);
                markSquareList.Add(markSquareImage);
                markTheSquare(markSquareImage, selectedSquares.squareNameList[i], i < selectedSquares.markColorList.Count ? selectedSquares.markColorList[i] : "Green", columnNames, markSquareSize, isWhiteSide);
            }

            for (int i = squareCount; i < markSquareListCount; i++)
            {
                markSquareList[i].gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Turns a square name into board-centered coordinates: x is the first letter's index in
    /// columnNames minus 3.5, y is the next character as a digit minus 1 minus 3.5, both in square
    /// sizes and negated for the black side. Example: rank digit 4 gives y = 4-1-3.5 = -0.5; only
    /// one rank character is read.
    /// </summary>
    static void markTheSquare(Image markSquareImage, string markSquareName, string markSquareColour, List<string> columnNames, Vector2 markSquareSize, bool isWhiteSide)
    {
        try
        {
            markSquareImage.color = Utilities.GetColorFromString(markSquareColour, false);
            float x = columnNames.IndexOf(markSquareName.Substring(0, 1).ToLower()) - 3.5f;
            float y = int.Parse(markSquareName.Substring(1, 1)) - 1 - 3.5f;
            SetPosition(markSquareImage.transform, x * markSquareSize.x * (isWhiteSide ? 1 : -1), y * markSquareSize.y * (isWhiteSide ? 1 : -1));
            markSquareImage.gameObject.SetActive(true);
        }
        catch (Exception e)
        {
            // A malformed name or colour is only logged, and this call then does not activate the
            // image.
            Debug.LogError(e.Message);
        }
    }

    /// <summary>
    /// Either case of a piece letter sets the white image to the uppercase sprite and the black
    /// image to the lowercase one; any other string leaves both images unchanged.
    /// </summary>
    public static void SetIdentifyChessmenView(string chessmen, Image whiteIdentifyPiece, Image blackIdentifyPiece)
    {
        switch (chessmen)
        {
            case "R":
            case "r":
                whiteIdentifyPiece.sprite = PawnSprites.Instance.getPawnSprite("R");
                blackIdentifyPiece.sprite = PawnSprites.Instance.getPawnSprite("r");
                break;
            case "N":
            case "n":
                whiteIdentifyPiece.sprite = PawnSprites.Instance.getPawnSprite("N");
                blackIdentifyPiece.sprite = PawnSprites.Instance.getPawnSprite("n");
                break;
            case "B":
            case "b":
                whiteIdentifyPiece.sprite = PawnSprites.Instance.getPawnSprite("B");
                blackIdentifyPiece.sprite = PawnSprites.Instance.getPawnSprite("b");
                break;
            case "Q":
            case "q":
                whiteIdentifyPiece.sprite = PawnSprites.Instance.getPawnSprite("Q");
                blackIdentifyPiece.sprite = PawnSprites.Instance.getPawnSprite("q");
                break;
            case "K":
            case "k":
                whiteIdentifyPiece.sprite = PawnSprites.Instance.getPawnSprite("K");
                blackIdentifyPiece.sprite = PawnSprites.Instance.getPawnSprite("k");
                break;
            case "P":
            case "p":
                whiteIdentifyPiece.sprite = PawnSprites.Instance.getPawnSprite("P");
                blackIdentifyPiece.sprite = PawnSprites.Instance.getPawnSprite("p");
                break;
        }
    }

    /// <summary>
    /// Calls successCallback only once camera permission is granted. For ShouldAsk, or Denied with
    /// settings available, a popup is shown; closing it requests permission or opens settings, and
    /// the check reruns after 0.5 s, so the flow repeats until granted or neither case applies.
    /// With no camera, or denied without settings access, nothing happens.
    /// </summary>
    public static void CheckVideoPermissions(bool showSettingForMicrophone, GenericCallback successCallback)
    {
        if(NativeCamera.DeviceHasCamera())
        {
            if (NativeCamera.CheckPermission(false) == NativeCamera.Permission.Granted)
            {
                successCallback?.Invoke();
            }
            else if (NativeCamera.CheckPermission(false) == NativeCamera.Permission.ShouldAsk)
            {
                InformationPopup popup = PrefabHandler.Instance.getSingleTonPrefabs<InformationPopup>(PopupLayer.Instance.Layer2);
                popup.SetMessage("Allow Video", "Allow Video to Play the tournament by looking at your opponent.", "Allow Video");
                popup.showPopup();
                popup.PopupCloseCallback = () =>
                {
                    NativeCamera.RequestPermission(false);
                    Scene0Controller.Instance.CallAfterDelay(.5f, () =>
                    {
                        CheckVideoPermissions(true, successCallback);
                    });
                };
            }
            else if (NativeCamera.CheckPermission(false) == NativeCamera.Permission.Denied && NativeCamera.CanOpenSettings())
            {
                InformationPopup popup = PrefabHandler.Instance.getSingleTonPrefabs<InformationPopup>(PopupLayer.Instance.Layer2);
                popup.SetMessage("Enable Video", "Go to Permissions and Enable Video to Play the tournament by looking at your opponent", "Enable Video");
                popup.showPopup();
                popup.PopupCloseCallback = () =>
                {
                    NativeCamera.OpenSettings();
                    Scene0Controller.Instance.CallAfterDelay(.5f, () =>  // setting will overlay on top of app, need to check if granted
                    {
                        CheckVideoPermissions(true, successCallback);
                    });
                };
            }
        }
    }

    #region YOUTUBE

    public static bool IsNullOrDestroyed(UnityEngine.Object obj)
    {
        // ReferenceEquals catches a true null; Unity's overloaded == also reports destroyed
        // objects as null.
        if (object.ReferenceEquals(obj, null))
            return true;

        return object.ReferenceEquals(obj, null) || obj == null;
    }

    /// <summary>
    /// Tries watch URLs, then short youtu.be links, then embed paths, returning the first candidate
    /// that passes validateVideoId, else an empty string. The watch pattern takes the text after
    /// "v=" up to &amp;, / or the end; the other two also stop at ?.
    /// </summary>
    public static string GetYouTubeVideoID(string videoUrl)
    {
        if (string.IsNullOrWhiteSpace(videoUrl))
        {
            return "";
        }

        var youtubeIdMatch = Regex.Match(videoUrl, @"youtube\..+?/watch.*?v=(.*?)(?:&|/|$)");
        string videoId = youtubeIdMatch.Groups[1].Value;
        if (!string.IsNullOrWhiteSpace(videoId) && validateVideoId(videoId))
        {
            return videoId;
        }

        var dontknowIdMatch = Regex.Match(videoUrl, @"youtu\.be/(.*?)(?:\?|&|/|$)");
        videoId = dontknowIdMatch.Groups[1].Value;
        if (!string.IsNullOrWhiteSpace(videoId) && validateVideoId(videoId))
        {
            return videoId;
        }

        var embedIdMatch = Regex.Match(videoUrl, @"youtube\..+?/embed/(.*?)(?:\?|&|/|$)");
        videoId = embedIdMatch.Groups[1].Value;
        if (!string.IsNullOrWhiteSpace(videoId) && validateVideoId(videoId))
        {
            return videoId;
        }

        return "";
    }

    /// <summary>
    /// A valid id is exactly 11 characters drawn from letters, digits, underscore and hyphen.
    /// </summary>
    static bool validateVideoId(string videoId)
    {
        if (string.IsNullOrWhiteSpace(videoId))
        {
            return false;
        }

        if (videoId.Length != 11)
        {
            return false;
        }

        if (Regex.IsMatch(videoId, @"[^0-9a-zA-Z_\-]"))
        {
            return false;
        }

        return true;
    }
    #endregion

    /// <summary>
    /// Names are collected in categoryList order, so the index the popup returns is also the index
    /// in categoryList; only that index reaches categoryChangeCallback.
    /// </summary>
    public static void OnCategoryClick(TournamentInfo tournamentInfo, string selectedCategory, GenericCallbackWithData categoryChangeCallback)
    {
        List<string> categoryNames = new List<string>();
        int categoryCount = tournamentInfo.categoryList.Count;
        for (int i = 0; i < categoryCount; i++)
        {
            categoryNames.Add(tournamentInfo.categoryList[i].categoryName);
        }

        RangeSelectionPopup popup = PrefabHandler.Instance.getSingleTonPrefabs<RangeSelectionPopup>(PopupLayer.Instance.Layer2);
        popup.SetData("Category", selectedCategory, categoryNames, (string selectedName, int selectedIndex) =>
        {
            categoryChangeCallback?.Invoke(selectedIndex);
        });
        popup.showPopup();
    }
}
