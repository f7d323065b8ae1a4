// Stand-in for UnityEngine.Component, Behaviour and MonoBehaviour: component queries, the enabled switch,
// coroutines and Invoke, run by the player loop in Runtime.cs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject m_GameObject;
        internal bool m_Awoken;

        public GameObject gameObject { get { return m_GameObject; } }

        public Transform transform { get { return m_GameObject.transform; } }

        public override string name { get { return m_GameObject.name; } set { m_GameObject.name = value; } }

        public T GetComponent<T>() { return m_GameObject.GetComponent<T>(); }

        public T[] GetComponents<T>() { return m_GameObject.GetComponents<T>(); }

        public T GetComponentInChildren<T>() { return GetComponentsInChildren<T>(false).FirstOrDefault(); }

        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var found = new List<T>();
            Collect(transform, includeInactive, found);
            return found.ToArray();
        }

        private static void Collect<T>(Transform t, bool includeInactive, List<T> found)
        {
            if (!includeInactive && !t.gameObject.activeInHierarchy) return;
            found.AddRange(t.gameObject.GetComponents<T>());
            foreach (Transform child in t.m_Children) Collect(child, includeInactive, found);
        }

        /// <summary>
        /// Unity's GetComponentInParent skips objects that are inactive in the hierarchy by
        /// default. This walk checks no activity, so it can return a component on an inactive
        /// parent or on this object.
        /// </summary>
        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                T c = t.gameObject.GetComponent<T>();
                if (c != null) return c;
            }
            return default(T);
        }

        /// <summary>Calls the method of that name on every script of this object; a missing receiver is fine.</summary>
        public void SendMessage(string methodName, object value)
        {
            foreach (MonoBehaviour b in m_GameObject.GetComponents<MonoBehaviour>())
                Runtime.Send(b, methodName, value);
        }
    }

    public class Behaviour : Component
    {
        internal bool m_Enabled = true;
        internal bool m_OnEnabled;

        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                if (m_Enabled == value) return;
                m_Enabled = value;
                if (m_GameObject != null && m_GameObject.m_InScene && m_Awoken && m_GameObject.activeInHierarchy)
                    Runtime.SetEnabled(this, value);
            }
        }

        /// <summary>Enabled, not destroyed, and on a scene object that is active in the hierarchy.</summary>
        internal bool Live { get { return !m_Destroyed && m_Enabled && m_GameObject.m_InScene && m_GameObject.activeInHierarchy; } }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool m_Started;

        public Coroutine StartCoroutine(IEnumerator routine) { return Runtime.StartCoroutine(this, routine, null); }

        public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }

        public Coroutine StartCoroutine(string methodName, object value)
        {
            var routine = (IEnumerator)Runtime.Send(this, methodName, value);
            return Runtime.StartCoroutine(this, routine, methodName);
        }

        public void StopCoroutine(Coroutine routine) { Runtime.StopCoroutines(this, c => c == routine); }

        public void StopCoroutine(IEnumerator routine) { Runtime.StopCoroutines(this, c => c.m_Routine == routine); }

        public void StopCoroutine(string methodName) { Runtime.StopCoroutines(this, c => c.m_MethodName == methodName); }

        public void StopAllCoroutines() { Runtime.StopCoroutines(this, c => true); }

        /// <summary>Calls the method of that name after the delay, in scaled time.</summary>
        public void Invoke(string methodName, float time) { Runtime.AddInvoke(this, methodName, time); }
    }
}
