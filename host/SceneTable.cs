// The scenes the app's build holds: index -> the root objects and the controller each scene file would hold.
using System;
using Messages;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class SceneTable
{
    public static void Declare()
    {
        // Maps prefab names to the component types they build. These names, and the facts from
        // PrefabTable.Declare, are registered before any scene is declared, so they are in place
        // by the time Program.Start loads scene 0 and the builders below run.
        Resources.TypeNames["SettingsPrefab"] = typeof(Settings);
        Resources.TypeNames["onoff_switch"] = typeof(OnOffSwitch);
        Resources.TypeNames["VideoCallApp"] = typeof(Byn.Unity.Examples.CallApp);
        Resources.TypeNames["menu_icon"] = typeof(MenuBar);
        Resources.TypeNames["settings_icon"] = typeof(SettingsIcon);
        Resources.TypeNames["Player_buttons"] = typeof(PlayerButtons);
        Resources.TypeNames["thought_pannel"] = typeof(ThoughtPannel);
        Resources.TypeNames["UploadImagePopUpNew"] = typeof(UploadImagePopUp);
        PrefabTable.Declare();

        // Scene 0 builds one root that carries Scene0Controller. The shared services are added to
        // that same root as blank components, and DisconnectionView is parented beneath it. The
        // six layers after it each spawn as roots of their own.
        SceneManager.Declare(0, () =>
        {
            GameObject root = Resources.BuildPrefab(typeof(Scene0Controller));
            // PawnSprites: Board, SinglePawn, PawnPromotionPopup and ViewUtils.PrepareBoard read its Instance in every scene
            foreach (Type t in new[] { typeof(SQLConnection), typeof(TrackingUtility), typeof(AudioObject), typeof(MessageHandler), typeof(HeartbeatHandler), typeof(PawnSprites) })
                Resources.AddBlank(root, t);
            // Passing false to SetParent keeps the view's local position, rotation and scale
            // rather than changing them to hold its world placement.
            Resources.BuildPrefab(typeof(DisconnectionView)).transform.SetParent(root.transform, false);
            Spawn(root);
            foreach (Type t in new[] { typeof(PopupLayer), typeof(LoginHandler), typeof(CommonSprites), typeof(UtilsLayer), typeof(Toast), typeof(ShortcutsLayer) })
                Spawn(Resources.BuildPrefab(t));
        });
        // Scenes 1 through 6 each hold a single root, built from their controller's prefab.
        SceneManager.Declare(1, () => Spawn(Resources.BuildPrefab(typeof(SplashController))));
        SceneManager.Declare(2, () => Spawn(Resources.BuildPrefab(typeof(LoginController))));
        SceneManager.Declare(3, () => Spawn(Resources.BuildPrefab(typeof(LobbyController))));
        SceneManager.Declare(4, () => Spawn(Resources.BuildPrefab(typeof(ChatController))));
        SceneManager.Declare(5, () => Spawn(Resources.BuildPrefab(typeof(GameTableController))));
        SceneManager.Declare(6, () => Spawn(Resources.BuildPrefab(typeof(TournamentLobbyController))));
    }

    /// <summary>A scene's root object, under the Canvas that holds its UI (OpenHyperlinks.Start looks for it).</summary>
    static void Spawn(GameObject root)
    {
        // A Canvas is added only when the root lacks one, so a prefab that already carries a
        // Canvas does not get a second.
        if (root.GetComponent<Canvas>() == null) root.AddComponent<Canvas>();
        Engine.Spawn(root);
    }
}
