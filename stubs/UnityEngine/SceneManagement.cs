// Stand-in for the Unity engine: UnityEngine.SceneManagement (scenes as named lists of root objects; loads take effect at the end of the frame).
using System;
using System.Collections.Generic;
using System.Xml;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    internal sealed class SceneData
    {
        internal readonly string name;
        internal readonly List<GameObject> roots = new List<GameObject>();
        internal bool loaded = true;
        internal SceneData(string name) { this.name = name; }
    }

    public struct Scene
    {
        internal readonly SceneData m_Data;
        internal Scene(SceneData data) { m_Data = data; }

        public string name { get { return m_Data == null ? null : m_Data.name; } }
        public bool IsValid() { return m_Data != null && m_Data.loaded; }
        public GameObject[] GetRootGameObjects() { return m_Data == null ? new GameObject[0] : m_Data.roots.ToArray(); }

        public override bool Equals(object other) { return other is Scene && ReferenceEquals(m_Data, ((Scene)other).m_Data); }
        public override int GetHashCode() { return m_Data == null ? 0 : m_Data.GetHashCode(); }
    }

    public static class SceneManager
    {
        sealed class Pending
        {
            internal string Name;
            internal LoadSceneMode Mode;
            internal AsyncOperation Op;
        }

        static readonly List<SceneData> s_Loaded = new List<SceneData>();
        static readonly List<Pending> s_Pending = new List<Pending>();
        static SceneData s_Active;
        static SceneData s_DontDestroy;

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        static SceneManager() { ResetScenes(); }

        internal static SceneData ActiveData { get { return s_Active; } }
        internal static SceneData DontDestroyData { get { return s_DontDestroy; } }

        // Loaded scenes, then DontDestroyOnLoad.
        internal static List<SceneData> AllData()
        {
            var all = new List<SceneData>(s_Loaded);
            all.Add(s_DontDestroy);
            return all;
        }

        internal static void ResetScenes()
        {
            foreach (SceneData s in s_Loaded) s.loaded = false;
            s_Loaded.Clear();
            s_Pending.Clear();
            s_Active = new SceneData("Untitled");
            s_Loaded.Add(s_Active);
            s_DontDestroy = new SceneData("DontDestroyOnLoad");
        }

        public static void LoadScene(string sceneName)
        {
            s_Pending.Add(new Pending { Name = sceneName, Mode = LoadSceneMode.Single, Op = new AsyncOperation() });
        }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            var p = new Pending { Name = sceneName, Mode = mode, Op = new AsyncOperation() };
            s_Pending.Add(p);
            return p.Op;
        }

        public static Scene GetActiveScene() { return new Scene(s_Active); }

        public static Scene GetSceneByName(string name)
        {
            foreach (SceneData s in s_Loaded)
                if (s.name == name) return new Scene(s);
            return new Scene(null);
        }

        public static bool SetActiveScene(Scene scene)
        {
            if (!scene.IsValid() || !s_Loaded.Contains(scene.m_Data)) return false;
            s_Active = scene.m_Data;
            return true;
        }

        // End of frame: Single unloads every loaded scene (OnDestroy runs; DontDestroyOnLoad survives); the new scene gets the
        // roots of a loaded bundle of that name (Awake runs), then sceneLoaded is raised.
        internal static void ProcessPendingLoads()
        {
            // Loads requested while these run (e.g. from sceneLoaded) wait for the next frame.
            Pending[] batch = s_Pending.ToArray();
            s_Pending.Clear();
            foreach (Pending p in batch)
            {
                if (p.Mode == LoadSceneMode.Single)
                {
                    foreach (SceneData s in s_Loaded.ToArray())
                    {
                        foreach (GameObject go in s.roots.ToArray()) Engine.DestroyNow(go);
                        s.loaded = false;
                    }
                    s_Loaded.Clear();
                }
                var data = new SceneData(p.Name);
                s_Loaded.Add(data);
                if (p.Mode == LoadSceneMode.Single || s_Active == null || !s_Active.loaded) s_Active = data;
                // A name with no bundle still yields an empty, loaded scene of that name, which
                // becomes active for Single loads. Unity logs an error and loads nothing for a
                // scene that is not in the build.
                XmlElement bundle = AssetBundle.FindScene(p.Name);
                if (bundle != null)
                {
                    var made = new List<GameObject>();
                    foreach (XmlNode n in bundle.ChildNodes)
                    {
                        XmlElement e = n as XmlElement;
                        if (e == null || e.Name != "GameObject") continue;
                        GameObject root = Views.Build(e, "scene " + p.Name);
                        root.AttachToScene(data);
                        made.Add(root);
                    }
                    foreach (GameObject root in made) Engine.RefreshActivation(root);
                }
                p.Op.isDone = true;
                var handler = sceneLoaded;
                if (handler != null)
                {
                    try { handler(new Scene(data), p.Mode); }
                    catch (Exception e) { Engine.LogException(e); }
                }
            }
        }
    }
}
