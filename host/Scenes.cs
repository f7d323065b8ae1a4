// The four scenes' root objects, as Unity's scene files would hold them: each root is a prefab under Resources/Scenes.
using System.Collections.Generic;
using UnityEngine;

namespace Host
{
    public static class Scenes
    {
        public const string START = "StartGame Scene";

        private static readonly Dictionary<string, string[]> s_Roots = new Dictionary<string, string[]>
        {
            { START, new[] { "Scenes/Game" } },
            { "MainMenu Scene", new string[0] },
            { "Loading Scene", new string[0] },
            { "Flight Scene", new string[0] },
        };

        /// <summary>Creates the root objects of the scene being loaded.</summary>
        public static void Create(string sceneName)
        {
            Debug.Log("Host: scene '" + sceneName + "' loaded");
            foreach (string root in s_Roots[sceneName]) Engine.Spawn(root);
        }
    }
}
