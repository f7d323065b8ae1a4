// Stand-in for Unity's serialization: reads assets and prefabs from JSON as Unity would deserialize them
// (public and [SerializeField] fields; left-out arrays, lists and serializable classes made empty), and
// clones objects and whole hierarchies for Instantiate, references inside a copy pointing into the copy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    internal static class Serializer
    {
        private const BindingFlags FIELDS = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        private static readonly Dictionary<string, Object> s_Assets = new Dictionary<string, Object>();
        private static readonly Dictionary<string, Type> s_Types = new Dictionary<string, Type>();

        #region Loading

        internal static Object Load(string path, Type type)
        {
            if (!s_Assets.TryGetValue(path, out Object asset))
            {
                string file = Path.Combine(Engine.DataPath, path + ".json");
                // A missing file gives null, except for art types, which get a blank object named
                // after the path, unlike Unity's Resources.Load, which returns null for any
                // missing asset.
                if (File.Exists(file)) asset = Read(path, JsonDocument.Parse(File.ReadAllText(file)).RootElement);
                else if (IsArt(type)) s_Assets[path] = asset = Create(type == typeof(Texture) ? typeof(Texture2D) : type, Path.GetFileName(path));
            }
            if (asset is GameObject go && typeof(Component).IsAssignableFrom(type)) return go.GetComponent(type);
            return type.IsInstanceOfType(asset) ? asset : null;
        }

        private static bool IsArt(Type type)
        {
            return type != typeof(Object) && !typeof(GameObject).IsAssignableFrom(type) && !typeof(Component).IsAssignableFrom(type)
                && !typeof(ScriptableObject).IsAssignableFrom(type);
        }

        private static Object Create(Type type, string name)
        {
            var o = (Object)Activator.CreateInstance(type, true);
            o.name = name;
            return o;
        }

        private static Object Read(string path, JsonElement root)
        {
            string name = Path.GetFileName(path);
            if (root.TryGetProperty("$type", out JsonElement typeName))
            {
                Object asset = Create(FindType(typeName.GetString()), name);
                s_Assets[path] = asset;
                Fill(asset, root, null);
                return asset;
            }
            var fills = new List<KeyValuePair<Component, JsonElement>>();
            GameObject prefab = Build(root, null, fills);
            prefab.name = name;
            s_Assets[path] = prefab;
            foreach (var f in fills) Fill(f.Key, f.Value, prefab);
            return prefab;
        }

        internal static Type FindType(string name)
        {
            if (!s_Types.TryGetValue(name, out Type type))
            {
                var all = new[] { Assembly.Load("Assembly-CSharp"), typeof(Object).Assembly }.SelectMany(a => a.GetTypes()).ToList();
                type = all.FirstOrDefault(t => t.FullName == name) ?? all.FirstOrDefault(t => t.Name == name)
                    ?? throw new InvalidOperationException("Unknown type in data: " + name);
                s_Types[name] = type;
            }
            return type;
        }

        private static GameObject Build(JsonElement node, Transform parent, List<KeyValuePair<Component, JsonElement>> fills)
        {
            var go = new GameObject(node.TryGetProperty("name", out JsonElement n) ? n.GetString() : "GameObject", false);
            if (node.TryGetProperty("active", out JsonElement active)) go.m_ActiveSelf = active.GetBoolean();
            if (node.TryGetProperty("layer", out JsonElement layer)) go.m_Layer = layer.GetInt32();
            go.transform.SetParent(parent);
            if (node.TryGetProperty("position", out JsonElement p)) go.transform.localPosition = (Vector3)Convert(p, typeof(Vector3), null);
            if (node.TryGetProperty("scale", out JsonElement s)) go.transform.localScale = (Vector3)Convert(s, typeof(Vector3), null);
            if (node.TryGetProperty("rotation", out JsonElement r))
            {
                var e = (Vector3)Convert(r, typeof(Vector3), null);
                go.transform.localRotation = Quaternion.Euler(e.x, e.y, e.z);
            }
            if (node.TryGetProperty("components", out JsonElement components))
                foreach (JsonElement c in components.EnumerateArray())
                    fills.Add(new KeyValuePair<Component, JsonElement>(go.AddComponent(FindType(c.GetProperty("$type").GetString())), c));
            if (node.TryGetProperty("children", out JsonElement children))
                foreach (JsonElement c in children.EnumerateArray()) Build(c, go.transform, fills);
            return go;
        }

        private static void Fill(object target, JsonElement json, GameObject prefab)
        {
            foreach (JsonProperty p in json.EnumerateObject())
            {
                if (p.Name.StartsWith("$")) continue;
                // Any instance field can be set here, private or readonly alike, though Unity's
                // deserialization fills only the fields it serializes.
                FieldInfo f = Field(target.GetType(), p.Name);
                if (f != null) { f.SetValue(target, Convert(p.Value, f.FieldType, prefab)); continue; }
                // A name that matches no field may set a property, and one that matches neither
                // throws, unlike Unity, which writes only fields and skips data it cannot match.
                PropertyInfo prop = target.GetType().GetProperty(p.Name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                if (prop == null || !prop.CanWrite) throw new InvalidOperationException("No field " + p.Name + " on " + target.GetType());
                prop.SetValue(target, Convert(p.Value, prop.PropertyType, prefab));
            }
            Defaults(target, 0);
        }

        private static FieldInfo Field(Type type, string name)
        {
            for (Type t = type; t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(name, FIELDS);
                if (f != null) return f;
            }
            return null;
        }

        private static object Convert(JsonElement e, Type t, GameObject prefab)
        {
            if (e.ValueKind == JsonValueKind.Null) return t.IsValueType ? Activator.CreateInstance(t) : null;
            if (t == typeof(string)) return e.ValueKind == JsonValueKind.String ? e.GetString() : e.GetRawText();
            if (t.IsEnum) return e.ValueKind == JsonValueKind.String ? Enum.Parse(t, e.GetString()) : Enum.ToObject(t, e.GetInt64());
            if (t == typeof(bool)) return e.GetBoolean();
            if (t.IsPrimitive || t == typeof(decimal)) return System.Convert.ChangeType(e.GetDouble(), t);
            if (typeof(Object).IsAssignableFrom(t)) return Reference(e, t, prefab);
            if (t.IsArray)
            {
                var items = e.EnumerateArray().Select(x => Convert(x, t.GetElementType(), prefab)).ToArray();
                Array a = Array.CreateInstance(t.GetElementType(), items.Length);
                for (int i = 0; i < items.Length; i++) a.SetValue(items[i], i);
                return a;
            }
            if (IsList(t))
            {
                var list = (IList)Activator.CreateInstance(t);
                foreach (JsonElement x in e.EnumerateArray()) list.Add(Convert(x, t.GetGenericArguments()[0], prefab));
                return list;
            }
            Type concrete = e.ValueKind == JsonValueKind.Object && e.TryGetProperty("$type", out JsonElement tn) ? FindType(tn.GetString()) : t;
            object value = New(concrete);
            if (e.ValueKind == JsonValueKind.Array)
            {
                FieldInfo[] fields = concrete.GetFields(FIELDS);
                int i = 0;
                foreach (JsonElement x in e.EnumerateArray()) { fields[i].SetValue(value, Convert(x, fields[i].FieldType, prefab)); i++; }
                return value;
            }
            Fill(value, e, prefab);
            return value;
        }

        /// <summary>"/a/b" names an object inside the same prefab; any other string is a path under Resources; an object with
        /// "$type" is an asset written inline.</summary>
        private static Object Reference(JsonElement e, Type t, GameObject prefab)
        {
            if (e.ValueKind == JsonValueKind.Object)
            {
                Object inline = Create(FindType(e.GetProperty("$type").GetString()), "");
                Fill(inline, e, prefab);
                return inline;
            }
            string path = e.GetString();
            if (!path.StartsWith("/"))
            {
                Object asset = Load(path, t);
                if (asset == null) Debug.LogWarning("Missing asset " + path + " (" + t.Name + ")");
                return asset;
            }
            Transform found = path == "/" ? prefab.transform : prefab.transform.Find(path.Substring(1));
            if (found == null) throw new InvalidOperationException("No object " + path + " in prefab " + prefab.name);
            if (t == typeof(GameObject)) return found.gameObject;
            return found.gameObject.GetComponent(t);
        }

        /// <summary>As Unity, a class without a parameterless constructor is made without running one.</summary>
        private static object New(Type t)
        {
            return t.IsValueType || t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes) != null
                ? Activator.CreateInstance(t, true) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
        }

        private static bool IsList(Type t) { return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>); }

        #endregion
        #region Unity's serialization rules

        /// <summary>A field Unity would serialize: public or [SerializeField], not static, readonly, [NonSerialized] or a delegate.</summary>
        private static bool IsSerialized(FieldInfo f)
        {
            if (f.IsStatic || f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false) || typeof(Delegate).IsAssignableFrom(f.FieldType)) return false;
            return f.IsPublic || f.IsDefined(typeof(SerializeField), true);
        }

        private static bool IsSerializableClass(Type t)
        {
            return t.IsClass && !typeof(Object).IsAssignableFrom(t) && t != typeof(string) && t.IsDefined(typeof(SerializableAttribute), false)
                && !t.IsAbstract && !typeof(Delegate).IsAssignableFrom(t) && t.Assembly != typeof(object).Assembly;
        }

        private static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (Type t = type; t != null && t.Assembly != typeof(Object).Assembly && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(FIELDS))
                    if (IsSerialized(f)) yield return f;
        }

        /// <summary>As in Unity, a left-out string is empty, a left-out array or list is empty and a serializable class is new.</summary>
        internal static void Defaults(object target, int depth)
        {
            // Nested serializable classes are filled only to depth 7, eight levels, where Unity's
            // serialization depth limit is ten levels.
            if (depth > 7) return;
            foreach (FieldInfo f in SerializedFields(target.GetType()))
            {
                if (f.GetValue(target) != null) continue;
                Type t = f.FieldType;
                if (t == typeof(string)) f.SetValue(target, "");
                else if (t.IsArray) f.SetValue(target, Array.CreateInstance(t.GetElementType(), 0));
                else if (IsList(t)) f.SetValue(target, Activator.CreateInstance(t));
                else if (IsSerializableClass(t))
                {
                    object value = New(t);
                    Defaults(value, depth + 1);
                    f.SetValue(target, value);
                }
            }
        }

        #endregion
        #region Cloning

        internal static Object Instantiate(Object original, Vector3? position, Quaternion? rotation, string name = null)
        {
            if (original is GameObject || original is Component)
            {
                GameObject source = original as GameObject ?? ((Component)original).gameObject;
                var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
                GameObject root = CloneObject(source, null, map);
                foreach (var pair in map.ToList())
                    if (pair.Key is Component c && !(c is Transform)) CopyFields(c, pair.Value, map);
                root.name = name ?? source.name + "(Clone)";
                if (position.HasValue) root.transform.position = position.Value;
                if (rotation.HasValue) root.transform.rotation = rotation.Value;
                Runtime.AddToScene(root);
                return (Object)map[original];
            }
            Object copy = Create(original.GetType(), original.name + "(Clone)");
            CopyFields(original, copy, new Dictionary<object, object>(ReferenceEqualityComparer.Instance));
            return copy;
        }

        private static GameObject CloneObject(GameObject source, Transform parent, Dictionary<object, object> map)
        {
            var go = new GameObject(source.name, false) { m_ActiveSelf = source.m_ActiveSelf, m_Layer = source.m_Layer };
            go.transform.SetParent(parent);
            go.transform.localPosition = source.transform.localPosition;
            go.transform.localRotation = source.transform.localRotation;
            go.transform.localScale = source.transform.localScale;
            map[source] = go;
            map[source.transform] = go.transform;
            foreach (Component c in source.m_Components)
            {
                if (c is Transform) continue;
                Component copy = go.AddComponent(c.GetType());
                if (c is Behaviour b) ((Behaviour)copy).m_Enabled = b.m_Enabled;
                map[c] = copy;
            }
            foreach (Transform child in source.transform.m_Children) CloneObject(child.gameObject, go.transform, map);
            return go;
        }

        /// <summary>Copies what Unity would serialize; a stand-in's own components keep all their values.</summary>
        private static void CopyFields(object source, object target, Dictionary<object, object> map)
        {
            for (Type t = source.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component)
                 && t != typeof(ScriptableObject) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
            {
                bool stub = t.Assembly == typeof(Object).Assembly;
                foreach (FieldInfo f in t.GetFields(FIELDS))
                    if (!f.IsStatic && !typeof(Delegate).IsAssignableFrom(f.FieldType) && (stub ? !f.IsInitOnly : IsSerialized(f)))
                        f.SetValue(target, CopyValue(f.GetValue(source), map, 0));
            }
        }

        private static object CopyValue(object v, Dictionary<object, object> map, int depth)
        {
            if (v == null || v is string || v.GetType().IsValueType) return v;
            if (v is Object o) return map.TryGetValue(o, out object mapped) ? mapped : o;
            if (v is Array a)
            {
                Array copy = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) copy.SetValue(CopyValue(a.GetValue(i), map, depth), i);
                return copy;
            }
            if (IsList(v.GetType()))
            {
                var copy = (IList)Activator.CreateInstance(v.GetType());
                foreach (object x in (IList)v) copy.Add(CopyValue(x, map, depth));
                return copy;
            }
            if (IsSerializableClass(v.GetType()) && depth < 8)
            {
                object copy = New(v.GetType());
                foreach (FieldInfo f in SerializedFields(v.GetType())) f.SetValue(copy, CopyValue(f.GetValue(v), map, depth + 1));
                return copy;
            }
            // Other reference values, such as a dictionary or a class without [Serializable], are
            // shared with the original, unlike Unity, which does not serialize them, so its copy
            // keeps what its own constructor gave.
            return v;
        }

        #endregion
    }
}
