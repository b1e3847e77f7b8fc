/*
 * Checks a puzzle set-up and returns an error message for the first rule it breaks, or an empty
 * string if it breaks none. A single pass counts each piece letter (upper case for white, lower
 * case for black) for pieces standing on a square. The checks then run in a fixed order: kings,
 * pawn ranks, pawn and promotion counts, and finally whether the material can still end the game.
 * The returned text is the only result, so the order of the checks decides which problem the user
 * is told about.
 */
using System.Collections.Generic;

public class ValidateBoardSetup
{
    public static string ValidateBoard(List<SinglePawn> pawnsList)
    {
        int len = pawnsList.Count;

        // An empty list is rejected before any counting.
        if (len <= 0)
        {
            return "Please create a puzzle to continue.";
        }

        bool isWKingAvail = false;
        bool isBKingAvail = false;
        
        List<SinglePawn> allPawns = new List<SinglePawn>();
        List<SinglePawn> wBishops = new List<SinglePawn>();
        List<SinglePawn> bBishops = new List<SinglePawn>();

        int wRookCount = 0;
        int wKnightCount = 0;
        int wBishopCount = 0;
        int wPawnCount = 0;
        int wQueenCount = 0;

        int bRookCount = 0;
        int bKnightCount = 0;
        int bBishopCount = 0;
        int bPawnCount = 0;
        int bQueenCount = 0;

        for (int i = 0; i < len; ++i)
        {
            SinglePawn pawn = pawnsList[i];
            // Pieces with no square are skipped entirely and count toward nothing.
            if (pawn.MySquare != null)
            {
                switch (pawn.PawnName)
                {
                    case "P":
                        ++wPawnCount;
                        // Only pawns go into allPawns, for the rank check further down.
                        allPawns.Add(pawn);
                        break;
                    case "p":
                        ++bPawnCount;
                        allPawns.Add(pawn);
                        break;
                    case "R":
                        ++wRookCount;
                        break;
                    case "r":
                        ++bRookCount;
                        break;
                    case "N":
                        ++wKnightCount;
                        break;
                    case "n":
                        ++bKnightCount;
                        break;
                    case "B":
                        ++wBishopCount;
                        wBishops.Add(pawn);
                        break;
                    case "b":
                        ++bBishopCount;
                        bBishops.Add(pawn);
                        break;
                    case "Q":
                        ++wQueenCount;
                        break;
                    case "q":
                        ++bQueenCount;
                        break;
                    case "K":
                        // A second king of either colour returns at once, before the rest of the
                        // list is counted.
                        if (!isWKingAvail)
                        {
                            isWKingAvail = true;
                        }
                        else
                        {
                            return "A Puzzle should contain\nonly One <0> King".Replace("<0>", "White");
                        }
                        break;
                    case "k":
                        if (!isBKingAvail)
                        {
                            isBKingAvail = true;
                        }
                        else
                        {
                            return "A Puzzle should contain\nonly One <0> King".Replace("<0>", "Black");
                        }
                        break;
                }
            }
        }

        if (!isWKingAvail)
        {
            return "A Puzzle should contain\na <0> King".Replace("<0>", "White");
        }

        if (!isBKingAvail)
        {
            return "A Puzzle should contain\na <0> King".Replace("<0>", "Black");
        }

        //Pawns can't be in 1 & 8
        len = wPawnCount + bPawnCount;
        // len becomes the pawn total, which equals allPawns.Count because only pawns were added to
        // it.
        for (int i = 0; i < len; i++)
        {
            SinglePawn pawn = allPawns[i];
            // The rank is everything after the first character of the square name, so "e8" gives 8
            // and is rejected.
            int rank = int.Parse(pawn.MySquare.SquareName.Substring(1));
            if (rank == 1 || rank == 8)
            {
                string rankString = rank == 1 ? "1st" : "8th";
                return "Pawns cannot be placed in <0> Rank".Replace("<0>", rankString);
            }
        }

        //Traditional count check
        const int availableCounts = 8;

        // Promotion budget: each side starts with 8. Every pawn on the board uses one, and every
        // piece beyond the starting set (2 rooks, 2 knights, 2 bishops, 1 queen) must come from a
        // promoted pawn.
        int remainingWPawnMax = availableCounts;
        int remainingBPawnMax = availableCounts;

        if (wPawnCount > remainingWPawnMax)
        {
            return "<0> has more than 8 pawns".Replace("<0>", "White");
        }
        if (bPawnCount > remainingBPawnMax)
        {
            return "<0> has more than 8 pawns".Replace("<0>", "Black");
        }

        remainingWPawnMax -= wPawnCount;
        remainingBPawnMax -= bPawnCount;

        // Example: 6 white pawns leave a budget of 2; 5 white rooks need 3 promotions, and 3 > 2,
        // so this fails. With fewer than 2 rooks the left side is negative and the check always
        // passes.
        if (wRookCount - 2 > remainingWPawnMax)
        {
            return "<0> has more Rooks than possible".Replace("<0>", "White");
        }

        if (bRookCount - 2 > remainingBPawnMax)
        {
            return "<0> has more Rooks than possible".Replace("<0>", "Black");
        }

        // Only the rooks beyond two are charged, so the later checks see the budget left after
        // rooks.
        remainingWPawnMax -= wRookCount > 2 ? wRookCount - 2 : 0;
        remainingBPawnMax -= bRookCount > 2 ? bRookCount - 2 : 0;

        if (wKnightCount - 2 > remainingWPawnMax)
        {
            return "<0> has more Knights than possible".Replace("<0>", "White");
        }
        if (bKnightCount - 2 > remainingBPawnMax)
        {
            return "<0> has more Knights than possible".Replace("<0>", "Black");
        }

        remainingWPawnMax -= wKnightCount > 2 ? wKnightCount - 2 : 0;
        remainingBPawnMax -= bKnightCount > 2 ? bKnightCount - 2 : 0;

        if (wBishopCount - 2 > remainingWPawnMax)
        {
            return "<0> has more Bishops than possible".Replace("<0>", "White");
        }
        if (bBishopCount - 2 > remainingBPawnMax)
        {
            return "<0> has more Bishops than possible".Replace("<0>", "Black");
        }
        remainingWPawnMax -= wBishopCount > 2 ? wBishopCount - 2 : 0;
        remainingBPawnMax -= bBishopCount > 2 ? bBishopCount - 2 : 0;

        // Queens are checked last, so the budget is not reduced after them.
        if (wQueenCount - 1 > remainingWPawnMax)
        {
            return "<0> has more Queens than possible".Replace("<0>", "White");
        }
        if (bQueenCount - 1 > remainingBPawnMax)
        {
            return "<0> has more Queens than possible".Replace("<0>", "Black");
        }

        // The insufficient-material test runs only when there are no pawns, rooks or queens and
        // neither side holds both a bishop and a knight.
        if (wPawnCount == 0 && bPawnCount == 0 
        && wRookCount == 0 && bRookCount == 0 
        && wQueenCount == 0 && bQueenCount == 0 
        && !(wBishopCount > 0 && wKnightCount > 0)
        && !(bBishopCount > 0 && bKnightCount > 0)
        )
        {
            bool isWBishopsOnSameColor = true;
            bool isBBishopsOnSameColor = true;

            if (wBishopCount > 0)
            {
                // A side whose bishops all stand on one square colour is treated as unable to
                // mate; a single bishop passes this loop trivially.
                bool bishopColor = wBishops[0].MySquare.IsWhiteSquare;
                for (int i = 1; i < wBishopCount; i++)
                {
                    if (bishopColor != wBishops[i].MySquare.IsWhiteSquare)
                    {
                        isWBishopsOnSameColor = false;
                        break;
                    }
                }
            }
            else if (wKnightCount > 1)
            {
                // With no bishops, two or more knights are treated as enough material, so the
                // position is allowed.
                isWBishopsOnSameColor = false;
            }

            // Black is examined only when white was found insufficient, since the position is
            // rejected only when both sides are.
            if (isWBishopsOnSameColor)
            {
                if (bBishopCount > 0)
                {
                    bool bishopColor = bBishops[0].MySquare.IsWhiteSquare;
                    for (int i = 1; i < bBishopCount; i++)
                    {
                        if (bishopColor != bBishops[i].MySquare.IsWhiteSquare)
                        {
                            isBBishopsOnSameColor = false;
                            break;
                        }
                    }
                }
                else if (bKnightCount > 1)
                {
                    isBBishopsOnSameColor = false;
                }
            }

            // Example: white has king and a bishop on a light square, black has a lone king; both
            // flags stay true and the puzzle is rejected.
            if (isWBishopsOnSameColor && isBBishopsOnSameColor)
            {
                return "Insufficient pieces to end the game";
            }
        }

        // An empty string means the position passed every check.
        return "";
    }

}
