// Stand-in for the Unity engine: GameObject (components, active state, tag, layer, scene membership).
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        internal Transform m_Transform;
        internal bool m_Active = true;
        internal SceneData m_Scene;   // set on root objects only; null = not in any scene (a prefab)

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(name, false, false)
        {
            AttachToScene(SceneManager.ActiveData);
        }

        internal GameObject(string name, bool unused, bool rect)
        {
            this.name = name;
            Transform t = rect ? new RectTransform() : new Transform();
            AttachRaw(t);
            m_Transform = t;
        }

        public Transform transform { get { return m_Transform; } }
        public GameObject gameObject { get { return this; } }
        /// <summary>
        /// Any string is accepted here; Unity throws when the tag is not defined in the tag
        /// manager.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        /// <summary>
        /// Any int is stored here; Unity accepts only layers 0 to 31.
        /// </summary>
        public int layer { get; set; }
        public bool activeSelf { get { return m_Active; } }

        public bool activeInHierarchy
        {
            get
            {
                if (!m_Active || m_Destroyed) return false;
                Transform p = m_Transform.m_Parent;
                return ReferenceEquals(p, null) ? !ReferenceEquals(m_Scene, null) : p.gameObject.activeInHierarchy;
            }
        }

        /// <summary>
        /// Compares strings only; Unity logs an error when the tag is not defined.
        /// </summary>
        public bool CompareTag(string tag) { return this.tag == tag; }

        public void SetActive(bool value)
        {
            if (m_Active == value) return;
            m_Active = value;
            Engine.RefreshActivation(this);
        }

        internal void AttachRaw(Component c)
        {
            c.m_GameObject = this;
            m_Components.Add(c);
        }

        internal void AttachToScene(SceneData scene)
        {
            m_Scene = scene;
            if (!ReferenceEquals(scene, null)) scene.roots.Add(this);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type componentType)
        {
            if (componentType == null || !typeof(Component).IsAssignableFrom(componentType) || componentType.IsAbstract)
                throw new ArgumentException("AddComponent: not a component type: " + componentType);
            if (typeof(Transform).IsAssignableFrom(componentType))
            {
                if (componentType == typeof(RectTransform)) UseRectTransform();
                return m_Transform;
            }
            if (componentType.Namespace == "UnityEngine.UI") UseRectTransform();
            var c = (Component)Activator.CreateInstance(componentType, true);
            AttachRaw(c);
            Behaviour b = c as Behaviour;
            if (!ReferenceEquals(b, null) && activeInHierarchy) Engine.Awake(b);
            return c;
        }

        // A RectTransform replaces the plain Transform (as in Unity), keeping place, values and children.
        void UseRectTransform()
        {
            Transform old = m_Transform;
            if (old is RectTransform) return;
            var rt = new RectTransform();
            rt.m_GameObject = this;
            rt.CopyLocalFrom(old);
            rt.m_Parent = old.m_Parent;
            if (!ReferenceEquals(old.m_Parent, null)) old.m_Parent.m_Children[old.m_Parent.m_Children.IndexOf(old)] = rt;
            rt.m_Children.AddRange(old.m_Children);
            foreach (Transform c in rt.m_Children) c.m_Parent = rt;
            m_Components[m_Components.IndexOf(old)] = rt;
            m_Transform = rt;
            old.m_Destroyed = true;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in m_Components)
                if (c is T) return (T)(object)c;
            return default(T);
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in m_Components)
                if (type.IsInstanceOfType(c)) return c;
            return null;
        }

        public T[] GetComponents<T>()
        {
            var list = new List<T>();
            foreach (Component c in m_Components)
                if (c is T) list.Add((T)(object)c);
            return list.ToArray();
        }

        // Active objects only.
        public T[] GetComponentsInChildren<T>()
        {
            var list = new List<T>();
            Collect(this, list);
            return list.ToArray();
        }

        static void Collect<T>(GameObject go, List<T> list)
        {
            if (!go.activeInHierarchy) return;
            foreach (Component c in go.m_Components)
                if (c is T) list.Add((T)(object)c);
            foreach (Transform child in go.m_Transform.m_Children) Collect(child.gameObject, list);
        }
    }
}
