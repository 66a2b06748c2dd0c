// Stand-in for Unity's serialization: Instantiate's copy of a hierarchy (serialized fields copied,
// references into the copied hierarchy pointed at the copies) and JsonUtility (handing on to
// Newtonsoft.Json, with Unity's rules: fields only, never properties).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    internal static class SerializedFields
    {
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Dictionary<Type, FieldInfo[]> sCache = new Dictionary<Type, FieldInfo[]>();

        internal static bool IsEngineType(Type t)
        {
            string a = t.Assembly.GetName().Name;
            return a == "UnityEngine" || a == "DOTween" || a == "BookPro" || a == "DistortionScript";
        }

        /// <summary>The fields Unity would serialize (for engine stand-in types: all their own state).</summary>
        public static FieldInfo[] Of(Type type)
        {
            lock (sCache)
            {
                if (sCache.TryGetValue(type, out var r)) return r;
                var list = new List<FieldInfo>();
                // Behaviour's enabled state is copied by Cloner.CopyFields for every Behaviour.
                for (Type t = type; t != null && t != typeof(Object) && t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
                {
                    foreach (var f in t.GetFields(Flags))
                    {
                        if (f.IsInitOnly || f.IsLiteral || f.IsNotSerialized) continue;
                        if (typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                        if (IsEngineType(t))
                        {
                            list.Add(f);
                            continue;
                        }
                        bool visible = f.IsPublic || f.GetCustomAttribute<SerializeField>() != null;
                        if (visible && IsSerializableType(f.FieldType)) list.Add(f);
                    }
                }
                r = list.ToArray();
                sCache[type] = r;
                return r;
            }
        }

        public static bool IsSerializableType(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal)) return true;
            if (typeof(Object).IsAssignableFrom(t)) return true;
            // Nested arrays and Lists such as int[][] or List<List<int>> count as serializable
            // here because the element check recurses; Unity does not serialize such nested
            // containers.
            if (t.IsArray) return t.GetArrayRank() == 1 && IsSerializableType(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializableType(t.GetGenericArguments()[0]);
            if (t.IsInterface || t.IsAbstract && !typeof(Object).IsAssignableFrom(t)) return false;
            if (t.IsGenericType && !typeof(Events.UnityEventBase).IsAssignableFrom(t)) return false;
            if (t.Namespace == "UnityEngine" && t.IsValueType) return true;
            return t.IsSerializable || t.GetCustomAttribute<SerializableAttribute>() != null;
        }

        public static object CreateInstance(Type t)
        {
            if (t.IsValueType) return Activator.CreateInstance(t);
            var ctor = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            return ctor != null ? ctor.Invoke(null) : RuntimeHelpers.GetUninitializedObject(t);
        }
    }

    internal static class Cloner
    {
        public static Object Clone(Object original, Transform parent, bool worldSpace, Vector3? pos, Quaternion? rot)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject srcGo = original as GameObject ?? (original as Component)?.gameObject;
            if (srcGo == null) return original.CloneAsset();

            var map = new Dictionary<Object, Object>();
            GameObject copy = CopyTree(srcGo, map);
            copy.name = srcGo.name + "(Clone)";
            foreach (var kv in map.ToArray())
                if (kv.Key is Component c && !(c is Transform)) CopyFields(c, (Component)kv.Value, map);

            var t = copy.transform;
            var src = srcGo.transform;
            if (parent != null)
            {
                t.mParent = parent;
                parent.mChildren.Add(t);
            }
            if (pos.HasValue)
            {
                t.position = pos.Value;
                t.rotation = rot ?? Quaternion.identity;
            }
            else if (worldSpace && parent != null)
            {
                t.position = src.position;
                t.rotation = src.rotation;
            }
            World.Adopt(copy);
            return map[original];
        }

        static GameObject CopyTree(GameObject src, Dictionary<Object, Object> map)
        {
            var go = new GameObject(src.name);
            go.mActiveSelf = src.mActiveSelf;
            go.layer = src.layer;
            go.tag = src.tag;
            if (src.transform is RectTransform) go.UseRectTransform();
            var st = src.transform; var dt = go.transform;
            dt.localPosition = st.localPosition; dt.localRotation = st.localRotation; dt.localScale = st.localScale;
            if (st is RectTransform sr && dt is RectTransform dr)
            {
                dr.anchorMin = sr.anchorMin; dr.anchorMax = sr.anchorMax; dr.pivot = sr.pivot; dr.sizeDelta = sr.sizeDelta;
            }
            map[src] = go;
            map[st] = dt;
            foreach (var c in src.mComponents)
            {
                if (c is Transform || c.mDestroyed) continue;
                var nc = (Component)Activator.CreateInstance(c.GetType(), true);
                nc.mGameObject = go;
                go.mComponents.Add(nc);
                map[c] = nc;
            }
            foreach (var child in st.mChildren)
            {
                var cc = CopyTree(child.gameObject, map);
                cc.transform.mParent = dt;
                dt.mChildren.Add(cc.transform);
            }
            return go;
        }

        static void CopyFields(Component src, Component dst, Dictionary<Object, Object> map)
        {
            foreach (var f in SerializedFields.Of(src.GetType()))
                f.SetValue(dst, CopyValue(f.GetValue(src), f.FieldType, map, 0));
            if (src is Behaviour b) ((Behaviour)dst).mEnabled = b.mEnabled;
            src.AfterCopy(dst);
        }

        internal static object CopyValue(object v, Type declared, Dictionary<Object, Object> map, int depth)
        {
            if (v == null) return null;
            if (v is Object uo)
            {
                if (map != null && map.TryGetValue(uo, out var m)) return m;
                return uo;
            }
            var t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || v is string || v is decimal) return v;
            // A copied UnityEvent comes out as a new, empty event in this stub, so listeners set
            // up in the inspector are lost; Unity's Instantiate keeps those persistent listeners.
            if (v is Events.UnityEventBase) return Activator.CreateInstance(t);
            if (depth > 8) return v;
            if (v is Array arr)
            {
                var na = Array.CreateInstance(t.GetElementType(), arr.Length);
                for (int i = 0; i < arr.Length; i++) na.SetValue(CopyValue(arr.GetValue(i), t.GetElementType(), map, depth + 1), i);
                return na;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var nl = (IList)Activator.CreateInstance(t);
                foreach (var e in (IList)v) nl.Add(CopyValue(e, t.GetGenericArguments()[0], map, depth + 1));
                return nl;
            }
            if (t.IsValueType) return v;
            if (SerializedFields.IsSerializableType(t))
            {
                var n = SerializedFields.CreateInstance(t);
                foreach (var f in SerializedFields.Of(t)) f.SetValue(n, CopyValue(f.GetValue(v), f.FieldType, map, depth + 1));
                return n;
            }
            return v;
        }
    }

    public static class JsonUtility
    {
        public static string ToJson(object obj) { return ToJson(obj, false); }
        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return "";
            var sw = new System.IO.StringWriter(CultureInfo.InvariantCulture);
            using (var w = new JsonTextWriter(sw) { Formatting = prettyPrint ? Formatting.Indented : Formatting.None })
                WriteObject(w, obj, obj.GetType(), 0);
            return sw.ToString();
        }

        static void WriteObject(JsonWriter w, object obj, Type t, int depth)
        {
            w.WriteStartObject();
            if (depth < 8)
                foreach (var f in SerializedFields.Of(t))
                {
                    w.WritePropertyName(f.Name);
                    WriteValue(w, f.GetValue(obj), f.FieldType, depth + 1);
                }
            w.WriteEndObject();
        }

        static void WriteValue(JsonWriter w, object v, Type t, int depth)
        {
            if (t == typeof(string)) { w.WriteValue((string)v ?? ""); return; }
            if (t.IsEnum) { w.WriteValue(Convert.ToInt64(v)); return; }
            if (t == typeof(bool)) { w.WriteValue((bool)v); return; }
            if (t == typeof(float)) { w.WriteRawValue(((float)v).ToString("R", CultureInfo.InvariantCulture)); return; }
            if (t == typeof(double)) { w.WriteValue((double)v); return; }
            if (t.IsPrimitive || t == typeof(decimal)) { w.WriteValue(v); return; }
            if (typeof(Object).IsAssignableFrom(t))
            {
                w.WriteStartObject(); w.WritePropertyName("instanceID");
                w.WriteValue(v is Object o && o != null ? o.GetInstanceID() : 0);
                w.WriteEndObject();
                return;
            }
            if (t.IsArray || (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)))
            {
                var et = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
                w.WriteStartArray();
                if (v != null) foreach (var e in (IEnumerable)v) WriteValue(w, e, et, depth);
                w.WriteEndArray();
                return;
            }
            if (v == null) v = SerializedFields.CreateInstance(t);
            WriteObject(w, v, t, depth);
        }

        public static T FromJson<T>(string json) { return (T)FromJson(json, typeof(T)); }
        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json)) return null;
            var token = JToken.Parse(json);
            if (!(token is JObject jo)) throw new ArgumentException("JSON must represent an object type.");
            var obj = SerializedFields.CreateInstance(type);
            Populate(jo, obj, type);
            return obj;
        }
        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            if (string.IsNullOrEmpty(json)) return;
            Populate((JObject)JToken.Parse(json), objectToOverwrite, objectToOverwrite.GetType());
        }

        static void Populate(JObject jo, object obj, Type t)
        {
            foreach (var f in SerializedFields.Of(t))
            {
                if (!jo.TryGetValue(f.Name, out var tok)) continue;
                if (TryConvert(tok, f.FieldType, f.GetValue(obj), out var value)) f.SetValue(obj, value);
            }
        }

        internal static bool TryConvert(JToken tok, Type t, object existing, out object value)
        {
            value = null;
            try
            {
                if (tok.Type == JTokenType.Null)
                {
                    if (t.IsValueType) return false;
                    if (t == typeof(string) || typeof(Object).IsAssignableFrom(t)) { value = null; return true; }
                    return false;
                }
                if (t == typeof(string))
                {
                    if (tok.Type == JTokenType.Object || tok.Type == JTokenType.Array) return false;
                    value = tok.Type == JTokenType.Float ? ((double)tok).ToString(CultureInfo.InvariantCulture) : (string)tok;
                    return true;
                }
                if (t.IsEnum)
                {
                    value = tok.Type == JTokenType.String ? Enum.Parse(t, (string)tok) : Enum.ToObject(t, (long)tok);
                    return true;
                }
                if (t == typeof(bool)) { value = tok.Type == JTokenType.Boolean ? (bool)tok : Convert.ToInt64(tok.ToObject<double>()) != 0; return true; }
                if (t.IsPrimitive || t == typeof(decimal))
                {
                    if (tok.Type == JTokenType.Object || tok.Type == JTokenType.Array) return false;
                    if (tok.Type == JTokenType.String)
                    {
                        if (!double.TryParse((string)tok, NumberStyles.Float, CultureInfo.InvariantCulture, out double d)) return false;
                        value = Convert.ChangeType(t == typeof(float) || t == typeof(double) ? d : Math.Truncate(d), t, CultureInfo.InvariantCulture);
                        return true;
                    }
                    if (tok.Type == JTokenType.Boolean) { value = Convert.ChangeType((bool)tok ? 1 : 0, t); return true; }
                    value = t == typeof(float) || t == typeof(double) || t == typeof(decimal)
                        ? Convert.ChangeType(tok.ToObject<double>(), t, CultureInfo.InvariantCulture)
                        : Convert.ChangeType(tok.Type == JTokenType.Float ? Math.Truncate(tok.ToObject<double>()) : tok.ToObject<long>(), t, CultureInfo.InvariantCulture);
                    return true;
                }
                if (typeof(Object).IsAssignableFrom(t)) return false;
                if (t.IsArray || (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)))
                {
                    if (!(tok is JArray ja)) return false;
                    var et = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
                    var list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(et));
                    foreach (var e in ja)
                        list.Add(TryConvert(e, et, null, out var ev) ? ev : (et.IsValueType ? Activator.CreateInstance(et) : null));
                    if (t.IsArray)
                    {
                        var arr = Array.CreateInstance(et, list.Count);
                        list.CopyTo(arr, 0);
                        value = arr;
                    }
                    else value = list;
                    return true;
                }
                if (!(tok is JObject o)) return false;
                var inst = existing ?? SerializedFields.CreateInstance(t);
                Populate(o, inst, t);
                value = inst;
                return true;
            }
            catch (Exception e) when (e is FormatException || e is InvalidCastException || e is OverflowException || e is ArgumentException)
            {
                return false;
            }
        }
    }
}
