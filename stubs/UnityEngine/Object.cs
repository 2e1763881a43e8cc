// Stand-in for the Unity engine: UnityEngine.Object (destroyed objects compare equal to null, Instantiate deep copy, deferred Destroy, DontDestroyOnLoad).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.Events;

namespace UnityEngine
{
    public class Object
    {
        string m_Name = "";
        internal bool m_Destroyed;

        public string name { get { return GetName(); } set { SetName(value); } }

        internal virtual string GetName() { return m_Name; }
        internal virtual void SetName(string value) { m_Name = value; }

        internal static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.m_Destroyed; }

        public static bool operator ==(Object x, Object y)
        {
            bool xn = IsNull(x), yn = IsNull(y);
            if (xn || yn) return xn && yn;
            return ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y) { return !(x == y); }

        public override bool Equals(object other)
        {
            if (other != null && !(other is Object)) return false;
            return this == (Object)other;
        }

        public override int GetHashCode() { return RuntimeHelpers.GetHashCode(this); }

        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        // The project instantiates GameObjects only.
        public static Object Instantiate(Object original)
        {
            if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            // Only a GameObject can be cloned here, because any other original fails this cast
            // with InvalidCastException. Unity also instantiates components, copying their whole
            // object and returning the copy of the component, and assets such as
            // ScriptableObjects.
            GameObject go = (GameObject)original;
            var map = new Dictionary<Object, Object>(RefComparer.Instance);
            GameObject clone = Cloner.CloneTree(go, map);
            clone.name = go.name + "(Clone)";
            if (!ReferenceEquals(go.transform.parent, null))
            {
                clone.transform.localPosition = go.transform.position;
                clone.transform.localRotation = go.transform.rotation;
            }
            clone.AttachToScene(SceneManagement.SceneManager.ActiveData);
            Engine.RefreshActivation(clone);
            return clone;
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Instantiate((Object)original);
        }

        public static void Destroy(Object obj)
        {
            if (IsNull(obj)) return;
            Engine.QueueDestroy(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            if (IsNull(target)) return;
            // A component passed here does nothing, since this cast gives null; Unity applies
            // DontDestroyOnLoad to the component's GameObject.
            GameObject go = target as GameObject;
            if (ReferenceEquals(go, null)) return;
            // A child object is not refused: its whole root hierarchy moves. Unity logs a warning
            // and acts only on root objects.
            go = go.transform.root.gameObject;
            if (ReferenceEquals(go.m_Scene, null)) return;
            go.m_Scene.roots.Remove(go);
            go.m_Scene = null;
            go.AttachToScene(SceneManagement.SceneManager.DontDestroyData);
        }
    }

    internal sealed class RefComparer : IEqualityComparer<Object>
    {
        internal static readonly RefComparer Instance = new RefComparer();
        public bool Equals(Object a, Object b) { return ReferenceEquals(a, b); }
        public int GetHashCode(Object o) { return RuntimeHelpers.GetHashCode(o); }
    }

    // Instantiate's deep copy: objects, components and their serialized fields, references inside the tree remapped.
    internal static class Cloner
    {
        static readonly object Skip = new object();
        static readonly Assembly EngineAssembly = typeof(Object).Assembly;

        internal static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
        {
            var pairs = new List<KeyValuePair<Component, Component>>();
            GameObject dst = CloneObject(src, map, pairs);
            foreach (var p in pairs) CopyFields(p.Key, p.Value, map);
            return dst;
        }

        static GameObject CloneObject(GameObject src, Dictionary<Object, Object> map, List<KeyValuePair<Component, Component>> pairs)
        {
            GameObject dst = new GameObject(src.name, false, src.transform is RectTransform);
            dst.m_Active = src.m_Active;
            dst.tag = src.tag;
            dst.layer = src.layer;
            map[src] = dst;
            map[src.transform] = dst.transform;
            dst.transform.CopyLocalFrom(src.transform);
            foreach (Component c in src.m_Components)
            {
                if (c is Transform) continue;
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                dst.AttachRaw(copy);
                map[c] = copy;
                pairs.Add(new KeyValuePair<Component, Component>(c, copy));
            }
            for (int i = 0; i < src.transform.childCount; i++)
            {
                GameObject child = CloneObject(src.transform.GetChild(i).gameObject, map, pairs);
                child.transform.SetParent(dst.transform, false);
            }
            return dst;
        }

        static void CopyFields(Component src, Component dst, Dictionary<Object, Object> map)
        {
            Behaviour b = src as Behaviour;
            if (!ReferenceEquals(b, null)) ((Behaviour)dst).m_Enabled = b.m_Enabled;
            for (Type t = src.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
                CopyDeclaredFields(t, src, dst, map, t.Assembly == EngineAssembly, 0);
        }

        static void CopyDeclaredFields(Type t, object src, object dst, Dictionary<Object, Object> map, bool engine, int depth)
        {
            foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                if (f.IsNotSerialized) continue;
                if (!engine && ((!f.IsPublic && !f.IsDefined(typeof(SerializeField), true)) || f.IsInitOnly)) continue;
                object v = CopyValue(f.GetValue(src), f.FieldType, map, engine, depth);
                if (!ReferenceEquals(v, Skip)) f.SetValue(dst, v);
            }
        }

        static object CopyValue(object v, Type declared, Dictionary<Object, Object> map, bool engine, int depth)
        {
            // A null field stays null in the copy. Unity's serializer has no null for project
            // classes, so it gives a null field of a [Serializable] class a new default instance.
            if (v == null) return typeof(Delegate).IsAssignableFrom(declared) ? Skip : null;
            Type t = v.GetType();
            if (t.IsValueType || v is string) return v;
            Object o = v as Object;
            if (!ReferenceEquals(o, null))
            {
                Object r;
                return map.TryGetValue(o, out r) ? r : o;
            }
            UnityEventBase ev = v as UnityEventBase;
            if (ev != null) return ev.CloneRemapped(x => { Object r; return !ReferenceEquals(x, null) && map.TryGetValue(x, out r) ? r : x; });
            if (v is Delegate || depth > 7) return Skip;
            RectOffset ro = v as RectOffset;
            if (ro != null) return new RectOffset(ro.left, ro.right, ro.top, ro.bottom);
            Array arr = v as Array;
            if (arr != null)
            {
                Type et = t.GetElementType();
                Array na = Array.CreateInstance(et, arr.Length);
                for (int i = 0; i < arr.Length; i++)
                {
                    object e = CopyValue(arr.GetValue(i), et, map, engine, depth + 1);
                    na.SetValue(ReferenceEquals(e, Skip) ? null : e, i);
                }
                return na;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                Type et = t.GetGenericArguments()[0];
                var nl = (IList)Activator.CreateInstance(t);
                foreach (object e in (IList)v)
                {
                    object c = CopyValue(e, et, map, engine, depth + 1);
                    nl.Add(ReferenceEquals(c, Skip) ? null : c);
                }
                return nl;
            }
            // A [Serializable] class of the project is copied by value, like Unity's serializer; anything else keeps the clone's own value.
            if (!t.IsSerializable || t.Assembly == typeof(object).Assembly || t.Assembly == EngineAssembly
                || (t.Namespace != null && t.Namespace.StartsWith("System"))) return Skip;
            object copy;
            try { copy = Activator.CreateInstance(t, true); }
            catch (MissingMethodException) { copy = System.Runtime.Serialization.FormatterServices.GetUninitializedObject(t); }
            for (Type bt = t; bt != null && bt != typeof(object); bt = bt.BaseType)
                CopyDeclaredFields(bt, v, copy, map, false, depth + 1);
            return copy;
        }
    }
}
