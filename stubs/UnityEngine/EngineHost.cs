// Stand-in for the Unity engine: the host API (frame loop, reset, view loading, lookup) that the Player and the tests drive.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class EngineHost
    {
        // One frame: pending Start, Update, Invoke timers, coroutines, LateUpdate, end-of-frame coroutines, destroy queue, scene load.
        public static void Step(float deltaTime = 0.02f)
        {
            Time.Advance(deltaTime);
            Engine.RunStarts();
            foreach (Behaviour b in Engine.LiveBehaviours())
                if (Engine.Runs(b)) Engine.Send(b, "Update");
            Scheduler.RunInvokes();
            Scheduler.ResumeFrame();
            foreach (Behaviour b in Engine.LiveBehaviours())
                if (Engine.Runs(b)) Engine.Send(b, "LateUpdate");
            Scheduler.ResumeEndOfFrame();
            Engine.ProcessDestroyQueue();
            SceneManager.ProcessPendingLoads();
            Engine.ProcessDestroyQueue();
        }

        // A tap on the screen: Input.GetMouseButtonDown(0) is true during the next frame.
        public static void Tap()
        {
            Input.s_DownFrame = Time.frameCount + 1;
        }

        static PointerEventData s_Pointer;
        static GameObject s_Dragged;

        // A finger down on a UI object: its IPointerDownHandler gets the event, button 0 is held from the next frame and the pointer is over UI.
        public static void PointerDown(GameObject target)
        {
            s_Pointer = new PointerEventData();
            s_Dragged = null;
            EventSystem.current.m_Pressed = target;
            Input.s_DownFrame = Time.frameCount + 1;
            Input.s_Held = true;
            Execute<IPointerDownHandler>(target, h => h.OnPointerDown(s_Pointer));
        }

        // The held finger moves by delta: the first move begins a drag (IBeginDragHandler), each move is an IDragHandler event.
        public static void Drag(Vector2 delta)
        {
            GameObject pressed = EventSystem.current.m_Pressed;
            s_Pointer.delta = delta;
            if (s_Dragged == null) s_Dragged = Execute<IBeginDragHandler>(pressed, h => h.OnBeginDrag(s_Pointer)) ?? pressed;
            Execute<IDragHandler>(s_Dragged, h => h.OnDrag(s_Pointer));
        }

        // The finger lifts: IPointerUpHandler, then IEndDragHandler when it was dragging; button 0 goes up in the next frame.
        public static void PointerUp()
        {
            GameObject pressed = EventSystem.current.m_Pressed;
            EventSystem.current.m_Pressed = null;
            Input.s_Held = false;
            Input.s_UpFrame = Time.frameCount + 1;
            Execute<IPointerUpHandler>(pressed, h => h.OnPointerUp(s_Pointer));
            if (s_Dragged != null) Execute<IEndDragHandler>(s_Dragged, h => h.OnEndDrag(s_Pointer));
            s_Dragged = null;
        }

        // As Unity's ExecuteEvents.ExecuteHierarchy: the nearest object up from target with an active handler; each of its handlers runs. Returns that object.
        static GameObject Execute<T>(GameObject target, Action<T> call) where T : class, IEventSystemHandler
        {
            for (Transform t = Object.IsNull(target) ? null : target.transform; !ReferenceEquals(t, null); t = t.parent)
            {
                bool found = false;
                foreach (Component c in t.gameObject.m_Components.ToArray())
                {
                    T h = c as T;
                    if (h == null || !((Behaviour)c).isActiveAndEnabled) continue;
                    found = true;
                    try { call(h); }
                    catch (Exception e) { Engine.LogException(e); }
                }
                if (found) return t.gameObject;
            }
            return null;
        }

        // Steps 0.02 s frames, sleeping ~10 ms real time between them, until the condition holds; false on timeout.
        public static bool RunUntil(Func<bool> condition, float timeoutSeconds = 10f)
        {
            var watch = Stopwatch.StartNew();
            while (true)
            {
                if (condition()) return true;
                if (watch.Elapsed.TotalSeconds > timeoutSeconds) return false;
                Step();
                Thread.Sleep(10);
            }
        }

        // Destroys every object (OnDestroy runs), clears scenes, coroutines, timers, loaded resources and bundles.
        public static void Reset()
        {
            foreach (SceneData s in SceneManager.AllData())
                foreach (GameObject go in s.roots.ToArray()) Engine.DestroyNow(go);
            Engine.ClearDestroyQueue();
            Scheduler.Clear();
            SceneManager.ResetScenes();
            Resources.ClearCache();
            AssetBundle.ClearAll();
            Time.ResetTime();
            Input.s_DownFrame = Input.s_UpFrame = -1;
            Input.s_Held = false;
            EventSystem.current.m_Pressed = null;
        }

        // Reads a view file and instantiates it into the active scene (Awake of its active components runs).
        public static GameObject LoadView(string xmlFile)
        {
            GameObject root = Views.LoadFile(xmlFile);
            root.AttachToScene(SceneManager.ActiveData);
            Engine.RefreshActivation(root);
            return root;
        }

        // "Root/Child/..." in the loaded scenes and DontDestroyOnLoad, inactive objects too; null when absent.
        public static GameObject Find(string path)
        {
            if (string.IsNullOrEmpty(path)) return null;
            path = path.TrimStart('/');
            int slash = path.IndexOf('/');
            string first = slash < 0 ? path : path.Substring(0, slash);
            string rest = slash < 0 ? "" : path.Substring(slash + 1);
            foreach (SceneData s in SceneManager.AllData())
                foreach (GameObject go in s.roots)
                {
                    if (go.m_Destroyed || go.name != first) continue;
                    Transform t = rest.Length == 0 ? go.transform : go.transform.Find(rest);
                    if (!ReferenceEquals(t, null)) return t.gameObject;
                }
            return null;
        }

        // Every GameObject (active or not) in the loaded scenes and DontDestroyOnLoad.
        internal static List<GameObject> LiveObjects()
        {
            var list = new List<GameObject>();
            foreach (SceneData s in SceneManager.AllData())
                foreach (GameObject go in s.roots) Engine.AddTree(go, list);
            return list;
        }
    }

    // Engine internals: messages, activation, destruction.
    internal static class Engine
    {
        static readonly List<Object> s_DestroyQueue = new List<Object>();
        static readonly Dictionary<Type, Dictionary<string, MethodInfo>> s_Messages = new Dictionary<Type, Dictionary<string, MethodInfo>>();

        internal static void AddTree(GameObject go, List<GameObject> list)
        {
            list.Add(go);
            foreach (Transform c in go.m_Transform.m_Children) AddTree(c.gameObject, list);
        }

        internal static List<Behaviour> LiveBehaviours()
        {
            var list = new List<Behaviour>();
            foreach (GameObject go in EngineHost.LiveObjects())
            {
                if (!go.activeInHierarchy) continue;
                foreach (Component c in go.m_Components)
                {
                    Behaviour b = c as Behaviour;
                    if (!ReferenceEquals(b, null)) list.Add(b);
                }
            }
            return list;
        }

        internal static bool Runs(Behaviour b)
        {
            return !b.m_Destroyed && b.m_Started && b.m_Enabled && b.m_GameObject.activeInHierarchy;
        }

        internal static void RunStarts()
        {
            for (int pass = 0; pass < 100; pass++)
            {
                bool any = false;
                foreach (Behaviour b in LiveBehaviours())
                {
                    if (b.m_Started || !b.m_Awoken || !b.m_Enabled || b.m_Destroyed || !b.m_GameObject.activeInHierarchy) continue;
                    b.m_Started = true;
                    any = true;
                    Send(b, "Start");
                }
                if (!any) return;
            }
        }

        internal static void Awake(Behaviour b)
        {
            if (b.m_Awoken) return;
            b.m_Awoken = true;
            Send(b, "Awake");
        }

        // After a change of active state or parent: Awake for what became active, coroutines end for what is inactive.
        internal static void RefreshActivation(GameObject go)
        {
            if (go.m_Destroyed) return;
            if (go.activeInHierarchy)
            {
                foreach (Component c in go.m_Components.ToArray())
                {
                    Behaviour b = c as Behaviour;
                    if (!ReferenceEquals(b, null) && !b.m_Destroyed && go.activeInHierarchy) Awake(b);
                }
            }
            else
            {
                foreach (Component c in go.m_Components)
                {
                    MonoBehaviour m = c as MonoBehaviour;
                    if (!ReferenceEquals(m, null)) Scheduler.Stop(m, null);
                }
            }
            foreach (Transform child in go.m_Transform.m_Children.ToArray()) RefreshActivation(child.gameObject);
        }

        internal static void QueueDestroy(Object obj)
        {
            if (!s_DestroyQueue.Contains(obj)) s_DestroyQueue.Add(obj);
        }

        internal static void ClearDestroyQueue() { s_DestroyQueue.Clear(); }

        internal static void ProcessDestroyQueue()
        {
            while (s_DestroyQueue.Count > 0)
            {
                Object o = s_DestroyQueue[0];
                s_DestroyQueue.RemoveAt(0);
                if (o.m_Destroyed) continue;
                GameObject go = o as GameObject;
                Component c = o as Component;
                if (!ReferenceEquals(go, null)) DestroyNow(go);
                else if (!ReferenceEquals(c, null)) DestroyComponent(c);
                else o.m_Destroyed = true;
            }
        }

        static void DestroyComponent(Component c)
        {
            if (c is Transform) { Debug.LogError("Destroying the Transform component is not permitted; destroy the GameObject instead."); return; }
            Behaviour b = c as Behaviour;
            if (!ReferenceEquals(b, null) && b.m_Awoken) Send(b, "OnDestroy");
            MonoBehaviour m = c as MonoBehaviour;
            if (!ReferenceEquals(m, null)) { Scheduler.Stop(m, null); Scheduler.CancelInvoke(m, null); }
            c.m_GameObject.m_Components.Remove(c);
            c.m_Destroyed = true;
        }

        // Immediate destruction of an object and its children: OnDestroy, coroutines and timers end, removed from its parent / scene.
        internal static void DestroyNow(GameObject go)
        {
            if (go.m_Destroyed) return;
            var tree = new List<GameObject>();
            AddTree(go, tree);
            foreach (GameObject g in tree)
                foreach (Component c in g.m_Components.ToArray())
                {
                    Behaviour b = c as Behaviour;
                    if (!ReferenceEquals(b, null) && b.m_Awoken && !b.m_Destroyed) Send(b, "OnDestroy");
                }
            if (go.m_Destroyed) return;
            Transform p = go.m_Transform.m_Parent;
            if (!ReferenceEquals(p, null)) p.m_Children.Remove(go.m_Transform);
            else if (!ReferenceEquals(go.m_Scene, null)) go.m_Scene.roots.Remove(go);
            foreach (GameObject g in tree)
            {
                foreach (Component c in g.m_Components)
                {
                    MonoBehaviour m = c as MonoBehaviour;
                    if (!ReferenceEquals(m, null)) { Scheduler.Stop(m, null); Scheduler.CancelInvoke(m, null); }
                    c.m_Destroyed = true;
                }
                g.m_Destroyed = true;
            }
        }

        // ---- messages by name, any access, most derived declaration ----
        internal static void Send(Behaviour b, string message)
        {
            MethodInfo m;
            Type t = b.GetType();
            lock (s_Messages)
            {
                Dictionary<string, MethodInfo> byName;
                if (!s_Messages.TryGetValue(t, out byName)) s_Messages[t] = byName = new Dictionary<string, MethodInfo>();
                if (!byName.TryGetValue(message, out m)) byName[message] = m = FindMethod(t, message, 0);
            }
            if (m == null) return;
            object r = Call(b, m);
            IEnumerator routine = r as IEnumerator;
            MonoBehaviour mb = b as MonoBehaviour;
            if (routine != null && !ReferenceEquals(mb, null) && message == "Start") Scheduler.Start(mb, routine);
        }

        internal static MethodInfo FindMethod(Type t, string name, int parameterCount)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object); t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods(flags))
                    if (m.Name == name && m.GetParameters().Length == parameterCount && !m.IsGenericMethodDefinition) return m;
            return null;
        }

        // Calls an engine-invoked method; an exception is logged (as Unity does) and the frame goes on.
        internal static object Call(object target, MethodInfo m, params object[] args)
        {
            try { return m.Invoke(target, args.Length == 0 ? null : args); }
            catch (TargetInvocationException e) { LogException(e.InnerException ?? e); }
            catch (Exception e) { LogException(e); }
            return null;
        }

        internal static void LogException(Exception e)
        {
            while (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
            Debug.LogException(e);
        }

        internal static void Rethrow(TargetInvocationException e)
        {
            ExceptionDispatchInfo.Capture(e.InnerException ?? e).Throw();
        }
    }
}
