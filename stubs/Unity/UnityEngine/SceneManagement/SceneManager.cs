// Stand-in for UnityEngine.SceneManagement: scenes are declared by the start (index -> the root objects it builds).
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        public int buildIndex { get; internal set; }
        public string name { get; internal set; }
        public bool isLoaded { get { return true; } }
        public bool IsValid() { return name != null; }
    }

    public static class SceneManager
    {
        static readonly Dictionary<int, (string name, Action build)> scenes = new Dictionary<int, (string, Action)>();
        static Scene active;

        public static event Action<Scene, LoadSceneMode> sceneLoaded;
        public static event Action<Scene> sceneUnloaded;
        public static int sceneCountInBuildSettings { get { return scenes.Count; } }

        /// <summary>Declares a scene: what the scene file would hold, built by the start.</summary>
        public static void Declare(int buildIndex, string name, Action build) { scenes[buildIndex] = (name, build); }

        public static Scene GetActiveScene() { return active; }

        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single)
        {
            var scene = scenes[sceneBuildIndex];
            if (mode == LoadSceneMode.Single)
            {
                Scene old = active;
                Engine.UnloadScene();
                if (old.IsValid()) sceneUnloaded?.Invoke(old);
            }
            active = new Scene { buildIndex = sceneBuildIndex, name = scene.name };
            scene.build();
            sceneLoaded?.Invoke(active, mode);
        }

        public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            foreach (var pair in scenes) if (pair.Value.name == sceneName) { LoadScene(pair.Key, mode); return; }
            throw new ArgumentException("Scene '" + sceneName + "' is not declared");
        }

        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single)
        {
            AsyncOperation op = new AsyncOperation();
            Engine.Post(() => { LoadScene(sceneBuildIndex, mode); op.Complete(); });
            return op;
        }
    }
}
