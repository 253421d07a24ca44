// Stand-in for Unity's native player loop and scene bookkeeping (host engine, not rebuilt): the object
// lists, message dispatch by reflection, Awake/OnEnable/Start/Update/OnDisable/OnDestroy, deferred
// Destroy and scene loading.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Engine
    {
        internal static int nextId;
        internal static readonly List<GameObject> objects = new List<GameObject>();     // scene objects and assets
        internal static readonly List<Component> components = new List<Component>();    // scene components only
        internal static readonly List<Object> pendingDestroy = new List<Object>();
        internal static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        internal static readonly Dictionary<string, List<Object>> resources = new Dictionary<string, List<Object>>();
        internal static readonly string[] layerNames = new string[32];
        internal static string pendingScene;
        internal static int prefabDepth;
        internal static bool building, inFrame;

        static readonly Dictionary<(Type, string), (MethodInfo, int)> s_Methods = new Dictionary<(Type, string), (MethodInfo, int)>();

        // Most-derived declaration with that name and at most one parameter, any visibility.
        static (MethodInfo, int) FindMethod(Type type, string name)
        {
            if (s_Methods.TryGetValue((type, name), out var found)) return found;
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (var t = type; t is not null && found.Item1 is null; t = t.BaseType)
                foreach (var m in t.GetMethods(flags))
                {
                    int n = m.GetParameters().Length;
                    if (m.Name == name && n <= 1 && !m.IsGenericMethodDefinition) { found = (m, n); break; }
                }
            s_Methods[(type, name)] = found;
            return found;
        }

        // Calls a message if the component's type has it; exceptions are reported and swallowed, as in Unity.
        internal static bool Send(Component c, string name, object arg = null)
        {
            var (m, n) = FindMethod(c.GetType(), name);
            if (m is null) return false;
            try { m.Invoke(c, BindingFlags.DoNotWrapExceptions, null, n == 1 ? new[] { arg } : null, null); }
            catch (Exception e) { Report(e); }
            return true;
        }

        internal static void Report(Exception e)
        {
            Debug.LogException(e);
            Host.exceptions.Add(e);
        }

        internal static List<GameObject> Subtree(GameObject root)
        {
            var list = new List<GameObject>();
            void Walk(GameObject g)
            {
                list.Add(g);
                foreach (var c in g.m_Transform.m_Children) Walk(c.m_GameObject);
            }
            Walk(root);
            return list;
        }

        // Awake (once) then OnEnable, for a behaviour on an object active in hierarchy.
        internal static void Wake(MonoBehaviour b)
        {
            if (b.m_Destroyed || b.m_GameObject.m_IsAsset || !b.m_GameObject.activeInHierarchy) return;
            if (!b.m_Awoken)
            {
                b.m_Awoken = true;
                Send(b, "Awake");
            }
            if (b.m_Enabled && !b.m_EnabledState && !b.m_Destroyed && b.m_GameObject.activeInHierarchy)
            {
                b.m_EnabledState = true;
                Send(b, "OnEnable");
            }
        }

        internal static void Sleep(MonoBehaviour b)
        {
            if (!b.m_EnabledState) return;
            b.m_EnabledState = false;
            Send(b, "OnDisable");
        }

        internal static void Activate(GameObject root)
        {
            if (root.m_IsAsset || building) return;
            foreach (var g in Subtree(root))
                foreach (var c in g.m_Components.ToArray())
                    if (c is MonoBehaviour b) Wake(b);
        }

        internal static void Deactivate(GameObject root)
        {
            if (root.m_IsAsset) return;
            foreach (var g in Subtree(root))
                foreach (var c in g.m_Components.ToArray())
                    if (c is MonoBehaviour b) Sleep(b);
        }

        // After a scene build: every object in creation order, Awake then OnEnable on each component.
        internal static void AwakeAll()
        {
            foreach (var g in objects.ToArray())
                if (!g.m_IsAsset && !g.m_Destroyed)
                    foreach (var c in g.m_Components.ToArray())
                        if (c is MonoBehaviour b) Wake(b);
        }

        // ---- Destroy ----

        internal static void Destroy(Object obj)
        {
            if (obj is null || obj.m_Destroyed) return;
            if (obj is Transform)
            {
                Debug.LogError("Destroying the Transform component of '" + obj.name + "' is not permitted; destroy the GameObject instead.");
                return;
            }
            // Outside Frame the object is destroyed at once, unlike Unity, where Destroy always
            // waits until after the current frame's updates.
            if (!inFrame) DestroyBatch(new List<Object> { obj });
            else if (!pendingDestroy.Contains(obj)) pendingDestroy.Add(obj);
        }

        internal static void FlushDestroys()
        {
            while (pendingDestroy.Count > 0)
            {
                var batch = new List<Object>(pendingDestroy);
                pendingDestroy.Clear();
                DestroyBatch(batch);
            }
        }

        // Messages for the whole batch first, then everything is marked destroyed and detached.
        internal static void DestroyBatch(List<Object> batch)
        {
            var gos = new HashSet<GameObject>(ReferenceEqualityComparer.Instance);
            var goList = new List<GameObject>();
            var comps = new List<Component>();
            var compSet = new HashSet<Component>(ReferenceEqualityComparer.Instance);
            foreach (var o in batch)
            {
                if (o.m_Destroyed) continue;
                if (o is GameObject go)
                {
                    foreach (var g in Subtree(go))
                        if (!g.m_Destroyed && gos.Add(g))
                        {
                            goList.Add(g);
                            foreach (var c in g.m_Components) if (compSet.Add(c)) comps.Add(c);
                        }
                }
                else if (o is Component comp) { if (compSet.Add(comp)) comps.Add(comp); }
                else o.m_Destroyed = true;
            }
            foreach (var c in comps)
                if (c is MonoBehaviour b && !b.m_Destroyed) Sleep(b);
            foreach (var c in comps)
                if (c is MonoBehaviour b && b.m_Awoken && !b.m_Destroyed) Send(b, "OnDestroy");
            foreach (var c in comps)
            {
                c.m_Destroyed = true;
                if (!gos.Contains(c.m_GameObject)) c.m_GameObject.m_Components.Remove(c);
            }
            foreach (var g in goList)
            {
                g.m_Destroyed = true;
                var p = g.m_Transform.m_Parent;
                if (p is not null && !gos.Contains(p.m_GameObject)) p.m_Children.Remove(g.m_Transform);
            }
            components.RemoveAll(c => c.m_Destroyed);
            objects.RemoveAll(g => g.m_Destroyed);
        }

        // ---- scenes ----

        internal static void LoadScene(string name)
        {
            if (name is null || !scenes.ContainsKey(name))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been registered with the host.");
                return;
            }
            // Outside Frame the scene is replaced at once, and inside Frame it loads at the end of
            // that same Frame call, after the pending destroys, whereas Unity completes LoadScene
            // in the next frame.
            if (inFrame) pendingScene = name; else DoLoadScene(name);
        }

        static void DoLoadScene(string name)
        {
            var old = new List<Object>();
            foreach (var g in objects)
                if (!g.m_IsAsset && !g.m_Destroyed && g.m_Transform.m_Parent is null && !g.m_DontDestroy) old.Add(g);
            DestroyBatch(old);
            Console.Out.WriteLine("[engine] scene loaded: " + name);
            building = true;
            try { scenes[name]?.Invoke(); }
            finally { building = false; }
            AwakeAll();
        }

        // ---- frame ----

        internal static void Frame()
        {
            inFrame = true;
            try
            {
                Time.time += Host.frameTime;
                Time.frameCount++;
                Input.Advance();
                foreach (var c in components.ToArray())
                    if (c is MonoBehaviour b && b.m_Awoken && !b.m_Started && b.m_Enabled && !b.m_Destroyed && b.m_GameObject.activeInHierarchy)
                    {
                        b.m_Started = true;
                        // A Start that returns IEnumerator is only invoked here and its iterator
                        // is dropped, so its body never runs, while Unity runs such a Start as a
                        // coroutine.
                        Send(b, "Start");
                    }
                Physics.Simulate(Host.frameTime);
                Physics.Triggers();
                foreach (var c in components.ToArray())
                    if (c is MonoBehaviour b && b.m_Started && b.m_Enabled && !b.m_Destroyed && b.m_GameObject.activeInHierarchy)
                        Send(b, "Update");
                Canvas.DrawAll();
                FlushDestroys();
                while (pendingScene is not null)
                {
                    var s = pendingScene;
                    pendingScene = null;
                    DoLoadScene(s);
                    FlushDestroys();
                }
            }
            finally { inFrame = false; }
        }

        internal static void ResetLayers()
        {
            Array.Clear(layerNames);
            layerNames[0] = "Default";
            layerNames[1] = "TransparentFX";
            layerNames[2] = "Ignore Raycast";
            layerNames[4] = "Water";
            layerNames[5] = "UI";
        }

        static Engine() => ResetLayers();
    }
}
