// Stand-in for the Unity engine: yield instructions, Coroutine, AsyncOperation and the coroutine / Invoke scheduler.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public sealed class WaitForSeconds
    {
        internal readonly float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame { }

    public abstract class CustomYieldInstruction
    {
        public abstract bool keepWaiting { get; }
    }

    /// <summary>
    /// Only isDone is modelled, while Unity's AsyncOperation also has progress, priority,
    /// allowSceneActivation and a completed event.
    /// </summary>
    public class AsyncOperation
    {
        public bool isDone { get; internal set; }
    }

    public sealed class Coroutine
    {
        internal MonoBehaviour m_Owner;
        internal IEnumerator m_Routine;
        internal string m_Name;        // method name when started by name
        internal bool m_Done;
        internal object m_Wait;        // what the routine yielded last
        internal int m_WaitFrame;      // frame in which it yielded
        internal float m_WaitUntil;    // for WaitForSeconds
        internal Coroutine() { }
    }

    internal static class Scheduler
    {
        sealed class Timer
        {
            internal MonoBehaviour Owner;
            internal string Name;
            internal MethodInfo Method;
            internal float Next;
            internal float Rate;
        }

        static readonly List<Coroutine> s_Running = new List<Coroutine>();
        static readonly List<Timer> s_Timers = new List<Timer>();

        internal static void Clear()
        {
            foreach (Coroutine c in s_Running) c.m_Done = true;
            s_Running.Clear();
            s_Timers.Clear();
        }

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { m_Owner = owner, m_Routine = routine };
            s_Running.Add(co);
            Advance(co);
            return co;
        }

        static void Finish(Coroutine co)
        {
            co.m_Done = true;
            s_Running.Remove(co);
        }

        static void Advance(Coroutine co)
        {
            if (co.m_Done) return;
            if (Object.IsNull(co.m_Owner) || !co.m_Owner.gameObject.activeInHierarchy) { Finish(co); return; }
            bool more;
            try { more = co.m_Routine.MoveNext(); }
            catch (Exception e) { Engine.LogException(e); more = false; }
            if (co.m_Done) return;   // stopped from inside
            if (!more) { Finish(co); return; }
            object y = co.m_Routine.Current;
            co.m_WaitFrame = Time.frameCount;
            WaitForSeconds ws = y as WaitForSeconds;
            if (ws != null) co.m_WaitUntil = Time.time + ws.m_Seconds;
            if (y is IEnumerator)
                y = Start(co.m_Owner, (IEnumerator)y);   // a plain IEnumerator runs as a nested coroutine
            co.m_Wait = y;
        }

        static bool Ready(Coroutine co)
        {
            object y = co.m_Wait;
            if (y is WaitForEndOfFrame) return false;
            if (Time.frameCount <= co.m_WaitFrame) return false;
            if (y is WaitForSeconds) return Time.time >= co.m_WaitUntil;
            Coroutine nested = y as Coroutine;
            if (nested != null) return nested.m_Done;
            AsyncOperation op = y as AsyncOperation;
            if (op != null) return op.isDone;
            CustomYieldInstruction cy = y as CustomYieldInstruction;
            if (cy != null)
            {
                try { return !cy.keepWaiting; }
                catch (Exception e) { Engine.LogException(e); return true; }
            }
            return true;
        }

        // After Update: every coroutine whose yield is satisfied resumes once.
        internal static void ResumeFrame()
        {
            foreach (Coroutine co in s_Running.ToArray())
                if (!co.m_Done && Ready(co)) Advance(co);
        }

        internal static void ResumeEndOfFrame()
        {
            foreach (Coroutine co in s_Running.ToArray())
                if (!co.m_Done && co.m_Wait is WaitForEndOfFrame) Advance(co);
        }

        // name null: every coroutine of the owner
        internal static void Stop(MonoBehaviour owner, string name)
        {
            foreach (Coroutine co in s_Running.ToArray())
                if (ReferenceEquals(co.m_Owner, owner) && (name == null || co.m_Name == name)) Finish(co);
        }

        internal static void AddInvoke(MonoBehaviour owner, string methodName, float time, float rate)
        {
            MethodInfo m = Engine.FindMethod(owner.GetType(), methodName, 0);
            if (m == null) { Debug.LogError("Trying to Invoke method: " + owner.GetType().Name + "." + methodName + " couldn't be called."); return; }
            s_Timers.Add(new Timer { Owner = owner, Name = methodName, Method = m, Next = Time.time + time, Rate = rate });
        }

        internal static void CancelInvoke(MonoBehaviour owner, string methodName)
        {
            s_Timers.RemoveAll(t => ReferenceEquals(t.Owner, owner) && (methodName == null || t.Name == methodName));
        }

        internal static void RunInvokes()
        {
            foreach (Timer t in s_Timers.ToArray())
            {
                if (!s_Timers.Contains(t)) continue;
                if (Object.IsNull(t.Owner)) { s_Timers.Remove(t); continue; }
                if (Time.time < t.Next) continue;
                t.Next += t.Rate;
                Engine.Call(t.Owner, t.Method);
            }
        }
    }
}
