// Stand-in for UnityEngine.Resources: loads the game's assets and prefabs from JSON files under Engine.DataPath,
// the same object for the same path; art that has no file is a blank placeholder named after its path.
using System;

namespace UnityEngine
{
    public static class Resources
    {
        public static Object Load(string path) { return Load(path, typeof(Object)); }

        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

        public static Object Load(string path, Type systemTypeInstance) { return Serializer.Load(path, systemTypeInstance); }

        public static AsyncOperation UnloadUnusedAssets()
        {
            var op = new AsyncOperation();
            op.Complete();
            return op;
        }

        public static Object GetBuiltinResource(Type type, string path) { return Serializer.Load(path, type); }
    }
}
