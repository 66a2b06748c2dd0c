// Stand-in for Unity's prefab assets. A prefab file is JSON:
// {"name", "active", "layer", "components": [{"type": full type name, field: value, ...}], "children": [...]}
// Values are JSON numbers, strings, arrays, objects for serializable structs, "@path/below/root" for a
// GameObject or the component of the field's type on it ("@" alone is the root), "asset:Assets/..." for
// an asset file. A Transform or RectTransform entry sets the object's own transform.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    internal static class PrefabLoader
    {
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        static readonly Dictionary<string, Type> sTypes = new Dictionary<string, Type>();

        public static GameObject Load(string file)
        {
            var root = JObject.Parse(File.ReadAllText(file));
            var pending = new List<(Component, JObject)>();
            var go = Build(root, null, pending, Path.GetFileNameWithoutExtension(file));
            foreach (var (c, jo) in pending) Apply(c, jo, go);
            return go;
        }

        static GameObject Build(JObject jo, Transform parent, List<(Component, JObject)> pending, string defaultName)
        {
            var go = new GameObject((string)jo["name"] ?? defaultName, true);
            go.mActiveSelf = jo["active"] == null || (bool)jo["active"];
            if (jo["layer"] != null) go.layer = (int)jo["layer"];
            if (jo["tag"] != null) go.tag = (string)jo["tag"];
            var comps = jo["components"] as JArray ?? new JArray();
            foreach (JObject cj in comps)
            {
                var type = ResolveType((string)cj["type"]);
                if (type == typeof(RectTransform) || IsUiType(type)) go.UseRectTransform();
            }
            if (parent != null)
            {
                go.transform.mParent = parent;
                parent.mChildren.Add(go.transform);
            }
            foreach (JObject cj in comps)
            {
                var type = ResolveType((string)cj["type"]);
                Component c = typeof(Transform).IsAssignableFrom(type) ? go.transform : go.AttachComponent(type, false);
                pending.Add((c, cj));
            }
            if (jo["children"] is JArray children)
                foreach (JObject child in children) Build(child, go.transform, pending, "GameObject");
            return go;
        }

        static bool IsUiType(Type t)
        {
            return typeof(EventSystems.UIBehaviour).IsAssignableFrom(t) || t == typeof(Canvas) || t == typeof(CanvasGroup) || t == typeof(CanvasRenderer);
        }

        public static Type ResolveType(string name)
        {
            lock (sTypes)
            {
                if (sTypes.TryGetValue(name, out var t)) return t;
                foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
                {
                    t = asm.GetType(name) ?? asm.GetType("UnityEngine." + name) ?? asm.GetType("UnityEngine.UI." + name);
                    if (t != null) break;
                }
                if (t == null) throw new TypeLoadException("prefab: unknown component type " + name);
                sTypes[name] = t;
                return t;
            }
        }

        static void Apply(Component c, JObject jo, GameObject root)
        {
            foreach (var p in jo.Properties())
            {
                if (p.Name == "type") continue;
                if (p.Name == "enabled" && c is Behaviour b) { b.mEnabled = (bool)p.Value; continue; }
                var type = c.GetType();
                FieldInfo f = null;
                for (var t = type; t != null && f == null; t = t.BaseType) f = t.GetField(p.Name, Flags | BindingFlags.DeclaredOnly);
                // Any field, public or private, and any writable property is set here, while Unity
                // deserializes only public or [SerializeField] fields and never properties.
                if (f != null) { f.SetValue(c, Convert(p.Value, f.FieldType, root, f.GetValue(c))); continue; }
                var prop = type.GetProperty(p.Name, Flags);
                if (prop != null && prop.CanWrite) { prop.SetValue(c, Convert(p.Value, prop.PropertyType, root, prop.CanRead ? prop.GetValue(c) : null)); continue; }
                // A JSON key that matches no field or writable property throws here, whereas Unity
                // drops serialized data it has no field for.
                throw new MissingMemberException("prefab: " + type.FullName + " has no member " + p.Name);
            }
        }

        static object Convert(JToken tok, Type t, GameObject root, object existing)
        {
            if (tok.Type == JTokenType.Null) return null;
            if (tok.Type == JTokenType.String)
            {
                string s = (string)tok;
                if (s.StartsWith("@") && (typeof(Object).IsAssignableFrom(t) || t == typeof(object))) return Reference(s.Substring(1), t, root);
                if (s.StartsWith("asset:")) return LoadAsset(s.Substring(6), t);
            }
            if (t.IsArray || (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)))
            {
                var et = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
                var list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(et));
                foreach (var e in (JArray)tok) list.Add(Convert(e, et, root, null));
                if (!t.IsArray) return list;
                var arr = Array.CreateInstance(et, list.Count);
                list.CopyTo(arr, 0);
                return arr;
            }
            if (tok is JObject jo && !t.IsPrimitive && t != typeof(string))
            {
                object inst = existing ?? SerializedFields.CreateInstance(t);
                foreach (var p in jo.Properties())
                {
                    var f = t.GetField(p.Name, Flags);
                    if (f != null) { f.SetValue(inst, Convert(p.Value, f.FieldType, root, f.GetValue(inst))); continue; }
                    var prop = t.GetProperty(p.Name, Flags);
                    if (prop != null && prop.CanWrite) prop.SetValue(inst, Convert(p.Value, prop.PropertyType, root, null));
                }
                return inst;
            }
            if (t.IsEnum) return tok.Type == JTokenType.String ? Enum.Parse(t, (string)tok) : Enum.ToObject(t, (long)tok);
            return tok.ToObject(t);
        }

        static object Reference(string path, Type t, GameObject root)
        {
            Transform tr = path.Length == 0 || path == "." ? root.transform : root.transform.Find(path);
            if (tr == null) throw new MissingReferenceException("prefab: no object at @" + path);
            if (t == typeof(GameObject) || t == typeof(Object) || t == typeof(object)) return tr.gameObject;
            if (t == typeof(Transform)) return tr;
            var c = tr.gameObject.GetComponent(t);
            if (c == null) throw new MissingReferenceException("prefab: no " + t.Name + " at @" + path);
            return c;
        }

        /// <summary>"asset:Assets/dir/file.ext": a file under the data folder, or a placeholder for missing art.</summary>
        internal static Object LoadAsset(string path, Type t)
        {
            string rel = path.StartsWith("Assets/") ? path.Substring(7) : path;
            string full = Path.Combine(Application.dataPath, rel);
            if (File.Exists(full)) return AssetFiles.Load(full, t);
            if (AssetFiles.IsArt(t)) return AssetFiles.Placeholder(t, path);
            return null;
        }
    }

    public class MissingReferenceException : Exception { public MissingReferenceException(string m) : base(m) { } }
    public class UnassignedReferenceException : Exception { public UnassignedReferenceException(string m) : base(m) { } }
    public class MissingComponentException : Exception { public MissingComponentException(string m) : base(m) { } }
}
