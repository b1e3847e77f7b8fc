// Stand-in for UnityEngine.SceneManagement: scenes are declared by the start (index -> the root objects it builds).
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single }

    public static class SceneManager
    {
        static readonly Dictionary<int, Action> scenes = new Dictionary<int, Action>();

        /// <summary>Declares a scene: what the scene file would hold, built by the start.</summary>
        public static void Declare(int buildIndex, Action build) { scenes[buildIndex] = build; }

        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single)
        {
            Action build = scenes[sceneBuildIndex];
            if (mode == LoadSceneMode.Single)
            {
                Engine.UnloadScene();
            }
            build();
        }

        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single)
        {
            AsyncOperation op = new AsyncOperation();
            Engine.Post(() => { LoadScene(sceneBuildIndex, mode); op.Complete(); });
            return op;
        }
    }
}
