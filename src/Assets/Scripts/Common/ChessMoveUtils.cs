/*
 * Implements chess rules over FEN text so that a game's move list can be replayed into one move
 * FEN per move. Strings are parsed into a Position, which holds a 64-square array plus the turn,
 * castling, en passant and counter fields. Pseudo moves are generated per piece and then filtered
 * by king safety. Input moves are matched either as coordinates or, through GetNotation, as SAN.
 * ApplyMove updates the bookkeeping fields, and GetMoveFEN appends notation, move name and
 * annotation, storing the mover's colour as the turn; GetFenAfter flips that turn back to give the
 * position the next move is played on. Trial moves always work on copies, so public methods leave
 * the caller's Position unchanged.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// The rules of chess over FEN strings: legal moves, SAN notation and the move FEN
/// ("placement turn castling enPassant halfMove fullMove notation moveName annotation") the app records for each move.
/// </summary>
public static class ChessMoveUtils
{
    /// <summary>
    /// The starting position plus the three extra move-FEN fields; ParseFEN reads only the first
    /// six, and both ParseFEN and GetFenList fall back on it for null or blank input.
    /// </summary>
    private const string INITIAL_FEN = "rnbqkbnr/pppppppp/8/8/8/8/PPPPPPPP/RNBQKBNR w KQkq - 0 1 - - -";
    /// <summary>
    /// Each consecutive pair is a (row, column) step; knight and king steps are symmetric, so
    /// GetAttackers can step outward from the target to find an attacker.
    /// </summary>
    private static readonly int[] KNIGHT_STEPS = { 1, 2, 2, 1, 2, -1, 1, -2, -1, -2, -2, -1, -2, 1, -1, 2 };
    private static readonly int[] KING_STEPS = { 1, 0, 1, 1, 0, 1, -1, 1, -1, 0, -1, -1, 0, -1, 1, -1 };
    /// <summary>
    /// Slider directions as (row, column) pairs, walked repeatedly until the board edge or a piece.
    /// </summary>
    private static readonly int[] BISHOP_STEPS = { 1, 1, 1, -1, -1, 1, -1, -1 };
    private static readonly int[] ROOK_STEPS = { 1, 0, -1, 0, 0, 1, 0, -1 };

    /// <summary>
    /// ParseFEN fills every square with "", and the move generators' Length tests rely on that.
    /// </summary>
    public class Position
    {
        public string[] squares = new string[64];   // index = row * 8 + column, row 0 = rank 1, "" when empty
        public bool whiteToMove = true;
        public string castling = "-";
        public string enPassant = "-";
        public int halfMove;
        public int fullMove = 1;

        /// <summary>
        /// MemberwiseClone shares the squares array, so it is cloned separately; without this, a
        /// trial move in makeMove would change the caller's board. The other fields are values or
        /// immutable strings.
        /// </summary>
        public Position Copy()
        {
            Position copy = (Position)MemberwiseClone();
            copy.squares = (string[])squares.Clone();
            return copy;
        }
    }

    /// <summary>
    /// FEN list (one per move) of a game given as a space separated list of move names (e2e4) or notations (e4).
    /// </summary>
    public static List<string> GetFenList(string initialFen, string moveList, bool isSingleSideMove)
    {
        List<string> fenList = new List<string>();
        if (initialFen == null || initialFen.Trim().Length == 0)
        {
            initialFen = INITIAL_FEN;
        }
        if (moveList == null)
        {
            return fenList;
        }
        string fen = initialFen;
        // Moves may be separated by spaces or commas; the empty entries left by repeated
        // separators are dropped.
        string[] moves = moveList.Split(new char[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries);
        for (int i = 0; i < moves.Length; i++)
        {
            // Entries of "na" in any case are skipped without adding a FEN.
            if ("na".Equals(moves[i], StringComparison.OrdinalIgnoreCase))
            {
                continue;
            }
            // isFirstMove is true only until the first FEN is added, which keeps ApplyMove from
            // counting that move in the full move number.
            string moveFen = GetMoveFEN(fen, moves[i], fenList.Count == 0, isSingleSideMove);
            // An unplayable move ends the list, so the result holds the FENs up to that move and
            // none after it.
            if (moveFen == null)
            {
                break;
            }
            fenList.Add(moveFen);
            // The next move is played on the position after this one, with the turn flipped back
            // from the mover's colour.
            fen = GetFenAfter(moveFen);
        }
        return fenList;
    }

    /// <summary>
    /// The position after a move, from its move FEN: the move FEN holds the colour of the move, the other side is to move.
    /// </summary>
    public static string GetFenAfter(string moveFen)
    {
        // ParseFEN reads only the first six fields, so the notation, move name and annotation are
        // dropped here.
        Position after = ParseFEN(moveFen);
        after.whiteToMove = !after.whiteToMove;
        return ToFEN(after);
    }

    /// <summary>
    /// The move FEN of playing a move (move name or notation) on fen, in the colour of the move; null if the move cannot be played.
    /// </summary>
    public static string GetMoveFEN(string fen, string move, bool isFirstMove, bool isSingleSideMove = false)
    {
        Position position = ParseFEN(fen);
        // Either a move name or a notation is accepted; GetNotation then rebuilds the SAN from the
        // move name, so the stored notation doesn't depend on how the input was written.
        string moveName = FindMoveName(position, move);
        if (moveName == null)
        {
            return null;
        }
        string notation = GetNotation(position, moveName);
        // Example: on the initial FEN, e2e4 leaves black to move after ApplyMove, and the flip
        // below writes "w", giving "... w KQkq - 0 1 e4 e2e4 -". With isSingleSideMove, ApplyMove
        // keeps the mover to move, the flip stores the other colour, and GetFenAfter flips it
        // back, so the same side moves again.
        Position next = ApplyMove(position, moveName, isFirstMove, isSingleSideMove);
        next.whiteToMove = !next.whiteToMove;       // a move FEN holds the colour of the move, as PGNLinkData's move lists and the Board read it
        return ToFEN(next) + " " + notation + " " + moveName + " -";
    }

    public static Position ParseFEN(string fen)
    {
        Position position = new Position();
        if (fen == null || fen.Trim().Length == 0)
        {
            fen = INITIAL_FEN;
        }
        string[] fields = fen.Trim().Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        // Row strings run from rank 8 down to rank 1, hence row = 7 - r; rows past the eighth are
        // ignored.
        string[] rows = fields[0].Split('/');
        for (int i = 0; i < 64; i++)
        {
            position.squares[i] = "";
        }
        for (int r = 0; r < rows.Length && r < 8; r++)
        {
            int row = 7 - r, col = 0;
            foreach (char c in rows[r])
            {
                // A digit skips that many empty squares. A letter is placed only while the column
                // is on the board, so an overlong row drops its extra pieces rather than spilling
                // into the next row.
                if (char.IsDigit(c))
                {
                    col += c - '0';
                }
                else if (col < 8)
                {
                    position.squares[row * 8 + col] = c.ToString();
                    col++;
                }
            }
        }
        // A missing second field, or any value other than exactly "b", means white to move.
        position.whiteToMove = fields.Length < 2 || !"b".Equals(fields[1]);
        position.castling = fields.Length > 2 ? fields[2] : "-";
        position.enPassant = fields.Length > 3 ? fields[3] : "-";
        int value;
        // Counters that are missing or not integers fall back to 0 and 1.
        position.halfMove = fields.Length > 4 && int.TryParse(fields[4], out value) ? value : 0;
        position.fullMove = fields.Length > 5 && int.TryParse(fields[5], out value) ? value : 1;
        return position;
    }

    /// <summary>
    /// Walks from rank 8 down and run-length encodes empties: a row holding only a white pawn on
    /// column 4 becomes "4P3", and an empty board gives "8/8/8/8/8/8/8/8". Null and "" both count
    /// as empty.
    /// </summary>
    public static string GetPlacement(Position position)
    {
        string placement = "";
        for (int row = 7; row >= 0; row--)
        {
            int empty = 0;
            for (int col = 0; col < 8; col++)
            {
                string piece = position.squares[row * 8 + col];
                if (string.IsNullOrEmpty(piece))
                {
                    empty++;
                }
                else
                {
                    if (empty > 0)
                    {
                        placement += empty;
                    }
                    empty = 0;
                    placement += piece;
                }
            }
            if (empty > 0)
            {
                placement += empty;
            }
            if (row > 0)
            {
                placement += "/";
            }
        }
        return placement;
    }

    public static string ToFEN(Position position)
    {
        // Only the six standard fields are written; move FENs add their extra three in GetMoveFEN.
        return GetPlacement(position) + " " + (position.whiteToMove ? "w" : "b") + " " + position.castling + " " + position.enPassant
            + " " + position.halfMove + " " + position.fullMove;
    }

    /// <summary>
    /// Expects a lowercase file letter and a digit: "e4" gives column 4, row 3, index 28.
    /// Characters past the second are ignored, and an uppercase file falls out of range and gives
    /// -1.
    /// </summary>
    public static int SquareIndex(string squareName)
    {
        if (squareName == null || squareName.Length < 2)
        {
            return -1;
        }
        int col = squareName[0] - 'a', row = squareName[1] - '1';
        if (col < 0 || col > 7 || row < 0 || row > 7)
        {
            return -1;
        }
        return row * 8 + col;
    }

    public static string SquareName(int index)
    {
        // Picks GameConstants.COLUMN_NAMES by column (index % 8) and ROW_NAMES by row (index / 8),
        // so the index must lie in 0..63.
        return GameConstants.COLUMN_NAMES[index % 8] + GameConstants.ROW_NAMES[index / 8];
    }

    public static bool IsWhitePiece(string piece)
    {
        // Colour comes from letter case: uppercase is white, and null or empty is not white.
        return !string.IsNullOrEmpty(piece) && char.IsUpper(piece[0]);
    }

    private static bool isPiece(Position position, int index, bool white)
    {
        string piece = position.squares[index];
        // False for empty squares, so callers can test for an own piece and an enemy piece as
        // separate checks.
        return !string.IsNullOrEmpty(piece) && IsWhitePiece(piece) == white;
    }

    /// <summary>
    /// Squares (indexes) of the pieces of the given color that attack the square.
    /// </summary>
    public static List<int> GetAttackers(Position position, int target, bool byWhite)
    {
        List<int> attackers = new List<int>();
        int row = target / 8, col = target % 8;

        // A white pawn attacks diagonally upward, so a white attacker sits one row below the
        // target. Example: target e4 (row 3) is attacked by white pawns on row 2, in columns 3 or
        // 5.
        int pawnRow = row + (byWhite ? -1 : 1);
        for (int dc = -1; dc <= 1; dc += 2)
        {
            int c = col + dc;
            if (pawnRow >= 0 && pawnRow < 8 && c >= 0 && c < 8 && position.squares[pawnRow * 8 + c] == (byWhite ? "P" : "p"))
            {
                attackers.Add(pawnRow * 8 + c);
            }
        }
        addStepAttackers(position, row, col, KNIGHT_STEPS, byWhite ? "N" : "n", attackers);
        addStepAttackers(position, row, col, KING_STEPS, byWhite ? "K" : "k", attackers);
        // Bishops and rooks share their lines with the queen, so each walk matches both the piece
        // letter and the queen letter.
        addSlideAttackers(position, row, col, BISHOP_STEPS, byWhite ? "B" : "b", byWhite ? "Q" : "q", attackers);
        addSlideAttackers(position, row, col, ROOK_STEPS, byWhite ? "R" : "r", byWhite ? "Q" : "q", attackers);
        return attackers;
    }

    private static void addStepAttackers(Position position, int row, int col, int[] steps, string piece, List<int> attackers)
    {
        for (int i = 0; i < steps.Length; i += 2)
        {
            int r = row + steps[i], c = col + steps[i + 1];
            if (r >= 0 && r < 8 && c >= 0 && c < 8 && position.squares[r * 8 + c] == piece)
            {
                attackers.Add(r * 8 + c);
            }
        }
    }

    private static void addSlideAttackers(Position position, int row, int col, int[] steps, string piece, string queen, List<int> attackers)
    {
        for (int i = 0; i < steps.Length; i += 2)
        {
            int r = row + steps[i], c = col + steps[i + 1];
            while (r >= 0 && r < 8 && c >= 0 && c < 8)
            {
                string found = position.squares[r * 8 + c];
                // The first occupied square on a line blocks it whether or not it attacks, so
                // pieces behind it are not counted.
                if (found.Length > 0)
                {
                    if (found == piece || found == queen)
                    {
                        attackers.Add(r * 8 + c);
                    }
                    break;
                }
                r += steps[i];
                c += steps[i + 1];
            }
        }
    }

    public static int FindKing(Position position, bool white)
    {
        // The first index of the king letter, or -1 when the side has none.
        return Array.IndexOf(position.squares, white ? "K" : "k");
    }

    public static bool IsInCheck(Position position, bool white)
    {
        int king = FindKing(position, white);
        // A side with no king is never in check, so positions without kings still yield moves.
        return king >= 0 && GetAttackers(position, king, !white).Count > 0;
    }

    /// <summary>
    /// Legal move names (e2e4, e7e8q, e1g1) of the side to move.
    /// </summary>
    public static List<string> GetLegalMoves(Position position)
    {
        List<string> legalMoves = new List<string>();
        // Pseudo moves ignore pins and check; each is tried on a copy and dropped if the mover's
        // king is then attacked. makeMove leaves whiteToMove alone, so position.whiteToMove is
        // still the mover's colour here.
        foreach (string move in getPseudoMoves(position))
        {
            Position next = makeMove(position, move);
            if (!IsInCheck(next, position.whiteToMove))
            {
                legalMoves.Add(move);
            }
        }
        return legalMoves;
    }

    public static List<string> GetLegalMoves(string fen)
    {
        return GetLegalMoves(ParseFEN(fen));
    }

    private static List<string> getPseudoMoves(Position position)
    {
        List<string> moves = new List<string>();
        bool white = position.whiteToMove;
        for (int from = 0; from < 64; from++)
        {
            if (!isPiece(position, from, white))
            {
                continue;
            }
            // Case is folded so that one switch serves both colours; isPiece above already limits
            // this to the side to move.
            switch (position.squares[from].ToUpper())
            {
                case "P":
                    addPawnMoves(position, from, white, moves);
                    break;
                case "N":
                    addStepMoves(position, from, KNIGHT_STEPS, white, moves);
                    break;
                case "K":
                    addStepMoves(position, from, KING_STEPS, white, moves);
                    addCastlingMoves(position, from, white, moves);
                    break;
                case "B":
                    addSlideMoves(position, from, BISHOP_STEPS, white, moves);
                    break;
                case "R":
                    addSlideMoves(position, from, ROOK_STEPS, white, moves);
                    break;
                case "Q":
                    addSlideMoves(position, from, BISHOP_STEPS, white, moves);
                    addSlideMoves(position, from, ROOK_STEPS, white, moves);
                    break;
            }
        }
        return moves;
    }

    private static void addPawnMoves(Position position, int from, bool white, List<string> moves)
    {
        int row = from / 8, col = from % 8;
        // White pawns move toward higher rows.
        int direction = white ? 1 : -1;
        int nextRow = row + direction;
        // A pawn on the far row has no moves, and this return also keeps the indexes below on the
        // board.
        if (nextRow < 0 || nextRow > 7)
        {
            return;
        }
        int oneStep = nextRow * 8 + col;
        if (position.squares[oneStep].Length == 0)
        {
            addPawnMove(from, oneStep, moves);
            int startRow = white ? 1 : 6;
            int twoStep = (row + 2 * direction) * 8 + col;
            // The double step is nested under the single-step test, so both squares must be empty;
            // from the start row, the two-step index stays on the board.
            if (row == startRow && position.squares[twoStep].Length == 0)
            {
                moves.Add(SquareName(from) + SquareName(twoStep));
            }
        }
        // SquareIndex gives -1 for "-", which no square matches.
        int enPassant = SquareIndex(position.enPassant);
        for (int dc = -1; dc <= 1; dc += 2)
        {
            int c = col + dc;
            if (c < 0 || c > 7)
            {
                continue;
            }
            int to = nextRow * 8 + c;
            // A diagonal step is either a capture of an enemy piece or a move onto the en passant
            // square.
            if (isPiece(position, to, !white) || to == enPassant)
            {
                addPawnMove(from, to, moves);
            }
        }
    }

    private static void addPawnMove(int from, int to, List<string> moves)
    {
        string move = SquareName(from) + SquareName(to);
        int row = to / 8;
        // Reaching row 0 or 7 yields four moves, one per promotion piece, with a lowercase suffix
        // such as e7e8q.
        if (row == 0 || row == 7)
        {
            moves.Add(move + "q");
            moves.Add(move + "r");
            moves.Add(move + "b");
            moves.Add(move + "n");
        }
        else
        {
            moves.Add(move);
        }
    }

    private static void addStepMoves(Position position, int from, int[] steps, bool white, List<string> moves)
    {
        int row = from / 8, col = from % 8;
        for (int i = 0; i < steps.Length; i += 2)
        {
            int r = row + steps[i], c = col + steps[i + 1];
            // A step may land on an empty square or an enemy piece; own pieces block it.
            if (r >= 0 && r < 8 && c >= 0 && c < 8 && !isPiece(position, r * 8 + c, white))
            {
                moves.Add(SquareName(from) + SquareName(r * 8 + c));
            }
        }
    }

    private static void addSlideMoves(Position position, int from, int[] steps, bool white, List<string> moves)
    {
        int row = from / 8, col = from % 8;
        for (int i = 0; i < steps.Length; i += 2)
        {
            int r = row + steps[i], c = col + steps[i + 1];
            while (r >= 0 && r < 8 && c >= 0 && c < 8)
            {
                int to = r * 8 + c;
                // An own piece stops the line before its square, while an enemy piece stops it
                // after its capture is added.
                if (isPiece(position, to, white))
                {
                    break;
                }
                moves.Add(SquareName(from) + SquareName(to));
                if (position.squares[to].Length > 0)
                {
                    break;
                }
                r += steps[i];
                c += steps[i + 1];
            }
        }
    }

    private static void addCastlingMoves(Position position, int from, bool white, List<string> moves)
    {
        int row = white ? 0 : 7;
        // Castling is allowed only for a king on column 4 of its home row that is not in check.
        if (from != row * 8 + 4 || IsInCheck(position, white))
        {
            return;
        }
        string rook = white ? "R" : "r";
        // Kingside castling needs the right letter, a rook in the corner, and columns 5 and 6
        // empty and not attacked; the destination is column 6.
        if (position.castling.Contains(white ? "K" : "k") && position.squares[row * 8 + 7] == rook
            && position.squares[row * 8 + 5].Length == 0 && position.squares[row * 8 + 6].Length == 0
            && GetAttackers(position, row * 8 + 5, !white).Count == 0 && GetAttackers(position, row * 8 + 6, !white).Count == 0)
        {
            moves.Add(SquareName(from) + SquareName(row * 8 + 6));
        }
        // Queenside castling also needs column 1 empty, but only columns 3 and 2, which the king
        // crosses, must be free of attack.
        if (position.castling.Contains(white ? "Q" : "q") && position.squares[row * 8] == rook
            && position.squares[row * 8 + 1].Length == 0 && position.squares[row * 8 + 2].Length == 0 && position.squares[row * 8 + 3].Length == 0
            && GetAttackers(position, row * 8 + 3, !white).Count == 0 && GetAttackers(position, row * 8 + 2, !white).Count == 0)
        {
            moves.Add(SquareName(from) + SquareName(row * 8 + 2));
        }
    }

    /// <summary>
    /// Moves the pieces only (with captures, en passant, castling rook and promotion).
    /// </summary>
    private static Position makeMove(Position position, string moveName)
    {
        // Works on a copy. Turn, castling rights, en passant and counters stay as they were, which
        // is all GetLegalMoves needs.
        Position next = position.Copy();
        int from = SquareIndex(moveName.Substring(0, 2)), to = SquareIndex(moveName.Substring(2, 2));
        string piece = next.squares[from];
        bool white = IsWhitePiece(piece);
        // A pawn changing column onto an empty square is en passant, and the captured pawn sits on
        // the mover's starting row in the destination column.
        if ("P".Equals(piece.ToUpper()) && from % 8 != to % 8 && next.squares[to].Length == 0)
        {
            next.squares[(from / 8) * 8 + to % 8] = "";
        }
        // A two-column king move is castling: the rook jumps from column 7 to 5, or from column 0
        // to 3.
        if ("K".Equals(piece.ToUpper()) && Math.Abs(from % 8 - to % 8) == 2)
        {
            int row = from / 8;
            int rookFrom = to % 8 > from % 8 ? row * 8 + 7 : row * 8;
            int rookTo = to % 8 > from % 8 ? row * 8 + 5 : row * 8 + 3;
            next.squares[rookTo] = next.squares[rookFrom];
            next.squares[rookFrom] = "";
        }
        // With a fifth character, the destination gets the promotion piece cased to the mover's
        // colour; otherwise it gets the moving piece.
        next.squares[to] = moveName.Length > 4 ? (white ? moveName.Substring(4, 1).ToUpper() : moveName.Substring(4, 1).ToLower()) : piece;
        next.squares[from] = "";
        return next;
    }

    /// <summary>
    /// Plays the move and updates turn, castling, en passant and the move counters as the app's move FENs record them.
    /// </summary>
    public static Position ApplyMove(Position position, string moveName, bool isFirstMove, bool isSingleSideMove)
    {
        int from = SquareIndex(moveName.Substring(0, 2)), to = SquareIndex(moveName.Substring(2, 2));
        string piece = position.squares[from];
        bool white = IsWhitePiece(piece);
        Position next = makeMove(position, moveName);
        // "-" becomes "" so that rights can be removed with Replace, and "-" is restored at the
        // end when none remain.
        string castling = position.castling == "-" ? "" : position.castling;

        next.halfMove = position.halfMove + 1;
        // The capture test looks at the destination before the move, so en passant does not reset
        // the count here, but the pawn branch below does.
        if (position.squares[to].Length > 0)
        {
            next.halfMove = 0;
        }
        next.enPassant = "-";
        string pieceType = piece.ToUpper();
        if (pieceType == "P")
        {
            next.halfMove = 0;
            // After a double step, the en passant square is set only when an enemy pawn stands
            // beside the destination. Example: e2e4 (row 1 to row 3) with a black pawn on d4 or f4
            // gives row (1+3)/2 = 2, column 4.
            if (Math.Abs(to / 8 - from / 8) > 1)
            {
                string opponentPawn = white ? "p" : "P";
                int row = to / 8, col = to % 8;
                if ((col > 0 && next.squares[row * 8 + col - 1] == opponentPawn) || (col < 7 && next.squares[row * 8 + col + 1] == opponentPawn))
                {
                    next.enPassant = SquareName(((from / 8 + to / 8) / 2) * 8 + col);
                }
            }
        }
        else if (pieceType == "K")
        {
            castling = castling.Replace(white ? "K" : "k", "").Replace(white ? "Q" : "q", "");
        }
        else if (pieceType == "R" && from / 8 == (white ? 0 : 7))
        {
            // A rook moving from its home row drops the right on its side of the king's current
            // column: left of the king drops Q/q, right drops K/k. Nothing changes if the king is
            // not on that row.
            int king = FindKing(position, white);
            if (king >= 0 && king / 8 == from / 8)
            {
                castling = castling.Replace(from % 8 < king % 8 ? (white ? "Q" : "q") : (white ? "K" : "k"), "");
            }
        }
        next.castling = castling.Length == 0 ? "-" : castling;
        // With isSingleSideMove the mover stays to move; otherwise the other side moves.
        next.whiteToMove = isSingleSideMove ? white : !white;
        // Only a white move that is not the first adds one, and black moves keep the number.
        // Example from 1: white's first move stays at 1, black's reply stays at 1, and white's
        // second move gives 2.
        next.fullMove = position.fullMove + ((isFirstMove || !white) ? 0 : 1);
        return next;
    }

    /// <summary>
    /// The move name of a move given as a move name (e2e4) or a notation (e4, Nxf3+, O-O); null if it is not legal here.
    /// </summary>
    public static string FindMoveName(Position position, string move)
    {
        if (move == null || move.Length < 2)
        {
            return null;
        }
        List<string> legalMoves = GetLegalMoves(position);
        string lowerMove = move.ToLower();
        // Input starting with two valid squares is treated as a move name. It is checked first as
        // an exact legal match, then, for a bare four-character input, as a queen promotion.
        if (lowerMove.Length >= 4 && SquareIndex(lowerMove.Substring(0, 2)) >= 0 && SquareIndex(lowerMove.Substring(2, 2)) >= 0)
        {
            if (legalMoves.Contains(lowerMove))
            {
                return lowerMove;
            }
            if (lowerMove.Length == 4 && legalMoves.Contains(lowerMove + "q"))
            {
                return lowerMove + "q";
            }
            int from = SquareIndex(lowerMove.Substring(0, 2));
            // Failing both, a move name from an occupied square is returned even though it is not
            // in the legal list.
            if (from >= 0 && position.squares[from].Length > 0)
            {
                return lowerMove;
            }
        }
        // Otherwise the input is compared with each legal move's own notation after check,
        // annotation and "=" marks are removed. So "Nf3+", "Nf3" and "Nf3!" match alike, and so do
        // "e8=Q" and "e8Q"; the comparison is case sensitive on the input as given.
        string plainMove = stripNotation(move);
        foreach (string legalMove in legalMoves)
        {
            if (stripNotation(GetNotation(position, legalMove)).Equals(plainMove))
            {
                return legalMove;
            }
        }
        return null;
    }

    private static string stripNotation(string notation)
    {
        // "0-0-0" is replaced before "0-0"; otherwise the long form would become "O-O-0".
        return notation.Replace("0-0-0", "O-O-O").Replace("0-0", "O-O").Replace("+", "").Replace("#", "").Replace("!", "").Replace("?", "").Replace("=", "");
    }

    /// <summary>
    /// Standard algebraic notation of a move in the position (Nbd2, exd5, e8=Q+, O-O#).
    /// </summary>
    public static string GetNotation(Position position, string moveName)
    {
        int from = SquareIndex(moveName.Substring(0, 2)), to = SquareIndex(moveName.Substring(2, 2));
        string piece = position.squares[from];
        // With no piece on the from square, the move name is returned unchanged.
        if (string.IsNullOrEmpty(piece))
        {
            return moveName;
        }
        bool white = IsWhitePiece(piece);
        string pieceType = piece.ToUpper();
        // A pawn changing column counts as a capture even onto an empty square, which covers en
        // passant.
        bool isCapture = position.squares[to].Length > 0 || (pieceType == "P" && from % 8 != to % 8);
        string notation;
        if (pieceType == "K" && Math.Abs(from % 8 - to % 8) == 2)
        {
            notation = to % 8 > from % 8 ? "O-O" : "O-O-O";
        }
        else if (pieceType == "P")
        {
            // Pawn captures lead with the from file, so e4 taking d5 gives "exd5". Promotion
            // appends "=" and the uppercase piece, so e7e8q gives "e8=Q".
            notation = (isCapture ? moveName.Substring(0, 1) + "x" : "") + moveName.Substring(2, 2);
            if (moveName.Length > 4)
            {
                notation += "=" + moveName.Substring(4, 1).ToUpper();
            }
        }
        else
        {
            string disambiguation = "";
            bool sameFile = false, sameRow = false, ambiguous = false;
            // The position's turn may not be the mover's, so the copy sets the turn to the piece's
            // colour before listing rival moves.
            Position turnPosition = position.Copy();
            turnPosition.whiteToMove = white;
            foreach (string other in GetLegalMoves(turnPosition))
            {
                int otherFrom = SquareIndex(other.Substring(0, 2));
                // Another piece with the same letter, and so the same colour, that can legally
                // reach the same square makes the move ambiguous.
                if (otherFrom != from && SquareIndex(other.Substring(2, 2)) == to && position.squares[otherFrom] == piece)
                {
                    ambiguous = true;
                    sameFile |= otherFrom % 8 == from % 8;
                    sameRow |= otherFrom / 8 == from / 8;
                }
            }
            if (ambiguous)
            {
                // The file is used if it separates them, else the rank, else both. Knights on b1
                // and f1 both reaching d2 give "Nbd2"; rooks on a1 and a5 reaching a3 give "R1a3".
                if (!sameFile)
                {
                    disambiguation = moveName.Substring(0, 1);
                }
                else if (!sameRow)
                {
                    disambiguation = moveName.Substring(1, 1);
                }
                else
                {
                    disambiguation = moveName.Substring(0, 2);
                }
            }
            notation = pieceType + disambiguation + (isCapture ? "x" : "") + moveName.Substring(2, 2);
        }

        // ApplyMove leaves the opponent to move, so GetLegalMoves lists the opponent's replies:
        // none while in check gives "#", otherwise "+".
        Position next = ApplyMove(position, moveName, false, false);
        if (IsInCheck(next, !white))
        {
            notation += GetLegalMoves(next).Count == 0 ? "#" : "+";
        }
        return notation;
    }
}
