// What the prefab files hold that the blank-prefab builder can't read off the types, keyed by component type and field name:
// the component a row prototype carries, template lists, the state no code sets, and fields that point at one shared object.
// Only facts that a job of src/ needs, each traceable to the code that reads it; never what the code computes.
using UnityEngine;

public static class PrefabTable
{
    static void Fact<T>(string field, PrefabFact fact) { Resources.Facts[(typeof(T), field)] = fact; }

    public static void Declare()
    {
        // Account and app shell

        // Academy

        // Chat

        // Wars
        Fact<TeamSelectionPanel>("itemPrototype", new PrefabFact { Carries = typeof(GroupSelectionRow) });
        Fact<WarsScrollPanel>("gameLinkPrefabReference", new PrefabFact { Carries = typeof(GameLinkPrefab) });
        Fact<WarsScrollPanel>("pgnLinkPrefabReference", new PrefabFact { Carries = typeof(PGNLinkPrefab) });
        // OpponentsSearchPopup.SetData shows one or four players a team
        Fact<OpponentsSearchPopup>("teamAList", new PrefabFact { Elements = 4 });
        Fact<OpponentsSearchPopup>("teamBList", new PrefabFact { Elements = 4 });
        // The tab marks start hidden: each tab method opens its tab only while its mark is hidden
        foreach (string mark in new[] { "myWarsSelectedImage", "warRequestSelectedImage", "watchWarSelectedImage", "completedWarSelectedImage" })
            Fact<WarZonePopup>(mark, new PrefabFact { Hidden = true });
        foreach (string mark in new[] { "teamGroupSelectedImage", "challengeAcademySelectedImage", "fightInAGroupSelectedImage", "fightAFriendSelectedImage", "fightACoachSelectedImage", "fightAComputerSelectedImage" })
            Fact<OpponentsSelectionPanel>(mark, new PrefabFact { Hidden = true });

        // Play: the game table, the board editor, the PGN list
        // The game end popups show each player of a team (four at most) with the rating change
        Fact<BaseGameEndPopup>("winnerProfileList", new PrefabFact { Elements = 4, Carries = typeof(PlayerViewNonGame) });
        Fact<DrawPopup>("opponentProfileList", new PrefabFact { Elements = 4, Carries = typeof(PlayerViewNonGame) });
        // The board editor: the submit button's label (PuzzleSolver sets it), the en passant row that the popup copies for each square
        Fact<PuzzleSolver>("submitButton", new PrefabFact { Text = "Submit" });
        Fact<EnPassantOptionsPopup>("enPassantList", new PrefabFact { Elements = 1 });

        // Tournaments, setup

        // Tournaments, running

        // Arbiter calls

        // Puzzles

        // Courses, the library

        // Courses, answering

        // Online coaching

        // Media
    }
}
