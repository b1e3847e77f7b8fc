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
        // SingleChatListWindow copies these templates per message (addMyChatView, addOpponentsChatView, addGroupInfoView)
        Fact<SingleChatListWindow>("myChatView", new PrefabFact { Hidden = true });
        Fact<SingleChatListWindow>("opponentsChatView", new PrefabFact { Hidden = true });
        Fact<SingleChatListWindow>("groupInfoMessageView", new PrefabFact { Hidden = true });
        // CreateGroupPopup.OnCreateClick reads the typed name from this label; handleChatGroup's HasInstantiatedPrefab<CreateGroupPopup> tests need it gone once closed
        Fact<CreateGroupPopup>("groupName", new PrefabFact { Input = true });
        Fact<CreateGroupPopup>("destroyOnClose", new PrefabFact { Value = true });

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
