// Stand-in for the Unity engine's player: the few members that the host and the tests use to play Unity's part
// (point the data and the saves at folders, create a scene's roots, run a frame, set input).
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Engine
    {
        /// <summary>Folder that Resources.Load reads: the game's src/Resources, copied beside the program.</summary>
        public static string DataPath = Path.Combine(AppContext.BaseDirectory, "Resources");

        /// <summary>Folder of this machine's save: the Soomla key-value store keeps its file here.</summary>
        public static string SavePath = Path.Combine(Directory.GetCurrentDirectory(), "save");

        /// <summary>Folder of the Google Play stand-in's saved games (the "cloud"), shared by every save folder.</summary>
        public static string CloudPath = Path.Combine(Directory.GetCurrentDirectory(), "cloud");

        /// <summary>Called with a scene's name when the game loads it: the host creates that scene's root objects.</summary>
        public static Action<string> SceneLoader;

        /// <summary>Set by Application.Quit.</summary>
        public static bool QuitRequested;

        /// <summary>The last URL that Application.OpenURL was given.</summary>
        public static string OpenedUrl;

        /// <summary>Exceptions thrown by the game's messages and coroutines, logged and caught as Unity does.</summary>
        public static readonly List<Exception> Exceptions = new List<Exception>();

        /// <summary>Runs one frame of the given length in seconds.</summary>
        public static void Frame(float deltaTime) { Runtime.Frame(deltaTime); }

        /// <summary>Loads a scene at once, as the first scene of a player is.</summary>
        public static void LoadScene(string sceneName) { Runtime.LoadScene(sceneName); }

        /// <summary>Creates a scene root object from a prefab under Resources, named as in the scene.</summary>
        public static GameObject Spawn(string prefabPath)
        {
            return (GameObject)Serializer.Instantiate(Resources.Load<GameObject>(prefabPath), null, null, Path.GetFileName(prefabPath));
        }

        /// <summary>Seeds Random, so that a run can be repeated.</summary>
        public static void SeedRandom(int seed) { Random.s_Random = new System.Random(seed); }

        /// <summary>Sets an input axis, as a player's stick or button would.</summary>
        public static void SetAxis(string name, float value) { Input.s_Axes[name] = value; }

        /// <summary>Sets the touches of the next frames.</summary>
        public static void SetTouches(params Touch[] touches) { Input.s_Touches.Clear(); Input.s_Touches.AddRange(touches); }

        /// <summary>Sets the names of the connected joysticks.</summary>
        public static void SetJoystickNames(params string[] names) { Input.s_JoystickNames = names; }
    }
}
