// Stand-in for Unity's Instantiate: copies a GameObject hierarchy and each component's serialized fields, re-pointing
// references into the copied hierarchy at the copy, then runs Awake/OnEnable on the copy. Also ScriptableObject.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        /// <summary>
        /// An object made with new here is not added to World.scriptables and gets no Awake or
        /// OnEnable, which only CreateInstance runs; Unity warns when a ScriptableObject is made
        /// with new and expects CreateInstance instead.
        /// </summary>
        public ScriptableObject() { }
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            return Register(so);
        }
        internal static ScriptableObject Register(ScriptableObject so)
        {
            World.scriptables.Add(so);
            LifeCycle.Call(so, "Awake");
            LifeCycle.Call(so, "OnEnable");
            return so;
        }
    }

    internal static class Cloner
    {
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Assembly stubs = typeof(Object).Assembly;
        static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();
        static readonly object Skip = new object();

        internal static Object Clone(Object original, Transform parent, bool worldStays, Vector3? pos, Quaternion? rot)
        {
            if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            if (original is ScriptableObject so)
            {
                var copy = (ScriptableObject)Activator.CreateInstance(so.GetType(), true);
                map[so] = copy;
                CopyFields(so, copy, map, 0);
                copy.name = so.name + "(Clone)";
                return ScriptableObject.Register(copy);
            }
            var srcGo = original as GameObject ?? ((Component)original).gameObject;
            GameObject root;
            World.suspend++;
            try
            {
                root = CloneTree(srcGo, map);
                root.name = srcGo.name + "(Clone)";
                root.sceneHandle = SceneManager.CurrentHandle;
                foreach (var pair in new List<KeyValuePair<object, object>>(map))
                    if (pair.Key is Component src && !(src is Transform))
                    {
                        CopyFields(src, pair.Value, map, 0);
                        if (src is Behaviour b) ((Behaviour)pair.Value).enabled = b.enabled;
                    }
                var st = srcGo.transform;
                if (pos.HasValue)
                {
                    root.tr.SetParent(parent, false);
                    root.tr.position = pos.Value; root.tr.rotation = rot.Value;
                }
                else if (parent != null)
                {
                    root.tr.SetParent(parent, false);
                    if (worldStays) { root.tr.position = st.position; root.tr.rotation = st.rotation; }
                }
                else if (st.parentTr != null)
                {
                    root.tr.position = st.position; root.tr.rotation = st.rotation; root.tr.localScale = st.lossyScale;
                }
            }
            finally { World.suspend--; }
            World.RefreshTree(root);
            return (Object)map[original];
        }

        static GameObject CloneTree(GameObject src, Dictionary<object, object> map)
        {
            var g = new GameObject(src.name) { tag = src.tag, layer = src.layer };
            g.active = src.active;
            map[src] = g;
            if (src.tr is RectTransform srt)
            {
                g.AddComponent(typeof(RectTransform));
                ((RectTransform)g.tr).CopyRect(srt);
            }
            g.tr.CopyLocal(src.tr);
            map[src.tr] = g.tr;
            foreach (var c in src.components)
            {
                if (c is Transform || c.destroyed) continue;
                var copy = World.Construct(c.GetType(), g);
                g.components.Add(copy);
                map[c] = copy;
            }
            foreach (var child in src.tr.children)
            {
                if (child.destroyed) continue;
                var cg = CloneTree(child.gameObject, map);
                cg.tr.parentTr = g.tr;
                g.tr.children.Add(cg.tr);
            }
            return g;
        }

        // ---- field copying (Unity serialization rules) ----
        static bool IsOdin(Type t)
        {
            for (; t != null; t = t.BaseType) if (t.Namespace != null && t.Namespace.StartsWith("Sirenix")) return true;
            return false;
        }

        static FieldInfo[] SerializedFields(Type type)
        {
            if (fieldCache.TryGetValue(type, out var cached)) return cached;
            var list = new List<FieldInfo>();
            bool odin = IsOdin(type);
            for (var t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component)
                 && t != typeof(ScriptableObject) && t != typeof(Object) && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
                foreach (var f in t.GetFields(Flags))
                {
                    if (f.IsNotSerialized || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                    if (t.Assembly == stubs) { list.Add(f); continue; }   // engine/package state: all fields, like Unity's native copy
                    bool marked = f.IsPublic || f.IsDefined(typeof(SerializeField)) || f.IsDefined(typeof(SerializeReference))
                                  || (odin && f.GetCustomAttributes().GetEnumerator() is var e && HasOdinAttr(f));
                    if (!marked || f.IsInitOnly) continue;
                    if (odin || f.IsDefined(typeof(SerializeReference)) || IsSerializable(f.FieldType, true)) list.Add(f);
                }
            return fieldCache[type] = list.ToArray();
        }
        static bool HasOdinAttr(FieldInfo f)
        {
            foreach (var a in f.GetCustomAttributes()) if (a.GetType().Name == "OdinSerializeAttribute") return true;
            return false;
        }

        static bool IsSerializable(Type t, bool allowCollection)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return allowCollection && t.GetArrayRank() == 1 && IsSerializable(t.GetElementType(), false);
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return allowCollection && IsSerializable(t.GetGenericArguments()[0], false);
            if (typeof(Delegate).IsAssignableFrom(t) || t.IsInterface || t.IsAbstract) return false;
            if (t.Assembly == stubs) return true;
            if (t.Namespace != null && t.Namespace.StartsWith("System")) return false;
            return t.IsSerializable;
        }

        static void CopyFields(object src, object dst, Dictionary<object, object> map, int depth)
        {
            foreach (var f in SerializedFields(src.GetType()))
            {
                var v = CopyValue(f.GetValue(src), map, depth);
                if (v == null && NeverNull(f)) v = Activator.CreateInstance(f.FieldType);   // Unity's serializer keeps no null plain class
                if (v != Skip) f.SetValue(dst, v);
            }
        }

        // A new component's serialized fields as Unity's serializer leaves them: no null list, array or plain class.
        internal static void FillNeverNull(Component c)
        {
            foreach (var f in SerializedFields(c.GetType()))
                if (f.GetValue(c) == null && (NeverNull(f) || f.FieldType.IsArray && f.DeclaringType.Assembly != stubs && IsSerializable(f.FieldType, true)))
                    f.SetValue(c, f.FieldType.IsArray ? Array.CreateInstance(f.FieldType.GetElementType(), 0) : Activator.CreateInstance(f.FieldType));
        }

        static bool NeverNull(FieldInfo f) =>
            f.DeclaringType.Assembly != stubs && !IsOdin(f.DeclaringType) && !f.IsDefined(typeof(SerializeReference)) && f.FieldType.IsClass
            && f.FieldType != typeof(string) && !f.FieldType.IsArray && !typeof(Object).IsAssignableFrom(f.FieldType)
            && IsSerializable(f.FieldType, true) && f.FieldType.GetConstructor(Type.EmptyTypes) != null;

        static object CopyValue(object v, Dictionary<object, object> map, int depth)
        {
            switch (v)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out var m) ? m : o;
                case string _: return v;
                case Delegate _: return Skip;
                case Type _: return v;
            }
            var t = v.GetType();
            if (t.IsPrimitive || t.IsEnum) return v;
            if (depth > 10) return Skip;
            if (v is Array arr)
            {
                var copy = Array.CreateInstance(t.GetElementType(), arr.Length);
                for (int i = 0; i < arr.Length; i++) { var e = CopyValue(arr.GetValue(i), map, depth + 1); if (e != Skip) copy.SetValue(e, i); }
                return copy;
            }
            if (v is IDictionary dict && t.GetConstructor(Type.EmptyTypes) != null)
            {
                var copy = (IDictionary)Activator.CreateInstance(t);
                foreach (DictionaryEntry e in dict)
                {
                    var k = CopyValue(e.Key, map, depth + 1); var val = CopyValue(e.Value, map, depth + 1);
                    if (k != Skip && k != null && val != Skip) copy[k] = val;
                }
                return copy;
            }
            if (v is IList list && t.IsGenericType && t.GetConstructor(Type.EmptyTypes) != null)
            {
                var copy = (IList)Activator.CreateInstance(t);
                foreach (var e in list) { var c = CopyValue(e, map, depth + 1); if (c != Skip) copy.Add(c); }
                return copy;
            }
            if (t.Namespace != null && t.Namespace.StartsWith("System"))
            {
                // other BCL collections (HashSet, Queue, ...): a shallow copy through their IEnumerable<T> constructor
                var item = t.IsGenericType ? t.GetInterfaces().FirstOrDefault(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IEnumerable<>)) : null;
                var ctor = item == null ? null : t.GetConstructor(new[] { item });
                return ctor != null ? ctor.Invoke(new[] { v }) : v;
            }
            if (t.IsValueType)
            {
                if (t.Assembly == stubs) return v;
                var boxed = RuntimeHelpers.GetObjectValue(v);
                CopyFields(v, boxed, map, depth + 1);
                return boxed;
            }
            if (!t.IsSerializable && t.Assembly != stubs) return v;   // not serialized by value: keep the reference
            // The map lets two fields that point at the same plain object, or a cycle, share one
            // copy in the clone. Unity's by-value serialization gives each such field its own copy
            // instead, unless the field is marked SerializeReference.
            if (map.TryGetValue(v, out var done)) return done;
            object clone;
            try { clone = Activator.CreateInstance(t, true); }
            catch { clone = RuntimeHelpers.GetUninitializedObject(t); }
            map[v] = clone;
            CopyFields(v, clone, map, depth + 1);
            return clone;
        }
    }
}
