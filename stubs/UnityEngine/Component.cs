// Stand-in for the Unity engine: Component, Behaviour and MonoBehaviour (coroutines, InvokeRepeating).
using System;
using System.Collections;
using System.Reflection;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject m_GameObject;

        public GameObject gameObject { get { return m_GameObject; } }
        public Transform transform { get { return ReferenceEquals(m_GameObject, null) ? null : m_GameObject.transform; } }
        public string tag { get { return m_GameObject.tag; } }

        internal override string GetName() { return ReferenceEquals(m_GameObject, null) ? base.GetName() : m_GameObject.name; }
        internal override void SetName(string value) { if (ReferenceEquals(m_GameObject, null)) base.SetName(value); else m_GameObject.name = value; }

        /// <summary>
        /// The string is compared as is, while Unity logs an error when the tag is not defined.
        /// </summary>
        public bool CompareTag(string tag) { return m_GameObject.tag == tag; }
        public T GetComponent<T>() { return m_GameObject.GetComponent<T>(); }
    }

    public class Behaviour : Component
    {
        internal bool m_Enabled = true;
        internal bool m_Awoken;
        internal bool m_Started;

        /// <summary>
        /// Setting this only flips the flag, so no OnEnable or OnDisable message is sent as in
        /// Unity.
        /// </summary>
        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
        public bool isActiveAndEnabled { get { return m_Enabled && !ReferenceEquals(m_GameObject, null) && m_GameObject.activeInHierarchy; } }
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("StartCoroutine: routine is null");
            return Scheduler.Start(this, routine);
        }

        public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null, false); }

        public Coroutine StartCoroutine(string methodName, object value) { return StartCoroutine(methodName, value, true); }

        Coroutine StartCoroutine(string methodName, object value, bool withArg)
        {
            MethodInfo m = Engine.FindMethod(GetType(), methodName, withArg ? 1 : 0);
            if (m == null || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType))
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started: no such method on " + GetType().Name);
                return null;
            }
            var routine = (IEnumerator)m.Invoke(this, withArg ? new[] { value } : null);
            Coroutine co = Scheduler.Start(this, routine);
            if (co != null) co.m_Name = methodName;
            return co;
        }

        // Stops the coroutines of this behaviour that were started with this method name.
        public void StopCoroutine(string methodName) { Scheduler.Stop(this, methodName); }

        public void InvokeRepeating(string methodName, float time, float repeatRate) { Scheduler.AddInvoke(this, methodName, time, repeatRate); }
        public void CancelInvoke(string methodName) { Scheduler.CancelInvoke(this, methodName); }
    }
}
