// Stand-in for Unity's UnityEngine.Object (host engine, not rebuilt): identity, "fake null" after
// Destroy, Instantiate (deep copy of a hierarchy with Unity's serialization rules), Destroy, Find.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    /// <summary>
    /// Each object's identity comes from a shared counter, and a destroyed flag makes it compare
    /// equal to null. Instantiate first builds a matching GameObject and component tree, then
    /// copies serializable fields, redirecting references to objects inside the copied hierarchy to
    /// their copies. The Find methods scan the engine's live object and component lists.
    /// </summary>
    public class Object
    {
        [NonSerialized] internal int m_InstanceID = ++Engine.nextId;
        [NonSerialized] internal bool m_Destroyed;
        [NonSerialized] internal string m_Name = "";

        public string name
        {
            get => this is Component c && c.m_GameObject is not null ? c.m_GameObject.m_Name : m_Name;
            set { if (this is Component c && c.m_GameObject is not null) c.m_GameObject.m_Name = value; else m_Name = value; }
        }

        public int GetInstanceID() => m_InstanceID;
        public override string ToString() => m_Destroyed ? "null" : name + " (" + GetType().FullName + ")";
        public override int GetHashCode() => m_InstanceID;
        public override bool Equals(object other)
        {
            if (other is not null && other is not Object) return false;
            return Same(this, other as Object);
        }

        // Unity's comparison: a destroyed object equals null; two live objects are equal only if identical.
        static bool Same(Object a, Object b)
        {
            bool an = a is null, bn = b is null;
            if (an && bn) return true;
            if (bn) return a.m_Destroyed;
            if (an) return b.m_Destroyed;
            return a.m_InstanceID == b.m_InstanceID;
        }
        public static bool operator ==(Object x, Object y) => Same(x, y);
        public static bool operator !=(Object x, Object y) => !Same(x, y);
        public static implicit operator bool(Object exists) => !Same(exists, null);

        public static Object Instantiate(Object original) => Clone(original, null, false, default, default);
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) =>
            Clone(original, null, true, position, rotation);
        public static T Instantiate<T>(T original) where T : Object => (T)Clone(original, null, false, default, default);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object =>
            (T)Clone(original, null, true, position, rotation);
        public static T Instantiate<T>(T original, Transform parent) where T : Object =>
            (T)Clone(original, parent, false, default, default);

        public static void Destroy(Object obj) => Engine.Destroy(obj);
        public static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.m_GameObject;
            if (go is null || go.m_IsAsset) return;
            go.m_Transform.root.m_GameObject.m_DontDestroy = true;
        }

        public static Object FindObjectOfType(Type type)
        {
            foreach (var o in Scan(type)) return o;
            return null;
        }
        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            var list = new List<T>();
            foreach (var o in Scan(typeof(T))) list.Add((T)o);
            return list.ToArray();
        }
        static IEnumerable<Object> Scan(Type type)
        {
            if (type.IsAssignableFrom(typeof(GameObject)))
                foreach (var g in Engine.objects.ToArray())
                    if (!g.m_IsAsset && !g.m_Destroyed && g.activeInHierarchy) yield return g;
            foreach (var c in Engine.components.ToArray())
                if (!c.m_Destroyed && type.IsInstanceOfType(c) && c.m_GameObject.activeInHierarchy) yield return c;
        }

        // ---- Instantiate ----

        static Object Clone(Object original, Transform parent, bool place, Vector3 position, Quaternion rotation)
        {
            if (original is null) throw new ArgumentException("The Object you want to instantiate is null.");
            var src = original as GameObject ?? (original as Component)?.m_GameObject;
            if (src is null)
            {
                // An object with no GameObject, such as a ScriptableObject, is copied with
                // MemberwiseClone. Every field comes across, [NonSerialized] ones included, and
                // list and class fields share their targets with the original. Unity instead
                // clones such an object through serialization.
                var copy = (Object)original.MemberwiseClone();
                copy.m_InstanceID = ++Engine.nextId;
                copy.m_Destroyed = false;
                copy.m_Name = original.m_Name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<object, Object>(ReferenceEqualityComparer.Instance);
            var pairs = new List<(Component, Component)>();
            var root = CopyTree(src, parent, map, pairs);
            root.m_Name = src.m_Name + "(Clone)";
            foreach (var (s, d) in pairs) CopyFields(s.GetType(), s, d, map, 0);
            if (place)
            {
                root.m_Transform.position = position;
                root.m_Transform.rotation = rotation;
            }
            Engine.Activate(root);
            return map[original];
        }

        static GameObject CopyTree(GameObject src, Transform parent, Dictionary<object, Object> map, List<(Component, Component)> pairs)
        {
            var go = new GameObject(src.m_Name) { m_Layer = src.m_Layer, m_Tag = src.m_Tag, m_ActiveSelf = src.m_ActiveSelf };
            map[src] = go;
            foreach (var c in src.m_Components)
            {
                var d = c is Transform && c.GetType() == typeof(Transform) ? go.m_Transform : go.CreateComponent(c.GetType());
                map[c] = d;
                pairs.Add((c, d));
            }
            go.m_Transform.Link(parent);
            foreach (var child in src.m_Transform.m_Children.ToArray()) CopyTree(child.m_GameObject, go.m_Transform, map, pairs);
            return go;
        }

        static bool IsEngine(Type t) => t.Namespace == "UnityEngine" || (t.Namespace?.StartsWith("UnityEngine.") ?? false);

        // Engine types: every instance field not marked [NonSerialized]. Scripts and [Serializable]
        // classes: public or [SerializeField] fields that are not static, const, readonly or [NonSerialized].
        static void CopyFields(Type type, object src, object dst, Dictionary<object, Object> map, int depth)
        {
            for (var t = type; t is not null && t != typeof(object); t = t.BaseType)
            {
                bool engine = IsEngine(t);
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsDefined(typeof(NonSerializedAttribute), false) || f.IsInitOnly || f.IsLiteral) continue;
                    if (!engine && !f.IsPublic && !f.IsDefined(typeof(SerializeField), true)) continue;
                    if (TryCopy(f.FieldType, f.GetValue(src), map, depth, out var v)) f.SetValue(dst, v);
                }
            }
        }

        static bool IsSerializableClass(Type t) =>
            t.IsClass && !t.IsAbstract && t.IsDefined(typeof(SerializableAttribute), false) &&
            !typeof(Object).IsAssignableFrom(t) && !(t.Namespace ?? "").StartsWith("System");

        static bool Copyable(Type t) =>
            typeof(Object).IsAssignableFrom(t) || t.IsValueType || t == typeof(string) || IsSerializableClass(t);

        static bool TryCopy(Type ft, object v, Dictionary<object, Object> map, int depth, out object result)
        {
            result = v;
            if (typeof(Object).IsAssignableFrom(ft))
            {
                if (v is not null && map.TryGetValue(v, out var mapped)) result = mapped;
                return true;
            }
            if (ft.IsValueType || ft == typeof(string)) return true;
            if (ft.IsArray && ft.GetArrayRank() == 1 && Copyable(ft.GetElementType()))
            {
                if (v is null) return true;
                var et = ft.GetElementType();
                var a = (Array)v;
                var n = Array.CreateInstance(et, a.Length);
                for (int i = 0; i < a.Length; i++)
                    n.SetValue(TryCopy(et, a.GetValue(i), map, depth, out var e) ? e : null, i);
                result = n;
                return true;
            }
            if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>) && Copyable(ft.GetGenericArguments()[0]))
            {
                if (v is null) return true;
                var et = ft.GetGenericArguments()[0];
                var n = (IList)Activator.CreateInstance(ft);
                foreach (var item in (IList)v) n.Add(TryCopy(et, item, map, depth, out var e) ? e : null);
                result = n;
                return true;
            }
            if (IsSerializableClass(ft) && depth < 10)
            {
                if (v is null) return true;
                object o;
                try { o = Activator.CreateInstance(ft, true); }
                catch (MissingMethodException) { o = RuntimeHelpers.GetUninitializedObject(ft); }
                CopyFields(ft, v, o, map, depth + 1);
                result = o;
                return true;
            }
            return false;
        }
    }
}
