// The four scenes' root objects, as Unity's scene files would hold them: each scene is a folder under
// Resources/Scenes named after it, and each root object a prefab in that folder, created in file-name order.
using System;
using System.IO;
using System.Linq;
using UnityEngine;

namespace Host
{
    public static class Scenes
    {
        public const string START = "StartGame Scene";

        /// <summary>Creates the root objects of the scene being loaded.</summary>
        public static void Create(string sceneName)
        {
            Debug.Log("Host: scene '" + sceneName + "' loaded");
            string folder = Path.Combine(Engine.DataPath, "Scenes", sceneName);
            if (!Directory.Exists(folder)) return;
            foreach (string file in Directory.GetFiles(folder, "*.json").OrderBy(f => f, StringComparer.Ordinal))
                Engine.Spawn("Scenes/" + sceneName + "/" + Path.GetFileNameWithoutExtension(file));
        }
    }
}
