// Stand-in for the Unity engine: Resources (XML views as prefabs, images as textures) and AssetBundle (scene bundles as XML).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<string, Object> s_Cache = new Dictionary<string, Object>();

        // Resources/<path>.xml (the folder beside the program) → an inactive prefab outside every scene; <path>.png|.jpg|.jpeg → Texture2D; else null.
        public static Object Load(string path)
        {
            if (string.IsNullOrEmpty(path)) return null;
            string basePath = Path.Combine(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Resources"), path.Replace('/', Path.DirectorySeparatorChar));
            Object cached;
            if (s_Cache.TryGetValue(basePath, out cached) && !Object.IsNull(cached)) return cached;
            Object result = null;
            if (File.Exists(basePath + ".xml")) result = Views.LoadFile(basePath + ".xml");
            else
            {
                foreach (string ext in new[] { ".png", ".jpg", ".jpeg" })
                {
                    if (!File.Exists(basePath + ext)) continue;
                    var tex = new Texture2D(2, 2);
                    tex.LoadImage(File.ReadAllBytes(basePath + ext));
                    tex.name = Path.GetFileName(basePath);
                    result = tex;
                    break;
                }
            }
            if (!ReferenceEquals(result, null)) s_Cache[basePath] = result;
            return result;
        }

        public static AsyncOperation UnloadUnusedAssets()
        {
            s_Cache.Clear();
            // Reported as done at once, whereas Unity's unload runs asynchronously and finishes in
            // a later frame; here it only empties the load cache and destroys nothing.
            return new AsyncOperation { isDone = true };
        }

        internal static void ClearCache() { s_Cache.Clear(); }
    }

    // The stand-in's bundle bytes are UTF-8 XML <Scene name="A01"><GameObject .../>...</Scene>; loading makes that scene loadable.
    public sealed class AssetBundle : Object
    {
        static readonly Dictionary<string, XmlElement> s_Scenes = new Dictionary<string, XmlElement>();
        string m_SceneName;

        public static AssetBundle LoadFromMemory(byte[] binary)
        {
            XmlElement scene;
            try
            {
                var doc = new XmlDocument();
                doc.LoadXml(new UTF8Encoding(false).GetString(binary).TrimStart('\uFEFF'));
                scene = doc.DocumentElement;
            }
            catch (Exception e)
            {
                Debug.LogError("AssetBundle.LoadFromMemory: the data is not a bundle (" + e.Message + ")");
                return null;
            }
            if (scene == null || scene.Name != "Scene" || !scene.HasAttribute("name"))
            {
                Debug.LogError("AssetBundle.LoadFromMemory: the data is not a scene bundle");
                return null;
            }
            var bundle = new AssetBundle { m_SceneName = scene.GetAttribute("name") };
            bundle.name = bundle.m_SceneName;
            s_Scenes[bundle.m_SceneName] = scene;
            return bundle;
        }

        // Objects already loaded from the bundle stay; its scene can no longer be loaded.
        public void Unload(bool unloadAllLoadedObjects)
        {
            // The argument is ignored, so true destroys nothing here, while Unity then destroys
            // every object loaded from the bundle.
            s_Scenes.Remove(m_SceneName);
        }

        internal static XmlElement FindScene(string name)
        {
            XmlElement e;
            return name != null && s_Scenes.TryGetValue(name, out e) ? e : null;
        }

        internal static void ClearAll() { s_Scenes.Clear(); }
    }
}
