// Stand-in for Unity's UnityEngine rendering, animation and audio components (host engine, not rebuilt):
// state only, nothing is drawn, animated or heard; particle and audio playback print a console line.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Camera : Behaviour
    {
        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public float depth { get; set; }

        // First enabled camera on an active scene object tagged "MainCamera".
        public static Camera main
        {
            get
            {
                foreach (var c in Engine.components)
                    if (c is Camera cam && !cam.m_Destroyed && cam.m_Enabled && cam.m_GameObject.activeInHierarchy && cam.m_GameObject.m_Tag == "MainCamera")
                        return cam;
                return null;
            }
        }

        public Vector3 ScreenToViewportPoint(Vector3 position) =>
            new Vector3(position.x / Screen.width, position.y / Screen.height, position.z);

        // Perspective ray from the near plane through the screen point.
        public Ray ScreenPointToRay(Vector3 pos)
        {
            float tan = (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad), aspect = (float)Screen.width / Screen.height;
            var local = new Vector3((2f * pos.x / Screen.width - 1f) * tan * aspect, (2f * pos.y / Screen.height - 1f) * tan, 1f);
            var t = transform;
            Vector3 dir = t.rotation * local;
            return new Ray(t.position + dir * nearClipPlane, dir);
        }
    }

    public class Renderer : Component
    {
        Material[] m_Materials = new Material[0];
        public bool enabled { get; set; } = true;
        public Material[] sharedMaterials
        {
            get => (Material[])m_Materials.Clone();
            set => m_Materials = value is null ? new Material[0] : (Material[])value.Clone();
        }
    }

    public class MeshRenderer : Renderer { }

    public class Material : Object
    {
        public Material() { }
        public Material(string name) { m_Name = name; }
    }

    public class Mesh : Object
    {
        public Mesh() { }
    }

    public struct AnimatorStateInfo { }

    public class Animator : Behaviour
    {
        [NonSerialized] Dictionary<string, int> m_Integers = new Dictionary<string, int>();
        public void SetInteger(string name, int value) => m_Integers[name] = value;
        public int GetInteger(string name) => m_Integers.TryGetValue(name, out var v) ? v : 0;
        public bool isInitialized => isActiveAndEnabled;
        /// <summary>
        /// Always returns a default struct, whereas Unity's reports the current state of the given
        /// layer.
        /// </summary>
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => default;
    }

    public class ParticleSystem : Component
    {
        [NonSerialized] bool m_Playing;
        public bool isPlaying => m_Playing;
        public void Play()
        {
            m_Playing = true;
            Console.Out.WriteLine("[fx] " + m_GameObject.m_Name + " play");
        }
        public void Stop() => m_Playing = false;
    }

    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public void PlayOneShot(AudioClip clip)
        {
            if (clip is null) { Debug.LogWarning("PlayOneShot was called with a null AudioClip."); return; }
            Console.Out.WriteLine("[audio] play " + clip.name);
        }
        /// <summary>
        /// The body is empty, so nothing is printed or marked as playing, whereas Unity starts the
        /// assigned clip.
        /// </summary>
        public void Play() { }
    }
}
