// Stand-in for the Unity engine: UnityEngine.Events (UnityAction delegates, UnityEvent with runtime and persistent listeners).
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    /// <summary>
    /// Action types here take at most two arguments; Unity's go up to four.
    /// </summary>
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    // A listener saved with the object (what the inspector wires): component of type TypeName on Target (or the GameObject itself), method, optional object or constant argument.
    internal sealed class PersistentCall
    {
        internal Object Target;
        internal string TypeName;
        internal string MethodName;
        internal bool HasArgument;
        internal Object Argument;
        internal string StringArgument;

        internal static GameObject ObjectOf(Object o)
        {
            if (Object.IsNull(o)) return null;
            GameObject go = o as GameObject;
            return ReferenceEquals(go, null) ? ((Component)o).gameObject : go;
        }

        internal object FindComponent()
        {
            GameObject go = ObjectOf(Target);
            if (ReferenceEquals(go, null) || TypeName == "GameObject") return go;
            foreach (Component c in go.m_Components)
                for (Type t = c.GetType(); t != null; t = t.BaseType)
                    if (t.Name == TypeName || t.FullName == TypeName) return c;
            return null;
        }

        internal MethodInfo FindMethod(Type t, object[] eventArgs)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            int wanted = HasArgument ? 1 : 0;
            MethodInfo dynamicMatch = null;
            for (; t != null && t != typeof(object); t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods(flags))
                {
                    if (m.Name != MethodName) continue;
                    ParameterInfo[] ps = m.GetParameters();
                    if (ps.Length == wanted) return m;
                    // No argument saved: a one-parameter method takes the event's own value (eventArgs null = any, when checking a view).
                    if (!HasArgument && ps.Length == 1 && dynamicMatch == null && (eventArgs == null
                        || (eventArgs.Length == 1 && (eventArgs[0] == null || ps[0].ParameterType.IsInstanceOfType(eventArgs[0]))))) dynamicMatch = m;
                }
            return dynamicMatch;
        }

        internal void Invoke(object[] eventArgs)
        {
            object target = FindComponent();
            if (ReferenceEquals(target, null)) return;
            MethodInfo m = FindMethod(target.GetType(), eventArgs);
            if (m == null) { Debug.LogError("Listener method not found: " + TypeName + "." + MethodName); return; }
            object[] args = null;
            ParameterInfo[] ps = m.GetParameters();
            if (ps.Length == 1)
            {
                if (HasArgument)
                {
                    Type pt = ps[0].ParameterType;
                    GameObject arg = ObjectOf(Argument);
                    object value = StringArgument;
                    if (!ReferenceEquals(arg, null))
                        value = pt == typeof(GameObject) || pt == typeof(Object) ? (object)arg : arg.GetComponent(pt);
                    else if (pt != typeof(string)) value = Convert.ChangeType(StringArgument, pt, System.Globalization.CultureInfo.InvariantCulture);
                    args = new[] { value };
                }
                else args = eventArgs;
            }
            try { m.Invoke(target, args); }
            catch (TargetInvocationException e) { Engine.Rethrow(e); }
        }

        internal PersistentCall Remap(Func<Object, Object> remap)
        {
            return new PersistentCall { Target = remap(Target), TypeName = TypeName, MethodName = MethodName, HasArgument = HasArgument, Argument = remap(Argument), StringArgument = StringArgument };
        }
    }

    [Serializable]
    public abstract class UnityEventBase
    {
        internal List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();

        internal void AddPersistentCall(PersistentCall call) { m_PersistentCalls.Add(call); }

        protected void InvokePersistent(object[] eventArgs)
        {
            foreach (PersistentCall c in m_PersistentCalls.ToArray()) c.Invoke(eventArgs);
        }

        // Instantiate's copy: same event type, persistent listeners with references remapped; runtime listeners are not copied.
        internal UnityEventBase CloneRemapped(Func<Object, Object> remap)
        {
            var copy = (UnityEventBase)Activator.CreateInstance(GetType(), true);
            foreach (PersistentCall c in m_PersistentCalls) copy.m_PersistentCalls.Add(c.Remap(remap));
            return copy;
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        readonly List<UnityAction> m_Calls = new List<UnityAction>();

        /// <summary>
        /// Only adding is offered here; Unity's UnityEvent also has RemoveListener and
        /// RemoveAllListeners.
        /// </summary>
        public void AddListener(UnityAction call) { m_Calls.Add(call); }

        public void Invoke()
        {
            InvokePersistent(new object[0]);
            foreach (UnityAction a in m_Calls.ToArray()) a();
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        readonly List<UnityAction<T0>> m_Calls = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call) { m_Calls.Add(call); }

        public void Invoke(T0 arg0)
        {
            InvokePersistent(new object[] { arg0 });
            foreach (UnityAction<T0> a in m_Calls.ToArray()) a(arg0);
        }
    }
}
