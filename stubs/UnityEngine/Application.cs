// Stand-in for UnityEngine.Application and UnityEngine.SceneManagement: quitting, URLs and scene loading.
using System;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        public static string loadedLevelName { get; internal set; } = "";

        public static string dataPath { get { return Engine.DataPath; } }

        /// <summary>
        /// Unity closes the player on Quit; this stub sets Engine.QuitRequested instead.
        /// </summary>
        public static void Quit() { Engine.QuitRequested = true; }

        /// <summary>Opens nothing here; the last URL is kept.</summary>
        public static void OpenURL(string url) { Engine.OpenedUrl = url; }

        public static void LoadLevel(string name) { Runtime.QueueLoad(name); }

        public static AsyncOperation LoadLevelAsync(string name) { return Runtime.QueueLoad(name); }
    }
}

namespace UnityEngine.SceneManagement
{
    /// <summary>
    /// Only Single exists in this stub; Unity also has Additive.
    /// </summary>
    public enum LoadSceneMode { Single }

    public static class SceneManager
    {
        public static void LoadScene(string sceneName, LoadSceneMode mode) { Runtime.QueueLoad(sceneName); }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode) { return Runtime.QueueLoad(sceneName); }
    }
}
