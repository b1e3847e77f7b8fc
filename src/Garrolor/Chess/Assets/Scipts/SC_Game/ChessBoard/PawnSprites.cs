/*
 * Holds the piece sprites for the board and for the captured-pieces display, and maps piece
 * letters to them. Uppercase letters mean white and lowercase mean black, with R, N, B, Q, K and P
 * for rook, knight, bishop, queen, king and pawn. Other components reach it through the static
 * Instance, which Awake sets and OnDestroy clears, so lookups need a live PawnSprites in the
 * scene.
 */
using UnityEngine;

public class PawnSprites : MonoBehaviour {

	[SerializeField]
	private Sprite whiteRook;
	[SerializeField]
	private Sprite whiteKnight;
	[SerializeField]
	private Sprite whiteBishop;
	[SerializeField]
	private Sprite whiteQueen;
	[SerializeField]
	private Sprite whiteKing;
	[SerializeField]
	private Sprite whitePawn;

	[SerializeField]
	private Sprite blackRook;
	[SerializeField]
	private Sprite blackKnight;
	[SerializeField]
	private Sprite blackBishop;
	[SerializeField]
	private Sprite blackQueen;
	[SerializeField]
	private Sprite blackKing;
	[SerializeField]
	private Sprite blackPawn;

	[SerializeField]
	private Sprite capturedWhiteRook;
	[SerializeField]
	private Sprite capturedWhiteKnight;
	[SerializeField]
	private Sprite capturedWhiteBishop;
	[SerializeField]
	private Sprite capturedWhiteQueen;
	[SerializeField]
	private Sprite capturedWhiteKing;
	[SerializeField]
	private Sprite capturedWhitePawn;

	[SerializeField]
	private Sprite capturedBlackRook;
	[SerializeField]
	private Sprite capturedBlackKnight;
	[SerializeField]
	private Sprite capturedBlackBishop;
	[SerializeField]
	private Sprite capturedBlackQueen;
	[SerializeField]
	private Sprite capturedBlackKing;
	[SerializeField]
	private Sprite capturedBlackPawn;

	/// <summary>
	/// Holds whichever PawnSprites ran Awake most recently, and becomes null once that one is
	/// destroyed.
	/// </summary>
	private static PawnSprites instance;

	public static PawnSprites Instance {
		get {
			return instance;
		}
	}

	void Awake () {
		instance = this;
	}

	void OnDestroy () {
		instance = null;
	}

	/// <summary>
	/// Returns the on-board sprite for a single-letter piece code; for example, "n" gives the black
	/// knight. Any other string, including null or a multi-letter code, falls to default and
	/// returns null.
	/// </summary>
	public Sprite getPawnSprite (string pawnName) {
		switch (pawnName) {
		case "R":
			return whiteRook;
		case "r":
			return blackRook;
		case "N":
			return whiteKnight;
		case "n":
			return blackKnight;
		case "B":
			return whiteBishop;
		case "b":
			return blackBishop;
		case "Q":
			return whiteQueen;
		case "q":
			return blackQueen;
		case "K":
			return whiteKing;
		case "k":
			return blackKing;
		case "P":
			return whitePawn;
		case "p":
			return blackPawn;
		default:
			return null;
		}
	}


	/// <summary>
	/// Uses the same letter mapping as getPawnSprite, but returns the captured-piece sprites;
	/// unknown codes return null.
	/// </summary>
	public Sprite getCapturedPawnSprite (string pawnName) {
		switch (pawnName) {
		case "R":
			return capturedWhiteRook;
		case "r":
			return capturedBlackRook;
		case "N":
			return capturedWhiteKnight;
		case "n":
			return capturedBlackKnight;
		case "B":
			return capturedWhiteBishop;
		case "b":
			return capturedBlackBishop;
		case "Q":
			return capturedWhiteQueen;
		case "q":
			return capturedBlackQueen;
		case "K":
			return capturedWhiteKing;
		case "k":
			return capturedBlackKing;
		case "P":
			return capturedWhitePawn;
		case "p":
			return capturedBlackPawn;
		default:
			return null;
		}
	}
}
