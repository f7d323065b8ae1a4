// Stand-in for the Unity player loop: the scene's objects, the messages sent by name, coroutines, Invoke,
// deferred Destroy and scene loading. Engine.Frame runs one frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    internal static class Runtime
    {
        private static readonly List<GameObject> s_Objects = new List<GameObject>();
        private static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        private static readonly List<Invocation> s_Invokes = new List<Invocation>();
        private static readonly List<Object> s_PendingDestroy = new List<Object>();
        private static readonly List<KeyValuePair<string, AsyncOperation>> s_PendingLoads = new List<KeyValuePair<string, AsyncOperation>>();
        private static readonly Dictionary<(Type, string), MethodInfo> s_Methods = new Dictionary<(Type, string), MethodInfo>();

        private sealed class Invocation { public MonoBehaviour Target; public string Method; public float Time; }

        internal static IEnumerable<GameObject> SceneObjects() { return s_Objects.Where(go => !go.m_Destroyed).ToList(); }

        internal static void Register(GameObject go) { s_Objects.Add(go); }

        /// <summary>The components of type T on the active scene objects.</summary>
        internal static List<T> ActiveComponents<T>()
        {
            return s_Objects.Where(go => go.activeInHierarchy).SelectMany(go => go.m_Components.OfType<T>()).ToList();
        }

        #region Messages

        private static MethodInfo Find(Type type, string name)
        {
            if (s_Methods.TryGetValue((type, name), out MethodInfo m)) return m;
            for (Type t = type; m == null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject) && t != typeof(object); t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                     .FirstOrDefault(x => x.Name == name && x.GetParameters().Length <= 1);
            return s_Methods[(type, name)] = m;
        }

        /// <summary>Calls a message by name, whatever its access, and returns its result; a missing receiver is fine.
        /// An exception is logged as Unity does, and play goes on.</summary>
        internal static object Send(Object c, string name, object arg = null)
        {
            MethodInfo m = Find(c.GetType(), name);
            if (m == null) return null;
            try { return m.Invoke(c, m.GetParameters().Length == 0 ? null : new[] { arg }); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); return null; }
        }

        #endregion
        #region Lifecycle

        internal static void OnComponentAdded(Component c)
        {
            if (c.m_GameObject.activeInHierarchy) Wake(c);
        }

        private static void Wake(Component c)
        {
            if (c.m_Destroyed || !(c is MonoBehaviour b) || !b.m_GameObject.activeInHierarchy) return;
            if (!b.m_Awoken)
            {
                b.m_Awoken = true;
                Send(b, "Awake");
            }
            if (b.m_Enabled && !b.m_Destroyed && b.m_GameObject.activeInHierarchy) SetEnabled(b, true);
        }

        /// <summary>Sends OnEnable or OnDisable when the behaviour's live state changes; OnDisable only after an OnEnable.</summary>
        internal static void SetEnabled(Behaviour b, bool value)
        {
            if (b.m_OnEnabled == value) return;
            b.m_OnEnabled = value;
            Send(b, value ? "OnEnable" : "OnDisable");
        }

        /// <summary>Sends Awake/OnEnable or OnDisable down the hierarchy when an object's active state in the hierarchy changes.</summary>
        internal static void OnActivityChanged(GameObject go, bool wasActive)
        {
            if (!go.m_InScene || go.activeInHierarchy == wasActive) return;
            if (wasActive) DisableHierarchy(go);
            else WakeHierarchy(go);
        }

        private static void DisableHierarchy(GameObject go)
        {
            foreach (Component c in go.m_Components.ToList())
                if (c is MonoBehaviour b) { SetEnabled(b, false); StopCoroutines(b, x => true); }
            foreach (Transform child in go.transform.m_Children.ToList())
                if (child.gameObject.m_ActiveSelf) DisableHierarchy(child.gameObject);
        }

        /// <summary>The object and all its descendants, parents first.</summary>
        internal static IEnumerable<GameObject> Hierarchy(GameObject go)
        {
            yield return go;
            foreach (Transform child in go.transform.m_Children.ToList())
                foreach (GameObject g in Hierarchy(child.gameObject)) yield return g;
        }

        /// <summary>Puts a whole new hierarchy into the scene and wakes it.</summary>
        internal static void AddToScene(GameObject root)
        {
            foreach (GameObject go in Hierarchy(root).ToList())
            {
                go.m_InScene = true;
                s_Objects.Add(go);
            }
            WakeHierarchy(root);
        }

        private static void WakeHierarchy(GameObject go)
        {
            if (!go.activeInHierarchy) return;
            foreach (Component c in go.m_Components.ToList()) Wake(c);
            foreach (Transform child in go.transform.m_Children.ToList()) WakeHierarchy(child.gameObject);
        }

        internal static void Destroy(Object obj)
        {
            if (!Object.IsNull(obj) && !s_PendingDestroy.Contains(obj)) s_PendingDestroy.Add(obj);
        }

        private static void DestroyNow(Object obj)
        {
            if (Object.IsNull(obj)) return;
            if (obj is GameObject go)
            {
                if (go.m_InScene && go.activeInHierarchy) go.SetActive(false);
                foreach (GameObject g in Hierarchy(go).Reverse().ToList())
                {
                    foreach (Component c in g.m_Components.ToList()) DestroyComponent(c, false);
                    g.m_Destroyed = true;
                    s_Objects.Remove(g);
                }
                go.transform.Detach();
            }
            else if (obj is Component c)
            {
                // A Transform is removed here like any other component, unlike Unity, which
                // refuses to destroy a Transform and logs an error.
                DestroyComponent(c, true);
                c.m_GameObject.m_Components.Remove(c);
            }
            else
            {
                if (obj is ScriptableObject) Send(obj, "OnDestroy");
                obj.m_Destroyed = true;
            }
        }

        private static void DestroyComponent(Component c, bool disable)
        {
            if (c is MonoBehaviour b)
            {
                if (disable) SetEnabled(b, false);
                if (b.m_Awoken) Send(b, "OnDestroy");
                StopCoroutines(b, x => true);
            }
            c.m_Destroyed = true;
        }

        #endregion
        #region Frame

        internal static void Frame(float dt)
        {
            Time.Advance(dt);
            List<MonoBehaviour> live = ActiveComponents<MonoBehaviour>();
            foreach (MonoBehaviour b in live) if (b.Live && !b.m_Started) { b.m_Started = true; Send(b, "Start"); }
            // No FixedUpdate is sent, and the 2D trigger step runs once per frame, unlike Unity,
            // which runs FixedUpdate and physics at a fixed rate.
            Physics2D.Step();
            foreach (MonoBehaviour b in live) if (b.Live) Send(b, "Update");
            RunInvokes();
            RunCoroutines(false);
            foreach (MonoBehaviour b in ActiveComponents<MonoBehaviour>()) if (b.Live && b.m_Started) Send(b, "LateUpdate");
            RunCoroutines(true);
            foreach (Object o in s_PendingDestroy.ToList()) DestroyNow(o);
            s_PendingDestroy.Clear();
            foreach (var load in s_PendingLoads.ToList()) { s_PendingLoads.Remove(load); LoadScene(load.Key); load.Value.Complete(); }
        }

        #endregion
        #region Coroutines and Invoke

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (routine == null) return null;
            if (!owner.m_GameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { m_Owner = owner, m_Routine = routine, m_MethodName = methodName };
            s_Coroutines.Add(co);
            Step(co);
            return co;
        }

        /// <summary>Runs the coroutine to its next yield and notes what it waits for.</summary>
        private static void Step(Coroutine co)
        {
            bool more;
            try { more = co.m_Routine.MoveNext(); }
            catch (Exception e) { Debug.LogException(e); more = false; }
            if (!more || co.m_Finished) { Finish(co); return; }
            object yielded = co.m_Routine.Current;
            co.m_WaitFrame = Time.frameCount;
            co.m_Until = yielded is WaitForSeconds w ? Time.time + w.m_Seconds : 0f;
            co.m_Current = yielded;
        }

        private static void Finish(Coroutine co) { co.m_Finished = true; s_Coroutines.Remove(co); }

        private static bool Ready(Coroutine co, bool endOfFrame)
        {
            object yielded = co.m_Current;
            if (yielded is WaitForEndOfFrame) return endOfFrame;
            if (endOfFrame) return false;
            if (co.m_WaitFrame == Time.frameCount) return false;
            if (yielded is WaitForSeconds) return Time.time >= co.m_Until;
            if (yielded is Coroutine inner) return inner.m_Finished;
            if (yielded is AsyncOperation op) return op.isDone;
            if (yielded is WWW www) return www.isDone;
            return true;
        }

        private static void RunCoroutines(bool endOfFrame)
        {
            foreach (Coroutine co in s_Coroutines.ToList())
                if (!co.m_Finished && Ready(co, endOfFrame)) Step(co);
        }

        internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> match)
        {
            foreach (Coroutine co in s_Coroutines.Where(c => c.m_Owner == (object)owner && match(c)).ToList()) Finish(co);
        }

        internal static void AddInvoke(MonoBehaviour target, string method, float delay)
        {
            s_Invokes.Add(new Invocation { Target = target, Method = method, Time = Time.time + delay });
        }

        private static void RunInvokes()
        {
            foreach (Invocation i in s_Invokes.Where(x => x.Time <= Time.time).ToList())
            {
                s_Invokes.Remove(i);
                if (!i.Target.m_Destroyed) Send(i.Target, i.Method);
            }
        }

        #endregion
        #region Scenes

        internal static AsyncOperation QueueLoad(string sceneName)
        {
            var op = new AsyncOperation();
            s_PendingLoads.Add(new KeyValuePair<string, AsyncOperation>(sceneName, op));
            return op;
        }

        /// <summary>Destroys every object not kept by DontDestroyOnLoad, then asks the host for the new scene's roots.</summary>
        internal static void LoadScene(string sceneName)
        {
            foreach (GameObject go in s_Objects.Where(g => g.transform.parent == null && !g.m_DontDestroy).ToList()) DestroyNow(go);
            Application.loadedLevelName = sceneName;
            Time.OnLevelLoaded();
            Engine.SceneLoader?.Invoke(sceneName);
        }

        #endregion
    }
}
