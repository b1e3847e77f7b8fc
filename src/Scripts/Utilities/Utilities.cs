/*
 * Static helpers for a chess client, centred on converting between FEN text, a [row, column] board
 * grid and coordinate move names. GetMoveFEN turns algebraic notation into a move name by finding
 * the origin square, using hasCheck to pass over candidates whose move would expose their own
 * king. GetFenFromTheMove then plays that move on the grid and writes a nine-field extended FEN,
 * which GetMoveNameNotations later reads back by field position. The remaining helpers cover login
 * and password checks, time and date text built from epoch milliseconds with a fixed 5.5 hour
 * shift, file saving and loading, gzip plus Base64 strings, and tournament arbiter permission
 * checks. Methods keep no state of their own; those about the current user read
 * PlayerInfo.Instance or GlobalData.Instance at the moment they are called.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using System.Security.Cryptography;
using System.Text;
using UnityEngine.Networking;
using System.IO;
using Messages;
using System.Linq;
using CommonLib;
using System.IO.Compression;
using CommonLib.SmartFox;
using System.Text.RegularExpressions;
using SimpleFileBrowser;

/// <summary>
/// Holds only constants and static methods, so nothing carries over between calls except what the
/// singletons read below hold.
/// </summary>
internal class Utilities
{
    /// <summary>
    /// Column indexes into each row read by GetMoveNameNotations: index 0 holds the white entry and
    /// index 1 the black entry, each an extended FEN string as built by GetFenFromTheMove.
    /// </summary>
    public const int MOVE_NAME_INDEX = 0;
    public const int MOVE_NOTATION_INDEX = 1;
    public const long MILLISECONDS_IN_A_DAY = ValueConstants.ONE_DAY_MILLI, MILLISECONDS_IN_A_MINUTE = ValueConstants.ONE_MIN_MILLI;

    /// <summary>
    /// Returns the MD5 digest of the UTF-8 bytes as 32 lowercase hex characters; "x2" pads every
    /// byte to two digits, so a byte of 0x0A becomes "0a" and the length stays fixed.
    /// </summary>
    public static string MD5Hash(string originalString)
    {
        byte[] inputBytes = Encoding.UTF8.GetBytes(originalString);
        using (MD5 md5 = MD5.Create())
        {
            byte[] hashBytes = md5.ComputeHash(inputBytes);

            // Convert the byte array to hexadecimal string
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < hashBytes.Length; i++)
            {
                sb.Append(hashBytes[i].ToString("x2"));
            }
            return sb.ToString();
        }
    }

    /// <summary>
    /// Copies a bundled file from StreamingAssets under dataPath into destinationPath only when the
    /// target is missing, so an existing copy, including one changed later, is never overwritten;
    /// the combined path is returned in both cases.
    /// </summary>
    public static string MoveToWritableFolder(string sourceFileName, string destinationFileName, string destinationPath)
    {
        string destinationFile = string.Format("{0}/{1}", destinationPath, destinationFileName);
        if (!File.Exists(destinationFile))
        {
            Debug.Log("File not in Persistent path");
            File.Copy(Application.dataPath + "/StreamingAssets/" + sourceFileName, destinationFile);
            Debug.Log("File written successfully to : " + destinationFile);
        }
        return destinationFile;
    }

    /// <summary>
    /// Splits each move entry into two parallel lists: the first collects field 7 (the coordinate
    /// move name such as e2e4) and the second field 6 (the notation as given) of the extended FEN
    /// from GetFenFromTheMove. A white entry of "..." marks a row that starts with black and is
    /// skipped, and a null black entry marks a row without a reply, so both lists stay in play
    /// order.
    /// </summary>
    public static List<List<string>> GetMoveNameNotations(List<string[]> moveList)
    {
        List<List<string>> data = new List<List<string>>();
        int moveCount = moveList.Count;
        List<string> moveData = new List<string>();
        List<string> validLine = new List<string>();

        for (int i = 0; i < moveCount; i++)
        {
            string whiteMove = moveList[i][MOVE_NAME_INDEX];
            string blackMove = moveList[i][MOVE_NOTATION_INDEX];

            if (!"...".Equals(whiteMove))
            {
                string[] moveKeys = whiteMove.Split(' ');
                moveData.Add(moveKeys[7]);
                validLine.Add(moveKeys[6]);
            }
            if (blackMove != null)
            {
                string[] moveKeys = blackMove.Split(' ');
                moveData.Add(moveKeys[7]);
                validLine.Add(moveKeys[6]);
            }
        }
        data.Add(moveData);
        data.Add(validLine);
        return data;
    }

    /// <summary>
    /// Parses the placement field of a FEN into a grid indexed [row, column] where row 0 is rank 1,
    /// so the first FEN segment (rank 8) fills the last row. Pieces keep their FEN letters and
    /// empty squares become empty strings, not null, which PrintBoard and the move code rely on
    /// when they read Length.
    /// </summary>
    public static string[,] GetBoardMatrix(string fen)
    {
        string[,] boardMatrix = new string[GameConstants.TOTAL_ROWS, GameConstants.TOTAL_COLUMNS];
        string[] fenMatrix = fen.Split(' ')[0].Split('/');
        // index walks the grid from the top row down while row walks the FEN segments forward,
        // pairing segment 0 with the top grid row.
        for (int index = GameConstants.TOTAL_ROWS - 1, row = 0; index >= 0; index--, row++)
        {
            char[] sRow = fenMatrix[row].ToCharArray();
            // i is the board column and j the character position; a digit moves i by its whole
            // run. For segment "3p4": '3' blanks columns 0 to 2 and sets i to 2, the loop steps to
            // i=3, j=1 and places 'p' in column 3, then '4' blanks columns 4 to 7.
            for (int i = 0, j = 0; i < GameConstants.TOTAL_COLUMNS; i++, j++)
            {
                string coin = sRow[j] + "";
                if (Regex.IsMatch(coin, @"[a-zA-Z]"))
                {
                    boardMatrix[index, i] = coin;
                }
                else
                {
                    //Blank Space
                    int blankSpace = int.Parse(coin);
                    for (int k = i; k < i + blankSpace; k++)
                    {
                        boardMatrix[index, k] = "";
                    }
                    // Subtracting one leaves room for the loop's own i++, so after a run of n
                    // empties i lands exactly n columns further on.
                    i += (blankSpace - 1);
                }
            }
        }
        return boardMatrix;
    }

    /// <summary>
    /// Puts the raw FEN above the printout and delegates to the grid overload.
    /// </summary>
    public static string PrintBoard(string fen)
    {
        string printData = "FEN : " + fen + "\n";
        return PrintBoard(GetBoardMatrix(fen), printData);
    }

    /// <summary>
    /// Builds a tab-separated text picture of the grid with rank 8 on top and "-" for empty
    /// squares, logs it and returns it; every cell must be a non-null string because Length is read
    /// directly.
    /// </summary>
    public static string PrintBoard(string[,] boardMatrix, string printData = "")
    {
        for (int index = GameConstants.TOTAL_ROWS - 1; index >= 0; index--)
        {
            string rowData = "";
            for (int j = 0; j < GameConstants.TOTAL_COLUMNS; j++)
            {
                rowData += boardMatrix[index, j].Length > 0 ? boardMatrix[index, j] : "-";
                rowData += "\t";
            }
            printData += rowData + "\n";
        }
        Debug.Log(printData);
        return printData;
    }

    /// <summary>
    /// Applies one move in algebraic notation to fen and returns the resulting extended FEN. The
    /// notation is first rewritten as a coordinate move name (origin square, destination square,
    /// optional lowercase promotion letter) using the board, then passed to GetFenFromTheMove. A
    /// boardMatrix passed in is changed in place by that call, so a fresh grid is needed for each
    /// move.
    /// </summary>
    public static string GetMoveFEN(string fen, string moveNotation, bool isFirstMove, string[,] boardMatrix = null, string moveAnnotation = "-", bool isSingleSideMove = false)
    {
        if (boardMatrix == null)
        {
            boardMatrix = GetBoardMatrix(fen);
        }

        int notationLength = moveNotation.Length;

        string formatedMoveName = "";
        string[] fenSplit = fen.Split(' ');
        // Field 1 of the FEN is the side to move; every square and piece lookup below depends on
        // it.
        bool isWhiteMove = fenSplit[1].Equals("w");
        //Check castling
        if (moveNotation.Contains("0-0") || moveNotation.Contains("O-O"))
        {
            // Castling is recognised written with zeros or with the letter O. The king is looked
            // up on its own back rank (row 0 for white, the last row for black) and sent to file c
            // for the long form or g for the short form, so a white king on e1 castling short
            // yields "e1g1".
            int castlingRow = 0;
            string kingName = "K";
            if (!isWhiteMove)
            {
                castlingRow = GameConstants.TOTAL_ROWS - 1;
                kingName = "k";
            }
            // "0-0-0" also contains "0-0", so the outer test catches both forms and this test
            // separates them.
            string castlingCol = (moveNotation.Contains("0-0-0") || moveNotation.Contains("O-O-O")) ? "c" : "g";
            formatedMoveName = GameConstants.COLUMN_NAMES[GetPawnCol(castlingRow, kingName, boardMatrix)] + (castlingRow + 1).ToString() + castlingCol + (castlingRow + 1).ToString();
            return GetFenFromTheMove(boardMatrix, fenSplit, formatedMoveName, moveNotation, isFirstMove, moveAnnotation, isSingleSideMove);
        }

        string formattedNotation = "";

        // Keeps only file letters, piece letters and digits, dropping capture marks, check signs,
        // '=' and similar, so "exd5+" becomes "ed5" and "e8=Q" becomes "e8Q".
        char[] cNotation = moveNotation.ToCharArray();
        for (int i = 0; i < notationLength; i++)
        {
            string chr = cNotation[i] + "";
            if (Regex.IsMatch(chr, @"[a-hRBNKQ0-8]"))
            {
                formattedNotation += chr;
            }
        }
        // From here on the length is that of the filtered notation, which GetFromSquareName uses
        // to detect disambiguation.
        notationLength = formattedNotation.Length;

        string firstNotation = formattedNotation.Substring(0, 1);       //source character name as well ass row name for pawn
        string secondNotation = formattedNotation.Substring(1, 1);      //Col name for pawn and destination Row for rest of the peices

        if (Regex.IsMatch(firstNotation, @"[a-h]"))       //Search for pawn move , first notation will be column name
        {
            int sourceCol = 0, sourceRow = 0, destinationRow = 0;

            if (Regex.IsMatch(secondNotation, @"[a-h]"))     //check if it is not a normal move as destination will also be a column name
            {
                // Pawn capture such as "ed5": the destination rank is the third character and the
                // pawn comes from one rank behind it on the first file, so white's "ed5" gives
                // origin e4 and move name "e4d5".
                string tempDestinationRow = formattedNotation.Substring(2, 1);

                destinationRow = int.Parse(tempDestinationRow);
                int destinationCol = GetColumnIndex(secondNotation) + 1;
                sourceCol = GetColumnIndex(firstNotation) + 1;
                sourceRow = isWhiteMove ? destinationRow - 1 : destinationRow + 1;
                formatedMoveName = secondNotation + tempDestinationRow;
            }
            else
            {
                // Plain pawn push such as "e4": the origin file equals the destination file and
                // only the origin rank has to be found.
                int destinationCol = GetColumnIndex(firstNotation) + 1;
                destinationRow = int.Parse(secondNotation);
                sourceCol = destinationCol;
                // For white, grid row destinationRow-2 is one rank behind the destination; a white
                // pawn there means a one-step move, otherwise a two-step one, so "e4" from the
                // starting position gives origin rank 2. Black mirrors this with grid row
                // destinationRow, one rank above.
                if (isWhiteMove)
                {
                    sourceRow = destinationRow - (("P".Equals(boardMatrix[destinationRow - 2, sourceCol - 1])) ? 1 : 2);            //Check one or two move using board config
                }
                else
                {
                    sourceRow = destinationRow + (("p".Equals(boardMatrix[destinationRow, sourceCol - 1])) ? 1 : 2);            //Check one or two move using board config
                }
                formatedMoveName = firstNotation + secondNotation;
            }
            //Check for promotion
            string lastChar = formattedNotation.Substring(formattedNotation.Length - 1, 1);
            // A trailing piece letter after a pawn move is a promotion; it is appended lowercase,
            // so "e8Q" ends as "e7e8q", and GetFenFromTheMove recases it for the mover.
            if (Regex.IsMatch(lastChar, @"[RNBQ]"))
            {
                formatedMoveName += lastChar.ToLower();
            }
            // GetColumnIndex is zero-based, so the +1 above and -1 here cancel; the origin square
            // is prepended to finish the move name.
            formatedMoveName = GameConstants.COLUMN_NAMES[sourceCol - 1] + sourceRow + formatedMoveName;
        }
        else
        {
            // For piece moves the destination is always the last two filtered characters, and
            // GetFromSquareName supplies the origin in front of it.
            string destinationSquare = formattedNotation.Substring(formattedNotation.Length - 2);
            formatedMoveName = GetFromSquareName(formattedNotation, destinationSquare, isWhiteMove, boardMatrix, fen) + destinationSquare;
        }
        return GetFenFromTheMove(boardMatrix, fenSplit, formatedMoveName, moveNotation, isFirstMove, moveAnnotation, isSingleSideMove);
    }
    /// <summary>
    /// Picks the resolver by piece letter, recased to the mover's colour so board matches use the
    /// right letter. Five filtered characters carry the full origin ("Nb1d2" gives "b1"), four
    /// carry one file or rank hint passed on as conflictResolver ("Nbd2" passes "b"), and three
    /// carry none.
    /// </summary>
    private static string GetFromSquareName(string moveNotation, string destinationSquare, bool isWhiteMove, string[,] boardMatrix, string currentFen)
    {
        if (moveNotation.Length == 5)
        {
            return moveNotation.Substring(1, 2);
        }
        string movePawn = moveNotation.Substring(0, 1);
        if (!isWhiteMove)
        {
            movePawn = movePawn.ToLower();
        }
        if ("K".Equals(movePawn.ToUpper()))
        {
            return GetKingSourceSquare(movePawn, destinationSquare, boardMatrix);
        }
        string conflictResolver = "";
        if (moveNotation.Length == 4)
        {
            conflictResolver = moveNotation.Substring(1, 1);
        }
        switch (movePawn)
        {
            case "N":
            case "n":
                return GetKnightSourceSquare(movePawn, destinationSquare, boardMatrix, currentFen, conflictResolver);

            case "B":
            case "b":
                return GetBishopSourceSquare(movePawn, destinationSquare, boardMatrix, currentFen, conflictResolver);

            case "R":
            case "r":
                return GetRookSourceSquare(movePawn, destinationSquare, boardMatrix, currentFen, conflictResolver);

            case "Q":
            case "q":
                // A queen is searched first along diagonals through the bishop routine and, only
                // if that finds nothing, along ranks and files through the rook routine.
                string moveSquare = GetBishopSourceSquare(movePawn, destinationSquare, boardMatrix, currentFen, conflictResolver);
                if (moveSquare.Length > 0)
                    return moveSquare;

                return GetRookSourceSquare(movePawn, destinationSquare, boardMatrix, currentFen, conflictResolver);
        }
        // Unknown piece letters yield an empty origin.
        return "";
    }
    /// <summary>
    /// Scans the eight squares around the destination for the mover's king and returns the first
    /// hit: left column first, then right column, then directly below and above. The bounds tests
    /// keep each probe on the board; no check test is made here.
    /// </summary>
    private static string GetKingSourceSquare(string movePawn, string destinationSquare, string[,] boardMatrix)
    {
        string destinationCol = destinationSquare.Substring(0, 1);
        string destinationRow = destinationSquare.Substring(1, 1);
        int destColIndex = GetColumnIndex(destinationCol);
        int destRowIndex = int.Parse(destinationRow) - 1;
        if (destColIndex > 0)
        {
            if (destRowIndex > 0 && movePawn.Equals(boardMatrix[destRowIndex - 1, destColIndex - 1]))
                return GameConstants.COLUMN_NAMES[destColIndex - 1] + GameConstants.ROW_NAMES[destRowIndex - 1];

            if (movePawn.Equals(boardMatrix[destRowIndex, destColIndex - 1]))
                return GameConstants.COLUMN_NAMES[destColIndex - 1] + (destinationRow);

            if (destRowIndex < GameConstants.TOTAL_ROWS - 1 && movePawn.Equals(boardMatrix[destRowIndex + 1, destColIndex - 1]))
                return GameConstants.COLUMN_NAMES[destColIndex - 1] + GameConstants.ROW_NAMES[destRowIndex + 1];
        }

        if (destColIndex < GameConstants.TOTAL_COLUMNS - 1)
        {
            if (destRowIndex > 0 && movePawn.Equals(boardMatrix[destRowIndex - 1, destColIndex + 1]))
                return GameConstants.COLUMN_NAMES[destColIndex + 1] + GameConstants.ROW_NAMES[destRowIndex - 1];

            if (movePawn.Equals(boardMatrix[destRowIndex, destColIndex + 1]))
                return GameConstants.COLUMN_NAMES[destColIndex + 1] + (destinationRow);

            if (destRowIndex < GameConstants.TOTAL_ROWS - 1 && movePawn.Equals(boardMatrix[destRowIndex + 1, destColIndex + 1]))
                return GameConstants.COLUMN_NAMES[destColIndex + 1] + GameConstants.ROW_NAMES[destRowIndex + 1];
        }

        if (destRowIndex > 0 && movePawn.Equals(boardMatrix[destRowIndex - 1, destColIndex]))
            return GameConstants.COLUMN_NAMES[destColIndex] + GameConstants.ROW_NAMES[destRowIndex - 1];

        if (destRowIndex < GameConstants.TOTAL_ROWS - 1 && movePawn.Equals(boardMatrix[destRowIndex + 1, destColIndex]))
            return GameConstants.COLUMN_NAMES[destColIndex] + GameConstants.ROW_NAMES[destRowIndex + 1];

        return "";
    }
    /// <summary>
    /// Finds the knight that can reach the destination. With a hint, only the hinted rank or file
    /// is probed and no check test is made; without one, the eight L-shaped origins are tried in a
    /// fixed order and a knight is taken only if hasCheck says its move does not leave its own king
    /// attacked.
    /// </summary>
    private static string GetKnightSourceSquare(string movePawn, string destinationSquare, string[,] boardMatrix, string currentFen, string conflictResolver)
    {
        string destinationCol = destinationSquare.Substring(0, 1);
        string destinationRow = destinationSquare.Substring(1, 1);
        int destColIndex = GetColumnIndex(destinationCol);
        int destRowIndex = int.Parse(destinationRow) - 1;
        //If source move has a conflict resolver
        if (conflictResolver.Length > 0)
        {
            if (Regex.IsMatch(conflictResolver, @"[1-8]"))
            {
                int rowIndex = int.Parse(conflictResolver) - 1;
                // On the hinted rank the column offset follows from the rank distance: a distance
                // of 1 needs 2 columns and a distance of 2 needs 1, which is |d| % 2 + 1. Hint
                // rank 1 for destination d2 gives distance 1 and offset 2, so b1 and f1 are
                // probed.
                int sourceColDiff = Math.Abs(rowIndex - destRowIndex) % 2 + 1;
                if ((destColIndex - sourceColDiff) >= 0 && movePawn.Equals(boardMatrix[rowIndex, destColIndex - sourceColDiff]))
                    return GameConstants.COLUMN_NAMES[destColIndex - sourceColDiff] + conflictResolver;

                if ((destColIndex + sourceColDiff < GameConstants.TOTAL_COLUMNS) && movePawn.Equals(boardMatrix[rowIndex, destColIndex + sourceColDiff]))
                    return GameConstants.COLUMN_NAMES[destColIndex + sourceColDiff] + conflictResolver;
            }
            else
            {
                int colIndex = GetColumnIndex(conflictResolver);
                // Same rule across files: a one-file gap means the knight stands two ranks away, a
                // two-file gap means one rank away.
                int sourceRowDiff = Math.Abs(colIndex - destColIndex) % 2 + 1;
                if ((destRowIndex - sourceRowDiff) >= 0 && movePawn.Equals(boardMatrix[destRowIndex - sourceRowDiff, colIndex]))
                    return conflictResolver + GameConstants.ROW_NAMES[destRowIndex - sourceRowDiff];

                if ((destRowIndex + sourceRowDiff < GameConstants.TOTAL_ROWS) && movePawn.Equals(boardMatrix[destRowIndex + sourceRowDiff, colIndex]))
                    return conflictResolver + GameConstants.ROW_NAMES[destRowIndex + sourceRowDiff];
            }
            return "";
        }

        // Origins one file to the left (two ranks down or up) are tried before those two files to
        // the left (one rank down or up), then the right side the same way; the first legal match
        // wins.
        if (destColIndex > 0)
        {
            if (destRowIndex > 1 && movePawn.Equals(boardMatrix[destRowIndex - 2, destColIndex - 1]) && !hasCheck(movePawn, currentFen, destRowIndex - 2, destColIndex - 1, destRowIndex, destColIndex))
                return GameConstants.COLUMN_NAMES[destColIndex - 1] + GameConstants.ROW_NAMES[destRowIndex - 2];

            if (destRowIndex < GameConstants.TOTAL_ROWS - 2 && movePawn.Equals(boardMatrix[destRowIndex + 2, destColIndex - 1]) && !hasCheck(movePawn, currentFen, destRowIndex + 2, destColIndex - 1, destRowIndex, destColIndex))
                return GameConstants.COLUMN_NAMES[destColIndex - 1] + GameConstants.ROW_NAMES[destRowIndex + 2];
            if (destColIndex > 1)
            {
                if (destRowIndex > 0 && movePawn.Equals(boardMatrix[destRowIndex - 1, destColIndex - 2]) && !hasCheck(movePawn, currentFen, destRowIndex - 1, destColIndex - 2, destRowIndex, destColIndex))
                    return GameConstants.COLUMN_NAMES[destColIndex - 2] + GameConstants.ROW_NAMES[destRowIndex - 1];

                if (destRowIndex < GameConstants.TOTAL_ROWS - 1 && movePawn.Equals(boardMatrix[destRowIndex + 1, destColIndex - 2]) && !hasCheck(movePawn, currentFen, destRowIndex + 1, destColIndex - 2, destRowIndex, destColIndex))
                    return GameConstants.COLUMN_NAMES[destColIndex - 2] + GameConstants.ROW_NAMES[destRowIndex + 1];
            }
        }

        if (destColIndex < GameConstants.TOTAL_COLUMNS - 1)
        {
            if (destRowIndex > 1 && movePawn.Equals(boardMatrix[destRowIndex - 2, destColIndex + 1]) && !hasCheck(movePawn, currentFen, destRowIndex - 2, destColIndex + 1, destRowIndex, destColIndex))
                return GameConstants.COLUMN_NAMES[destColIndex + 1] + GameConstants.ROW_NAMES[destRowIndex - 2];

            if (destRowIndex < GameConstants.TOTAL_ROWS - 2 && movePawn.Equals(boardMatrix[destRowIndex + 2, destColIndex + 1]) && !hasCheck(movePawn, currentFen, destRowIndex + 2, destColIndex + 1, destRowIndex, destColIndex))
                return GameConstants.COLUMN_NAMES[destColIndex + 1] + GameConstants.ROW_NAMES[destRowIndex + 2];

            if (destColIndex < GameConstants.TOTAL_COLUMNS - 2)
            {
                if (destRowIndex > 0 && movePawn.Equals(boardMatrix[destRowIndex - 1, destColIndex + 2]) && !hasCheck(movePawn, currentFen, destRowIndex - 1, destColIndex + 2, destRowIndex, destColIndex))
                    return GameConstants.COLUMN_NAMES[destColIndex + 2] + GameConstants.ROW_NAMES[destRowIndex - 1];

                if (destRowIndex < GameConstants.TOTAL_ROWS - 1 && movePawn.Equals(boardMatrix[destRowIndex + 1, destColIndex + 2]) && !hasCheck(movePawn, currentFen, destRowIndex + 1, destColIndex + 2, destRowIndex, destColIndex))
                    return GameConstants.COLUMN_NAMES[destColIndex + 2] + GameConstants.ROW_NAMES[destRowIndex + 1];
            }
        }
        return "";
    }
    /// <summary>
    /// Walks the four diagonals outward from the destination, ending each ray at the first occupied
    /// square, and returns the first square holding movePawn whose move would not expose its own
    /// king. With a hint, the other coordinate is the destination's offset by the same distance,
    /// because a diagonal move changes rank and file equally.
    /// </summary>
    private static string GetBishopSourceSquare(string movePawn, string destinationSquare, string[,] boardMatrix, string currentFen, string conflictResolver)
    {
        string destinationCol = destinationSquare.Substring(0, 1);
        string destinationRow = destinationSquare.Substring(1, 1);
        int destColIndex = GetColumnIndex(destinationCol);
        int destRowIndex = int.Parse(destinationRow) - 1;
        //If source move has a conflict resolver
        if (conflictResolver.Length > 0)
        {
            if (Regex.IsMatch(conflictResolver, @"[1-8]"))
            {
                int rowIndex = int.Parse(conflictResolver) - 1;
                // Destination e5 with hint rank 2 gives distance 3, so b2 and h2 are checked.
                int sourceColDiff = Math.Abs(rowIndex - destRowIndex);
                if ((destColIndex - sourceColDiff) >= 0 && movePawn.Equals(boardMatrix[rowIndex, destColIndex - sourceColDiff]))
                    return GameConstants.COLUMN_NAMES[destColIndex - sourceColDiff] + conflictResolver;

                if ((destColIndex + sourceColDiff < GameConstants.TOTAL_COLUMNS) && movePawn.Equals(boardMatrix[rowIndex, destColIndex + sourceColDiff]))
                    return GameConstants.COLUMN_NAMES[destColIndex + sourceColDiff] + conflictResolver;
            }
            else
            {
                int colIndex = GetColumnIndex(conflictResolver);
                int sourceRowDiff = Math.Abs(colIndex - destColIndex);
                if ((destRowIndex - sourceRowDiff) >= 0 && movePawn.Equals(boardMatrix[destRowIndex - sourceRowDiff, colIndex]))
                    return conflictResolver + GameConstants.ROW_NAMES[destRowIndex - sourceRowDiff];

                if ((destRowIndex + sourceRowDiff < GameConstants.TOTAL_ROWS) && movePawn.Equals(boardMatrix[destRowIndex + sourceRowDiff, colIndex]))
                    return conflictResolver + GameConstants.ROW_NAMES[destRowIndex + sourceRowDiff];
            }
            return "";
        }


        // Rays run down-left, up-left, up-right, then down-right; the order only decides between
        // several candidates that can all reach the square.
        for (int rowID = destRowIndex - 1, colID = destColIndex - 1; rowID >= 0 && colID >= 0; rowID--, colID--)
        {
            if (boardMatrix[rowID, colID].Equals(movePawn) && !hasCheck(movePawn, currentFen, rowID, colID, destRowIndex, destColIndex))
                return GameConstants.COLUMN_NAMES[colID] + GameConstants.ROW_NAMES[rowID];

            // An occupied square that is not an eligible mover blocks the rest of this ray.
            if (boardMatrix[rowID, colID].Length > 0)
                break;
        }
        for (int rowID = destRowIndex + 1, colID = destColIndex - 1; rowID < GameConstants.TOTAL_ROWS && colID >= 0; rowID++, colID--)
        {
            if (boardMatrix[rowID, colID].Equals(movePawn) && !hasCheck(movePawn, currentFen, rowID, colID, destRowIndex, destColIndex))

                return GameConstants.COLUMN_NAMES[colID] + GameConstants.ROW_NAMES[rowID];

            if (boardMatrix[rowID, colID].Length > 0)
                break;
        }
        for (int rowID = destRowIndex + 1, colID = destColIndex + 1; rowID < GameConstants.TOTAL_ROWS && colID < GameConstants.TOTAL_COLUMNS; rowID++, colID++)
        {
            if (boardMatrix[rowID, colID].Equals(movePawn) && !hasCheck(movePawn, currentFen, rowID, colID, destRowIndex, destColIndex))

                return GameConstants.COLUMN_NAMES[colID] + GameConstants.ROW_NAMES[rowID];

            if (boardMatrix[rowID, colID].Length > 0)
                break;
        }
        for (int rowID = destRowIndex - 1, colID = destColIndex + 1; rowID >= 0 && colID < GameConstants.TOTAL_COLUMNS; rowID--, colID++)
        {
            if (boardMatrix[rowID, colID].Equals(movePawn) && !hasCheck(movePawn, currentFen, rowID, colID, destRowIndex, destColIndex))
                return GameConstants.COLUMN_NAMES[colID] + GameConstants.ROW_NAMES[rowID];

            if (boardMatrix[rowID, colID].Length > 0)
                break;
        }
        return "";
    }
    /// <summary>
    /// Finds the rook, or the queen when called from the queen branch, that can slide to the
    /// destination. Without a hint it scans down the file, up the file, right along the rank and
    /// left along the rank, each ray ending at the first occupied square and skipping candidates
    /// that fail the hasCheck test.
    /// </summary>
    private static string GetRookSourceSquare(string movePawn, string destinationSquare, string[,] boardMatrix, string currentFen, string conflictResolver)
    {
        string destinationCol = destinationSquare.Substring(0, 1);
        string destinationRow = destinationSquare.Substring(1, 1);
        int destColIndex = GetColumnIndex(destinationCol);
        int destRowIndex = int.Parse(destinationRow) - 1;

        if (conflictResolver.Length > 0)
        {
            if (Regex.IsMatch(conflictResolver, @"[1-8]"))
            {
                // A rank hint places the piece on the destination file, so only that one square is
                // tested.
                int rowIndex = int.Parse(conflictResolver) - 1;
                if (movePawn.Equals(boardMatrix[rowIndex, destColIndex]))
                    return GameConstants.COLUMN_NAMES[destColIndex] + conflictResolver;
            }
            else
            {
                // A file hint first tests the square on the destination rank in that file; failing
                // that, it scans the destination file in both directions as the unhinted search
                // does.
                int colIndex = GetColumnIndex(conflictResolver);
                if (movePawn.Equals(boardMatrix[destRowIndex, colIndex]))
                    return conflictResolver + GameConstants.ROW_NAMES[destRowIndex];
                for (int rowID = destRowIndex - 1; rowID >= 0; rowID--)
                {
                    if (boardMatrix[rowID, destColIndex].Equals(movePawn) && !hasCheck(movePawn, currentFen, rowID, destColIndex, destRowIndex, destColIndex))
                        return destinationCol + GameConstants.ROW_NAMES[rowID];

                    if (boardMatrix[rowID, destColIndex].Length > 0)
                        break;
                }
                for (int rowID = destRowIndex + 1; rowID < GameConstants.TOTAL_ROWS; rowID++)
                {
                    if (boardMatrix[rowID, destColIndex].Equals(movePawn) && !hasCheck(movePawn, currentFen, rowID, destColIndex, destRowIndex, destColIndex))
                        return destinationCol + GameConstants.ROW_NAMES[rowID];

                    if (boardMatrix[rowID, destColIndex].Length > 0)
                        break;
                }
            }
            return "";
        }

        for (int rowID = destRowIndex - 1; rowID >= 0; rowID--)
        {
            if (boardMatrix[rowID, destColIndex].Equals(movePawn) && !hasCheck(movePawn, currentFen, rowID, destColIndex, destRowIndex, destColIndex))
                return destinationCol + GameConstants.ROW_NAMES[rowID];

            if (boardMatrix[rowID, destColIndex].Length > 0)
                break;
        }

        for (int rowID = destRowIndex + 1; rowID < GameConstants.TOTAL_ROWS; rowID++)
        {
            if (boardMatrix[rowID, destColIndex].Equals(movePawn) && !hasCheck(movePawn, currentFen, rowID, destColIndex, destRowIndex, destColIndex))
                return destinationCol + GameConstants.ROW_NAMES[rowID];

            if (boardMatrix[rowID, destColIndex].Length > 0)
                break;
        }

        for (int colID = destColIndex + 1; colID < GameConstants.TOTAL_COLUMNS; colID++)
        {
            if (boardMatrix[destRowIndex, colID].Equals(movePawn) && !hasCheck(movePawn, currentFen, destRowIndex, colID, destRowIndex, destColIndex))
                return GameConstants.COLUMN_NAMES[colID] + destinationRow;

            if (boardMatrix[destRowIndex, colID].Length > 0)
                break;
        }
        for (int colID = destColIndex - 1; colID >= 0; colID--)
        {
            if (boardMatrix[destRowIndex, colID].Equals(movePawn) && !hasCheck(movePawn, currentFen, destRowIndex, colID, destRowIndex, destColIndex))
                return GameConstants.COLUMN_NAMES[colID] + destinationRow;

            if (boardMatrix[destRowIndex, colID].Length > 0)
                break;
        }
        return "";
    }
    /// <summary>
    /// Returns true when moving movePawn from source to destination would leave the mover's own
    /// king attacked. It builds a fresh grid from currentFen, so the caller's grid stays untouched,
    /// applies the move, finds the mover's king, and tests every enemy pawn, rook, knight, bishop
    /// and queen against that square.
    /// </summary>
    private static bool hasCheck(string movePawn, string currentFen, int sourceRow, int sourceCol, int destinationRow, int destinationCol)
    {
        string[,] boardMatrix = GetBoardMatrix(currentFen);
        boardMatrix[sourceRow, sourceCol] = "";
        boardMatrix[destinationRow, destinationCol] = movePawn;
        // The defaults describe a black mover, whose king is "k" and whose attackers are
        // uppercase; the block below swaps everything for an uppercase (white) mover.
        string kingPawn = "k";
        string pawnPawn = "P";
        string rookPawn = "R";
        string knightPawn = "N";
        string bishopPawn = "B";
        string queenPawn = "Q";
        if (Regex.IsMatch(movePawn, @"[A-Z]"))
        {
            kingPawn = "K";
            pawnPawn = "p";
            rookPawn = "r";
            knightPawn = "n";
            bishopPawn = "b";
            queenPawn = "q";
        }
        int kingRow = -1;
        int kingCol = -1;
        // The inner break only ends that row; the kingCol test below ends the outer scan as well.
        for (int row = 0; row < GameConstants.TOTAL_ROWS; row++)
        {
            for (int col = 0; col < GameConstants.TOTAL_COLUMNS; col++)
            {
                if (boardMatrix[row, col].Equals(kingPawn))
                {
                    kingRow = row;
                    kingCol = col;
                    break;
                }
            }
            if (kingCol > -1)
            {
                break;
            }
        }

        for (int row = 0; row < GameConstants.TOTAL_ROWS; row++)
        {
            for (int col = 0; col < GameConstants.TOTAL_COLUMNS; col++)
            {
                if (pawnPawn.Equals(boardMatrix[row, col]))
                {
                    if (isPawnGivingCheck(row, col, kingRow, kingCol, boardMatrix))
                        return true;
                }
                else if (rookPawn.Equals(boardMatrix[row, col]))
                {
                    if (isRookGivingCheck(row, col, kingRow, kingCol, boardMatrix))
                        return true;
                }
                else if (knightPawn.Equals(boardMatrix[row, col]))
                {
                    if (isKnightGivingCheck(row, col, kingRow, kingCol))
                        return true;
                }
                else if (bishopPawn.Equals(boardMatrix[row, col]))
                {
                    if (isBishopGivingCheck(row, col, kingRow, kingCol, boardMatrix))
                        return true;
                }
                else if (queenPawn.Equals(boardMatrix[row, col]))
                {
                    if (isRookGivingCheck(row, col, kingRow, kingCol, boardMatrix) || isBishopGivingCheck(row, col, kingRow, kingCol, boardMatrix))
                        return true;
                }
            }
        }
        return false;
    }
    /// <summary>
    /// A pawn attacks the two squares diagonally ahead of it: white pawns ("P") toward higher rows
    /// and black pawns toward lower rows, since rows grow with rank.
    /// </summary>
    private static bool isPawnGivingCheck(int sourceRow, int sourceCol, int destRow, int destCol, string[,] boardMatrix)
    {
        return (Math.Abs(sourceCol - destCol) == 1 &&
            Math.Abs(sourceRow - destRow) == 1 &&
            ("P".Equals(boardMatrix[sourceRow, sourceCol]) && sourceRow < destRow || "p".Equals(boardMatrix[sourceRow, sourceCol]) && sourceRow > destRow));
    }
    /// <summary>
    /// True when both squares share a row or column and every square strictly between them is
    /// empty. Endpoints are swapped when needed so one ascending loop covers both directions;
    /// adjacent squares have nothing between them and return true.
    /// </summary>
    private static bool isRookGivingCheck(int sourceRow, int sourceCol, int destRow, int destCol, string[,] boardMatrix)
    {
        if (sourceCol == destCol)
        {
            if (sourceRow > destRow)
            {
                int tempValue = sourceRow;
                sourceRow = destRow;
                destRow = tempValue;
            }
            for (int rowID = sourceRow + 1; rowID < destRow; rowID++)
            {
                if (boardMatrix[rowID, sourceCol].Length > 0)
                    return false;
            }
            return true;

        }
        else if (sourceRow == destRow)
        {
            if (sourceCol > destCol)
            {
                int tempValue = sourceCol;
                sourceCol = destCol;
                destCol = tempValue;
            }
            for (int colID = sourceCol + 1; colID < destCol; colID++)
            {
                if (boardMatrix[sourceRow, colID].Length > 0)
                    return false;
            }
            return true;
        }
        return false;
    }
    /// <summary>
    /// Pure geometry: a knight attacks when the offsets are 1 and 2 in either order, and no piece
    /// between can block it.
    /// </summary>
    private static bool isKnightGivingCheck(int sourceRow, int sourceCol, int destRow, int destCol)
    {
        int rowDiff = Math.Abs(sourceRow - destRow);
        int colDiff = Math.Abs(sourceCol - destCol);

        return rowDiff == 1 && colDiff == 2 || rowDiff == 2 && colDiff == 1;
    }
    /// <summary>
    /// True when both squares lie on one diagonal with nothing between them. Row and column are
    /// swapped together so rows ascend, and colFactor gives the column step: from (1,6) to (4,3)
    /// the factor is -1 and squares (2,5) and (3,4) are checked.
    /// </summary>
    private static bool isBishopGivingCheck(int sourceRow, int sourceCol, int destRow, int destCol, string[,] boardMatrix)
    {
        if (Math.Abs(sourceRow - destRow) == Math.Abs(sourceCol - destCol))
        {
            if (sourceRow > destRow)
            {
                int tempValue = sourceRow;
                sourceRow = destRow;
                destRow = tempValue;
                tempValue = sourceCol;
                sourceCol = destCol;
                destCol = tempValue;
            }
            int colFactor = sourceCol < destCol ? 1 : -1;
            for (int rowID = sourceRow + 1; rowID < destRow; rowID++)
            {
                if (boardMatrix[rowID, sourceCol + ((rowID - sourceRow) * colFactor)].Length > 0)
                    return false;
            }
            return true;
        }
        return false;
    }

    /// <summary>
    /// Plays a coordinate move name on boardSetup, changing it in place, and writes the extended
    /// FEN of the result: the six standard FEN fields followed by the original notation, the move
    /// name and the annotation, nine space-separated fields in all. Castling rights, the en passant
    /// square and both move counters are updated according to the piece that moved.
    /// </summary>
    private static string GetFenFromTheMove(string[,] boardSetup, string[] fenSplit, string moveName, string moveNotation, bool isFirstMove, string moveAnnotation, bool isSingleSideMove)
    {
        if (moveName.Length < 4)
        {
            Debug.Log(moveName + " : " + moveNotation);
        }
        // Fields are read by fixed position, so fen must carry at least the six standard fields.
        string playerTurn = fenSplit[1];
        int fullMove = int.Parse(fenSplit[5]);
        string enPassant = fenSplit[3];
        string castling = fenSplit[2];
        // The half-move clock is advanced here and set back to 0 below for captures and pawn
        // moves.
        int halfMove = int.Parse(fenSplit[4]) + 1;
        string fenPlacement = "";
        //Handle Enpassent
        string sourceCol = moveName.Substring(0, 1);
        string sourceRow = moveName.Substring(1, 1);
        string destCol = moveName.Substring(2, 1);
        string destRow = moveName.Substring(3, 1);
        int sourceRowIndex = 0;
        int sourceColIndex = 0;
        int destRowIndex = 0;
        int destColIndex = 0;
        bool isWhiteTurn = "w".Equals(playerTurn);
        string passentPawn = "-";
        // Maps both square names to grid indexes by searching ROW_NAMES and COLUMN_NAMES; a name
        // not found leaves its indexes at 0.
        for (int i = 0; i < GameConstants.TOTAL_ROWS; i++)
        {
            if (GameConstants.ROW_NAMES[i].Equals(sourceRow))
            {
                for (int j = 0; j < GameConstants.TOTAL_COLUMNS; j++)
                {
                    if ((GameConstants.COLUMN_NAMES[j]).Equals(sourceCol))
                    {
                        sourceRowIndex = i;
                        sourceColIndex = j;
                        break;
                    }
                }
            }
            if (GameConstants.ROW_NAMES[i].Equals(destRow))
            {
                for (int j = 0; j < GameConstants.TOTAL_COLUMNS; j++)
                {
                    if ((GameConstants.COLUMN_NAMES[j]).Equals(destCol))
                    {
                        destRowIndex = i;
                        destColIndex = j;
                    }
                }
            }
        }

        string pawn = boardSetup[sourceRowIndex, sourceColIndex];
        // A fifth character in the move name is the promotion piece; otherwise the moving piece
        // keeps its letter. Casing by side to move gives the lowercase promotion letter the right
        // colour.
        string targetPawn = moveName.Length > 4 ? moveName.Substring(4, 1) : pawn;
        targetPawn = isWhiteTurn ? targetPawn.ToUpper() : targetPawn.ToLower();

        // Anything standing on the destination before the move means a capture, which resets the
        // clock.
        if (boardSetup[destRowIndex, destColIndex].Length > 0)
        {
            halfMove = 0;
        }
        boardSetup[destRowIndex, destColIndex] = targetPawn;
        boardSetup[sourceRowIndex, sourceColIndex] = "";

        // Pawn moves reset the clock. When the destination equals the stored en passant square,
        // the captured pawn stands beside it on the origin rank, so the cell at (origin row,
        // destination column) is cleared.
        if ("P".Equals(pawn.ToUpper()))
        {
            halfMove = 0;
            if (moveName.Substring(2).Equals(enPassant))      //Eliminate Enpassant
            {
                boardSetup[sourceRowIndex, destColIndex] = "";
            }
            if (Math.Abs(destRowIndex - sourceRowIndex) > 1)       //Only for move of 2
            {
                // An en passant square is recorded only when an enemy pawn stands beside the
                // landing square and could capture; it is the square passed over, so e2e4 records
                // e3, from rows 1 and 3 averaged to row 2.
                string oppPawn = isWhiteTurn ? "p" : "P";
                if ((destColIndex > 0 && oppPawn.Equals(boardSetup[destRowIndex, destColIndex - 1])) ||
                    (destColIndex < GameConstants.TOTAL_COLUMNS - 1 && oppPawn.Equals(boardSetup[destRowIndex, destColIndex + 1])))
                {
                    passentPawn = GameConstants.COLUMN_NAMES[destColIndex] + GameConstants.ROW_NAMES[(sourceRowIndex + destRowIndex) / 2];
                }
            }
        }
        else if ("K".Equals(pawn.ToUpper()))
        {
            // For castling the king has already moved; the rook on that side is found by scanning
            // outward from the king's old column and placed in column 3 for the long form or 5 for
            // the short form.
            if (moveNotation.Contains("0-0") || moveNotation.Contains("O-O"))
            {
                string rookName = isWhiteTurn ? "R" : "r";
                int rookSource = 0, rookDest = 5;
                if (moveNotation.Contains("0-0-0") ||moveNotation.Contains("O-O-O"))
                {
                    for (int i = sourceColIndex - 1; i >= 0; i--)
                    {
                        if (rookName.Equals(boardSetup[sourceRowIndex, i]))
                        {
                            rookSource = i;
                            break;
                        }
                    }
                    rookDest = 3;
                }
                else
                {
                    for (int i = sourceColIndex + 1; i < GameConstants.TOTAL_COLUMNS; i++)
                    {
                        if (rookName.Equals(boardSetup[sourceRowIndex, i]))
                        {
                            rookSource = i;
                            break;
                        }
                    }
                }
                boardSetup[sourceRowIndex, rookDest] = boardSetup[sourceRowIndex, rookSource];
                boardSetup[sourceRowIndex, rookSource] = "";
            }
            // Any king move removes both castling letters of the mover: the king letter itself
            // ("K" or "k") and the matching queen-side letter.
            castling = castling.Replace(pawn, "");
            castling = castling.Replace(isWhiteTurn ? "Q" : "q", "");

        }
        else if ("R".Equals(pawn.ToUpper()))
        {
            // A rook leaving its own back rank removes the right on its side, decided by comparing
            // its column with the king's current column rather than a fixed corner square.
            if (isWhiteTurn && sourceRowIndex == 0)
            {
                if (castling.Contains("K") || castling.Contains("Q"))
                {
                    int kingCol = 0;
                    for (int colID = 0; colID < GameConstants.TOTAL_COLUMNS; colID++)
                    {
                        if ("K".Equals(boardSetup[0, colID]))
                        {
                            kingCol = colID;
                            break;
                        }
                    }
                    if (sourceColIndex < kingCol)
                    {
                        castling = castling.Replace("Q", "");
                    }
                    else
                    {
                        castling = castling.Replace("K", "");
                    }
                }
            }
            else if (!isWhiteTurn && sourceRowIndex == GameConstants.TOTAL_ROWS - 1)
            {
                if (castling.Contains("k") || castling.Contains("q"))
                {
                    int kingCol = 0;
                    for (int colID = 0; colID < GameConstants.TOTAL_COLUMNS; colID++)
                    {
                        if ("k".Equals(boardSetup[GameConstants.TOTAL_ROWS - 1, colID]))
                        {
                            kingCol = colID;
                            break;
                        }
                    }
                    if (sourceColIndex < kingCol)
                    {
                        castling = castling.Replace("q", "");
                    }
                    else
                    {
                        castling = castling.Replace("k", "");
                    }
                }
            }
        }

        // FEN writes "-" when no castling right is left.
        if (castling.Length == 0)
        {
            castling = "-";
        }

        // Re-encodes the grid as FEN placement, top row first: runs of empty cells become one
        // digit and rows are joined by "/", so a row with only a black pawn on d becomes "3p4".
        for (int index = GameConstants.TOTAL_ROWS - 1, row = 0; index >= 0; index--, row++)
        {
            int blankSpaceCount = 0;
            int consecCount = 0;
            int j = 0;
            for (; j < GameConstants.TOTAL_COLUMNS; consecCount++, j++)
            {
                if (string.IsNullOrEmpty(boardSetup[index, j]))
                {
                    blankSpaceCount++;
                }
                else
                {
                    if (blankSpaceCount > 0)
                    {
                        fenPlacement += blankSpaceCount.ToString();
                    }
                    blankSpaceCount = 0;
                    fenPlacement += boardSetup[index, j];
                }
            }
            if (blankSpaceCount > 0)
            {
                fenPlacement += blankSpaceCount.ToString();
            }
            if (index > 0)
            {
                fenPlacement += "/";
            }
        }
        // The field count comes from splitting a nine-field sample; slot 0 of fenChars stays
        // unused because the placement text already starts the result.
        int length = "rnbqkbnr/pppppppp/8/8/8/8/PPPPPPPP/RNBQKBNR w KQkq - 0 1 - - -".Split(' ').Length;
        string[] fenChars = new string[length];
        // The side to move normally flips; with isSingleSideMove the same side stays to move, so
        // one side can play consecutive moves.
        fenChars[1] = !isSingleSideMove ? (isWhiteTurn ? "b" : "w") : (isWhiteTurn ? "w" : "b");
        // The full-move number rises by one only when white is moving and isFirstMove is false; a
        // value of 1 with white to move on a later move becomes 2.
        fenChars[5] = (fullMove + ((isFirstMove || "b".Equals(playerTurn)) ? 0 : 1)) + "";
        fenChars[6] = moveNotation;
        fenChars[7] = moveName;
        fenChars[2] = castling;
        fenChars[3] = passentPawn;
        fenChars[4] = halfMove + "";
        fenChars[8] = moveAnnotation;
        for (int i = 1; i < length; i++)
        {
            fenPlacement += " " + fenChars[i];
        }
        return fenPlacement;
    }

    /// <summary>
    /// Joins FEN fields back with single spaces, the inverse of splitting on ' '; null or empty
    /// input gives "".
    /// </summary>
    public static string GetFENStringFromArray(string[] moveFen)
    {
        if (moveFen == null || moveFen.Length == 0)
        {
            return "";
        }
        string fen = moveFen[0];
        for (int i = 1, count = moveFen.Length; i < count; i++)
        {
            fen += " " + moveFen[i];
        }
        return fen;
    }

    /// <summary>
    /// Linear lookup of a file letter in COLUMN_NAMES; returns -1 when the letter is not a board
    /// file.
    /// </summary>
    public static int GetColumnIndex(string columnName)
    {
        for (int index = 0; index < GameConstants.TOTAL_COLUMNS; index++)
        {
            if (GameConstants.COLUMN_NAMES[index].Equals(columnName))
            {
                return index;
            }
        }
        return -1;
    }
    /// <summary>
    /// Returns the first column on the given row holding exactly pawnName, or -1 if none;
    /// GetMoveFEN uses it to find the king before castling.
    /// </summary>
    private static int GetPawnCol(int rowIndex, string pawnName, string[,] boardMatrix)
    {
        for (int col = 0; col < GameConstants.TOTAL_COLUMNS; col++)
        {
            if (pawnName.Equals(boardMatrix[rowIndex, col]))
            {
                return col;
            }
        }
        return -1;
    }

    /// <summary>
    /// Returns a result starting with "Error" followed by the message text on failure, otherwise
    /// the id with spaces removed. A value containing '@' goes to the email check; one made only of
    /// an optional leading '+', digits and hyphens goes to the mobile check.
    /// </summary>
    public static string ValidateLoginId(string loginId)
    {
        if (loginId.Length == 0)
        {
            return "ErrorPlease enter a valid\nEmail Address or Mobile Number";
        }
        else
        {
            // The empty test ran before spaces were removed, so an all-space input reaches
            // ValidateMobile as "" and comes back as "" rather than as an error.
            loginId = loginId.Replace(" ", "");
            if (loginId.Contains("@"))   //Check if email
            {
                return ValidateEmail(loginId);
            }
            else if (Regex.Match(loginId, @"^(\+)?[0-9\-]*$").Success)
            {
                return ValidateMobile(loginId);
            }
            else
            {
                return "ErrorPlease enter a valid\nEmail Address or Mobile Number";
            }
        }
    }

    public static string ValidateEmail(string emailID)
    {
        emailID = emailID.Replace(" ", "").Trim();
        if (emailID.Length == 0)
        {
            return emailID;
        }
        if (!Regex.Match(emailID, @"^[a-zA-Z0-9._%+-]+@[a-zA-Z0-9.-]+\.[a-zA-Z]{2,6}$").Success)
        {
            return "ErrorPlease enter a valid Email Address";
        }
        return emailID;
    }

    /// <summary>
    /// Accepts an optional leading '+' followed by digits and hyphens, at least 10 characters long
    /// with '+' and hyphens counted, so "12345-6789" passes while "123456789" fails.
    /// </summary>
    public static string ValidateMobile(string mobileNumber)
    {
        string errorString = "ErrorPlease enter a valid Mobile Number";
        mobileNumber = mobileNumber.Replace(" ", "").Trim();
        if (mobileNumber.Length == 0)
        {
            return mobileNumber;
        }
        if (!Regex.Match(mobileNumber, @"^(\+)?[0-9\-]*$").Success || mobileNumber.Length < 10)
        {
            return errorString;
        }
        return mobileNumber;
    }

    /// <summary>
    /// Replacing each space in the symbol list with a backslash escapes the symbol that follows it,
    /// giving a character class of letters, digits and those symbols; the password must be six or
    /// more of these characters and nothing else, so any space fails.
    /// </summary>
    public static bool ValidatePassword(string password)
    {
        string validString = @"A-Za-z\d" + @" @ $ ! % * ? & # - + . < > [ ] { } ( ) ~ ^_ = ; : ,".Replace(" ", @"\");
        return Regex.Match(password, @"^[" + validString + "]{6,}$").Success;
    }

    /// <summary>
    /// Maps a stored colour name to its constant: Blue, Yellow and Green have separate arrow and
    /// square shades, White, Red and Magenta share one, and any unknown name falls back to green.
    /// </summary>
    public static Color GetColorFromString(string colorName, bool isArrow)
    {
        switch (colorName)
        {
            case "White":
                return ValueConstants.COLOR_WHITE;
            case "Blue":
                return isArrow ? ValueConstants.ARROW_COLOR_BLUE : ValueConstants.SQUARE_COLOR_BLUE;
            case "Yellow":
                return isArrow ? ValueConstants.ARROW_COLOR_YELLOW : ValueConstants.SQUARE_COLOR_YELLOW;
            case "Red":
                return ValueConstants.COLOR_RED;
            case "Magenta":
                return ValueConstants.COLOR_MAGENTA;
            default:
                return isArrow ? ValueConstants.ARROW_COLOR_GREEN : ValueConstants.SQUARE_COLOR_GREEN;
        }
    }
    /// <summary>
    /// Reverse of GetColorFromString. Rebuilding the colour from r, g and b sets alpha to 1, so a
    /// constant only matches if its own alpha is 1; anything unmatched is reported as "Green".
    /// </summary>
    public static string GetColorName(Color currentColor)
    {
        Color colorWithoutAlpha = new Color(currentColor.r, currentColor.g, currentColor.b);
        if (colorWithoutAlpha.Equals(ValueConstants.COLOR_WHITE))
        {
            return "White";
        }
        else if (colorWithoutAlpha.Equals(ValueConstants.ARROW_COLOR_BLUE) || colorWithoutAlpha.Equals(ValueConstants.SQUARE_COLOR_BLUE))
        {
            return "Blue";
        }
        else if (colorWithoutAlpha.Equals(ValueConstants.ARROW_COLOR_YELLOW) || colorWithoutAlpha.Equals(ValueConstants.SQUARE_COLOR_YELLOW))
        {
            return "Yellow";
        }
        else if (colorWithoutAlpha.Equals(ValueConstants.COLOR_RED))
        {
            return "Red";
        }
        else if (colorWithoutAlpha.Equals(ValueConstants.COLOR_MAGENTA))
        {
            return "Magenta";
        }
        else
        {
            return "Green";
        }
    }
    /// <summary>
    /// Turns epoch milliseconds into a 12-hour time and prefixes the date when the shifted time is
    /// more than 86,400,000 ms behind DateTime.Now (ticks divided by 10,000 give milliseconds);
    /// zero or negative input gives "".
    /// </summary>
    public static string GetDateFormat(long receivedTimeTick)
    {
        if (receivedTimeTick <= 0)
        {
            return "";
        }
        DateTime lastMessageTime = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddMilliseconds(receivedTimeTick);
        //Add +5:30 hrs for IST timezone (as the receivedTimeTick is in UTC timezone)
        lastMessageTime = lastMessageTime.AddHours(5.5);
        string dateText = lastMessageTime.ToString("hh:mm tt");
        if ((DateTime.Now.Ticks - lastMessageTime.Ticks) / 10000 > 24 * 3600 * 1000)
        {
            dateText = lastMessageTime.ToString("dd-MMM-yyyy") + " " + dateText;
        }
        return dateText;
    }
    /// <summary>
    /// Same conversion as GetDateFormat, with seconds and milliseconds removed so the result sits
    /// on a whole minute; zero or negative input gives the current local time.
    /// </summary>
    public static DateTime GetDateTime(long receivedTimeTick)
    {
        if (receivedTimeTick <= 0)
        {
            return DateTime.Now;
        }
        DateTime lastMessageTime = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddMilliseconds(receivedTimeTick);
        //Add +5:30 hrs for IST timezone (as the receivedTimeTick is in UTC timezone)
        lastMessageTime = lastMessageTime.AddHours(5.5);
        lastMessageTime = lastMessageTime.AddSeconds(-lastMessageTime.Second);
        lastMessageTime = lastMessageTime.AddMilliseconds(-lastMessageTime.Millisecond);
        return lastMessageTime;
    }
    /// <summary>
    /// Builds a time-control label from milliseconds. Sub-variation 5 shows whole days; otherwise
    /// whole minutes, followed by " | " and the increment in seconds when it is positive. 600,000
    /// and 5,000 give "10m | 5s" in short form and "10 mins | 5 secs" in long form; with no
    /// increment it is "10 mins".
    /// </summary>
    public static string GetGameTimeDisplay(long duration, long increment, int gameSubVariation, bool shortTimeForm = true)
    {
        string timeText = "";
        if (gameSubVariation == 5)  //Correspondence
        {
            duration = duration / 1000 / (24 * 60 * 60);
            timeText = duration + " Day" + (duration > 1 ? "s" : "");
        }
        else
        {
            duration = duration / 1000 / 60;
            timeText = duration + "";
            string minText = " min" + (duration > 1 ? "s" : "");
            string moveSec = "";
            if (increment > 0)
            {
                string secText = " secs";
                if (shortTimeForm)
                {
                    minText = "m";
                    secText = "s";
                }
                moveSec = " | " + ((increment / 1000) + "") + secText;
            }

            timeText = timeText + minText + moveSec;
        }
        return timeText;
    }
    /// <summary>
    /// Variant without increment that splits the duration into minutes and leftover seconds: 90,000
    /// ms gives "1 m  30 s" in short form and "1 min  30 secs" otherwise, and whole minutes show no
    /// seconds part.
    /// </summary>
    public static string GetGameTimeDisplay(long duration, int gameSubVariation, bool shortTimeForm)
    {
        string timeText = "";
        if (gameSubVariation == 5)  //Correspondence
        {
            duration = duration / 1000 / (24 * 60 * 60);
            timeText = duration + " Day" + (duration > 1 ? "s" : "");
        }
        else
        {
            long minute = duration / 1000 / 60;
            long second = (duration / 1000) % 60;

            string minText = " min" + (minute > 1 ? "s" : "");
            string moveSec = "";
            if (second > 0)
            {
                string secText = " secs";
                if (shortTimeForm)
                {
                    minText = " m";
                    secText = " s";
                }
                moveSec = "  " + ((second) + "") + secText;


            }
        
            timeText = minute + minText + moveSec;
        }
        return timeText;
    }
    /// <summary>
    /// Breaks milliseconds into days, hours, minutes and seconds, writing only non-zero parts in
    /// that order, joined by ":" in short form, " : " in long form or a space when colonDelimiter
    /// is false. 3,725,000 ms gives "1h:2m:5s" short and "1 hr : 2 mins : 5 secs" long; zero gives
    /// "".
    /// </summary>
    public static string GetTimeDisplay(long duration, bool shortTimeForm = false, bool showSeconds = true, bool colonDelimiter = true, bool roundOffToMinutes = false)
    {
        string timeText = "";
        // Rounds to the nearest whole minute before dividing, so 89,000 becomes 60,000 and 90,000
        // becomes 120,000, and switches seconds off.
        if (roundOffToMinutes) { duration = (duration + 30000) / 60000 * 60000; showSeconds = false; }
        duration = duration / 1000;
        if (duration >= 24 * 60 * 60)    //Total Day
        {
            int totalDays = (int) (duration / (24 * 60 * 60));
            duration %= 24 * 60 * 60;
            if (shortTimeForm)
            {
                timeText = totalDays + "D";
            }
            else
            {
                timeText = totalDays + " Day" + (totalDays > 1 ? "s" : "");
            }
        }
        if (duration >= 3600)   //Calculate Hour
        {
            if (timeText.Length > 0)
        {
            timeText += colonDelimiter ? (shortTimeForm ? ":" : " : ") : " ";
        }

            int totalHours = (int) (duration / (60 * 60));
            duration %= (60 * 60);

            if (shortTimeForm)
            {
                timeText += (totalHours + "h");
            }
            else
            {
                timeText += (totalHours + " hr" + (totalHours > 1 ? "s" : ""));
                
            }
            
        }
        if (duration >= 60)     //Total Mins
        {
            if (timeText.Length > 0)
            {
                timeText += colonDelimiter ? (shortTimeForm ? ":" : " : ") : " ";
            }
            int minute = (int) (duration / 60);
            duration %= 60;

            if (shortTimeForm)
            {
                timeText += (minute + "m");
            }
            else
            {
                timeText += (minute + " min" + (minute > 1 ? "s" : ""));
            }
            
        }
        // Seconds appear only when at least one remains after the larger units are taken out.
        if (showSeconds)
        {
            if (duration >= 1)    //Only Sec
            {
                if (timeText.Length > 0)
                {
                    timeText += colonDelimiter ? (shortTimeForm ? ":" : " : ") : " ";
                }
                if (shortTimeForm)
                {
                    timeText += (duration + "s");
                }
                else
                {
                    timeText += (duration + " sec" + (duration > 1 ? "s" : ""));
                }
               
            }
        }

        return timeText;
    }
    /// <summary>
    /// Always two zero-padded parts, hours and minutes, such as "01h 05m" for 3,900,000 ms; seconds
    /// are dropped and hours are not folded into days, so 90,000,000 ms gives "25h 00m".
    /// </summary>
    public static string GetTimeDisplayInHoursAndMins(long duration)
    {
        duration = duration / 1000;
        string timeText;
        if (duration >= 3600)   //Calculate Hour
        {
            int totalHours = (int)(duration / (60 * 60));
            duration %= (60 * 60);
            timeText = ((totalHours > 9 ? "" : "0") + totalHours + "h");
            
        }
        else
        {
            timeText = "00h";
        }
        timeText += " ";
        if (duration >= 60)     //Total Mins
        {
            int minute = (int)(duration / 60);
            timeText += ((minute > 9 ? "" : "0") + minute + "m");
        }
        else
        {
            timeText += "00m";
        }
        return timeText;
    }

    /// <summary>
    /// Zero-padded minutes and seconds, so 125,000 ms gives "02m 05s"; minutes are not folded into
    /// hours. With showEmptyMins false, anything under a minute drops the minutes part, so 5,000 ms
    /// gives "05s".
    /// </summary>
    public static string GetTimeDisplayInMinsAndSecs(long duration, bool showEmptyMins = true)
    {
        duration = duration / 1000;
        string timeText;
        if (duration >= 60)     //Total Mins
        {
            int minute = (int)(duration / 60);
            duration %= 60;
            timeText = ((minute > 9 ? "" : "0") + minute + "m");
        }
        else
        {
            timeText = "00m";
        }
        if (!showEmptyMins && "00m".Equals(timeText))
        {
            timeText = "";
        }
        else
        {
            timeText += " ";
        }

        if (duration >= 1)    //Only Sec
        {
            timeText += ((duration > 9 ? "" : "0") + duration + "s");

        }
        else
        {
            timeText += "00s";
        }

        return timeText;
    }

    /// <summary>
    /// Next start slot counted from the current local time.
    /// </summary>
    public static DateTime GetNearestDateTime(int interval = 5, int minTimeSpan = 3)
    {
        return GetNearestDateTime(DateTime.Now, interval, minTimeSpan);
    }
    /// <summary>
    /// Epoch-millisecond form: GetDateTime adds 5.5 hours and that shift is taken off again here,
    /// so the slot is computed on the UTC clock; the UTC kind makes DateTimeOffset use a zero
    /// offset when converting back.
    /// </summary>
    public static long GetNearestDateTime(long startTime, int interval = 5, int minTimeSpan = 3)
    {
        DateTime nearestStartTime = GetNearestDateTime(GetDateTime(startTime).AddHours(-5.5), interval, minTimeSpan);

        DateTimeOffset dateTimeOffset = new DateTimeOffset(nearestStartTime);
        return dateTimeOffset.ToUnixTimeMilliseconds();
    }
    /// <summary>
    /// Drops seconds, then moves forward to the next minute that is a multiple of interval and at
    /// least minTimeSpan + 1 minutes ahead. With interval 5 and minTimeSpan 3, 10:07 gives (7+3)%5
    /// = 0, adds 8 and returns 10:15; 10:08 gives 1, adds 7 and also returns 10:15. The gap always
    /// lies between minTimeSpan + 1 and minTimeSpan + interval minutes.
    /// </summary>
    public static DateTime GetNearestDateTime(DateTime startTime, int interval, int minTimeSpan)
    {
        startTime = startTime.AddSeconds(-startTime.Second);
        startTime = startTime.AddMilliseconds(-startTime.Millisecond);
        int remainder = (startTime.Minute + minTimeSpan) % interval;
        int addMinute = (interval - remainder) + minTimeSpan;

        return startTime.AddMinutes(addMinute);
    }

    /// <summary>
    /// Seeds the schedule with startDate, then fills in the remaining rounds.
    /// </summary>
    public static List<long> GenerateRoundTimings(long startDate, long duration, long increment, int numberOfRounds, int nearestRoundStart, int minGapBetweenRounds)
    {
        List<long> roundTimeList = new List<long>
        {
            startDate
        };
        GenerateRoundTimings(roundTimeList, duration, increment, numberOfRounds, nearestRoundStart, minGapBetweenRounds);
        return roundTimeList;
    }

    /// <summary>
    /// Appends start times until the list holds numberOfRounds entries, each placed roundDuration
    /// after the previous start and then snapped forward by GetNearestDateTime. The list must
    /// already hold at least one start, entries already present are kept, and nothing is added when
    /// it is already full.
    /// </summary>
    public static void GenerateRoundTimings(List<long> roundTimeList, long duration, long increment, int numberOfRounds, int nearestRoundStart, int minGapBetweenRounds = 3)
    {
        // Duration 600,000 and increment 5,000 give (600,000 + 300,000) × 2 = 1,800,000 ms between
        // consecutive starts before snapping.
        long roundDuration = (duration + increment * 60) * 2;

        for (int i = roundTimeList.Count; i < numberOfRounds; i++)
        {

            long startTime = Utilities.GetNearestDateTime(roundTimeList[i - 1] + roundDuration, nearestRoundStart, minGapBetweenRounds);
            roundTimeList.Add(startTime);
        }
    }

    /// <summary>
    /// Describes each category as name, round count and prize count, the prize count summing
    /// prizeList sizes over every prize group with the same categoryID. With new lines each
    /// category is one line like "Open, 7 Rds, 3 Prizes"; inline each is wrapped, as in "(Open, 7
    /// Rds, 3 Prizes), (Junior, 1 Rd, 1 Prize)". A count of 0 prints in singular form.
    /// </summary>
    public static string GetCategoryRoundsNameDisplay(List<TournamentCategory> categoryList, List<PrizeCategory> prizeCategoryList, bool withNewLine = true)
    {
        string categoryNames = withNewLine ? "" : "(";
        bool isFirstCategory = true;
        foreach (TournamentCategory tournamentCategory in categoryList)
        {
            int prizeCount = 0;
            foreach (PrizeCategory prizeCategory in prizeCategoryList)
            {
                if (prizeCategory.categoryID == tournamentCategory.categoryID)
                {
                    prizeCount += prizeCategory.prizeList.Count;
                }
            }
            if (!isFirstCategory)
            {
                categoryNames += withNewLine ? "\n" : ", (";
            }
            categoryNames += tournamentCategory.categoryName + ", ";
            categoryNames += tournamentCategory.totalRounds + " Rd" + (tournamentCategory.totalRounds > 1 ? "s" : "") + ", ";
            categoryNames += prizeCount + " Prize" + (prizeCount > 1 ? "s" : "");
            if (!withNewLine)
            {
                categoryNames += ")";
            }
            isFirstCategory = false;
        }
        return categoryNames;

    }
    /// <summary>
    /// The result time follows the last round by the same spacing GenerateRoundTimings uses and is
    /// snapped to the next slot; the list must not be empty.
    /// </summary>
    public static long GetResultDate(List<long> roundTimeList, long duration, long increment, int nearestRoundStart, int minGapBetweenRounds = 3)
    {
        long roundDuration = (duration + increment * 60) * 2;
        return GetNearestDateTime(roundTimeList[roundTimeList.Count - 1] + roundDuration, nearestRoundStart, minGapBetweenRounds);
    }

    /// <summary>
    /// True when the signed-in player is on either team of the game.
    /// </summary>
    public static bool AmIPartOfTheGame(BaseGameLink gameLink)
    {
        return AmIPartOfTheGame(gameLink.teamAPlayers, gameLink.teamBPlayers);
    }
    public static bool AmIPartOfTheGame<T>(List<T> teamAPlayers, List<T> teamBPlayers) where T : BasePlayer
    {

        if (AmIPartOfTheTeam(teamAPlayers))
        {
            return true;
        }
        if (AmIPartOfTheTeam(teamBPlayers))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Uses the signed-in player's id from PlayerInfo.
    /// </summary>
    public static bool AmIPartOfTheTeam<T>(List<T>  playerData) where T : BasePlayer
    {
        return AmIPartOfTheTeam(playerData, PlayerInfo.Instance.playerId);
    }

    /// <summary>
    /// Linear scan by playerId; an empty list gives false.
    /// </summary>
    public static bool AmIPartOfTheTeam<T>(List<T> playerList, long playerId) where T : BasePlayer
    { 
        for (int i = 0, count = playerList.Count; i < count; i++)
        {
            if (playerList[i].playerId == playerId)
            {
                return true;
            }
        }
        return false; 
    }

    /// <summary>
    /// Milliseconds elapsed since a tick count stored under localStoreName; ticks are 100 ns, so
    /// dividing by 10,000 gives milliseconds.
    /// </summary>
    public static long GetTimeDifference(string localStoreName)
    {
        long offlineTickDifference = LocalStorageUtils.getLongValue(localStoreName);
        return (DateTime.Now.Ticks - offlineTickDifference) / 10000;
    }

    /// <summary>
    /// Countdown text from milliseconds. At or below zero it is "00:00" or "00:00:00". When
    /// showFullCountdown is true or the time is within THREE_HOURS_IN_SEC it is a clock, "01:02:05"
    /// for 3,725,000 ms, with the hour part dropped when hideZero is set and hours are 0. Longer
    /// times up to TWENTY_FOUR_HOURS_IN_SEC become whole hours rounded up, and anything beyond
    /// becomes whole days rounded up.
    /// </summary>
    public static string GetLeftOverTimeDisplay(long countdownTimeInMilli, bool showFullCountdown = true, bool hideZero = false, bool showHours = true)
    {
        string ret = "";
        long countdownInSec = countdownTimeInMilli / 1000;
        if (countdownInSec <= 0)
        {
            ret = (hideZero || !showHours) ? "00:00" : "00:00:00";
        }
        else if (showFullCountdown || (countdownInSec <= ValueConstants.THREE_HOURS_IN_SEC))
        {
            // Without hours, minutes are not capped at 59, so 3,725 s shows "62:05".
            if (!showHours)
            {
                int mins = (int)(countdownInSec / 60);
                int secs = (int)(countdownInSec % 60);
                string minText = (mins < 10 ? "0" : "") + mins;
                string secText = (secs < 10 ? "0" : "") + secs;
                ret = (minText) + ":" + (secText);
            }
            else
            {
                int hour = (int)(countdownInSec / 3600);
                int pendingTime = (int)(countdownInSec % 3600);
                int mins = pendingTime / 60;
                int secs = pendingTime % 60;
                string hourText = (hour < 10 ? "0" : "") + hour;
                string minText = (mins < 10 ? "0" : "") + mins;
                string secText = (secs < 10 ? "0" : "") + secs;
                ret = ((hour == 0 && hideZero) ? "" : hourText + ":") + (minText) + ":" + (secText);
            }
        }
        else if (countdownInSec <= ValueConstants.TWENTY_FOUR_HOURS_IN_SEC)
        {
            int hour = (int)(countdownInSec / 3600);
            // Comparing the float quotient with its truncated value rounds any leftover up, so
            // 15,000 s, 4.17 hours, shows "5 hours".
            if ((countdownInSec / 3600f) > hour)
            {
                ++hour;
            }
            ret = hour + " hours";
        }
        else
        {

            int day = (int)(countdownInSec / ValueConstants.TWENTY_FOUR_HOURS_IN_SEC);
            if ((countdownInSec / (float)ValueConstants.TWENTY_FOUR_HOURS_IN_SEC) > day)
            {
                ++day;
            }
            ret = day + " days";
        }
        return ret;
    }

    /// <summary>
    /// Fetches the single support popup on layer 2 and sets its subject before showing it, so it
    /// opens already filled in.
    /// </summary>
    public static void SendSupportMail(string subject = "")
    {
        SupportPopup supportPopup = PrefabHandler.Instance.getSingleTonPrefabs<SupportPopup>(PopupLayer.Instance.Layer2);
        supportPopup.SetData(subject);
        supportPopup.showPopup();
    }

    /// <summary>
    /// Reads a "yyyy-MM-dd HH:mm:ss.f" style string and returns the MONTH_LIST entry for the month
    /// followed by the day as written, leading zero included. showYear 1 always appends ", yyyy", 2
    /// appends it only when the year differs from today's, and any other value never does.
    /// </summary>
    public static string ConvertJavaDateToReadableDate(string currentDate, int showYear = 0)
    {
        string[] dateParts = currentDate.Split(' ')[0].Split('-');
        string readableDate = ValueConstants.MONTH_LIST[int.Parse(dateParts[1]) - 1] + " " + dateParts[2];
        if (showYear == 1 || (showYear == 2 && int.Parse(dateParts[0]) != DateTime.Today.Year))
        {
            readableDate += ", " + dateParts[0];
        }
        return readableDate;
    }

    /// <summary>
    /// Parses the same format into a DateTime of unspecified kind, dropping the fraction after '.';
    /// the input must hold both a date and a time separated by a space, and null or empty input
    /// gives the current time.
    /// </summary>
    public static DateTime ConvertJavaDateToDateTime(string currentDate)
    {
        if (currentDate != null && currentDate.Length > 0)
        {
            string[] dateParts = currentDate.Split(' ')[0].Split('-');
            string[] timeParts = currentDate.Split(' ')[1].Split('.')[0].Split(':');
            return new DateTime(int.Parse(dateParts[0]), int.Parse(dateParts[1]), int.Parse(dateParts[2]), int.Parse(timeParts[0]), int.Parse(timeParts[1]), int.Parse(timeParts[2]));
        }
        return DateTime.Now;
    }

    /// <summary>
    /// Chains the parser and the epoch conversion, so null or empty input yields the current time
    /// in milliseconds.
    /// </summary>
    public static long ConvertJavaDateToMilliseconds(string currentDate)
    {
        return ConvertDateTimeToMilliseconds(ConvertJavaDateToDateTime(currentDate));
    }

    /// <summary>
    /// DateTimeOffset takes its offset from the value's kind: local and unspecified values use the
    /// device's zone offset, UTC values a zero offset, and the result is epoch milliseconds.
    /// </summary>
    public static long ConvertDateTimeToMilliseconds(DateTime dateTime)
    {
        DateTimeOffset dateTimeOffset = new DateTimeOffset(dateTime);
        return dateTimeOffset.ToUnixTimeMilliseconds();
    }

    /// <summary>
    /// Writes the format the parsers read, "yyyy-MM-dd HH:mm:ss.0", with two-digit month, day,
    /// hour, minute and second; the fraction is always ".0" and the year is not padded.
    /// </summary>
    public static string ConvertDateToJavaDate(DateTime date)
    {
        string day = (date.Day > 9 ? "" : "0") + date.Day;
        string month = (date.Month > 9 ? "" : "0") + date.Month;
        string hour = (date.Hour > 9 ? "" : "0") + date.Hour;
        string minute = (date.Minute > 9 ? "" : "0") + date.Minute;
        string second = (date.Second > 9 ? "" : "0") + date.Second;
        return date.Year + "-" + month + "-" + day + " " + hour + ":" + minute + ":" + second + ".0";
    }

    /// <summary>
    /// Groups digits in the Indian style: the last three first, then pairs, so 12345678 becomes
    /// "1,23,45,678" and 1234 becomes "1,234". The ₹ prefix is added only when requested and
    /// GlobalData.Instance.IsGooglePlayBuild is false.
    /// </summary>
    public static string GetRupeeDisplay(int amount, bool rupeeSymbol = false)
    {
        char[] digits = (amount + "").ToCharArray();
        string amountText = "";
        int digitLength = digits.Length;
        int groupSize = 3;
        int groupCount = 0;
        for (int i = digitLength - 1; i >= 0; i--)
        {
            if (groupCount == groupSize)
            {
                groupCount = 0;
                groupSize = 2;
                amountText = "," + amountText;
            }
            groupCount++;
            amountText = digits[i] + amountText;
        }
        if (rupeeSymbol)
        {
            return (GlobalData.Instance.IsGooglePlayBuild ? "" : "₹ ") + amountText;
        }
        return amountText;
    }

    /// <summary>
    /// Round-trips the string at whole-minute precision: the parser already drops the fraction and
    /// the seconds are zeroed here before formatting again.
    /// </summary>
    public static string RemoveSecondsAndMilliseconds(string javaDate)
    {
        DateTime dateTime = ConvertJavaDateToDateTime(javaDate);
        dateTime = dateTime.AddMilliseconds(-dateTime.Millisecond);
        dateTime = dateTime.AddSeconds(-dateTime.Second);
        return ConvertDateToJavaDate(dateTime);
    }

    /// <summary>
    /// GetDateTime adds 5.5 hours and truncates to the minute, and subtracting 5.5 hours restores
    /// UTC, so 90,500 ms comes back as 60,000.
    /// </summary>
    public static long RemoveSecondsAndMilliseconds(long timeInMilli)
    {
        return new DateTimeOffset(GetDateTime(timeInMilli).AddHours(-5.5)).ToUnixTimeMilliseconds();
    }

    /// <summary>
    /// Reads through the SimpleFileBrowser helper, which the gallery upload below also uses for
    /// picking files.
    /// </summary>
    public static string ReadFileAsString(string path)
    {
        return FileBrowserHelpers.ReadTextFromFile(path);
    }
    /// <summary>
    /// Turns backslashes into '/', creates every missing folder up to the last '/', then writes the
    /// text, replacing any existing file; the path needs at least one separator so a parent folder
    /// can be cut off.
    /// </summary>
    public static string SaveFileLocally(string fileData, string filePath)
    {
        filePath = filePath.Replace('\\', '/');
        Directory.CreateDirectory(filePath.Substring(0, filePath.LastIndexOf("/", StringComparison.Ordinal)));

        File.WriteAllText(filePath, fileData);
        return filePath;
    }
    /// <summary>
    /// Byte form of the method above with the same path handling and the same need for a separator.
    /// </summary>
    public static string SaveFileLocally(byte[] fileData, string filePath)
    {
        filePath = filePath.Replace('\\', '/');
        Directory.CreateDirectory(filePath.Substring(0, filePath.LastIndexOf("/", StringComparison.Ordinal)));

        File.WriteAllBytes(filePath, fileData);
        return filePath;
    }

    /// <summary>
    /// Keeps only the last two segments of the given path, so ".../avatars/p1.png" is saved as
    /// persistentDataPath/avatars/p1.png; GetImageFromLocalFile maps a path to the same place when
    /// reading back, so the path needs at least two segments.
    /// </summary>
    public static string SaveFileInPersistent(byte[] fileData, string imagePath)
    {
        imagePath = imagePath.Replace('\\', '/');
        string[] imageUrlParts = imagePath.Split('/');
        string parentFolderPath = Application.persistentDataPath + "/" + imageUrlParts[imageUrlParts.Length - 2];
        string filePath = parentFolderPath + "/" + imageUrlParts[imageUrlParts.Length - 1];

        Directory.CreateDirectory(parentFolderPath);
        File.WriteAllBytes(filePath, fileData);
        return filePath;
    }

    /// <summary>
    /// Returns 28 to 31 for months 1 to 12 and 0 for anything else. February gets 29 days when the
    /// year is divisible by 4 and either not by 100 or also by 400; a year divisible by 100 but not
    /// by 400 gets 28.
    /// </summary>
    public static int GetDaysInMonth(int month, int year)
    {
        int numDays;
        switch (month)
        {
            case 1:
            case 3:
            case 5:
            case 7:
            case 8:
            case 10:
            case 12:
                numDays = 31;
                break;
            case 4:
            case 6:
            case 9:
            case 11:
                numDays = 30;
                break;
            case 2:
                if (((year % 400 == 0) || (year % 100 != 0)) && (year % 4 == 0))
                {
                    numDays = 29;
                }
                else
                {
                    numDays = 28;
                }
                break;
            default:
                numDays = 0;
                break;
        }

        return numDays;
    }

    /// <summary>
    /// Copies the shared player fields into the lobby type; fide is copied into a new list, so it
    /// must not be null and the two objects never share that list.
    /// </summary>
    public static PlayerGameLobby ConvertPlayer(PlayerGame playerGame)
    {
        return new PlayerGameLobby
        {
            appNo = playerGame.appNo,
            playerId = playerGame.playerId,
            name = playerGame.name,
            rating = playerGame.rating,
            isCoach = playerGame.isCoach,
            fbId = playerGame.fbId,
            profilePicType = playerGame.profilePicType,
            sessionId = playerGame.sessionId,
            fide = new List<int>(playerGame.fide)
        };

    }
    /// <summary>
    /// Inverse of the converter above over the same fields, again copying fide into a new list.
    /// </summary>
    public static PlayerGame ConvertPlayer(PlayerGameLobby playerGameLobby)
    {
        return new PlayerGame
        {
            appNo = playerGameLobby.appNo,
            playerId = playerGameLobby.playerId,
            name = playerGameLobby.name,
            rating = playerGameLobby.rating,
            isCoach = playerGameLobby.isCoach,
            fbId = playerGameLobby.fbId,
            profilePicType = playerGameLobby.profilePicType,
            sessionId = playerGameLobby.sessionId,
            fide = new List<int>(playerGameLobby.fide)

        };
    }

    /// <summary>
    /// Drops the last character of the node path, so "abc" gives "ab"; null and paths of length 0
    /// or 1 give "".
    /// </summary>
    public static string GetParentPath(string nodePath)
    {
        string parentPath = "";
        if (nodePath != null && nodePath.Length > 1)
        {
            //.........b/c2 (len = 6)
            parentPath = nodePath.Substring(0, nodePath.Length - 1);
        }
        return parentPath;
    }

    /// <summary>
    /// Counts wrong attempts by question type. For IdentifyChessmen each attempt adds one per
    /// non-empty field among moveNames, moveNotations and variationName, so an attempt with two
    /// filled fields counts 2. For RelativeValueOfChessmen only the first two fields count, plus
    /// extras from the first submitted answer; every other type counts one per attempt.
    /// </summary>
    public static int GetTotalWrongAttempts<T>(List<T> wrongAttempts, List<T> submittedAnswerList, MessageDataConstants.CourseQuestionType questionType) where T : BasePuzzleVariation
    {
        int totalWrongAttempts = 0;
        int listCount = wrongAttempts.Count;
        if (questionType == MessageDataConstants.CourseQuestionType.IdentifyChessmen)
        {
            for (int i = 0; i < listCount; i++)
            {
                if (wrongAttempts[i].moveNames != null && wrongAttempts[i].moveNames.Length > 0)
                {
                    ++totalWrongAttempts;
                }
                if (wrongAttempts[i].moveNotations != null && wrongAttempts[i].moveNotations.Length > 0)
                {
                    ++totalWrongAttempts;
                }
                if (wrongAttempts[i].variationName != null && wrongAttempts[i].variationName.Length > 0)
                {
                    ++totalWrongAttempts;
                }
            }
        }
        else if (questionType == MessageDataConstants.CourseQuestionType.RelativeValueOfChessmen)
        {
            for (int i = 0; i < listCount; i++)
            {
                if (wrongAttempts[i].moveNames != null && wrongAttempts[i].moveNames.Length > 0)
                {
                    ++totalWrongAttempts;
                }
                if (wrongAttempts[i].moveNotations != null && wrongAttempts[i].moveNotations.Length > 0)
                {
                    ++totalWrongAttempts;
                }
            }
            // A submitted answer with invalidMoveNo above 0 whose text is a strict,
            // case-insensitive start of the correct text adds one per field: correct "QRB" with
            // submitted "QR" adds one. The correct answers are read only while the active
            // controller is GameTableController.
            if (submittedAnswerList.Count > 0)
            {
                BasePuzzleVariation basePuzzle = submittedAnswerList[0];
                List<CourseAnswerVariation> correctAnswerList = BaseController.Instance is GameTableController ? GameTableController.Instance.CorrectAnswerList : null;
                if (basePuzzle.invalidMoveNo > 0 && correctAnswerList != null && correctAnswerList.Count > 0)
                {
                    BasePuzzleVariation correctAnswer = correctAnswerList[0];
                    if (!correctAnswer.moveNames.Equals(basePuzzle.moveNames) && correctAnswer.moveNames.IndexOf(basePuzzle.moveNames, StringComparison.CurrentCultureIgnoreCase) == 0)         //If moveNames contains answer as it is , its a correct answer
                    {
                        ++totalWrongAttempts;
                    }
                    if (!correctAnswer.moveNotations.Equals(basePuzzle.moveNotations) && correctAnswer.moveNotations.IndexOf(basePuzzle.moveNotations, StringComparison.CurrentCultureIgnoreCase) == 0)//If moveNotations contains answer as it is , its a correct answer
                    {
                        ++totalWrongAttempts;
                    }
                }
            }
        }
        else
        {
            totalWrongAttempts = wrongAttempts.Count;
        }
        return totalWrongAttempts;
    }


    /// <summary>
    /// Gzips the UTF-8 bytes and returns them as Base64; null or whitespace-only input gives "".
    /// The inner using disposes the GZipStream before ToArray, which writes the gzip trailer;
    /// ToArray still works on the MemoryStream it closes.
    /// </summary>
    public static string CompressString(string value)
    {
        if (value != null && value.Trim().Length > 0)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(value);
            using (MemoryStream memoryOutputStream = new MemoryStream())
            {
                using (GZipStream compressStream = new GZipStream(memoryOutputStream, CompressionMode.Compress))
                    compressStream.Write(bytes, 0, bytes.Length);

                return Convert.ToBase64String(memoryOutputStream.ToArray());
            }
        }
        return "";
    }

    /// <summary>
    /// Reverse of CompressString; null or blank input gives "", and input that is not Base64 or not
    /// gzip is logged and also gives "" instead of throwing.
    /// </summary>
    public static string DecompressString(string value)
    {
        try
        {
            if (value != null && value.Trim().Length > 0)
            {
                using (MemoryStream inputStream = new MemoryStream(Convert.FromBase64String(value)))
                {
                    using (GZipStream decompressStream = new GZipStream(inputStream, CompressionMode.Decompress))
                    {
                        using (StreamReader reader = new StreamReader(decompressStream, Encoding.UTF8))
                        {
                            return reader.ReadToEnd();
                        }
                    }
                }

            }
        }
        catch(Exception e)
        {
            Debug.LogError("IGNORE : " + e.Message);
        }
        return "";
    }

    /// <summary>
    /// Opens the save prompt with the PGN text and shows a confirmation toast when the prompt calls
    /// back; the path passed to the callback is not used.
    /// </summary>
    public static void OnExportPGNClick(string fileName, string pgnData)
    {
        UtilsLayer.Instance.ShowSaveFilePrompt(fileName, pgnData, path =>
        {
            Toast.Instance.ShowToast("PGN file exported successfully.", 2f, Toast.DisplayPosition.Bottom);
        });
    }
    /// <summary>
    /// Passes both lists unchanged to the multi-file prompt and shows a single toast from its
    /// callback.
    /// </summary>
    public static void OnExportPGNClick(List<string> fileNameList, List<string> pgnDataList)
    {
        UtilsLayer.Instance.ShowSaveFilePrompt(fileNameList, pgnDataList, path =>
        {
            Toast.Instance.ShowToast("PGN files exported successfully.", 2f, Toast.DisplayPosition.Bottom);
        });
    }

    /// <summary>
    /// Maps the numeric game type to a short team-size label; values outside the four listed enum
    /// cases give "".
    /// </summary>
    public static string GetTypeOfGame(int gameType)
    {
        string typeString = "";
        switch ((MessageDataConstants.GameType)gameType)
        {
            case MessageDataConstants.GameType.OneVsOne:
                typeString = "1v1";
                break;
            case MessageDataConstants.GameType.OneVsTeam:
                typeString = "1v4";
                break;
            case MessageDataConstants.GameType.TeamVsOne:
                typeString = "4v1";
                break;
            case MessageDataConstants.GameType.TeamVsTeam:
                typeString = "4v4";
                break;

        }

        return typeString;

    }

    /// <summary>
    /// Looks for the file under persistentDataPath using the last two segments of imagePath,
    /// matching SaveFileInPersistent, and decodes it into a new texture whose 2x2 size is replaced
    /// by the image's own on load. Returns null when the file is missing; only '/' separators are
    /// split here.
    /// </summary>
    public static Texture2D GetImageFromLocalFile(string imagePath)
    {
        string[] imageUrlParts = imagePath.Split('/');
        string innerFilePath = imageUrlParts[imageUrlParts.Length - 2] + "/" + imageUrlParts[imageUrlParts.Length - 1];
        innerFilePath = Application.persistentDataPath + "/" + innerFilePath;
        if (File.Exists(innerFilePath))
        {
            var data = File.ReadAllBytes(innerFilePath);
            Texture2D uploadedImage = new Texture2D(2, 2);
            ImageConversion.LoadImage(uploadedImage, data);
            return uploadedImage;
        }
        return null;
    }

    /// <summary>
    /// Returns {minutes, seconds} from the first timeList entry for the matching question type and
    /// difficulty; difficultyLevel is used as a 1-based index into the stored difficulty names
    /// compared with qDifficulty. With no stored score settings the result is {2, 0}; with settings
    /// but no match it is {0, 0}. Only the first entry for qType is examined.
    /// </summary>
    public static int[] GetSolveTime(int qType, string qDifficulty)
    {
        ABFeatures abSetting = GlobalData.Instance.GetStoredSocketMessage<ABFeatures>();
        CourseScoreCalculation courseScoreCalculation = GlobalData.Instance.GetStoredSocketMessage<CourseScoreCalculation>();

        int[] scoreTime = new int[2];
        if (courseScoreCalculation == null)
        {
            scoreTime[0] = 2;
            scoreTime[1] = 0;
        }
        else
        {
            int courseCalculationCount = courseScoreCalculation.scoreCalculationList.Count;
            for (int i = 0; i < courseCalculationCount; i++)
            {
                if (courseScoreCalculation.scoreCalculationList[i].questionType == qType)
                {
                    foreach (PuzzleRatingCalculation mScore in courseScoreCalculation.scoreCalculationList[i].scoreCalculation)
                    {
                        if (qDifficulty.Equals(abSetting.puzzleDifficultyLevel[mScore.difficultyLevel - 1]))
                        {
                            scoreTime[0] = (int)(mScore.timeList[0] / (ValueConstants.SECS_IN_MILLI * 60));
                            scoreTime[1] = (int)((mScore.timeList[0] / ValueConstants.SECS_IN_MILLI) % 60);
                            break;
                        }
                    }
                    break;
                }
            }
        }
        return scoreTime;
    }
    /// <summary>
    /// Numeric-difficulty form that returns whole seconds from the first timeList entry; it gives 0
    /// when nothing matches or when an exception is caught and logged.
    /// </summary>
    public static int GetSolveTime(int qType, int qDifficulty)
    {
        CourseScoreCalculation su = GlobalData.Instance.GetStoredSocketMessage<CourseScoreCalculation>();
        int solveTime_S = 0;
        try
        {
            if (su != null && su.scoreCalculationList != null)
            {
                int scoreCalCount = su.scoreCalculationList.Count;
                for (int i = 0; i < scoreCalCount; i++)
                {
                    if (su.scoreCalculationList[i].questionType == qType)
                    {
                        foreach (PuzzleRatingCalculation mScore in su.scoreCalculationList[i].scoreCalculation)
                        {
                            if (qDifficulty == mScore.difficultyLevel)
                            {
                                solveTime_S = (int)(mScore.timeList[0] / ValueConstants.SECS_IN_MILLI);
                                break;
                            }
                        }
                        break;
                    }
                }
            }
        }
        catch (Exception err)
        {
            Debug.LogError("Exception in GetSolveTime : " + err.Message);
        }
        return solveTime_S;
    }
    /// <summary>
    /// Returns the calculation for the question's type and difficulty, or null when none matches;
    /// the stored CourseScoreCalculation must be present because its list is read without a null
    /// test, and only the first entry for the type is searched.
    /// </summary>
    public static PuzzleRatingCalculation GetPuzzleRatingCalculation(BaseQuestion question)
    {
        CourseScoreCalculation su = GlobalData.Instance.GetStoredSocketMessage<CourseScoreCalculation>();
        PuzzleRatingCalculation mScore = null;
        int scoreCalCount = su.scoreCalculationList.Count;
        for (var i = 0; i < scoreCalCount; i++)
        {
            if (question.type == su.scoreCalculationList[i].questionType)
            {
                List<PuzzleRatingCalculation> calculationList = su.scoreCalculationList[i].scoreCalculation;
                int calculationListCount = calculationList.Count;
                for (int j = 0; j < calculationListCount; j++)
                {
                    if (calculationList[j].difficultyLevel == question.difficulty)
                    {
                        mScore = calculationList[j];
                        break;
                    }
                }
                break;
            }
        }
        return mScore;
    }

    /// <summary>
    /// Comparison for List.Sort: arbiters are ordered by arbiterType ascending and by name within
    /// the same type.
    /// </summary>
    public static int SortArbiters(TournamentArbiter arbiter1, TournamentArbiter arbiter2){   
        if (arbiter1.arbiterType == arbiter2.arbiterType)
        {
            return arbiter1.name.CompareTo(arbiter2.name); 
        }
        return arbiter1.arbiterType.CompareTo(arbiter2.arbiterType);
    }

    /// <summary>
    /// True when the signed-in player appears anywhere in the tournament's arbiter list.
    /// </summary>
    public static bool IsTournamentArbiter(TournamentItem tournamentItem)
    {
        if (tournamentItem != null && tournamentItem.arbiters != null)
        {
            foreach (TournamentArbiter arbiter in tournamentItem.arbiters)
            {
                if (arbiter.playerId == PlayerInfo.Instance.playerId)
                {
                    return true;
                }
            }
        }
        return false;
    }
    /// <summary>
    /// Returns the signed-in player's own arbiter entry, or null when they are not listed or the
    /// data is missing.
    /// </summary>
    public static TournamentArbiter GetMyArbiter(TournamentItem tournamentItem)
    {
        if (tournamentItem != null && tournamentItem.arbiters != null)
        {
            foreach (TournamentArbiter arbiter in tournamentItem.arbiters)
            {
                if (arbiter.playerId == PlayerInfo.Instance.playerId)
                {
                    return arbiter;
                }
            }
        }
        return null;
    }
    
    /// <summary>
    /// The helpers from here down share one pattern: the first arbiter entry whose playerId is the
    /// signed-in player's decides the answer, and a null item, a null list or no entry gives false.
    /// This one tests for arbiterType 0.
    /// </summary>
    public static bool AmIChiefArbiter(TournamentItem tournamentItem)
    {
        if (tournamentItem != null && tournamentItem.arbiters != null)
        {
            foreach (TournamentArbiter arbiter in tournamentItem.arbiters)
            {
                if (arbiter.playerId == PlayerInfo.Instance.playerId)
                {
                    return arbiter.arbiterType == 0;
                }
            }
        }
        return false;
    }
    /// <summary>
    /// Tests for arbiterType 1.
    /// </summary>
    public static bool AmIDeputyChiefArbiter(TournamentItem tournamentItem)
    {
        if (tournamentItem != null && tournamentItem.arbiters != null)
        {
            foreach (TournamentArbiter arbiter in tournamentItem.arbiters)
            {
                if (arbiter.playerId == PlayerInfo.Instance.playerId)
                {
                    return arbiter.arbiterType == 1;
                }
            }
        }
        return false;
    }
    /// <summary>
    /// Types 0 and 1 both pass, any higher type fails.
    /// </summary>
    public static bool AmIChiefOrDeputyChiefArbiter(TournamentItem tournamentItem)
    {
        if (tournamentItem != null && tournamentItem.arbiters != null)
        {
            foreach (TournamentArbiter arbiter in tournamentItem.arbiters)
            {
                if (arbiter.playerId == PlayerInfo.Instance.playerId)
                {
                    return arbiter.arbiterType < 2;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Answers with the entry's joinArbiterCall flag.
    /// </summary>
    public static bool CanIJoinTheCall(TournamentItem tournamentItem)
    {
        if (tournamentItem != null && tournamentItem.arbiters != null)
        {
            foreach (TournamentArbiter arbiter in tournamentItem.arbiters)
            {
                if (arbiter.playerId == PlayerInfo.Instance.playerId)
                {
                    return arbiter.joinArbiterCall;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Answers with the entry's pairing flag.
    /// </summary>
    public static bool CanIDoPairing(TournamentItem tournamentItem)
    {
        if (tournamentItem != null && tournamentItem.arbiters != null)
        {
            foreach (TournamentArbiter arbiter in tournamentItem.arbiters)
            {
                if (arbiter.playerId == PlayerInfo.Instance.playerId)
                {
                    return arbiter.pairing;
                }
            }
        }
        return false;
    }
    /// <summary>
    /// Answers with the entry's managePlayers flag.
    /// </summary>
    public static bool CanIEditTournamentMembers(TournamentItem tournamentItem)
    {
        if (tournamentItem != null && tournamentItem.arbiters != null)
        {
            foreach (TournamentArbiter arbiter in tournamentItem.arbiters)
            {
                if (arbiter.playerId == PlayerInfo.Instance.playerId)
                {
                    return arbiter.managePlayers;
                }
            }
        }
        return false;
    }
    /// <summary>
    /// Answers with the entry's manageArbiters flag.
    /// </summary>
    public static bool CanIEditTournamentArbiters(TournamentItem tournamentItem)
    {
        if (tournamentItem != null && tournamentItem.arbiters != null)
        {
            foreach (TournamentArbiter arbiter in tournamentItem.arbiters)
            {
                if (arbiter.playerId == PlayerInfo.Instance.playerId)
                {
                    return arbiter.manageArbiters;
                }
            }
        }
        return false;
    }
    /// <summary>
    /// Answers with the entry's respondToUsers flag.
    /// </summary>
    public static bool CanIRespondToUserQueries(TournamentItem tournamentItem)
    {
        if (tournamentItem != null && tournamentItem.arbiters != null)
        {
            foreach (TournamentArbiter arbiter in tournamentItem.arbiters)
            {
                if (arbiter.playerId == PlayerInfo.Instance.playerId)
                {
                    return arbiter.respondToUsers;
                }
            }
        }
        return false;
    }
    /// <summary>
    /// Answers with the entry's passwordReset flag.
    /// </summary>
    public static bool CanIResetPlayersPassword(TournamentItem tournamentItem)
    {
        if (tournamentItem != null && tournamentItem.arbiters != null)
        {
            foreach (TournamentArbiter arbiter in tournamentItem.arbiters)
            {
                if (arbiter.playerId == PlayerInfo.Instance.playerId)
                {
                    return arbiter.passwordReset;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Answers with the entry's gameReschedule flag.
    /// </summary>
    public static bool CanIScheduleGames(TournamentItem tournamentItem)
    {
        if (tournamentItem != null && tournamentItem.arbiters != null)
        {
            foreach (TournamentArbiter arbiter in tournamentItem.arbiters)
            {
                if (arbiter.playerId == PlayerInfo.Instance.playerId)
                {
                    return arbiter.gameReschedule;
                }
            }
        }
        return false;
    }
    /// <summary>
    /// Answers with the entry's playerDetailsAccess flag.
    /// </summary>
    public static bool CanIAccessPlayerProfile(TournamentItem tournamentItem)
    {
        if (tournamentItem != null && tournamentItem.arbiters != null)
        {
            foreach (TournamentArbiter arbiter in tournamentItem.arbiters)
            {
                if (arbiter.playerId == PlayerInfo.Instance.playerId)
                {
                    return arbiter.playerDetailsAccess;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Picks an annotation colour from the modifier keys held this frame, tested in order: Control
    /// or Command gives blue, Alt yellow, Shift red, none green; with several held, the earlier
    /// test wins. The values match those GetColorFromString returns for the same names.
    /// </summary>
    public static Color GetColor(bool isArrow)
    {
        if (Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl) || Input.GetKey(KeyCode.LeftCommand) || Input.GetKey(KeyCode.RightCommand))   //Blue
        {
            return isArrow ? ValueConstants.ARROW_COLOR_BLUE : ValueConstants.SQUARE_COLOR_BLUE;
        }
        else if (Input.GetKey(KeyCode.LeftAlt) || Input.GetKey(KeyCode.RightAlt))  //Yellow
        {
            return isArrow ? ValueConstants.ARROW_COLOR_YELLOW : ValueConstants.SQUARE_COLOR_YELLOW;
        }
        else if (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift)) //Red
        {
            return ValueConstants.COLOR_RED;
        }
        return isArrow ? ValueConstants.ARROW_COLOR_GREEN : ValueConstants.SQUARE_COLOR_GREEN;
    }

    /// <summary>
    /// True only for users whose userType is above 1 and who share at least one institution id with
    /// the student; a null student list gives false.
    /// </summary>
    public static bool IsMyStudent(List<int> studentInstitutionIdList)
    {
        if (PlayerInfo.Instance.userType > 1 && PlayerInfo.Instance.myInstitutionList != null)
        {
            foreach (int myInstituionId in PlayerInfo.Instance.myInstitutionList)
            {
                if (studentInstitutionIdList != null && studentInstitutionIdList.Contains(myInstituionId))
                {
                    return true;
                }
            }
        }
        return false;
    }


    /// <summary>
    /// True when every category's currentRound equals its totalRounds; a null tournament or an
    /// empty category list also gives true.
    /// </summary>
    public static bool IsFinalRound(TournamentInfo tournamentInfo)
    {
        if (tournamentInfo != null)
        {
            foreach (TournamentCategory category in tournamentInfo.categoryList)
            {
                if (category.currentRound != category.totalRounds)
                {
                    return false;
                }
            }
        }
        return true;
    }

    /// <summary>
    /// Builds a key such as "12_3" for category 12, round 3.
    /// </summary>
    public static string GetPairingCategoryRoundTimeKey(int categoryId, int roundNo)
    {
        return categoryId + "_" + roundNo;
    }

    /// <summary>
    /// Opens a file picker limited to png, jpg and jpeg. When an existing file is chosen its bytes
    /// are decoded into a texture and handed, with the border and background options and the
    /// callback, to the single cropper popup, which is shown only after it has the image.
    /// </summary>
    public static void UploadImageFromTheGallery(bool resizeBorderToMaintainAspectRatio, Sprite imageBGSprite, ImageHandler.UploadImageCallback uploadCallback)
    {
        UtilsLayer.Instance.ShowLoadFileDialog("Select your photo", "Image Files", new string[] { "png", "jpg", "jpeg" }, path =>
         {
             // The picker may call back with null; turning that into "" lets one length test cover
             // a cancelled pick.
             string filePath = path?.ToString() ?? "";
             if (filePath.Length > 0 && File.Exists(filePath))
             {
                 var data = File.ReadAllBytes(filePath);
                 Texture2D uploadedImage = new Texture2D(2, 2);
                 ImageConversion.LoadImage(uploadedImage, data);
                 if (uploadedImage != null)
                 {
                     ImageCropper imageCroper = PrefabHandler.Instance.getSingleTonPrefabs<ImageCropper>(PopupLayer.Instance.Layer2);
                     imageCroper.UploadImageForCrop(uploadedImage, resizeBorderToMaintainAspectRatio, imageBGSprite, uploadCallback);
                     imageCroper.showPopup();
                 }
             }
         });
    }
}
