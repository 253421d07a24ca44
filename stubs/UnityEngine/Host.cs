// Stand-in for the Unity player itself (host engine, not rebuilt; not a Unity API): what the console
// program and the tests call to build scenes and prefabs, feed input and run frames.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Host
    {
        /// <summary>Time.deltaTime of every frame.</summary>
        public static float frameTime = 1f / 30f;

        /// <summary>Every exception thrown by a message, in order (also printed with Debug.LogException).</summary>
        public static readonly List<Exception> exceptions = new List<Exception>();

        /// <summary>Forgets everything; objects from before are treated as destroyed (no messages).</summary>
        public static void Reset()
        {
            foreach (var g in Engine.objects)
            {
                g.m_Destroyed = true;
                foreach (var c in g.m_Components) c.m_Destroyed = true;
            }
            foreach (var list in Engine.resources.Values)
                foreach (var o in list) o.m_Destroyed = true;
            Engine.objects.Clear();
            Engine.components.Clear();
            Engine.pendingDestroy.Clear();
            Engine.scenes.Clear();
            Engine.resources.Clear();
            Engine.pendingScene = null;
            Engine.prefabDepth = 0;
            Engine.building = Engine.inFrame = false;
            Engine.ResetLayers();
            Physics.Reset();
            UnityEngine.EventSystems.BaseRaycaster.s_Raycasters.Clear();
            UnityEngine.UI.GraphicRegistry.s_Graphics.Clear();
            Input.Reset();
            Time.time = 0f;
            Time.frameCount = 0;
            Random.InitState(0);
            Application.ClearQuitting();
            exceptions.Clear();
            frameTime = 1f / 30f;
        }

        /// <summary>Names a user layer (3, 6, 7 and 8..31; built-in layers cannot be renamed).</summary>
        public static void SetLayerName(int layer, string name)
        {
            if (layer < 3 || layer > 31 || layer == 4 || layer == 5)
                throw new ArgumentOutOfRangeException(nameof(layer), "Only user layers can be named.");
            Engine.layerNames[layer] = name;
        }

        /// <summary>SceneManager.LoadScene(name) destroys the current scene and runs build in scene-building mode.</summary>
        public static void RegisterScene(string name, Action build) => Engine.scenes[name] = build;

        /// <summary>What Resources.Load&lt;T&gt;(path) returns (the first registered asset that is a T).</summary>
        public static void RegisterResource(string path, Object asset)
        {
            if (!Engine.resources.TryGetValue(path, out var list)) Engine.resources[path] = list = new List<Object>();
            list.Add(asset);
        }

        /// <summary>Creates an asset root GameObject; every GameObject created during build is an asset too.</summary>
        public static GameObject CreatePrefab(string name, Action<GameObject> build)
        {
            Engine.prefabDepth++;
            try
            {
                var root = new GameObject(name);
                build?.Invoke(root);
                return root;
            }
            finally { Engine.prefabDepth--; }
        }

        /// <summary>Runs frames: time, input, Start, physics, triggers, Update, canvases, destroys, scene load.</summary>
        public static void Step(int frames = 1)
        {
            for (int i = 0; i < frames; i++) Engine.Frame();
        }

        /// <summary>Value returned by Input.GetAxis / GetAxisRaw until changed.</summary>
        public static void SetAxis(string name, float value) => Input.SetAxis(name, value);

        /// <summary>The key is down during the next frame and up in the frame after it.</summary>
        public static void PressKey(KeyCode key) => Input.Press(key);
    }
}
