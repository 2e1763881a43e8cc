// Stand-in for the Unity engine's prefab/scene serialization: plain XML views (one <GameObject> per object, one element per component).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using UnityEngine.Events;

namespace UnityEngine
{
    internal static class Views
    {
        static readonly Dictionary<string, Type> s_Types = new Dictionary<string, Type>();

        internal static GameObject LoadFile(string file)
        {
            var doc = new XmlDocument();
            doc.Load(file);
            return Build(doc.DocumentElement, file);
        }

        // Builds the tree outside any scene (no Awake); the caller attaches it.
        internal static GameObject Build(XmlElement rootElement, string source)
        {
            if (rootElement.Name != "GameObject") throw new InvalidDataException(source + ": the root element must be <GameObject>");
            var pending = new List<KeyValuePair<Component, XmlElement>>();
            GameObject root = Create(rootElement, null, pending, source);
            // Values first, listeners last, so a property setter run while loading raises no wired event.
            foreach (var p in pending) Apply(p.Key, p.Value, root, source, false);
            foreach (var p in pending) Apply(p.Key, p.Value, root, source, true);
            return root;
        }

        static GameObject Create(XmlElement e, Transform parent, List<KeyValuePair<Component, XmlElement>> pending, string source)
        {
            bool rect = e.ChildNodes.OfType<XmlElement>().Any(c => c.Name == "RectTransform");
            var go = new GameObject(e.HasAttribute("name") ? e.GetAttribute("name") : "GameObject", false, rect);
            if (e.HasAttribute("active")) go.m_Active = bool.Parse(e.GetAttribute("active"));
            if (e.HasAttribute("tag")) go.tag = e.GetAttribute("tag");
            if (e.HasAttribute("layer"))
            {
                string l = e.GetAttribute("layer");
                int n = LayerMask.NameToLayer(l);
                if (n < 0) throw new InvalidDataException(source + ": unknown layer '" + l + "'");
                go.layer = n;
            }
            if (!ReferenceEquals(parent, null)) go.transform.SetParent(parent, false);
            foreach (XmlElement c in e.ChildNodes.OfType<XmlElement>())
            {
                if (c.Name == "GameObject") { Create(c, go.transform, pending, source); continue; }
                Component comp;
                if (c.Name == "Transform" || c.Name == "RectTransform") comp = go.transform;
                else comp = go.AddComponent(FindType(c.Name, source));
                pending.Add(new KeyValuePair<Component, XmlElement>(comp, c));
            }
            return go;
        }

        internal static Type FindType(string name, string source)
        {
            Type found;
            lock (s_Types)
            {
                if (s_Types.TryGetValue(name, out found)) return found;
                found = Search(name);
                if (found == null)
                {
                    foreach (string asm in new[] { "Plugins", "Assembly-CSharp" })
                        try { Assembly.Load(asm); } catch (Exception) { }
                    found = Search(name);
                }
                if (found == null) throw new InvalidDataException(source + ": unknown component type '" + name + "'");
                s_Types[name] = found;
                return found;
            }
        }

        static Type Search(string name)
        {
            Assembly engine = typeof(Object).Assembly;
            foreach (string ns in new[] { "UnityEngine.", "UnityEngine.UI." })
            {
                Type t = engine.GetType(ns + name);
                if (t != null && typeof(Component).IsAssignableFrom(t)) return t;
            }
            foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (a == engine || !a.GetReferencedAssemblies().Any(r => r.Name == "UnityEngine")) continue;
                Type[] types;
                try { types = a.GetTypes(); }
                catch (ReflectionTypeLoadException ex) { types = ex.Types.Where(x => x != null).ToArray(); }
                foreach (Type t in types)
                    if ((t.Name == name || t.FullName == name) && typeof(Component).IsAssignableFrom(t)) return t;
            }
            return null;
        }

        static void Apply(Component c, XmlElement e, GameObject root, string source, bool events)
        {
            foreach (XmlAttribute a in e.Attributes)
            {
                string where = source + ": <" + e.Name + " " + a.Name + "> on '" + c.gameObject.name + "'";
                try { SetMember(c, a.Name, a.Value, root, events); }
                catch (InvalidDataException ex) { throw new InvalidDataException(where + ": " + ex.Message, ex); }
                catch (Exception ex) when (ex is FormatException || ex is ArgumentException || ex is OverflowException)
                { throw new InvalidDataException(where + ": " + ex.Message, ex); }
            }
        }

