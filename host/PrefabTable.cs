// What the prefab files hold that the blank-prefab builder can't read off the types, keyed by component type and field name:
// the component a row prototype carries, template lists, the state no code sets, and fields that point at one shared object.
// Only facts that a job of src/ needs, each traceable to the code that reads it; never what the code computes.
using System.Collections.Generic;
using UnityEngine;

public static class PrefabTable
{
    static void Fact<T>(string field, PrefabFact fact) { Resources.Facts[(typeof(T), field)] = fact; }

    public static void Declare()
    {
        // Account and app shell
        // ProfileViewPopUp.Awake and SetData copy their first row
        Fact<ProfileViewPopUp>("tournamentGamesList", new PrefabFact { Elements = 1 });
        Fact<ProfileViewPopUp>("categoryButtonList", new PrefabFact { Elements = 1 });
        // PlayerProfilePopup compares the stored gender with these labels and sends them
        Fact<PlayerProfilePopup>("maleText", new PrefabFact { Text = "Male" });
        Fact<PlayerProfilePopup>("femaleText", new PrefabFact { Text = "Female" });
        // SetData shows the stored gender through OnMaleSelected/OnFemalSelected, which act only on a toggle that is on: both start on
        Fact<PlayerProfilePopup>("maleButton", new PrefabFact { On = true });
        Fact<PlayerProfilePopup>("femaleButton", new PrefabFact { On = true });
        // OnOffSwitch reads its state off the sign of the knob's x: it starts off, to the left
        Fact<OnOffSwitch>("onoffhider", new PrefabFact { Position = new Vector3(-20, 0, 0) });
        // RatingPopup: the rating is the count of the chosen row's stars
        Fact<RatingPopup>("excellentStars", new PrefabFact { Elements = 5 });
        Fact<RatingPopup>("veryGoodStars", new PrefabFact { Elements = 4 });
        Fact<RatingPopup>("goodStars", new PrefabFact { Elements = 3 });
        Fact<RatingPopup>("okayStars", new PrefabFact { Elements = 2 });
        Fact<RatingPopup>("notBadStars", new PrefabFact { Elements = 1 });

        // Academy
        Fact<UsersScrollPanel>("itemPrototype", new PrefabFact { Carries = typeof(UserLinkPrefab) });
        // BatchesScrollList.Initialize gives its list view no prototype: the list view's own is the row
        Fact<BatchesScrollList>("dynamicScrolLView", new PrefabFact { Inner = new Dictionary<string, PrefabFact> { ["itemPrototype"] = new PrefabFact { Carries = typeof(GroupSelectionRow) } } });
        // AcademyDetailsPopup's tabs slide among its four panels; a tab's mark shows once it is picked
        Fact<AcademyDetailsPopup>("panelList", new PrefabFact { Holds = new[] { "infoPanel", "membersList", "coachesList", "batchesList" } });
        foreach (string selected in new[] { "infoSelectedImage", "membersSelectedImage", "coachesSelectedImage", "batchesSelectedImage" })
            Fact<AcademyDetailsPopup>(selected, new PrefabFact { Hidden = true });
        // MarksCardPopup takes each card's picture at the card's size
        Fact<MarksCardPopup>("fullMarksCard", new PrefabFact { Size = new Vector2(1000, 1400) });
        // ProgressViewPopup's chart tabs: a mark shows once a tab is picked
        foreach (string selected in new[] { "timeSpentSelectedImage", "ratingProgressSelectedImage", "playCountSelectedImage" })
            Fact<ProgressViewPopup>(selected, new PrefabFact { Hidden = true });
        Fact<LeaderboardPopup>("itemPrototype", new PrefabFact { Carries = typeof(LeaderBoardPrototype) });
        // SetSeasonEndResponse fills the list view with no Initialize: the list view's own prototype is the row
        Fact<LeaderboardPopup>("dynamicScrollView", new PrefabFact { Inner = new Dictionary<string, PrefabFact> { ["itemPrototype"] = new PrefabFact { Carries = typeof(LeaderBoardPrototype) } } });
        // rearrangeLeaderboard writes the three buttons' labels
        Fact<LeaderboardPopup>("groupButton", new PrefabFact { Text = "" });
        Fact<LeaderboardPopup>("durationButton", new PrefabFact { Text = "" });
        Fact<LeaderboardPopup>("formatButton", new PrefabFact { Text = "" });

        // Chat

        // Wars

        // Play: the game table, the board editor, the PGN list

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
