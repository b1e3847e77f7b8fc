/*
 * Keeps the scene's board of squares and pawns in step with the FEN-based move logic of
 * ChessMoveUtils. movePawn checks a move against the board setup and moves the pawn objects,
 * including en passant, castling and promotion. It then writes the new FEN fields back into the
 * caller's setup array, records the move in a two-column move list, and refreshes check marks,
 * sound, timer and notation. The other methods read the placement from the active pawns, highlight
 * squares, or remove pawns and highlights. Legal moves for the last position asked about are
 * cached and shared by setForNextMove, movePawn and highlightPossibleSquares.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Board helper: plays moves on the board's squares and pawns, highlights squares and reads the board setup.
/// </summary>
public class BoardUtils
{
    /// <summary>
    /// The rewritten FEN that legalMoves belongs to; the cache is replaced only when a different
    /// position is asked for.
    /// </summary>
    private string legalMovesFen = "";
    private List<string> legalMoves = new List<string>();

    public void setForNextMove(string[] boardSetup, bool startGame = false)
    {
        // Fills the legal-move cache for the position. UpdateTimer(false) runs only at game start
        // on a game table with a positive board ID.
        getLegalMoves(Utilities.GetFENStringFromArray(boardSetup));
        if (startGame && BaseController.Instance is GameTableController && GameTableController.Instance.BoardID > 0)
        {
            Board.Instance.UpdateTimer(false);
        }
    }

    private List<string> getLegalMoves(string fen)
    {
        // The FEN is parsed and rewritten before comparing, so the cache key is always the
        // rewritten form.
        string positionFen = ChessMoveUtils.ToFEN(ChessMoveUtils.ParseFEN(fen));
        if (!positionFen.Equals(legalMovesFen))
        {
            legalMovesFen = positionFen;
            legalMoves = ChessMoveUtils.GetLegalMoves(positionFen);
        }
        return legalMoves;
    }

    public string movePawn(string moveName, string[] boardSetup, List<string[]> moveList, bool animate = true, bool playSound = true, bool addToMoveNotation = true)
    {
        Board board = Board.Instance;
        if (moveName == null || moveName.Length < 4)
        {
            return "";
        }
        moveName = moveName.ToLower();
        string[] fen = (string[])boardSetup.Clone();
        ChessMoveUtils.Position position = ChessMoveUtils.ParseFEN(Utilities.GetFENStringFromArray(fen));
        int from = ChessMoveUtils.SquareIndex(moveName.Substring(0, 2)), to = ChessMoveUtils.SquareIndex(moveName.Substring(2, 2));
        // Unknown squares or an empty origin square reject the move with an empty string and leave
        // the board and lists unchanged.
        if (from < 0 || to < 0 || position.squares[from].Length == 0)
        {
            return "";
        }
        bool isWhiteMove = ChessMoveUtils.IsWhitePiece(position.squares[from]);
        // The side to move is taken from the moving piece, not from the stored setup, so a piece
        // of either color can be played.
        fen[1] = isWhiteMove ? "w" : "b";
        // the first move is played from a position; later ones (also from a selected move of a game) from the move FEN, whose move number they follow
        string moveFen = ChessMoveUtils.GetMoveFEN(Utilities.GetFENStringFromArray(fen), moveName, fen.Length < 8 || fen[7] == null || fen[7].Length < 4, board.MoveSingleSideChessmen);
        if (moveFen == null)
        {
            return "";
        }
        // Fields of the move FEN used below: 1 is the side, 6 the notation returned to the caller,
        // and 7 the move name used for the board squares.
        string[] moveFenArray = moveFen.Split(' ');
        moveFenArray[1] = "w".Equals(moveFenArray[1]) ? "b" : "w";     // the board's setup holds the side to move next
        moveName = moveFenArray[7];
        string notation = moveFenArray[6];
        // A capture is an occupied target, or a pawn changing file onto any square, which covers
        // en passant.
        bool isCapture = position.squares[to].Length > 0 || (position.squares[from].ToUpper() == "P" && from % 8 != to % 8);

        // pawns on the board
        Square fromSquare = GetSquareByName(moveName.Substring(0, 2));
        Square toSquare = GetSquareByName(moveName.Substring(2, 2));
        if (fromSquare != null && toSquare != null && fromSquare.CurrentPawn != null)
        {
            SinglePawn pawn = fromSquare.CurrentPawn;
            string pawnType = pawn.PawnName.ToUpper();
            // En passant: the taken pawn stands on the target file and the origin rank, so e5d6
            // removes the pawn on d5.
            if (pawnType == "P" && from % 8 != to % 8 && toSquare.CurrentPawn == null)
            {
                Square capturedSquare = GetSquareByName(moveName.Substring(2, 1) + moveName.Substring(1, 1));
                if (capturedSquare != null && capturedSquare.CurrentPawn != null)
                {
                    capturedSquare.CurrentPawn.remove();
                }
            }
            // Castling is a king moving two files: e1g1 moves the h1 rook to f1, and e8c8 moves
            // the a8 rook to d8, before the king moves.
            if (pawnType == "K" && Math.Abs(from % 8 - to % 8) == 2)
            {
                string row = moveName.Substring(1, 1);
                bool kingSide = to % 8 > from % 8;
                Square rookSquare = GetSquareByName((kingSide ? "h" : "a") + row);
                Square rookDestination = GetSquareByName((kingSide ? "f" : "d") + row);
                if (rookSquare != null && rookSquare.CurrentPawn != null && rookDestination != null)
                {
                    rookSquare.CurrentPawn.moveTo(rookDestination, animate);
                }
            }
            pawn.moveTo(toSquare, animate);
            // A fifth character names the promotion piece, upper case for white and lower case for
            // black, so e7e8q by white makes a Q.
            if (moveName.Length > 4)
            {
                pawn.PawnName = isWhiteMove ? moveName.Substring(4, 1).ToUpper() : moveName.Substring(4, 1).ToLower();
            }
        }

        // board setup and move list
        for (int i = 0; i < boardSetup.Length && i < moveFenArray.Length; i++)
        {
            // The caller's setup array is overwritten in place, field by field, up to the shorter
            // of the two lengths.
            boardSetup[i] = moveFenArray[i];
        }
        // Each move list row holds a white and a black move FEN. A white move opens a row. A black
        // move fills the open second slot of the last row, or else opens a row starting with
        // "...", as when black moves first.
        if (isWhiteMove)
        {
            moveList.Add(new string[] { moveFen, null });
        }
        else if (moveList.Count > 0 && moveList[moveList.Count - 1][1] == null && !"...".Equals(moveList[moveList.Count - 1][0]))
        {
            moveList[moveList.Count - 1][1] = moveFen;
        }
        else
        {
            moveList.Add(new string[] { "...", moveFen });
        }
        board.MoveColor = moveFenArray[1];
        // Caches the legal moves of the new position for the next highlight or move.
        getLegalMoves(Utilities.GetFENStringFromArray(moveFenArray));

        ClearCheckHighlights(board.SquaresList);
        bool whiteToPlay = "w".Equals(moveFenArray[1]);
        // After old marks are cleared, the king of the side now to move is marked when that side
        // is in check.
        if (ChessMoveUtils.IsInCheck(ChessMoveUtils.ParseFEN(moveFen), whiteToPlay))
        {
            SinglePawn king = GetPawnByName(whiteToPlay ? "K" : "k");
            if (king != null)
            {
                king.MySquare.HighlightCheck();
            }
        }

        if (playSound)
        {
            AudioObject.Instance.PlaySound(isCapture ? AudioObject.Instance.PAWN_KILL : AudioObject.Instance.PAWN_MOVE);
        }
        board.CreateCapturedPieces();
        // The timer changes only for moves into the board's own move list object, on a game table
        // with a positive board ID and an unfinished game; other lists leave it alone.
        if (moveList == board.MoveList && BaseController.Instance is GameTableController && GameTableController.Instance.BoardID > 0
            && !GameTableController.Instance.IsGameComplete)
        {
            board.UpdateTimer(playSound);
        }
        if (addToMoveNotation)
        {
            board.UpdateMoveNotation(moveList);
        }
        return notation;
    }

    public void highlightPossibleSquares(SinglePawn pawn, string[] boardSetup, string moveColor)
    {
        clearAllHighlights(Board.Instance.SquaresList);
        if (pawn == null || pawn.MySquare == null)
        {
            return;
        }
        string[] fen = (string[])boardSetup.Clone();
        // The placement comes from the active pawns on screen and the side from the pawn's color,
        // so a pawn of either side shows its moves.
        fen[0] = GetCurrentBoardSetup();
        fen[1] = pawn.PawnColor;
        string squareName = pawn.MySquare.SquareName;
        foreach (string move in getLegalMoves(Utilities.GetFENStringFromArray(fen)))
        {
            // Legal moves start with the origin square, and the next two characters name the
            // square to highlight.
            if (move.StartsWith(squareName))
            {
                Square square = GetSquareByName(move.Substring(2, 2));
                if (square != null)
                {
                    square.HighlightSquare();
                }
            }
        }
    }

    /// <summary>
    /// Pieces of the given color that give check to the other king.
    /// </summary>
    public List<SinglePawn> HasCheck(string moveColor)
    {
        List<SinglePawn> checkPawns = new List<SinglePawn>();
        bool white = "w".Equals(moveColor);
        ChessMoveUtils.Position position = ChessMoveUtils.ParseFEN(GetCurrentBoardSetup());
        // The king looked for is of the other color; with no such king the list is empty.
        int king = ChessMoveUtils.FindKing(position, !white);
        if (king >= 0)
        {
            foreach (int attacker in ChessMoveUtils.GetAttackers(position, king, white))
            {
                Square square = GetSquareByName(ChessMoveUtils.SquareName(attacker));
                if (square != null && square.CurrentPawn != null)
                {
                    checkPawns.Add(square.CurrentPawn);
                }
            }
        }
        return checkPawns;
    }

    public SinglePawn GetPawnByName(string pawnName)
    {
        List<Square> squares = Board.Instance.SquaresList;
        if (squares != null)
        {
            foreach (Square square in squares)
            {
                // Names are case-sensitive, "K" and "k" telling the colors apart. Hidden pawns are
                // skipped and the first match wins.
                if (square.CurrentPawn != null && square.CurrentPawn.gameObject.activeSelf && pawnName.Equals(square.CurrentPawn.PawnName))
                {
                    return square.CurrentPawn;
                }
            }
        }
        return null;
    }

    public bool OpponentHasMove(string[] boardSetup)
    {
        // True when the side to move in the setup has at least one legal move; this bypasses the
        // cache.
        return ChessMoveUtils.GetLegalMoves(Utilities.GetFENStringFromArray(boardSetup)).Count > 0;
    }

    public string GetCurrentBoardSetup()
    {
        // Starts from an empty board so squares without an active pawn stay empty; only the
        // placement field is returned.
        ChessMoveUtils.Position position = ChessMoveUtils.ParseFEN("8/8/8/8/8/8/8/8 w - - 0 1");
        List<Square> squares = Board.Instance.SquaresList;
        if (squares != null)
        {
            foreach (Square square in squares)
            {
                int index = ChessMoveUtils.SquareIndex(square.SquareName);
                if (index >= 0 && square.CurrentPawn != null && square.CurrentPawn.gameObject.activeSelf)
                {
                    position.squares[index] = square.CurrentPawn.PawnName;
                }
            }
        }
        return ChessMoveUtils.GetPlacement(position);
    }

    public void HighlightMove(string moveName)
    {
        // Move names under four characters are ignored, and nothing is marked unless both squares
        // exist.
        if (moveName == null || moveName.Length < 4)
        {
            return;
        }
        Square fromSquare = GetSquareByName(moveName.Substring(0, 2));
        Square toSquare = GetSquareByName(moveName.Substring(2, 2));
        if (fromSquare != null && toSquare != null)
        {
            fromSquare.HighlightMove();
            toSquare.HighlightMove();
        }
    }

    public void HighlightBoardSetup()
    {
        clearAllHighlights(Board.Instance.SquaresList);
        foreach (Square square in Board.Instance.SquaresList)
        {
            square.HighlightBoardSetup();
        }
    }

    public Square GetSquareByName(string squareName)
    {
        List<Square> squares = Board.Instance.SquaresList;
        if (squares != null)
        {
            foreach (Square square in squares)
            {
                if (square.SquareName.Equals(squareName))
                {
                    return square;
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Removes every pawn and also clears its puzzle flag, unlike the two filtered removals below.
    /// </summary>
    public void clearAllPawns(List<SinglePawn> pawnsList)
    {
        foreach (SinglePawn pawn in pawnsList)
        {
            pawn.remove();
            pawn.PuzzlePawn = false;
        }
    }

    public void ClearAllNonPuzzlePawns(List<SinglePawn> pawnsList)
    {
        foreach (SinglePawn pawn in pawnsList)
        {
            if (!pawn.PuzzlePawn)
            {
                pawn.remove();
            }
        }
    }

    public void ClearAllPuzzlePawns(List<SinglePawn> pawnsList)
    {
        foreach (SinglePawn pawn in pawnsList)
        {
            if (pawn.PuzzlePawn)
            {
                pawn.remove();
            }
        }
    }

    public void ClearPreMoveHighlights(List<Square> squaresList)
    {
        if (squaresList != null)
        {
            foreach (Square square in squaresList)
            {
                square.RemovePremoveHighlight();
            }
        }
    }

    public void ClearAllMoveHighlights(List<Square> squaresList)
    {
        if (squaresList != null)
        {
            foreach (Square square in squaresList)
            {
                square.RemoveMoveHighlight();
            }
        }
    }

    public void ClearAllDragHighlights(List<Square> squaresList)
    {
        if (squaresList != null)
        {
            foreach (Square square in squaresList)
            {
                square.RemoveDragHighlight();
            }
        }
    }

    public void ClearCheckHighlights(List<Square> squaresList)
    {
        if (squaresList != null)
        {
            foreach (Square square in squaresList)
            {
                square.RemoveCheckHighlight();
            }
        }
    }

    public void clearAllHighlights(List<Square> squaresList)
    {
        if (squaresList != null)
        {
            foreach (Square square in squaresList)
            {
                square.RemoveHighlight();
            }
        }
    }
}
