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

        // Play: the game table, the board editor, the PGN list

        // Tournaments, setup
        // TournamentListPopup: three tab panels, each tab with its My Academy and Global lists (Awake, SetData, selectTopButton index them)
        Fact<TournamentListPopup>("mainPanelList", new PrefabFact { Elements = 3 });
        foreach (string tab in new[] { "running", "upcoming", "completed" })
        {
            Resources.Facts[(typeof(TournamentListPopup), tab + "TournamentList")] = new PrefabFact { Elements = 2 };
            Resources.Facts[(typeof(TournamentListPopup), tab + "TournamentTransformList")] = new PrefabFact { SameAs = tab + "TournamentList" };
            Resources.Facts[(typeof(TournamentListPopup), tab + "SelectedImage")] = new PrefabFact { Hidden = true };
        }
        Fact<TournamentItemListView>("tournamentListItems", new PrefabFact { Carries = typeof(TournamentItemView) });
        // The lobby: the pairing's first TeamPairing alone in its holder (TournamentPairing.Awake takes its siblings),
        // each TeamPairing's sample among PairingLinks only (TeamPairing.Awake), the row prototypes of its lists
        Fact<TournamentPairing>("teamPairingList", new PrefabFact { Elements = 1, Under = "normalScrollContent" });
        Fact<TournamentPairing>("referencePairingLink", new PrefabFact { Carries = typeof(PairingLink) });
        Fact<TeamPairing>("pairingLinkSample", new PrefabFact { Under = "listHolder" });
        Fact<TournamentLeaderboard>("referenceRank", new PrefabFact { Carries = typeof(RankRow) });
        Fact<TournamentLeaderboard>("referenceTeam", new PrefabFact { Carries = typeof(TeamLeaderboard) });
        Fact<TournamentPrizeInfoView>("itemPrototype", new PrefabFact { Carries = typeof(PrizeCategoryView) });
        foreach (string tab in new[] { "leaderboard", "pairing", "prizes" })
            Resources.Facts[(typeof(TournamentBottomBar), tab + "SelectedImage")] = new PrefabFact { Hidden = true };
        // RankRow colours its three labels' Outline and Shadow (an Outline is a Shadow)
        foreach (string label in new[] { "rankText", "nameText", "ratingText" })
            Resources.Facts[(typeof(RankRow), label)] = new PrefabFact { With = typeof(UnityEngine.UI.Outline) };
        // Adding participants: a batch list per category, a group view per batch, a row per student
        Fact<TournamentAddParticipantsPopup>("selectionViewList", new PrefabFact { Elements = 1 });
        Fact<StudentsGroupSelectionListView>("viewPrototype", new PrefabFact { Carries = typeof(CoachingSelectedGroupView) });
        Fact<StudentsGroupSelectionListView>("addingStudentsList", new PrefabFact { Elements = 1 });
        Fact<CoachingSelectedGroupView>("playersList", new PrefabFact { Elements = 1 });
        // Creating and editing: one template row in each list that the popups copy (list[0])
        Fact<ArbiterListEditPanel>("arbiterViewList", new PrefabFact { Elements = 1 });
        Fact<HorizontalButtonScroller>("buttonList", new PrefabFact { Elements = 1 });
        Fact<TournamentPairingTypePopup>("categoryPanelList", new PrefabFact { Elements = 1 });
        Fact<TournamentPairingTypePopup>("categoryPanelTransformList", new PrefabFact { SameAs = "categoryPanelList" });
        Fact<CategoryRoundTimingPanel>("roundTimingList", new PrefabFact { Elements = 1 });
        Fact<AddTournamentPrizesPopup>("prizePanelList", new PrefabFact { Elements = 1 });
        Fact<CreatePrizePanel>("prizeRowList", new PrefabFact { Elements = 1 });
        Fact<SinglePlayerExcludePopup>("roundButtonList", new PrefabFact { Elements = 1 });
        Fact<ExcludePlayerListPanel>("dynamicScroll", new PrefabFact { Rows = typeof(RankRow) });
        // A bottom bar of tabs: a button and a panel per tab (the categories popup and the rules popup have three)
        Fact<BottomBarButtonsLayout>("buttonList", new PrefabFact { Elements = 3 });
        Fact<BottomBarButtonsLayout>("panelList", new PrefabFact { Elements = 3 });
        // The categories popup: the male and female age buttons are children 0 and 1 of each age row (setAgeCategoryButton)
        Fact<TournamentCategoriesDisplayPopup>("ageCategoryButtonsHolderList", new PrefabFact { Elements = 1 });
        foreach (string list in new[] { "maleAgeCategoryButtonList", "femaleAgeCategoryButtonList" })
            Resources.Facts[(typeof(TournamentCategoriesDisplayPopup), list)] = new PrefabFact { Elements = 1, Under = "ageCategoryButtonsHolderList" };
        foreach (string list in new[] { "ratingCategoryButtonList", "generalCategoryButtonList" })
            Resources.Facts[(typeof(TournamentCategoriesDisplayPopup), list)] = new PrefabFact { Elements = 1 };

        // Tournaments, running
        // The result popup: a prize list button per winners display (refreshView copies the first)
        Fact<TournamentResultPopup>("prizeButtonList", new PrefabFact { Elements = 1 });

        // Arbiter calls

        // Puzzles

        // Courses, the library

        // Courses, answering

        // Online coaching

        // Media
    }
}