        static void SetMember(Component c, string member, string value, GameObject root, bool events)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            Type t = c.GetType();
            FieldInfo f = null;
            PropertyInfo p = null;
            for (Type bt = t; bt != null && f == null && p == null; bt = bt.BaseType)
            {
                f = bt.GetField(member, flags | BindingFlags.DeclaredOnly);
                if (f != null && !f.IsPublic && !f.IsDefined(typeof(SerializeField), true)) f = null;
                if (f == null)
                {
                    // Public properties are written through their setters here, so setter side
                    // effects run during loading; Unity's serializer writes only serialized fields
                    // and runs no property setters.
                    p = bt.GetProperty(member, BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly);
                    if (p != null && p.GetIndexParameters().Length > 0) p = null;
                }
            }
            if (f == null && p == null) throw new InvalidDataException("no public field or property '" + member + "' on " + t.Name);
            Type mt = f != null ? f.FieldType : p.PropertyType;
            if (typeof(UnityEventBase).IsAssignableFrom(mt) != events) return;
            if (events)
            {
                var ev = (UnityEventBase)(f != null ? f.GetValue(c) : p.GetValue(c, null));
                if (ev == null)
                {
                    ev = (UnityEventBase)Activator.CreateInstance(mt, true);
                    if (f != null) f.SetValue(c, ev); else p.SetValue(c, ev, null);
                }
                AddListeners(ev, value, c.gameObject, root);
                return;
            }
            if (p != null && !p.CanWrite) throw new InvalidDataException("property '" + member + "' is read-only");
            object v = Convert(value, mt, c.gameObject, root);
            if (f != null) f.SetValue(c, v); else p.SetValue(c, v, null);
        }

        // "<objectPath>:<ComponentType>.<Method>(<argPath>)", several separated by ';'; ('text') passes a constant; GameObject as the type calls the object itself.
        static void AddListeners(UnityEventBase ev, string value, GameObject self, GameObject root)
        {
            foreach (string raw in value.Split(';'))
            {
                string s = raw.Trim();
                if (s.Length == 0) continue;
                int colon = s.IndexOf(':'), open = s.IndexOf('('), close = s.LastIndexOf(')');
                if (colon < 0 || open < colon || close < open) throw new InvalidDataException("listener '" + s + "' is not <path>:<Type>.<Method>(<arg>)");
                string sig = s.Substring(colon + 1, open - colon - 1).Trim();
                int dot = sig.LastIndexOf('.');
                if (dot <= 0) throw new InvalidDataException("listener '" + s + "' has no <Type>.<Method>");
                string argPath = s.Substring(open + 1, close - open - 1).Trim();
                var call = new PersistentCall
                {
                    Target = Resolve(s.Substring(0, colon).Trim(), self, root),
                    TypeName = sig.Substring(0, dot),
                    MethodName = sig.Substring(dot + 1),
                    HasArgument = argPath.Length > 0,
                    Argument = argPath.Length > 0 && argPath[0] != '\'' ? Resolve(argPath, self, root) : null,
                    StringArgument = argPath.Length > 1 && argPath[0] == '\'' ? argPath.Trim('\'') : null
                };
                object target = call.FindComponent();
                if (ReferenceEquals(target, null)) throw new InvalidDataException("listener '" + s + "': no " + call.TypeName + " on the target");
                if (call.FindMethod(target.GetType(), null) == null)
                    throw new InvalidDataException("listener '" + s + "': no method " + call.MethodName + " with " + (call.HasArgument ? "one parameter" : "at most one parameter"));
                ev.AddPersistentCall(call);
            }
        }

        // "/" the view root, "/A/B" below it; otherwise relative to self ("." or "~" itself, ".." its parent).
        internal static GameObject Resolve(string path, GameObject self, GameObject root)
        {
            Transform cur = path.StartsWith("/") ? root.transform : self.transform;
            foreach (string seg in path.Split('/'))
            {
                if (seg.Length == 0 || seg == "." || seg == "~") continue;
                cur = seg == ".." ? cur.parent : cur.Find(seg);
                if (ReferenceEquals(cur, null)) throw new InvalidDataException("path '" + path + "' not found in the view");
            }
            return cur.gameObject;
        }

        static float F(string s) { return float.Parse(s.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture); }

        static float[] Floats(string s)
        {
            string[] parts = s.Split(',');
            if (parts.Length != 2) throw new FormatException("expected 2 numbers: '" + s + "'");
            return parts.Select(F).ToArray();
        }

        static object Convert(string s, Type t, GameObject self, GameObject root)
        {
            if (t == typeof(string)) return s;
            if (t == typeof(int)) return int.Parse(s.Trim(), CultureInfo.InvariantCulture);
            if (t == typeof(float)) return F(s);
            if (t == typeof(bool)) return bool.Parse(s.Trim());
            if (t.IsEnum) return Enum.Parse(t, s.Trim(), true);
            if (t == typeof(Vector2)) { float[] v = Floats(s); return new Vector2(v[0], v[1]); }
            if (t == typeof(RenderTexture)) { float[] v = Floats(s); return new RenderTexture((int)v[0], (int)v[1], 24); }
            if (t.IsArray)
            {
                string[] parts = s.Split(';').Select(x => x.Trim()).Where(x => x.Length > 0).ToArray();
                Array arr = Array.CreateInstance(t.GetElementType(), parts.Length);
                for (int i = 0; i < parts.Length; i++) arr.SetValue(Convert(parts[i], t.GetElementType(), self, root), i);
                return arr;
            }
            s = s.Trim();
            if (t == typeof(Sprite))
            {
                Texture2D tex = LoadImage(s);
                return Sprite.Create(tex, new Rect(0f, 0f, tex.width, tex.height), new Vector2(0.5f, 0.5f));
            }
            if (t == typeof(GameObject)) return Resolve(s, self, root);
            if (typeof(Component).IsAssignableFrom(t))
            {
                GameObject go = Resolve(s, self, root);
                Component comp = go.GetComponent(t);
                if (ReferenceEquals(comp, null)) throw new InvalidDataException("'" + s + "' has no " + t.Name);
                return comp;
            }
            throw new InvalidDataException("values of type " + t.Name + " cannot be set from a view");
        }

        static Texture2D LoadImage(string path)
        {
            Texture2D tex = Resources.Load(path) as Texture2D;
            if (ReferenceEquals(tex, null)) throw new InvalidDataException("no image Resources/" + path);
            return tex;
        }
    }
}
