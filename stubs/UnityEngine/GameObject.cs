// Stand-in for UnityEngine.GameObject: a named, activatable set of components with a Transform.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        internal bool m_ActiveSelf = true;
        internal bool m_InScene;
        internal bool m_DontDestroy;
        internal int m_Layer;
        private Transform m_Transform;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(name, true) { }

        internal GameObject(string name, bool inScene)
        {
            this.name = name;
            m_InScene = inScene;
            m_Transform = (Transform)AddComponent(typeof(Transform));
            if (inScene) Runtime.Register(this);
        }

        public Transform transform { get { return m_Transform; } }

        public GameObject gameObject { get { return this; } }

        public bool activeSelf { get { return m_ActiveSelf; } }

        public bool activeInHierarchy
        {
            get { return m_ActiveSelf && (m_Transform.parent == null || m_Transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value) return;
            bool before = activeInHierarchy;
            m_ActiveSelf = value;
            Runtime.OnActivityChanged(this, before);
        }

        public T GetComponent<T>() { return m_Components.OfType<T>().FirstOrDefault(); }

        public Component GetComponent(Type type) { return m_Components.FirstOrDefault(type.IsInstanceOfType); }

        public T[] GetComponents<T>() { return m_Components.OfType<T>().ToArray(); }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            c.m_GameObject = this;
            // A second Transform still joins the list while transform keeps the first one. Unity
            // refuses to add one.
            if (c is Transform t) m_Transform = m_Transform ?? t;
            m_Components.Add(c);
            Serializer.Defaults(c, 0);
            if (m_InScene) Runtime.OnComponentAdded(c);
            return c;
        }

        /// <summary>Finds an active scene object by name.</summary>
        public static GameObject Find(string name)
        {
            // Only the whole name is compared, so a path with slashes finds nothing here, unlike
            // Unity, which follows such a path down the hierarchy.
            return Runtime.SceneObjects().FirstOrDefault(go => go.name == name && go.activeInHierarchy);
        }
    }
}
