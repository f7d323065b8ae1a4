// Stand-in for UnityEngine.ScriptableObject: a data asset, loaded from JSON by Resources or made in code.
using System;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            var so = (T)Activator.CreateInstance(typeof(T), true);
            so.name = "";
            Serializer.Defaults(so, 0);
            return so;
        }
    }
}
