// The app's scenes by build index, under every name the variants use for them: one set of numbers (Scene0Controller.SwitchScene).
public enum Scene
{
    Scene0 = 0,
    Splash = 1,
    LoginScene = 2,
    Lobby = 3,
    Chat = 4,
    GameTable = 5,
    TournamentLobby = 6
}

public enum SceneType
{
    HomeScreen = (int)Scene.Lobby,
    ChatScreen = (int)Scene.Chat,
    GameTableScene = (int)Scene.GameTable,
    TournamentLobby = (int)Scene.TournamentLobby
}

public enum Scenes
{
    Scene_Coaching = (int)Scene.Lobby
}

public enum SwitchScene
{
    PuzzleListPopup = (int)Scene.Lobby
}

public class ViewState
{
    public enum ViewStates
    {
        LOBBYSTATE = (int)Scene.Lobby
    }
}

public static class SceneUtils
{
    public enum SceneId
    {
        Chat = (int)Scene.Chat
    }
}
